using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A spawn point of the car chase: the route points the enemy car can drive to from here.
/// </summary>
public class SpawnPointScript : MonoBehaviour {

	public List<Transform> next;
}
