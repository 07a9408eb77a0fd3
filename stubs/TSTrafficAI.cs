// Small working replacement of TSTrafficAI from the outside traffic-system asset: each frame it
// reads its speed through UpdateCarSpeed, steers toward its next waypoint (taken in turn as each
// is reached) and hands steering, brake and throttle to OnUpdateAI.
using System.Collections.Generic;
using UnityEngine;

public class TSTrafficAI : MonoBehaviour {
	public delegate void OnUpdateAIDelegate(float steering, float brake, float throttle, bool isUpSideDown);
	public delegate void GetCarSpeedDelegate(out float carSpeed);

	public OnUpdateAIDelegate OnUpdateAI;
	public GetCarSpeedDelegate UpdateCarSpeed;
	public List<Transform> waypoints = new List<Transform>();
	public float maxSpeed = 2f;
	public float reachDistance = 1f;
	int next;

	void Update() {
		float speed = 0f;
		if (UpdateCarSpeed != null)
			UpdateCarSpeed(out speed);
		while (next < waypoints.Count && Vector3.Distance(transform.position, waypoints[next].position) < reachDistance)
			next++;
		float steering = 0f, brake = 1f, throttle = 0f;
		if (next < waypoints.Count) {
			// Steering is the signed angle to the waypoint, full at 45 degrees.
			Vector3 local = Quaternion.Inverse(transform.rotation) * (waypoints[next].position - transform.position);
			float angle = (float)(System.Math.Atan2(local.x, local.z) * 180 / System.Math.PI);
			steering = System.Math.Clamp(angle / 45f, -1f, 1f);
			throttle = speed < maxSpeed ? 1f : 0f;
			brake = speed > maxSpeed ? 1f : 0f;
		}
		if (OnUpdateAI != null)
			OnUpdateAI(steering, brake, throttle, transform.up.y < 0f);
	}
}
