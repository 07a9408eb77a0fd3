/*
 * When the player touches it, it unlocks the linked door and destroys itself.
 */
using UnityEngine;

public class PlatformKey : MonoBehaviour {

	public AutomaticDoor door;

	void Start () {
	
	}

	void Update () {
	
	}

	void OnTriggerEnter2D(Collider2D c) {
		if (c.tag == "Player") {
			door.Unlock ();
			Destroy (gameObject);
		}
	}

}
