/*
 * Handles scene UI buttons: exit and home both load ForceGame, and restart reloads the active
 * scene. ClickTogglePause switches timeScale between 0 and 1, showing pauseThing and hiding
 * disableWhenPause while paused. Either object may be left unassigned, since each one is
 * null-checked.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneClicks : MonoBehaviour {

    public GameObject pauseThing;
    public GameObject disableWhenPause;
    public bool isGameOver;
    bool isPaused;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    public void ClickExit() {
        SceneManager.LoadScene("ForceGame");
    }

    public void ClickHome() {
        SceneManager.LoadScene("ForceGame");
    }

	public void ClickRestart() {
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
	}

	public void ClickTogglePause() {
		if (isPaused) {
			isPaused = false;
			Time.timeScale = 1f;
			if (pauseThing != null)
				pauseThing.SetActive(false);
			if (disableWhenPause != null)
				disableWhenPause.SetActive(true);
		} else {
			isPaused = true;
			Time.timeScale = 0f;
			if (pauseThing != null)
				pauseThing.SetActive(true);
			if (disableWhenPause != null)
				disableWhenPause.SetActive(false);
		}
	}
}
