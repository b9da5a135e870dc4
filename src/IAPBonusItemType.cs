/// <summary>
/// Column 8 of iap.tsv.
/// </summary>
public enum IAPBonusItemType
{
	None
}
