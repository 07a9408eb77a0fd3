/*
 * Kills the player when a body tagged Player collides with it, unless the player is already dead.
 */
using UnityEngine;

public class PlatformDeadZone : MonoBehaviour {

	private PlatformPlayerController player;
	void Awake () {
		player = FindObjectOfType<PlatformPlayerController> ();
	}

	void OnCollisionEnter2D(Collision2D c) {
		if(player.alive && c.transform.tag=="Player")
		player.Die ();
	}
}
