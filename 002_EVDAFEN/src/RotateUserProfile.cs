using UnityEngine;

public class RotateUserProfile : MonoBehaviour {

	// Spin the userprofile object
	float rotationsPerMinute = 10.0f;
	
	// Start
	void Start() {
		
	}
	
	// Update
	void Update() {
		// One rotation is 360 degrees per 60 seconds, so 6 degrees per second per RPM: 10 RPM is
		// 60 degrees per second.
		transform.Rotate( 0f, 6.0f * rotationsPerMinute * Time.deltaTime, 0f);		
	}
}
