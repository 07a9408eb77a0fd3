// The car chase: a loop of spawn points, the player's car, the enemy car, pickups, a traffic car
// and a pedestrian. The player's car is not driven by wheel physics here: `put` moves it.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes {

	/// <summary>
	/// Builds an inactive 2×2×2 trigger box with the given tag, and MakePrefab then takes it and
	/// its children out of the scene list. The object itself therefore never wakes or gets
	/// messages: only copies made from it run. Because the original is inactive, each copy also
	/// starts inactive until something activates it.
	/// </summary>
	static GameObject Prefab(string name, string tag) {
		GameObject g = Obj(name, tag: tag, active: false);
		Box(g, V(2, 2, 2), trigger: true);
		return Engine.MakePrefab(g);
	}

	/// <summary>
	/// The whole build runs while the engine's building flag is set, so no script here wakes until
	/// this method returns. That lets fields be filled in any order after AddComponent, as long as
	/// they are set before the build ends.
	/// </summary>
	static void CarChase() {
		GameObject manager = Obj("GameManager");
		// One manager carries both TrafficRunnerScript and EnemyScript. The references kept here
		// go to the player's ControlCar and AutoResetPlayer below, while SetTarget finds the same
		// two with FindObjectOfType.
		TrafficRunnerScript trs = manager.AddComponent<TrafficRunnerScript>();
		EnemyScript es = manager.AddComponent<EnemyScript>();
		manager.AddComponent<AudioSource>();

		Transform points = Obj("SpawnPoints").transform;
		// The four corners of a 60 by 60 square on the ground, listed in order around it, so
		// consecutive entries are neighbours on the loop.
		Vector3[] corners = { V(0, 0, 0), V(60, 0, 0), V(60, 0, 60), V(0, 0, 60) };
		for (int i = 0; i < corners.Length; i++)
			Obj("SpawnPoint" + i, corners[i], points).AddComponent<SpawnPointScript>();
		// This needs a second pass because each point's next list refers to the following child,
		// which must already exist. The modulo wraps the last corner back to the first: i = 3
		// gives (3 + 1) % 4 = 0, which closes the loop. Each point gets exactly one successor, so
		// the route never branches.
		for (int i = 0; i < corners.Length; i++)
			points.GetChild(i).GetComponent<SpawnPointScript>().next = new List<Transform> { points.GetChild((i + 1) % corners.Length) };

		// The player starts at x 30, z -100, which is centred on the square's x range and 100
		// units south of its near edge.
		GameObject player = Obj("Player", V(30, 0, -100), tag: "Player");
		Rigidbody body = player.AddComponent<Rigidbody>();
		body.mass = 1000;
		Box(player, V(2, 1.5f, 4), V(0, 0.75f));
		// This first AudioSource is kept as engine and later handed to the runner as carSound.
		// GetComponent on the player returns this one, since components are found in the order
		// they were added.
		AudioSource engine = player.AddComponent<AudioSource>();
		player.AddComponent<AudioSource>();
		CarControllerJStoCS cc = player.AddComponent<CarControllerJStoCS>();
		cc.GearRatio = new float[] { 20, 40, 60, 80, 100 };
		string[] corner = { "FL", "FR", "RL", "RR" };
		// Wheels follow the corner order FL, FR, RL, RR: an even i is on the left (x -1), and an i
		// below 2 is at the front (z 1.5). For example, i = 2 (RL) sits at x -1, z -1.5. The loop
		// writes indexes 0 to 3, so wheels and tires must already hold four slots.
		for (int i = 0; i < 4; i++) {
			cc.wheels[i] = Obj("Wheel" + corner[i], V(i % 2 == 0 ? -1 : 1, 0.4f, i < 2 ? 1.5f : -1.5f), player.transform).AddComponent<WheelCollider>();
			cc.tires[i] = Obj("Tire" + corner[i], parent: player.transform);
		}
		// Each pedal is a 100 by 100 screen rectangle on the bottom edge (y 0), placed by its x:
		// brake at 0, left at 100, right at 700 and gas at 800.
		cc.gasPedal = Pedal("GasPedal", 800);
		cc.brakePedal = Pedal("BrakePedal", 0);
		cc.leftPedal = Pedal("LeftPedal", 100);
		cc.rightPedal = Pedal("RightPedal", 700);
		ControlCar control = player.AddComponent<ControlCar>();
		control.trs = trs;
		control.es = es;
		// The muzzles sit 1.2 units to either side of the car at height 0.8. They start inactive,
		// as does the spark under the player.
		control.muzzle_left = Obj("MuzzleLeft", V(-1.2f, 0.8f), player.transform, active: false).transform;
		control.muzzle_right = Obj("MuzzleRight", V(1.2f, 0.8f), player.transform, active: false).transform;
		control.spark = Obj("Spark", parent: player.transform, active: false).AddComponent<ParticleSystem>();
		player.AddComponent<AutoResetPlayer>().trs = trs;

		// No position is given, so the enemy car starts at the origin, the same spot as
		// SpawnPoint0.
		GameObject enemy = Obj("EnemyCar", tag: "Enemy");
		CarScript car = enemy.AddComponent<CarScript>();
		car.steerSpeed = 180;
		car.speed = 10;
		car.frontSafeDistance = 5;
		car.safeDistance = 3;
		car.muzzle_left = Obj("EnemyMuzzleLeft", V(-1.2f, 0.8f), enemy.transform, active: false).transform;
		car.muzzle_right = Obj("EnemyMuzzleRight", V(1.2f, 0.8f), enemy.transform, active: false).transform;
		// Two child markers at the front corners are turned 270 and 90 degrees about y, so their
		// forward axes point to the car's local -x and +x.
		Obj("FrontLeft", V(-1, 0.5f, 2.2f), enemy.transform).transform.localEulerAngles = V(0, 270);
		Obj("FrontRight", V(1, 0.5f, 2.2f), enemy.transform).transform.localEulerAngles = V(0, 90);
		// SetTarget looks up EnemyScript and TrafficRunnerScript with FindObjectOfType in Awake.
		// This finds them only because the manager object is active when the scene wakes.
		enemy.AddComponent<SetTarget>().player = player.transform;
		enemy.AddComponent<AudioSource>();
		Box(enemy, V(2, 1.5f, 4), V(0, 0.75f));

		es.spawnPointsParent = points;
		es.player = player.transform;
		es.aiCar = enemy;
		// The spare car and the explosion are scene objects that start inactive; EnemyScript only
		// gets references to them.
		es.spareCar = Obj("SpareCar", active: false);
		es.explosion = Obj("Explosion", active: false).AddComponent<ParticleSystem>();
		es.totalHealth = 1;
		es.healthDamage = 0.25f;
		es.healthBar = Image("EnemyHealth");
		es.arrowHelper = Obj("EnemyArrow").transform;

		trs.spawnPointsParent = points;
		trs.player = player.transform;
		trs.es = es;
		// The three power-ups are identical inactive trigger boxes that differ only by name and by
		// their tags ExtendTime, SlowEnemy and PowerDash.
		trs.powerUps = new[] { Prefab("Medipack", "ExtendTime"), Prefab("SlowPickup", "SlowEnemy"), Prefab("PowerPickup", "PowerDash") };
		trs.timerUI = Image("Health");
		trs.healthUI = Image("HealthIcon");
		trs.pickupFill = Image("PickupFill");
		trs.scoreText = Text("Score");
		trs.carsTakenDownText = Text("CarsTakenDown");
		trs.powerText = Text("PowerDashes");
		trs.slowText = Text("SlowDowns");
		trs.extraTimeText = Text("Medipacks");
		GameObject popup = Obj("NotificationPopup");
		trs.notificationAnimator = popup.AddComponent<Animator>();
		trs.notificationImage = Image("NotificationIcon", popup.transform);
		// The notification image is disabled at the start, so the host's show command lists it
		// only once a script enables it.
		trs.notificationImage.enabled = false;
		trs.notificationText = Text("Notification", parent: popup.transform);
		// Panels start inactive by default, so their captions and every text under them stay out
		// of show until a panel is turned on.
		trs.tutorial = Panel("Tutorial");
		trs.pauseThing = Panel("PausePanel");
		trs.gamestartThing = Panel("StartPanel");
		Transform start = trs.gamestartThing.transform;
		trs.gs_descriptionText = Text("MissionDescription", parent: start);
		trs.startCarCountText = Text("StartCars", parent: start);
		trs.startPowerCountText = Text("StartPowerDashes", parent: start);
		trs.startSnailCountText = Text("StartSlowDowns", parent: start);
		trs.startTimeCountText = Text("StartMedipacks", parent: start);
		trs.gameoverthing = Panel("GameOverPanel");
		Transform over = trs.gameoverthing.transform;
		trs.missionCompleteStateText = Text("GameOverHeader", parent: over);
		trs.missionCompleteButtonText = Text("GameOverButton", parent: over);
		trs.go_scoreText = Text("FinalScore", parent: over);
		trs.go_carsText = Text("FinalCars", parent: over);
		trs.go_powerText = Text("FinalPowerDashes", parent: over);
		trs.go_slowText = Text("FinalSlowDowns", parent: over);
		trs.go_timeText = Text("FinalMedipacks", parent: over);
		trs.saveMeThing = Panel("SaveMePanel");
		trs.saveMeImage = Image("SaveMeBar", trs.saveMeThing.transform);
		// The sprites and clips are bare objects that carry only a name.
		trs.timeSprite = new Sprite { name = "Time" };
		trs.powerSprite = new Sprite { name = "Power" };
		trs.snailSprite = new Sprite { name = "Snail" };
		trs.backgroundMusic = Obj("BackgroundMusic").AddComponent<AudioSource>();
		// carSound is the player's engine AudioSource from above, not a new one.
		trs.carSound = engine;
		trs.carDash = new AudioClip { name = "CarDash" };
		trs.pickUp = new AudioClip { name = "PickUp" };

		// The traffic car and its road tile sit at x 200, far from the loop. The road's 1-high box
		// is centred at y -0.5, which puts its top at y 0, the height the car starts at.
		GameObject traffic = Obj("TrafficCar", V(200, 0), tag: "TrafficCar");
		traffic.AddComponent<Rigidbody>().mass = 1000;
		Box(traffic, V(2, 1, 4), V(0, 1));
		// The anti-roll bar links two TSSimpleCar_Wheel children, the left one at x -1 and the
		// right one at x 1.
		TSAntiRollBar bar = traffic.AddComponent<TSAntiRollBar>();
		bar.wheel1 = Obj("TrafficWheelLeft", V(-1, 0.3f), traffic.transform).AddComponent<TSSimpleCar_Wheel>();
		bar.wheel2 = Obj("TrafficWheelRight", V(1, 0.45f), traffic.transform).AddComponent<TSSimpleCar_Wheel>();
		Box(Obj("Road", V(200, -0.5f)), V(10, 1, 10));

		// The pedestrian stands at x 150 and gets two waypoints 10 units apart along x, both at z
		// 10. They are separate scene objects rather than children, so they stay put while it
		// moves.
		GameObject walker = Obj("Pedestrian", V(150, 0));
		walker.AddComponent<Rigidbody>();
		walker.AddComponent<Animator>();
		TSTrafficAI ai = walker.AddComponent<TSTrafficAI>();
		ai.waypoints.Add(Obj("PedestrianWaypoint1", V(150, 0, 10)).transform);
		ai.waypoints.Add(Obj("PedestrianWaypoint2", V(160, 0, 10)).transform);
		walker.AddComponent<PedestrianController>();

		// A lone CarBody-tagged box the size of the player's car stands at (-100, 0, -100), away
		// from every other part.
		Box(Obj("Wreck", V(-100, 0, -100), tag: "CarBody"), V(2, 1.5f, 4), V(0, 0.75f));
		Obj("SceneClicks").AddComponent<SceneClicks>();
	}

	/// <summary>
	/// A GUITexture whose pixelInset is a 100 by 100 square placed at (x, 0).
	/// </summary>
	static GUITexture Pedal(string name, float x) {
		GUITexture pedal = Obj(name).AddComponent<GUITexture>();
		pedal.pixelInset = new Rect(x, 0, 100, 100);
		return pedal;
	}
}
