/*
 * Drives a weather scene from an hourly AccuWeather forecast. It takes the device position or
 * falls back to fixed coordinates, looks up a location key, then fetches 240 hourly entries into
 * parallel arrays indexed by forecast hour. weatherIndex picks the hour shown. NextWeather,
 * PreviousWeather and ResetWeather move it and call RefreshUI, which fills the labels, sets the
 * cloud icon and particles, and pushes temperature, cloud speed and a forecaster value into
 * UniStorm. A change of index also starts TimeLeap to spin the sky clock, and UpdateSound
 * cross-fades looping ambient clips. Demo mode swaps the data for eleven canned looks and blocks
 * navigation and automatic refresh.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using TMPro;

public class WeatherManager : MonoBehaviour {

	// Instance
	[HideInInspector]
	public static WeatherManager Instance = null;

	#region Weather Variables
	// Weather
	[HideInInspector]
	public long[] humidity;
	/// <summary>
	/// The parallel forecast arrays are all sized weatherNum in Start and filled by
	/// WaitForDataRequest. They are read at weatherIndex, which RefreshClock treats as hours from
	/// now.
	/// </summary>
	[HideInInspector]
	public double[] temp;
	[HideInInspector]
	public double[] windSpeed;
	[HideInInspector]
	public double[] windDegree;
	[HideInInspector]
	public double[] rainAmount;
	[HideInInspector]
	public double[] snowAmount;
	[HideInInspector]
	public string[] weatherMain;
	[HideInInspector]
	public long[] weatherIcon;
	[HideInInspector]
	public bool[] dayLight;
	[HideInInspector]
	public string timeClock;
	[HideInInspector]
	public string timeDate;
	[HideInInspector]
	public string location = string.Empty;

	// Debug
	public bool development = true;

	// AccuWeather API
	private const string dev = "http://apidev.";
	/// <summary>
	/// RequestWeatherData and WaitForLocationRequest prepend one of these two hosts, chosen by
	/// development.
	/// </summary>
	private const string actual = "http://api."; 
	/// <summary>
	/// The location search takes a q=lat,lon query. The forecast path gets the location key
	/// appended to it.
	/// </summary>
	private const string locationURL = "accuweather.com/locations/v1/cities/geoposition/search.json?";
	private const string dataURL = "accuweather.com/forecasts/v1/hourly/240hour/";
	private const string APIkey = "YOUR_ACCUWEATHER_API_KEY";
	/// <summary>
	/// Sets the array sizes and the parse loop count. NextWeather's upper bound of 239 equals
	/// weatherNum - 1.
	/// </summary>
	private const int weatherNum = 240;

	// Cooldown
	private const float timeCooldown = 300f;
	/// <summary>
	/// RequestWeatherData resets this to zero. Update adds frame time and refetches once it passes
	/// 300 seconds outside demo mode.
	/// </summary>
	private float timeSinceLastUpdate;
	
	// Location
	private float lat = 32.820663f;
	/// <summary>
	/// These are the default coordinates. GetGPS replaces lat and lon only when the service reports
	/// running on Android.
	/// </summary>
	private float lon = -96.731340f;
	/// <summary>
	/// Comes from the location response's Key and is appended to dataURL for the forecast request.
	/// </summary>
	private string locationKey;
	
	// Data
	private string message;
	/// <summary>
	/// Set only when the location service starts successfully. While it stays false, GetGPS shows
	/// the enable-location hint before requesting data.
	/// </summary>
	private bool gpsLoaded = false;
	/// <summary>
	/// Set after the first successful parse. RefreshUI returns immediately until then.
	/// </summary>
	public static bool dataLoaded = false;
	/// <summary>
	/// True while TimeLeap runs. UpdateUniStormDemo returns early during that time.
	/// </summary>
	private bool changing = false;

	// Demo
	public bool demo;
	private bool fadingOut = false;
	/// <summary>
	/// demoNum is 0 until the first DemoWeather call, then cycles 1 to 11. prevDemoNum lets
	/// RefreshUI apply each demo look only once per step.
	/// </summary>
	private int demoNum = 0;
	private int prevDemoNum = -1;

	#endregion

	#region Unistorm Variables
	// Unistrom Variables
	public UniStormWeatherSystem_C UniStormSystem;
	/// <summary>
	/// weatherIndex is the hour shown, from 0 to 239. currentIndex is the index last pushed to
	/// UniStorm, so UpdateUniStorm can tell the direction of a change.
	/// </summary>
	private int weatherIndex = 0;
	private int currentIndex = 0;

	/// <summary>
	/// Bit flags combined with |. FadeAmbientSound tests pairs such as Sunny|Day, so one value can
	/// select several clip sets.
	/// </summary>
	private enum AmbientSoundType
	{
		None	=	0,
		Sunny	=	1 << 0,
		Cloudy	=	1 << 1,
		Day		=	1 << 2,
		Night	=	1 << 3,
		Windy	=	1 << 4,
	}
	/// <summary>
	/// PlayAmbientSound ignores a request equal to this, so a refresh with unchanged conditions
	/// does not restart the fade.
	/// </summary>
	private AmbientSoundType currSoundType = AmbientSoundType.None;
	public AudioClip[] sunnyDaySound;
	public AudioClip[] cloudyDaySound;
	public AudioClip[] sunnyNightSound;
	public AudioClip[] cloudyNightSound;
	public AudioClip[] windySound;
	/// <summary>
	/// Holds the AudioSource components added by AddAmbientSoundSources. Each fade destroys them
	/// all and rebuilds the list.
	/// </summary>
	private List<AudioSource> ambientSoundSources = new List<AudioSource>();
	public float ambientSoundFadeTime = 1f;
	/// <summary>
	/// Compared against windSpeed, which the wind label shows in MPH.
	/// </summary>
	private float windySoundThreshold = 15f;
	#endregion

	#region UI Variables
	// UI GameObject
	public GameObject UI;

	// Texts
	public GameObject Texts {
		get
		{
			return this.UI.GetComponent<UISetting> ().Texts;
		}
	}

	// Cloud
	public CloudController Clouds {
		get
		{
			return this.UI.GetComponent<UISetting> ().Clouds;
		}
	}

	/// <summary>
	/// Found by name in Start. RefreshUI feeds it the current temperature.
	/// </summary>
	private GameObject tempIcon;

	// Orb
	private GameObject FlareOrb;

	// Sun
	private GameObject sunReference;

	// Particles
	private GameObject particleRain;
	private GameObject particleSnow;

	// Fog
	public GameObject fog;

	// Input Manager
	public ZipcodeInputManager zipcodeIM;

	// Hide text
	private bool bHiddenText = false;

	// TextMesh GameObject
	private GameObject humidityLabel;
	private GameObject weatherLabel;
	private GameObject tempLabel;
	private GameObject windLabel;
	private GameObject locationLabel;
	private GameObject timeLabel;
	private GameObject dateLabel;
	private GameObject forecastLabel;
	private GameObject errorLabel;
	private GameObject debugLabel;
	private GameObject compassNeedle;
	private GameObject compassOutside;
	private GameObject debugText;
	#endregion

	#region UniStorm Weather System
	public SunMoonBehavior smBehavior;
	#endregion

	#region Unity Methods
	/// <summary>
	/// Order matters here. The singleton and UI checks come first, and the arrays are allocated
	/// before ClockRoutine's first tick reads dayLight. GetGPS starts last, so the network chain
	/// runs with the labels already hidden.
	/// </summary>
	void Start () {
		// Instance Check
		if (Instance != null) {
			Debug.Log ("Destroying extra instance.");
			Destroy (gameObject);
			return;
		}
		Instance = this;

		// In case UI is not attached
		if (UI == null) {
			Debug.Log ("UI not attached.");
			Destroy (gameObject);
			return;
		}

		// Until data arrives, dayLight is all false, so early clock ticks call SunUp(false).
		humidity = new long[weatherNum];
		temp = new double[weatherNum];
		windSpeed = new double[weatherNum];
		windDegree = new double[weatherNum];
		rainAmount = new double[weatherNum];
		snowAmount = new double[weatherNum];
		weatherMain = new string[weatherNum];
		dayLight = new bool[weatherNum];
		weatherIcon = new long[weatherNum];

		// Getting GameObject reference from UI
		humidityLabel = UI.GetComponent<UISetting>().humidityLabel;
		weatherLabel = UI.GetComponent<UISetting>().weatherLabel;
		tempLabel = UI.GetComponent<UISetting>().tempLabel;
		windLabel = UI.GetComponent<UISetting>().windLabel;
		locationLabel = UI.GetComponent<UISetting>().locationLabel;
		timeLabel = UI.GetComponent<UISetting>().timeLabel;
		dateLabel = UI.GetComponent<UISetting>().dateLabel;
		forecastLabel = UI.GetComponent<UISetting>().forecastLabel;
		errorLabel = UI.GetComponent<UISetting>().errorLabel;
		debugLabel = UI.GetComponent<UISetting>().debugLabel;
		compassNeedle = UI.GetComponent<UISetting>().compassNeedle;
		compassOutside = UI.GetComponent<UISetting>().compassOutside;
		debugText = UI.GetComponent<UISetting>().debugText;

		// Getting GameObject reference
		FlareOrb = GameObject.Find("SunFlareOrb");

		sunReference = GameObject.Find("Sun");

		// Scene objects located by name. getIcon and getDemoWeatherType switch them on and off.
		particleRain = GameObject.Find("Rain Particles");
		particleSnow = GameObject.Find("Snow Particles");

		tempIcon = GameObject.Find("TempIcon");

		// Start Clock
		StartCoroutine(ClockRoutine());
		
		// Texts setting
		HideUIText();

		// The icons stay off until WaitForDataRequest reactivates them after a successful parse.
		CloudController controller = FindObjectOfType<CloudController>();

		if(controller)
		{
			controller.ActivateIcons(false);
		}

		// Text setting
		Texts.SetActive (false);

		// Attempt to find location and load weather data
		StartCoroutine (GetGPS ());
	}

	/// <summary>
	/// Sets every child TextMeshPro alpha to 0 and raises bHiddenText. The first non-demo RefreshUI
	/// then clears the flag and fades the text in over 2.5 seconds.
	/// </summary>
	void HideUIText () {
		TextMeshPro[] texts = Texts.GetComponentsInChildren<TextMeshPro> ();

		foreach (TextMeshPro text in texts) {
			text.color = new Color (255f, 255f, 255f, 0f);
		}

		bHiddenText = true;
	}

	IEnumerator GetGPS () {

		// If the user has disabled location, this block is skipped and gpsLoaded stays false.
		if (Input.location.isEnabledByUser) {

			Input.location.Start ();

			// Wait until service initializes
			int maxWait = 50;
			// Polls up to 50 times at 0.1 seconds, about 5 seconds in total. If maxWait reaches 0,
			// the service was still initializing.
			while (Input.location.status == LocationServiceStatus.Initializing && maxWait > 0) {
				yield return new WaitForSeconds (0.1f);
				maxWait--;
			}

			if (maxWait < 1) {
				ErrorMessage ("GPS Timed Out");
				yield return new WaitForSeconds (1.5f);
				ErrorMessage ("Defaulting to Dallas, TX");
				yield return new WaitForSeconds (1.5f);
			}
			else if (Input.location.status == LocationServiceStatus.Failed) {
				ErrorMessage ("Unable to determine device location");
				yield return new WaitForSeconds (1.5f);
				ErrorMessage ("Defaulting to Dallas, TX");
				yield return new WaitForSeconds (1.5f);
			}
			else {
				gpsLoaded = true;

				// On other platforms the default coordinates remain even though gpsLoaded is true.
				if(Application.platform == RuntimePlatform.Android)
				{
					lon = Input.location.lastData.longitude;
					lat = Input.location.lastData.latitude;
				}
			}

			// Stop Service
			Input.location.Stop ();
		}
		
		// This is reached after a disabled, timed-out or failed service. The timeout and failure
		// paths therefore show their own messages first, then this hint.
		if (!gpsLoaded) {
			ErrorMessage ("For best results, please enable Location Services on your phone.");
			yield return new WaitForSeconds (5f);
			ErrorMessage ("Defaulting to Dallas, TX");
			yield return new WaitForSeconds (1.5f);
			ErrorMessage ("");
		}

		// The request goes ahead with whichever coordinates resulted, default or measured.
		RequestWeatherData ();
	}
	
	/// <summary>
	/// Runs from Start for the object's lifetime, independent of data loading, and refreshes once a
	/// minute.
	/// </summary>
	IEnumerator ClockRoutine () {
		while (true) {
			RefreshClock ();

			yield return new WaitForSeconds (1f * 60f);
		}
	}
	
	void RefreshClock () {

		Debug.Log ("RefreshClock called, weatherIndex: " + weatherIndex);
		// Shifts the clock by weatherIndex hours so it shows the forecast hour. For example, 14:05
		// with weatherIndex 3 displays "05:05 PM".
		time = System.DateTime.Now.AddHours (weatherIndex);
		
		timeClock = time.ToString ("hh:mm tt");
		timeDate = time.ToString ("dddd, MMMM d");
		
		timeLabel.GetComponent<TextMeshPro> ().text = timeClock;
		dateLabel.GetComponent<TextMeshPro> ().text = timeDate;

		// UniStorm behavior
		smBehavior.SunUp (dayLight [weatherIndex]);
	}

	void Update () {

		if (Input.GetKeyDown (KeyCode.Escape)) {
			Application.Quit();
		}

		// Update timer
		timeSinceLastUpdate += Time.deltaTime;

		// Get new data after cooldown
		if (timeSinceLastUpdate > timeCooldown && !demo) {
			// RequestWeatherData zeroes the counter, so this fires once per cooldown.
			RequestWeatherData();
		}

		SmoothMove(Time.deltaTime);
	}

	// Http Request for GPS Information
	private DateTime time;
	/// <summary>
	/// First step of a two-request chain: a location search by coordinates. WaitForLocationRequest
	/// parses its result and issues the forecast request.
	/// </summary>
	void RequestWeatherData() {

		timeSinceLastUpdate = 0f;

		string url = "";

		if (development)
			url += dev;
		else
			url += actual;
		
		url += locationURL;
		
		// Coordinates are appended with a decimal point whatever the device's culture.
		url += "q=" + lat.ToString (System.Globalization.CultureInfo.InvariantCulture) + "," + lon.ToString (System.Globalization.CultureInfo.InvariantCulture);
		
		url += "&apikey=" + APIkey;

		WWW www = new WWW (url);

		StartCoroutine (WaitForLocationRequest (www));
	}

	// Wait for GPS Request Coroutine
	IEnumerator WaitForLocationRequest(WWW www) {
		// Yielding a WWW suspends the coroutine until the download finishes or fails.
		yield return www;
		
		// check for errors
		if (www.error == null) {
			try {
				// Expects an object with Key, LocalizedName and AdministrativeArea.LocalizedName.
				// A missing key or wrong type throws and lands in the catch.
				Dictionary<string,object> dict = (Dictionary<string,object>)LittleJSON.Json.Deserialize (www.text);
				
				Dictionary<string,object> admin = (Dictionary<string,object>)dict["AdministrativeArea"];

				string city = (string)dict["LocalizedName"];
				
				string area = (string)admin["LocalizedName"];

				// Move it to displaying UI
				location = city + ", " + area;
				
				string webString = string.Empty;

				locationKey = (string)dict["Key"];
				
				if (development)
					webString += dev;
				else
					webString += actual;
				
				webString += dataURL + locationKey;
				
				webString += "?apikey=" + APIkey + "&details=true";
				
				WWW dataWeb = new WWW (webString);
				
				StartCoroutine (WaitForDataRequest (dataWeb));
			}
			catch(Exception)
			{
				ErrorMessage ("Unable to retrieve weather data.");
			}
		}
		else {
			ErrorMessage ("Unable to retrieve weather data.");
		}
	}

	// Wait for weather data request
	IEnumerator WaitForDataRequest (WWW www) {
		// Yielding a WWW suspends the coroutine until the download finishes or fails.
		yield return www;
		
		// check for errors
		if (www.error == null) {
			try
			{
				// Expects a JSON array of at least weatherNum objects. A shorter array throws at
				// dict[i] and goes to the catch, leaving the arrays filled only up to that entry.
				List<System.Object> dict = (List<System.Object>)LittleJSON.Json.Deserialize (www.text);

				for(int i = 0; i < weatherNum; i++)
				{
					Dictionary<string, object> current = (Dictionary <string, object>)dict[i];

					humidity[i] = (long)current["RelativeHumidity"];
					
					weatherMain[i] = (string)current["IconPhrase"];

					dayLight[i] = (bool)current["IsDaylight"];

					weatherIcon[i] = (long)current["WeatherIcon"];

					Dictionary<string, object> wind = (Dictionary<string, object>)current["Wind"];

					Dictionary<string, object> speed = (Dictionary<string, object>)wind["Speed"];
					windSpeed [i] = (double)speed["Value"];

					Dictionary<string, object> direction = (Dictionary<string, object>) wind["Direction"];
					// Degrees is read as a long and widened into the double array.
					windDegree [i] = (long)direction["Degrees"];
					
					Dictionary<string, object> rain = (Dictionary<string, object>)current["Rain"];
					rainAmount [i] = (double)rain["Value"];

					Dictionary<string, object> snow = (Dictionary<string, object>) current["Snow"];
					snowAmount [i] = (double)snow ["Value"];

					Dictionary<string,object> currentTemperature = (Dictionary<string,object>)current["Temperature"];
					temp[i] = (double)currentTemperature["Value"];
				}

				// The order is needed: the display is activated, InitUniStorm runs before
				// UpdateUniStorm, and dataLoaded is set before RefreshUI, which otherwise returns
				// without drawing.
				UnityEngine.Object.FindObjectOfType<CloudController> ().ActivateIcons (true);
				
				// show text flag enable
				Texts.SetActive (true);
				
				InitUniStorm();
				UpdateUniStorm();
				
				WeatherManager.dataLoaded = true;
				
				RefreshUI();
			}
			catch(Exception)
			{
				// The error body may be an object with a Message field. If so, the text is kept in
				// message.
				Dictionary<string,object> err = LittleJSON.Json.Deserialize (www.text) as Dictionary<string,object>;
				
				if (err != null && err.ContainsKey ("Message"))
					message = err ["Message"] as string;
				
				ErrorMessage ("Unable to retrieve weather data.");
			}
		}
		else {
			ErrorMessage ("Unable to retrieve weather data.");
		}
	}

	private void InitUniStorm()
	{
		// startTime is a fraction of a day. For example, 14:30 at index 0 gives (14 + 0.5) / 24 ≈
		// 0.604. The day, month and year counters come from today's date.
		UniStormSystem.startTime = (System.DateTime.Now.AddHours (weatherIndex).Hour + (System.DateTime.Now.Minute / 60f))/24f;

		UniStormSystem.dayCounter = System.DateTime.Now.Day;

		UniStormSystem.monthCounter = System.DateTime.Now.Month;

		UniStormSystem.yearCounter = System.DateTime.Now.Year;
	}

	private void UpdateUniStorm()
	{
		// diff is taken before currentIndex is overwritten. It is positive when the view moved
		// forward in time.
		int diff = weatherIndex - currentIndex;

		currentIndex = weatherIndex;

		UniStormSystem.temperature = (float)temp [weatherIndex];

		// Cloud speed is 2.3 times the wind speed, so a wind of 10 gives 23.
		UniStormSystem.cloudSpeed = (float)windSpeed [weatherIndex] * 2.3f;

		UniStormSystem.heavyCloudSpeed = (float)windSpeed [weatherIndex] * 2.3f;

		UniStormSystem.weatherForecaster = getWeatherType ();

		UpdateSound();

		// rain particles
		if (rainAmount [weatherIndex] < 0.1) {
			particleRain.GetComponent<ParticleSystem> ().emissionRate = 125f;
		} else if (rainAmount [weatherIndex] >= 0.1 && rainAmount [weatherIndex] < 0.3) {
			particleRain.GetComponent<ParticleSystem> ().emissionRate = 300f;
		} else {
			particleRain.GetComponent<ParticleSystem> ().emissionRate = 600f;
		}

		// snow particles
		if (snowAmount [weatherIndex] < 2) {
			particleSnow.GetComponent<ParticleSystem> ().emissionRate = 50f;
		} else if (snowAmount [weatherIndex] >= 2 && snowAmount [weatherIndex] < 6) {
			particleSnow.GetComponent<ParticleSystem> ().emissionRate = 125f;
		} else {
			particleSnow.GetComponent<ParticleSystem> ().emissionRate = 250f;
		}

		// jump towards timezone forecast time and turn back
		if (diff != 0) {
			changing = true;

			// The string form lets StopCoroutine cancel a leap still in progress before a new one
			// starts.
			StopCoroutine ("TimeLeap");
			StartCoroutine ("TimeLeap", diff);
		}
	}

	/// <summary>
	/// Builds a flag set from the forecaster value: 6 adds Sunny, and 4, 5 and 8 add Cloudy. Day or
	/// Night always comes from dayLight, and Windy is added above the threshold.
	/// </summary>
	private void UpdateSound()
	{
		// mute it if it is demo mode
		if(demo)
		{
			PlayAmbientSound(AmbientSoundType.None);
			
			return;
		}

		AmbientSoundType soundType = AmbientSoundType.None;

		switch ((int)UniStormSystem.weatherForecaster) {
			case 6:
				soundType |= AmbientSoundType.Sunny;
				break;
			case 4:
			case 5:
			case 8:
				soundType |= AmbientSoundType.Cloudy;
				break;
			default:
				break;
		}

		// For example, forecaster 6 by day with wind 20 gives Sunny|Day|Windy, which plays
		// sunnyDaySound plus windySound.
		soundType |= dayLight[weatherIndex] ? AmbientSoundType.Day : AmbientSoundType.Night;

		// wind
		if (windSpeed [weatherIndex] > windySoundThreshold) {
			soundType |= AmbientSoundType.Windy;
		}

		PlayAmbientSound(soundType);
	}

	private void PlayAmbientSound(AmbientSoundType soundType)
	{
		if (soundType == currSoundType)
		{
			return;
		}

		currSoundType = soundType;

		// One fade at a time: a newer one takes over the sources, so string based like TimeLeap.
		StopCoroutine ("FadeAmbientSound");
		StartCoroutine ("FadeAmbientSound", soundType);
	}

	/// <summary>
	/// Each fade steps alpha by deltaTime / ambientSoundFadeTime and clamps it. The loop ends when
	/// alpha reaches exactly 1, so each fade lasts about ambientSoundFadeTime seconds.
	/// </summary>
	IEnumerator FadeAmbientSound (AmbientSoundType soundType)
	{
		// fade out current sounds
		if (ambientSoundSources.Count > 0) {
	        float alpha = 0f;
	        while (alpha != 1) {
	            alpha = Mathf.Clamp01 (alpha + (Time.deltaTime / ambientSoundFadeTime));
	            foreach (AudioSource source in ambientSoundSources) {
	                source.volume = Mathf.Lerp (1f, 0f, alpha);
	            }
	            yield return null;
	        }
	    }

	    // The old sources are destroyed and one frame passes before the new set is added.
	    foreach (AudioSource source in ambientSoundSources)
	    {
	    	Destroy(source);
	    }

	    ambientSoundSources.Clear();

	    yield return null;

	    AmbientSoundType sunnydayFlag = AmbientSoundType.Sunny | AmbientSoundType.Day;
		AmbientSoundType sunnynightFlag = AmbientSoundType.Sunny | AmbientSoundType.Night;
		AmbientSoundType cloudydayFlag = AmbientSoundType.Cloudy | AmbientSoundType.Day;
		AmbientSoundType cloudynightFlag = AmbientSoundType.Cloudy | AmbientSoundType.Night;
	    AmbientSoundType windyFlag = AmbientSoundType.Windy;

	    // add new sounds
	    if((soundType & sunnydayFlag) == sunnydayFlag)
	    {
	    	AddAmbientSoundSources(sunnyDaySound);
	    }

	    if((soundType & sunnynightFlag) == sunnynightFlag)
	    {
	    	AddAmbientSoundSources(sunnyNightSound);
	    }

	    if((soundType & cloudydayFlag) == cloudydayFlag)
	    {
	    	AddAmbientSoundSources(cloudyDaySound);
	    }

	    if((soundType & cloudynightFlag) == cloudynightFlag)
	    {
	    	AddAmbientSoundSources(cloudyNightSound);
	    }

	    if((soundType & windyFlag) == windyFlag)
	    {
	    	AddAmbientSoundSources(windySound);
	    }

	    foreach (AudioSource source in ambientSoundSources)
	    {
	    	source.Play();
	    }	   

	    // fade in new sounds
	    if (ambientSoundSources.Count > 0) {

	    	float alpha = 0f;
			while (alpha != 1)
			{
				alpha = Mathf.Clamp01 (alpha + (Time.deltaTime / ambientSoundFadeTime));
				foreach (AudioSource source in ambientSoundSources)
				{
					source.volume = Mathf.Lerp (0f, 1f, alpha);
				}
				yield return null;
			}

		}
	}

	/// <summary>
	/// Adds one looping AudioSource per clip at volume 0, so nothing is heard until the fade-in
	/// raises it.
	/// </summary>
	private void AddAmbientSoundSources(AudioClip[] clips)
	{
		foreach (AudioClip clip in clips)
		{
			AudioSource source = gameObject.AddComponent<AudioSource>();
			source.volume = 0;
			source.clip = clip;
			source.loop = true;

			ambientSoundSources.Add(source);
		}
	}

	/// <summary>
	/// Applies only sound and cloud speed for demo mode, and does nothing while a leap is running.
	/// </summary>
	private void UpdateUniStormDemo()
	{
		// prevent change during leaping time
		if (changing) {
			return;
		}

		UpdateSound();

		UniStormSystem.cloudSpeed = (float)windSpeed [weatherIndex] * 2.3f;
		
		UniStormSystem.heavyCloudSpeed = (float)windSpeed [weatherIndex] * 2.3f;
	}
	
	/// <summary>
	/// A dayLength of plus or minus 18 makes the sky run fast forward or backward during the
	/// 0.75-second cloud tween. Then startTime is set to the forecast hour and the normal
	/// 86400-second day is restored. For example, 14:30 at index 5 gives 19.5 / 24 = 0.8125, and
	/// 20:00 at index 12 wraps 32 to 8.
	/// </summary>
	private IEnumerator TimeLeap(int changeDir){

		if (changeDir > 0) {
			UniStormSystem.dayLength = 18;

			yield return null;

			yield return StartCoroutine(CloudSpeedTween (-100f, (float)windSpeed [weatherIndex] * 3f , 0.75f));

			UniStormSystem.startTime = ((System.DateTime.Now.Hour + weatherIndex) % 24f + (System.DateTime.Now.Minute / 60f)) / 24f;

			UniStormSystem.dayLength = 86400f;
		} else {
			UniStormSystem.dayLength = -18;
			
			yield return null;

			yield return StartCoroutine(CloudSpeedTween (100f, (float)windSpeed [weatherIndex] * 3f, 0.75f));
			
			UniStormSystem.startTime = ((System.DateTime.Now.Hour + weatherIndex) % 24f + (System.DateTime.Now.Minute / 60f)) / 24f;
						
			UniStormSystem.dayLength = 86400f;
		}

		Debug.Log ("TimeLeap 2");

		// On returning to index 0, the date counters are also reset to today.
		if (weatherIndex == 0) {
			InitUniStorm ();
		}
			
		changing = false;
	}

	/// <summary>
	/// Lerps both cloud speeds, advancing alpha after each frame, then assigns to so the tween ends
	/// exactly on the target.
	/// </summary>
	private IEnumerator CloudSpeedTween(float from, float to, float time)
	{
		float alpha = 0f;
		while (alpha < 1f) {
			float value = Mathf.Lerp(from, to, alpha);

			UniStormSystem.cloudSpeed = value;
			UniStormSystem.heavyCloudSpeed = value;

			yield return null;

			alpha += Time.deltaTime/time;
		}

		UniStormSystem.cloudSpeed = to;
		UniStormSystem.heavyCloudSpeed = to;
	}	

	// Weather UI
	void RefreshUI () {
		// Demo mode redraws only when demoNum has changed. Otherwise it fills every label from the
		// arrays at weatherIndex and updates UniStorm.
		if (!dataLoaded) {
			return;
		}

		RefreshClock ();

		// Demo
		if(demo && demoNum != prevDemoNum)
		{
			Texts.SetActive(false);

			Clouds.SetCloud(getDemoIcon());
			UniStormSystem.weatherForecaster = getDemoWeatherType ();

			prevDemoNum = demoNum;

			UpdateUniStormDemo();
		}
		else if(!demo)
		{
			DebugMessage("");

			Texts.SetActive (true);

			// show texts
			if(bHiddenText)
			{
				bHiddenText = false;

				UI.GetComponent<UISetting>().preparingData.SetActive(false);
				// This one-time fade-in follows HideUIText's zero alpha.
				SetLabelTextAlpha(0f, 1f, 2.5f);
			}

			if(weatherIndex > 0)
				forecastLabel.GetComponent<TextMeshPro>().text = "Current time + " + weatherIndex + "hrs";
			else
				forecastLabel.GetComponent<TextMeshPro>().text = string.Empty;
			
			// Text
			timeLabel.GetComponent<TextMeshPro>().text = timeClock;
			dateLabel.GetComponent<TextMeshPro>().text = timeDate;
			locationLabel.GetComponent<TextMeshPro>().text = location.ToString();
			
			humidityLabel.GetComponent<TextMeshPro>().text = humidity[weatherIndex].ToString() + "%";
			tempLabel.GetComponent<TextMeshPro>().text = temp[weatherIndex].ToString("F1") + " F";
			windLabel.GetComponent<TextMeshPro>().text = getWindDirection() + " " + windSpeed [weatherIndex].ToString("F1") + " MPH";
			// Turns the needle about z by the negative wind degrees, relative to the compass
			// ring's own rotation.
			compassNeedle.transform.rotation = this.compassOutside.transform.rotation * Quaternion.Euler(0f, 0f, (float)(windDegree [weatherIndex] * -1));
			tempIcon.GetComponent<TempIconSetting>().degrees = (float)temp[weatherIndex];
			
			weatherLabel.GetComponent<TextMeshPro>().text = weatherMain[weatherIndex];
			
			// Scene Icon
			Clouds.SetCloud(getIcon());
			
			// UniStorm
			UpdateUniStorm ();
		}
	}

	// Set Alpha value of texts
	void SetLabelTextAlpha(float from, float to, float time)
	{

		StartCoroutine(SetLabelTextAlphaTween(from, to, time));
	}

	/// <summary>
	/// Uses the same frame-stepped lerp as CloudSpeedTween and ends on exactly the to value.
	/// </summary>
	IEnumerator SetLabelTextAlphaTween(float from, float to, float time)
	{
		float alpha = 0f;

		TextMeshPro[] texts = Texts.GetComponentsInChildren<TextMeshPro> ();

		while(alpha < 1f) 
		{
			float value = Mathf.Lerp(from, to, alpha);

			foreach(var text in texts)
				text.color = new Color(255f, 255f, 255f, value);
			
			yield return null;
			
			alpha += Time.deltaTime/time;
		}

		foreach(var text in texts)
			text.color = new Color(255f, 255f, 255f, to);
	}
	
	// Get weather in Unistorm type from current weather data
	float getWeatherType () {
		// Maps the stored icon code to a UniStorm forecaster value. Codes 9, 10, 27, 28, and any
		// code outside 1 to 44, fall through to 9. For example, code 7 returns 5.
		long value = weatherIcon [weatherIndex];

		if (value >= 1 && value <= 44)
		{
			if (value == 1 || value == 24 || (value >= 30 && value <= 33)) {
				return 6;
			} 
			else if (value == 2 || value == 34) {
				return 4;
			}
			else if (value == 3 || value == 4 || value == 35 || value == 36) {
				return 8;
			}
			else if ((value >= 6 && value <= 8) || value == 38) {
				return 5;
			}
			else if (value == 12 || value == 13 || value == 18 || value == 29 || value == 40) {
				return 12;
			}
			else if (value == 14 || value == 25 || value == 26 || value == 39) {
				return 2;
			}
			else if ((value >= 15 && value <= 17) || value == 41 || value == 42) {
				return 3;
			}
			else if ((value >= 19 && value <= 23) || value == 43 || value == 44) {
				return 2;
			}
			// Mist
			else if (value == 5 || value == 11 || value == 37) {
				return 1;
			}
		}

		return 9;
	}
	
	// Get icon in Cloud Controller
	Weather getIcon () {
		// Uses the same code groups as getWeatherType. Besides returning the cloud icon, it
		// switches the orb, rain, snow and fog objects to match.
		long value = weatherIcon [weatherIndex];

		if (value >= 1 && value <= 44)
		{
			if (value == 1 || value == 24 || (value >= 30 && value <= 33)) {
				FlareOrb.SetActive(true);
				particleRain.SetActive(false);
				particleSnow.SetActive(false);
				fog.SetActive(false);

				return Weather.Clear;
			} 
			else if (value == 2 || value == 34) {
				FlareOrb.SetActive(true);
				particleRain.SetActive(false);
				particleSnow.SetActive(false);
				fog.SetActive(false);

				return Weather.PartlyCloudy;
			}
			else if (value == 3 || value == 4 || value == 35 || value == 36) {
				FlareOrb.SetActive(true);
				particleRain.SetActive(false);
				particleSnow.SetActive(false);
				fog.SetActive(false);

				return Weather.PartlyCloudy;
			}
			else if ((value >= 6 && value <= 8) || value == 38) {
				FlareOrb.SetActive(false);
				particleRain.SetActive(false);
				particleSnow.SetActive(false);
				fog.SetActive(false);

				return Weather.Cloudy;
			}
			else if (value == 12 || value == 13 || value == 18 || value == 29 || value == 40) {
				FlareOrb.SetActive(false);
				particleRain.SetActive(true);
				particleSnow.SetActive(false);
				fog.SetActive(false);
				
				return Weather.HeavyRain;
			}
			else if (value == 14 || value == 25 || value == 26 || value == 39) {
				FlareOrb.SetActive(false);
				particleRain.SetActive(true);
				particleSnow.SetActive(false);
				fog.SetActive(false);

				return Weather.Rain;
			}
			else if ((value >= 15 && value <= 17) || value == 41 || value == 42) {
				FlareOrb.SetActive(false);
				particleRain.SetActive(true);
				particleSnow.SetActive(false);
				fog.SetActive(false);

				return Weather.Thunderstorm;
			}
			else if ((value >= 19 && value <= 23) || value == 43 || value == 44) {
				FlareOrb.SetActive(false);
				particleRain.SetActive(false);
				particleSnow.SetActive(true);
				fog.SetActive(false);

				// Uses the same 6 boundary as the snow emission tiers.
				if(snowAmount[weatherIndex] < 6)
					return Weather.Snow;
				else
					return Weather.HeavySnow;
			}
			// Mist
			else if (value == 5 || value == 11 || value == 37) {
				FlareOrb.SetActive(false);
				particleRain.SetActive(false);
				particleSnow.SetActive(false);
				fog.SetActive(true);

				return Weather.Mist;
			}
		}

		FlareOrb.SetActive(false);
		particleRain.SetActive(false);
		particleSnow.SetActive(false);
		fog.SetActive(false);
		
		return Weather.None;
	}
	
	// Get wind direction word
	string getWindDirection() {
		// Scales degrees to eighths of a circle and rounds. For example, 200 gives 4.44, which
		// rounds to 4, so "S". 350 gives 7.78, which rounds to 8, so "N".
		float val = (float)(windDegree[weatherIndex] / 360) * 8;

		switch(Mathf.RoundToInt(val)) {
			case 0:
			case 8:
				return "N";
			case 1:
				return "NE";
			case 2:
				return "E";
			case 3:
				return "SE";
			case 4:
				return "S";
			case 5:
				return "SW";
			case 6:
				return "W";
			case 7:
				return "NW";
			default:
				return string.Empty;
		}
	}

	#region Next Weather

	/// <summary>
	/// Stops at 239. RefreshUI runs even when the index did not move.
	/// </summary>
	public void NextWeather () {
		
		if(demo)
			return;
		
		if (weatherIndex < 239) {
			weatherIndex++;
		}
		
		RefreshUI ();
	}

	#endregion

	#region Previous Weather

	public void PreviousWeather () {
		
		if(demo)
			return;
		
		if (weatherIndex > 0) {
			weatherIndex--;
		}

		RefreshUI ();
	}

	#endregion

	public void ResetWeather () {

		if(demo)
			return;
		
		weatherIndex = 0;
		
		RefreshUI ();
	}

	#region Demo Weather

	// Weather type in UniStorm for demo
	float getDemoWeatherType () {

		// Restores the normal day length, then sets each demo look's objects and particle rate and
		// returns its forecaster value.
		UniStormSystem.dayLength = 86400;

		switch (demoNum) {
		
		case 1:
			FlareOrb.SetActive(true);
			
			particleRain.SetActive(false);
			particleSnow.SetActive(false);
			fog.SetActive(false);
			
			DebugMessage("Clear");
			return 6;
			
		case 2:
			FlareOrb.SetActive(true);
			
			particleRain.SetActive(false);
			particleSnow.SetActive(false);
			fog.SetActive(false);
			
			DebugMessage("Partly Cloudy");
			return 8;
			
		case 3:
			FlareOrb.SetActive(false);
			
			particleRain.SetActive(false);
			particleSnow.SetActive(false);
			fog.SetActive(false);
			
			DebugMessage("Cloudy");
			return 5;
			
		case 4:
			FlareOrb.SetActive(false);
			
			particleRain.SetActive(true);
			particleSnow.SetActive(false);
			
			particleRain.GetComponent<ParticleSystem>().emissionRate = 125f;
			
			fog.SetActive(false);
			
			UniStormSystem.temperature = 80f;
			
			// Stop, Clear and Play restart the particles so the new emission rate shows
			// immediately.
			particleRain.GetComponent<ParticleSystem>().Stop();
			particleRain.GetComponent<ParticleSystem>().Clear();
			particleRain.GetComponent<ParticleSystem>().Play();
			
			DebugMessage("Light Rain");
			return 2;
			
		case 5:
			FlareOrb.SetActive(false);
			
			particleRain.SetActive(true);
			particleSnow.SetActive(false);
			
			particleRain.GetComponent<ParticleSystem>().emissionRate = 300f;
			
			fog.SetActive(false);
			
			UniStormSystem.temperature = 80f;
			
			particleRain.GetComponent<ParticleSystem>().Stop();
			particleRain.GetComponent<ParticleSystem>().Clear();
			particleRain.GetComponent<ParticleSystem>().Play();

			DebugMessage("Medium Rain");
			return 2;
			
		case 6:
			FlareOrb.SetActive(false);
			
			particleRain.SetActive(true);
			particleSnow.SetActive(false);
			
			particleRain.GetComponent<ParticleSystem>().emissionRate = 600f;
			
			fog.SetActive(false);
			
			UniStormSystem.temperature = 80f;
			
			particleRain.GetComponent<ParticleSystem>().Stop();
			particleRain.GetComponent<ParticleSystem>().Clear();
			particleRain.GetComponent<ParticleSystem>().Play();
			
			DebugMessage("Heavy Rain");
			return 12;
			
		case 7:
			FlareOrb.SetActive(false);
			
			particleRain.SetActive(false);
			particleSnow.SetActive(true);
			
			particleSnow.GetComponent<ParticleSystem>().emissionRate = 50f;
			
			fog.SetActive(false);
			
			UniStormSystem.temperature = 0f;
			
			particleSnow.GetComponent<ParticleSystem>().Stop();
			particleSnow.GetComponent<ParticleSystem>().Clear();
			particleSnow.GetComponent<ParticleSystem>().Play();
			
			DebugMessage("Light Snow");
			return 2;
			
		case 8:
			FlareOrb.SetActive(false);
			
			particleRain.SetActive(false);
			particleSnow.SetActive(true);
			
			particleSnow.GetComponent<ParticleSystem>().emissionRate = 125f;
			
			fog.SetActive(false);
			
			UniStormSystem.temperature = 0f;
			
			particleSnow.GetComponent<ParticleSystem>().Stop();
			particleSnow.GetComponent<ParticleSystem>().Clear();
			particleSnow.GetComponent<ParticleSystem>().Play();
			
			DebugMessage("Medium Snow");
			return 2;
			
		case 9:
			FlareOrb.SetActive(false);
			
			particleRain.SetActive(false);
			particleSnow.SetActive(true);
			
			UniStormSystem.temperature = 0f;
			
			particleSnow.GetComponent<ParticleSystem>().emissionRate = 250f;
			
			particleSnow.GetComponent<ParticleSystem>().Stop();
			particleSnow.GetComponent<ParticleSystem>().Clear();
			particleSnow.GetComponent<ParticleSystem>().Play();
			
			DebugMessage("Heavy Snow");
			return 12;
			
		case 10:
			FlareOrb.SetActive(false);
			
			particleRain.SetActive(true);
			particleSnow.SetActive(false);
			
			particleRain.GetComponent<ParticleSystem>().emissionRate = 600f;
			
			fog.SetActive(false);
			
			UniStormSystem.temperature = 80f;
			
			particleRain.GetComponent<ParticleSystem>().Stop();
			particleRain.GetComponent<ParticleSystem>().Clear();
			particleRain.GetComponent<ParticleSystem>().Play();
			
			DebugMessage("Thunder Storm");
			return 3;
			
		case 11:
			FlareOrb.SetActive(false);
			
			particleRain.SetActive(false);
			particleSnow.SetActive(false);
			fog.SetActive(true);
			
			DebugMessage("Mist/Fog");
			return 1;
			
		default:
			return 9;
		}
	}
	
	// Demo Icons in Cloud Controller
	private Weather getDemoIcon() {
		// Pairs with getDemoWeatherType for each demoNum. Cases 4 and 5 share Rain, cases 7 and 8
		// share Snow, and 0 gives None.
		switch (demoNum) {
		
		case 1:
			return Weather.Clear;
			
		case 2:
			return Weather.PartlyCloudy;
			
		case 3:
			return Weather.Cloudy;
			
		case 4:
		case 5:
			return Weather.Rain;

		case 6:
			return Weather.HeavyRain;
			
		case 7:
		case 8:
			return Weather.Snow;

		case 9:
			return Weather.HeavySnow;
			
		case 10:
			return Weather.Thunderstorm;
			
		case 11:
			return Weather.Mist;
			
		default:
			return Weather.None;
		}
	}
	
	/// <summary>
	/// The first call moves demoNum from 0 to 1, and after 11 it wraps back to 1. While demo is
	/// set, Update no longer refetches data.
	/// </summary>
	public void DemoWeather () {
		// active demo mode
		demo = true;
		
		demoNum++;
		
		if (demoNum == 12)
			demoNum = 1;
		
		RefreshUI ();
	}
	
	/// <summary>
	/// Clears the demo text and restores the forecaster for the current hour. RefreshUI then takes
	/// the non-demo branch.
	/// </summary>
	public void StopDemo () {
		// deactive demo mode		
		demo = false;
		errorLabel.GetComponent<TextMeshPro>().text = string.Empty;

		UniStormSystem.weatherForecaster = getWeatherType ();
		
		RefreshUI ();
	}

	#endregion

	#region Variable Method
	public void Reset () {
		// Takes the camera's forward direction as the target that SmoothMove turns the UI toward.
		rotateDestination = OculusInputController.Instance.camForward;
	}

	private Vector3 rotateDestination = Vector3.zero;
	/// <summary>
	/// The step is the remaining distance times deltaTime, so turning slows as it nears the target.
	/// For example, a distance of 0.5 at 0.02 seconds per frame gives a step of 0.01.
	/// </summary>
	private void SmoothMove(float value) {
		Vector3 from = UI.transform.forward;
	
		float angle = Vector3.Distance(from, rotateDestination);
		
		UI.transform.forward = Vector3.MoveTowards(from, rotateDestination, angle * value);
	}

	#endregion
	#region Error & Debug

	/// <summary>
	/// Shows the text on the error label and also writes it to the log.
	/// </summary>
	public void ErrorMessage(string err) {
		errorLabel.GetComponent<TextMeshPro>().text = err;
		Debug.Log(err);
	}

	/// <summary>
	/// Always sets the label, but logs only non-empty text, so clearing the label leaves no log
	/// entry.
	/// </summary>
	public void DebugMessage(string err) {
		debugLabel.GetComponent<TextMeshPro>().text = err;

		if(err != string.Empty)
		{
			Debug.Log(err);
		}
	}
	#endregion
	#endregion
}
