/*
 * Runs a rooftop runner round: it loads mission progress and user data from JSON files, shows the
 * current mission's goals, and keeps time stopped until ClickProceed starts play. While the round
 * is active, distance grows with time, and RunnerController reports coins, crossed enemies, gun
 * pickups and death through the public methods, which update the counters, the HUD and the goal
 * flags. Each goal flag is cleared when its target is reached, and the mission is marked complete
 * and saved once no flags remain. GameOver works out the score, keeps the higher high score,
 * saves, and shows a result screen whose labels depend on mission state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.IO;

public class RoofTopGameManager : MonoBehaviour {

	public RunnerController player;
	
	public Transform bulletUI;//should have 6 disabled game objects

	public GameObject pauseThing;
	public GameObject gameoverThing;
	public GameObject newGameThing;
	public GameObject playerPrefab;
	public GameObject gunThing;
	public Text distanceText;

	public Text missionText;
	public Text missionCompleteText;
	public Text missionCompleteHeader;
	public Text finalCoin;
	public Text finalDistance;
	public Text finalEnemy;
	public Text finalScore;
	public Text finalButtonText;
	public Text enemyText;
	public Text coinText;
	public Text startDistanceText;
	public Text startCoinText;
	public Text startEnemyText;
	

	public bool isPause;
	public bool isGameActive;
	public bool hasGun;

	public AudioClip gunFire;
	public AudioClip collectSound;

	public AudioSource backgroundMusic;
	private AudioSource audioSource;

	/// <summary>
	/// UpdateBulletUI walks maxBullets children of bulletUI, so bulletUI needs at least that many
	/// children.
	/// </summary>
	int maxBullets = 6;
	int bullets = 6;
	int enemy;
	int score;
	int currency;
	float distance;
	/// <summary>
	/// Distance gained per second of scaled time; at timeScale 1, a 10 s run adds 20.
	/// </summary>
	float distanceUnit = 2f;

	string userPath;
	string missionPath;

	string missionStreaming;
	
	RoofTopUserClass user;
	List<RoofTopMissionClass> missionList;
	RoofTopMissionClass currentMission;
	/// <summary>
	/// Start sets a goal flag for each nonzero target of the current mission, and each flag is
	/// cleared when its target is met.
	/// </summary>
	bool areAllMissionsComplete;
	bool missionDistance;
	bool missionEnemy;
	bool missionCurrency;

	Animator playerAnimator;
	// Use this for initialization
	void Awake () {
		// User data and mission progress are kept in the persistent data folder; the
		// streaming-assets mission file only seeds the mission list when no saved copy exists.
		userPath = Application.persistentDataPath + "/rtrusr.dat";
		missionPath = Application.persistentDataPath + "/rtrmission.json";
		missionStreaming = Application.streamingAssetsPath + "/rooftopmission.json";
		audioSource = GetComponent<AudioSource>();
	}

	void Start() {

		// LoadProgress has to come first, because LoadMission reads both user and missionList.
		LoadProgress();
		LoadMission();

		
		// Each nonzero goal adds one line, and textString puts a newline before a line only if an
		// earlier line was written; for example, enemy 1 and currency 5 give "Knock down 1
		// enemy\nCollect 5 coins".
		if (!areAllMissionsComplete) {
			string textString = string.Empty;
			missionText.text = string.Empty;
			if (currentMission.enemy > 0) {
				startEnemyText.text = currentMission.enemy.ToString();
				startEnemyText.gameObject.SetActive(true);
				missionText.text = string.Concat("Knock down ", currentMission.enemy.ToString(), currentMission.enemy == 1 ? " enemy" : " enemies");
				textString = "\n";
				missionEnemy = true;
			}

			if (currentMission.distance > 0) {
				startDistanceText.text = currentMission.distance.ToString();
				startDistanceText.gameObject.SetActive(true);
				missionText.text = string.Concat(missionText.text, textString, "Run ",currentMission.distance, "m");
				textString = "\n";
				missionDistance = true;
			}

			if (currentMission.currency > 0) {
				startCoinText.text = currentMission.currency.ToString();
				startCoinText.gameObject.SetActive(true);
				missionText.text = string.Concat(missionText.text, textString, "Collect ", currentMission.currency.ToString(), " coins");
				missionCurrency = true;
			}
		} else {
			missionText.text = "Good job! You have completed all the missions. We would still like you to stick around.\nClick 'Play' to continue.";
		}


		// Time stays at 0 and the player stays hidden until ClickProceed, and isGameActive stays
		// false so Update adds no distance.
		Time.timeScale = 0f;
		gameoverThing.SetActive(false);
		pauseThing.SetActive(false);
		newGameThing.SetActive(true);

		enemy = 0;
		distance = 0f;
		currency = 0;
		// Bullets start at 0, so every bullet icon is hidden until GotGun refills them.
		bullets = 0;
		playerAnimator = player.gameObject.GetComponent<Animator>();
		UpdateBulletUI();

		isGameActive = false;
		isPause = false;

		player.transform.position = Vector3.up;
		player.gameObject.SetActive(false);

		gunThing.SetActive(false);

		Debug.Log("Roof top runner starts here");
	}

	// Update is called once per frame
	void Update () {
		// The S key works at any time, because ClickShoot checks for an active round, pause and
		// gun itself.
		if (Input.GetKeyDown(KeyCode.S)) {
			ClickShoot();
		}
		//calculate distance

		if (isGameActive) {
			distance += Time.deltaTime*distanceUnit;
			distanceText.text = distance.ToString("0");

			// The test is strictly greater, so a 100 m goal is met once distance passes 100.
			// Clearing missionDistance in DistanceMissionAccomplished stops this from firing on
			// every frame after that.
			if (missionDistance && distance > currentMission.distance) {
				DistanceMissionAccomplished();
			}

			if (Input.GetKeyDown(KeyCode.Escape)) {
				TogglePause();
			}
		}

	}

	//when game is over
	void GameOver() {

		isGameActive = false;
		// A timeScale of 0.1 slows the death animation down instead of stopping it.
		Time.timeScale = 0.1f;
		playerAnimator.SetLayerWeight(1, 0f);
		playerAnimator.SetTrigger("death");
		// Distance is rounded before scoring; for example, 2 enemies, 153.6 distance and 7 coins
		// give 200 + 154 + 70 = 424.
		distance = Mathf.Round(distance);
		score = (enemy*100)+(int)distance + (10*currency);
		user.highScore = user.highScore < score? score: user.highScore;
		SaveProgress();

		backgroundMusic.Stop();

		//show the ad
		Debug.Log("Show ad");
		// The coin and enemy lines show each one's share of the score, not the raw counts.
		finalCoin.text = (currency*10).ToString();
		finalDistance.text = distance.ToString("0");
		finalEnemy.text = (100*enemy).ToString();
		finalScore.text = score.ToString();

		if (areAllMissionsComplete) {
			missionCompleteHeader.text = "Game Over";
			finalButtonText.text = "Restart";
		} else {
			// isComplete may have been set during this round by one of the MissionAccomplished
			// methods, or loaded already true from disk.
			if (currentMission.isComplete) {
				missionCompleteHeader.text = "Mission Complete";
				finalButtonText.text = "Next Mission";
			} else {
				missionCompleteHeader.text = "Mission Failed";
				finalButtonText.text = "Retry";
			}
		}

		gameoverThing.SetActive(true);
		pauseThing.SetActive(false);
		Debug.Log("Submit score Sam");
	}


	/// <summary>
	/// Each of the three MissionAccomplished methods clears its own flag. When no goal flag is
	/// left, it marks the mission complete, saves it and triggers Show on the animator of
	/// missionCompleteText's parent.
	/// </summary>
	void CurrencyMissionAccomplished() {
		missionCurrency = false;
		if (!missionDistance && !missionCurrency && !missionEnemy) {
			currentMission.isComplete = true;
			SaveProgress();
			missionCompleteText.transform.parent.GetComponent<Animator>().SetTrigger("Show");
		}
	}

	void DistanceMissionAccomplished() {
		missionDistance = false;
		if (!missionDistance && !missionCurrency && !missionEnemy) {
			currentMission.isComplete = true;
			SaveProgress();
			missionCompleteText.transform.parent.GetComponent<Animator>().SetTrigger("Show");
		}
	}

	void EnemyMissionAccomplished() {
		missionEnemy = false;
		if (!missionDistance && !missionCurrency && !missionEnemy) {
			currentMission.isComplete = true;
			SaveProgress();
			missionCompleteText.transform.parent.GetComponent<Animator>().SetTrigger("Show");
		}
	}

	/// <summary>
	/// Turns on the first bullets children of bulletUI and turns off the rest up to maxBullets; for
	/// example, 4 bullets shows children 0–3 and hides 4 and 5.
	/// </summary>
	void UpdateBulletUI() {
		int i = 0;

		for (; i < bullets;i++) {
			bulletUI.GetChild(i).gameObject.SetActive(true);
		}

		while(i<maxBullets) {
			bulletUI.GetChild(i++).gameObject.SetActive(false);
		}
	}

	//INTERFACE STUFF

	public void EnemyCrossed() {
		enemy++;
		enemyText.text = enemy.ToString();

		// The test is <=, so the goal is met on the kill that reaches the target, and the cleared
		// flag keeps it from firing again.
		if (missionEnemy && currentMission.enemy <= enemy) {
			EnemyMissionAccomplished();
		}
	}

	public void Dead() {
		player.isDead = true;
		GameOver();
	}

	public void HitCoin() {
		currency++;
		audioSource.PlayOneShot(collectSound);
		coinText.text = currency.ToString();

		if (missionCurrency && currentMission.currency <= currency) {
			CurrencyMissionAccomplished();
		}
	}

	//SAVING AND LOADING

	void LoadMission() {
		// The mission saved on the user is kept only if it is still in the list and not complete.
		// Otherwise the first incomplete mission in list order is picked and its id is stored on
		// the user. If every mission is complete, areAllMissionsComplete is set and currentMission
		// stays null.
		if (user.currentMission != 0) {//currently part of a mission i.e. not starting out
			int i = 0;

			for(;i<missionList.Count;i++) {
				if (missionList[i].missionId == user.currentMission && !missionList[i].isComplete) {
					break;
				}
			}

			if (i<missionList.Count) {
				currentMission = missionList[i];
				return;
			}
		}

		//find if there is any mission that is not complete
		int j=0;
		for(;j<missionList.Count;j++) {
			if (!missionList[j].isComplete) {
				break;
			} else {
				Debug.Log("Mission "+missionList[j].missionId+" is complete.");
			}
		}

		if (j<missionList.Count) {
			currentMission = missionList[j];
			user.currentMission = currentMission.missionId;
		} else {
			areAllMissionsComplete = true;
		}
		
	}

	void LoadProgress() {
		string missionText;
		// Both branches expect a top-level JSON array and turn each element into a
		// RoofTopMissionClass with JsonUtility.
		if (!File.Exists(missionPath)) {
			LoadFirstTime();
		} else {
			missionText = File.ReadAllText(missionPath);
			JSONObject jO = new JSONObject(missionText);
			List<JSONObject> missions = jO.list;

			missionList = new List<RoofTopMissionClass>();

			foreach(JSONObject j in missions) {
				missionList.Add(JsonUtility.FromJson<RoofTopMissionClass>(j.ToString()));
			}
		}

		// A default user, with currentMission 0, is written when no file exists. It is also used
		// when the file fails to parse or parses to null.
		user = new RoofTopUserClass();
		if (!File.Exists(userPath)) {
			File.WriteAllText(userPath, JsonUtility.ToJson(user));
		} else {
			try {
				user = JsonUtility.FromJson<RoofTopUserClass>(File.ReadAllText(userPath)) ?? new RoofTopUserClass();
			} catch (System.ArgumentException) {
				user = new RoofTopUserClass();
			}
		} 
	}


	void LoadFirstTime() {
		string missionText;
		// streamingAssetsPath is read through a WWW request, and the loop waits for it to finish
		// so missionList is filled before LoadMission runs.
		WWW www = new WWW(missionStreaming);
        while(!www.isDone){}

        missionText = www.text;
        // The copy in persistent storage is what later runs read, and it carries saved completion
        // flags.
        File.WriteAllText(missionPath,missionText);

		JSONObject jO = new JSONObject(missionText);
		List<JSONObject> missions = jO.list;

		missionList = new List<RoofTopMissionClass>();

		foreach(JSONObject j in missions) {
			missionList.Add(JsonUtility.FromJson<RoofTopMissionClass>(j.ToString()));
		}
	}

	void SaveProgress() {
		if (File.Exists(userPath)) {
			File.Delete(userPath);
		}

		File.WriteAllText(userPath, JsonUtility.ToJson(user));

		// With no missions, only the user file is rewritten.
		if (missionList == null || missionList.Count == 0)
			return;

		// JsonUtility cannot serialize a top-level list, so the array is built by hand from each
		// mission's JSON, in the same shape LoadProgress reads.
		string missionText = "[";
		missionText += JsonUtility.ToJson(missionList[0],true);

		for(int i=1;i< missionList.Count;i++) {
			missionText += ","+JsonUtility.ToJson(missionList[i], true);
		}

		missionText += "]";

		if (File.Exists(missionPath)) {
			File.Delete(missionPath);
		}

		File.WriteAllText(missionPath, missionText);

	}

	//INTERFACE
	public void GotGun() {
		hasGun = true;
		audioSource.PlayOneShot(collectSound);
		// A pickup always refills to maxBullets, even if some bullets are left.
		bullets = maxBullets;
		UpdateBulletUI();
		gunThing.SetActive(true);
	}

	public void ClickProceed() {
		newGameThing.SetActive(false);
		player.isDead = false;
		// Start parked the player at Vector3.up while hidden; play starts from the origin with
		// time running.
		player.transform.position = Vector3.zero;
		player.gameObject.SetActive(true);
		Time.timeScale = 1f;
		isGameActive = true;
	}

	public void ClickQuit() {
		SceneManager.LoadScene("ForceGame");
	}

	public void ClickRestart() {
		SceneManager.LoadScene("RTRGame");
	}


	public void ClickShoot() {
		if (!isGameActive || isPause || !hasGun)
			return;
		if (bullets <= 0)
			return;

		bullets--;
		audioSource.PlayOneShot(gunFire);

		UpdateBulletUI();
		// On the last bullet the gun HUD is hidden, and ShootBullet(true) tells the runner to hide
		// its gun.
		if (bullets <= 0) {
			gunThing.SetActive(false);
			player.ShootBullet(true);
		} else {
			player.ShootBullet();
		}
	}

	public void TogglePause() {
		// Pausing is ignored when no round is active, so the game-over and start screens can't be
		// paused.
		if (!isGameActive)
			return;

		if (isPause) {
			isPause = false;
			pauseThing.SetActive(false);
			Time.timeScale = 1f;
		} else {
			Time.timeScale = 0f;
			isPause = true;
			pauseThing.SetActive(true);
		}
	}
}
