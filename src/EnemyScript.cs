/*
 * Runs the single enemy car. It spawns the car at a random point and gives its SetTarget a
 * waypoint from each point's next list. It tracks the car's health on a bar, and on death leaves
 * an exploding spare car in its place and respawns. Waypoints are chosen to close in on the
 * player, and the player itself becomes the target when it is nearer than the waypoint. Update
 * turns an on-screen arrow toward the enemy through a helper child of the player.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class EnemyScript : MonoBehaviour {

	public Transform spawnPointsParent, player, arrowHelper;
	public GameObject aiCar, spareCar;
	public float totalHealth, healthDamage;
	List<Transform> m_spawnPoints;

	Transform source, target;
	SetTarget aiCarScript;
	TrafficRunnerScript trs;
	public Image healthBar;
	public ParticleSystem explosion;
	AudioSource audsource;
	Transform rotationHelper;
	float health;

	void Awake() {

		audsource = GetComponent<AudioSource>();
		// The helper sits at the player and is parented to it, so after LookAt its local yaw is
		// the enemy's bearing from the player.
		rotationHelper = new GameObject().transform;
		rotationHelper.position = player.position;
		rotationHelper.name = "ArrowRotationHelper";
		rotationHelper.SetParent(player);
	}

	// Use this for initialization
	void Start () {

		m_spawnPoints = new List<Transform>();
		trs = GetComponent<TrafficRunnerScript>();
		aiCarScript = aiCar.GetComponent<SetTarget>();
		aiCarScript.health = totalHealth;
		for(int i = 0; i < spawnPointsParent.childCount; i ++) {
			m_spawnPoints.Add(spawnPointsParent.GetChild(i));
		}
		NewEnemy();
		healthBar.fillAmount = health / totalHealth;
	}
	
	// Update is called once per frame
	void Update () {
		rotationHelper.LookAt(aiCar.transform);
		// UI z rotation runs the other way from yaw, so the bearing is negated: a bearing of 90
		// gives 270.
		arrowHelper.localEulerAngles = Vector3.forward * (360f - rotationHelper.localEulerAngles.y);
	}

	public void DoDamage(int m = 1) {
		
		health -= healthDamage;
		if(health <= 0f) {
			KillEnemy();
		}
		Debug.Log("Got shot!! Health " + health);
		healthBar.fillAmount = health / totalHealth;
	}

	public void DoDamage(float damage) {

		// Raw damage is scaled down: with healthDamage 50, a damage of 2000 removes 10 health, and
		// health never drops below 0.
		float totalDamage = healthDamage * damage / 10000;
		if(health > totalDamage) {
			health -= totalDamage;
		} else {
			health = 0f;
		}
		if(health <= 0f) {
			KillEnemy();
		}

		audsource.PlayOneShot(trs.carDash);
		healthBar.fillAmount = health / totalHealth;
	}

	public void KillEnemy() {
		// The spare car copies the pose before NewEnemy moves aiCar, and it hides again after 5 s.
		spareCar.transform.position = aiCar.transform.position;
		spareCar.transform.rotation = aiCar.transform.rotation;
		spareCar.SetActive(true);
		explosion.gameObject.SetActive(false);
		explosion.gameObject.SetActive(true);
		Invoke("DisableSpareCar", 5f);
		trs.EnemyKilled();
		aiCar.SetActive(false);
		NewEnemy();
	}

	public void NewEnemy() {

		FindTarget();
		source = target;
		health = totalHealth;
		healthBar.fillAmount = health / totalHealth;

		Transform t = aiCar.transform;
		t.parent = aiCar.transform.parent;
		t.position = source.position;
		FindNext();
		
		SetTarget st = t.gameObject.GetComponent<SetTarget>();
		st.target = target;
		t.gameObject.SetActive(true);
	}

	public void FindNewTarget(SetTarget st, Transform t) {

		// While the car chases the player, source stays at the last waypoint, so the next pick
		// starts from there.
		if(target.tag != "Player") {
			source = target;
		}
		FindNext();
		st.target = target;
	}

	void FindNext() {

		SpawnPointScript sps = source.GetComponent<SpawnPointScript>();
		// The next list needs at least one entry; the entry nearest the player wins.
		target = sps.next[0];
		for(int i = 1; i < sps.next.Count; i ++) {
			if(Vector3.Distance(player.position, target.position) >
			   Vector3.Distance(player.position, sps.next[i].position))
			{
				target = sps.next[i];
			}
		}
		// If the car is closer to the player than to the chosen waypoint, it goes for the player
		// instead.
		if(Vector3.Distance(aiCarScript.transform.position, target.position) >
		   Vector3.Distance(aiCar.transform.position, player.position))
		{
			target = player;
		}
	}

	void FindTarget() {
		int num = Random.Range(0, spawnPointsParent.childCount);
		target = spawnPointsParent.GetChild(num);
	}

	public void SlowDown() {
		aiCarScript.SlowDown();
	}


	void DisableSpareCar() {
		spareCar.SetActive(false);
	}
}
