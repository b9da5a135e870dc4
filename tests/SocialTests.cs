/*
 * Covers saving across pause, quit and restart, cloud saves through a local CloudSaveServer, and
 * Facebook login with friends, profit boost and profile cars. It also covers mailbox gifting,
 * background reminders, deeplinks, offline behaviour and Firebase session events. Screen fills a
 * component's unset public UI fields, and Mailbox wires row templates into a GiftingManager.
 * WithCloud points GameSettings.CloudSyncUrl at a fresh server and clears MNPopup.Shown around the
 * test. CloudSaveOfAnotherInstall uploads a changed copy of the current save. Events captures
 * Firebase log lines, and Resume pauses, skips time and resumes so the game sees time away.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
		// setup runs first, so fields it sets are kept. Afterwards each public instance field
		// still null receives a new GameObject named after the field, that object's transform, or
		// a new component of the field's type on its own object. Fields of other types are left
		// unset.
		return game.Screen<T>(s => {
			if (setup != null) setup(s);
			foreach (var f in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance).Where(f => f.GetValue(s) == null)) {
				if (f.FieldType == typeof(GameObject)) f.SetValue(s, new GameObject(f.Name));
				else if (f.FieldType == typeof(Transform)) f.SetValue(s, new GameObject(f.Name).transform);
				else if (typeof(Component).IsAssignableFrom(f.FieldType)) f.SetValue(s, new GameObject(f.Name).AddComponent(f.FieldType));
			}
		});
	}

	/// <summary>
	/// Each row template puts a Button, the row component T and a Text on one GameObject. setText
	/// wires that Text into the row's text field.
	/// </summary>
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
		// One frame lets the mailbox start before the test uses it.
		game.Frames(1);
		return mailbox;
	}

	static void Until(Func<bool> done) {
		// Polls for at most 100 steps of 0.05 s of real time, five seconds in all, and then fails
		// with a message if done never turned true.
		for (var i = 0; i < 100 && !done(); i++) PlayerLoop.RunRealTime(0.05);
		Assert.True(done(), "no answer from the cloud");
	}

	/// <summary>A game whose cloud saves go to a cloud-save stand-in of its own.</summary>
	static void WithCloud(Action<GameFixture, CloudSaveServer> test) {
		// Each test gets its own server. It is stopped and MNPopup.Shown cleared in finally, so a
		// failing test leaves neither a running server nor a shown popup behind.
		var server = new CloudSaveServer();
		server.Start();
		MNPopup.Shown.Clear();
		try {
			using (var game = new GameFixture()) {
				game.Get<GameSettings>().CloudSyncUrl = server.Url;
				test(game, server);
			}
		} finally {
			server.Stop();
			MNPopup.Shown.Clear();
		}
	}

	/// <summary>The player's save as another install uploaded it, changed.</summary>
	static void CloudSaveOfAnotherInstall(GameFixture game, CloudSaveServer server, Action<PlayerData> change) {
		var saveLoad = game.Get<SaveLoad>();
		// A round trip through BaseDataToJSON and JSONToBaseData gives a separate copy of the
		// current player, so change edits the copy and not the live data. Its originatorId becomes
		// tablet.
		var tablet = (PlayerData)saveLoad.JSONToBaseData(saveLoad.BaseDataToJSON(game.Get<PlayerData>()));
		tablet.originatorId = "tablet";
		change(tablet);
		// The envelope is stored under the Facebook app id and user 100001, the user whose
		// envelope the login tests wait for.
		server.PutEnvelope(game.Get<GameSettings>().FacebookAppId, "100001", game.Get<CloudSaveManager>().BaseDataToCloudJSON(tablet).ToString());
	}

	static List<string> Events(Action act) {
		var log = new List<string>();
		// Only lines with the Firebase prefix are kept, and the handler is removed in finally even
		// when act throws.
		Application.LogCallback onLog = (text, stack, type) => { if (text.StartsWith("[Firebase] ")) log.Add(text); };
		Application.logMessageReceived += onLog;
		try { act(); } finally { Application.logMessageReceived -= onLog; }
		return log;
	}

	static void Resume(GameFixture game, TimeSpan away) {
		// The skip happens while paused, so it counts as time away; the two frames after resuming
		// let the game react.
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
			// Pausing saves at once and marks the save with pause.
			PlayerLoop.Pause(true);
			var saved = (PlayerData)game.Get<SaveLoad>().Load();
			Assert.Equal(77, saved.Gems.Value);
			Assert.Equal("pause", saved.LastSavedBy);
			PlayerLoop.Pause(false);
			player.Gems.Value = 78;
			// The change made after the pause reaches the restarted game marked quit, so shutting
			// down saves again. The originator id carries over, and the session number becomes 2.
			using (var again = game.Restart()) {
				var restored = again.Get<PlayerData>();
				Assert.Equal(78, restored.Gems.Value);
				Assert.Equal("quit", restored.LastSavedBy);
				Assert.Equal(player.originatorId, restored.originatorId);
				Assert.Equal(2, restored.SessionNumber.Value);
			}
		}
	}

	// Job 31
	[Fact]
	public void PauseUploadsAndALoginFromTheCloudSyncPopupReloadsAnotherInstallsNewerSave() {
		WithCloud((game, server) => {
			var settings = game.Get<GameSettings>();
			var id = game.Get<PlayerData>().originatorId;
			var facebook = Screen<FacebookManager>(game);
			game.Frames(1);
			// Logging in and pausing uploads the save. Until waits for user 100001's envelope,
			// which must carry this install's originator id.
			facebook.Login();
			PlayerLoop.Pause(true);
			Until(() => server.GetEnvelope(settings.FacebookAppId, "100001") != null);
			Assert.Contains(id, server.GetEnvelope(settings.FacebookAppId, "100001"));
			PlayerLoop.Pause(false);
			facebook.Logout();
			// After logout, another install's save with money 5000 is uploaded. A login from the
			// CloudSync button loads it and replaces the scene's container, so the test moves to
			// the new container and points it at the server again.
			CloudSaveOfAnotherInstall(game, server, tablet => tablet.Money.Value = 5000);
			facebook.SetLoginButtonClicked("CloudSync");
			facebook.Login();
			Until(() => MainScene.Context.Container != game.Container);
			game.Container = MainScene.Context.Container;
			game.Get<GameSettings>().CloudSyncUrl = server.Url;
			var synced = game.Get<PlayerData>();
			Assert.Equal((BigDouble)5000, synced.Money.Value);
			// The loaded save keeps this install's originator id rather than tablet, and the next
			// pause writes the 5000 to disk.
			Assert.Equal(id, synced.originatorId);
			PlayerLoop.Pause(true);
			var onDisk = (PlayerData)game.Get<SaveLoad>().Load();
			Assert.Equal((BigDouble)5000, onDisk.Money.Value);
			Assert.Equal("pause", onDisk.LastSavedBy);
		});
	}

	[Fact]
	public void NewerLocalProgressIsAConflictAndATooNewCloudSaveAsksForAnUpdateOnce() {
		WithCloud((game, server) => {
			var player = game.Get<PlayerData>();
			// The pause and resume save 777 locally, so the later cloud save with 5000 conflicts
			// instead of replacing it. The CloudSync popup opens, the container is unchanged and
			// the disk still holds 777.
			player.Money.Value = 777;
			PlayerLoop.Pause(true);
			PlayerLoop.Pause(false);
			CloudSaveOfAnotherInstall(game, server, tablet => tablet.Money.Value = 5000);
			var facebook = Screen<FacebookManager>(game);
			game.Frames(1);
			facebook.SetLoginButtonClicked("CloudSync");
			facebook.Login();
			Until(() => player.CloudSyncConflict.Value);
			Assert.Equal(Menu.CloudSyncPopup, game.Get<UIState>().MenuOpen.Value);
			Assert.Same(game.Container, MainScene.Context.Container);
			Assert.Equal((BigDouble)777, ((PlayerData)game.Get<SaveLoad>().Load()).Money.Value);
			facebook.Logout();
			// A cloud save with SaveFileVersion 6 makes the next login show an Update needed
			// dialog whose Update button opens AndroidUpdateUrl. The half second of real time
			// before Single would let a second dialog appear and fail the test.
			CloudSaveOfAnotherInstall(game, server, tablet => tablet.SaveFileVersion = 6);
			facebook.Login();
			Until(() => MNPopup.Shown.Count > 0);
			PlayerLoop.RunRealTime(0.5);
			var dialog = MNPopup.Shown.Single();
			Assert.Equal("Update needed", dialog.title);
			dialog.Press("Update");
			Assert.Equal(game.Get<GameSettings>().AndroidUpdateUrl, Application.OpenedURLs.Last());
		});
	}

	// Job 32
	[Fact]
	public void FacebookLoginBringsFriendsIntoTheCityAndTheirBonusIntoProfit() {
		using (var game = new GameFixture()) {
			var pictures = new[] { GameFixture.UI<Image>("Car1"), GameFixture.UI<Image>("Car2") };
			var facebook = Screen<FacebookManager>(game, f => {
				f.SocialCar1 = pictures[0].gameObject;
				f.SocialCar2 = pictures[1].gameObject;
				// Each picture starts inactive and gets a SocialCarProfilePic bound to the manager
				// with car index 0 or 1, so the test can watch the cars appear.
				for (var i = 0; i < 2; i++) {
					pictures[i].gameObject.SetActive(false);
					var car = pictures[i].gameObject.AddComponent<SocialCarProfilePic>();
					car.Facebook = f;
					car.ProfilePic = pictures[i];
					car.CarIndex = i;
				}
			});
			var lot = game.Get<GameService>().EconomyRunners[0];
			lot.myState.ConstructionLevel.Value = 20;
			game.Frames(1);
			// The first lot's profit at construction level 20 is taken before login as the
			// baseline.
			var profit = lot.currentRoundProfit.Value.ToDouble();
			facebook.SetLoginButtonClicked("MailboxPopup");
			// Two friends give population 2 and a 10% boost, so profit becomes round(profit ×
			// 1.1), for example 250 becomes 275. The MailboxPopup button name makes the login open
			// the mailbox.
			facebook.Login();
			game.Frames(6);
			Assert.False(facebook.FacebookLoginButton.activeSelf);
			Assert.True(facebook.PopulationButton.activeSelf);
			Assert.Equal("2", facebook.CurrentPopulationAmount.text);
			Assert.Equal("10%", facebook.CurrentProfitBoostAmount.text);
			Assert.Equal(Math.Round(profit * 1.1), lot.currentRoundProfit.Value.ToDouble());
			Assert.Equal(Menu.MailboxPopup, game.Get<UIState>().MenuOpen.Value);
			Assert.True(facebook.SocialCar1.activeSelf);
			Assert.NotNull(pictures[0].sprite);
			var firstTexture = GameFixture.Field<Texture2D>(facebook, "m_profilePicTex1");
			Assert.True(firstTexture != null);
			// The second car shows only after 150 more frames, later than the first.
			game.Frames(150);
			Assert.True(facebook.SocialCar2.activeSelf);
			Assert.NotNull(pictures[1].sprite);
			facebook.Apprequest();
			Assert.Equal(new[] { "100004", "100005" }, FB.SentRequests.Single().To);
			// Logging out removes the boost, restoring the baseline to four decimals, and hides
			// the first car.
			facebook.Logout();
			game.Frames(6);
			Assert.True(facebook.FacebookLoginButton.activeSelf);
			Assert.Equal(profit, lot.currentRoundProfit.Value.ToDouble(), 4);
			Assert.False(facebook.SocialCar1.activeSelf);
			// Shown again, the car's picture replaces and destroys the old texture.
			facebook.Login();
			game.Frames(7);
			// Unity's == treats a destroyed object as null, which is how the replaced texture is
			// seen to be destroyed.
			Assert.True(firstTexture == null);
			Assert.True(GameFixture.Field<Texture2D>(facebook, "m_profilePicTex1") != null);
		}
	}

	[Fact]
	public void ALoginRunsItsHandlerOnlyForTheLatestLoginButton() {
		WithCloud((game, server) => {
			CloudSaveOfAnotherInstall(game, server, tablet => tablet.SaveFileVersion = 6);
			var facebook = Screen<FacebookManager>(game);
			game.Frames(1);
			facebook.SetLoginButtonClicked("MailboxPopup");
			// The first login is logged out before the Population login. After both logins,
			// exactly one dialog shows that only the handler of the latest SetLoginButtonClicked
			// ran.
			facebook.Login();
			facebook.Logout();
			facebook.SetLoginButtonClicked("Population");
			facebook.Login();
			Until(() => MNPopup.Shown.Count > 0);
			PlayerLoop.RunRealTime(0.5);
			Assert.Single(MNPopup.Shown);
		});
	}

	// Job 33
	[Fact]
	public void OpeningAllGiftsRewardsThemAndGiftsTheFriendsBack() {
		using (var game = new GameFixture()) {
			var mailbox = Mailbox(game);
			var gifting = game.Get<GiftingService>();
			var facebook = game.Get<FacebookService>();
			var player = game.Get<PlayerData>();
			// Login(test) fills three gifts to receive, counted on the button, and two friends to
			// send to.
			facebook.Login("test");
			game.Frames(1);
			Assert.Equal(3, gifting.ReceiveItems.Count);
			Assert.Equal("3", mailbox.GiftButtonCounter.text);
			Assert.Equal(2, gifting.SendItems.Count);
			// Over two seconds every gift is opened and rewarded, three are counted and the
			// developer gift dev_1 is recorded. Then one gift request goes back to 100002 and
			// 100003 and their gift time is stamped.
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
			// Afterwards the blocking state is released and the mailbox shows its empty item.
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
			// With a one-hour cooldown, resuming after 10 minutes shows nothing and the send list
			// stays empty. The further hour passes the cooldown, so the reminder opens the mailbox
			// on the send tab with both friends listed again.
			game.Get<GameSettings>().GiftSendCooldown = 3600;
			game.Get<FacebookService>().Login("test");
			game.Frames(1);
			var notes = new List<string>();
			UniRx.Observable.Subscribe(game.Get<UIState>().Notifications, notes.Add);
			// Sending to all issues one request to both friends, posts the sent notice, empties
			// the send list and adds two to the lifetime count.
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
			// Over 3000 draws, exp, gems, coin and love rewards all appear and suitcases never do,
			// with the coin multiplier drawn most often. The distinct types are sorted by name
			// because their first-seen order depends on the draws.
			var drawn = Enumerable.Range(0, 3000).Select(_ => gifting.RandomizeGift().reward.Type).ToList();
			Assert.DoesNotContain(RewardType.addToSuitcases, drawn);
			Assert.Equal(new[] { RewardType.addToExp, RewardType.addToGems, RewardType.multiplyCoins, RewardType.multiplyLove },
				drawn.Distinct().OrderBy(t => t.ToString()));
			Assert.Equal(RewardType.multiplyCoins, drawn.GroupBy(t => t).OrderByDescending(g => g.Count()).First().Key);
		}
	}

	// Job 34
	[Fact]
	public void RemindersAreScheduledInTheBackgroundOnceThePlayerAllowsThem() {
		// Scheduled is static and cleared first. A pause schedules nothing until permission is
		// requested. After that a pause schedules ids 0, 1 and 2, the second eight hours out,
		// resuming cancels them, and a restart leaves none.
		AndroidNotifications.Scheduled.Clear();
		using (var game = new GameFixture()) {
			PlayerLoop.Pause(true);
			Assert.Empty(AndroidNotifications.Scheduled);
			PlayerLoop.Pause(false);
			game.Get<NotificationService>().RequestPermissionForNotifications();
			PlayerLoop.Pause(true);
			Assert.Equal(new[] { 0, 1, 2 }, AndroidNotifications.Scheduled.Select(n => n.Id));
			Assert.Equal(TimeSpan.FromHours(8), AndroidNotifications.Scheduled[1].Delay);
			Assert.Equal("Your city misses you.", AndroidNotifications.Scheduled[1].Body);
			PlayerLoop.Pause(false);
			Assert.Empty(AndroidNotifications.Scheduled);
			using (game.Restart()) Assert.Empty(AndroidNotifications.Scheduled);
		}
	}

	// Job 35
	[Fact]
	public void ResumingFromALinkReportsItsUrl() {
		using (var game = new GameFixture()) {
			const string url = "https://example.com/city?gift=1";
			// The link is set before the resume. The watcher must expose it exactly, and the
			// Deeplink event must carry Url= with the link followed by a comma.
			FB.AppLinkUrl = url;
			var events = Events(() => Resume(game, TimeSpan.FromSeconds(1)));
			Assert.Equal(url, game.Get<DeeplinkWatcher>().LaunchUrls.Value);
			Assert.Contains(events, e => e.StartsWith("[Firebase] LogEvent Deeplink Url=" + url + ","));
		}
	}

	// Job 36
	[Fact]
	public void OfflineStartKeepsTheStoreAndMailboxClosedUntilOnline() {
		// Reachability and UnityIAPs.Instance are static. Starting offline, the store is not set
		// up and the mailbox shows no connection. Once reachable, 1.5 seconds are enough for
		// products to be fetched and the warning to go. Reachability is restored in finally.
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

	[Fact]
	public void OfflineTheLoginFailsAndSendingGiftsShowsTheConnectionError() {
		using (var game = new GameFixture()) {
			var mailbox = Mailbox(game);
			var facebook = Screen<FacebookManager>(game);
			var fb = game.Get<FacebookService>();
			var notes = new List<string>();
			UniRx.Observable.Subscribe(game.Get<UIState>().Notifications, notes.Add);
			fb.Login("test");
			game.Frames(1);
			// Offline after logging in, sending gifts posts the connection error and sends
			// nothing, and a fresh login fails with the login button still shown.
			Application.internetReachability = NetworkReachability.NotReachable;
			try {
				game.Seconds(1.5f);
				mailbox.SendGiftAllFriends();
				game.Frames(1);
				Assert.Empty(FB.SentRequests);
				Assert.Contains("Connection error. Please try again.", notes);
				fb.Logout();
				facebook.SetLoginButtonClicked("MailboxPopup");
				facebook.Login();
				game.Frames(1);
				Assert.False(fb.IsLoggedToFacebook.Value);
				Assert.True(facebook.FacebookLoginButton.activeSelf);
			} finally {
				Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			}
		}
	}

	// Job 37
	[Fact]
	public void ANewSessionReportsTheTimeAway() {
		using (var game = new GameFixture()) {
			// Resuming after 36 hours logs one Session_Started with days 1, that is 36 / 24
			// rounded down, hours 36 and session 2. It also logs a Day_Retained event, and
			// lifetime minutes stay 0 in both.
			var events = Events(() => Resume(game, TimeSpan.FromHours(36)));
			var session = events.Single(e => e.StartsWith("[Firebase] LogEvent Session_Started "));
			Assert.Contains("LastSavedBy=pause", session);
			Assert.Contains("DaysSinceLastSession=1,", session);
			Assert.Contains("HoursSinceLastSession=36,", session);
			Assert.Contains("Session_Number=2", session);
			Assert.Contains("Minutes_In_Lifetime=0,", session);
			Assert.Contains("Minutes_In_Lifetime=0,", events.Single(e => e.StartsWith("[Firebase] LogEvent Day_Retained ")));

			// With an email set, the restart logs session 3 and only whether an email exists: the
			// address itself appears in no Firebase line.
			game.Get<PlayerData>().Email.Value = "player@example.com";
			GameFixture again = null;
			events = Events(() => again = game.Restart());
			using (again) {
				Assert.Contains("Session_Number=3", events.Single(e => e.StartsWith("[Firebase] LogEvent Session_Started ")));
				Assert.Contains("[Firebase] SetUserProperty Email=True", events);
				Assert.DoesNotContain(events, e => e.Contains("player@example.com"));
			}
		}
	}
}
