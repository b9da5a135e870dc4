/// <summary>
/// Kinds of news event; None, value 0, stands for no event.
/// </summary>
public enum NewsEventType
{
	None,
	DoubleSuitcaseFromAd,
	RareBlueprints,
	LegendaryBlueprints,
	GemPackDeals,
	UFOs,
	Moose,
	Police,
	ExtraXpFromSwipesEtc,
	GemBoosterDeals,
	DailyTriple,
	TopUpDeliveries,
	BonusBuilding
}
