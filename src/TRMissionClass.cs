/*
 * Serializable mission record: goal counts, a completion flag and an id that stays -1 unless set.
 */
using UnityEngine;

[System.Serializable]
public class TRMissionClass {
	public int id = -1;
	public string description;
	public int carTakeDown;
	public int powerDash;
	public int slowDown;
	public int extraTime;
	public bool isCompleted;
}
