/*
 * Plays the CarChase scene end to end through a Host that takes text commands (load, click, put,
 * wait, key, show) and checks the result through Play's lookups, the Time, Input and PlayerPrefs
 * statics, the Vungle record and the save files in persistentDataPath. Chase gets a test past the
 * tutorial and the start panel into a running chase. Park and ShootEnemyDown either hold the enemy
 * car still or kill it, so that a test can look at one thing at a time. PlayerPrefs, Vungle and
 * the files are static or on disk, so a later load in the same test can see what an earlier one
 * left.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CarChaseTests {
	/// <summary>
	/// The tutorial must be closed before the start panel, because game time stays stopped until
	/// GameStart is clicked.
	/// </summary>
	static Host Chase() {
		Host host = Play.Start();
		host.Do("load CarChase");
		host.Do("click TrafficRunnerScript.ClickCloseTutorial");
		host.Do("click TrafficRunnerScript.GameStart");
		return host;
	}

	static Transform Player => Play.Named("Player").transform;
	static float Fill(string name) => Play.Get<Image>(name).fillAmount;
	/// <summary>
	/// The mission progress file holds isCompleted flags; one test reads them and another edits
	/// them by hand.
	/// </summary>
	static string MissionFile => Path.Combine(Application.persistentDataPath, "trmissions.json");

	/// <summary>Stops the enemy car where it is put, so that it neither drives nor shoots.</summary>
	static void Park(Host host, Vector3 at) {
		Play.Get<CarScript>("EnemyCar").enabled = false;
		host.Do("put EnemyCar " + at.x + " " + at.y + " " + at.z);
	}

	/// <summary>Parks the enemy car to the player car's right, where four side shots kill it.</summary>
	static void ShootEnemyDown(Host host) {
		// Each hit at this spot takes 0.25 off the enemy's health, as
		// ThePlayersCarShootsTheEnemyDown shows, so four hits from 1 to 0 fit within the 3.5
		// seconds.
		Park(host, Player.position + new Vector3(5, 0, 0));
		host.Do("wait 3.5");
	}

	/// <summary>How far the enemy car goes in a frame with the player's car the given gap ahead of it.</summary>
	static float EnemyStep(Host host, float gap) {
		Transform enemy = Play.Named("EnemyCar").transform;
		// With the rotation zeroed, +z is the enemy's forward, so the player lands 0.5 to the side
		// and 4.2 + gap ahead; one 0.02 step then measures the enemy's move.
		enemy.eulerAngles = Vector3.zero;
		Vector3 from = enemy.position;
		host.Do("put Player " + (from.x + 0.5f) + " 0 " + (from.z + 4.2f + gap));
		host.Do("wait 0.02");
		return Vector3.Distance(from, enemy.position);
	}

	[Fact]
	public void StartShowsTheTutorialOnceThenTheMissionBriefing() {
		Host host = Play.Start();
		host.Do("load CarChase");
		Assert.Contains("text Tutorial", host.Do("show"));
		Assert.Equal(0f, Time.timeScale);
		Assert.True(File.Exists(MissionFile));
		Assert.Equal(1, PlayerPrefs.GetInt("TrafficRunPlayed"));
		host.Do("click TrafficRunnerScript.ClickCloseTutorial");
		string screen = host.Do("show");
		Assert.Contains("MissionDescription: Take down the enemy car.", screen);
		Assert.Contains("StartCars: 1", screen);
		Assert.DoesNotContain("StartPowerDashes", screen);
		Assert.Equal(0f, Time.timeScale);
		host.Do("click TrafficRunnerScript.GameStart");
		Assert.Equal(1f, Time.timeScale);
		Assert.True(Play.Named("Player").GetComponent<AudioSource>().isPlaying);
		Assert.DoesNotContain("text StartPanel", host.Do("show"));
		host.Do("load CarChase");
		screen = host.Do("show");
		Assert.DoesNotContain("text Tutorial", screen);
		Assert.Contains("text StartPanel", screen);
	}

	[Fact]
	public void DrivingButtonsSetTorqueAndSteeringWithCapsAndPitch() {
		Host host = Chase();
		CarControllerJStoCS cc = Play.Get<CarControllerJStoCS>("Player");
		Rigidbody body = Play.Get<Rigidbody>("Player");
		host.Do("click ControlCar.MoveForwardStart");
		host.Do("click ControlCar.MoveLeftStart");
		host.Do("wait 0.05");
		// With both buttons held, every wheel is expected to get 1000 torque, but only wheels[1]
		// steers (-25 for left) while wheels[3] stays at 0.
		Assert.All(cc.wheels, w => Assert.Equal(1000f, w.motorTorque));
		Assert.Equal(-25f, cc.wheels[1].steerAngle);
		Assert.Equal(0f, cc.wheels[3].steerAngle);
		host.Do("click ControlCar.MoveLeftEnd");
		host.Do("click ControlCar.MoveForwardEnd");
		host.Do("click ControlCar.MoveBackwardStart");
		host.Do("wait 0.05");
		Assert.Equal(0f, cc.wheels[0].steerAngle);
		Assert.Equal(-1000f, cc.wheels[2].motorTorque);
		// A wheel spinning backward (rpm -5) while reversing is expected to halve the reverse
		// torque from -1000 to -500.
		cc.wheels[0].rpm = -5;
		host.Do("wait 0.05");
		Assert.Equal(-500f, cc.wheels[2].motorTorque);
		// A speed of 200 is expected to be cut to 150 within one step with drag set to 1; at a
		// speed of 100, drag is expected to be 0.259.
		body.velocity = new Vector3(0, 0, 200);
		host.Do("wait 0.02");
		Assert.Equal(150f, body.velocity.magnitude, 2);
		Assert.Equal(1f, body.drag);
		body.velocity = new Vector3(0, 0, 100);
		host.Do("wait 0.02");
		Assert.Equal(0.259f, body.drag, 3);
		body.velocity = new Vector3(0, 0, 15);
		host.Do("wait 0.05");
		Assert.Equal(1.3f, Play.Get<AudioSource>("Player").pitch, 3);
		Assert.Equal(1, cc.gear);
		cc.mobileInput = true;
		// Input.EndFrame does not clear touches, so a touch stays until the test replaces it. A
		// held touch at (850, 50) drives at 1000 torque, and an ended one leaves 0 torque and 10
		// brake.
		Input.touches = new[] { new Touch { phase = TouchPhase.Stationary, position = new Vector2(850, 50) } };
		host.Do("wait 0.02");
		Assert.Equal(1000f, cc.wheels[2].motorTorque);
		Input.touches = new[] { new Touch { phase = TouchPhase.Ended, position = new Vector2(850, 50) } };
		host.Do("wait 0.02");
		Input.touches = new Touch[0];
		Assert.Equal(0f, cc.wheels[2].motorTorque);
		Assert.Equal(10f, cc.wheels[2].brakeTorque);
	}

	[Fact]
	public void TheEnemyCarDrivesTheLoopThenChasesAndShootsThePlayerDown() {
		Host host = Chase();
		Play.Get<ControlCar>("Player").attackDistance = 0;
		// EnemyStep runs first with gap 1 and then with gap 4. The enemy is expected to move less
		// than half as far when the player is only 1 unit beyond the 4.2 offset.
		Assert.True(EnemyStep(host, 1) < EnemyStep(host, 4) / 2);
		host.Do("put Player 30 0 -100");
		SetTarget car = Play.Get<SetTarget>("EnemyCar");
		// first is the enemy's current spawn-point target and second is the point after it along
		// next[0]; with the player far off, the enemy is expected to reach first and turn to
		// second.
		Transform first = car.target, second = first.GetComponent<SpawnPointScript>().next[0];
		Play.Until(host, () => car.target != first, 10);
		Assert.Same(second, car.target);
		// The vector runs from the point after second back toward second, 6 units long. The player
		// is put that far beyond second, on the side away from the next point, and the enemy is
		// then expected to switch its target to the player.
		Vector3 outward = (second.position - second.GetComponent<SpawnPointScript>().next[0].position).normalized * 6;
		host.Do("put Player " + (second.position.x + outward.x) + " 0 " + (second.position.z + outward.z));
		Play.Until(host, () => car.target == Player, 10);
		Play.Until(host, () => Fill("Health") < 1, 10);
		// The first hit on the player is expected to leave the Health fill at 0.83, and a game
		// over with Mission Failed is expected within 20 seconds.
		Assert.Equal(0.83f, Fill("Health"), 3);
		Play.Until(host, () => Time.timeScale == 0, 20);
		string screen = host.Do("show");
		Assert.Contains("text GameOverPanel", screen);
		Assert.Contains("GameOverHeader: Mission Failed", screen);
	}

	[Fact]
	public void ThePlayersCarShootsTheEnemyDownForScoreAndANewEnemy() {
		Host host = Chase();
		// At 20 units to the right the enemy's health stays at 1. At 5 units, one hit within 0.1
		// seconds takes it to 0.75.
		Park(host, Player.position + new Vector3(20, 0, 0));
		host.Do("wait 1");
		Assert.Equal(1f, Fill("EnemyHealth"));
		host.Do("put EnemyCar " + (Player.position.x + 5) + " 0 " + Player.position.z);
		host.Do("wait 0.1");
		Assert.Equal(0.75f, Fill("EnemyHealth"), 3);
		// These 3.4 seconds complete the 3.5 at 5 units that ShootEnemyDown uses. The kill is
		// expected to score 1000, show SpareCar where the enemy was along with an Explosion, and
		// respawn the enemy at full health on one of SpawnPoints' children; SpareCar is expected
		// to be hidden again 5 seconds later.
		host.Do("wait 3.4");
		Assert.Contains("Score: 1000", host.Do("show"));
		Assert.True(Play.Named("SpareCar").activeSelf);
		Assert.Equal(Player.position + new Vector3(5, 0, 0), Play.Named("SpareCar").transform.position);
		Assert.True(Play.Named("Explosion").activeSelf);
		Transform points = Play.Named("SpawnPoints").transform;
		Assert.Contains(Enumerable.Range(0, points.childCount), i => points.GetChild(i).position == Play.Named("EnemyCar").transform.position);
		Assert.Equal(1f, Fill("EnemyHealth"));
		host.Do("wait 5");
		Assert.False(Play.Named("SpareCar").activeSelf);
	}

	[Fact]
	public void RammingTheEnemyCarDamagesIt() {
		Host host = Chase();
		Park(host, Player.position + new Vector3(0, 0, 40));
		Play.Get<Rigidbody>("Player").velocity = new Vector3(0, 0, 10);
		// The player moves at 10 forward and is put 38 units ahead, 2 short of the enemy parked at
		// 40. The contact is expected to take 0.25 off the enemy and play carDash once on
		// GameManager.
		host.Do("put Player " + Player.position.x + " 0 " + (Player.position.z + 38));
		host.Do("wait 0.05");
		Assert.Equal(0.75f, Fill("EnemyHealth"), 3);
		Assert.Contains(Play.Find<TrafficRunnerScript>().carDash, Play.Get<AudioSource>("GameManager").oneShots);
	}

	[Fact]
	public void PickupsAppearAreCollectedOrExpireAndTheNextComes() {
		Host host = Chase();
		Park(host, new Vector3(1000, 0, 1000));
		CarScript car = Play.Get<CarScript>("EnemyCar");
		EnemyScript es = Play.Find<EnemyScript>();
		string[] tags = { "ExtendTime", "SlowEnemy", "PowerDash" };
		// Returns the first active scene object tagged ExtendTime, SlowEnemy or PowerDash, or null
		// when there is none.
		GameObject Pickup() => Engine.sceneObjects.FirstOrDefault(g => tags.Contains(g.tag) && g.activeInHierarchy);
		Play.Until(host, () => Pickup() != null, 21);
		GameObject left = Pickup();
		// The first pickup is left alone. It should still exist 14.5 seconds in and be destroyed a
		// second later, and a destroyed GameObject converts to false.
		host.Do("wait 14.5");
		Assert.True(left);
		host.Do("wait 1");
		Assert.False(left);
		System.Collections.Generic.HashSet<string> seen = new System.Collections.Generic.HashSet<string>();
		// Each round collects the next pickup until all three tags have been seen. The GotShot
		// click first lowers health, so that an ExtendTime refill to 1 can be seen.
		while (seen.Count < 3) {
			Play.Until(host, () => Pickup() != null, 21);
			GameObject pickup = Pickup();
			seen.Add(pickup.tag);
			host.Do("click TrafficRunnerScript.GotShot");
			host.Do("put Player " + pickup.transform.position.x + " 0 " + pickup.transform.position.z);
			host.Do("wait 0.05");
			host.Do("put Player 30 0 -100");
			Assert.False(pickup);
			if (pickup.tag == "ExtendTime")
				Assert.Equal(1f, Fill("Health"));
			else if (pickup.tag == "SlowEnemy")
				Assert.Equal(5f, car.speed);
			else
				Assert.Equal(0.5f, es.healthDamage);
		}
		// After 31 seconds both timed effects are expected to have worn off, leaving the enemy
		// car's speed back at 10 and the damage back at 0.25.
		host.Do("wait 31");
		Assert.Equal(10f, car.speed);
		Assert.Equal(0.25f, es.healthDamage);
	}

	[Fact]
	public void CompletingTheMissionSavesItAndTheNextStartTakesTheNext() {
		Host host = Chase();
		ShootEnemyDown(host);
		Assert.Contains("Notification: Mission Complete", host.Do("show"));
		Assert.Contains("\"isCompleted\": true", File.ReadAllText(MissionFile));
		host.Do("load CarChase");
		string screen = host.Do("show");
		Assert.Contains("MissionDescription: Grab a power dash and a medipack.", screen);
		Assert.Contains("StartPowerDashes: 1", screen);
		Assert.Contains("StartMedipacks: 1", screen);
		Assert.DoesNotContain("StartCars", screen);
		// Replace changes every "isCompleted": false in the indented file, which marks every
		// mission done. The next load is then expected to skip the start panel and run at
		// timeScale 1.
		File.WriteAllText(MissionFile, File.ReadAllText(MissionFile).Replace("\"isCompleted\": false", "\"isCompleted\": true"));
		host.Do("load CarChase");
		Assert.DoesNotContain("text StartPanel", host.Do("show"));
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void GameOverSavesTheBestScoreAndAnAdvertOffersToContinue() {
		Host host = Play.Start();
		// The best-score file is written before the load, so the game starts from 500, which the
		// 1000 scored here is expected to replace.
		File.WriteAllText(Path.Combine(Application.persistentDataPath, "trusr.dat"), "{\"highscore\":500}");
		host.Do("load CarChase");
		host.Do("click TrafficRunnerScript.ClickCloseTutorial");
		host.Do("click TrafficRunnerScript.GameStart");
		host.Do("click TrafficRunnerScript.ClickTogglePause");
		Assert.Contains("text PausePanel", host.Do("show"));
		Assert.Equal(0f, Time.timeScale);
		// The Escape key, pressed through the host, is expected to close the pause and bring
		// timeScale back to 1.
		host.Do("key Escape");
		Assert.Equal(1f, Time.timeScale);
		ShootEnemyDown(host);
		// Six GotShot clicks end the game. Because the mission was done first, the header is
		// expected to read Mission Complete.
		for (int i = 0; i < 6; i++)
			host.Do("click TrafficRunnerScript.GotShot");
		string screen = host.Do("show");
		Assert.Contains("text GameOverPanel", screen);
		Assert.Contains("GameOverHeader: Mission Complete", screen);
		Assert.Contains("FinalScore: 1000", screen);
		Assert.Contains("\"highscore\":1000", File.ReadAllText(Path.Combine(Application.persistentDataPath, "trusr.dat")));

		host = Chase();
		// advertReady is set only after the first run has ended straight on game over. With an
		// advert ready, a death offers SaveMePanel, and ClickSaveMe refills health, resumes time
		// and plays an incentivized advert.
		Vungle.advertReady = true;
		for (int i = 0; i < 6; i++)
			host.Do("click TrafficRunnerScript.GotShot");
		Assert.Contains("text SaveMePanel", host.Do("show"));
		host.Do("click TrafficRunnerScript.ClickSaveMe");
		Assert.Equal(1f, Fill("Health"));
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(true, Vungle.played.Last()["incentivized"]);
		for (int i = 0; i < 6; i++)
			host.Do("click TrafficRunnerScript.GotShot");
		// The second death offers SaveMePanel again; its bar should read 0.2 four seconds in, then
		// give way by 5.5 seconds to game over and a non-incentivized advert.
		host.Do("wait 4");
		Assert.Contains("image SaveMeBar: 0.2", host.Do("show"));
		host.Do("wait 1.5");
		screen = host.Do("show");
		Assert.Contains("text GameOverPanel", screen);
		Assert.DoesNotContain("text SaveMePanel", screen);
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(false, Vungle.played.Last()["incentivized"]);
		Assert.Contains("scene CarChase", host.Do("click SceneClicks.ClickRestart"));
		Assert.Contains("scene ForceGame", host.Do("click SceneClicks.ClickHome"));
	}

	[Fact]
	public void AContactWithACarBodyPutsTheCarBackUpright() {
		Host host = Chase();
		Park(host, new Vector3(1000, 0, 1000));
		// The car is rolled onto its roof and put 0.5 up. After 0.05 seconds it is expected back
		// on the ground at y 0, keeping its 30-degree heading with the roll gone.
		Player.eulerAngles = new Vector3(0, 30, 180);
		host.Do("put Player -100 0.5 -100");
		host.Do("wait 0.05");
		Assert.Equal(new Vector3(-100, 0, -100), Player.position);
		Assert.Equal(new Vector3(0, 30, 0), Player.eulerAngles);
	}

	[Fact]
	public void AntiRollBarPedestrianAndTrafficCarSpark() {
		Host host = Chase();
		host.Do("put Pedestrian 155 0 0");
		host.Do("put Player 200 0 0");
		host.Do("wait 0.05");
		TSSimpleCar_Wheel left = Play.Get<TSSimpleCar_Wheel>("TrafficWheelLeft");
		// TSSimpleCar_Wheel's compression is 1 - hit distance / suspensionLength, so 0.4 means the
		// ray hit at 0.6 of the length. The two sides are expected to push with opposite anti-roll
		// forces of 1800.
		Assert.Equal(0.4f, left.compression, 3);
		Assert.Equal(1800f, left.AntiRollBarForce, 0);
		Assert.Equal(-1800f, Play.Get<TSSimpleCar_Wheel>("TrafficWheelRight").AntiRollBarForce, 0);
		Animator walker = Play.Get<Animator>("Pedestrian");
		// The pedestrian is expected to walk at Speed 1 while turning hard, with a Direction below
		// -20, and to keep its rotation frozen.
		Assert.Equal(1f, walker.GetFloat("Speed"));
		Assert.True(walker.GetFloat("Direction") < -20f);
		Assert.Equal(RigidbodyConstraints.FreezeRotation, Play.Get<Rigidbody>("Pedestrian").constraints);
		Assert.True(Play.Named("Spark").activeSelf);
		Assert.True(Play.Get<ParticleSystem>("Spark").isPlaying);
	}
}
