using UnityEngine;
using UnityEngine.UI;
using Zenject;

/// <summary>
/// A received gift in the mailbox. A friend's gift requests are deleted first and the reward is
/// granted only once they are gone, so a gift cannot be claimed twice.
/// </summary>
public class GiftMenuItem : MonoBehaviour
{
	[Inject] GiftingService gifting;
	[Inject] FacebookService facebook;

	public Text FromText;

	public Gift Gift { get; private set; }
	public bool Opening;
	public bool FailedToOpen;

	public void Setup(Gift gift)
	{
		Gift = gift;
		FromText.text = gift.FromName;
	}

	/// <summary>
	/// The row's button.
	/// </summary>
	public void Open()
	{
		Open(GiftOpenType.Single);
	}

	public void OpenAll()
	{
		Open(GiftOpenType.OpenAll);
	}

	void Open(GiftOpenType type)
	{
		Opening = true;
		FailedToOpen = false;
		if (Gift.SenderType == GiftSenderType.Dev) Opened(type, true);
		else facebook.DeleteRequests(Gift.GiftIDs, ok => Opened(type, ok));
	}

	void Opened(GiftOpenType type, bool ok)
	{
		FailedToOpen = !ok;
		if (ok)
		{
			gifting.GiftOpened.Value = new GiftOpened {
				Gift = Gift, OpenType = type, SenderType = Gift.SenderType, ReceivedIn = "Mailbox", SlerpTransform = transform
			};
			// Rows without a sender id cannot be found by GiftOpenedFromID.
			if (string.IsNullOrEmpty(Gift.FromID))
			{
				gifting.ReceiveItems.Remove(this);
				gameObject.DestroyAndNotify();
			}
			else gifting.GiftOpenedFromID.SetValueAndForceNotify(Gift.FromID);
		}
		Opening = false;
	}
}
