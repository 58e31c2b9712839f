using UnityEngine;

public class StickToScreen : MonoBehaviour {

	// Update is called once per frame
	void Update () {
        // Matches the camera's forward direction every frame to face the view.
        transform.forward = OculusInputController.Instance.camForward;
    }
}
