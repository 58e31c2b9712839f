/*
 * Turns this object each frame to face the camera rig found at start, writing its facing only when
 * that offset has changed.
 */
using UnityEngine;

public class PointToCamera : MonoBehaviour {


	Transform player;

	void Start() {

        player = Object.FindObjectOfType<OVRCameraRig>().transform;
	}

	Vector3 dir;
	void Update() {
        // prevents constant assignment
		if (dir != player.position - transform.position) {
			dir = player.position - transform.position;
			transform.forward = dir;
		}
		
	}
}
