/// <summary>
/// One value per epic prestige theme; the int value is PlayerData.EpicPrestigeIndex and the name is
/// the theme's audio event.
/// </summary>
public enum EpicLocation
{
    EpicCity = 0,
    EpicDesert = 1,
    EpicWinter = 2
}
