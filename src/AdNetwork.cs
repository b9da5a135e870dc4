/// <summary>
/// Names must match the header row of Ads/networks, which is parsed case-sensitively.
/// </summary>
public enum AdNetwork {
	None,
	Unity,
	AdColony,
	ChartBoost,
	ChartBoostDirect,
	ChartBoostXPromo,
	AppLovin,
	Vungle,
	Vintra,
	Facebook
}
