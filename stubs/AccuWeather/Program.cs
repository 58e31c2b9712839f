// Replacement of the AccuWeather web API: the two calls the scripts make, served from a data folder
// (cities.csv and forecasts/KEY.csv, read on each request). Bind it to 127.0.0.1 (--urls) and point
// the scripts' HttpClient at it with http_proxy: it receives their absolute URLs as a proxy does.
// Options: --data FOLDER (default: data), --urls. The API key is not checked.
using System.Globalization;
using System.Text.Json;

AccuWeatherService.Create(args).Run();

public static class AccuWeatherService {
	static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

	public static WebApplication Create(string[] args) {
		WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
		builder.Logging.SetMinimumLevel(LogLevel.Warning);
		string data = builder.Configuration["data"] ?? "data";
		WebApplication app = builder.Build();
		app.MapGet("/locations/v1/cities/geoposition/search.json", (string q) => NearestCity(data, q));
		app.MapGet("/forecasts/v1/hourly/240hour/{key}", (string key) => Forecast(data, key));
		return app;
	}

	// Key,LocalizedName,AdministrativeArea,Latitude,Longitude
	static IResult NearestCity(string data, string q) {
		string[] position = (q ?? "").Split(',');
		double lat, lon;
		if (position.Length != 2 || !double.TryParse(position[0], NumberStyles.Float, Invariant, out lat)
			|| !double.TryParse(position[1], NumberStyles.Float, Invariant, out lon)) {
			return Error("Invalid geoposition: " + q);
		}
		string[] city = Rows(Path.Combine(data, "cities.csv")).MinBy(c => {
			double dLat = double.Parse(c[3], Invariant) - lat;
			double dLon = (double.Parse(c[4], Invariant) - lon) * Math.Cos(lat * Math.PI / 180);
			return dLat * dLat + dLon * dLon;
		});
		return Json($"{{\"Key\":{Text(city[0])},\"LocalizedName\":{Text(city[1])},\"AdministrativeArea\":{{\"LocalizedName\":{Text(city[2])}}}}}");
	}

	// WeatherIcon,IconPhrase,IsDaylight,Temperature,RelativeHumidity,WindSpeed,WindDegrees,Rain,Snow
	static IResult Forecast(string data, string key) {
		string file = Path.Combine(data, "forecasts", Path.GetFileName(key) + ".csv");
		if (!File.Exists(file)) {
			return Error("Unknown location key: " + key);
		}
		IEnumerable<string> hours = Rows(file).Select(h =>
			$"{{\"WeatherIcon\":{int.Parse(h[0])},\"IconPhrase\":{Text(h[1])},\"IsDaylight\":{bool.Parse(h[2]).ToString().ToLowerInvariant()}," +
			$"\"Temperature\":{{\"Value\":{Number(h[3])}}},\"RelativeHumidity\":{int.Parse(h[4])}," +
			$"\"Wind\":{{\"Speed\":{{\"Value\":{Number(h[5])}}},\"Direction\":{{\"Degrees\":{int.Parse(h[6])}}}}}," +
			$"\"Rain\":{{\"Value\":{Number(h[7])}}},\"Snow\":{{\"Value\":{Number(h[8])}}}}}");
		return Json("[" + string.Join(",", hours) + "]");
	}

	static IEnumerable<string[]> Rows(string file) =>
		File.ReadAllLines(file).Skip(1).Where(l => l.Trim() != "").Select(l => l.Split(',').Select(v => v.Trim()).ToArray());

	static string Text(string value) => JsonSerializer.Serialize(value);

	// With a decimal point, as the service writes its values: 72.0, not 72.
	static string Number(string value) {
		string number = double.Parse(value, Invariant).ToString("R", Invariant);
		return number.Contains('.') || number.Contains('E') ? number : number + ".0";
	}

	static IResult Json(string json) => Results.Content(json, "application/json");

	static IResult Error(string message) =>
		Results.Content($"{{\"Code\":\"400\",\"Message\":{Text(message)}}}", "application/json", null, 400);
}
