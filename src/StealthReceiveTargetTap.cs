/*
 * Each maze point caches, under eight direction names, the point that a move in that direction
 * ends on, and it forwards taps on itself to the player controller. FillTargets must run before
 * GetTarget returns anything.
 */
using UnityEngine;
using System.Collections.Generic;

public class StealthReceiveTargetTap : MonoBehaviour {
	public StealthPlayerController spc;

	Dictionary<string, Transform> target;

	void Awake(){
		target = new Dictionary<string, Transform> ();
	}

	void Start () {
		if(spc == null){
			// Falls back to a StealthPlayerController found in the scene when none is assigned.
			spc = GameObject.FindObjectOfType<StealthPlayerController> ();
		}
	}

	void Update () {
		
	}

	/// <summary>
	/// A tap on this point asks the player to move toward it.
	/// </summary>
	void OnMouseDown() {
		spc.MoveTo(transform);
	}

	/// <summary>
	/// Null for a key that FillTargets has not set.
	/// </summary>
	public Transform GetTarget(string s){
		Transform t;
		target.TryGetValue (s, out t);
		return t;
	}

	public void FillTargets(){
		target ["Up"] = FindNext (Vector3.forward);
		target ["Right"] = FindNext (Vector3.right);
		target ["Down"] = FindNext (Vector3.back);
		target ["Left"] = FindNext (Vector3.left);
		target ["UpRight"] = FindNext (Vector3.forward + Vector3.right);
		target ["DownRight"] = FindNext (Vector3.back + Vector3.right);
		target ["DownLeft"] = FindNext (Vector3.back + Vector3.left);
		target ["UpLeft"] = FindNext (Vector3.forward + Vector3.left);
	}

	/// <summary>
	/// Hops along dir with 20-unit raycasts that include triggers. A wall ends the search and keeps
	/// the last point found, which is null if the wall is hit first. Gem and empty points are
	/// passed and the cast repeats from them, so the result is the first other point, or the last
	/// gem or empty point if the rays run out.
	/// </summary>
	Transform FindNext(Vector3 dir){
		RaycastHit rh;
		Transform t = null;
		Vector3 pos = transform.position;
		bool result = false;
		do {
			result = Physics.Raycast (pos, dir, out rh, 20f, -1, QueryTriggerInteraction.Collide);
			if(result){
				if(rh.transform.tag == "StealthWall"){
					break;
				}
				t = rh.transform;
				pos = t.position;
			}
		} while (result && (t.tag == "StealthGem" || t.tag == "StealthEmpty"));
		return t;
	}
}
