/// <summary>
/// Labels for where income came from, from IAP through TUTORIAL.
/// </summary>
public enum IncomeType {
	IAP,
	GIFT,
	SUITCASE,
	DAILY,
	GAMEPLAY,
	TUTORIAL
}
