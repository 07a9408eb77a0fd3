/*
 * Eases toward the target's x and its y plus one, keeping its own z, covering a deltaTime share of
 * the gap each frame until within 0.1.
 */
using UnityEngine;

public class PlatformCameraLerp : MonoBehaviour {

	public Transform target;
	private Vector3 targetPos;

	void Start () {
		
	}

	void LateUpdate () {
		targetPos = transform.position;
		targetPos.x = target.position.x;
		targetPos.y = target.position.y+1;
		if(Vector3.Distance(targetPos,transform.position)>0.1f)
		transform.position = Vector3.LerpUnclamped(transform.position, targetPos, Time.deltaTime);
	}

}
