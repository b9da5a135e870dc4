/// <summary>
/// Players shown on the Zaltatia helicopter; each value after none matches
/// ZaltatiaHelicopterManager.Players[value - 1].
/// </summary>
public enum ZaltatiaPlayer
{
    none = 0,
    Pilot,
    Mayor,
    Reporter
}
