/*
 * Controls the player in the platform levels, driven by UI buttons. PressNav and LeaveNav set
 * facing and a direction state, and ClickJump adds an upward force. ClickAttack and ClickUse call
 * the attack and use delegates, which gun pickups and elevators swap in. A shot raises an arm
 * animation layer, flashes the muzzle and lowers the arm again. Die freezes the player and calls
 * the manager's GameOver; ResetPlayer restores the snapshot taken by SaveCheckpoint.
 */
using UnityEngine;

public class PlatformPlayerController : MonoBehaviour {

	public bool alive = true;
	public GameObject gun;
	public SpriteRenderer muzzle;
	public Animator anim;
	public float jumpForce = 100f;
	public PlatformGameManager pgm;
	public BoxCollider2D box;

	private PlatformPlayerState playerState;
	private int move;
	private Rigidbody2D rb;
	private GameObject lastgun;
	private int maxBullets = 2;
	private bool controlsEnabled = true;
	public ActionUse use;
	public ActionUse attack;
	public delegate void ActionUse();
	private int bullets;
	private int handMovementDirection;
	private AudioSource aud;

	void Awake() {
		anim = GetComponent<Animator>();
		rb = GetComponent<Rigidbody2D>();
		use = attack = NoAction;
		pgm = FindObjectOfType<PlatformGameManager> ();
		aud = GetComponent<AudioSource> ();
		// Saving in Awake means a reset before any other save returns to the spawn point with no
		// gun.
		SaveCheckpoint ();
	}

	void Start () {
	}

	void Update () {
		if (alive && handMovementDirection != 0)
			HandAnimation ();

		Debug.DrawLine (transform.position + Vector3.up * 0.5f + transform.forward, transform.position+transform.forward*10f+Vector3.up*0.5f,Color.red);
	}

	void OnCollisionEnter2D(Collision2D c) {
		// Any collision ends a jump, which is what allows the next ClickJump.
		if (playerState == PlatformPlayerState.Jump)
			playerState = PlatformPlayerState.Idle;
	}

	void HandAnimation() {
		switch (handMovementDirection) {
		case 1:
			// The weight rises by 5 per second and is full after about 0.2 s, when the muzzle
			// flashes.
			anim.SetLayerWeight (1, anim.GetLayerWeight (1) + 5f * Time.deltaTime);
			if (anim.GetLayerWeight (1) >= 1f) {
				muzzle.enabled = true;
				Invoke ("DisableMuzzle", 0.1f);
				handMovementDirection = 0;
			}
			break;
		case -1:
			// Lowering at 3 per second takes about a third of a second; the gun hides only once
			// the arm is down and out of bullets.
			anim.SetLayerWeight (1, anim.GetLayerWeight (1) - 3f * Time.deltaTime);
			if (anim.GetLayerWeight (1) <= 0f) {
				if (bullets <= 0) 
					gun.SetActive (false);
				handMovementDirection = 0;
			}
			break;
		}
	}

	void DisableMuzzle() {
		muzzle.enabled = false;
		handMovementDirection = -1;
	}

	void LoadCheckpoint() {
		
		bullets = cp.bullets;
		gun.SetActive (bullets > 0);
		// The pickup of the last gun shows again when the checkpoint had no bullets.
		if (lastgun != null)
			lastgun.SetActive (bullets <= 0);
		playerState = PlatformPlayerState.Idle;
		controlsEnabled = true;
		// use is cleared instead of restored, and controls are enabled whatever was saved.
		use = NoAction;
		attack = cp.attack;
		anim.Rebind ();
		move = 0;
		transform.position = cp.pos;
		transform.eulerAngles = cp.rot;
		alive = true;
	}

	public void SaveCheckpoint() {
		if (cp == null)
			cp = new Checkpoint ();
		cp.attack = attack;
		cp.use = use;
		cp.controlsEnabled = controlsEnabled;
		cp.bullets = bullets;
		cp.pos = transform.position;
		cp.rot = transform.eulerAngles;
	}

	public void ToggleControls(bool b) {
		controlsEnabled = b;
		if (b && (playerState == PlatformPlayerState.MoveLeft || playerState == PlatformPlayerState.MoveRight))
			anim.SetBool ("Move", true);
		else
			anim.SetBool ("Move", false);
	}

	public void PressNav(int n) {
		// The state's numeric value equals the direction, so a press is taken when idle or when
		// moving the opposite way; this allows a switch without releasing. Jumping or being dead
		// blocks it.
		if (playerState == PlatformPlayerState.Idle || playerState == (PlatformPlayerState)(-1 * n)) {
			move=n;
			// n = 1 faces 90 degrees; n = -1 faces 270.
			transform.eulerAngles = Vector3.up * (-90*move + 180);
			playerState =(PlatformPlayerState) move;
			if(controlsEnabled)
				anim.SetBool ("Move", true);
			
		}

	}

	public void LeaveNav(int n) {
		// Letting go of a stale button, the one opposite the way the player moves, does not stop
		// the other one; only releasing the direction the player is moving in goes back to Idle.
		if ((int)playerState == -n)
			return;
		anim.SetBool ("Move", false);
		move = 0;
		// While jumping, the state stays Jump, so the release only stops the move animation.
		if ((int)playerState == n)
			playerState = PlatformPlayerState.Idle;
	}


	public void CollectGun(int bullet_count, GameObject g) {
		lastgun = g;
		bullets = bullet_count;
		attack = Shoot;
		gun.SetActive (true);
	}

	public void Die () {
		anim.SetLayerWeight (1,0);
		// Unscaled time lets the death animation play after the manager sets timeScale to 0.
		anim.updateMode = AnimatorUpdateMode.UnscaledTime;
		controlsEnabled = false;
		alive = false;
		use = attack = NoAction;
		anim.SetBool ("Move", false);
		anim.SetTrigger ("Dead");
		move = 0;
		playerState = PlatformPlayerState.Dead;
		pgm.GameOver ();
	}

	public void ResetPlayer() {
		anim.SetLayerWeight (1,0);
		anim.updateMode = AnimatorUpdateMode.Normal;
		LoadCheckpoint ();
	}

	void Shoot () {
		if (bullets > 0) {
			aud.Play ();
			// Casts a chest-height ray 10 units ahead; only objects tagged Enemy are killed.
			RaycastHit2D r = Physics2D.Raycast (transform.position + Vector3.up * 0.5f + transform.forward * 0.5f, transform.forward, 10);
			if(r.transform!=null && r.transform.tag =="Enemy")
				r.transform.GetComponent<PlatformEnemy>().Die ();
			handMovementDirection = 1;
			bullets--;
			if (bullets <= 0) {
				attack = NoAction;
				// After the last bullet, the remembered pickup shows again so it can be collected
				// for more ammo.
				lastgun.SetActive(true);
			}
		}
	}

	public void NoAction() {
	}

	public void ClickJump() {
		if (controlsEnabled && playerState != PlatformPlayerState.Jump && alive) {
			anim.SetTrigger ("Jump");
			rb.AddForce (Vector2.up * jumpForce);
			playerState = PlatformPlayerState.Jump;
		}
	}

	public void ClickAttack() {
		attack ();

	}

	public void ClickUse() {
		if(playerState!=PlatformPlayerState.Jump)
		use ();
	}

	/// <summary>
	/// Created by the first SaveCheckpoint in Awake; LoadCheckpoint relies on it existing.
	/// </summary>
	Checkpoint cp;
	class Checkpoint {
		public Vector3 pos;
		public Vector3 rot;
		public bool controlsEnabled;
		public int bullets;
		public ActionUse use;
		public ActionUse attack;
	}
}
