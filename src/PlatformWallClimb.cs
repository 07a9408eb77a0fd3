/*
 * Offers a wall climb while the player stands in this trigger: entering sets the player's use
 * action to WallClimb and shows a hint, and leaving restores NoAction and hides the hint.
 * WallClimb moves the player to standingPoint's x, y and rotation (keeping its own z) and turns
 * off controls and the box collider. It then schedules ResetThings, after the length of the
 * player's animator layer 1 state, to turn both back on.
 */
using UnityEngine;

public class PlatformWallClimb : MonoBehaviour
{

    public Transform standingPoint;

    PlatformPlayerController player;

    bool hint = false;

    Animator anim;
    // Start is called before the first frame update

    void Awake()
    {
        player = FindObjectOfType<PlatformPlayerController>();
        anim = GetComponent<Animator>();
    }
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    void WallClimb()
    {
        hint = false;
        anim.SetTrigger("Stop");
        player.transform.position = new Vector3(standingPoint.position.x, standingPoint.position.y, player.transform.position.z);
        player.transform.eulerAngles = standingPoint.eulerAngles;
        player.use = player.NoAction;
        player.ToggleControls(false);
        player.anim.SetTrigger("WallClimb");
        Invoke("ResetThings", player.anim.GetCurrentAnimatorStateInfo(1).length);
        player.box.enabled = false;
    }

    void ResetThings() {
        player.box.enabled = true;
        player.ToggleControls(true);
    }

    void OnTriggerEnter2D(Collider2D c) {
        if (c.tag == "Player") {
            player.use = WallClimb;
            hint = true;
            anim.SetTrigger("ShowHint");
        }
    }

    void OnTriggerExit2D(Collider2D c) {
        if (c.tag == "Player") {
            player.use = player.NoAction;
            // Stop is sent only while the hint is still showing, because WallClimb has already
            // cleared it and sent Stop.
            if (hint) {
                hint = false;
                anim.SetTrigger("Stop");
            }
        }
    }
}
