using UnityEngine;

public class PlatformZipline : MonoBehaviour {

    public float speed = 10f;
    public Transform rope;
    public Transform standingPoint;
    PlatformPlayerController player;
    Animator playerAnim;
    bool transportPlayer;
    bool used;
    bool hint;
    public Transform wheel;
    public Transform grip;
    Rigidbody2D playerRigidbody;
    Animator anim;

	// Use this for initialization
	void Awake () {
        player = FindObjectOfType<PlatformPlayerController>();
        playerAnim = player.GetComponent<Animator>();
        playerRigidbody = player.GetComponent<Rigidbody2D>();
        anim = GetComponent<Animator>();
	}

    void Start() {
    }
	
	// Update is called once per frame
	void Update () {
        if (transportPlayer) {
            // Speed is in units per second down the rope.
            player.transform.position = player.transform.position + rope.up * -1 * speed * Time.deltaTime;
            // The wheel takes the same step, so it stays level with the player.
            wheel.transform.position = wheel.transform.position + rope.up * -1 * speed * Time.deltaTime;
        }
	}

    /**
     * 
     * LeaveZipline
     *
     * Reanable influence from player and free the player from the rope.
     * 
     */
    void LeaveZipline() {
        player.ToggleControls(true);
        grip.parent = null;
    }

    /**
     * 
     * StartMoving
     *
     * Attach the player to the rope and start moving the player along it.
     *
     */
    void StartMoving() {
        player.transform.Translate(Vector3.back * 0.3f); // Makes the player look like he is attached to the rope.
        // With the grip parented to the player, it follows him along the rope until LeaveZipline
        // detaches it.
        grip.parent = player.transform;

        transportPlayer = true;
    }


    /**
     * 
     * JumpToHang
     *
     * Grabs the rope by jumping with the player from the starting point to the rope.
     * Uses different animations. 
     * Disables influence from the player over his controls and
     * disables gravity while the player hangs on the rope.
     * Disables the ability to use the same rope repeatedly.
     * 
     */
    void JumpToHang() {
        // Position the player at starting position
        player.transform.position = new Vector3(standingPoint.position.x, standingPoint.position.y, player.transform.position.z);
        player.transform.eulerAngles = standingPoint.eulerAngles;

        player.ToggleControls(false); // Disable influence of the player
        used = true; // Disable using the rope again

        anim.SetTrigger("Stop");
        player.anim.SetTrigger("JumpToHang"); // Play animation where you jump up and grab the rope
        playerRigidbody.gravityScale = 0f; // Disable gravity from influencing the player

        player.use = player.NoAction;

        // Wait for the player to grab the rope
        Invoke("StartMoving", playerAnim.GetCurrentAnimatorStateInfo(1).length);
    }


    /**
     * 
     * OnTriggerEnter2D
     *
     * Assign jumping to the rope as an option for the 'Use' key when
     * colliding with a player
     *
     */
    void OnTriggerEnter2D(Collider2D c) {
        // The hint flag keeps the highlight from being triggered again until the player has left.
        if (c.tag == "Player" && !used && !hint) {
            player.use = JumpToHang;
            anim.SetTrigger("Highlight");
            hint = true;
        }
    }

    /**
     * 
     * OnTriggerExit2D
     *
     * Stop the player from using the rope and 
     * Stops the glow around the rope.
     * Reactivates the regular use actions.
     * 
     */
    void OnTriggerExit2D(Collider2D c) {
        if (c.tag == "Player") {
            if (transportPlayer) {
                transportPlayer = false;
                playerAnim.SetTrigger("LeaveZipline");
                wheel.parent = transform;
                // The push and restored gravity make the player drop off the rope. Gravity is set
                // back to 1 rather than to its earlier value.
                playerRigidbody.AddForce(Vector2.left * 100);
                playerRigidbody.gravityScale = 1f;
                // Controls come back only after the leave animation's length on layer 1.
                Invoke("LeaveZipline", playerAnim.GetCurrentAnimatorStateInfo(1).length);
            }
            else if (hint) {
                player.use = player.NoAction;
                anim.SetTrigger("Stop");
                hint = false;
            }
        }
    }
}
