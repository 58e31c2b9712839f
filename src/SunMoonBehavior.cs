/*
 * Shows the sun rays and sun icon by day or the moon icon by night, and hides all three when
 * hidden; Show and SunUp set flags that Update applies every frame.
 */
using UnityEngine;

public class SunMoonBehavior : MonoBehaviour {
	public GameObject sunRays;
	public GameObject SunIcon;
	public GameObject MoonIcon;
	public float sunrise = 7f;
	public float sunset = 18f;
    private float scroll;
	bool show = true;
	bool isLight = true;
	
	// Update is called once per frame
	void Update () {
		if (show) {
			if (isLight) {
				sunRays.SetActive (true);
				SunIcon.SetActive (true);
				MoonIcon.SetActive (false);
			}
			else {
				sunRays.SetActive (false);
				SunIcon.SetActive (false);
				MoonIcon.SetActive (true);
			}
		}
		else {
			sunRays.SetActive (false);
			SunIcon.SetActive (false);
			MoonIcon.SetActive (false);
		}
	}
	public void Show(bool s){
		show = s;
	}
	public void SunUp(bool s){
		isLight = s;
	}
}
