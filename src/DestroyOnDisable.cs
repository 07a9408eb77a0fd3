using UnityEngine;

/// <summary>
/// Removes the object entirely whenever it is disabled, so deactivation cannot be reversed.
/// </summary>
public class DestroyOnDisable : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnDisable() {
		Destroy(gameObject);
	}
}
