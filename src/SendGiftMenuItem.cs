using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

/// <summary>
/// A friend the player can send a gift to; the row leaves the list once the gift is sent.
/// </summary>
public class SendGiftMenuItem : MonoBehaviour
{
	[Inject] GiftingService gifting;
	[Inject] FacebookService facebook;

	public Text NameText;

	public Gift GiftItm { get; private set; }

	public void Setup(Gift gift)
	{
		GiftItm = gift;
		NameText.text = gift.ToName;
	}

	/// <summary>
	/// The row's button: a gift to this friend alone.
	/// </summary>
	public void Send()
	{
		gifting.BlockingState.Value = true;
		facebook.GiftsSent.Skip(1).Take(1).Subscribe(sent => {
			if (sent && facebook.GiftsSentIDs.Value.Split(',').Contains(GiftItm.ToID)) GiftSent(GiftSendType.Single);
			else gifting.BlockingState.Value = false;
		}).AddTo(this);
		gifting.SendGiftsFB(GiftItm.ToID);
	}

	public void GiftSent(GiftSendType type)
	{
		gifting.GiftSentToPlayer(GiftItm.ToID);
		gifting.GiftSent.Value = new GiftSent(type);
		gifting.BlockingState.Value = false;
		gifting.GiftSentToID.SetValueAndForceNotify(GiftItm.ToID);
	}
}
