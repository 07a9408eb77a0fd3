/*
 * Moves the object each frame at a constant velocity and destroys it once its x falls below
 * disableBelowX.
 */
using UnityEngine;

public class TRMove : MonoBehaviour {
	public Vector3 speed;
	public float disableBelowX = -50f;

	void Start () {
		
	}

	void Update () {
		transform.position += speed * Time.deltaTime;
		if(transform.position.x < disableBelowX){
			Destroy (gameObject);
		}
	}
}
