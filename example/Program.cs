/*
 * Runs the weather scene headless from the console. An optional --gps argument primes the location
 * service, then Scene.Build wires the objects and returns the WeatherManager. A background thread
 * feeds console lines into a blocking queue, and the main loop takes at most one command per
 * frame. Each loop sleeps about 33 ms, then advances PlayerLoop.Frame by the real time measured
 * since the previous frame. Run maps each command to a manager call, a simulated press or a head
 * turn. Show prints the hierarchy as the viewer would see it.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using TMPro;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// The start: plays the Unity host's part. Builds the scene, runs frames at about 30 a second and
/// turns typed commands into the scene's buttons, keys and head turns (see README).
/// </summary>
public static class Program {

	public static void Main (string[] args) {
		int gps = Array.IndexOf (args, "--gps");
		if (gps >= 0) {
			// The value after --gps must be "latitude,longitude", parsed with the invariant
			// culture so a dot is always the decimal point; "--gps 40.7,-74.0" gives latitude 40.7
			// and longitude -74.0.
			float[] position = args [gps + 1].Split (',').Select (v => float.Parse (v, CultureInfo.InvariantCulture)).ToArray ();
			// Without --gps, isEnabledByUser keeps its default of false, so the scripts find
			// location turned off.
			Input.location.isEnabledByUser = true;
			Input.location.lastData = new LocationInfo { latitude = position [0], longitude = position [1] };
		}

		WeatherManager manager = Scene.Build ();
		BlockingCollection<string> commands = new BlockingCollection<string> ();
		// Marked as a background thread so it cannot keep the process alive once the frame loop
		// ends on quit; ReadLine returns null at end of input, which ends only the reader, not the
		// loop.
		new Thread (() => {
			string line;
			while ((line = Console.ReadLine ()) != null) commands.Add (line);
		}) { IsBackground = true }.Start ();

		Stopwatch clock = Stopwatch.StartNew ();
		double last = 0, holdUntil = 0;
		string command;
		while (!Application.quitRequested) {
			// One command a frame, as a viewer's presses and head turns come.
			if (clock.Elapsed.TotalSeconds >= holdUntil && commands.TryTake (out command)) {
				// A null separator array splits on any whitespace, and RemoveEmptyEntries drops
				// repeated spaces. Run's return value pushes holdUntil forward: "wait 2.5" at 10 s
				// holds later commands until 12.5 s while frames keep running.
				holdUntil = clock.Elapsed.TotalSeconds + Run (manager, command.Split ((char[])null, StringSplitOptions.RemoveEmptyEntries));
			}
			Thread.Sleep (33);
			double now = clock.Elapsed.TotalSeconds;
			// The delta is measured, not a fixed 33 ms, so game time follows the wall clock even
			// when a frame runs long.
			PlayerLoop.Frame ((float)(now - last));
			last = now;
		}
	}

	// Returns how many seconds the next commands wait.
	static double Run (WeatherManager manager, string[] words) {
		// A blank line becomes "", which falls through to the usage message.
		switch (words.Length == 0 ? "" : words [0]) {
			case "next": manager.NextWeather (); break;
			case "prev": manager.PreviousWeather (); break;
			case "now": manager.ResetWeather (); break;
			case "demo": manager.DemoWeather (); break;
			case "stopdemo": manager.StopDemo (); break;
			case "recenter": manager.Reset (); break;
			// Needs a second word; any word other than "on" hides the sun.
			case "sun": manager.smBehavior.Show (words [1] == "on"); break;
			case "tap": Input.Press ("Fire1"); break;
			case "space": Input.Press (KeyCode.Space); break;
			case "esc": Input.Press (KeyCode.Escape); break;
			case "look":
				float[] v = words.Skip (1).Select (w => float.Parse (w, CultureInfo.InvariantCulture)).ToArray ();
				// Needs three numbers; OculusInputController copies the rig's new forward into
				// camForward on its next Update.
				Object.FindObjectOfType<OVRCameraRig> ().transform.forward = new Vector3 (v [0], v [1], v [2]);
				break;
			// The only case that returns a delay; every other command lets the next one run on the
			// following frame.
			case "wait": return double.Parse (words [1], CultureInfo.InvariantCulture);
			case "show": Show (); break;
			default: Console.WriteLine ("unknown command; try next, prev, now, demo, stopdemo, recenter, sun on|off, tap, space, esc, look X Y Z, wait SECONDS, show"); break;
		}
		return 0;
	}

	// Every active object, indented under its parent, with what a viewer sees of it.
	static void Show () {
		Console.WriteLine ("== at " + Time.timeSinceLevelLoad.ToString ("F1") + " s");
		// Only roots are visited here; the recursive overload walks each subtree.
		foreach (Transform root in Object.FindObjectsOfType<Transform> ().Where (t => t.parent == null)) {
			Show (root, 0);
		}
	}

	static void Show (Transform t, int depth) {
		// An inactive object is skipped together with all its children.
		if (!t.gameObject.activeSelf) return;
		Vector3 up = t.rotation * Vector3.up;
		// Orientation is printed only when the object is turned away from the world axes.
		string turned = t.forward != Vector3.forward || up != Vector3.up ? " forward " + t.forward + " up " + up : "";
		Console.WriteLine (new string (' ', depth * 2) + t.name + turned + string.Concat (t.gameObject.GetComponents<Component> ().Select (Describe)));
		foreach (Transform child in t) {
			Show (child, depth + 1);
		}
	}

	static string Describe (Component c) {
		// The first matching type decides the text, so each component adds at most one
		// description, and Transform and unlisted types add nothing.
		if (c is TextMeshPro text) return " \"" + text.text + "\" alpha " + text.color.a.ToString ("F2");
		if (c is Renderer renderer) return " " + renderer.material;
		if (c is MeshFilter filter) return " uv " + string.Join (" ", filter.mesh.uv);
		if (c is ParticleSystem particles) return " emission " + particles.emissionRate + (particles.isPlaying ? " playing" : " stopped");
		if (c is AudioSource sound) return " sound " + sound.clip.name + " volume " + sound.volume.ToString ("F2") + (sound.isPlaying ? " playing" : "");
		if (c is UniStormWeatherSystem_C sky) {
			return " sky weatherForecaster " + sky.weatherForecaster + " temperature " + sky.temperature + " cloudSpeed " + sky.cloudSpeed
				+ " heavyCloudSpeed " + sky.heavyCloudSpeed + " startTime " + sky.startTime.ToString ("F3") + " dayLength " + sky.dayLength
				+ " date " + sky.yearCounter + "-" + sky.monthCounter + "-" + sky.dayCounter;
		}
		return "";
	}
}
