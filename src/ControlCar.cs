/*
 * Controls the player car. Button events set four held flags, which FixedUpdate turns into axis
 * values for CarControllerJStoCS, while Update fires at the enemy car whenever it is within
 * attackDistance. Triggers pass pickups to TrafficRunnerScript, and collisions with traffic show
 * sparks and play a sound. Start takes the second AudioSource on the object, so there must be at
 * least two.
 */
using UnityEngine;
using System.Collections;

public class ControlCar : MonoBehaviour {

	CarControllerJStoCS cc;
	public float accel, attackDistance = 20f;
	float distance = -1f;

	public TrafficRunnerScript trs;
	public ParticleSystem spark;
	public EnemyScript es;

	// Multiple Inputs for now..
	float touchH, touchV;
	bool moveForward, moveBackward, moveLeft, moveRight;
	bool powerDash, isReset, shooting;
	public Transform muzzle_left, muzzle_right;
	AudioSource aud;

	public bool PowerDash { get { return powerDash; } set { powerDash = value; } }

	// Use this for initialization
	void Start () {
		
		touchH = touchV = 0f;

		cc = GetComponent<CarControllerJStoCS>();
		aud = GetComponents<AudioSource>()[1];
	}
	
	// Update is called once per frame
	void Update () {
		Attack();
	}

	void Attack() {

		distance = Vector3.Distance(es.aiCar.transform.position, transform.position);
		// There is a margin of 1 on each side: with attackDistance 20, shooting starts under 19
		// and stops above 21. The first shot fires at once, then one per second.
		if(shooting && distance - 1f > attackDistance) {
			shooting = false;
			CancelInvoke("Shoot");
		} else if(!shooting && distance + 1f < attackDistance) {
			shooting = true;
			InvokeRepeating("Shoot", 0, 1);
		}
	}

	void Shoot() {
		
		aud.Play();

		RaycastHit hit;
		// The enemy's x in this car's local space is cut to an int, so the enemy must be at least
		// 2 units to one side before a muzzle fires. An x of 1.7 becomes 1, then 0, and nothing
		// fires; -2.3 becomes -2, then -1, which fires the left muzzle.
		int direction = (int) (Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse
		              * Matrix4x4.TRS(es.aiCar.transform.position, Quaternion.identity, Vector3.one)).GetColumn(3).x;
		direction = direction < -1 ? -1 : (direction > 1 ? 1 : 0);
		switch(direction) {
		case 1:
			muzzle_right.LookAt(es.aiCar.transform);
			if(Physics.Raycast(muzzle_right.position, muzzle_right.forward, out hit) &&
			   hit.transform.tag == "Enemy")
			{ 
				// During a power dash this passes 2 instead of 1.
				es.DoDamage(powerDash ? 2 : 1);
			}
			muzzle_right.gameObject.SetActive(true);
			Invoke("DisableMuzzle", 0.1f);
			break;
		case -1:
			muzzle_left.LookAt(es.aiCar.transform);
			if(Physics.Raycast(muzzle_left.position, muzzle_left.forward, out hit) &&
			   hit.transform.tag == "Enemy")
			{
				es.DoDamage(powerDash ? 2 : 1);
			}
			muzzle_left.gameObject.SetActive(true);
			Invoke("DisableMuzzle", 0.1f);
			break;
		default: break;
		}
	}

	void DisableMuzzle() {
		muzzle_left.gameObject.SetActive(false);
		muzzle_right.gameObject.SetActive(false);
	}

	void FixedUpdate() {

		// Opposite buttons held together cancel out to 0.
		float horizontal = 0f, vertical = 0f;

		// Multiple Input
		if(moveForward) {
			vertical ++;
		}
		if(moveBackward) {
			vertical --;
		}
		if(moveLeft) {
			horizontal --;
		}
		if(moveRight) {
			horizontal ++;
		}

		cc.Move(vertical, horizontal);
	}

	void OnTriggerEnter(Collider c) {

		print ("Triggered " + c.tag);
		switch(c.tag) {
		case "PowerDash":
			trs.PowerDash();
			break;
		case "ExtendTime":
			trs.ExtendTime();
			break;
		case "SlowEnemy":
			trs.SlowEnemy();
			break;
		default: break;
		}
	}

	public void PlayerReset() {
		Vector3 newPos = transform.position;
		// Drops the car to ground height and clears pitch and roll while keeping its heading;
		// isReset stays true for 0.5 s through DetectCollisions.
		newPos.y = 0f;
		Vector3 newRot = transform.eulerAngles;
		newRot.x = 0;
		newRot.z = 0;
		transform.position = newPos;
		transform.eulerAngles = newRot;
		isReset = true;
		StartCoroutine(DetectCollisions());
	}

	IEnumerator DetectCollisions() {
		yield return new WaitForSeconds(0.5f);
		isReset = false;
	}

	void OnCollisionEnter(Collision c) {

		if(c.transform.tag == "TrafficCar") {
			// Turning the spark off and on again restarts it at the new contact point, even if it
			// is still playing.
			spark.gameObject.SetActive(false);
			aud.PlayOneShot(trs.carDash);
			spark.transform.position = c.contacts[0].point;
			spark.gameObject.SetActive(true);
			spark.Play();
		}
	}

	/// <summary>
	/// Each Start and End pair matches a button press and release and sets the flag that
	/// FixedUpdate reads.
	/// </summary>
	public void MoveForwardStart() {
		moveForward = true;
	}
	public void MoveForwardEnd() {
		moveForward = false;
	}
	public void MoveBackwardStart() {
		moveBackward = true;
	}
	public void MoveBackwardEnd() {
		moveBackward = false;
	}
	public void MoveLeftStart() {
		moveLeft = true;
	}
	public void MoveLeftEnd() {
		moveLeft = false;
	}
	public void MoveRightStart() {
		moveRight = true;
	}
	public void MoveRightEnd() {
		moveRight = false;
	}
}
