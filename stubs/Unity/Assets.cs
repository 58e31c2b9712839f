// Stand-ins for the outside assets the scripts use: TextMesh Pro's TextMeshPro, the Oculus SDK's
// OVRCameraRig, the UniStorm sky's UniStormWeatherSystem_C, the LittleJSON parser, and the
// UnityEngine.UI namespace. Only what the scripts touch; LittleJSON hands parsing on to System.Text.Json.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace UnityEngine.UI {
	// Only so that `using UnityEngine.UI;` resolves.
	internal static class Namespace { }
}

namespace TMPro {
	public class TextMeshPro : Component {
		public string text = "";
		public Color color = new Color(1f, 1f, 1f, 1f);
	}
}

// The head: its transform turns as the viewer's head does.
public class OVRCameraRig : MonoBehaviour {
}

// The sky; the fields the scripts set.
public class UniStormWeatherSystem_C : MonoBehaviour {
	public float startTime;
	public float dayLength = 86400f;
	public int dayCounter;
	public int monthCounter;
	public int yearCounter;
	public float temperature;
	public float cloudSpeed;
	public float heavyCloudSpeed;
	public float weatherForecaster;
}

namespace LittleJSON {
	public static class Json {
		/// <summary>
		/// Objects as Dictionary&lt;string, object&gt;, arrays as List&lt;object&gt;, whole numbers as long,
		/// numbers with a fraction or exponent as double; null for text that is not JSON.
		/// </summary>
		public static object Deserialize(string json) {
			try {
				using (JsonDocument document = JsonDocument.Parse(json)) {
					return Convert(document.RootElement);
				}
			}
			catch (JsonException) {
				return null;
			}
		}

		static object Convert(JsonElement element) {
			switch (element.ValueKind) {
				case JsonValueKind.Object: return element.EnumerateObject().ToDictionary(p => p.Name, p => Convert(p.Value));
				case JsonValueKind.Array: return element.EnumerateArray().Select(Convert).ToList();
				case JsonValueKind.String: return element.GetString();
				case JsonValueKind.Number:
					long whole;
					bool fraction = element.GetRawText().IndexOfAny(new[] { '.', 'e', 'E' }) >= 0;
					return !fraction && element.TryGetInt64(out whole) ? whole : (object)element.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}
	}
}
