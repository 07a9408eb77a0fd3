using UnityEngine;

public class PlatformSlope : MonoBehaviour {


    PlatformPlayerController player;
    bool slide;
    bool used;
    public float speed = 10f;
    Transform startMarker;
    Transform endMarker;
    Animator anim;


	// Use this for initialization
	void Awake () {
        player = FindObjectOfType<PlatformPlayerController>();
        startMarker = transform.FindChild("Start");
        endMarker = transform.FindChild("End");
        anim = GetComponent<Animator>();
	}

    void Start() {

    }
	
	// Update is called once per frame
	void Update () {
        // Movement starts only after StartSlide sets slide, and follows the start marker's forward
        // axis. Speed is in units per second: at speed 10 and 60 frames per second the player
        // moves about 0.17 units per frame.
        if (slide) {
            player.transform.position += startMarker.forward * speed * Time.deltaTime;
        }
	}

    /**
     * 
     * SlideDown
     *
     * Moves the player into starting position and plays the approriate animation for sliding down the slope.
     * 
     */
    void SlideDown() {
        // Clearing the use action first stops a second press from restarting the slide while it
        // runs.
        player.use = player.NoAction;
        player.ToggleControls(false);

        // Moving the player to starting position
        player.transform.position = new Vector3(startMarker.position.x, startMarker.position.y, player.transform.position.z);
        player.transform.eulerAngles = startMarker.eulerAngles;

        // Playing the approriate animation
        player.anim.SetTrigger("Slide");

        // The player is held at the start marker for 0.18 seconds before moving.
        Invoke("StartSlide", 0.18f);
    }


    /**
     * 
     * SlideOver
     *
     * Moves the player into ending position and plays the approriate animation for finishing the slide.
     * 
     */
    void SlideOver() {
        player.anim.SetTrigger("Stop");

        player.ToggleControls(true);
        // Moving the player to ending position
        player.transform.position = new Vector3(endMarker.position.x, endMarker.position.y, player.transform.position.z);
        // Only the y rotation is kept, so the tilt copied from the start marker is undone.
        player.transform.eulerAngles = new Vector3(0, player.transform.eulerAngles.y, 0);
        slide = false;
        used = true;
        // The object needs at least two BoxCollider2D components. The second one stops being a
        // trigger once the slide is used.
        GetComponents<BoxCollider2D>()[1].isTrigger = false;
    }


    void StartSlide() {
        slide = true;
    }


    /**
     * 
     * OnTriggerEnter2D
     *
     * Offers the slide on the 'Use' key when a player collides with it.
     *
     */
    void OnTriggerEnter2D(Collider2D c) {
        if (c.tag == "Player" && !used) {
            // Assign sliding down the slope to the 'Use' key
            player.use = SlideDown;
        }
    }


    /**
     * 
     * OnTriggerExit2D
     *
     * Stops the slide that is taking place and returns to a regular platform-state
     * when colliding with a player.
     *
     */
    void OnTriggerExit2D(Collider2D c) {
        if (c.tag == "Player") {
            // Leaving the trigger during a slide ends it. Otherwise the offer made on entry is
            // withdrawn.
            if (slide)
                SlideOver();
            else
                player.use = player.NoAction;
        }
    }
}
