/*
 * Runs the main menu: a wheel of three characters turned one step at a time, each with its own
 * mission HUD and game scene, plus sound, quit, reset and social screens. Awake builds the save
 * paths, bundled mission files and scene names for each character, all indexed by the constants
 * below. Start loads progress and sound settings and requests a landscape ad. Progress is kept in
 * PlayerPrefs and in JSON files under the persistent data path, which LoadProgress creates from
 * streaming assets on first use.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;
using System.Collections.Generic;
using System.IO;

public class ForceGameManager : MonoBehaviour {

	const int JOHN = 0, SONAKSHI = 1, TAHIR = 2;				// Should index array 'characters'

	public Transform wheel;
	public Toggle music, sfx;
	
	public Text characterName;
	public Text johnC, johnD, johnE, johnMission;
	public Text sonaC, sonaT, sonaP, sonaS, sonaMission;
	public Text tahirMission;

	public GameObject quitThing, optionThing;
	public GameObject[] missionHuds;

	public AudioMixer audioSFX, audioMusic;

	int platformMaxLevel = 5;
	bool inputEnabled = true;
	int activePlayer, platformCurrentLevel;
	Vector3 targetRotation;
	bool doRotate, options;
	int rotationDirection;
	public float rotationSpeed = 100f;

	/// <summary>
	/// Each array holds one entry per character, indexed by the three constants.
	/// </summary>
	string[] missionPath, missionFirstTime, characters, gameScene;
	Dictionary<string, object> adDictionary = new Dictionary<string, object>();

	// Use this for initialization
	void Awake() {

		missionPath = new string[3];
		missionFirstTime = new string[3];
		characters = new string[3];
		characters[JOHN] = "Yash";
		characters[SONAKSHI] = "K.K.Malhotra";
		characters[TAHIR] = "Shiv";
		gameScene = new string[3];

		missionPath[JOHN] = Application.persistentDataPath + "/rtrmission.json";
		missionPath[SONAKSHI] = Application.persistentDataPath + "/trmissions.json";
		missionPath[TAHIR] = Application.persistentDataPath + "/stealth.json";

		missionFirstTime[JOHN] = Application.streamingAssetsPath + "/rooftopmission.json";
		missionFirstTime[SONAKSHI] = Application.streamingAssetsPath + "/trMissions.json";
		missionFirstTime[TAHIR] = Application.streamingAssetsPath + "/stealth.json";

		PlayerPrefs.SetInt("PlatformMaxLevel", platformMaxLevel);
		platformCurrentLevel = PlayerPrefs.GetInt("PlatformCurrentLevel", 0);
		// Keeps the stored level within 1 to platformMaxLevel and saves it again whenever it
		// changes.
		if(platformCurrentLevel == 0 || platformMaxLevel == 0) {
			platformCurrentLevel = 1;
			PlayerPrefs.SetInt("PlatformCurrentLevel", platformCurrentLevel);
		} else if(platformCurrentLevel > platformMaxLevel) {
			platformCurrentLevel = platformMaxLevel;
			PlayerPrefs.SetInt("PlatformCurrentLevel", platformCurrentLevel);
		}
		// Level 3 gives the scene name "PL03".
		gameScene[JOHN] = "PL" + platformCurrentLevel.ToString("00");
		gameScene[SONAKSHI] = "CarChase";
		gameScene[TAHIR] = "StealthGame";
	}
	
	// Use this for initialization
	void Start () {
		
		inputEnabled = true;
		targetRotation = wheel.eulerAngles;
		Time.timeScale = 1f;
		LoadProgress();
		
		missionHuds[activePlayer].SetActive(true);
		characterName.text = characters[activePlayer];
		quitThing.SetActive(false);
		// A stored 2 means off; any other value, including the 0 returned when nothing is stored,
		// means on. A mixer volume of 0 is full level and -80 mutes.
		music.isOn = PlayerPrefs.GetInt("SoundMusic") == 2 ? false : true;
		audioMusic.SetFloat("Volume", music.isOn ? 0 : -80);
		sfx.isOn = PlayerPrefs.GetInt("SoundSFX") == 2 ? false : true;
		audioSFX.SetFloat("Volume", sfx.isOn ? 0 : -80);

		// 	Show ad
		Debug.Log("Force Awakens. Ads available : " + Vungle.isAdvertAvailable());
		adDictionary["orientation"] = VungleAdOrientation.LANDSCAPE;
		Vungle.playAdWithOptions(adDictionary);
	}
	
	// Update is called once per frame
	void Update () {

		// The wheel turns at rotationSpeed degrees per second and snaps to the target once it is
		// within one frame's step of it; input stays disabled until then.
		if(doRotate) {
			if(Mathf.Abs(wheel.eulerAngles.y - targetRotation.y) <= rotationSpeed * Time.deltaTime) {
				wheel.eulerAngles = targetRotation;					// Null the odd calculation
				doRotate = false;
				inputEnabled = true;
			} else {
				wheel.eulerAngles += Vector3.up * rotationSpeed * rotationDirection * Time.deltaTime;
			}
		}

		// Back Button handling.
		if(Input.GetKeyDown(KeyCode.Escape)) {
			ToggleQuit();
		}
	}

	public void RotateRight() {

		if(!inputEnabled)
			return;

		missionHuds[activePlayer].SetActive(false);

		// Moves to the next character. Adding 240 mod 360 is a turn of 120 degrees in the negative
		// direction, which matches rotationDirection -1: from 0, the target becomes 240.
		activePlayer = (activePlayer + 1) % 3;
		targetRotation.y = (targetRotation.y + 240) % 360;
		rotationDirection = -1;
		characterName.text = characters[activePlayer];
		
		missionHuds[activePlayer].SetActive(true);
		doRotate = true;
		inputEnabled = false;
	}

	public void RotateLeft() {
		
		if(!inputEnabled)
			return;
		
		missionHuds[activePlayer].SetActive(false);
		
		// Adding 2 mod 3 steps back one character, and the yaw target turns 120 degrees the other
		// way.
		activePlayer = (activePlayer + 2) % 3;
		targetRotation.y = (targetRotation.y + 120) % 360;
		rotationDirection = 1;
		characterName.text = characters[activePlayer];
		
		missionHuds[activePlayer].SetActive(true);
		doRotate = true;
		inputEnabled = false;
	}

	public void ClickAchievement() {
		Social.ShowAchievementsUI();
	}

	public void ClickLeaderBoard() {
		Social.ShowLeaderboardUI();
	}

	public void ClickProceed() {
		switch(activePlayer) {
		case JOHN:
			// Only the JOHN character is blocked from loading once its levels run out.
			if(platformCurrentLevel > platformMaxLevel) {
				return;
			}
			break;
		default: break;
		}

		SceneManager.LoadScene(gameScene[activePlayer]);
	}

	public void ClickResetGame() {

		// Wipes all saved prefs and mission files, then restores the level limit and the default
		// sound settings; LoadProgress rebuilds the mission file from the bundled copy.
		PlayerPrefs.DeleteAll();
		PlayerPrefs.SetInt("PlatformMaxLevel", platformMaxLevel);
		foreach(string str in missionPath) {
			if(File.Exists(str))
				File.Delete(str);
		}
		LoadProgress();
		music.isOn = true;
		audioMusic.SetFloat("Volume", 0f);
		sfx.isOn = true;
		audioSFX.SetFloat("Volume", 0f);
		platformCurrentLevel = 1;
		gameScene[JOHN] = "PL" + platformCurrentLevel.ToString("00");
		PlayerPrefs.SetInt("PlatformCurrentLevel", platformCurrentLevel);
	}

	public void ToggleQuit() {

		if(quitThing.activeSelf) {
			quitThing.SetActive(false);
		} else {
			print("Quit confirmations");
			quitThing.SetActive(true);
		}
	}

	public void ClickQuit() {
		print ("Game Ends");
		Application.Quit();
	}

	public void ToggleOptions() {
		options = !options;
		optionThing.SetActive(options);
	}

	public void ToggleSound() {
		// Stores 1 for on and 2 for off, matching how Start reads the values.
		PlayerPrefs.SetInt("SoundMusic", music.isOn ? 1 : 2);
		PlayerPrefs.SetInt("SoundSFX", sfx.isOn ? 1 : 2);
		Debug.Log("Music " + PlayerPrefs.GetInt("SoundMusic")
		          + ", SFX " + PlayerPrefs.GetInt("SoundSFX"));
		audioSFX.SetFloat("Volume", sfx.isOn ? 0 : -80);
		audioMusic.SetFloat("Volume", music.isOn ? 0 : -80);
	}

	void LoadProgress() {

		johnMission.text = platformCurrentLevel > platformMaxLevel ? "There are no missions for you right now. We'll let you know as more missions come. Till then, chill out."
			: "City needs you. Don't let them down.";

		// Reading SONAKSHI's mission data
		string jsonString;
		// On first run the bundled mission list is read from streaming assets with WWW, waited on
		// until done, and saved to the persistent path; later runs read that saved copy directly.
		if(!File.Exists(missionPath[SONAKSHI])) {
			WWW misWWW = new WWW(missionFirstTime[SONAKSHI]);
			while(!misWWW.isDone) {}
			jsonString = misWWW.text;
			File.WriteAllText(missionPath[SONAKSHI], jsonString);
		} else {
			jsonString = File.ReadAllText(missionPath[SONAKSHI]);
		}
		
		JSONObject jsonMissions = new JSONObject(jsonString, -2, false, false);
		List<JSONObject> missions = jsonMissions.list;
		
		// Shows the first mission not yet completed, and hides each count label whose value is 0.
		// If every mission is complete, the labels keep their earlier text.
		for(int i = 0; i < missions.Count; i++) {
			if(!missions[i].GetField("isCompleted").b) {
				sonaMission.text = missions[i].GetField("description").str;
				sonaC.text = "" + missions[i].GetField("carTakeDown").i;
				sonaC.gameObject.SetActive(sonaC.text != "0");
				sonaP.text = "" + missions[i].GetField("powerDash").i;
				sonaP.gameObject.SetActive(sonaP.text != "0");
				sonaS.text = "" + missions[i].GetField("slowDown").i;
				sonaS.gameObject.SetActive(sonaS.text != "0");
				sonaT.text = "" + missions[i].GetField("extraTime").i;
				sonaT.gameObject.SetActive(sonaT.text != "0");
				break;
			}
		}
	}
}
