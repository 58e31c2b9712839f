/*
 * Holds references, assigned in the inspector, to the weather display's text labels, compass
 * parts, data-loading and debug objects and the cloud controller; it has no behavior.
 */
using UnityEngine;

public class UISetting : MonoBehaviour {


    public GameObject Texts;
    public CloudController Clouds;

    public GameObject humidityLabel;
    public GameObject weatherLabel;
    public GameObject tempLabel;
    public GameObject windLabel;
    public GameObject locationLabel;
    public GameObject timeLabel;
    public GameObject dateLabel;
    public GameObject forecastLabel;
    public GameObject errorLabel;
    public GameObject debugLabel;
    public GameObject compassNeedle;
    public GameObject compassOutside;
    public GameObject preparingData;
    public GameObject debugText;
}
