/*
 * A pickup that gives the player ammo_count bullets and hides itself; the player keeps it to show
 * it again.
 */
using UnityEngine;

public class PlatformGun : MonoBehaviour {

	private PlatformPlayerController player;
	public int ammo_count = 2;

	void Awake () {
		player = FindObjectOfType<PlatformPlayerController> ();
	}

	void OnTriggerEnter2D(Collider2D c) {
		if (c.tag == "Player") {
			player.CollectGun (ammo_count, gameObject);
			gameObject.SetActive (false);
		}
	}
}
