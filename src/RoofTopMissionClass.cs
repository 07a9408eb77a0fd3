/*
 * Mission record kept in the mission JSON; a zero goal is skipped when a round starts.
 */
using UnityEngine;

[System.Serializable]
public class RoofTopMissionClass  {
	public int missionId;
	public string missionDescription;
	public int enemy;
	public int distance;
	public int currency;
	public bool isComplete;
}
