using UnityEngine;

/// <summary>
/// On the enemy car: the player it shoots at and the point it drives to. Reaching the target asks
/// EnemyScript for the next one; the slow-enemy pickup and ramming by the player's car act here.
/// </summary>
public class SetTarget : MonoBehaviour {

	public Transform player, target;
	public float health;
	public float reachDistance = 2f;

	EnemyScript es;
	CarScript car;
	TrafficRunnerScript trs;
	float normalSpeed, slowEndTime;
	bool slowed;

	void Awake() {
		es = FindObjectOfType<EnemyScript>();
		trs = FindObjectOfType<TrafficRunnerScript>();
		car = GetComponent<CarScript>();
	}

	void Update() {
		if(slowed && Time.time > slowEndTime) {
			car.speed = normalSpeed;
			slowed = false;
		}
		if(target != null && Vector3.Distance(transform.position, target.position) < reachDistance) {
			es.FindNewTarget(this, target);
		}
	}

	/// <summary>
	/// Halves the car's speed for slowEnemyDuration; a second call while slowed restarts the window.
	/// </summary>
	public void SlowDown() {
		if(!slowed) {
			normalSpeed = car.speed;
			car.speed = normalSpeed / 2f;
			slowed = true;
		}
		slowEndTime = Time.time + trs.slowEnemyDuration;
	}

	void OnCollisionEnter(Collision c) {
		if(c.transform.tag == "Player") {
			es.DoDamage(c.impulse.magnitude);
		}
	}
}
