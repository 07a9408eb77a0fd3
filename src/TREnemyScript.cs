/*
 * The enemy is driven by the player's trigger contacts. Entering while idle starts a shooting
 * loop, leaving while shooting switches to a punch, and entering again after that plays a fall and
 * disables the enemy. Shoot reschedules itself every 0.5 to 1.2 seconds until Punch, Die or Kill
 * clears isActive. OnEnable resets the state and colliders so the object can be enabled again.
 */
using UnityEngine;

public class TREnemyScript : MonoBehaviour {
	public Transform nozzle;
	public GameObject bullet;
	public float gunRange = 10f;

	enum EnemyState{
		Idle,
		Shoot,
		Punch,
		Die,
		Fall
	};
	LineRenderer gunLine;
	bool isDead;
	bool isActive;
	Animator anim;
	BoxCollider[] boxColliders;
	AudioSource aud;
	EnemyState currentState;

	void Awake () {
		gunLine = GetComponent<LineRenderer> ();
		anim = GetComponent<Animator> ();
		boxColliders = GetComponents<BoxCollider> ();
		aud = GetComponent<AudioSource> ();
	}

	void Start () {
		
	}

	void OnEnable(){
		currentState = EnemyState.Idle;
		isDead = false;
		foreach(BoxCollider b in boxColliders){
			b.enabled = true;
		}
	}

	void Update () {
		
	}

	void OnTriggerEnter(Collider c){
		if(c.tag != "Player"){
			return;
		}
		if(currentState == EnemyState.Idle){
			currentState = EnemyState.Shoot;
			Activate ();
		}else if(currentState == EnemyState.Punch){
			currentState = EnemyState.Fall;
			anim.SetTrigger ("fall");
			Die ();
		}
	}

	void OnTriggerExit(Collider c){
		if(c.tag != "Player"){
			Debug.Log (c.tag + " is leaving");
			return;
		}

		if(currentState == EnemyState.Shoot){
			currentState = EnemyState.Punch;
			// A zero-delay Invoke runs Punch on a later tick, not inside this callback.
			Invoke ("Punch",0f);
		}
	}

	void Shoot(){
		if(!isActive || isDead){
			Debug.Log ("Cancelling shoot");
			return;
		}
		Debug.Log ("Shoot");
		aud.PlayOneShot (aud.clip);
		anim.SetTrigger ("shoot");
		GameObject bul = GameObject.Instantiate (bullet);
		bul.transform.position = nozzle.position;
		bul.transform.rotation = nozzle.rotation;
		float d = 1f;
		RaycastHit rh;
		// The drawn tracer reaches the first hit within 5 units, or 1 unit when nothing is hit.
		if(Physics.Raycast(nozzle.position, nozzle.forward, out rh, 5f)){
			d = rh.distance;
		} 
		gunLine.enabled = true;
		gunLine.SetPosition (0, nozzle.position);
		gunLine.SetPosition (1, nozzle.position + nozzle.forward * d);
		// The tracer shows for 0.1 seconds.
		Invoke ("DisableGunLine", 0.1f);
		float delay = Random.Range (0.5f, 1.2f);
		Invoke ("Shoot", delay);
	}

	void Punch(){
		if(!isActive || isDead){
			return;
		}
		// Clearing isActive makes the pending Shoot return without rescheduling, which ends the
		// loop.
		isActive = false;
		anim.SetTrigger("punch");
		Debug.Log ("Punch");
	}

	void DisableGunLine(){
		gunLine.enabled = false;
	}

	void Die(){
		foreach(BoxCollider b in boxColliders){
			b.enabled = false;
		}
		isActive = false;
	}

	public void Activate(){
		isActive = true;
		Invoke ("Shoot", 0f);
	}

	public void Kill(){
		anim.SetTrigger ("death");
		Die ();
	}
}
