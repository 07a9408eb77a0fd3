/*
 * Holds a TrafficRunnerScript reference; its trigger handler has an empty body, so contacts change
 * nothing.
 */
using UnityEngine;

public class TrafficPickupScript : MonoBehaviour {
	public TrafficRunnerScript trs;

	void Start () {
		
	}

	void Update () {
		
	}

	void OnTriggerEnter(Collider c){
	}
}
