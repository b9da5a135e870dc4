/// <summary>
/// Names must match the placement columns of Ads/frequencies; none marks other columns.
/// </summary>
public enum AdPlacement {
	none,
	taxbreak,
	dailydouble,
	NewsEvent
}
