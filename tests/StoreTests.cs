/*
 * Tests the ad service, per-placement frequency caps, the IAP bundle offer screen and its
 * schedule, cross-promotion and remote asset bundles. Provider picks a registered AdProvider by
 * network so tests can force the provider order through ForcedProviders. OfferItem builds an offer
 * prefab with an IAPBundleResourceManager and a child amount text, which Amount later reads back
 * from an offer area. Private fields are set through the statically imported Set, and time moves
 * with Seconds, Frames and Skip.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using static GameFixture;

public class StoreTests {
	const string Bundle1 = "com.selnevan.city.bundle1", Bundle2 = "com.selnevan.city.bundle2", Bundle3 = "com.selnevan.city.bundle3";

	static AdProvider Provider(GameFixture game, AdNetwork network) {
		// First throws if no provider with that network id is registered.
		return game.Container.ResolveAll<AdProvider>().First(p => p.GetId() == network);
	}

	static GameObject OfferItem() {
		var item = new GameObject("Offer");
		var amount = GameFixture.UI<Text>("Amount");
		amount.transform.SetParent(item.transform);
		// The amount Text is a child of the item and is wired into m_amount.
		Set(item.AddComponent<IAPBundleResourceManager>(), "m_amount", amount);
		return item;
	}

	static string Amount(GameObject area) {
		// Reads the area's first child, the first offer built into it, and returns the text of its
		// first Text component.
		return area.transform.GetChild(0).GetComponentInChildren<Text>().text;
	}

	// Job 25
	[Fact]
	public void AWatchedAdIsRecordedAndASkippedOneOpensItsPopup() {
		using (var game = new GameFixture()) {
			var ads = game.Get<AdService>();
			var player = game.Get<PlayerData>();
			var ui = game.Get<UIState>();
			game.Hud();
			// Five seconds let an ad load. A watched taxbreak ad is then recorded with its
			// placement and counted in the session.
			game.Seconds(5);
			Assert.True(ads.AdReady.Value);
			ads.ShowAd(AdPlacement.taxbreak);
			game.Seconds(0.5f);
			var watched = Assert.Single(player.AdsWatched);
			Assert.Equal(AdPlacement.taxbreak, watched.placement);
			Assert.Equal(1, player.AdsInSession);

			// Forcing the Vintra provider and cancelling its next challenge makes the dailydouble
			// ad end as Skipped. That opens the skip popup and records no new ad.
			ads.ForcedProviders.Value = new List<AdProvider> { Provider(game, AdNetwork.Vintra) };
			game.Seconds(0.5f);
			VisualPlay.Challenges.Instance.CancelNextChallenge = true;
			ads.ShowAd(AdPlacement.dailydouble);
			game.Seconds(0.5f);
			Assert.Equal(AdService.V2PShowResult.Skipped, ads.AdResults.Value.result);
			Assert.Equal(Menu.AdSkipped, ui.MenuOpen.Value);
			Assert.Single(player.AdsWatched);
		}
	}

	[Fact]
	public void AdsFallBackToTheNextNetworkAndFailWhenNoneHasOne() {
		using (var game = new GameFixture()) {
			var ads = game.Get<AdService>();
			var vungle = Provider(game, AdNetwork.Vungle); // never has an ad in this build
			// Vungle comes first and ChartBoost second, so showing an ad falls through to
			// ChartBoost, which finishes. With Vungle alone the result is Failed with network
			// None, and only the finished ad is recorded.
			ads.ForcedProviders.Value = new List<AdProvider> { vungle, Provider(game, AdNetwork.ChartBoost) };
			game.Seconds(4.5f);
			ads.ShowAd(AdPlacement.taxbreak);
			game.Seconds(0.5f);
			Assert.Equal(AdNetwork.ChartBoost, ads.AdResults.Value.network);
			Assert.Equal(AdService.V2PShowResult.Finished, ads.AdResults.Value.result);

			ads.ForcedProviders.Value = new List<AdProvider> { vungle };
			ads.ShowAd(AdPlacement.taxbreak);
			game.Seconds(0.5f);
			Assert.Equal(AdNetwork.None, ads.AdResults.Value.network);
			Assert.Equal(AdService.V2PShowResult.Failed, ads.AdResults.Value.result);
			Assert.Single(game.Get<PlayerData>().AdsWatched);
		}
	}

	[Fact]
	public void FrequencyCapsKeepACooldownAndADailyCapPerPlacement() {
		using (var game = new GameFixture()) {
			var player = game.Get<PlayerData>();
			var time = game.Get<TimeService>();
			var now = time.NowTicks();
			// On to tomorrow noon: the ads below fall on one day, and over an hour played selects the 60-minute row
			// (cooldown 1 min, caps 30 / 15).
			game.Skip(TimeSpan.FromTicks(new DateTime(now).Date.AddHours(36).Ticks - now));
			now = time.NowTicks();
			bool tax = false, daily = false;
			var caps = game.Get<FrequencyCaps>();
			caps.placementEnabledByCapping(AdPlacement.taxbreak).Subscribe(v => tax = v);
			caps.placementEnabledByCapping(AdPlacement.dailydouble).Subscribe(v => daily = v);
			// watch adds count records at the given time, then runs two frames so the capping
			// observables update.
			Action<AdPlacement, long, int> watch = (placement, at, count) => {
				for (var i = 0; i < count; i++) player.AdsWatched.Add(new AdWatchedAt { placement = placement, time = at });
				game.Frames(2);
			};
			// Fourteen dailydouble views an hour ago leave the placement enabled. The fifteenth
			// reaches the cap of 15 and disables it, while taxbreak is unaffected.
			watch(AdPlacement.dailydouble, now - TimeSpan.TicksPerHour, 14);
			Assert.True(daily);
			watch(AdPlacement.dailydouble, now - TimeSpan.TicksPerHour, 1);
			Assert.False(daily);
			Assert.True(tax);
			// A taxbreak view 30 s ago is inside the one-minute cooldown. 31 one-second frames
			// take it to 61 s, past the cooldown.
			watch(AdPlacement.taxbreak, now - TimeSpan.FromSeconds(30).Ticks, 1);
			Assert.False(tax);
			PlayerLoop.RunFrames(31, 1f);
			Assert.True(tax);
			// A day later the count starts over.
			game.Skip(TimeSpan.FromDays(1));
			// A day on, yesterday's 15 views no longer count, and watch's two frames let
			// dailydouble turn enabled again.
			watch(AdPlacement.taxbreak, time.NowTicks(), 1);
			Assert.True(daily);
		}
	}

	// Job 26
	[Fact]
	public void BuyingTheBundleOfferGrantsItsRewards() {
		using (var game = new GameFixture()) {
			var player = game.Get<PlayerData>();
			// The offer has an hour left and bundle 3 is shown first. The IAPBundleSetActive for
			// bundle 2 is set to switch itself off once bundle 2 is owned.
			player.IAPBundleTimeStamp.Value = game.Get<TimeService>().NowTicks() + TimeSpan.TicksPerHour;
			player.NextIAPBundleID.Value = Bundle3;
			var owned = game.Screen<IAPBundleSetActive>(s => { Set(s, "m_bundleID", Bundle2); Set(s, "m_setActive", false); });
			var areas = new[] { "m_mainOffer", "m_extraOffers", "m_bonusOffers", "m_oldPrice" }.ToDictionary(n => n, n => new GameObject(n));
			var texts = new[] { "m_timer", "m_cost", "m_bundleName", "m_bundleDesc", "m_bundleSave" }.ToDictionary(n => n, n => GameFixture.UI<Text>(n));
			var oldPrice = areas["m_oldPrice"].AddComponent<Text>();
			var screen = game.Screen<IAPBundleManager>(m => {
				// Areas and texts are wired into the manager's private fields by name, and
				// m_oldPrice also gets a Text so the old price can be read.
				foreach (var field in areas) Set(m, field.Key, field.Value);
				foreach (var field in texts) Set(m, field.Key, field.Value);
				Set(m, "m_prefabDeliveries", OfferItem());
				Set(m, "m_prefabExtraGem", OfferItem());
				Set(m, "m_prefabExtraRainbow", new GameObject("Rainbow"));
			});
			game.Frames(2);
			// bundle 3 has one extra, the others are empty
			Assert.Equal("Better carnival rewards for good", texts["m_bundleDesc"].text);
			Assert.Equal("100", Amount(areas["m_extraOffers"]));
			player.NextIAPBundleID.Value = Bundle2;
			game.Frames(2);
			Assert.Equal("Delivery Bundle", texts["m_bundleName"].text);
			Assert.Equal("Bigger tax breaks for good", texts["m_bundleDesc"].text);
			Assert.Equal("$4.99", texts["m_cost"].text);
			Assert.False(oldPrice.gameObject.activeSelf);
			Assert.Equal("2", Amount(areas["m_mainOffer"]));
			Assert.Equal("50", Amount(areas["m_extraOffers"]));
			Assert.Equal(1, areas["m_bonusOffers"].transform.childCount);
			Assert.True(owned.gameObject.activeSelf);
			var gems = player.Gems.Value;
			// Paying for bundle 2 grants its 50 extra gems, marks it purchased and hides the owned
			// marker. It also clears the next offer and opens the thank-you popup.
			FakeStore.MarkNextPurchasePaid(Bundle2);
			screen.OnBuy();
			game.Frames(2);
			Assert.Equal(gems + 50, player.Gems.Value);
			Assert.Contains(Bundle2, player.PurchasedIAPBundleIDs);
			Assert.False(owned.gameObject.activeSelf);
			Assert.True(string.IsNullOrEmpty(player.NextIAPBundleID.Value));
			Assert.Equal(Menu.GemPurchaseThankYouPopup, game.Get<UIState>().MenuOpen.Value);

			// While the panel is active it rebuilds at once, without a frame. Bundle 4 costs $9.99
			// against $99.99, so it is labelled -90%, since 9.99 / 99.99 is about 0.10.
			player.NextIAPBundleID.Value = "com.selnevan.city.bundle4";
			Assert.Equal("Legendary Bundle", texts["m_bundleName"].text);
			Assert.Equal("$9.99", texts["m_cost"].text);
			Assert.True(oldPrice.gameObject.activeSelf);
			Assert.Equal("$99.99", oldPrice.text);
			Assert.Equal("-90%", texts["m_bundleSave"].text);
			// A closed panel leaves the offer alone and builds it once it opens again.
			screen.gameObject.SetActive(false);
			player.NextIAPBundleID.Value = Bundle3;
			Assert.Equal("Legendary Bundle", texts["m_bundleName"].text);
			screen.gameObject.SetActive(true);
			Assert.Equal("Better carnival rewards for good", texts["m_bundleDesc"].text);
		}
	}

	// Job 27
	[Fact]
	public void ABundleOfferStartsAfterTheTutorialWithItsButtonAndPopup() {
		using (var game = new GameFixture()) {
			var player = game.Get<PlayerData>();
			var timer = GameFixture.UI<Text>();
			var button = game.Screen<IAPBundleButton>(b => Set(b, "m_timerText", timer));
			// Before the tutorial passes LoveUpgrade1 the button stays hidden. Passing that goal
			// sets bundle 1 at once, but the button only appears about two minutes later.
			game.Seconds(2.5f);
			Assert.False(button.gameObject.activeSelf);
			player.TutorialStep.Value = game.Get<Economies>().PlayerGoals.FindIndex(g => g.ID == "LoveUpgrade1") + 1;
			Assert.Equal(Bundle1, player.NextIAPBundleID.Value);
			game.Seconds(1.5f);
			Assert.False(button.gameObject.activeSelf);
			game.Skip(TimeSpan.FromSeconds(125));
			game.Seconds(1);
			Assert.True(button.gameObject.activeSelf);
			// The timer reads 7m 54s, that is 474 s left. The bundle popup opens and the offer is
			// marked as shown.
			Assert.Equal("7m 54s ", timer.text);
			Assert.Equal(Menu.BundlePopup, game.Get<UIState>().MenuOpen.Value);
			Assert.True(player.IAPBundleHasBeenShown.Value);

			// Bought, the starter bundle is owned and the next offer is another bundle.
			var owned = game.Screen<IAPBundleSetActive>(s => Set(s, "m_bundleID", Bundle1));
			FakeStore.MarkNextPurchasePaid(Bundle1);
			game.Get<IAPService>().BuyIAP(IAPService.Items[Bundle1], "bundle");
			game.Frames(2);
			Assert.True(owned.gameObject.activeSelf);
			// With three buildings erected after the starter was bought, the next offer is a
			// different bundle.
			player.BuildingsErected.Value = 3;
			Assert.NotEqual(Bundle1, player.NextIAPBundleID.Value);
			Assert.StartsWith("com.selnevan.city.bundle", player.NextIAPBundleID.Value);
		}
	}

	[Fact]
	public void AnUnboughtOfferExpiresAndTheNextComesLater() {
		using (var game = new GameFixture()) {
			var player = game.Get<PlayerData>();
			game.Seconds(1.5f);
			player.TutorialStep.Value = game.Get<Economies>().PlayerGoals.FindIndex(g => g.ID == "LoveUpgrade1") + 1;
			// Bundle 1 still shows after 590 s and is gone by 601 s. Unbought, the next offer
			// waits: three buildings bring nothing, while five bring bundle 1 back with a
			// timestamp more than 590 s ahead.
			game.Skip(TimeSpan.FromSeconds(590));
			game.Seconds(1.1f);
			Assert.Equal(Bundle1, player.NextIAPBundleID.Value);
			game.Skip(TimeSpan.FromSeconds(11));
			game.Seconds(1.1f);
			Assert.True(string.IsNullOrEmpty(player.NextIAPBundleID.Value));
			Assert.False(player.LastIAPBundlePurchased.Value);
			player.BuildingsErected.Value = 3;
			Assert.True(string.IsNullOrEmpty(player.NextIAPBundleID.Value));
			player.BuildingsErected.Value = 5;
			Assert.Equal(Bundle1, player.NextIAPBundleID.Value);
			Assert.True(player.IAPBundleTimeStamp.Value > game.Get<TimeService>().NowTicks() + TimeSpan.FromSeconds(590).Ticks);
		}
	}

	// Job 28
	[Fact]
	public void CrossPromotionOpensTheSisterAppOrItsMenuAndLinks() {
		using (var game = new GameFixture()) {
			var actions = new List<XPromoAction>();
			// Installed is static and cleared before and after, and XPromoActions is subscribed
			// only for the test's span.
			XPromoPlugin.Installed.Clear();
			using (XPromoPlugin.XPromoActions.Subscribe(actions.Add)) {
				var button = game.Screen<XPromoButton>(b => Set(b, "m_xpromoApp", "BA"));
				var first = game.Screen<XPromoActiveForApp>(a => a.MyApp = "FA");
				var next = game.Screen<XPromoActiveForApp>(a => a.MyApp = "BA");
				game.Frames(2);
				Assert.True(first.gameObject.activeSelf);
				// With BA not installed, the button opens the cross-promo menu and emits no
				// action.
				button.OnButton();
				Assert.Equal(Menu.CrossPromo, game.Get<UIState>().MenuOpen.Value);
				Assert.Empty(actions);

				// Once BA is installed, a pause and resume refresh the state. The button then
				// opens the app, and the active-for-app objects switch from FA to BA.
				XPromoPlugin.Installed.Add("BA");
				PlayerLoop.Pause(true);
				PlayerLoop.Pause(false);
				button.OnButton();
				game.Frames(1);
				Assert.Equal("OpenApp BA", actions[0].Action + " " + actions[0].App);
				Assert.False(first.gameObject.activeSelf);
				Assert.True(next.gameObject.activeSelf);

				// A link from URLLauncher and the Facebook page from XPromoManager also go out
				// through XPromoActions, as the second and third actions.
				game.Screen<URLLauncher>().OpenLink("https://example.com/city");
				game.Screen<XPromoManager>().GotoFBPage();
				Assert.Equal("https://example.com/city", actions[1].Url);
				Assert.Equal("OpenStore FB", actions[2].Action + " " + actions[2].App);
			}
			XPromoPlugin.Installed.Clear();
		}
	}

	// Job 29
	[Fact]
	public void ARemoteBundleIsFetchedCheckedAndCached() {
		// A unique temp folder holds 1.0/Android/city_ui, a text file with the lines Banner and
		// Logo, served by a CloudSaveServer rooted at that folder.
		var folder = Path.Combine(Path.GetTempPath(), "program-bundles-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Path.Combine(folder, "1.0", "Android"));
		File.WriteAllText(Path.Combine(folder, "1.0", "Android", "city_ui"), "Banner\nLogo\n");
		var server = new CloudSaveServer(0, folder);
		server.Start();
		var platform = Application.platform;
		// The platform is set to Android and restored in finally, together with stopping the
		// server.
		Application.platform = RuntimePlatform.Android;
		try {
			using (var game = new GameFixture()) {
				Func<string, RemoteBundle> fetch = asset => new RemoteBundle(new RemoteBundleData {
					baseUrl = server.Url, bundleName = "city_ui", version = 1, requiredAssets = new[] { asset } });
				var good = fetch("Logo");
				// Polls up to 300 steps of 0.02 s of real time, six seconds in all, until
				// IsAvailable has a value.
				for (var i = 0; i < 300 && !good.IsAvailable.HasValue; i++) PlayerLoop.RunRealTime(0.02);
				Assert.True(good.IsAvailable.Value);

				// A second fetch of the same bundle is available after one frame, as the cached
				// copy is used. Asking for Skyline, which the file does not list, leaves
				// IsAvailable unset after that frame and loads no bundle.
				var again = fetch("Logo");
				var wrong = fetch("Skyline");
				game.Frames(1);
				Assert.True(again.IsAvailable.Value);
				Assert.False(wrong.IsAvailable.HasValue);
				Assert.Null(wrong.bundle);
			}
		} finally {
			Application.platform = platform;
			server.Stop();
		}
	}
}
