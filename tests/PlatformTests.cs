/*
 * Exercises the platformer levels through the host. Level starts fresh, loads PL0n and dismisses
 * the tutorial. Visit teleports the player to an x and y at depth -3, then lets 0.1 seconds pass
 * so that contacts at that spot register. The tests check movement and jumping, the gun and the
 * enemy, death with and without an advert, level completion, pause and zoom, and the door,
 * elevator, slope, wall climb, zipline, capture joint and camera found at fixed x positions along
 * the level.
 */
using UnityEngine;
using Xunit;

public class PlatformTests {
	/// <summary>
	/// The scene name is PL0 plus the number, so 3 gives PL03 and only levels 1 to 9 form a valid
	/// name.
	/// </summary>
	static Host Level(int level = 1) {
		Host host = Play.Start();
		host.Do("load PL0" + level);
		host.Do("click PlatformGameManager.ClickDisableTutorial");
		return host;
	}

	static PlatformPlayerController Player => Play.Get<PlatformPlayerController>("Player");
	static Animator PlayerAnim => Play.Get<Animator>("Player");

	/// <summary>
	/// Depth stays at -3, the player's usual z; inside an elevator the tests see -1. The wait lets
	/// physics step so that triggers at the new spot fire.
	/// </summary>
	static void Visit(Host host, float x, float y = 0) {
		host.Do("put Player " + x + " " + y + " -3");
		host.Do("wait 0.1");
	}

	[Fact]
	public void LevelStartsPausedBehindTheTutorialAndTimesTheRun() {
		Host host = Play.Start();
		// StealthPlayed alone does not set AllGamesPlayed. Once the platformer has marked
		// PlatformerPlayed and TrafficRunPlayed is also set, reloading PL01 sets it to 1.
		PlayerPrefs.SetInt("StealthPlayed", 1);
		host.Do("load PL01");
		host.Do("wait 1");
		// Behind the tutorial the timer stays at 0:00.00 although a second has passed. After 61
		// seconds of play it reads 1:01.00, in minutes:seconds.hundredths.
		Assert.Contains("text Tutorial", host.Do("show"));
		Assert.Contains("Timer: 0:00.00", host.Do("show"));
		Assert.False(PlayerPrefs.HasKey("AllGamesPlayed"));
		host.Do("click PlatformGameManager.ClickDisableTutorial");
		host.Do("wait 61");
		string screen = host.Do("show");
		Assert.Contains("Timer: 1:01.00", screen);
		Assert.DoesNotContain("text Tutorial", screen);
		Assert.Equal(1, PlayerPrefs.GetInt("PlatformerPlayed"));
		PlayerPrefs.SetInt("TrafficRunPlayed", 1);
		host.Do("load PL01");
		Assert.Equal(1, PlayerPrefs.GetInt("AllGamesPlayed"));
	}

	[Fact]
	public void NavigationTurnsAndWalksAndAContactEndsTheJump() {
		Host host = Level();
		// PressNav 1 faces the player right (y 90) and -1 faces it left (y 270). Move stays true
		// while either direction is held and turns false only when both are released.
		host.Do("click PlatformPlayerController.PressNav 1");
		Assert.Equal(90f, Player.transform.eulerAngles.y, 2);
		Assert.True(PlayerAnim.GetBool("Move"));
		host.Do("click PlatformPlayerController.PressNav -1");
		Assert.Equal(270f, Player.transform.eulerAngles.y, 2);
		host.Do("click PlatformPlayerController.LeaveNav 1");
		Assert.True(PlayerAnim.GetBool("Move"));
		host.Do("click PlatformPlayerController.LeaveNav -1");
		Assert.False(PlayerAnim.GetBool("Move"));
		// Two clicks in the air give one Jump trigger and a vertical speed of 2. After the contact
		// at x 28, one more click gives a second Jump trigger and a speed of 4.
		host.Do("click PlatformPlayerController.ClickJump");
		host.Do("click PlatformPlayerController.ClickJump");
		Rigidbody2D body = Play.Get<Rigidbody2D>("Player");
		Assert.Equal(2f, body.velocity.y, 3);
		Visit(host, 28);
		host.Do("click PlatformPlayerController.ClickJump");
		Assert.Equal(4f, body.velocity.y, 3);
		Assert.Equal(2, PlayerAnim.triggers.FindAll(t => t == "Jump").Count);
	}

	[Fact]
	public void TheGunKillsTheEnemyAheadAndItsPickupComesBackWhenEmpty() {
		Host host = Level();
		host.Do("click PlatformPlayerController.ClickAttack");
		// Visiting x 3 picks up the gun and hides its pickup.
		Visit(host, 3);
		Assert.True(Player.gun.activeSelf);
		Assert.False(Play.Named("GunPickup").activeSelf);
		Visit(host, 5);
		// Facing right at x 5, one attack triggers the enemy's death and moves it to layer 8. The
		// next attack brings the gun pickup back, and a second later the gun is hidden.
		host.Do("click PlatformPlayerController.PressNav 1");
		host.Do("click PlatformPlayerController.ClickAttack");
		Assert.Contains("death", Play.Get<Animator>("Enemy").triggers);
		Assert.Equal(8, Play.Named("Enemy").layer);
		host.Do("click PlatformPlayerController.ClickAttack");
		Assert.True(Play.Named("GunPickup").activeSelf);
		host.Do("wait 1");
		Assert.False(Player.gun.activeSelf);
		// The spot at x 10 kills the player in the next test, but here, with the enemy dead, it
		// does not.
		Visit(host, 10);
		host.Do("wait 1");
		Assert.True(Player.alive);
	}

	[Fact]
	public void DeathWithoutAnAdvertShowsGameOver() {
		Host host = Level();
		// With no advert ready, dying at x 10 plays a dead trigger, shows Game Over and sets the
		// time scale to 0.
		Visit(host, 10);
		host.Do("wait 1");
		Assert.False(Player.alive);
		Assert.Contains("dead", string.Join(",", PlayerAnim.triggers).ToLower());
		Assert.Contains("text GameOverPanel", host.Do("show"));
		Assert.Equal(0f, Time.timeScale);

		host = Level();
		// At (82, -5) the player dies at once, with no wait needed.
		Visit(host, 82, -5);
		Assert.False(Player.alive);
		Assert.Contains("text GameOverPanel", host.Do("show"));
	}

	[Fact]
	public void AnAdvertLetsThePlayerContinueFromTheCheckpointSavedOnce() {
		Host host = Level();
		// With an advert ready, the checkpoint is saved only once. Revisiting 20.2 after 16 leaves
		// it at 20, so continuing places the player at (20, 0, -3), not at x 20.2.
		Vungle.advertReady = true;
		Visit(host, 20);
		Visit(host, 16);
		Visit(host, 20.2f);
		// Taking the gun at 3 and then dying at 10 shows the save-me panel instead of Game Over,
		// and its bar has already run down to between 0.7 and 0.95.
		Visit(host, 3);
		Visit(host, 10);
		host.Do("wait 1");
		string screen = host.Do("show");
		Assert.Contains("text SaveMePanel", screen);
		Assert.DoesNotContain("text GameOverPanel", screen);
		Assert.InRange(Play.Get<UnityEngine.UI.Image>("SaveMeBar").fillAmount, 0.7f, 0.95f);
		// Continuing revives the player at the checkpoint, drops the gun and shows its pickup
		// again, records an incentivized advert play and sets the time scale back to 1.
		host.Do("click PlatformGameManager.ClickSaveMe");
		Assert.True(Player.alive);
		Assert.Equal(new Vector3(20, 0, -3), Player.transform.position);
		Assert.False(Player.gun.activeSelf);
		Assert.True(Play.Named("GunPickup").activeSelf);
		Assert.Equal(true, Vungle.played[Vungle.played.Count - 1]["incentivized"]);
		Assert.Equal(1f, Time.timeScale);
		// A second death shows no save-me panel. Game Over appears between 4 and 5.5 seconds
		// later.
		Visit(host, 82, -5);
		host.Do("wait 4");
		Assert.DoesNotContain("text GameOverPanel", host.Do("show"));
		host.Do("wait 1.5");
		screen = host.Do("show");
		Assert.Contains("text GameOverPanel", screen);
		Assert.DoesNotContain("text SaveMePanel", screen);
	}

	[Fact]
	public void LevelEndStoresTheNextLevelOnceAndNextLeadsOnOrHome() {
		Host host = Level();
		// The level end is at x 88. Touching it, stepping back and touching it again stores level
		// 2 once rather than 3.
		Visit(host, 88);
		Visit(host, 86);
		Visit(host, 88);
		Assert.Equal(2, PlayerPrefs.GetInt("PlatformCurrentLevel"));
		Assert.Contains("text LevelCompletePanel", host.Do("show"));
		Assert.Contains("scene PL02", host.Do("click PlatformGameManager.ClickNext"));
		// From level 5 the stored level becomes 6, and Next goes to the ForceGame menu instead of
		// another level scene.
		PlayerPrefs.SetInt("PlatformCurrentLevel", 5);
		host.Do("load PL05");
		host.Do("click PlatformGameManager.ClickDisableTutorial");
		Visit(host, 88);
		Assert.Equal(6, PlayerPrefs.GetInt("PlatformCurrentLevel"));
		Assert.Contains("scene ForceGame", host.Do("click PlatformGameManager.ClickNext"));
	}

	[Fact]
	public void PauseZoomHomeAndRestart() {
		Host host = Level(3);
		// Pause sets the time scale to 0 and shows the pause panel, and a second click sets it
		// back to 1. ToggleZoom 1 moves the orthographic size to 8 within a second, and -1 moves
		// it back to 5.
		host.Do("click PlatformGameManager.ClickTogglePause");
		Assert.Equal(0f, Time.timeScale);
		Assert.Contains("text PausePanel", host.Do("show"));
		host.Do("click PlatformGameManager.ClickTogglePause");
		Assert.Equal(1f, Time.timeScale);
		host.Do("click PlatformGameManager.ToggleZoom 1");
		host.Do("wait 1");
		Assert.Equal(8f, Camera.main.orthographicSize, 3);
		host.Do("click PlatformGameManager.ToggleZoom -1");
		host.Do("wait 1");
		Assert.Equal(5f, Camera.main.orthographicSize, 3);
		// Restart reloads the current level PL03, and Home opens ForceGame.
		Assert.Contains("scene PL03", host.Do("click PlatformGameManager.ClickResart"));
		Assert.Contains("scene ForceGame", host.Do("click PlatformGameManager.ClickHome"));
	}

	[Fact]
	public void TheKeyUnlocksTheDoorThatSwingsOpenAndShut() {
		Host host = Level();
		// The door starts shut at y 90, and walking to 28 without the key does not open it. The
		// key at 24 hides the lock sign. After that the door swings to 0 and its locked collider
		// turns off, and moving on to 31 shuts the door and turns the collider back on.
		Transform door = Play.Named("Door").transform;
		Visit(host, 28);
		host.Do("wait 2");
		Assert.Equal(90f, door.eulerAngles.y, 1);
		Visit(host, 24);
		Assert.False(Play.Get<SpriteRenderer>("LockSign").enabled);
		Visit(host, 28);
		host.Do("wait 3");
		Assert.Equal(0f, door.localRotation.eulerAngles.y, 1);
		Assert.False(Play.Get<EdgeCollider2D>("LockedDoor").enabled);
		Visit(host, 31);
		host.Do("wait 3");
		Assert.Equal(90f, door.eulerAngles.y, 1);
		Assert.True(Play.Get<EdgeCollider2D>("LockedDoor").enabled);
	}

	[Fact]
	public void TheElevatorPairCarriesThePlayerUp() {
		Host host = Level();
		// Use at x 34 opens the lower elevator. The elevator's ReadyToComeOut and ReadyToMove
		// methods are clicked here one by one. Entering puts the player at z -1, and the upper
		// car's ReadyToComeOut lets it out at (34, 8, -3). The ride down works the same way in
		// reverse.
		Visit(host, 34);
		host.Do("click PlatformPlayerController.ClickUse");
		Assert.Contains("OpenElevator", Play.Get<Animator>("ElevatorDown").triggers);
		host.Do("click ElevatorDown.ReadyToComeOut");
		Assert.Equal(-1f, Player.transform.position.z);
		host.Do("click ElevatorDown.ReadyToMove");
		host.Do("wait 0.1");
		host.Do("click ElevatorUp.ReadyToComeOut");
		Assert.Equal(new Vector3(34, 8, -3), Player.transform.position);
		Assert.Contains("OpenElevator", Play.Get<Animator>("ElevatorUp").triggers);
		host.Do("click PlatformPlayerController.ClickUse");
		Assert.Equal(-1f, Player.transform.position.z);
		host.Do("click ElevatorUp.ReadyToMove");
		host.Do("wait 0.1");
		host.Do("click ElevatorDown.ReadyToComeOut");
		Assert.Equal(new Vector3(34, 0, -3), Player.transform.position);
		// After these detours, Use leaves the player where it stands, both at the upper car's spot
		// and at (40, 5).
		Visit(host, 40);
		Visit(host, 34, 8);
		host.Do("click PlatformPlayerController.ClickUse");
		Assert.Equal(new Vector3(34, 8, -3), Player.transform.position);
		Visit(host, 40, 5);
		Visit(host, 34, 8);
		Visit(host, 40, 5);
		host.Do("click PlatformPlayerController.ClickUse");
		Assert.Equal(new Vector3(40, 5, -3), Player.transform.position);
	}

	[Fact]
	public void TheSlopeSlidesFromStartToEndOnce() {
		Host host = Level();
		// Use at the slope start (47, 3) snaps the player to (46, 4) and slides it to (52, 0)
		// within two seconds. After the slide the slope's second collider is solid, so a second
		// Use leaves the player at the start.
		Visit(host, 47, 3);
		host.Do("click PlatformPlayerController.ClickUse");
		Assert.Equal(new Vector3(46, 4, -3), Player.transform.position);
		host.Do("wait 0.5");
		Assert.InRange(Player.transform.position.x, 47f, 52f);
		host.Do("wait 1.5");
		Assert.Equal(new Vector3(52, 0, -3), Player.transform.position);
		Assert.False(Play.Named("Slope").GetComponents<BoxCollider2D>()[1].isTrigger);
		Visit(host, 47, 3);
		host.Do("click PlatformPlayerController.ClickUse");
		Assert.Equal(new Vector3(47, 3, -3), Player.transform.position);
	}

	[Fact]
	public void TheWallClimbLiftsThePlayerAndGivesControlsBack() {
		Host host = Level();
		// Use at x 58 lifts the player to y 3, turns off its box collider and plays WallClimb. The
		// box collider is back after 1.1 seconds.
		Visit(host, 58);
		host.Do("click PlatformPlayerController.ClickUse");
		Assert.Equal(new Vector3(58, 3, -3), Player.transform.position);
		Assert.False(Player.box.enabled);
		Assert.Contains("WallClimb", PlayerAnim.triggers);
		host.Do("wait 1.1");
		Assert.True(Player.box.enabled);
	}

	[Fact]
	public void TheZiplineCarriesThePlayerDownTheRopeAndDropsIt() {
		Host host = Level();
		// Use at (65, 1) grips the zipline at (64.5, 4) with gravity 0. Within 3.5 seconds the
		// player passes x 70, gets gravity 1 back and plays LeaveZipline, and the grip loses its
		// parent.
		Visit(host, 65, 1);
		host.Do("click PlatformPlayerController.ClickUse");
		Assert.Equal(new Vector3(64.5f, 4, -3), Player.transform.position);
		Assert.Equal(0f, Play.Get<Rigidbody2D>("Player").gravityScale);
		host.Do("wait 1.5");
		Assert.InRange(Player.transform.position.x, 65f, 70f);
		host.Do("wait 2");
		Assert.True(Player.transform.position.x > 70f);
		Assert.Equal(1f, Play.Get<Rigidbody2D>("Player").gravityScale);
		Assert.Contains("LeaveZipline", PlayerAnim.triggers);
		Assert.Null(Play.Named("ZiplineGrip").transform.parent);
	}

	[Fact]
	public void TheWheelCaptureJoinsTheGunWhilePlayerIsInside() {
		Host host = Level();
		// The pipe's second distance joint is on and connected to the capture gun while the player
		// is at 76, and it turns off at 70.
		DistanceJoint2D joint = Play.Named("Pipe").GetComponents<DistanceJoint2D>()[1];
		Visit(host, 76);
		Assert.True(joint.enabled);
		Assert.Same(Play.Get<Rigidbody2D>("CaptureGun"), joint.connectedBody);
		Visit(host, 70);
		Assert.False(joint.enabled);
	}

	[Fact]
	public void TheCameraFollowsThePlayer() {
		Host host = Level();
		// After ten seconds the main camera is at the player's x and one unit above its y, keeping
		// z at -10.
		Visit(host, 40, 8);
		host.Do("wait 10");
		Vector3 cam = Camera.main.transform.position;
		Assert.Equal(40f, cam.x, 0);
		Assert.Equal(9f, cam.y, 0);
		Assert.Equal(-10f, cam.z);
	}
}
