/// <summary>
/// Settings shared by the ad and SDK layers.
/// </summary>
public class BaseSettings {
	public string VintraAppId = "vintra-local";
	public bool IsDebug = false;
}
