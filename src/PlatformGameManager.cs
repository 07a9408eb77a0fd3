/*
 * Runs one platform level. Start freezes time until the tutorial is dismissed, reads the saved
 * level numbers and reports achievements. Update shows the elapsed time, eases the camera zoom
 * requested through ToggleZoom, and counts down the save-me offer in unscaled time. When the
 * player dies, GameOver opens that offer if an ad is ready; ClickSaveMe plays a rewarded ad and
 * returns the player to the checkpoint, while a skip or timeout shows the game-over screen.
 * LevelComplete freezes play and advances the saved level, and ClickNext then loads the next
 * scene.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PlatformGameManager : MonoBehaviour {

	public GameObject pauseThing;
	public GameObject gameOverThing;
	public GameObject levelCompleteThing;
	public GameObject tutorial;
	public GameObject saveMeThing;
	public Text timeText;
	public Image saveMeImage;
	/// <summary>
	/// A negative value means no countdown is running; Update counts only while it is above zero.
	/// </summary>
	private float saveMeEndTime = -1f;
	private float saveMeDuration = 5f;
	private bool pause;
	private bool gameover;
	private int currentLevel;
	private int maxLevel;
	/// <summary>
	/// 1 zooms out, -1 zooms back in, and 0 leaves the camera alone.
	/// </summary>
	private int zoomChange;
	private float normalvision;
	private float zoomoutvision;
	private Dictionary<string,object> adDictionary = new Dictionary<string,object>();
	private PlatformPlayerController player;
	private float levelStartTime;
	private float levelTime;

	void Start () {
		Time.timeScale = 0f;
		currentLevel = PlayerPrefs.GetInt ("PlatformCurrentLevel");
		maxLevel = PlayerPrefs.GetInt ("PlatformMaxLevel");
		normalvision = Camera.main.orthographicSize;
		zoomoutvision = normalvision * 1.6f;
		player = FindObjectOfType<PlatformPlayerController> ();
		adDictionary["orientation"] = VungleAdOrientation.AutoRotate;
		adDictionary["incentivized"] = true;
		PlayerPrefs.SetInt ("PlatformerPlayed", 1);
		Social.ReportProgress ("YOUR_ACHIEVEMENT_ID_PLATFORMER_PLAYED", 100, null);

		if (PlayerPrefs.HasKey ("StealthPlayed") && PlayerPrefs.HasKey ("TrafficRunPlayed")) {
			PlayerPrefs.SetInt ("AllGamesPlayed", 1);
			Social.ReportProgress ("YOUR_ACHIEVEMENT_ID_ALL_GAMES_PLAYED", 100, null);
		}
		if (tutorial != null)
			tutorial.SetActive (true);
		else
			Time.timeScale = 1f;
		// Time.time is scaled, so time spent with timeScale at 0 under the tutorial or pause
		// screen is not counted.
		levelStartTime = Time.time;
	}

	void Update () {
		levelTime = Time.time - levelStartTime;
		// Shows minutes, then seconds with two decimals: 75.5 s shows as 1:15.50.
		timeText.text = Mathf.Floor (levelTime / 60).ToString ("0") + ":" + (levelTime % 60).ToString ("00.00");
		
		if (!pause && !gameover && zoomChange!=0) {
			switch (zoomChange) {
			case 1: 	
				// Moves 10% of the remaining gap each frame, then snaps once within 0.1 so the
				// easing finishes.
				Camera.main.orthographicSize = Mathf.Lerp (Camera.main.orthographicSize, zoomoutvision, 0.1f);
				if (Camera.main.orthographicSize > zoomoutvision - 0.1f) {
					Camera.main.orthographicSize = zoomoutvision;
					zoomChange = 0;
				}
				break;
			case -1: 
				Camera.main.orthographicSize = Mathf.Lerp (Camera.main.orthographicSize, normalvision, 0.1f);
				if (Camera.main.orthographicSize < normalvision + 0.1f) {
					Camera.main.orthographicSize = normalvision;
					zoomChange = 0;
				}
				break;
			}
		}

		if (saveMeEndTime > 0) {
			// Unscaled time is needed because GameOver sets timeScale to 0; the fill drops from 1
			// to 0 over the 5-second window.
			saveMeImage.fillAmount = (saveMeEndTime - Time.unscaledTime) / saveMeDuration;
			if(saveMeEndTime < Time.unscaledTime) {
				EndGame ();
				saveMeEndTime=-1;
			}
		}
	}

	public void ToggleZoom (int z) {
		zoomChange = z;
	}

	public void LevelComplete() {
		if (gameover)
			return;
		if (Vungle.isAdvertAvailable ()) {
			adDictionary["incentivized"] = false;
			Vungle.playAdWithOptions (adDictionary);
		}else
			Debug.Log ("Advert not loaded");
		// The cast drops the fraction, so 75.9 seconds is reported as 75.
		Social.ReportScore ((long)levelTime, "YOUR_LEADERBOARD_ID", delegate(bool success) {
			Debug.Log ("Rallavo's score publishing status: " + success);
		});
		gameover = true;
		Time.timeScale = 0;
		levelCompleteThing.SetActive (true);
		// currentLevel can reach maxLevel + 1, which ClickNext treats as past the last level.
		if (currentLevel <= maxLevel)
			currentLevel++;
		PlayerPrefs.SetInt ("PlatformCurrentLevel", currentLevel);
		Debug.Log ("Current level" + currentLevel);
	}

	public void ClickDisableTutorial() {
		tutorial.SetActive (false);
		Time.timeScale = 1;
	}

	public void ClickNext() {
		if (currentLevel <= maxLevel) {
			// Level 3 loads the scene "PL03".
			SceneManager.LoadScene ("PL" + currentLevel.ToString ("00"));
		} else
			SceneManager.LoadScene ("ForceGame");
	}

	public void ClickSkip() {
		saveMeEndTime = -1f;
		if (Vungle.isAdvertAvailable ()) {
			adDictionary["incentivized"] = false;
			Vungle.playAdWithOptions (adDictionary);
		}else
			Debug.Log ("Advert not loaded");
		EndGame ();
	}

	public void ClickSaveMe () {
		// The dictionary is shared, so each ad call sets the incentivized flag first.
		adDictionary["incentivized"] = true;
		Vungle.playAdWithOptions (adDictionary);
		saveMeEndTime = -1f;
		saveMeThing.SetActive (false);
		ResetGame ();
	}

	void ResetGame() {
		gameover = false;
		gameOverThing.SetActive (false);
		player.ResetPlayer ();
		Time.timeScale = 1;
	}

	public void GameOver() {
		gameover = true;
		saveMeEndTime = Time.unscaledTime + saveMeDuration;
		Time.timeScale=0;
		// With no ad to offer, ClickSkip cancels the countdown and the game-over screen shows at
		// once.
		if (Vungle.isAdvertAvailable ())
			saveMeThing.SetActive (true);
		else
			ClickSkip ();
	}

	void EndGame() {
		saveMeThing.SetActive (false);
		gameOverThing.SetActive (true);
	}

	public void ClickHome () {
		SceneManager.LoadScene ("ForceGame");
	}

	public void ClickResart() {
		SceneManager.LoadScene (SceneManager.GetActiveScene ().buildIndex);
	}

	public void ClickTogglePause() {
		// Pausing is ignored once the level is won or the player has died.
		if(!gameover)
		if (pause) {
			pause = false;
			Time.timeScale = 1;
			pauseThing.SetActive (false);
		} else {
			pause = true;
			Time.timeScale = 0;
			pauseThing.SetActive (true);
		}
	}

}
