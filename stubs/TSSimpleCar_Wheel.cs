// Small working replacement of TSSimpleCar_Wheel from the outside traffic-system asset: each
// physics step a ray down its suspension gives the compression (0 hanging free, 1 fully pressed),
// and AntiRollBarForce is pushed up at the wheel onto the car's Rigidbody.
using UnityEngine;

public class TSSimpleCar_Wheel : MonoBehaviour {
	public float suspensionLength = 0.5f;
	public float compression;
	public float AntiRollBarForce;

	void FixedUpdate() {
		RaycastHit hit;
		compression = Physics.Raycast(transform.position, -transform.up, out hit, suspensionLength)
			? 1f - hit.distance / suspensionLength : 0f;
		Rigidbody body = GetComponentInParent<Rigidbody>();
		if (body != null)
			body.AddForceAtPosition(transform.up * AntiRollBarForce, transform.position);
	}
}
