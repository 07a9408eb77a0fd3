/*
 * Links two elevators so the player can ride between them. Entering the trigger hands the player's
 * use action to OpenElevator, which locks controls and either opens the doors or moves the player
 * inside. ReadyToMove then shifts the player by the height difference to the paired elevator and
 * calls its ReceivePlayer. The paired elevator's ReadyToComeOut brings the player out, restores
 * controls and makes the ride back usable.
 */
using UnityEngine;

public class PlatformElevator : MonoBehaviour {

	public PlatformElevator other;
	private PlatformPlayerController player;
	private Animator anim;
	private Transform doors;
	private bool elevatorIsOpen;
	private bool readyToMove;
	private bool readyToComeOut;
	/// <summary>
	/// Set while the player rides. It keeps OnTriggerExit2D from closing this elevator when the
	/// vertical shift moves the player out of its trigger; the destination elevator clears it.
	/// </summary>
	private bool elevatorIsMoving;
	private bool hint;

	void Awake () {
		player = FindObjectOfType<PlatformPlayerController> ();
		anim = GetComponent<Animator> ();
		doors = transform.FindChild ("Doors");
	}
	
	void Start () {
	
	}

	void Update () {
	
	}

	public void ReceivePlayer() {
		readyToComeOut = true;
		anim.SetTrigger("OpenElevator");
		elevatorIsOpen = true;
	}

	public void ReadyToMove() {
		if (readyToMove) {
			player.transform.Translate (Vector3.up * (other.transform.position.y - transform.position.y), Space.World);
			other.ReceivePlayer ();
			readyToMove = false;

		}
	}

	public void ReadyToComeOut() {
		if (readyToComeOut) {
			player.transform.position = new Vector3 (player.transform.position.x, player.transform.position.y, -3f);
			readyToComeOut = false;
			other.elevatorIsMoving = false;
			player.use=OpenElevator;
			player.ToggleControls (true);
		} else
			MovePlayer ();
	}

	void MovePlayer() {
		// Depth -1 puts the player behind the z of -3 used when standing outside.
		player.transform.position = new Vector3 (transform.position.x, player.transform.position.y, -1f);
		anim.SetTrigger("CloseElevator");
		elevatorIsOpen = false;
		readyToMove = true;
		elevatorIsMoving = true;
	}

	void OpenElevator() {
		player.ToggleControls (false);
		player.transform.position = new Vector3 (player.transform.position.x,transform.position.y, -3f);
		player.use = player.NoAction;
		if (!elevatorIsOpen) {
			anim.SetTrigger("OpenElevator");
			hint = false;
			elevatorIsOpen = true;
		}else
			MovePlayer();
	}

	void OnTriggerEnter2D(Collider2D c) {
		if (c.tag == "Player") {
			player.use = OpenElevator;
			if (!elevatorIsOpen && !readyToMove && !hint) {
				anim.SetTrigger ("Highlight");
				hint = true;
			}

		}
	}

	void OnTriggerExit2D(Collider2D c) {
		if (c.tag == "Player" && !elevatorIsMoving) {
			if (elevatorIsOpen) {
				anim.SetTrigger ("CloseElevator");
				elevatorIsOpen = false;
				hint = false;
				player.transform.position = new Vector3 (player.transform.position.x,player.transform.position.y, -3f);
				player.use = player.NoAction;
			} else if (hint) {
				anim.SetTrigger ("Stop");
				player.use = player.NoAction;
				hint = false;
			}
		}
	}
}
