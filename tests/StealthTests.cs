/*
 * Moves the stealth player between grid points named Point_x_z through the host. Maze starts
 * fresh, loads StealthGame and calls ClickFillTargets, which links points to neighbours by
 * direction, read back through GetTarget. The tests check that a move turns the player before it
 * walks, that passed gems are counted only when the move ends, that a bomb ends the game, and the
 * reset and scene buttons.
 */
using UnityEngine;
using Xunit;

public class StealthTests {
	static Host Maze() {
		Host host = Play.Start();
		host.Do("load StealthGame");
		host.Do("click StealthPlayerController.ClickFillTargets");
		return host;
	}

	static StealthPlayerController Player => Play.Get<StealthPlayerController>("Player");
	static Vector3 At => Player.transform.position;
	static Transform Target(string point, string dir) => Play.Get<StealthReceiveTargetTap>(point).GetTarget(dir);

	[Fact]
	public void KeysButtonsAndTapsMoveThePlayerToTheNextPointTurningFirst() {
		Host host = Play.Start();
		PlayerPrefs.SetInt("PlatformerPlayed", 1);
		PlayerPrefs.SetInt("TrafficRunPlayed", 1);
		host.Do("load StealthGame");
		Assert.Equal(1, PlayerPrefs.GetInt("StealthPlayed"));
		Assert.Equal(1, PlayerPrefs.GetInt("AllGamesPlayed"));
		host.Do("click StealthPlayerController.ClickFillTargets");
		// Targets can lie several points away: UpRight from 0_0 reaches 2_2, Up from 1_0 reaches
		// 1_3, and 2_0 has no Right target, so GetTarget returns null.
		Assert.Equal("Point_2_2", Target("Point_0_0", "UpRight").name);
		Assert.Equal("Point_1_3", Target("Point_1_0", "Up").name);
		Assert.Null(Target("Point_2_0", "Right"));
		// RightArrow first turns the player in place, then walks it the 4 units to (4, 0, 0),
		// where it ends facing 90 with Walk off.
		host.Do("key RightArrow");
		host.Do("wait 0.2");
		Assert.Equal(Vector3.zero, At);
		Assert.InRange(Player.transform.eulerAngles.y, 10f, 80f);
		Assert.True(Play.Get<Animator>("Player").GetBool("Walk"));
		host.Do("wait 1.5");
		Assert.Equal(new Vector3(4, 0, 0), At);
		Assert.Equal(90f, Player.transform.eulerAngles.y, 1);
		Assert.False(Play.Get<Animator>("Player").GetBool("Walk"));
		// Keypad7, ClickMakeMove Down and tapping a point also move the player. DownArrow from (4,
		// 0, 0) has no target, so the player stays put and movement stays enabled.
		host.Do("key Keypad7");
		host.Do("wait 2");
		Assert.Equal(new Vector3(0, 0, 4), At);
		host.Do("click StealthPlayerController.ClickMakeMove Down");
		host.Do("wait 2");
		Assert.Equal(Vector3.zero, At);
		host.Do("tap Point_1_0");
		host.Do("wait 2");
		Assert.Equal(new Vector3(4, 0, 0), At);
		host.Do("key DownArrow");
		host.Do("wait 1");
		Assert.Equal(new Vector3(4, 0, 0), At);
		Assert.True(Player.isMovementEnabled);
	}

	[Fact]
	public void GemsPassedAreHiddenAndCountedOnceTheMoveIsMade() {
		Host host = Maze();
		Transform spinner = Play.Named("Gem_1_2").transform;
		float spin = spinner.eulerAngles.y;
		// The gem turns while time passes. Passing Point_2_1 hides its mesh and gem and retags it
		// StealthEmpty, but the count only rises once the move ends at (12, 0, 4).
		host.Do("key UpArrow");
		host.Do("wait 1");
		Assert.NotEqual(spin, spinner.eulerAngles.y);
		host.Do("key RightArrow");
		host.Do("wait 1.5");
		GameObject gem = Play.Named("Point_2_1");
		Assert.False(gem.GetComponent<MeshRenderer>().enabled);
		Assert.False(Play.Named("Gem_2_1").activeSelf);
		Assert.Equal("StealthEmpty", gem.tag);
		Assert.Contains("Gems: 0", host.Do("show"));
		host.Do("wait 1");
		Assert.Equal(new Vector3(12, 0, 4), At);
		Assert.Contains("Gems: 1", host.Do("show"));
	}

	[Fact]
	public void SteppingOnABombEndsTheGame() {
		Host host = Maze();
		// Keypad9 moves diagonally to (8, 0, 8). Moving right from there stops between x 8 and 12,
		// shows Game Over and turns movement off.
		host.Do("key Keypad9");
		host.Do("wait 3");
		Assert.Equal(new Vector3(8, 0, 8), At);
		host.Do("key RightArrow");
		host.Do("wait 3");
		Assert.Contains("text GameOverPanel", host.Do("show"));
		Assert.False(Player.doMove);
		Assert.False(Player.isMovementEnabled);
		Assert.InRange(At.x, 8f, 12f);
	}

	[Fact]
	public void ResetPauseRestartHomeAndExit() {
		Host host = Maze();
		host.Do("key UpArrow");
		host.Do("wait 2");
		// Reset puts the moved player back on the last point reached, (0, 0, 4).
		host.Do("put Player 2 0 7");
		host.Do("click StealthPlayerController.Reset");
		Assert.Equal(new Vector3(0, 0, 4), At);
		// Pause shows the pause panel without the controls. Restart reloads at the origin with the
		// time scale at 1, and Home and Exit both open ForceGame.
		host.Do("click SceneClicks.ClickTogglePause");
		Assert.Equal(0f, Time.timeScale);
		string screen = host.Do("show");
		Assert.Contains("text PausePanel", screen);
		Assert.DoesNotContain("text Controls", screen);
		Assert.Contains("scene StealthGame", host.Do("click SceneClicks.ClickRestart"));
		Assert.Equal(Vector3.zero, At);
		Assert.Equal(1f, Time.timeScale);
		Assert.Contains("scene ForceGame", host.Do("click SceneClicks.ClickHome"));
		host.Do("load StealthGame");
		Assert.Contains("scene ForceGame", host.Do("click SceneClicks.ClickExit"));
	}
}
