using UnityEngine;

public class AutomaticDoor : MonoBehaviour {

	public bool isLocked;
	public SpriteRenderer lockSign; //displays that a key is needed

	Transform door;
	EdgeCollider2D edge;
	bool open; //determines which angle to lerp to.
	Quaternion targetRotation; //target rotation for current frame
	bool rotate; //stop rotating if within .05 degrees of target rotation

	// Use this for initialization
	void Start () {
		door = transform.FindChild ("Door");
		edge = GetComponent<EdgeCollider2D>();
	}
	
	// Update is called once per frame
	void Update () {
		if (rotate) {
			// A fixed 0.05 factor each frame moves the door a shrinking share of the remaining
			// angle, so it never lands exactly on target.
			door.localRotation = Quaternion.Lerp (door.localRotation, targetRotation, .05f);
			if (Quaternion.Angle(door.localRotation, targetRotation) < .05f){ //This catches errors less than .05 degrees, 
																			//             and stops the lerp that slows down over time
				door.localRotation = targetRotation;
				rotate = false;
			}
		}
	}

	public void Unlock(){
		// Does not open the door; the player must enter the trigger again.
		isLocked = false;
		lockSign.enabled = false;
	}

	void OnTriggerEnter2D(Collider2D c){
		// The open flag keeps a second Player collider from restarting the swing; a locked door
		// ignores the player entirely.
		if (!isLocked && c.tag == "Player" && !open) {
			rotate = true;
			// Turned off while open so the player can pass through.
			edge.enabled = false;
			targetRotation = Quaternion.Euler(0, 0, 0);
			open = true;
		}
	}
	void OnTriggerExit2D(Collider2D c){
		if (!isLocked && c.tag == "Player" && open) {
			rotate = true;
			edge.enabled = true;
			targetRotation = Quaternion.Euler(0, 90, 0);
			open = false;
		}
	}
}
