// Stand-in for Unity's engine services: Time, Input and the location service, Application,
// PlayerPrefs (kept in a file), Debug (the console) and WWW (a real HTTP GET with HttpClient, which
// honours http_proxy).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine {
	public enum KeyCode { Space, Escape }

	public enum RuntimePlatform { Android }

	public enum LocationServiceStatus { Stopped, Initializing, Running, Failed }

	public struct LocationInfo {
		public float latitude;
		public float longitude;
	}

	/// <summary>
	/// The device's location service; the host sets whether the user enabled it, the status it
	/// reaches and the coordinates it reports.
	/// </summary>
	public class LocationService {
		public bool isEnabledByUser;
		public LocationServiceStatus status = LocationServiceStatus.Running;
		public LocationInfo lastData;
		public void Start() { }
		public void Stop() { }
	}

	public static class Time {
		public static float deltaTime { get; internal set; }
		public static float timeSinceLevelLoad { get; internal set; }
	}

	public static class Input {
		static HashSet<object> pressed = new HashSet<object>();
		static HashSet<object> down = new HashSet<object>();
		public static LocationService location { get; private set; } = new LocationService();

		public static bool GetKeyDown(KeyCode key) => down.Contains(key);
		public static bool GetButtonDown(string buttonName) => down.Contains(buttonName);

		/// <summary>
		/// For the host: a KeyCode or a button name that is down during the next frame.
		/// </summary>
		public static void Press(object keyOrButton) => pressed.Add(keyOrButton);

		internal static void NextFrame() {
			down = pressed;
			pressed = new HashSet<object>();
		}

		internal static void Reset() {
			pressed.Clear();
			down.Clear();
			location = new LocationService();
		}
	}

	public static class Application {
		// This app is built for Gear VR, an Android device.
		public static RuntimePlatform platform => RuntimePlatform.Android;
		public static bool quitRequested { get; internal set; }
		public static void Quit() => quitRequested = true;
	}

	public static class PlayerPrefs {
		public static string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "vr-weather", "playerprefs.txt");

		static string[] Lines() => File.Exists(path) ? File.ReadAllLines(path) : new string[0];

		public static bool HasKey(string key) => Lines().Any(l => l.StartsWith(key + "="));

		public static void SetInt(string key, int value) {
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
			File.WriteAllLines(path, Lines().Where(l => !l.StartsWith(key + "=")).Append(key + "=" + value).ToArray());
		}
	}

	public static class Debug {
		public static void Log(object message) => Console.WriteLine("[log] " + message);
	}

	public class WWW {
		internal readonly Task task;
		public string text { get; private set; } = "";
		// Null on success (2xx), else the status or the failure.
		public string error { get; private set; }
		public bool isDone => task.IsCompleted;

		public WWW(string url) {
			task = Get(url);
		}

		async Task Get(string url) {
			try {
				using (HttpClient client = new HttpClient()) {
					HttpResponseMessage response = await client.GetAsync(url);
					text = await response.Content.ReadAsStringAsync();
					if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e) {
				error = e.Message;
			}
		}
	}
}
