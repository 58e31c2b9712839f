/// <summary>
/// Weather kinds the cloud icons show, one icon each.
/// </summary>
public enum Weather {
	None,
	Clear,
	PartlyCloudy,
	Cloudy,
	Rain,
	HeavyRain,
	Thunderstorm,
	Snow,
	HeavySnow,
	Mist,
}
