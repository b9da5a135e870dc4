/// <summary>
/// Where the progress kept after a cloud sync came from.
/// </summary>
public enum SyncSource
{
	CLOUD
}
