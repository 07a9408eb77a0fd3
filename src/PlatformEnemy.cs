/*
 * Guards a line ahead of the enemy. Each frame a 5-unit ray from chest height checks for the
 * player, starting repeated Shoot calls when the player is seen and cancelling them when the
 * player is lost. Shots kill only while the ray still sees the player. Entering the trigger starts
 * a slower series of shots that only flash and make sound unless the player is also in sight.
 */
using UnityEngine;

public class PlatformEnemy : MonoBehaviour {

	public SpriteRenderer muzzle;
	private PlatformPlayerController player;
	private bool alive = true;
	private Animator anim;
	private RaycastHit2D r;
	private bool playerInRange;
	private AudioSource aud;

	void Awake () {
		player = FindObjectOfType<PlatformPlayerController> ();
		anim = GetComponent<Animator> ();
		// This is set globally, so default 2D queries in the scene skip trigger colliders,
		// including this enemy's own trigger.
		Physics2D.queriesHitTriggers = false;
		aud = GetComponent<AudioSource> ();
	}

	void Start () {
	
	}

	void Update () {
		if (alive) {
			r = Physics2D.Raycast (transform.position + Vector3.up * 0.5f + transform.forward * 0.5f, transform.forward, 5f);
			bool raycast = (r.transform != null && r.transform.tag == "Player");
			if (!playerInRange && raycast) {
				playerInRange = true;
				InvokeRepeating ("Shoot", 0.5f, 0.2f);
			} 
			else if (playerInRange && !raycast) {
				playerInRange = false;
				CancelInvoke ("Shoot");
			}
		}
	
	}

	void Shoot() {
		if (!alive) {
			CancelInvoke ("Shoot");
			return;
		}
		aud.Play ();

		muzzle.enabled = true;
		Invoke ("DisableMuzzle", 0.1f);
		if (playerInRange) {

			player.Die ();
		}
	}

	void DisableMuzzle() {
		muzzle.enabled = false;
	}

	public void Die() {
		if (!alive)
			return;
		anim.SetTrigger ("death");
		alive = false;
		gameObject.layer = LayerMask.NameToLayer ("Enemy");
	}

	void OnTriggerEnter2D(Collider2D c) {
		if (c.tag == "Player")
			InvokeRepeating ("Shoot", 0.5f, 1.2f);
	}

	void OnTriggerExit2D(Collider2D c) {
		if (c.tag == "Player") {
			CancelInvoke ("Shoot");
			playerInRange = false;
		}
	}

}
