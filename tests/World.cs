using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using Microsoft.AspNetCore.Builder;
using TMPro;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The example's scene in the stand-in loop, in game time, with the AccuWeather replacement serving
/// a data folder that the test writes: Dallas and Denver, each with the given hours (the last one
/// repeats up to 240).
/// </summary>
public sealed class World : IDisposable {
	public const float Frame = 1f / 30;
	public readonly string data = Directory.CreateTempSubdirectory().FullName;
	readonly WebApplication service;
	public WeatherManager manager;
	public UISetting ui => manager.UI.GetComponent<UISetting>();

	public World(params string[] hours) {
		File.WriteAllText(Path.Combine(data, "cities.csv"), "Key,LocalizedName,AdministrativeArea,Latitude,Longitude\n1,Dallas,TX,32.78,-96.80\n2,Denver,CO,39.74,-104.99\n");
		Directory.CreateDirectory(Path.Combine(data, "forecasts"));
		Forecast("1", hours);
		Forecast("2", hours);
		service = AccuWeatherService.Create(new[] { "--data", data, "--urls", "http://127.0.0.1:0" });
		service.StartAsync().Wait();
		HttpClient.DefaultProxy = new WebProxy(service.Urls.First());
		Start();
	}

	// A new start of the app: the world, the scripts' static state and the scene anew; PlayerPrefs stay.
	public void Start() {
		PlayerLoop.Reset();
		PlayerPrefs.path = Path.Combine(data, "prefs.txt");
		WeatherManager.Instance = null;
		WeatherManager.dataLoaded = false;
		manager = Scene.Build();
	}

	// Started with location services off, past the messages, the request and the texts' fade-in.
	public static World Loaded(params string[] hours) {
		World world = new World(hours);
		world.Run(9);
		return world;
	}

	public static string Hour(int icon = 1, bool day = true, double temp = 72, int humidity = 40, double wind = 10, int degrees = 90, double rain = 0, double snow = 0, string phrase = "Sunny") =>
		string.Join(",", icon, phrase, day, temp.ToString(CultureInfo.InvariantCulture), humidity, wind.ToString(CultureInfo.InvariantCulture), degrees,
			rain.ToString(CultureInfo.InvariantCulture), snow.ToString(CultureInfo.InvariantCulture));

	public void Forecast(string key, params string[] hours) =>
		File.WriteAllLines(Path.Combine(data, "forecasts", key + ".csv"),
			new[] { "WeatherIcon,IconPhrase,IsDaylight,Temperature,RelativeHumidity,WindSpeed,WindDegrees,Rain,Snow" }
				.Concat(Enumerable.Range(0, 240).Select(i => hours[Math.Min(i, hours.Length - 1)])));

	public void Run(float seconds) {
		for (int i = 0; i < Math.Round(seconds / Frame); i++) {
			PlayerLoop.AwaitRequests();
			PlayerLoop.Frame(Frame);
		}
	}

	public static string Text(GameObject label) => label.GetComponent<TextMeshPro>().text;

	public string[] ActiveIcons => ui.Clouds.icons.Where(i => i.activeInHierarchy).Select(i => i.name).ToArray();

	public void Dispose() {
		service.StopAsync().Wait();
		Directory.Delete(data, true);
	}
}
