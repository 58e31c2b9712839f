using UnityEngine;

public class SunSpin : MonoBehaviour {
    public float spinSpeed = 1f;

    // Update is called once per frame
    void Update () {
        if (spinSpeed == 0) {
            return;
        }
        // Spins about world up 1/spinSpeed degrees per frame, so larger values spin slower.
        transform.RotateAround(transform.position, new Vector3(0, 1, 0), 1.0f / spinSpeed);
    }

}
