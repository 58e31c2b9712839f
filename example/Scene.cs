/*
 * Builds the whole scene in code and returns its WeatherManager, with every reference the scripts
 * need already assigned. It creates the head rig, the sky with its effects, the UI panel with its
 * labels and icons, and the manager that ties them together, then the tutorial overlay. Make does
 * all the parenting. Label adds a TextMeshPro, and Sprite adds a Renderer whose material shows a
 * blank texture of the given size.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;

/// <summary>
/// Builds what the Unity scene holds: the head, the weather panel, the sky and its effects, the
/// tutorial overlay, with the object names the scripts look up and blank placeholder art.
/// </summary>
public static class Scene {

	public static WeatherManager Build () {
		// OculusInputController finds this rig with FindObjectOfType in its Start, and the
		// console's look command turns it.
		GameObject rig = Make ("OVRCameraRig");
		rig.AddComponent<OVRCameraRig> ();
		rig.AddComponent<OculusInputController> ();

		GameObject sky = Make ("UniStorm");
		Make ("Sun", sky);
		GameObject orb = Make ("SunFlareOrb", sky);
		// Puts the orb up and ahead of the origin, at height 40 and depth 100.
		orb.transform.position = new Vector3 (0f, 40f, 100f);
		orb.AddComponent<PointToCamera> ();
		Make ("Rain Particles", sky).AddComponent<ParticleSystem> ();
		Make ("Snow Particles", sky).AddComponent<ParticleSystem> ();
		GameObject fog = Make ("Fog", sky);

		GameObject ui = Make ("UI");
		ui.transform.position = new Vector3 (0f, 0f, 2f);
		UISetting setting = ui.AddComponent<UISetting> ();
		// Labels are created under Texts, so hiding Texts hides them as a group, while the error,
		// debug and preparing labels sit directly under the UI and stay independent.
		setting.Texts = Make ("Texts", ui);
		setting.locationLabel = Label ("Location", setting.Texts);
		setting.timeLabel = Label ("Time", setting.Texts);
		setting.dateLabel = Label ("Date", setting.Texts);
		setting.forecastLabel = Label ("Forecast", setting.Texts);
		setting.humidityLabel = Label ("Humidity", setting.Texts);
		setting.tempLabel = Label ("Temperature", setting.Texts);
		setting.windLabel = Label ("Wind", setting.Texts);
		setting.weatherLabel = Label ("Weather", setting.Texts);
		setting.errorLabel = Label ("Error", ui);
		setting.debugLabel = Label ("Debug", ui);
		setting.debugText = Label ("Debug Text", ui);
		setting.preparingData = Label ("Preparing Data", ui);
		// The preparing label gets its text here; the other labels start empty until a script
		// fills them.
		setting.preparingData.GetComponent<TextMeshPro> ().text = "preparing data";
		GameObject spinner = Sprite ("Spinner", setting.preparingData, 2048, 512);
		spinner.AddComponent<MeshFilter> ();
		spinner.AddComponent<SpriteSheet> ();
		setting.compassOutside = Make ("Compass", ui);
		setting.compassNeedle = Make ("Needle", setting.compassOutside);

		setting.Clouds = Make ("Clouds", ui).AddComponent<CloudController> ();
		setting.Clouds.iconHolder = Make ("Icons", setting.Clouds.gameObject);
		// One icon per Weather name in enum order, so icon index i matches (int)weather as
		// CloudController.SetCloud expects; Rain is value 4, which makes "Rain Icon" the fifth
		// child.
		setting.Clouds.icons = Enum.GetNames (typeof (Weather)).Select (kind => Make (kind + " Icon", setting.Clouds.iconHolder)).ToArray ();

		GameObject tempIcon = Sprite ("TempIcon", ui, 256, 256);
		TempIconSetting thermometer = tempIcon.AddComponent<TempIconSetting> ();
		// These three textures belong to no object; they exist only for TempIconSetting to swap
		// onto the thermometer.
		thermometer.Cold = Blank ("Cold", 256, 256);
		thermometer.Mild = Blank ("Mild", 256, 256);
		thermometer.Hot = Blank ("Hot", 256, 256);
		thermometer.tempBlue = new Color (0f, 0.4f, 1f, 1f);
		thermometer.tempGreen = new Color (0.2f, 0.8f, 0.2f, 1f);
		thermometer.tempRed = new Color (1f, 0.2f, 0.1f, 1f);
		thermometer.Liquid = Sprite ("Liquid", tempIcon, 64, 256);

		GameObject sunMoon = Make ("SunMoon", ui);
		SunMoonBehavior sm = sunMoon.AddComponent<SunMoonBehavior> ();
		sm.sunRays = Sprite ("Sun Rays", sunMoon, 256, 256);
		sm.sunRays.AddComponent<SunSpin> ().spinSpeed = 2f;
		sm.SunIcon = Sprite ("Sun Icon", sunMoon, 256, 256);
		sm.MoonIcon = Sprite ("Moon Icon", sunMoon, 256, 256);

		GameObject manager = Make ("WeatherManager");
		WeatherManager weather = manager.AddComponent<WeatherManager> ();
		weather.UI = ui;
		weather.fog = fog;
		weather.smBehavior = sm;
		// The sky component goes on the UniStorm object, so Show prints the sky fields on that
		// row.
		weather.UniStormSystem = sky.AddComponent<UniStormWeatherSystem_C> ();
		weather.zipcodeIM = Make ("Zipcode Input").AddComponent<ZipcodeInputManager> ();
		// Each sound field holds a one-clip array named after the sound, and Show prints that
		// name.
		weather.sunnyDaySound = Clips ("birds-day");
		weather.cloudyDaySound = Clips ("overcast-day");
		weather.sunnyNightSound = Clips ("crickets-night");
		weather.cloudyNightSound = Clips ("overcast-night");
		weather.windySound = Clips ("wind");

		GameObject tutorial = Make ("Tutorial");
		// The tutorial sits at depth 1, in front of the UI panel at depth 2.
		tutorial.transform.position = new Vector3 (0f, 0f, 1f);
		tutorial.AddComponent<StickToScreen> ();
		Tutorial overlay = tutorial.AddComponent<Tutorial> ();
		overlay.tutorialObjects = new [] { Sprite ("Tutorial Backdrop", tutorial, 512, 512), Sprite ("Tutorial Text", tutorial, 512, 512) };
		foreach (GameObject go in overlay.tutorialObjects) {
			// Alpha 0 makes the tutorial pieces start invisible. This must come after Sprite,
			// which adds the Renderer being read.
			go.GetComponent<Renderer> ().material.color = new Color (1f, 1f, 1f, 0f);
		}
		return weather;
	}

	static GameObject Make (string name, GameObject parent = null) {
		GameObject go = new GameObject (name);
		// The implicit bool conversion turns a missing or destroyed parent into a root.
		go.transform.parent = parent ? parent.transform : null;
		return go;
	}

	static GameObject Label (string name, GameObject parent) {
		GameObject go = Make (name, parent);
		go.AddComponent<TextMeshPro> ();
		return go;
	}

	// A quad showing a blank placeholder texture.
	static GameObject Sprite (string name, GameObject parent, int width, int height) {
		GameObject go = Make (name, parent);
		// The texture takes the object's name, so Show prints "texture NAME" for each sprite.
		go.AddComponent<Renderer> ().material.mainTexture = Blank (name, width, height);
		return go;
	}

	static Texture Blank (string name, int width, int height) {
		return new Texture { name = name, width = width, height = height };
	}

	static AudioClip[] Clips (string name) {
		return new [] { new AudioClip { name = name } };
	}
}
