/*
 * Plays the rooftop runner scene RTRGame through the host. Run starts fresh, loads the scene and
 * clicks proceed so that time runs. Put teleports the runner and waits 0.05 seconds, Safe parks it
 * at height 50, Live lists active objects by name, and EnemyBetween polls through Play.Until for a
 * standing enemy. The tests cover the mission screen and its saved files, swipes and bounds,
 * coins, the gun and its bullets, scoring and the high score, pause, the building looper and the
 * enemies' actions.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class RoofTopTests {
	static Host Run() {
		Host host = Play.Start();
		host.Do("load RTRGame");
		host.Do("click RoofTopGameManager.ClickProceed");
		return host;
	}

	static RunnerController Runner => Play.Get<RunnerController>("Runner");
	static string Text(string name) => Play.Get<UnityEngine.UI.Text>(name).text;
	static string Saved(string file) => File.ReadAllText(Path.Combine(Application.persistentDataPath, file));

	static void Put(Host host, float x, float y) {
		host.Do("put Runner " + x + " " + y + " 0");
		host.Do("wait 0.05");
	}

	/// <summary>Above all that comes, where nothing touches the runner.</summary>
	static void Safe(Host host) => Put(host, 0, 50);

	/// <summary>
	/// Only objects active in the hierarchy count, so inactive pooled clones are skipped.
	/// </summary>
	static GameObject[] Live(string name) => Engine.sceneObjects.Where(g => g.name == name && g.activeInHierarchy).ToArray();

	/// <summary>Waits for a standing enemy between the given x.</summary>
	static GameObject EnemyBetween(Host host, float from, float to) {
		// Requiring the box collider to be on leaves out enemies that were shot or knocked down,
		// whose colliders the tests show turned off. Find runs again after the wait because the
		// live list keeps changing.
		GameObject Find() => Live("Enemy").FirstOrDefault(e => e.transform.position.x > from && e.transform.position.x < to && e.GetComponent<BoxCollider>().enabled);
		Play.Until(host, () => Find() != null, 30);
		return Find();
	}

	/// <summary>
	/// At the start the gun pickup sits on BuildingZ at x 54; putting the runner there arms it, and
	/// then the runner goes back to x 0.
	/// </summary>
	static void TakeTheGun(Host host) {
		Put(host, 54, 0);
		Put(host, 0, 0);
	}

	[Fact]
	public void StartShowsTheMissionGoalsAndWaitsForProceed() {
		Host host = Play.Start();
		// A fresh start opens mission 3 with a one-enemy goal and writes rtrmission.json and
		// rtrusr.dat. It also holds the time scale at 0 with the runner hidden until proceed.
		host.Do("load RTRGame");
		string screen = host.Do("show");
		Assert.Contains("MissionText: Knock down 1 enemy", screen);
		Assert.Contains("StartEnemies: 1", screen);
		Assert.DoesNotContain("StartDistance", screen);
		Assert.Contains("\"missionId\": 3", Saved("rtrmission.json"));
		Assert.Contains("currentMission", Saved("rtrusr.dat"));
		Assert.Equal(0f, Time.timeScale);
		Assert.False(Play.Named("Runner").activeSelf);
		host.Do("click RoofTopGameManager.ClickProceed");
		Assert.Equal(1f, Time.timeScale);
		Assert.True(Play.Named("Runner").activeSelf);
		Assert.DoesNotContain("NewGamePanel", host.Do("show"));
		// Setting currentMission to 2 and reloading shows that mission's distance and coin goals.
		// Replacing every false isComplete with true then gives the Good job! text.
		File.WriteAllText(Path.Combine(Application.persistentDataPath, "rtrusr.dat"), "{\"currentMission\":2,\"highScore\":0}");
		host.Do("load RTRGame");
		screen = host.Do("show");
		Assert.Contains("MissionText: Run 50m / Collect 5 coins", screen);
		Assert.Contains("StartCoins: 5", screen);
		Assert.DoesNotContain("StartEnemies", screen);
		string missions = Path.Combine(Application.persistentDataPath, "rtrmission.json");
		File.WriteAllText(missions, File.ReadAllText(missions).Replace("\"isComplete\": false", "\"isComplete\": true"));
		host.Do("load RTRGame");
		Assert.Contains("MissionText: Good job!", host.Do("show"));
	}

	[Fact]
	public void SwipesJumpOverABuildingAndSlideAndLeavingTheBoundsEndsTheRun() {
		Host host = Run();
		CapsuleCollider body = Play.Get<CapsuleCollider>("Runner");
		Animator anim = Play.Get<Animator>("Runner");
		host.Do("wait 0.5");
		// Swipe up jumps and raises the capsule centre from 3 to 5 for about 0.6 seconds. Swipe
		// down slides and cuts the height from 6 to 2 for about 0.8 seconds.
		host.Do("swipe up");
		Assert.Contains("jump", anim.triggers);
		Assert.Equal(5f, body.center.y);
		Assert.True(Play.Get<Rigidbody>("Runner").velocity.y > 0);
		host.Do("wait 0.6");
		Assert.Equal(3f, body.center.y);
		host.Do("swipe down");
		Assert.Contains("slide", anim.triggers);
		Assert.Equal(2f, body.height);
		host.Do("wait 0.8");
		Assert.Equal(6f, body.height);
		// With BuildingY moved far below, a further swipe up adds no second jump. Putting the
		// runner at x -3 kills it and shows Game Over.
		host.Do("put BuildingY 0 -100 0");
		host.Do("swipe up");
		Assert.Single(anim.triggers, "jump");
		Put(host, -3, 0);
		Assert.True(Runner.isDead);
		Assert.Contains("text GameOverPanel", host.Do("show"));

		host = Run();
		// Moving the Bound object onto the runner also kills it.
		host.Do("put Bound 0 3 0");
		host.Do("wait 0.05");
		Assert.True(Runner.isDead);
	}

	[Fact]
	public void CoinsCountAndTheGunPickupArmsTheRunner() {
		Host host = Run();
		// Reaching the gun at x 54 shows the icon, the gun and Bullet6, and leaves no gun pickup
		// clone on BuildingZ.
		Put(host, 54, 0);
		Assert.True(Play.Named("GunIcon").activeSelf);
		Assert.True(Play.Named("RunnerGun").activeSelf);
		Assert.True(Play.Named("Bullet6").activeSelf);
		Assert.DoesNotContain(Live("GunPickup(Clone)"), g => g.transform.parent.name == "BuildingZ");
		Safe(host);
		// The test waits until a coin has scrolled below x 40 and picks the last one listed, which
		// must not share a building with a gun pickup. Collecting it destroys the coin, shows
		// Coins: 1 and plays the collect sound as a one-shot.
		Play.Until(host, () => Live("Coin(Clone)").Any(c => c.transform.position.x < 40), 60);
		GameObject coin = Live("Coin(Clone)").Last();
		Assert.DoesNotContain(Live("GunPickup(Clone)"), g => g.transform.parent == coin.transform.parent);
		Put(host, coin.transform.position.x, 0);
		Assert.False(coin);
		Assert.Contains("Coins: 1", host.Do("show"));
		Assert.Contains(Play.Find<RoofTopGameManager>().collectSound, Play.Get<AudioSource>("RoofTopGameManager").oneShots);
	}

	[Fact]
	public void ShootingKillsTheEnemyAheadAndSpendsTheBullets() {
		Host host = Run();
		// Shooting before the gun is taken draws no line.
		host.Do("click RoofTopGameManager.ClickShoot");
		Assert.Empty(Play.Get<LineRenderer>("RunnerGun").positions);
		TakeTheGun(host);
		Safe(host);
		// With the runner at 0, the S key shoots the standing enemy 4 to 10 units ahead. The enemy
		// gets a death trigger and its colliders turn off, Bullet6 is spent, and the shot line
		// ends between x 3 and the enemy.
		GameObject enemy = EnemyBetween(host, 4, 10);
		host.Do("put Runner 0 0 0");
		host.Do("key S");
		Assert.Contains("death", enemy.GetComponent<Animator>().triggers);
		Assert.All(enemy.GetComponents<BoxCollider>(), b => Assert.False(b.enabled));
		Assert.False(Play.Named("Bullet6").activeSelf);
		Assert.True(Play.Named("Bullet5").activeSelf);
		Assert.InRange(Play.Get<LineRenderer>("RunnerGun").GetPosition(1).x, 3f, enemy.transform.position.x);
		// Five more shots spend Bullet5 down to Bullet1, after which the icon and the gun hide.
		// Afterwards the runner survives two seconds at x 0.
		for (int i = 0; i < 5; i++)
			host.Do("click RoofTopGameManager.ClickShoot");
		Assert.False(Play.Named("Bullet1").activeSelf);
		Assert.False(Play.Named("GunIcon").activeSelf);
		Assert.False(Play.Named("RunnerGun").activeSelf);
		Put(host, 0, 0);
		host.Do("wait 2");
		Assert.False(Runner.isDead);
	}

	[Fact]
	public void MissionGoalsCompleteAndSaveAndGameOverScores() {
		Host host = Run();
		Safe(host);
		// Putting the runner at the enemy's x and y 3 counts one enemy. That completes mission 3,
		// shows the popup and saves the mission as complete.
		GameObject enemy = EnemyBetween(host, 5, 40);
		Put(host, enemy.transform.position.x, 3);
		Safe(host);
		Assert.Contains("Enemies: 1", host.Do("show"));
		Assert.Contains("Show", Play.Get<Animator>("MissionCompletePopup").triggers);
		Assert.Contains("\"isComplete\": true", Saved("rtrmission.json"));
		// The enemy scores 100, so the final score is 100 plus the distance, and it is saved as
		// the high score.
		Put(host, -3, 0);
		int distance = int.Parse(Text("FinalDistance"));
		string screen = host.Do("show");
		Assert.Contains("GameOverHeader: Mission Complete", screen);
		Assert.Contains("FinalEnemies: 100", screen);
		Assert.Contains("FinalScore: " + (100 + distance), screen);
		Assert.Contains("\"highScore\":" + (100 + distance), Saved("rtrusr.dat"));

		// Restart moves on to the 50m mission. Coins are taken one at a time, each once it has
		// scrolled below x 60, until five are collected. A Split length of 3 means two isComplete
		// true markers are now saved.
		Assert.Contains("scene RTRGame", host.Do("click RoofTopGameManager.ClickRestart"));
		Assert.Contains("MissionText: Run 50m", host.Do("show"));
		host.Do("click RoofTopGameManager.ClickProceed");
		Safe(host);
		while (!int.TryParse(Text("Coins"), out int collected) || collected < 5) {
			Play.Until(host, () => Live("Coin(Clone)").Any(c => c.transform.position.x < 60), 60);
			Put(host, Live("Coin(Clone)").First(c => c.transform.position.x < 60).transform.position.x, 0);
			Safe(host);
		}
		Play.Until(host, () => Saved("rtrmission.json").Split("\"isComplete\": true").Length == 3, 30);
		Put(host, -3, 0);
		int coins = int.Parse(Text("Coins")), best = int.Parse(Text("FinalScore"));
		// Coins score 10 each, and that is added to the distance.
		Assert.Equal(10 * coins + int.Parse(Text("FinalDistance")), best);
		Assert.Equal(10 * coins, int.Parse(Text("FinalCoins")));
		Assert.Contains("GameOverHeader: Mission Complete", host.Do("show"));
		// A third run that dies at once is Mission Failed with a Retry button. The saved high
		// score stays the larger of the two earlier scores.
		host.Do("click RoofTopGameManager.ClickRestart");
		host.Do("click RoofTopGameManager.ClickProceed");
		Put(host, -3, 0);
		screen = host.Do("show");
		Assert.Contains("GameOverHeader: Mission Failed", screen);
		Assert.Contains("GameOverButton: Retry", screen);
		Assert.Contains("\"highScore\":" + System.Math.Max(best, 100 + distance), Saved("rtrusr.dat"));
	}

	[Fact]
	public void PauseQuitAndRestart() {
		Host host = Run();
		// Escape also resumes from the pause panel. Restart reloads RTRGame, and Quit opens
		// ForceGame.
		host.Do("click RoofTopGameManager.TogglePause");
		Assert.Equal(0f, Time.timeScale);
		Assert.Contains("text PausePanel", host.Do("show"));
		host.Do("key Escape");
		Assert.Equal(1f, Time.timeScale);
		Assert.Contains("scene RTRGame", host.Do("click RoofTopGameManager.ClickRestart"));
		Assert.Contains("scene ForceGame", host.Do("click RoofTopGameManager.ClickQuit"));
	}

	[Fact]
	public void TheLooperScrollsAndRecyclesObstaclesWithTheirPickups() {
		Host host = Play.Start();
		host.Do("load RTRGame");
		// Before proceed, BuildingY is at 14 and BuildingZ is at 54 carrying the gun pickup, and
		// the pool holds three building clones, two active and one waiting. The nearer clone sits
		// 15 + half its width + 10 beyond 54; a width of 20 gives 54 + 15 + 10 + 10 = 89.
		Assert.Equal(14, Play.Named("BuildingY").transform.position.x, 0);
		Assert.Equal(54, Play.Named("BuildingZ").transform.position.x, 0);
		Assert.Equal(54, Live("GunPickup(Clone)").First(g => g.transform.parent.name == "BuildingZ").transform.position.x, 0);
		GameObject[] pool = Engine.sceneObjects.Where(g => g.name.StartsWith("Building") && g.name.EndsWith("(Clone)")).ToArray();
		Assert.Equal(3, pool.Length);
		GameObject first = pool.Where(g => g.activeSelf).OrderBy(g => g.transform.position.x).First();
		GameObject second = pool.Where(g => g.activeSelf).OrderBy(g => g.transform.position.x).Last();
		GameObject waiting = pool.Single(g => !g.activeSelf);
		Assert.Equal(54 + 15 + first.GetComponent<BoxCollider>().size.x / 2 + 10, first.transform.position.x, 0);
		// Running until the gun icon shows leaves BuildingY inactive and brings BuildingZ to
		// between -10 and 5.
		host.Do("click RoofTopGameManager.ClickProceed");
		Play.Until(host, () => Play.Named("GunIcon").activeSelf, 10);
		Assert.True(Play.Named("Bullet6").activeSelf);
		Assert.False(Play.Named("BuildingY").activeSelf);
		Assert.InRange(Play.Named("BuildingZ").transform.position.x, -10f, 5f);
		Safe(host);
		// Buildings move left 10 units a second, the ground texture offset falls below -0.4, and
		// the clones placed on a building are its children.
		float x = first.transform.position.x;
		host.Do("wait 1");
		Assert.Equal(x - 10, first.transform.position.x, 0);
		Assert.True(Play.Find<Looper>().ground.GetTextureOffset("_MainTex").x < -0.4f);
		Assert.Contains(Engine.sceneObjects, g => g.transform.parent == first.transform && g.name.EndsWith("(Clone)"));
		// Once the first clone turns inactive, its child clones are gone and the waiting building
		// is placed after the second one. The gap is half of each width plus 10; widths 20 and 30
		// give 10 + 15 + 10 = 35.
		Play.Until(host, () => !first.activeSelf, 15);
		Assert.DoesNotContain(Engine.sceneObjects, g => g.transform.parent == first.transform && g.name.EndsWith("(Clone)"));
		Assert.True(waiting.activeSelf);
		float gap = second.GetComponent<BoxCollider>().size.x / 2 + waiting.GetComponent<BoxCollider>().size.x / 2 + 10;
		Assert.Equal(second.transform.position.x + gap, waiting.transform.position.x, 0);
	}

	[Fact]
	public void TheEnemyShootsPunchesFallsAndItsBulletsGo() {
		Host host = Run();
		Safe(host);
		// An enemy 15 to 40 units ahead has no triggers until the runner is 6 units before it, and
		// then it shoots. Its first bullet is kept to check later.
		GameObject enemy = EnemyBetween(host, 15, 40);
		Animator anim = enemy.GetComponent<Animator>();
		Assert.Empty(anim.triggers);
		Put(host, enemy.transform.position.x - 6, 0);
		Assert.Contains("shoot", anim.triggers);
		GameObject bullet = Live("EnemyBullet(Clone)").First();
		// Re-placing the runner at y 3 up to 40 times waits for a second shot, and by then the
		// enemy's line renderer is on.
		for (int i = 0; i < 40 && anim.triggers.Count(t => t == "shoot") < 2; i++)
			Put(host, enemy.transform.position.x - 6, 3);
		Assert.True(enemy.GetComponent<LineRenderer>().enabled);
		// Leaving makes the enemy punch, and its bullet is then more than a unit to its left.
		// Returning 6 units before it at ground level makes it fall with its colliders off. After
		// 4.5 seconds the bullet has been destroyed and the runner is alive.
		Safe(host);
		Assert.Contains("punch", anim.triggers);
		Assert.True(bullet.transform.position.x < enemy.transform.position.x - 1);
		Put(host, enemy.transform.position.x - 6, 0);
		Assert.Contains("fall", anim.triggers);
		Assert.All(enemy.GetComponents<BoxCollider>(), b => Assert.False(b.enabled));
		Safe(host);
		host.Do("wait 4.5");
		Assert.False(bullet);
		Assert.False(Runner.isDead);
	}
}
