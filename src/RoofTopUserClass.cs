/*
 * Saved user data; currentMission 0 means no mission picked yet.
 */
using UnityEngine;

[System.Serializable]
public class RoofTopUserClass {
	public int currentMission;
	public int highScore;
}
