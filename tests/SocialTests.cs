using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using Area730.Notifications;
using Big;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SocialTests {
	/// <summary>The scene's part: every unset UI field of the screen gets a stand-in object.</summary>
	static T Screen<T>(GameFixture game, Action<T> setup = null) where T : MonoBehaviour {
		return game.Screen<T>(s => {
			if (setup != null) setup(s);
			foreach (var f in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance).Where(f => f.GetValue(s) == null)) {
				if (f.FieldType == typeof(GameObject)) f.SetValue(s, new GameObject(f.Name));
				else if (f.FieldType == typeof(Transform)) f.SetValue(s, new GameObject(f.Name).transform);
				else if (typeof(Component).IsAssignableFrom(f.FieldType)) f.SetValue(s, new GameObject(f.Name).AddComponent(f.FieldType));
			}
		});
	}

	static GameObject Row<T>(Action<T, Text> setText) where T : Component {
		var go = new GameObject(typeof(T).Name);
		go.AddComponent<Button>();
		setText(go.AddComponent<T>(), go.AddComponent<Text>());
		return go;
	}

	static GiftingManager Mailbox(GameFixture game) {
		var mailbox = Screen<GiftingManager>(game, m => {
			m.ReceiveGiftListItem = Row<GiftMenuItem>((r, t) => r.FromText = t);
			m.DeveloperGift = Row<GiftMenuItem>((r, t) => r.FromText = t);
			m.SendGiftListItem = Row<SendGiftMenuItem>((r, t) => r.NameText = t);
		});
		game.Frames(1);
		return mailbox;
	}

	static T Await<T>(IObservable<T> source) {
		var done = false;
		var value = default(T);
		Exception error = null;
		UniRx.Observable.Subscribe(source, v => value = v, e => { error = e; done = true; }, () => done = true);
		for (var i = 0; i < 100 && !done; i++) PlayerLoop.RunRealTime(0.05);
		if (error != null) throw error;
		Assert.True(done, "no answer from the cloud");
		return value;
	}

	static List<string> Events(Action act) {
		var log = new List<string>();
		Application.LogCallback onLog = (text, stack, type) => { if (text.StartsWith("[Firebase] LogEvent ")) log.Add(text); };
		Application.logMessageReceived += onLog;
		try { act(); } finally { Application.logMessageReceived -= onLog; }
		return log;
	}

	static void Resume(GameFixture game, TimeSpan away) {
		PlayerLoop.Pause(true);
		game.Skip(away);
		PlayerLoop.Pause(false);
		game.Frames(2);
	}

	// Job 30
	[Fact]
	public void PauseAndQuitSaveAndTheNextStartRestores() {
		using (var game = new GameFixture()) {
			var player = game.Get<PlayerData>();
			player.Gems.Value = 77;
			PlayerLoop.Pause(true);
			var saved = (PlayerData)game.Get<SaveLoad>().Load();
			Assert.Equal(77, saved.Gems.Value);
			Assert.Equal("pause", saved.LastSavedBy);
			PlayerLoop.Pause(false);
			player.Gems.Value = 78;
			using (var again = game.Restart()) {
				var restored = again.Get<PlayerData>();
				Assert.Equal(78, restored.Gems.Value);
				Assert.Equal("quit", restored.LastSavedBy);
				Assert.Equal(player.originatorId, restored.originatorId);
				Assert.Equal(2, restored.SessionNumber.Value);
			}
		}
	}

	[Fact]
	public void SaveRoundTripKeepsBigNumbersAndLotsAndFallsBackToDefaults() {
		var folder = Path.Combine(Path.GetTempPath(), "program-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		File.WriteAllText(Path.Combine(folder, SaveLoad.SAVE_FILE), "not a save");
		using (var game = new GameFixture(folder)) {
			var player = game.Get<PlayerData>();
			Assert.Equal(BigDouble.ZERO, player.Money.Value);
			Assert.Equal(game.Get<GameSettings>().NormalSuitcaseInitialCoinCost, player.SuitcasePrice.Value);
			Assert.Equal(-1, player.DailyGiftClaimedDay.Value);
			Assert.Equal(1, player.SessionNumber.Value);
		}
		using (var game = new GameFixture()) {
			var player = game.Get<PlayerData>();
			var saveLoad = game.Get<SaveLoad>();
			player.Money.Value = BigDouble.create(1.5, 400);
			player.SuitcasePrice.Value = 250;
			player.CityState[1].ConstructionLevel.Value = 7;
			player.CityState[1].ErectedTimes.Value = 1;
			player.FBPlayers["100002"] = new FBPlayer("100002", "Alice Parker", true) { GiftTimeStamp = 42 };
			player.PurchasedIAPBundleIDs.Add("bundle_starter");
			saveLoad.Save(player, "test");
			var loaded = (PlayerData)saveLoad.Load();
			Assert.Equal(BigDouble.create(1.5, 400), loaded.Money.Value);
			Assert.Equal((BigDouble)250, loaded.SuitcasePrice.Value);
			Assert.Equal(7, loaded.CityState[1].ConstructionLevel.Value);
			Assert.Equal(player.CityState.Count, loaded.CityState.Count);
			Assert.Equal(42, loaded.FBPlayers["100002"].GiftTimeStamp);
			Assert.Equal(new[] { "bundle_starter" }, loaded.PurchasedIAPBundleIDs);
		}
	}

	// Job 31
	[Fact]
	public void CloudSaveUploadsAndAutoSyncsAnotherDevicesProgress() {
		var server = new CloudSaveServer();
		server.Start();
		try {
			using (var game = new GameFixture()) {
				var settings = game.Get<GameSettings>();
				var cloud = game.Get<CloudSaveManager>();
				var saveLoad = game.Get<SaveLoad>();
				var player = game.Get<PlayerData>();
				settings.CloudSyncUrl = server.Url;
				game.Get<FacebookService>().Login("test");
				Assert.Equal(HttpStatusCode.OK, Await(cloud.SaveToCloud(player)));
				Assert.Contains(player.originatorId, server.GetEnvelope(settings.FacebookAppId, "100001"));
				var tablet = (PlayerData)saveLoad.JSONToBaseData(saveLoad.BaseDataToJSON(player));
				tablet.originatorId = "tablet";
				tablet.Money.Value = 5000;
				server.PutEnvelope(settings.FacebookAppId, "100001", cloud.BaseDataToCloudJSON(tablet).ToString());
				var result = Await(cloud.AutoCloudSync(player, p => 1, PlayerData.CloudSaveOffsetAdjuster, () => { }));
				Assert.Equal(AutoSyncResult.AUTOSYNCED_FROM_CLOUD, result);
				var onDisk = (PlayerData)saveLoad.Load();
				Assert.Equal((BigDouble)5000, onDisk.Money.Value);
				Assert.Equal("select_cloud_progress_auto_init", onDisk.LastSavedBy);
			}
		} finally {
			server.Stop();
		}
	}

	[Fact]
	public void CloudConflictKeepsLocalProgressAndATooNewSaveAsksForAnUpdate() {
		var server = new CloudSaveServer();
		server.Start();
		MNPopup.Shown.Clear();
		try {
			using (var game = new GameFixture()) {
				var settings = game.Get<GameSettings>();
				var cloud = game.Get<CloudSaveManager>();
				var saveLoad = game.Get<SaveLoad>();
				var player = game.Get<PlayerData>();
				settings.CloudSyncUrl = server.Url;
				var tablet = (PlayerData)saveLoad.JSONToBaseData(saveLoad.BaseDataToJSON(player));
				tablet.originatorId = "tablet";
				server.PutEnvelope(settings.FacebookAppId, "100001", cloud.BaseDataToCloudJSON(tablet).ToString());
				var facebook = Screen<FacebookManager>(game);
				game.Frames(1);
				facebook.SetLoginButtonClicked("Population");
				facebook.Login();
				for (var i = 0; i < 100 && !player.CloudSyncConflict.Value; i++) PlayerLoop.RunRealTime(0.05);
				Assert.True(player.CloudSyncConflict.Value);
				Assert.Equal(Menu.Population, game.Get<UIState>().MenuOpen.Value);
				CloudSaveManager.PlayerLevelDelegate level = p => 1;
				Assert.Equal(AutoSyncResult.LOCAL_PROGRESS_CONFLICT, Await(cloud.AutoCloudSync(player, level, PlayerData.CloudSaveOffsetAdjuster, () => { })));
				Await(cloud.SaveToCloud(player));
				Assert.Equal(AutoSyncResult.WONT_UPDATE, Await(cloud.AutoCloudSync(player, level, PlayerData.CloudSaveOffsetAdjuster, () => { })));
				tablet.SaveFileVersion = 6;
				server.PutEnvelope(settings.FacebookAppId, "100001", cloud.BaseDataToCloudJSON(tablet).ToString());
				var told = false;
				Await(cloud.AutoCloudSync(player, level, PlayerData.CloudSaveOffsetAdjuster, () => told = true));
				Assert.True(told);
				var dialog = MNPopup.Shown.Single();
				Assert.Equal("Update needed", dialog.title);
				dialog.Press("Update");
				Assert.Equal(settings.AndroidUpdateUrl, Application.OpenedURLs.Last());
			}
		} finally {
			server.Stop();
			MNPopup.Shown.Clear();
		}
	}

	// Job 32
	[Fact]
	public void FacebookLoginBringsFriendsIntoTheCityAndTheirBonusIntoProfit() {
		using (var game = new GameFixture()) {
			var facebook = Screen<FacebookManager>(game, f => { f.SocialCar1 = new GameObject("Car1"); f.SocialCar1.SetActive(false); });
			var lot = game.Get<GameService>().EconomyRunners[0];
			lot.myState.ConstructionLevel.Value = 20;
			game.Frames(1);
			var profit = lot.currentRoundProfit.Value.ToDouble();
			facebook.SetLoginButtonClicked("MailboxPopup");
			facebook.Login();
			game.Frames(6);
			Assert.False(facebook.FacebookLoginButton.activeSelf);
			Assert.True(facebook.PopulationButton.activeSelf);
			Assert.Equal("2", facebook.CurrentPopulationAmount.text);
			Assert.Equal("10%", facebook.CurrentProfitBoostAmount.text);
			Assert.Equal(Math.Round(profit * 1.1), lot.currentRoundProfit.Value.ToDouble());
			Assert.Equal(Menu.MailboxPopup, game.Get<UIState>().MenuOpen.Value);
			Assert.True(facebook.SocialCar1.activeSelf);
			var picture = GameFixture.UI<Image>();
			facebook.ChangeProfilePic(picture, 0);
			Assert.NotNull(picture.sprite);
			facebook.Apprequest();
			Assert.Equal(new[] { "100004", "100005" }, FB.SentRequests.Single().To);
			facebook.Logout();
			game.Frames(6);
			Assert.True(facebook.FacebookLoginButton.activeSelf);
			Assert.Equal(profit, lot.currentRoundProfit.Value.ToDouble(), 4);
			Assert.False(facebook.SocialCar1.activeSelf);
		}
	}

	// Job 33
	[Fact]
	public void OpeningAllGiftsRewardsThemAndGiftsTheFriendsBack() {
		using (var game = new GameFixture()) {
			var mailbox = Mailbox(game);
			var gifting = game.Get<GiftingService>();
			var facebook = game.Get<FacebookService>();
			var player = game.Get<PlayerData>();
			facebook.Login("test");
			game.Frames(1);
			Assert.Equal(3, gifting.ReceiveItems.Count);
			Assert.Equal("3", mailbox.GiftButtonCounter.text);
			Assert.Equal(2, gifting.SendItems.Count);
			mailbox.OpenAllGifts();
			game.Seconds(2);
			Assert.Empty(gifting.ReceiveItems);
			Assert.Equal(3, player.LifeTimeGiftsOpened);
			Assert.Equal(new[] { "dev_1" }, player.DevGiftsOpened);
			facebook.GetAllRequests();
			Assert.Empty(facebook.GetGifts());
			var back = FB.SentRequests.Single();
			Assert.Equal("gift", back.Data);
			Assert.Equal(new[] { "100002", "100003" }, back.To);
			Assert.Empty(gifting.SendItems);
			Assert.True(player.FBPlayers["100002"].GiftTimeStamp > 0);
			Assert.False(gifting.BlockingState.Value);
			Assert.True(mailbox.NoNewMailItem.activeSelf);
		}
	}

	[Fact]
	public void SendingToAllStartsTheCooldownAndTheDailyReminderOpensTheSendTab() {
		using (var game = new GameFixture()) {
			var mailbox = Mailbox(game);
			var gifting = game.Get<GiftingService>();
			var player = game.Get<PlayerData>();
			var menu = game.Get<UIState>().MenuOpen;
			game.Get<GameSettings>().GiftSendCooldown = 3600;
			game.Get<FacebookService>().Login("test");
			game.Frames(1);
			var notes = new List<string>();
			UniRx.Observable.Subscribe(game.Get<UIState>().Notifications, notes.Add);
			mailbox.SendGiftAllFriends();
			game.Frames(1);
			Assert.Equal(new[] { "100002", "100003" }, FB.SentRequests.Single().To);
			Assert.Contains("You sent a free gift!", notes);
			Assert.Empty(gifting.SendItems);
			Assert.Equal(2, player.LifeTimeGiftsSent);
			Resume(game, TimeSpan.FromMinutes(10));
			Assert.Equal(Menu.None, menu.Value);
			Assert.Empty(gifting.SendItems);
			Resume(game, TimeSpan.FromHours(1));
			Assert.Equal(Menu.MailboxPopup, menu.Value);
			Assert.True(mailbox.SendboxToggle.isOn);
			Assert.False(mailbox.InboxToggle.isOn);
			Assert.Equal(2, gifting.SendItems.Count);
		}
	}

	[Fact]
	public void GiftDrawsCoverEveryGiftButSuitcases() {
		using (var game = new GameFixture()) {
			var gifting = game.Get<GiftingService>();
			var drawn = Enumerable.Range(0, 3000).Select(_ => gifting.RandomizeGift().reward.Type).ToList();
			Assert.DoesNotContain(RewardType.addToSuitcases, drawn);
			Assert.Equal(new[] { RewardType.addToExp, RewardType.addToGems, RewardType.multiplyCoins, RewardType.multiplyLove },
				drawn.Distinct().OrderBy(t => t.ToString()));
			Assert.Equal(RewardType.multiplyCoins, drawn.GroupBy(t => t).OrderByDescending(g => g.Count()).First().Key);
		}
	}

	// Job 34
	[Fact]
	public void NotificationsAreScheduledOnlyOnceThePlayerAllowsThem() {
		AndroidNotifications.Scheduled.Clear();
		using (var game = new GameFixture()) {
			var notifications = game.Get<NotificationService>();
			var messages = new List<Message> { new Message(TimeSpan.FromHours(1), "Profits are waiting"), new Message(TimeSpan.FromHours(8), "Your city misses you") };
			notifications.SetLocalNotifications(messages);
			Assert.Empty(AndroidNotifications.Scheduled);
			notifications.RequestPermissionForNotifications();
			notifications.SetLocalNotifications(messages);
			Assert.Equal(new[] { 0, 1 }, AndroidNotifications.Scheduled.Select(n => n.Id));
			Assert.Equal(TimeSpan.FromHours(8), AndroidNotifications.Scheduled[1].Delay);
			Assert.Equal("Your city misses you", AndroidNotifications.Scheduled[1].Body);
			notifications.CancelLocalNotifications();
			Assert.Empty(AndroidNotifications.Scheduled);
		}
	}

	// Job 35
	[Fact]
	public void ResumingFromALinkReportsItsUrl() {
		using (var game = new GameFixture()) {
			const string url = "https://example.com/city?gift=1";
			FB.AppLinkUrl = url;
			var events = Events(() => Resume(game, TimeSpan.FromSeconds(1)));
			Assert.Equal(url, game.Get<DeeplinkWatcher>().LaunchUrls.Value);
			Assert.Contains(events, e => e.StartsWith("[Firebase] LogEvent Deeplink Url=" + url + ","));
		}
	}

	// Job 36
	[Fact]
	public void OfflineStartKeepsTheStoreAndMailboxClosedUntilOnline() {
		Application.internetReachability = NetworkReachability.NotReachable;
		UnityIAPs.Instance = null;
		try {
			using (var game = new GameFixture()) {
				var mailbox = Mailbox(game);
				var iaps = game.Get<IAPService>();
				game.Seconds(1.5f);
				Assert.Null(UnityIAPs.Instance);
				Assert.False(iaps.ProductDataFetched.Value);
				Assert.True(mailbox.NoConnection.activeSelf);
				Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
				game.Seconds(1.5f);
				Assert.True(iaps.ProductDataFetched.Value);
				Assert.False(mailbox.NoConnection.activeSelf);
			}
		} finally {
			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		}
	}

	// Job 37
	[Fact]
	public void ANewSessionReportsTheTimeAway() {
		using (var game = new GameFixture()) {
			var events = Events(() => Resume(game, TimeSpan.FromHours(36)));
			var session = events.Single(e => e.StartsWith("[Firebase] LogEvent Session_Started "));
			Assert.Contains("LastSavedBy=pause", session);
			Assert.Contains("DaysSinceLastSession=1,", session);
			Assert.Contains("HoursSinceLastSession=36,", session);
			Assert.Contains("Session_Number=2", session);

			GameFixture again = null;
			events = Events(() => again = game.Restart());
			using (again) {
				Assert.Contains("Session_Number=3", events.Single(e => e.StartsWith("[Firebase] LogEvent Session_Started ")));
			}
		}
	}
}
