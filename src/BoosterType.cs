/// <summary>
/// Kinds a Booster multiplies, named by the text before its 'X'.
/// </summary>
public enum BoosterType {
	profit,
	cutTime,
	love
}
