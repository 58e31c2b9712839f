using UnityEngine;

/// <summary>
/// Zip code entry; nothing uses it yet beyond WeatherManager's field.
/// </summary>
public class ZipcodeInputManager : MonoBehaviour {
}
