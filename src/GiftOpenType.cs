/// <summary>
/// Whether a gift is opened by itself or together with all others.
/// </summary>
public enum GiftOpenType
{
	Single,
	OpenAll
}
