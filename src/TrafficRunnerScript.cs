/*
 * Runs one round of the traffic chase game. It loads mission and user data from JSON files, picks
 * the first unfinished mission, spawns timed pickups at random spawn points, and tracks score,
 * health and per-pickup counters. Pickup handlers and EnemyKilled advance the mission's four
 * goals, and MissionComplete runs once all four flags are set. When health runs out, GameOver
 * freezes time, saves progress and offers an ad-funded continue for a few unscaled seconds before
 * falling through to ClickSkip.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.IO;

public class TrafficRunnerScript : MonoBehaviour {
   private Color timerColor;
   /// <summary>
   /// Missions in file order; LoadMission takes the first one not marked completed, and
   /// SaveProgress writes the whole list back so completion flags persist between runs.
   /// </summary>
   private List<TRMissionClass> missionList;
   private TRMissionClass currentMission;
   /// <summary>
   /// Persisted user record; only highscore is read or written here.
   /// </summary>
   private TRUserClass usrDat;

   /// <summary>
   /// Only direct children become pickup spawn points, collected once in Start.
   /// </summary>
   public Transform spawnPointsParent;
   public Transform player;
   public GameObject gameoverthing;
   public GameObject gamestartThing;
   public GameObject pauseThing;
   public GameObject tutorial;
   public GameObject saveMeThing;
   /// <summary>
   /// The spawned prefab's index picks the notification in NewCollectable: 0 medipack, 1 slow
   /// opponent, 2 power attack.
   /// </summary>
   public GameObject[] powerUps;
   /// <summary>
   /// Its fill shows health, not time: GotShot, ExtendTime and ResetGame all set it to the health
   /// value.
   /// </summary>
   public Image timerUI;
   public Image pickupFill;
   public Image notificationImage;
   public Image healthUI;
   public Image saveMeImage;
   public Text scoreText;
   public Text carsTakenDownText;
   public Text powerText;
   public Text slowText;
   public Text extraTimeText;
   public Text go_carsText;
   public Text go_powerText;
   public Text go_slowText;
   public Text go_timeText;
   public Text go_scoreText;
   public Text gs_descriptionText;
   public Text notificationText;
   public Text missionCompleteStateText;
   public Text missionCompleteButtonText;
   public Text startCarCountText;
   public Text startPowerCountText;
   public Text startSnailCountText;
   public Text startTimeCountText;
   public EnemyScript es;
   public Animator notificationAnimator;
   public Sprite timeSprite;
   public Sprite powerSprite;
   public Sprite snailSprite;
   public AudioSource backgroundMusic;
   public AudioSource carSound;
   public AudioClip carDash;
   public AudioClip pickUp;

   private List<Transform> m_spawnPoints;
   private AudioSource audsource;
   private int score;
   private int carsTakenDown;
   private int pickups_PowerDash;
   private int pickups_Slowdown;
   private int pickup_ExtraTime;
   private int mission;
   private bool m_isPickupActive;
   private bool doPowerDash;
   private bool doSlowEnemy;
   private bool isGameActive;
   private bool isPause;
   private GameObject m_pickupGameObject;
   /// <summary>
   /// Round deadline in scaled seconds; EnemyKilled pushes it forward but never past totalTime from
   /// the current moment.
   /// </summary>
   private float endtime;
   private float powerDashEndTime;
   private float slowEnemyEndTime;
   /// <summary>
   /// Seconds between a pickup going away (collected or expired) and the next one spawning.
   /// </summary>
   public float pickupTime = 20;
   /// <summary>
   /// Seconds a spawned pickup stays in the world before DisablePickup removes it.
   /// </summary>
   public float pickupDuration = 15;
   public float totalTime = 120;
   public float addToTime = 50;
   public float carTakeDownTimeExtend = 20;
   public float powerDashDuration = 30;
   public float slowEnemyDuration = 30;
   /// <summary>
   /// Per-goal flags: true means the goal is met or not required. LoadMission sets them from the
   /// current mission, and each handler flips its own flag only once.
   /// </summary>
   private bool carTakeDownComplete = true;
   private bool powerDashComplete = true;
   private bool slowDownComplete = true;
   private bool extraTimeComplete = true;
   /// <summary>
   /// Set by LoadMission; when true there is no currentMission, so ClickCloseTutorial starts play
   /// directly and GameOver shows Restart.
   /// </summary>
   private bool areAllMissionsComplete= true;
   /// <summary>
   /// Runs from 1 down; with 0.17 damage, five shots leave 0.15 and the sixth reaches -0.02, which
   /// ends the round.
   /// </summary>
   private float health = 1.0f;
   private float healthDamage = 0.17f; //variable to determine the damage we take per bullet

   private string missionPath;
   private string missionReadOnlyPath;
   private string userPath;

   /// <summary>
   /// Unscaled time when the continue offer expires; -1 means no offer is running, and Update only
   /// counts down while it is positive.
   /// </summary>
   private float saveMeEndtime = -1.0f;
   private float saveMeDuration = 5.0f;

   /// <summary>
   /// Options for the ad player; incentivized is set to true for the continue ad and false for the
   /// ad shown after skipping.
   /// </summary>
   Dictionary<string, object> adDictionary = new Dictionary<string, object>();

   /// <summary>
   /// Paths are built here so they exist before Start reads the files. The writable copies live in
   /// persistentDataPath, and the mission seed in streamingAssetsPath.
   /// </summary>
   void Awake()
   {
      timerColor = new Color(0, 1, 0);
      missionPath = Application.persistentDataPath + "/trmissions.json";
      missionReadOnlyPath = Application.streamingAssetsPath + "/trMissions.json";
      userPath = Application.persistentDataPath + "/trusr.dat";
      audsource = GetComponent<AudioSource>();
   }

   // Use this for initialization
   void Start()
   {
      // LoadProgress fills missionList and usrDat, which LoadMission then reads, so this order
      // must hold.
      LoadProgress();
      LoadMission();

      score = carsTakenDown = pickups_PowerDash = pickups_Slowdown = pickup_ExtraTime = mission = 0;
      m_spawnPoints = new List<Transform>();
      UpdateUI();
      for (int i = 0; i < spawnPointsParent.childCount; i++)
      {
         m_spawnPoints.Add(spawnPointsParent.GetChild(i));
      }
      // Starts the pickup chain; after this, only CollectPickup or an expiring DisablePickup
      // schedules the next NewCollectable.
      Invoke("NewCollectable", pickupTime);
      endtime = Time.time + totalTime;
      pickupFill.enabled = false;
      isPause = false;

      pauseThing.SetActive(false);
      gameoverthing.SetActive(false);
      Debug.Log("Traffic runner starts here");

      adDictionary["orientation"] = VungleAdOrientation.PORTRAIT;
      adDictionary["incentivized"] = true;

      // A missing key reads as 0, so first-time players see the tutorial with time frozen;
      // ClickCloseTutorial stores 2 so it is not shown again.
      if (PlayerPrefs.GetInt("CarChaseTutorial")<2)
      {
         tutorial.SetActive(true);
         Time.timeScale = 0;
         isGameActive = false;
      }
      else
      {
         tutorial.SetActive(false);
         ClickCloseTutorial();
      }

      PlayerPrefs.SetInt("TrafficRunPlayed",1);
      Social.ReportProgress("ACHIEVEMENT_TRAFFIC_RUN_ID", 100, null);

      // The all-games achievement fires only once the other two games have also recorded their
      // played keys.
      if (PlayerPrefs.HasKey("StealthPlayed") && PlayerPrefs.HasKey("PlatformerPlayed"))
      {
         PlayerPrefs.SetInt("AllGamesPlayed", 1);
         Social.ReportProgress("ACHIEVEMENT_ALL_GAMES_ID", 100, null);
      }
   }

   // Update is called once per frame
   void Update()
   {
      // Uses unscaled time because GameOver sets timeScale to 0. The fill runs from 1 to 0 over
      // saveMeDuration; when it reaches the end, ClickSkip ends the game.
      if (saveMeEndtime > 0)
      {
         saveMeImage.fillAmount = (saveMeEndtime - Time.unscaledTime) / saveMeDuration;
         Debug.Log("Skip time " + (saveMeEndtime - Time.unscaledTime));

         if (saveMeEndtime < Time.unscaledTime)
         {
            ClickSkip();
         }
      }

      // The Escape check sits below this return, so pausing only works while a round is active.
      if (isGameActive == false)
         return;

      if(doPowerDash)
      {
         // On expiry, per-hit enemy damage falls back to a quarter of the enemy's totalHealth from
         // the half PowerDash set; e.g. totalHealth 100 goes from 50 to 25.
         if (powerDashEndTime <= Time.time)
         {
            es.healthDamage = 0.25f * es.totalHealth;
            doPowerDash = false;
            pickupFill.enabled = false;
         }
         else
         {
            // The fill runs from 1 to 0; e.g. 12 seconds left of a 30-second dash gives 0.4.
            pickupFill.fillAmount = (powerDashEndTime - Time.time) / powerDashDuration;
         }
      }

      // Both effects share pickupFill; when both run, this block writes last, so the bar shows the
      // slow timer.
      if(doSlowEnemy)
      {
         if (Time.time > slowEnemyEndTime)
         {
            doSlowEnemy = false;
            pickupFill.enabled = false;
         }
         else
         {
            pickupFill.fillAmount = (slowEnemyEndTime - Time.time) / slowEnemyDuration;
         }
      }

      if (Input.GetKeyDown(KeyCode.Escape))
      {
         ClickTogglePause();
      }
   }

   /// <summary>
   /// Shared tail of every pickup handler. Clearing m_isPickupActive first makes the pending
   /// DisablePickup coroutine exit without scheduling a second spawn.
   /// </summary>
   public void CollectPickup()
   {
      audsource.PlayOneShot(pickUp);
      m_isPickupActive = false;
      Destroy(m_pickupGameObject);
      UpdateUI();
      Invoke("NewCollectable", pickupTime);
   }

   public void EnemyKilled()
   {
      carsTakenDown++;
      score += 1000;
      // The !carTakeDownComplete guard makes the goal trip once, so later kills cannot trigger
      // MissionComplete again.
      if (!carTakeDownComplete && carsTakenDown >= currentMission.carTakeDown)
      {
         carTakeDownComplete = true;
         if (slowDownComplete && extraTimeComplete && carTakeDownComplete && powerDashComplete)
         {
            MissionComplete();
         }
      }
      // Adds carTakeDownTimeExtend but caps the deadline: with totalTime 120 and extend 20, a
      // deadline 110 seconds away becomes 120 seconds away, not 130.
      if (endtime + carTakeDownTimeExtend > Time.time + totalTime)
         endtime = Time.time + totalTime;
      else
         endtime += carTakeDownTimeExtend;
      UpdateUI();
   }

   /// <summary>
   /// Medipack handler: it refills health to full rather than adding time, and counts toward the
   /// mission's extraTime goal.
   /// </summary>
   public void ExtendTime()
   {
      health = 1;
      timerUI.fillAmount = health;
      pickup_ExtraTime++;
      score += 100;
      if( !extraTimeComplete && pickup_ExtraTime >= currentMission.extraTime)
      {
         extraTimeComplete = true;
         if (slowDownComplete && extraTimeComplete && carTakeDownComplete && powerDashComplete)
         {
            MissionComplete();
         }
      }

      // Runs after the counter changes, so the UpdateUI call inside CollectPickup shows the new
      // count.
      CollectPickup();
   }

   public void SlowEnemy()
   {
      Debug.Log("Slow down enemy");
      // Collecting again while the effect runs restarts the full duration rather than adding to
      // it.
      slowEnemyEndTime = Time.time + slowEnemyDuration;
      doSlowEnemy = true;
      pickupFill.enabled = true;
      es.SlowDown();
      pickups_Slowdown++;
      score += 100;
      if(!slowDownComplete && pickups_Slowdown >= currentMission.slowDown)
      {
         slowDownComplete = true;
         if (slowDownComplete && extraTimeComplete && carTakeDownComplete && powerDashComplete)
         {
            MissionComplete();
         }
      }
      CollectPickup();
   }

   public void PowerDash()
   {
      Debug.Log("Power ____");
      doPowerDash = true;
      pickupFill.enabled = true;
      powerDashEndTime = Time.time + powerDashDuration;
      // Raises per-hit enemy damage to half of totalHealth until Update restores a quarter when
      // powerDashEndTime passes.
      es.healthDamage = es.totalHealth * 0.5f;
      pickups_PowerDash++;
      score += 100;
      if (!powerDashComplete && pickups_PowerDash >= currentMission.powerDash)
      {
         powerDashComplete = true;
         if (slowDownComplete && extraTimeComplete && carTakeDownComplete && powerDashComplete)
         {
            MissionComplete();
         }
      }
      CollectPickup();
   }

   public void GotShot()
   {
      health -= healthDamage;
      timerUI.fillAmount = health;
      // Reaching exactly zero also ends the round.
      if (health <= 0.0f)
      {
         GameOver();
      }
   }

   /// <summary>
   /// Saves at once so completion survives quitting mid-round; the round keeps going, and GameOver
   /// later reads isCompleted to choose its labels.
   /// </summary>
   private void MissionComplete()
   {
      if (score > usrDat.highscore)
         usrDat.highscore = score;
      notificationImage.enabled = false;
      currentMission.isCompleted = true;
      SaveProgress();
      notificationText.text = "Mission Complete";
      notificationAnimator.SetTrigger("Pop");
   }


   /// <summary>
   /// Start-screen button; ClickCloseTutorial leaves time frozen on that screen when a mission is
   /// pending.
   /// </summary>
   public void GameStart()
   {
      isGameActive = true;
      carSound.Play();
      gamestartThing.SetActive(false);
      Time.timeScale = 1;
   }

   private void GameOver()
   {
      Time.timeScale = 0;
      isGameActive = false;

      if (score > usrDat.highscore)
         usrDat.highscore = score;

      SaveProgress();

      backgroundMusic.Pause();
      carSound.Pause();
      Debug.Log("Show ad");
      // This case is checked first because currentMission stays unset when every mission was
      // already complete at load.
      if (areAllMissionsComplete)
      {
         missionCompleteStateText.text = "Game Over";
         missionCompleteButtonText.text = "Restart";
      }
      else if (currentMission.isCompleted)
      {
         missionCompleteStateText.text = "Mission Complete";
         missionCompleteButtonText.text = "Next Mission";
      }
      else
      {
         missionCompleteStateText.text = "Mission Failed";
         missionCompleteButtonText.text = "Retry";
      }
      
      go_scoreText.text = score.ToString();
      go_carsText.text = carsTakenDown.ToString();
      go_powerText.text = pickups_PowerDash.ToString();
      go_slowText.text = pickups_Slowdown.ToString();
      go_timeText.text = pickup_ExtraTime.ToString();

      // The countdown is set even without an ad; in that case ClickSkip runs immediately below and
      // clears it back to -1.
      saveMeEndtime = Time.unscaledTime + saveMeDuration;

      if(Vungle.isAdvertAvailable())
      {
         saveMeThing.SetActive(true);
      }
      else
      {
         ClickSkip();
      }
      
      Debug.Log("Submit score Cylaza");
   }

   /// <summary>
   /// Continue after a rewarded ad: resumes the same round with full health, keeping score,
   /// counters and the mission state.
   /// </summary>
   private void ResetGame()
   {
      health = 1;
      timerUI.fillAmount = health;
      isGameActive = true;
      backgroundMusic.UnPause();
      carSound.UnPause();
      gameoverthing.SetActive(false);
      Time.timeScale = 1;
   }

   /// <summary>
   /// Ends the round for good. It is reached from the skip button, the Update timeout, or directly
   /// from GameOver when no ad is loaded. It publishes the saved high score and plays a
   /// non-rewarded ad if one is available.
   /// </summary>
   public void ClickSkip()
   {
      saveMeEndtime = -1;

      Social.ReportScore(usrDat.highscore, "LEADERBOARD_ID", (bool success) =>
      {
         Debug.Log("DRAVOLIN's score publishing status: " + success);
      }
      );

      if (Vungle.isAdvertAvailable())
      {
         adDictionary["incentivized"] = false;
         Vungle.playAdWithOptions(adDictionary);
      }
      else
      {
         Debug.Log("Advert not loaded");
      }

      saveMeThing.SetActive(false);
      gameoverthing.SetActive(true);
   }

   /// <summary>
   /// Sets the option back to true because ClickSkip may have set it to false in an earlier game
   /// over.
   /// </summary>
   public void ClickSaveMe()
   {
      adDictionary["incentivized"] = true;
      Vungle.playAdWithOptions(adDictionary);
      ResetGame();
      saveMeThing.SetActive(false);
      saveMeEndtime = -1;
   }

   /// <summary>
   /// With no missions left there is no brief to show, so play starts at once; otherwise time stays
   /// frozen on the start screen until GameStart.
   /// </summary>
   public void ClickCloseTutorial()
   {
      tutorial.SetActive(false);
      PlayerPrefs.SetInt("CarChaseTutorial", 2);

      if (areAllMissionsComplete)
      {
         Time.timeScale = 1;
         isGameActive = true;
         carSound.Play();
         gamestartThing.SetActive(false);
      }
      else
      {
         Time.timeScale = 0;
         isGameActive = false;
         gamestartThing.SetActive(true);
      }
   }

   public void PlayerReset()
   {
      player.GetComponent<ControlCar>().PlayerReset();
   }

   /// <summary>
   /// Ignored outside active play, so it cannot unfreeze the tutorial, start screen or game-over
   /// screen.
   /// </summary>
   public void ClickTogglePause()
   {
      if (!isGameActive)
         return;
      if (isPause)
      {
         isPause = false;
         Time.timeScale = 1;
         pauseThing.SetActive(false);
         carSound.UnPause();
      }
      else
      {
         isPause = true;
         Time.timeScale = 0;
         pauseThing.SetActive(true);
         carSound.Pause();
      }
   }

   private void UpdateUI()
   {
      scoreText.text = score.ToString();
      carsTakenDownText.text = carsTakenDown.ToString();
      powerText.text = pickups_PowerDash.ToString();
      slowText.text = pickups_Slowdown.ToString();
      extraTimeText.text = pickup_ExtraTime.ToString();
   }

   private void NewCollectable()
   {
      // The integer Random.Range excludes its upper bound, so x is a valid prefab index and y a
      // valid spawn index.
      int x = Random.Range(0, powerUps.Length);
      int y = Random.Range(0, m_spawnPoints.Count);
      // Spawned 2 units above the chosen point, with no rotation.
      m_pickupGameObject = (GameObject)Instantiate(powerUps[x], m_spawnPoints[y].position + Vector3.up * 2, Quaternion.Euler(Vector3.zero));
      m_pickupGameObject.SetActive(true);
      m_isPickupActive = true;
      switch (x)
      {
         case 0:
            notificationText.text = "Medipack";
            notificationImage.sprite = timeSprite;
            break;
         case 1:
            notificationText.text = "Slow Opponent";
            notificationImage.sprite = snailSprite;
            break;
         case 2:
            notificationText.text = "Power Attack";
            notificationImage.sprite = powerSprite;
            break;
      }
      notificationImage.enabled = true;
      notificationAnimator.SetTrigger("Pop");
      StartCoroutine(DisablePickup());
   }
   /// <summary>
   /// Waits in scaled time, so the countdown stalls while paused. If the pickup was collected
   /// meanwhile, the flag is false and CollectPickup has already scheduled the next spawn.
   /// </summary>
   private IEnumerator DisablePickup()
   {
      yield return new WaitForSeconds(pickupDuration);
      if (!m_isPickupActive)
         yield break;
      Destroy(m_pickupGameObject);
      Invoke("NewCollectable", pickupTime);
   }

   private void LoadMission()
   {
      int index = 0;
      // Finds the first mission not marked completed; e.g. flags [true, true, false] give index 2,
      // and all true gives Count.
      while (index < missionList.Count && missionList[index].isCompleted)
         index++;

      if (index >= missionList.Count)
      {
         areAllMissionsComplete = true;
         return;
      }
      areAllMissionsComplete = false;

      currentMission = missionList[index];
      gs_descriptionText.text = currentMission.description;
      // A target of zero or less counts as already met, and its counter on the start screen is
      // hidden.
      carTakeDownComplete = (currentMission.carTakeDown <= 0);
      powerDashComplete = (currentMission.powerDash <= 0);
      extraTimeComplete = (currentMission.extraTime <= 0);
      slowDownComplete = (currentMission.slowDown <= 0);

      if (!carTakeDownComplete)
      {
         startCarCountText.text = currentMission.carTakeDown.ToString();
      }
      else
      {
         startCarCountText.gameObject.SetActive(false);
      }

      if (!powerDashComplete)
      {
         startPowerCountText.text = currentMission.powerDash.ToString();
      }
      else
      {
         startPowerCountText.gameObject.SetActive(false);
      }

      if (!extraTimeComplete)
      {
         startTimeCountText.text = currentMission.extraTime.ToString();
      }
      else
      {
         startTimeCountText.gameObject.SetActive(false);
      }

      if (!slowDownComplete)
      {
         startSnailCountText.text = currentMission.slowDown.ToString();
      }
      else
      {
         startSnailCountText.gameObject.SetActive(false);
      }
   }

   private void LoadProgress()
   {
      string dataAsJson;
      // On first run the read-only seed is copied to the writable path, so later saves edit that
      // copy.
      if(!File.Exists(missionPath))
      {
         dataAsJson = File.ReadAllText(missionReadOnlyPath);
         File.WriteAllText(missionPath, dataAsJson);
      }
      else
      {
         dataAsJson = File.ReadAllText(missionPath);
      }

      if (missionList == null)
         missionList = new List<TRMissionClass>();

      missionList.Clear();

      // The file must hold a top-level JSON array; each element is turned back into text and
      // parsed by JsonUtility into a TRMissionClass.
      JSONObject jsonObject = new JSONObject(dataAsJson);
      List<JSONObject> jsonLoadList = jsonObject.list;
      foreach (JSONObject j in jsonLoadList)
      {
         missionList.Add(JsonUtility.FromJson<TRMissionClass>(j.ToString()));
      }

      if ( usrDat == null)
         usrDat = new TRUserClass();

      // A missing or unreadable user file leaves the fresh TRUserClass, so highscore starts from
      // its default.
      if (File.Exists(userPath))
      {
         TRUserClass loadedUser = null;
         try
         {
            loadedUser = JsonUtility.FromJson<TRUserClass>(File.ReadAllText(userPath));
         }
         catch (System.ArgumentException)
         {
            Debug.Log("User data could not be read");
         }
         if (loadedUser != null)
            usrDat = loadedUser;
      }
   }

   /// <summary>
   /// JsonUtility.ToJson serializes one object per call, so the array brackets and commas are added
   /// by hand in the shape LoadProgress parses.
   /// </summary>
   private void SaveProgress()
   {
      if (File.Exists(missionPath))
      {
         File.Delete(missionPath);
      }

      // Reading missionList[0] requires at least one mission in the list.
      string dataAsJson = "[" + JsonUtility.ToJson(missionList[0], true);

      for (int i = 1; i < missionList.Count; i++)
      {
         dataAsJson = dataAsJson + "," + JsonUtility.ToJson(missionList[i], true);
         
      }

      dataAsJson = dataAsJson + ']';
      File.WriteAllText(missionPath, dataAsJson);

      if (File.Exists(userPath))
      {
         File.Delete(userPath);
      }

      // The user record is written as a single JSON object, matching the FromJson call in
      // LoadProgress.
      File.WriteAllText(userPath, JsonUtility.ToJson(usrDat));
   }
}
