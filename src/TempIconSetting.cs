/*
 * Shows a temperature on a thermometer: setting degrees starts a two-second tween of the shown
 * value, and Update picks the texture, liquid color and fill from it each frame.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class TempIconSetting : MonoBehaviour {
	public Texture Cold;
	public Texture Mild;
	public Texture Hot;
	public Color tempBlue;
	public Color tempGreen;
	public Color tempRed;
	public GameObject Liquid;

	float currentDegrees = 0;
	float displayDegrees = 0;
	public float degrees
	{
		get { return displayDegrees; }
		set {
			// Unchanged values start no new tween; each change starts another coroutine, which may
			// run alongside earlier ones.
			if (currentDegrees != value)
			{
				currentDegrees = value;
				SetTemp(value);
			}
		}
	}

	void Update() {
		if (degrees >= 50) {
			GetComponent<Renderer> ().material.mainTexture = Hot;
			Liquid.GetComponent<Renderer> ().material.SetColor ("_TempColor", tempRed);
		} else {
			GetComponent<Renderer> ().material.mainTexture = Cold;
			Liquid.GetComponent<Renderer> ().material.SetColor ("_TempColor", tempBlue);
		}
		// Fill is the shown value over 100, clamped to 0..1; e.g. 73 gives 0.73.
		Liquid.GetComponent<Renderer> ().material.SetFloat ("_TempFill", Mathf.Clamp01(degrees / 100.0f));
	}

	void SetTemp(float newTemp)
	{
		StartCoroutine(SmoothTempTween(newTemp, 2.0f));
	}

		
	IEnumerator SmoothTempTween(float to, float time) {

		float alpha = 0;
		float from = displayDegrees;
        
		while (alpha < 1) {

			float value = Mathf.Lerp (from, to, alpha);
			displayDegrees = value;



			yield return null;
			alpha += Time.deltaTime / time;
		}
		displayDegrees = to;
	}
}
