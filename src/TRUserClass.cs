/*
 * Serializable player record holding the high score and a mission id, which defaults to -1.
 */
using UnityEngine;

[System.Serializable]
public class TRUserClass {
	public int highscore;
	public int missionid = -1;
}
