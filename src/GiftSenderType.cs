/// <summary>
/// Sender kind, either FBFriend or Dev; FBFriend is the default value 0.
/// </summary>
public enum GiftSenderType
{
	FBFriend,
	Dev
}
