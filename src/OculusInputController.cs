using UnityEngine;

/// <summary>
/// Keeps camForward equal to the viewer's head direction, the camera rig's forward.
/// </summary>
public class OculusInputController : MonoBehaviour {

	public static OculusInputController Instance;

	[HideInInspector]
	public Vector3 camForward;

	Transform head;

	void Start () {
		Instance = this;
		head = Object.FindObjectOfType<OVRCameraRig>().transform;
		camForward = head.forward;
	}

	// Update is called once per frame
	void Update () {
		camForward = head.forward;
	}
}
