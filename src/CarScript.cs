/*
 * Drives an AI car every frame. Move steers and sets speed from four obstacle raycasts and from
 * where the target lies, and Attack starts or stops a repeating Shoot as the player comes within
 * range. Shoot reads the steering value that Move left in direction, so the muzzle that fires is
 * on the side the car is turning toward. A hit on a "Player"-tagged collider is reported to the
 * TrafficRunnerScript. SetTarget on the same object supplies the player and the point to drive to.
 */
using UnityEngine;

public class CarScript : MonoBehaviour {

	Transform flTransform, frTransform, player;
	Direction targetIsIn;
	public float steerSpeed, speed, attackDistance = 5f, attackTime = 1f, frontSafeDistance, safeDistance;
	/// <summary>
	/// moveAhead is 1 when driving forward and -0.5 while backing out of a jam; distance holds the
	/// last player distance measured by Attack.
	/// </summary>
	float direction, moveAhead = 1f, distance = -1f, health;
	bool shooting;
	SetTarget ts;
	Vector3 targetPosition;
	public Transform muzzle_left, muzzle_right;
	TrafficRunnerScript trs;
	AudioSource aud;

	// Use this for initialization
	void Awake() {

		flTransform = transform.FindChild("FrontLeft");
		frTransform = transform.FindChild("FrontRight");
		targetIsIn = Direction.Front;
		
		ts = GetComponent<SetTarget>();
		trs = FindObjectOfType<TrafficRunnerScript>();
		aud = GetComponent<AudioSource>();
	}
	
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		Move();
		Attack();
	}

	void Attack() {

		distance = Vector3.Distance(ts.player.position, transform.position);
		// The 0.5 margin on each side gives hysteresis: with attackDistance 5, firing starts below
		// 4.5 and stops above 5.5, so jitter near the edge does not restart InvokeRepeating every
		// frame.
		if(shooting && distance - 0.5f > attackDistance) {
			shooting = false;
			CancelInvoke("Shoot");
		} else if(!shooting && distance + 0.5f < attackDistance) {
			shooting = true;
			InvokeRepeating("Shoot", 0.5f, attackTime);
		}
	}

	void Shoot() {

		aud.Play();

		RaycastHit hit;
		// When direction is 0, no muzzle fires, though the sound above has already played.
		switch((int) direction) {
		case 1:
			muzzle_right.LookAt(ts.player);
			if(Physics.Raycast(muzzle_right.position, muzzle_right.forward, out hit) &&
			   hit.transform.tag == "Player")
			{ 
				trs.GotShot();
			}
			muzzle_right.gameObject.SetActive(true);
			// The flash stays on for 0.1 s before DisableMuzzle hides both muzzles.
			Invoke("DisableMuzzle", 0.1f);
			break;
		case -1:
			muzzle_left.LookAt(ts.player);
			if(Physics.Raycast(muzzle_left.position, muzzle_left.forward, out hit) &&
			   hit.transform.tag == "Player")
			{
				trs.GotShot();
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

	void Move() {

		RaycastHit hit, hit2;
		float attackDist = 100f;
		// The front rays go straight ahead from both front corners, up to frontSafeDistance; the
		// side rays follow each corner transform's own forward, up to safeDistance.
		bool frontLeft = Physics.Raycast(flTransform.position, transform.forward, out hit, frontSafeDistance);
		Debug.DrawRay(flTransform.position, transform.forward * frontSafeDistance, Color.blue);
		bool frontRight = Physics.Raycast(frTransform.position, transform.forward, out hit2, frontSafeDistance);
		Debug.DrawRay(frTransform.position, transform.forward * frontSafeDistance, Color.blue);
		bool sideLeft = Physics.Raycast(flTransform.position, flTransform.forward, safeDistance);
		Debug.DrawRay(flTransform.position, flTransform.forward * safeDistance, Color.blue);
		bool sideRight = Physics.Raycast(frTransform.position, frTransform.forward, safeDistance);
		Debug.DrawRay(frTransform.position, frTransform.forward * safeDistance, Color.blue);
		
		// While a front ray is blocked, a nonzero direction is kept rather than recomputed, so the
		// car keeps turning one way until the path clears; a fresh turn goes away from a blocked
		// side.
		if(frontLeft) {
			if(direction == 0)
				direction = sideRight ? -1 : 1;
			// attackDist takes the distance of the front hit used here; 100 means nothing is
			// ahead.
			attackDist = hit.distance;
		} else if(frontRight) {
			if(direction == 0)
				direction = sideLeft ? 1 : -1;
			attackDist = attackDist > hit2.distance ? hit2.distance : attackDist;
		} else {
			// The car steers toward the target only when its front is clear, and it holds straight
			// if that side is blocked; the value 2 picks whichever side is free, or straight if
			// both are blocked.
			direction = (int) CheckDestination();
			if((direction == -1 && sideLeft) || (direction == 1 && sideRight))
				direction = 0;
			else if(direction == 2)
				direction = sideLeft ? (sideRight ? 0 : 1) : -1;
		}

		// Reversing starts only when all four rays hit and the obstacle is under 1 unit away; it
		// ends once the gap is over 3, so the car backs up some way before driving on.
		if(frontLeft && frontRight && sideLeft && sideRight && attackDist < 1f) {
			moveAhead = -0.5f;
		} else if(moveAhead < -0.1f && attackDist > 3f) {
			moveAhead = 1f;
		}
		
		transform.Rotate(Vector3.up * direction * steerSpeed * Time.deltaTime);
		if(attackDist != 100f) {
			// Speed scales with free space: with frontSafeDistance 10 and a hit at 4, speed is
			// multiplied by 0.4.
			transform.Translate(Vector3.forward * Time.deltaTime *
			                    speed * attackDist * moveAhead / frontSafeDistance);
		} else {
			transform.Translate(Vector3.forward * Time.deltaTime * speed * moveAhead);
		}
	}

	Direction CheckDestination() {
		
		// Multiplying the inverse of the car's transform by the target's transform gives the
		// target in car-local space, and column 3 is that position. Example: a target at local
		// (0.5, 0, -3) lies inside the 2-unit-wide x band and behind, so Back.
		targetPosition = (Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse
		                  * Matrix4x4.TRS(ts.target.position, Quaternion.identity, Vector3.one)).GetColumn(3);
		if(targetPosition.x < -1f)
			targetIsIn = Direction.Left;
		else if(targetPosition.x > 1f)
			targetIsIn = Direction.Right;
		else if(targetPosition.z < 0)
			targetIsIn = Direction.Back;
		else
			targetIsIn = Direction.Front;

		return targetIsIn;
	}
}
