/*
 * Runs each feature of the weather app end to end: a World builds the scene, serves the forecast
 * files over HTTP and advances game time in 1/30 s frames through Run, so every wait below is in
 * game seconds. Loaded has already run nine seconds, past the location messages and the request.
 * Start relaunches within a test and keeps PlayerPrefs and the data folder.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using TMPro;
using UnityEngine;
using Xunit;
using static World;

// One test a job, through the example's scene as the program joins it.
public class JobTests {

	[Fact]
	public void Forecast_shows_at_start_with_location_services_off() {
		using World w = new World(Hour(icon: 3, temp: 72, humidity: 40, wind: 10, degrees: 90, phrase: "Partly sunny"));
		w.Run(1);
		Assert.Equal("For best results, please enable Location Services on your phone.", Text(w.ui.errorLabel));
		Assert.False(w.ui.Texts.activeSelf);
		w.Run(5);
		Assert.Equal("Defaulting to Dallas, TX", Text(w.ui.errorLabel));
		w.Run(3);
		Assert.Equal("", Text(w.ui.errorLabel));
		Assert.False(w.ui.preparingData.activeSelf);
		Assert.Equal(new[] { "Dallas, TX", "40%", "72.0 F", "E 10.0 MPH", "Partly sunny" },
			new[] { w.ui.locationLabel, w.ui.humidityLabel, w.ui.tempLabel, w.ui.windLabel, w.ui.weatherLabel }.Select(Text));
		// A 90-degree wind turns the needle's up vector to +x, which agrees with the E in the wind
		// label.
		Assert.Equal(1f, (w.ui.compassNeedle.transform.rotation * Vector3.up).x, 3);
		Assert.Equal(new[] { "PartlyCloudy Icon" }, w.ActiveIcons);
		UniStormWeatherSystem_C sky = w.manager.UniStormSystem;
		// Sky type 8 is the one RuleTests expects for icon 3, and the day counter must be today's
		// day of the month.
		Assert.Equal((8f, 72f, 23f, DateTime.Now.Day), (sky.weatherForecaster, sky.temperature, sky.cloudSpeed, sky.dayCounter));
	}

	[Fact]
	public void Device_location_gives_the_city_there_and_a_failed_service_falls_back_to_Dallas() {
		using World w = new World(Hour());
		Input.location.isEnabledByUser = true;
		Input.location.lastData = new LocationInfo { latitude = 39.7f, longitude = -105f };
		// A device whose culture writes decimal commas.
		CultureInfo culture = CultureInfo.CurrentCulture;
		// The culture change covers only the first second, when the coordinates go out, and 39.7,
		// -105 must still reach the Denver row.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		w.Run(1);
		CultureInfo.CurrentCulture = culture;
		Assert.Equal("Denver, CO", Text(w.ui.locationLabel));

		// After a relaunch, a failed location service shows its own error and then reaches Dallas.
		w.Start();
		Input.location.isEnabledByUser = true;
		Input.location.status = LocationServiceStatus.Failed;
		w.Run(1);
		Assert.Equal("Unable to determine device location", Text(w.ui.errorLabel));
		w.Run(12);
		Assert.Equal("Dallas, TX", Text(w.ui.locationLabel));
	}

	[Fact]
	public void Stepping_hours_changes_the_forecast_and_leaps_the_sky() {
		using World w = Loaded(Hour(temp: 70), Hour(temp: 71), Hour(temp: 72));
		w.manager.NextWeather();
		// A step sets dayLength to 18, or -18 going back, and two seconds later it is back to
		// 86400, a full day.
		Assert.Equal(18f, w.manager.UniStormSystem.dayLength);
		w.manager.NextWeather();
		Assert.Equal(new[] { "Current time + 2hrs", DateTime.Now.AddHours(2).ToString("hh:mm tt"), "72.0 F" },
			new[] { w.ui.forecastLabel, w.ui.timeLabel, w.ui.tempLabel }.Select(Text));
		w.Run(2);
		Assert.Equal(86400f, w.manager.UniStormSystem.dayLength);
		w.manager.PreviousWeather();
		Assert.Equal(-18f, w.manager.UniStormSystem.dayLength);
		Assert.Equal("71.0 F", Text(w.ui.tempLabel));
		// Reset returns to hour 0, where Previous stays put; 245 steps then stop at the last of
		// the 240 hours, index 239.
		w.manager.ResetWeather();
		w.manager.PreviousWeather();
		Assert.Equal(new[] { "", "70.0 F" }, new[] { w.ui.forecastLabel, w.ui.tempLabel }.Select(Text));
		for (int i = 0; i < 245; i++) w.manager.NextWeather();
		Assert.Equal("Current time + 239hrs", Text(w.ui.forecastLabel));
	}

	[Fact]
	public void Demo_names_each_kind_ignores_the_forecast_buttons_and_stops() {
		using World w = Loaded(Hour());
		// Each pass calls DemoWeather then Next, giving eleven kinds, and the twelfth wraps back
		// to Clear.
		string[] names = Enumerable.Range(0, 12).Select(_ => { w.manager.DemoWeather(); w.manager.NextWeather(); return Text(w.ui.debugLabel); }).ToArray();
		Assert.Equal(new[] { "Clear", "Partly Cloudy", "Cloudy", "Light Rain", "Medium Rain", "Heavy Rain", "Light Snow", "Medium Snow", "Heavy Snow", "Thunder Storm", "Mist/Fog", "Clear" }, names);
		Assert.False(w.ui.Texts.activeSelf);
		// StopDemo must clear an error message as well and show the texts again.
		w.manager.ErrorMessage("oops");
		w.manager.StopDemo();
		Assert.True(w.ui.Texts.activeSelf);
		Assert.Equal(new[] { "", "", "" }, new[] { w.ui.errorLabel, w.ui.debugLabel, w.ui.forecastLabel }.Select(Text));
	}

	[Fact]
	public void Recentring_turns_the_panel_toward_the_head() {
		using World w = Loaded(Hour());
		// The rig faces +x for one frame before Reset, and three seconds later the panel faces the
		// same way.
		GameObject.Find("OVRCameraRig").transform.forward = new Vector3(1, 0, 0);
		w.Run(World.Frame);
		w.manager.Reset();
		w.Run(3);
		Assert.True(w.manager.UI.transform.forward.x > 0.95f);
	}

	[Fact]
	public void Service_failure_shows_an_error() {
		using World w = new World(Hour());
		// Without Dallas's file the service cannot answer for key 1, so the texts stay hidden.
		File.Delete(Path.Combine(w.data, "forecasts", "1.csv"));
		w.Run(9);
		Assert.Equal("Unable to retrieve weather data.", Text(w.ui.errorLabel));
		Assert.False(w.ui.Texts.activeSelf);

		w.Start();
		// The relaunch sends its requests through another loopback port instead of the service.
		HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:9");
		w.Run(9);
		Assert.Equal("Unable to retrieve weather data.", Text(w.ui.errorLabel));
	}

	[Fact]
	public void Forecast_refreshes_after_five_minutes_but_not_in_demo() {
		using World w = Loaded(Hour(temp: 70));
		// The 300-second refresh reads the rewritten file, but in demo mode the change to 30 never
		// reaches temp[0].
		w.Forecast("1", Hour(temp: 50));
		w.Run(300);
		Assert.Equal("50.0 F", Text(w.ui.tempLabel));
		w.manager.DemoWeather();
		w.Forecast("1", Hour(temp: 30));
		w.Run(301);
		Assert.Equal(50.0, w.manager.temp[0]);
	}

	[Fact]
	public void Clock_follows_the_minute_and_the_sun_or_moon_the_hour() {
		using World w = Loaded(Hour(day: true), Hour(day: false));
		GameObject[] sunMoon = { w.manager.smBehavior.sunRays, w.manager.smBehavior.SunIcon, w.manager.smBehavior.MoonIcon };
		Assert.Equal(new[] { true, true, false }, sunMoon.Select(o => o.activeSelf));
		// Blanking the label shows that the minute tick rewrites it, and the earlier minute is
		// accepted in case one rolls over during the run.
		w.ui.timeLabel.GetComponent<TextMeshPro>().text = "";
		w.Run(60);
		Assert.Contains(Text(w.ui.timeLabel), new[] { DateTime.Now.ToString("hh:mm tt"), DateTime.Now.AddMinutes(-1).ToString("hh:mm tt") });
		// Hour 1 is night, so the moon replaces the sun and its rays, and Show(false) then hides
		// all three.
		w.manager.NextWeather();
		w.Run(World.Frame);
		Assert.Equal(new[] { false, false, true }, sunMoon.Select(o => o.activeSelf));
		w.manager.smBehavior.Show(false);
		w.Run(World.Frame);
		Assert.Equal(new[] { false, false, false }, sunMoon.Select(o => o.activeSelf));
	}

	[Fact]
	public void Ambient_sound_follows_the_sky_and_wind_and_is_silent_in_demo() {
		using World w = Loaded(Hour(icon: 1, wind: 5), Hour(icon: 1, wind: 20));
		// Only sources playing at volume 1 count, and wind at 20 joins the birds within three
		// seconds.
		string[] Playing() => w.manager.gameObject.GetComponents<AudioSource>().Where(s => s.isPlaying && s.volume == 1f).Select(s => s.clip.name).ToArray();
		Assert.Equal(new[] { "birds-day" }, Playing());
		w.manager.NextWeather();
		w.Run(3);
		Assert.Equal(new[] { "birds-day", "wind" }, Playing());
		// Demo mode removes every AudioSource component.
		w.manager.DemoWeather();
		w.Run(2);
		Assert.Empty(w.manager.gameObject.GetComponents<AudioSource>());
	}

	[Fact]
	public void Escape_quits() {
		using World w = new World(Hour());
		Input.Press(KeyCode.Escape);
		w.Run(World.Frame);
		Assert.True(Application.quitRequested);
	}

	[Fact]
	public void Thermometer_eases_to_the_reading_and_colours_by_it() {
		using World w = Loaded(Hour(temp: 72), Hour(temp: 30), Hour(temp: 150));
		Material glass = GameObject.Find("TempIcon").GetComponent<Renderer>().material;
		Material liquid = GameObject.Find("Liquid").GetComponent<Renderer>().material;
		Assert.Equal(("Hot", 0.72f), (glass.mainTexture.name, liquid.GetFloat("_TempFill")));
		Assert.Equal(1f, liquid.GetColor("_TempColor").r);
		w.manager.NextWeather();
		// One second into the ease from 0.72 to 0.3 the fill is part way, and by 2.1 s it has
		// settled.
		w.Run(1);
		Assert.InRange(liquid.GetFloat("_TempFill"), 0.35f, 0.65f);
		w.Run(1.1f);
		Assert.Equal(("Cold", 0.3f), (glass.mainTexture.name, liquid.GetFloat("_TempFill")));
		Assert.Equal(1f, liquid.GetColor("_TempColor").b);
		w.manager.NextWeather();
		w.Run(2.1f);
		Assert.Equal(1f, liquid.GetFloat("_TempFill"));
	}

	[Fact]
	public void Tutorial_fades_in_is_dismissed_and_stays_done() {
		using World w = new World(Hour());
		Material backdrop = GameObject.Find("Tutorial Backdrop").GetComponent<Renderer>().material;
		w.Run(0.5f);
		Assert.InRange(backdrop.color.a, 0.2f, 0.6f);
		w.Run(0.6f);
		Assert.Equal(0.75f, backdrop.color.a);
		Input.Press(KeyCode.Space);
		w.Run(1.2f);
		Assert.Null(GameObject.Find("Tutorial"));
		Assert.True(PlayerPrefs.HasKey("TutorialComplete"));
		// Start keeps PlayerPrefs, so the saved TutorialComplete key keeps the tutorial away after
		// the relaunch.
		w.Start();
		w.Run(World.Frame);
		Assert.Null(GameObject.Find("Tutorial"));
	}

	[Fact]
	public void Sprite_sheet_shows_the_frame_for_the_time_since_load() {
		using World w = new World(Hour());
		// Run(0.85) runs Math.Round(25.5) = 26 frames, about 0.867 s, and 8.67 truncates to frame
		// 8.
		w.Run(0.85f);
		int frame = (int)(Time.timeSinceLevelLoad * 10) % 10;
		Assert.Equal(8, frame);
		// Each cell is 0.125 wide and 0.5 tall, so frame 8 covers u 0 to 0.125 and v 0 to 0.5.
		Vector2[] uv = GameObject.Find("Spinner").GetComponent<MeshFilter>().mesh.uv;
		Assert.Equal(new[] { "(0.000, 0.000)", "(0.125, 0.500)", "(0.125, 0.000)", "(0.000, 0.500)" }, uv.Select(v => v.ToString()));
	}

	[Fact]
	public void Sun_spins_the_orb_faces_the_viewer_and_the_overlay_follows_the_head() {
		using World w = Loaded(Hour());
		Transform rays = w.manager.smBehavior.sunRays.transform;
		Vector3 before = rays.forward;
		w.Run(1);
		// The rays turn 15 degrees a second about the vertical axis, measured from the x and z
		// parts of forward.
		Assert.Equal(15f, (float)(Math.Acos(before.x * rays.forward.x + before.z * rays.forward.z) * 180 / Math.PI), 1);
		Transform orb = GameObject.Find("SunFlareOrb").transform;
		Assert.True(Vector3.Distance(orb.forward, new Vector3(0, -40, -100) * (1 / new Vector3(0, 40, 100).magnitude)) < 1e-4f);
		// With the rig facing -z, the tutorial overlay matches that direction within two frames.
		GameObject.Find("OVRCameraRig").transform.forward = new Vector3(0, 0, -1);
		w.Run(2 * World.Frame);
		Assert.True(Vector3.Distance(GameObject.Find("Tutorial").transform.forward, new Vector3(0, 0, -1)) < 1e-4f);
	}
}
