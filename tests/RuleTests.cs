/*
 * Checks the mappings the jobs depend on, one forecast hour per case: EachHour loads the hours and
 * steps through them with Next.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static World;

// The rules the jobs rest on, one forecast hour a case, stepped through with the Next button.
public class RuleTests {

	/// <summary>
	/// Check i runs before the i-th Next, so it sees hour i.
	/// </summary>
	static void EachHour(string[] hours, System.Action<World, int> check) {
		using World w = Loaded(hours);
		for (int i = 0; i < hours.Length; i++) {
			check(w, i);
			w.manager.NextWeather();
		}
	}

	[Fact]
	public void Icon_numbers_give_the_cloud_icon_and_sky_type() {
		(int icon, double snow, string cloud, float sky)[] cases = {
			(1, 0, "Clear", 6), (2, 0, "PartlyCloudy", 4), (3, 0, "PartlyCloudy", 8), (6, 0, "Cloudy", 5),
			(12, 0, "HeavyRain", 12), (14, 0, "Rain", 2), (15, 0, "Thunderstorm", 3), (19, 5.9, "Snow", 2),
			(19, 6, "HeavySnow", 2), (5, 0, "Mist", 1), (45, 0, "None", 9),
		};
		// The pair 5.9 and 6 marks the snow amount where icon 19 turns into heavy snow, and an
		// unknown icon such as 45 shows None with sky type 9.
		EachHour(cases.Select(c => Hour(icon: c.icon, snow: c.snow)).ToArray(), (w, i) => {
			Assert.Equal(new[] { cases[i].cloud + " Icon" }, w.ActiveIcons);
			Assert.Equal(cases[i].sky, w.manager.UniStormSystem.weatherForecaster);
			Assert.Equal(cases[i].cloud == "Mist", w.manager.fog.activeSelf);
		});
	}

	[Fact]
	public void Wind_direction_words_change_at_the_sector_edges() {
		(int degrees, string word)[] cases = { (22, "N"), (23, "NE"), (157, "SE"), (158, "S"), (337, "NW"), (338, "N") };
		EachHour(cases.Select(c => Hour(degrees: c.degrees)).ToArray(),
			(w, i) => Assert.StartsWith(cases[i].word + " ", Text(w.ui.windLabel)));
	}

	[Fact]
	public void Rain_and_snow_particles_have_three_tiers() {
		(double rain, double snow, float rainRate, float snowRate)[] cases = {
			(0.09, 1.9, 125, 50), (0.1, 2, 300, 125), (0.3, 6, 600, 250),
		};
		// Rain changes tier at 0.1 and 0.3 and snow at 2 and 6; particles[0] holds the rain and
		// particles[1] the snow.
		EachHour(cases.Select(c => Hour(rain: c.rain, snow: c.snow)).ToArray(), (w, i) => {
			ParticleSystem[] particles = GameObject.Find("UniStorm").GetComponentsInChildren<ParticleSystem>();
			Assert.Equal((cases[i].rainRate, cases[i].snowRate), (particles[0].emissionRate, particles[1].emissionRate));
		});
	}
}
