using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Maze game state: the gems collected, shown after each move, and the bomb that ends the game.
/// </summary>
public class StealthGameManager : MonoBehaviour {

	public StealthPlayerController player;
	public Text gemText;
	public GameObject gameOverThing;
	public int gemsInt;

	void Start () {
		Time.timeScale = 1f;
		PlayerPrefs.SetInt("StealthPlayed", 1);
		Social.ReportProgress("ACHIEVEMENT_STEALTH_ID", 100, null);

		if (PlayerPrefs.HasKey("PlatformerPlayed") && PlayerPrefs.HasKey("TrafficRunPlayed")) {
			PlayerPrefs.SetInt("AllGamesPlayed", 1);
			Social.ReportProgress("ACHIEVEMENT_ALL_GAMES_ID", 100, null);
		}
	}

	public void MoveMade() {
		gemText.text = gemsInt.ToString();
	}

	public void HitBomb() {
		player.doMove = false;
		player.isMovementEnabled = false;
		gameOverThing.SetActive(true);
	}
}
