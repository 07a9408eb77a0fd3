/*
 * Moves the player one grid step at a time through a maze of tagged points. A tap on a point
 * (MoveTo) or a key press (Update) becomes a direction key, and the StealthReceiveTargetTap on the
 * last reached point turns that key into a destination. ClickMakeMove records the destination, the
 * turning direction and the per-axis step, then locks input. Update first turns the body toward
 * the destination, then slides it there, unlocks input and reports the move to the
 * StealthGameManager. OnTriggerEnter keeps lastStop on the point last touched, collects gems and
 * reports bombs.
 */
using UnityEngine;
using System.Collections.Generic;

public class StealthPlayerController : MonoBehaviour {
	public Transform maze;
	public StealthGameManager sgm;
	public float speed = 50f;
	public float rotationSpeed = 50f;
	/// <summary>
	/// True while a move is under way; Update only turns or slides the player while it is set.
	/// </summary>
	public bool doMove;
	/// <summary>
	/// Cleared for the whole move, so taps and keys are ignored until Update reaches the
	/// destination.
	/// </summary>
	public bool isMovementEnabled = true;
	public Animator anim;

	Vector3 destination;
	Vector3 sourcePosition;
	Rigidbody rb;
	Transform lTarget;
	Transform rTarget;
	Transform fTarget;
	Transform bTarget;
	/// <summary>
	/// The point the player last touched. ClickMakeMove asks it for the next target, so it must be
	/// set before the first move.
	/// </summary>
	Transform lastStop;
	List<Transform> targetList;
	bool rotationIsFine;
	Transform rotationHelper;
	/// <summary>
	/// Signed degrees per second for the turn, chosen in ClickMakeMove so the body turns the
	/// shorter way round.
	/// </summary>
	float rotationOffset;
	/// <summary>
	/// Per-axis direction of travel, with x and z each -1, 0 or 1; a diagonal step sets both.
	/// </summary>
	Vector3 moveOffset;

	void Awake(){
		rb = GetComponent<Rigidbody> ();
		targetList = new List<Transform> ();
	}

	void Start () {
		// Helper object used only to get, through LookAt, the yaw that faces the destination.
		rotationHelper = new GameObject ().transform;
	}

	public void MoveTo(Transform t){
		if(!isMovementEnabled){
			return;
		}
		// Offset from the tapped point to the player; a difference within 1 unit on an axis counts
		// as none. cond adds 1 or 4 for x and 2 or 8 for z, so each sum names one of eight
		// directions. For example, with the player at (0,0,0) and a tap at (-3,0,4), v is (3,0,-4)
		// and cond is 1+2=3, which gives UpLeft.
		Vector3 v = transform.position - t.position;
		int cond = 0;
		if(v.x > 1f){
			cond += 1;
		}else if(v.x < -1f){
			cond += 4;
		}
		if(v.z < -1f){
			cond += 2;
		}else if(v.z > 1f){
			cond += 8;
		}
		string s = string.Empty;
		switch(cond){
		case 1:
			s = "Left";
			break;
		case 3:
			s = "UpLeft";
			break;
		case 2:
			s = "Up";
			break;
		case 6:
			s = "UpRight";
			break;
		case 4:
			s = "Right";
			break;
		case 12:
			s = "DownRight";
			break;
		case 8:
			s = "Down";
			break;
		case 9:
			s = "DownLeft";
			break;
		}
		// Any other value leaves the key empty; GetTarget gives null for it and no move is made.
		ClickMakeMove(s);
	}

	public void ClickMakeMove(string dir){
		if(!isMovementEnabled){
			return;
		}
		Transform nextTarget = lastStop.GetComponent<StealthReceiveTargetTap> ().GetTarget (dir);
		if(nextTarget == null){
			return;
		}

		destination = nextTarget.position;
		sourcePosition = transform.position;

		rotationHelper.position = transform.position;
		rotationHelper.LookAt (destination);

		// Both yaws lie in 0..360, so the difference lies in -360..360. Current 10 and wanted 100
		// give -90, which lies between -180 and 0, so the turn is positive. Current 350 and wanted
		// 10 give 340, which is over 180, so the turn is also positive; both are the shorter way.
		float angle = transform.eulerAngles.y - rotationHelper.eulerAngles.y;
		if(angle < 0f){
			if(angle > -180f){
				rotationOffset = rotationSpeed;
			}else{
				rotationOffset = -1f * rotationSpeed;
			}
		}else{
			if(angle > 180f){
				rotationOffset = rotationSpeed;
			}else{
				rotationOffset = -1f * rotationSpeed;
			}
		}

		// Only the sign of each axis is kept, so speed applies per axis and a diagonal step moves
		// along both x and z at full speed.
		Vector3 v = destination - sourcePosition;
		moveOffset = Vector3.zero;
		if(v.x < -1f){
			moveOffset.x = -1f;
		}else if(v.x > 1f){
			moveOffset.x = 1f;
		}

		if(v.z < -1f){
			moveOffset.z = -1f;
		}else if(v.z > 1f){
			moveOffset.z = 1f;
		}

		// Input stays locked until Update snaps the player onto the destination.
		doMove = true;
		anim.SetBool ("Walk", true);
		isMovementEnabled = false;
	}

	public void ClickFillTargets(){
		for(int i =0; i < maze.childCount; i++){
			// Every direct child of maze must carry a StealthReceiveTargetTap; otherwise
			// GetComponent returns null here and the call throws.
			maze.GetChild (i).GetComponent<StealthReceiveTargetTap> ().FillTargets ();
		}
	}

	public void Reset(){
		// Puts the player back on the last touched point, using that point's rotation.
		transform.position = lastStop.position;
		transform.rotation = lastStop.rotation;
	}

	void Update () {
		if(doMove){
			if(!rotationIsFine){
				// Turn phase: once the body is within one frame's turn of the helper's angles, it
				// snaps to them so the slide starts exactly aligned.
				if(Vector3.Distance(transform.eulerAngles, rotationHelper.eulerAngles) <= rotationSpeed*Time.deltaTime){
					transform.eulerAngles = rotationHelper.eulerAngles;
					rotationIsFine = true;
				}else{
					transform.eulerAngles += Vector3.up * rotationOffset * Time.deltaTime;
				}
			}else if(Vector3.Distance(transform.position, destination) <= speed*Time.deltaTime){
				transform.position = destination;
				doMove = false;
				anim.SetBool ("Walk", false);
				isMovementEnabled = true;
				rotationIsFine = false;
				sgm.MoveMade ();
			}else{
				transform.position += moveOffset * speed * Time.deltaTime;
			}
		}
		// Arrow keys and the numeric keypad map to the same eight direction keys as taps; only the
		// first matching key in a frame is used.
		if (isMovementEnabled) {
			if(Input.GetKeyDown(KeyCode.RightArrow) || Input.GetKeyDown(KeyCode.Keypad6)){
				ClickMakeMove ("Right");
			}else if(Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.Keypad4)){
				ClickMakeMove ("Left");
			}else if(Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.Keypad8)){
				ClickMakeMove ("Up");
			}else if(Input.GetKeyDown(KeyCode.DownArrow) || Input.GetKeyDown(KeyCode.Keypad2)){
				ClickMakeMove ("Down");
			}else if(Input.GetKeyDown(KeyCode.Keypad7)){
				ClickMakeMove ("UpLeft");
			}else if(Input.GetKeyDown(KeyCode.Keypad9)){
				ClickMakeMove ("UpRight");
			}else if(Input.GetKeyDown(KeyCode.Keypad3)){
				ClickMakeMove ("DownRight");
			}else if(Input.GetKeyDown(KeyCode.Keypad1)){
				ClickMakeMove ("DownLeft");
			}
		}
	}

	/// <summary>
	/// Casts rays forward, back, right and left from source for up to 20 units. A hit on the player
	/// or on a gem is cast past once more from that object's position. source then becomes
	/// lastStop.
	/// </summary>
	void FillTargets(Transform source){
		targetList.Clear ();
		RaycastHit rh;
		if(Physics.Raycast(source.position, Vector3.forward, out rh, 20f )){
			fTarget = rh.transform;
			if(fTarget == transform){
				if(Physics.Raycast(transform.position, Vector3.forward, out rh, 20f )){
					fTarget = rh.transform;
				}else{
					fTarget = null;
				}
			}else if(fTarget.tag == "StealthGem"){
				if(Physics.Raycast(fTarget.position, Vector3.forward, out rh, 20f )){
					fTarget = rh.transform;
				}else{
					fTarget = null;
				}
			}
			targetList.Add (fTarget);
		}else{
			fTarget = null;
		}
		if(Physics.Raycast(source.position, Vector3.back, out rh, 20f )){
			bTarget = rh.transform;
			if(bTarget == transform){
				if(Physics.Raycast(transform.position, Vector3.back, out rh, 20f )){
					bTarget = rh.transform;
				}else{
					bTarget = null;
				}
			}else if(bTarget.tag == "StealthGem"){
				if(Physics.Raycast(bTarget.position, Vector3.back, out rh, 20f )){
					bTarget = rh.transform;
				}else{
					bTarget = null;
				}
			}
			targetList.Add (bTarget);
		}else{
			bTarget = null;
		}
		if(Physics.Raycast(source.position, Vector3.right, out rh, 20f )){
			rTarget = rh.transform;
			if(rTarget == transform){
				if(Physics.Raycast(transform.position, Vector3.right, out rh, 20f )){
					rTarget = rh.transform;
				}else{
					rTarget = null;
				}
			}else if(rTarget.tag == "StealthGem"){
				if(Physics.Raycast(rTarget.position, Vector3.right, out rh, 20f )){
					rTarget = rh.transform;
				}else{
					rTarget = null;
				}
			}
			targetList.Add (rTarget);
		}else{
			rTarget = null;
		}
		if(Physics.Raycast(source.position, Vector3.left, out rh, 20f )){
			lTarget = rh.transform;
			if(lTarget == transform){
				if(Physics.Raycast(transform.position, Vector3.left, out rh, 20f )){
					lTarget = rh.transform;
				}else{
					lTarget = null;
				}
			}else if(lTarget.tag == "StealthGem"){
				if(Physics.Raycast(lTarget.position, Vector3.left, out rh, 20f )){
					lTarget = rh.transform;
				}else{
					lTarget = null;
				}
			}
			targetList.Add (lTarget);
		}else{
			lTarget = null;
		}
		lastStop = source;
	}

	void OnTriggerEnter(Collider c){
		// All four walkable tags update lastStop, so the next move is looked up from the point
		// just touched.
		if (c.tag == "GridPoint" || c.tag == "StealthWall" || c.tag == "StealthEmpty" || c.tag == "StealthGem") {
			lastStop = c.transform;
		} else if (c.tag == "StealthBomb") {
			sgm.HitBomb ();
		}

		if(c.tag == "StealthGem"){
			// Hides the gem and its first child and retags it as empty, so it is counted only once
			// and FindNext later passes through it.
			c.GetComponent<MeshRenderer> ().enabled = false;
			c.transform.GetChild (0).gameObject.SetActive (false);
			c.transform.tag = "StealthEmpty";
			sgm.gemsInt++;
		}
	}
}
