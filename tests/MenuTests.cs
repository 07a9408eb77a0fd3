/*
 * Drives the ForceGame menu through the shared host. Each test calls Play.Start for empty prefs
 * and a new data folder, then sends text commands such as click, tap, key, wait and load. It reads
 * back the host's show output, PlayerPrefs, the trmissions.json file and the mixer volumes.
 * Together the tests pin down the level clamp, which mission is shown, the wheel's turning, where
 * proceed leads, reset, the sound toggles, the quit confirmation and the achievement and
 * leaderboard replies.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class MenuTests {
	/// <summary>
	/// Returns the mixer's exposed Volume parameter and ignores GetFloat's success flag; the tests
	/// compare it with 0 for sound on and -80 for muted.
	/// </summary>
	static float Volume(UnityEngine.Audio.AudioMixer mixer) {
		mixer.GetFloat("Volume", out float v);
		return v;
	}

	[Fact]
	public void OpeningClampsTheLevelShowsTheCarChaseMissionAndAsksForAnAdvert() {
		Host host = Play.Start();
		// With empty prefs the menu leaves the current level at 1, creates trmissions.json and
		// starts with music on at volume 0.
		Assert.Equal(1, PlayerPrefs.GetInt("PlatformCurrentLevel"));
		Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "trmissions.json")));
		Assert.True(Play.Get<UnityEngine.UI.Toggle>("Music").isOn);
		Assert.Equal(0f, Volume(Play.Find<ForceGameManager>().audioMusic));
		Assert.Equal(VungleAdOrientation.LANDSCAPE, Vungle.played[0]["orientation"]);
		// One RotateRight brings the car chase character forward. Its HUD lists the first
		// mission's text and a car count of 1, and it hides the power-dash entry because that
		// mission has no power dashes.
		host.Do("click ForceGameManager.RotateRight");
		string screen = host.Do("show");
		Assert.Contains("MalhotraMission: Take down the enemy car.", screen);
		Assert.Contains("MalhotraCars: 1", screen);
		Assert.DoesNotContain("MalhotraPowerDashes", screen);
	}

	[Fact]
	public void OpeningReadsStoredLevelSoundAndMissionProgress() {
		Host host = Play.Start();
		// Both prefs are written after Start, so the ForceGame load below is what reads them. The
		// stored level 9 reads back as 5, so the menu clamps the level to at most 5, and
		// SoundMusic 2 means music off at -80.
		PlayerPrefs.SetInt("PlatformCurrentLevel", 9);
		PlayerPrefs.SetInt("SoundMusic", 2);
		string path = Path.Combine(Application.persistentDataPath, "trmissions.json");
		// The first mission is completed, so the HUD shows the second one with only its slow-down
		// count. The car entry is missing because that mission's carTakeDown is 0.
		File.WriteAllText(path, "[" + JsonUtility.ToJson(new TRMissionClass { description = "Done", carTakeDown = 1, isCompleted = true }) + ","
			+ JsonUtility.ToJson(new TRMissionClass { description = "Slow the enemy down twice", slowDown = 2 }) + "]");
		host.Do("load ForceGame");
		Assert.Equal(5, PlayerPrefs.GetInt("PlatformCurrentLevel"));
		Assert.False(Play.Get<UnityEngine.UI.Toggle>("Music").isOn);
		Assert.Equal(-80f, Volume(Play.Find<ForceGameManager>().audioMusic));
		host.Do("click ForceGameManager.RotateRight");
		string screen = host.Do("show");
		Assert.Contains("MalhotraMission: Slow the enemy down twice", screen);
		Assert.Contains("MalhotraSlowDowns: 2", screen);
		Assert.DoesNotContain("MalhotraCars", screen);
	}

	[Fact]
	public void TheWheelTurnsAThirdAndIgnoresClicksWhileTurning() {
		Host host = Play.Start();
		// The second click lands while the wheel is still turning, so the two clicks make one turn
		// and the car chase character stays forward.
		host.Do("click ForceGameManager.RotateRight");
		host.Do("click ForceGameManager.RotateRight");
		Assert.Contains("CharacterName: K.K.Malhotra", host.Do("show"));
		Assert.True(Play.Named("MalhotraHud").activeSelf);
		Assert.False(Play.Named("YashHud").activeSelf);
		host.Do("wait 0.5");
		// After 0.5 seconds the wheel is between 300 and 320 degrees. After 1.5 seconds in all it
		// rests at 240, which is 360 - 120, a third of a turn.
		Assert.InRange(Play.Named("Wheel").transform.eulerAngles.y, 300f, 320f);
		host.Do("wait 1");
		Assert.Equal(240f, Play.Named("Wheel").transform.eulerAngles.y, 2);
		// RotateLeft turns back from 240 to 0 and brings the first character forward again.
		host.Do("click ForceGameManager.RotateLeft");
		host.Do("wait 1.5");
		Assert.Equal(0f, Play.Named("Wheel").transform.eulerAngles.y, 2);
		Assert.Contains("CharacterName: Yash", host.Do("show"));
	}

	[Fact]
	public void ProceedOpensTheGameOfTheCharacterShown() {
		Host host = Play.Start();
		// Proceed opens the scene of the character in front: PL01 with no turn, CarChase after one
		// right turn and StealthGame after one left turn. The left turn only reaches the stealth
		// game because reloading ForceGame sets the wheel back to 0.
		Assert.Contains("scene PL01", host.Do("click ForceGameManager.ClickProceed"));
		host.Do("load ForceGame");
		host.Do("click ForceGameManager.RotateRight");
		Assert.Contains("scene CarChase", host.Do("click ForceGameManager.ClickProceed"));
		host.Do("load ForceGame");
		host.Do("click ForceGameManager.RotateLeft");
		Assert.Contains("scene StealthGame", host.Do("click ForceGameManager.ClickProceed"));
	}

	[Fact]
	public void ResetRemovesPrefsAndMissionFilesAndStartsAtLevelOne() {
		Host host = Play.Start();
		// These prefs and a two-mission file are written before the reload so that the HUD shows
		// power dashes before the reset.
		PlayerPrefs.SetInt("PlatformCurrentLevel", 3);
		PlayerPrefs.SetInt("CarChaseTutorial", 2);
		string path = Path.Combine(Application.persistentDataPath, "trmissions.json");
		File.WriteAllText(path, "[" + JsonUtility.ToJson(new TRMissionClass { description = "Done", isCompleted = true }) + ","
			+ JsonUtility.ToJson(new TRMissionClass { description = "Grab", powerDash = 1, extraTime = 1 }) + "]");
		host.Do("load ForceGame");
		Assert.True(Play.Named("MalhotraPowerDashes").activeSelf);
		// Music is tapped off first so the reset can be seen turning the toggle back on.
		host.Do("tap Music");
		// Reset hides the HUD items, deletes CarChaseTutorial, sets the max level to 5 and the
		// current level to 1, and rewrites the mission file starting with the first mission.
		// Proceed then leads to PL01.
		host.Do("click ForceGameManager.ClickResetGame");
		Assert.False(Play.Named("MalhotraPowerDashes").activeSelf);
		Assert.False(Play.Named("MalhotraMedipacks").activeSelf);
		Assert.Equal(5, PlayerPrefs.GetInt("PlatformMaxLevel"));
		Assert.False(PlayerPrefs.HasKey("CarChaseTutorial"));
		Assert.Equal(1, PlayerPrefs.GetInt("PlatformCurrentLevel"));
		Assert.Contains("Take down the enemy car.", File.ReadAllText(path));
		Assert.True(Play.Get<UnityEngine.UI.Toggle>("Music").isOn);
		Assert.Contains("scene PL01", host.Do("click ForceGameManager.ClickProceed"));
	}

	[Fact]
	public void OptionsAndSoundTogglesStoreAndMute() {
		Host host = Play.Start();
		// ToggleOptions opens the panel that shows the music toggle, and a second call closes it.
		host.Do("click ForceGameManager.ToggleOptions");
		Assert.Contains("toggle Music: on", host.Do("show"));
		host.Do("tap Music");
		// After Music is tapped off, ToggleSound stores 2 for muted music and 1 for SFX on. These
		// map to mixer volumes of -80 and 0.
		host.Do("click ForceGameManager.ToggleSound");
		ForceGameManager menu = Play.Find<ForceGameManager>();
		Assert.Equal(2, PlayerPrefs.GetInt("SoundMusic"));
		Assert.Equal(1, PlayerPrefs.GetInt("SoundSFX"));
		Assert.Equal(-80f, Volume(menu.audioMusic));
		Assert.Equal(0f, Volume(menu.audioSFX));
		host.Do("click ForceGameManager.ToggleOptions");
		Assert.DoesNotContain("toggle Music", host.Do("show"));
	}

	[Fact]
	public void EscapeAsksBeforeQuitting() {
		Host host = Play.Start();
		// Escape opens the quit confirmation and ToggleQuit closes it. ClickQuit ends the host,
		// which the test reads from host.done.
		host.Do("key Escape");
		Assert.Contains("QuitConfirmation", host.Do("show"));
		host.Do("click ForceGameManager.ToggleQuit");
		Assert.DoesNotContain("QuitConfirmation", host.Do("show"));
		host.Do("click ForceGameManager.ClickQuit");
		Assert.True(host.done);
	}

	[Fact]
	public void AchievementsAndLeaderboardReachTheSignInService() {
		Host host = Play.Start();
		// With no sign-in, the two clicks return text saying there are no achievements and no
		// leaderboard.
		Assert.Contains("no achievements", host.Do("click ForceGameManager.ClickAchievement"));
		Assert.Contains("no leaderboard", host.Do("click ForceGameManager.ClickLeaderBoard"));
	}
}
