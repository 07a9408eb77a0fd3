/*
 * Moves the runner and reads touch or mouse swipes, turning a vertical swipe into a jump or slide
 * when a Building is just below. It reports death, coins, gun pickups and crossed enemies to
 * RoofTopGameManager from bounds checks, collisions and triggers. After death it drifts left and
 * ignores input. Shooting raycasts right from the nozzle, draws the shot with the gun's
 * LineRenderer and kills a hit Enemy, while animator layer 1 weight raises the gun arm and is
 * stepped back down after handDownTime.
 */
using UnityEngine;

public class RunnerController : MonoBehaviour {

	public float groundDistanceY = 1.5f;
	public float jumpForce = 20f;
	public float boundX = -2f;
	public float boundY;
	public float speed = 8f;
	public bool isDead = true;

	public float maxGunTime;
	private int maxBullets = 6;

	public RoofTopGameManager rgm;
	public GameObject gun;
	public GameObject muzzleFlash;
	public GameObject nozzle;

	Rigidbody rb;
	float mouseDownTime = -1f;

	Vector2 gestureStart;
	Vector2 gestureEnd;
	Vector2 gestureLength;

	CapsuleCollider playerCollider;
	LineRenderer gunLine;

	bool isMouseDown;
	bool hasGun;
	float gunTime;
	int bulletsLeft;

	enum GestureType {
		None,
		Up,
		Down
	}

	GestureType currentGesture;
	Animator anim;

	bool overEnemyTrigger;
	float handDownTime;
	
	void Awake() {
		rb = GetComponent<Rigidbody>();
		playerCollider = GetComponent<CapsuleCollider>();
		// Sets gravity for the whole scene to about twice Unity's default 9.81, which affects
		// every Rigidbody, not just the runner.
		Physics.gravity = Vector3.down * 19.6f;
		anim = GetComponent<Animator>();
	}
	void Start () {
		currentGesture = GestureType.None;
		gunLine = gun.GetComponent<LineRenderer>();
		gun.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () {

		// A dead runner only slides left at speed and skips input, bounds and animation handling.
		if (isDead) {
			transform.position += Vector3.left * speed * Time.deltaTime;
			return;
		}

		if (rb.IsSleeping())
			rb.WakeUp();

		//checks for Android Input
		if (Input.GetMouseButtonDown(0) && mouseDownTime < 0f) {
			gestureStart = Input.mousePosition;
			isMouseDown = true;
			mouseDownTime = Time.time;
		} else if (mouseDownTime > 0f) {
			// The gesture ends at release or 0.1 s after the press, whichever comes first, so a
			// slow drag is measured over its first tenth of a second.
			if (Input.GetMouseButtonUp(0) || Time.time - mouseDownTime > 0.1f) {
				MouseUp();
				return;
			}
		}


		// Leaving the left or bottom bound kills the runner. Dead does not set isDead until the
		// manager runs, so this check can fire on several frames.
		if (transform.position.x < boundX || transform.position.y < boundY) {
			rgm.Dead();
		}

		if (gunTime > 0f)
			gunTime -= Time.deltaTime;

		// Layer 1 weight changes by 0.05 per frame: it drops once handDownTime has passed and
		// rises toward 1 while the gun is held.
		if (handDownTime <= Time.time && anim.GetLayerWeight(1) > 0.05f) {
			anim.SetLayerWeight(1, anim.GetLayerWeight(1) - 0.05f);
		} else if (hasGun && anim.GetLayerWeight(1) < 1f) {
			anim.SetLayerWeight(1, anim.GetLayerWeight(1) + 0.05f);
		}
	}

	void MouseUp() {
		if (!isMouseDown)
			return;
		gestureEnd = Input.mousePosition;
		gestureLength = gestureEnd - gestureStart;
		isMouseDown = false;
		mouseDownTime = -1f;

		// A swipe counts only when its vertical length is over 0.7 pixels and more than twice its
		// horizontal length; for example, (10, 30) passes and (20, 30) does not.
		if (Mathf.Abs(gestureLength.y) > Mathf.Abs(2f * gestureLength.x) && Mathf.Abs(gestureLength.y) > 0.7f) {
			if (gestureLength.y > 0f) {
				currentGesture = GestureType.Up;
				TestJump();
			}
			if (gestureLength.y < 0f) {
				currentGesture = GestureType.Down;
				TestSlide();
			}
		}
	}

	void TestJump() {
		Vector3 pos = transform.position + Vector3.up;
		RaycastHit hit;
		// The ray starts 1 unit above the runner's position and reaches groundDistanceY + 0.1, so
		// with the default 1.5 the ground must be within 0.6 units below the runner.
		if (Physics.Raycast(pos, Vector3.down, out hit, groundDistanceY + 0.1f)) {
			if (hit.transform.tag != "Building")
				return;
			// Any slide shape is undone first. Then the collider center is raised while jumping
			// and put back after 0.5 s.
			RestorePlayerCollider();
			rb.AddForce(Vector3.up * jumpForce);
			playerCollider.center = Vector3.up * 5f;
			anim.SetTrigger("jump");
			Invoke("RestorePlayerCollider", 0.5f);
		}
	}

	void TestSlide() {
		Vector3 pos = transform.position + Vector3.up;
		RaycastHit hit;
		if (Physics.Raycast(pos, Vector3.down, out hit, groundDistanceY + 0.1f)) {
			if (hit.transform.tag != "Building")
				return;
			// The slide shrinks the collider to height 2 at the origin for 0.7 s, then
			// RestorePlayerCollider returns it to the standing shape.
			playerCollider.height = 2f;
			playerCollider.center = Vector3.zero;
			anim.SetTrigger("slide");
			Invoke("RestorePlayerCollider", 0.7f);
		}
	}
	void OnCollisionEnter(Collision c) {
		if (c.gameObject.tag == "Bound" || c.gameObject.tag == "Enemy" || c.gameObject.tag == "Bullet") {
			rgm.Dead();
		}

	}

	void OnTriggerEnter(Collider c) {
		switch (c.tag) {
			case "Coin":
				rgm.HitCoin();
				Destroy(c.gameObject);
				break;
			case "Gun":
				HitGun();
				Destroy(c.gameObject);
				break;
			case "OverEnemy":
				// An enemy counts as crossed only when the runner leaves an OverEnemy trigger it
				// had entered, and OnTriggerExit then clears the flag.
				overEnemyTrigger = true;
				break;
		}
	}

	void OnTriggerExit(Collider c) {
		if (overEnemyTrigger && c.tag == "OverEnemy") {
			rgm.EnemyCrossed();
			overEnemyTrigger = false;
		}
	}

	public void ShootBullet(bool lastBullet = false) {
		// After a shot the arm stays raised for 1.5 s. The last shot sets handDownTime to 0, so
		// Update starts lowering the arm on the next frame.
		handDownTime = lastBullet ? 0f : Time.time + 1.5f;
		anim.SetLayerWeight(1, 1f);

		RaycastHit hit;
		Vector3 pos = nozzle.transform.position;
		gunLine.SetPosition(0, pos);

		if (Physics.Raycast(nozzle.transform.position, Vector3.right, out hit, 20f)) {
			pos.x += hit.distance;

			EnemyKilled(hit.transform.gameObject);

		} else {
			pos.x += 5f;
		}

		gunLine.SetPosition(1, pos);

		muzzleFlash.SetActive(true);
		Invoke("DisableLineRenderer", 0.1f);
		if (lastBullet) {
			gun.SetActive(false);
		}
	}

	public void DisableGun() {
		hasGun = false;
		gun.SetActive(false);
	}

	void EnemyKilled(GameObject g) {
		if (g.tag == "Enemy") {
			g.GetComponent<TREnemyScript>().Kill();
		}
	}

	void HitGun() {
		hasGun = true;
		bulletsLeft = maxBullets;
		anim.SetLayerWeight(1, 1f);
		gun.SetActive(true);
		
		rgm.GotGun();
	}

	void DisableLineRenderer() {
		muzzleFlash.SetActive(false);
	}

	void RestorePlayerCollider() {
		// Standing shape: height 6 with its center 3 units up.
		playerCollider.center = Vector3.up * 3f;
		playerCollider.height = 6f;
	}
}
