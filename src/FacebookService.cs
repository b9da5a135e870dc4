using System;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using UniRx;
using UnityEngine;
using Zenject;

/// <summary>
/// Facebook login, the friends who play (the city's population and its profit bonus), incoming
/// gift requests and outgoing gift and invite requests.
/// </summary>
public class FacebookService
{
	[Inject] PlayerData player;
	[Inject] GameSettings settings;

	public ReactiveProperty<bool> IsLoggedToFacebook = new ReactiveProperty<bool>(false);
	public ReactiveProperty<float> CurrentProfitBonus = new ReactiveProperty<float>(1f);
	public ReactiveCollection<string> FriendsInTheCity = new ReactiveCollection<string>();
	public ReactiveProperty<bool> PlayerDataFetched = new ReactiveProperty<bool>(false);
	public ReactiveProperty<bool> GiftsFetched = new ReactiveProperty<bool>(false);
	public ReactiveProperty<bool> NewFBFriends = new ReactiveProperty<bool>(false);
	/// <summary>
	/// Force-notified once per request sent; GiftsSentIDs ("id1,id2,") is set before it.
	/// </summary>
	public ReactiveProperty<bool> GiftsSent = new ReactiveProperty<bool>(false);
	public ReactiveProperty<string> GiftsSentIDs = new ReactiveProperty<string>(string.Empty);

	List<object> gifts = new List<object>();

	[Inject]
	void Init()
	{
		FB.Init(() => {
			if (FB.IsLoggedIn) OnLoggedIn();
		});
	}

	public void Login(string source)
	{
		Debuggable.debug(this, "Login from " + source);
		FB.LogInWithReadPermissions(new List<string> { "public_profile", "user_friends" }, result => {
			if (string.IsNullOrEmpty(result.Error) && !result.Cancelled) OnLoggedIn();
			else IsLoggedToFacebook.SetValueAndForceNotify(false);
		});
	}

	public void Logout()
	{
		FB.LogOut();
		FriendsInTheCity.Clear();
		gifts.Clear();
		CurrentProfitBonus.Value = 1f;
		PlayerDataFetched.Value = false;
		GiftsFetched.Value = false;
		IsLoggedToFacebook.Value = false;
	}

	void OnLoggedIn()
	{
		IsLoggedToFacebook.SetValueAndForceNotify(true);
		FetchFriends();
		GetAllRequests();
	}

	/// <summary>
	/// Friends who play (the only ones the Graph lists) become FBPlayers, kept in the save with
	/// their gift stamps, and the city's population; each adds FriendProfitBonus to profit.
	/// </summary>
	void FetchFriends()
	{
		FB.API("/me/friends?fields=id,name", HttpMethod.GET, result => {
			if (!string.IsNullOrEmpty(result.Error)) return;
			bool added = false;
			foreach (Dictionary<string, object> friend in (List<object>)result.ResultDictionary["data"])
			{
				var id = (string)friend["id"];
				if (!player.FBPlayers.ContainsKey(id))
				{
					player.FBPlayers[id] = new FBPlayer(id, (string)friend["name"], true);
					added = true;
				}
				if (!FriendsInTheCity.Contains(id))
				{
					FriendsInTheCity.Add(id);
					LoadPicture(id);
				}
			}
			player.FriendsInvited.Value = FriendsInTheCity.Count;
			CurrentProfitBonus.Value = 1f + FriendsInTheCity.Count * settings.FriendProfitBonus;
			PlayerDataFetched.SetValueAndForceNotify(true);
			if (added) NewFBFriends.SetValueAndForceNotify(true);
		});
	}

	/// <summary>
	/// Stored as "id.png", where the social cars load it from.
	/// </summary>
	void LoadPicture(string id)
	{
		FB.API("/" + id + "/picture?width=120&height=120", HttpMethod.GET, result => {
			if (result.Texture != null) SaveLoad.SaveTextureAsPNG(id + ".png", result.Texture);
		});
	}

	/// <summary>
	/// Fetches the incoming requests and keeps the gifts among them (invites are not gifts).
	/// </summary>
	public void GetAllRequests()
	{
		FB.API("/me/apprequests?fields=id,from,data", HttpMethod.GET, result => {
			if (!string.IsNullOrEmpty(result.Error)) return;
			gifts = ((List<object>)result.ResultDictionary["data"]).Where(r => {
				object data;
				return ((Dictionary<string, object>)r).TryGetValue("data", out data) && (string)data == "gift";
			}).ToList();
			GiftsFetched.SetValueAndForceNotify(true);
		});
	}

	public List<object> GetGifts()
	{
		return gifts;
	}

	/// <summary>
	/// Deletes opened gift requests; done(true) once all are gone, so a gift is claimed only once.
	/// </summary>
	public void DeleteRequests(List<string> requestIDs, Action<bool> done)
	{
		int pending = requestIDs.Count;
		bool ok = true;
		foreach (var id in requestIDs)
		{
			FB.API("/" + id, HttpMethod.DELETE, result => {
				if (string.IsNullOrEmpty(result.Error)) gifts.RemoveAll(g => (string)((Dictionary<string, object>)g)["id"] == id);
				else ok = false;
				if (--pending == 0) done(ok);
			});
		}
	}

	public void SendAppRequestFriendSelector(string message, string title)
	{
		FB.AppRequest(message, null, new List<object> { "app_non_users" }, null, null, "invite", title, result =>
			Debuggable.debug(this, "Invite sent: " + (result.Error ?? result.RequestID)));
	}

	public void GiftWithDirectRequest(string toIDs, string message, string title)
	{
		FB.AppRequest(message, toIDs.Split(','), null, null, null, "gift", title, result => {
			bool sent = string.IsNullOrEmpty(result.Error) && !result.Cancelled && result.To != null;
			if (sent) GiftsSentIDs.Value = string.Concat(result.To.Select(id => id + ","));
			GiftsSent.SetValueAndForceNotify(sent);
		});
	}
}
