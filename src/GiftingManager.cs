/*
 * Runs the mailbox screen. Start subscribes to streams from the gifting, Facebook, connectivity
 * and session-start services, and uses them to show or hide placeholders, counters and buttons and
 * to rebuild the lists. Received and send list items are instantiated under their containers and
 * stored in gifting.ReceiveItems and gifting.SendItems. The count subscriptions watch those
 * collections, so adding to or clearing them updates the UI. While the gifting blocking state is
 * true, the list buttons, tabs and back button are disabled, and they are re-enabled one frame
 * after it turns false. Every subscription is tied to this component through AddTo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class GiftingManager : MonoBehaviour {

	[Inject] GiftingService gifting;
	[Inject] GameService game;
	[Inject] FacebookService facebook;
	[Inject] protected readonly GameInstantiator instantiator;
	[Inject] SessionStartPopups sessionStart;
	[Inject] ConnectivityService connection;
	[Inject] LocalizationService loc;
	[Inject] TimeService timeService;
	[Inject] UIState uiState;
	[Inject] PlayerData player;

	public Button OpenAllButton;
	public Button SendToAllButton;

	public GameObject ReceiveGiftListItem;
	public Transform ReceiveGiftTransform;

	public GameObject SendGiftListItem;
	public Transform SendGiftTransform;

	public GameObject NoNewMailItem;
	public GameObject NoMailToSend;

	public GameObject InviteListItem;
	public GameObject ConnectedToFacebook;
	public GameObject NotConnectedToFacebook;
	public GameObject LoadingIndicator;
	public GameObject NoConnection;

	public Text GiftButtonCounter;
	public GameObject GiftCounterGameObject;
	public Toggle InboxToggle;
	public Toggle SendboxToggle;
	public Toggle FriendsToggle;
	public Button BackButtonSpecial;

	public GameObject DeveloperGift;

	public GameObject OpenAllGiftsGameObject;
	public GameObject SendAllGiftsGameObject;

	void Start(){
		//We need to notify the player if he has received any gifts or not
		gifting.ReceiveItems.ObserveCountChanged(true).
			CombineLatest(facebook.PlayerDataFetched, (count, dataFetched) => count == 0 && dataFetched).
			CombineLatest(facebook.GiftsFetched, (countZeroAndDataFetched, giftsFetched) => countZeroAndDataFetched && giftsFetched).
			CombineLatest(connection.InternetConnectionAvailable, (countZeroAndDatasFetched, avail) => countZeroAndDatasFetched && avail).
			Subscribe((countZeroAndDatasFetchedAnHasConnection) => {
				// CombineLatest emits nothing until every source has produced a value.
				// ObserveCountChanged(true) emits the current count at once, so this shows the
				// placeholder only when the inbox is empty, both fetches are done and there is a
				// connection.
				NoNewMailItem.SetActive(countZeroAndDatasFetchedAnHasConnection);
				// Keeps the placeholder below any items added to the same container.
				NoNewMailItem.transform.SetAsLastSibling();
			}).
			AddTo(this);

		//gift button counter
		gifting.ReceiveItems.ObserveCountChanged(true).Subscribe(count => {
			GiftButtonCounter.text = count.ToString();
			// A count of 0 hides the badge entirely instead of showing "0".
			GiftCounterGameObject.SetActive(!(count == 0));
		}
		).AddTo(this);

		// Listen to popup blocking state
		// If blocking then disable the input on the button
		gifting.BlockingState.Subscribe(blocking => {
			OpenAllButton.interactable = !blocking;
		}).
			AddTo(this);

		gifting.ReceiveItems.ObserveCountChanged(true).Subscribe(count => {
			OpenAllGiftsGameObject.SetActive(!(count == 0));
		}).AddTo(this);

		gifting.SendItems.ObserveCountChanged(true).Subscribe(count => {
			SendAllGiftsGameObject.SetActive(!(count == 0));
		}).AddTo(this);

		gifting.SendItems.ObserveCountChanged(true).Subscribe(count => {
			InviteListItem.SetActive(!(count == 0));
			// The invite item and the empty-send placeholder are always opposites.
			NoMailToSend.SetActive(count == 0);
			NoMailToSend.transform.SetAsLastSibling();
		}).AddTo(this);

		gifting.BlockingState.Subscribe(blocking => {
			SendToAllButton.interactable = !blocking;
		}).
			AddTo(this);
		
		connection.InternetConnectionAvailable.Subscribe(
			avail => {
				this.NoConnection.SetActive(!avail);
			}
		).AddTo(this);

		// The spinner shows while either fetch is incomplete but only with a connection; without
		// one, NoConnection is shown instead.
		facebook.PlayerDataFetched.CombineLatest(facebook.GiftsFetched, (dataFetched, giftsFetched) => dataFetched && giftsFetched).
			CombineLatest(connection.InternetConnectionAvailable, (fetched, avail) => !fetched && avail).
			Subscribe(notFetchedAndHasInternet => {
				LoadingIndicator.SetActive(notFetchedAndHasInternet);
			}
			).AddTo(this);

		facebook.IsLoggedToFacebook.Subscribe(logged => {
			ConnectedToFacebook.SetActive(logged);
			NotConnectedToFacebook.SetActive(!logged);
		}).AddTo(this);

		// ToggleBlockingState applies its argument as interactable, so false here disables the
		// controls.
		gifting.BlockingState.Where(blocking => blocking).Subscribe(_ => ToggleBlockingState(false)).AddTo(this);
		// Re-enabling happens one frame after blocking ends, not in the same frame.
		gifting.BlockingState.Where(blocking => !blocking).DelayFrame(1).Subscribe(_ => ToggleBlockingState(true)).AddTo(this);

		// A full rebuild of both lists, unlike the incremental add below, which keeps existing
		// send items.
		gifting.RefreshUI.Where(refresh => refresh).Subscribe(_ => {
			RefreshGifts();
			RefreshSendList();
		}).AddTo(this);

		gifting.AddToSendUI.Where(refresh => refresh).Subscribe(_ => AddNewFBPlayersAsSendItems()).AddTo(this);

		sessionStart.ShowDailySendGift.Where(show => show).Subscribe(_=> ShowDailySendTab()).AddTo(this);

		// Logging out empties both collections, which also drives the counters and placeholders
		// through the subscriptions above.
		facebook.IsLoggedToFacebook.Where(isLogged => !isLogged).Subscribe(_ => {
			ClearCurrentGiftList();
			ClearCurrentSendList();
		}).AddTo(this);
	}

	public void OpenAllGifts(){
		StartCoroutine(gifting.OpenGiftsOneByOne());
	}

	public void SendGiftAllFriends(){
		gifting.SendGiftAllFriends();
	}

	public void SendAppRequestFromGiftingMenu(){
		gifting.AppRequestFromGiftingFB();
	}

	private void RefreshGifts(){
		Debuggable.debug(this, "RefreshGifts");
		// Clearing first also resets same-sender grouping, because CreateGiftMenuItem only merges
		// into items that already exist.
		ClearCurrentGiftList();

		//dev gifts
		List<string> devGifts = gifting.GetDevGifts().Except(game.Player.DevGiftsOpened).ToList();
		if(devGifts != null){
			for(int a = 0; a < devGifts.Count; a++){
				CreateDevGiftMenuItem(devGifts[a]);
			}
		}

		//User gifts
		List<object> gifts = facebook.GetGifts();
		if(gifts != null){
			// Each element must be a dictionary holding "id"; the indexer throws
			// KeyNotFoundException if it is absent, and the cast throws if an element is another
			// type.
			foreach(Dictionary<string,object> gift in gifts){
				string fromId = string.Empty;
				string fromName = string.Empty;
				string giftId = string.Empty;

				object fromObject;
				// Without a "from" entry, sender id and name stay empty, so all such gifts merge
				// into one item keyed by the empty id.
				if(gift.TryGetValue("from", out fromObject)){
					fromName = (string)((Dictionary<string,object>)fromObject)["name"];
					fromId = (string)((Dictionary<string,object>)fromObject)["id"];
				}

				giftId = (string)gift["id"];
				CreateGiftMenuItem(fromId, fromName, giftId);
			}
		}
	}

	private void ClearCurrentGiftList(){
		for(int a = 0; a < gifting.ReceiveItems.Count; a++){
			if(gifting.ReceiveItems[a] != null){
				gifting.ReceiveItems[a].gameObject.DestroyAndNotify();
			}
		}
		gifting.ReceiveItems.Clear();
	}

	/// <summary>
	/// Gifts from one sender collapse into one item: two gifts "a" and "b" from sender "42" give a
	/// single item whose GiftIDs holds both.
	/// </summary>
	private void CreateGiftMenuItem(string id, string name, string giftID){
		//check if we already have a gift waiting from the same player
		for(int a = 0; a < gifting.ReceiveItems.Count; a++){
			if(gifting.ReceiveItems[a].Gift.FromID == id){
				Debuggable.debug(this, "found a gift from same player, adding to the list");
				gifting.ReceiveItems[a].Gift.GiftIDs.Add(giftID);
				return;
			}
		}

		GameObject go = instantiator.Instantiate(ReceiveGiftListItem);
		go.transform.SetParent(ReceiveGiftTransform, false);

		GiftMenuItem gfmn = go.GetComponent<GiftMenuItem>();
		// The reward is randomized once per sender item; gift ids merged in later do not get their
		// own roll.
		Gift gift = new Gift(gifting.RandomizeGift(), id, name, giftID, GiftSenderType.FBFriend);
		gfmn.Setup(gift);
		gifting.ReceiveItems.Add(gfmn);
	}

	/// <summary>
	/// Dev gifts are never merged: each unopened id gets its own item with sender id "dev".
	/// </summary>
	private void CreateDevGiftMenuItem(string giftID){
		GameObject go = instantiator.Instantiate(DeveloperGift);
		go.transform.SetParent(ReceiveGiftTransform, false);

		GiftMenuItem gfmn = go.GetComponent<GiftMenuItem>();
		Gift gift = new Gift(gifting.RandomizeGift(), "dev", "Dev", giftID, GiftSenderType.Dev);
		gfmn.Setup(gift);
		gifting.ReceiveItems.Add(gfmn);
	}

	/// <summary>
	/// Rebuilds from every Facebook player, but the cooldown check in CreateFriendSendListItem can
	/// leave some out.
	/// </summary>
	private void RefreshSendList(){
		Debuggable.debug(this, "RefreshSendList");
		ClearCurrentSendList();
		foreach(var keyValuePair in game.Player.FBPlayers){
			FBPlayer ff = keyValuePair.Value;
			CreateFriendSendListItem(ff);
		}
	}

	private void AddNewFBPlayersAsSendItems(){
		//If we have new fb players add them to list
		List<string> currentAddedIds = gifting.SendItems.Select(itm => itm.GiftItm.ToID).ToList();
		List<string> fbPlayerIds = game.Player.FBPlayers.Keys.ToList();

		List<string> newFbPlayerIds = fbPlayerIds.Except(currentAddedIds).ToList<string>();
		for(int a = 0; a < newFbPlayerIds.Count; a++){
			FBPlayer ff;
			if (game.Player.FBPlayers.TryGetValue(newFbPlayerIds[a], out ff)) {
				CreateFriendSendListItem(ff);
			}
		}
	}

	private void CreateFriendSendListItem(FBPlayer ff){
		// Both values must be in TimeSpan ticks (100 ns). For example, with a cooldown of 86400
		// and a last gift 23 hours ago, TotalSeconds is 82800, so no item is created.
		TimeSpan span = new TimeSpan(timeService.NowTicks() - ff.GiftTimeStamp);
		Debuggable.debug(this, "Friend " + ff.Name + ": Time since last gift sent " + span.ToString());

		if(span.TotalSeconds >= game.settings.GiftSendCooldown){
			CreateSendMenuItem(ff.Id, ff.Name);
		}
	}

	private void ClearCurrentSendList(){
		for(int a = 0; a < gifting.SendItems.Count; a++){
			if(gifting.SendItems[a] != null){
				gifting.SendItems[a].gameObject.DestroyAndNotify();
			}
		}
		gifting.SendItems.Clear();
	}

	/// <summary>
	/// Adding the same recipient twice is a no-op, which lets the full rebuild and the incremental
	/// add overlap safely.
	/// </summary>
	private void CreateSendMenuItem(string id, string name){
		//check if we already have the same id in the list...
		foreach(SendGiftMenuItem item in gifting.SendItems) {
			if(item.GiftItm.ToID == id) {
				return;
			}
		}

		GameObject go = instantiator.Instantiate(SendGiftListItem);
		go.transform.SetParent(SendGiftTransform, false);

		SendGiftMenuItem gfmn = go.GetComponent<SendGiftMenuItem>();
		Gift gift = new Gift(id, name);
		gfmn.Setup(gift);
		gifting.SendItems.Add(gfmn);
	}

	private void ToggleBlockingState(bool blocking){
		foreach(GiftMenuItem item in gifting.ReceiveItems) {
			// Every item must carry a Button component, or GetComponent returns null and this
			// throws.
			item.gameObject.GetComponent<Button>().interactable = blocking;
		}
		foreach(SendGiftMenuItem item2 in gifting.SendItems) {
			item2.gameObject.GetComponent<Button>().interactable = blocking;
		}

		InboxToggle.interactable = blocking;
		FriendsToggle.interactable = blocking;
		SendboxToggle.interactable = blocking;
		BackButtonSpecial.interactable = blocking;
	}

	private void ShowDailySendTab(){
		//We reseted the timestamp, when we showed the Popup, not when it was closed by the player
		game.Player.GiftsPopUpTimeStamp = timeService.NowTicks();
		// Opens the mailbox popup; the toggles below then select the send tab and deselect the
		// other two.
		uiState.MenuOpen.Value = Menu.MailboxPopup;
		InboxToggle.isOn = false;
		SendboxToggle.isOn = true;
		FriendsToggle.isOn = false;
	}
}
