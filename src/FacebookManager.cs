/*
 * Binds Facebook login, friend and bonus state to the HUD and two social cars, and opens a menu
 * once a login started from a known button succeeds. Start sets up every subscription, each
 * disposed with this object. A login from the cloud sync button runs an automatic cloud sync,
 * while one from the population button only checks the cloud save for a conflict. Each car's
 * picture comes from a random friend not already shown, and the car's slot holds that texture
 * until the next picture replaces it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using UniRx;

public class FacebookManager : MonoBehaviour 
{
	[Inject] FacebookService fb;
	[Inject] PlayerData player;
	[Inject] UIState uiState;
	[Inject] LocalizationService loc;
	[Inject] CloudSaveManager cloudSaveManager;
	[Inject] PlayerXpRunner playerXp;

	public GameObject FacebookLoginButton;
	public GameObject PopulationButton;

	public Text CurrentPopulationAmount;
	public Text CurrentProfitBoostAmount;
	public Text HUDPopulationAmount;

	public GameObject SocialCar1;
	public GameObject SocialCar2;

	public ReactiveProperty<string> LoginButtonClickedFrom = new ReactiveProperty<string>();
	Texture2D m_profilePicTex1;
	Texture2D m_profilePicTex2;
	/// <summary>
	/// Friend IDs shown on car 0 and car 1. They stay empty until a picture is chosen, and both are
	/// excluded when a new one is picked.
	/// </summary>
	List<string> m_currentSocialCarIDs = new List<string>() {string.Empty, string.Empty};
	private static readonly System.Random random = new System.Random();

	void Start () 
	{
		fb.IsLoggedToFacebook.Subscribe (logged => {
				FacebookLoginButton.SetActive (!logged);
				PopulationButton.SetActive (logged);
			}).AddTo (this);

		player.FriendsInvited
			.SubscribeToText (CurrentPopulationAmount)
			.AddTo (this);

		fb.CurrentProfitBonus
			.Select (bonus => {
				// The bonus is a multiplier, so 1.25 becomes 0.25, which the percent format shows
				// as "25%".
				return bonus - 1.0f;
			})
			.Select(bonusPercentage => bonusPercentage.ToString("0.##%"))
			.SubscribeToText(CurrentProfitBoostAmount)
			.AddTo(this);

		player.FriendsInvited
			.SubscribeToText (HUDPopulationAmount)
			.AddTo (this);

		// Count notifications start with the current count, so this fires at once. Car 1 shows
		// when logged in with at least one friend in the city, and the frame delay applies to
		// hiding as well.
		fb.IsLoggedToFacebook
			.CombineLatest(fb.FriendsInTheCity.ObserveCountChanged(true), (logged, count) => 
			{
				if (count <= 0) return false;
				else return logged;
			})
			.DelayFrame(5)
			.Subscribe(showCar1 => SocialCar1.SetActive(showCar1))
			.AddTo(this);

		// Car 2 needs at least two friends and changes 150 frames after the state does, well after
		// car 1.
		fb.IsLoggedToFacebook
			.CombineLatest(fb.FriendsInTheCity.ObserveCountChanged(true), (logged, count) => 
			{
				if (count <= 1) return false;
				else return logged;
			})
			.DelayFrame(150)
			.Subscribe(showCar2 => SocialCar2.SetActive(showCar2))
			.AddTo(this);

		// The latest click source listens to the login state, so the menu opens once login
		// succeeds, not at the moment of the click.
		LoginButtonClickedFrom.Select(_ => fb.IsLoggedToFacebook).Switch()
			.Where (logged => logged)
			.Subscribe (_ => {
				// Any other source opens no menu.
				if (LoginButtonClickedFrom.Value == "CloudSync")
				{
					uiState.MenuOpen.Value = Menu.CloudSyncPopup;
					AutoCloudSyncOnConnect();
				}
			else if (LoginButtonClickedFrom.Value == "MailboxPopup")
				{
					uiState.MenuOpen.Value = Menu.MailboxPopup;
				}
				else if (LoginButtonClickedFrom.Value == "Population")
				{
					uiState.MenuOpen.Value = Menu.Population;
					CheckCloudSyncOnConnect();
				}
			}).AddTo (this);
	}

	private void CheckCloudSyncOnConnect()
	{
		CloudSaveManager saveLoadManager = cloudSaveManager;
		PlayerData pd = player;

		CloudSaveManager.TimeOffsetAdjuster PlayerData_CloudSaveOffsetAdjuster = (serverData, localData) => PlayerData.CloudSaveOffsetAdjuster(serverData, localData);

		// A save-file version error shows the force-update dialog, and every other error is
		// dropped, so the check ends silently. A save whose originator differs from this player's
		// sets the conflict flag.
		saveLoadManager.GetCloudSavedGame(pd, PlayerData_CloudSaveOffsetAdjuster)
			.CatchIgnore((SaveFileVersionException dve) => {
				cloudSaveManager.ShowForceUpdateDialog();
			})
			.CatchIgnore((System.Exception e2) => {})
			.Subscribe(cloudSave =>
			{
				if (cloudSave.originatorId != player.originatorId)
				{
					player.CloudSyncConflict.Value = true;
				}
			})
			.AddTo(this);
	}

	/// <summary>
	/// Another install's save without newer local progress here is taken over and the scene reloads
	/// with it; newer local progress is flagged as a conflict.
	/// </summary>
	private void AutoCloudSyncOnConnect()
	{
		cloudSaveManager.AutoCloudSync(player, playerXp.LevelOf, PlayerData.CloudSaveOffsetAdjuster, () => {})
			.CatchIgnore((System.Exception e) => {})
			.Subscribe(result => {
				if (result == AutoSyncResult.AUTOSYNCED_FROM_CLOUD) cloudSaveManager.reloadScene.Value = true;
				else if (result == AutoSyncResult.LOCAL_PROGRESS_CONFLICT) player.CloudSyncConflict.Value = true;
			})
			.AddTo(this);
	}

	public void SetLoginButtonClicked(string button)
	{
		LoginButtonClickedFrom.Value = button;
	}

	public void Login()
	{
		fb.Login ("LoginButton");
	}

	public void Logout()
	{
		fb.Logout ();
	}

	public void Apprequest()
	{
		string message = loc.Text("CODE.Facebook.AddedFriendToCity.Text");
		string title = loc.Text("FacebookConnectPopup.title.Text");
		fb.SendAppRequestFriendSelector (message, title);
	}

	public void ChangeProfilePic(Image im, int carIndex)
	{
		// The chosen ID may be empty or unknown, so a picture loads only for IDs that FBPlayers
		// holds.
		string id = GetRandomNewFBIDForCar(carIndex);
		Debuggable.debug(this, "got fbID " + id);

		if (player.FBPlayers.ContainsKey(id))
		{
			LoadProfilePictureForID(id, im, carIndex == 0 ? m_profilePicTex1 : m_profilePicTex2, carIndex);
		}
	}

	private string GetRandomNewFBIDForCar(int carIndex)
	{
		if (carIndex > m_currentSocialCarIDs.Count)
		{
			return string.Empty;
		}

		List<string> temp = new List<string>();
		// Friends on either car are excluded. With friends A, B and C and the cars on A and empty,
		// r picks from B and C. With none left, the car keeps its current ID.
		temp.AddRange(fb.FriendsInTheCity.Except(m_currentSocialCarIDs));
		if (temp.Count > 0)
		{
			int r = random.Next(0, temp.Count);
			var id = temp[r];
			m_currentSocialCarIDs[carIndex] = id;
		}
		return m_currentSocialCarIDs[carIndex];
	}

	void LoadProfilePictureForID(string id, Image im, Texture2D tex, int carIndex)
	{
		// An earlier texture for the car is destroyed first and the new one loads on the next
		// frame, since Unity destroys objects at the end of the frame.
		if (tex != null) 
		{
			DestroyTextureAndLoadNextFrame(id, im, tex, carIndex);
		}
		else 
		{
			LoadProfilePicture(id, im, carIndex);
		}
	}

	private void LoadProfilePicture(string id, Image im, int carIndex)
	{
		var tex = SaveLoad.LoadPNGAsTexture2D(id + ".png", 120, 120);
		// The car's slot keeps the texture, so the next picture for the car destroys it.
		if (carIndex == 0) m_profilePicTex1 = tex; else m_profilePicTex2 = tex;
		// Only a 120 by 120 texture becomes the sprite. Otherwise the image keeps its old sprite,
		// though the slot still holds the new texture.
		if (tex != null && tex.height == 120 && tex.width == 120)
		{
			im.sprite = Sprite.Create (tex, new Rect (0, 0, 120, 120), new Vector2 (0.5f, 0.5f));
		}
	}

	private void DestroyTextureAndLoadNextFrame(string id, Image im, Texture2D tex, int carIndex)
	{
		Destroy (tex);

		Observable.NextFrame()
			.Subscribe(_ => 
			{
				LoadProfilePicture(id, im, carIndex);
			}).AddTo(this);
	}
}
