/*
 * Reports level completion to the game manager the first time the player enters its trigger; the
 * flag blocks any repeat report.
 */
using UnityEngine;

public class PlatformCheckpoint : MonoBehaviour {

	public GameObject uiThing;
	private PlatformGameManager pgm;
	private bool gameComplete;

	void Start () {
		pgm = FindObjectOfType<PlatformGameManager> ();
	}

	void Update () {
		
	}

	void OnTriggerEnter2D(Collider2D c) {
		if (c.tag == "Player" && !gameComplete) {
			pgm.LevelComplete ();
			gameComplete = true;
		}
	}
}
