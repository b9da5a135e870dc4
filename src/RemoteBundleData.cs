/// <summary>
/// Where a remote asset bundle lives, its cache version and the assets it must contain.
/// </summary>
public class RemoteBundleData
{
	public string baseUrl;
	public string bundleName;
	public int version;
	public string[] requiredAssets = new string[0];
}
