using UnityEngine;

public class AutoResetPlayer : MonoBehaviour {

	public TrafficRunnerScript trs;

	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// Only contact with an object tagged CarBody resets the player.
	/// </summary>
	void OnCollisionEnter(Collision c){
		if(c.transform.tag == "CarBody"){
			trs.PlayerReset();
		}
	}
}
