/// <summary>
/// Column 1 of iap.tsv. BundleDurable is bought once and remembered; the others are consumed.
/// </summary>
public enum IAPItemType
{
	Gems,
	Bundle,
	BundleDurable
}
