using UnityEngine;

public class RotateSelf : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		// Rotates by a fixed amount each frame, so the turn speed follows the frame rate.
		transform.Rotate (Vector3.up * 5f, Space.Self);
	}
}
