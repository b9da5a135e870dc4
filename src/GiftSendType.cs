/// <summary>
/// How a gift went out: singly, to all, or in return after an open-all.
/// </summary>
public enum GiftSendType
{
	Single,
	SendToAll,
	ReciprocatedFromOpenAll
}
