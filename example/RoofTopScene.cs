// The rooftop runner and the obstacle prefabs of the Resources folder Obstacles. Buildings stand
// with their tops at y 0, where the runner runs; bodies are not simulated, so the runner does not
// fall: the buildings come to it.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes {

	/// <summary>
	/// Unlike the car chase's Prefab, the pickup stays active, so its copies start active, while
	/// MakePrefab still keeps the original out of the scene. Its 1 by 1 by 1 trigger is centred on
	/// its origin.
	/// </summary>
	static GameObject Pickup(string name, string tag) {
		GameObject g = Obj(name, tag: tag);
		Box(g, Vector3.one, trigger: true);
		g.AddComponent<DestroyOnDisable>();
		return Engine.MakePrefab(g);
	}

	/// <summary>
	/// The 36-high box is centred on the building's origin, so its top is 18 above it. The enemies
	/// and spawn points below are placed at y 18 and 19 to stand on, or just above, that top.
	/// </summary>
	static GameObject Building(string name, float width) {
		GameObject g = Obj(name, tag: "Building");
		Box(g, V(width, 36, 12));
		return g;
	}

	/// <summary>An enemy standing on the building at x, with the OverEnemy trigger above it.</summary>
	static void Enemy(GameObject building, float x) {
		// The enemy is a child of the building, placed at the given x on its top (y 18).
		GameObject g = Obj("Enemy", V(x, 18), building.transform, "Enemy");
		TREnemyScript enemy = g.AddComponent<TREnemyScript>();
		enemy.nozzle = Obj("EnemyNozzle", V(-0.6f, 1.5f), g.transform).transform;
		enemy.nozzle.localEulerAngles = V(0, 270);
		// Each enemy gets a bullet prefab of its own, moving at speed -20 along x, the direction
		// the nozzle turned 270 degrees about y faces.
		GameObject bullet = Obj("EnemyBullet", tag: "Bullet");
		Box(bullet, V(0.3f, 0.3f, 0.3f));
		bullet.AddComponent<TRMove>().speed = V(-20, 0);
		enemy.bullet = Engine.MakePrefab(bullet);
		g.AddComponent<Animator>();
		g.AddComponent<AudioSource>().clip = new AudioClip { name = "EnemyShot" };
		g.AddComponent<LineRenderer>();
		// The solid body is 1 by 2 by 1 and sits on the enemy's origin (centre y 1). The large 10
		// by 6 by 4 trigger, centred at x -6, reaches from -11 to -1 on the -x side the enemy
		// faces.
		Box(g, V(1, 2, 1), V(0, 1));
		Box(g, V(10, 6, 4), V(-6, 3), true);
		// OverEnemy is parented to the building, not the enemy, at y 22.5 with a 3-high box. It
		// spans 21 to 24, just above the top of the enemy's body at 20.
		Box(Obj("OverEnemy", V(x, 22.5f), building.transform, "OverEnemy"), V(2, 3, 4), trigger: true);
	}

	/// <summary>
	/// The three buildings are 20, 16 and 24 wide, and only the first and third carry enemies.
	/// Register turns them into the Obstacles resources, which takes them out of the scene.
	/// </summary>
	static IEnumerable<GameObject> Obstacles() {
		GameObject first = Building("Building1", 20);
		Obj("GunSpawn", V(-5, 19), first.transform);
		Enemy(first, 5);
		GameObject second = Building("Building2", 16);
		Obj("CoinSpawn", V(-6, 19), second.transform);
		GameObject third = Building("Building3", 24);
		Obj("CoinSpawn", V(-10, 19), third.transform);
		Enemy(third, 6);
		return new[] { first, second, third };
	}

	static void RoofTop() {
		GameObject manager = Obj("RoofTopGameManager");
		RoofTopGameManager rgm = manager.AddComponent<RoofTopGameManager>();
		manager.AddComponent<AudioSource>();
		rgm.gunFire = new AudioClip { name = "GunFire" };
		rgm.collectSound = new AudioClip { name = "Collect" };
		rgm.backgroundMusic = Obj("BackgroundMusic").AddComponent<AudioSource>();
		rgm.bulletUI = Obj("Bullets").transform;
		// Six bullet icons, all inactive, are created under one parent.
		for (int i = 1; i <= 6; i++)
			Image("Bullet" + i, rgm.bulletUI, false);
		rgm.gunThing = Obj("GunIcon");
		rgm.distanceText = Text("Distance");
		rgm.enemyText = Text("Enemies");
		rgm.coinText = Text("Coins");
		rgm.missionCompleteText = Text("MissionComplete", parent: Obj("MissionCompletePopup").transform);
		// The Animator goes on the popup, which is the mission text's parent.
		rgm.missionCompleteText.transform.parent.gameObject.AddComponent<Animator>();
		// The new-game panel is the one panel here that starts active. Its three start counts
		// start inactive, unlike the mission text.
		rgm.newGameThing = Panel("NewGamePanel", true);
		Transform start = rgm.newGameThing.transform;
		rgm.missionText = Text("MissionText", parent: start);
		rgm.startEnemyText = Text("StartEnemies", parent: start, active: false);
		rgm.startDistanceText = Text("StartDistance", parent: start, active: false);
		rgm.startCoinText = Text("StartCoins", parent: start, active: false);
		rgm.pauseThing = Panel("PausePanel");
		rgm.gameoverThing = Panel("GameOverPanel");
		Transform over = rgm.gameoverThing.transform;
		rgm.missionCompleteHeader = Text("GameOverHeader", parent: over);
		rgm.finalButtonText = Text("GameOverButton", parent: over);
		rgm.finalEnemy = Text("FinalEnemies", parent: over);
		rgm.finalDistance = Text("FinalDistance", parent: over);
		rgm.finalCoin = Text("FinalCoins", parent: over);
		rgm.finalScore = Text("FinalScore", parent: over);

		GameObject runner = Obj("Runner", tag: "Player");
		RunnerController rc = runner.AddComponent<RunnerController>();
		runner.AddComponent<Rigidbody>();
		CapsuleCollider capsule = runner.AddComponent<CapsuleCollider>();
		capsule.center = V(0, 3);
		capsule.height = 6;
		runner.AddComponent<Animator>();
		rc.rgm = rgm;
		rc.boundY = -10;
		// The gun is held at the height of an enemy's body (0 to 2), above the pickups (to 1.5).
		rc.gun = Obj("RunnerGun", V(0.5f, 1.8f), runner.transform);
		rc.gun.AddComponent<LineRenderer>();
		// The flash and the nozzle share the point (1, 1.8) in front of the runner; only the flash
		// starts inactive.
		rc.muzzleFlash = Obj("MuzzleFlash", V(1, 1.8f), runner.transform, active: false);
		rc.nozzle = Obj("Nozzle", V(1, 1.8f), runner.transform);
		rgm.player = rc;

		Looper looper = Obj("Looper").AddComponent<Looper>();
		looper.coinGo = Pickup("Coin", "Coin");
		looper.gunGo = Pickup("GunPickup", "Gun");
		// BuildingY and BuildingZ stay in the scene as 30-wide buildings. Only BuildingZ gets a
		// GunSpawn, one unit above its top centre.
		looper.buildingY = Building("BuildingY", 30);
		looper.buildingZ = Building("BuildingZ", 30);
		Obj("GunSpawn", V(0, 19), looper.buildingZ.transform);
		looper.ground = new Material { name = "Ground" };
		looper.groundSpeed = 0.5f;
		looper.speed = 10;
		looper.spawnZ = 0;

		// The Bound box is a solid 400-wide box tagged Bound, lying 40 units below the runner's
		// origin.
		Box(Obj("Bound", V(0, -40), tag: "Bound"), V(400, 1, 20));
	}
}
