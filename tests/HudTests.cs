/*
 * Exercises the HUD, menu state, ad-result popups, time formatting, back-button handling, audio
 * loading and audio events, localization, hold buttons and small scene widgets. Each test builds a
 * GameFixture, resolves services with Get, adds components with Screen, and moves the game on with
 * Frames, Seconds or Skip before checking observable values. Private fields are read through the
 * statically imported Field and written through Set. Two tests change process-wide state:
 * Debug.isDebugBuild and an OverrideAudio folder. Each undoes its change in a finally block so
 * later tests start from the default.
 */
using System;
using System.IO;
using System.Linq;
using Big;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using static GameFixture;

public class HudTests {
	/// <summary>
	/// Steps the game one frame at a time until done returns true or ten seconds of wall-clock time
	/// pass. It never asserts, so a timeout shows up as the caller's next assertion failing.
	/// </summary>
	static void FramesUntil(GameFixture game, Func<bool> done) {
		var until = DateTime.UtcNow.AddSeconds(10);
		while (!done() && DateTime.UtcNow < until) game.Frames(1);
	}

	// Job 38
	[Fact]
	public void GemPurchaseBlocksTheHudThenRollsTheGemCounterShowsABannerAndFliesGems() {
		using (var game = new GameFixture()) {
			var hud = game.Hud();
			var ui = game.Get<UIState>();
			var player = game.Get<PlayerData>();
			var gems = player.Gems.Value;
			// The two frames run before the purchase, so the HUD has started before the store
			// answers.
			game.Frames(2);
			FakeStore.MarkNextPurchasePaid("com.selnevan.city.gems1");
			game.Get<IAPService>().BuyIAP(IAPService.Items["com.selnevan.city.gems1"], "shop");
			// Checked with no frame in between: BuyIAP opens the blocking popup at once, before
			// the purchase result arrives.
			Assert.Equal(Menu.BlockingPopUp, ui.MenuOpen.Value);
			game.Seconds(1);
			Assert.Equal(Menu.GemPurchaseThankYouPopup, ui.MenuOpen.Value);
			Assert.Equal(gems + 100, player.Gems.Value);
			// The counter is compared with BigDouble formatting at two decimals, so its roll must
			// have finished within the one second.
			Assert.Equal(new BigDouble(gems + 100).ToString(2), Field<RollingTextManager>(hud, "GemText").Target.text);
			Assert.Equal(1, hud.NotificationBannerPoolTransform.childCount);
			Assert.Equal("Thank you! 100", hud.NotificationBannerPoolTransform.GetChild(0).GetComponent<NotificationItem>().NotificationText.text);
			Assert.Equal(Enumerable.Repeat("Coinhit", 10), Field<SlerpManager>(hud, "GemSlerp").Target.Triggers);
			// One banner at one second and none at 2.5 seconds means the banner returns to its
			// pool between those two times.
			game.Seconds(1.5f);
			Assert.Equal(0, hud.NotificationBannerPoolTransform.childCount);
		}
	}

	[Fact]
	public void AnUnpaidPurchaseClosesTheBlockingPopupWithANotCompletedBanner() {
		using (var game = new GameFixture()) {
			var hud = game.Hud();
			var player = game.Get<PlayerData>();
			var gems = player.Gems.Value;
			game.Frames(2);
			// No MarkNextPurchasePaid call precedes this purchase, so it is not paid. Two frames
			// later the blocking popup is gone, the gem count is unchanged and the first banner
			// carries the not-completed text.
			game.Get<IAPService>().BuyIAP(IAPService.Items["com.selnevan.city.gems1"], "shop");
			game.Frames(2);
			Assert.Equal(Menu.None, game.Get<UIState>().MenuOpen.Value);
			Assert.Equal(gems, player.Gems.Value);
			Assert.Equal("The purchase was not completed.", hud.NotificationBannerPoolTransform.GetChild(0).GetComponent<NotificationItem>().NotificationText.text);
		}
	}

	[Fact]
	public void OnlyParentMenusOpenAsParentAndClosingMenusKeepsTheParent() {
		using (var game = new GameFixture()) {
			var hud = game.Hud();
			var ui = game.Get<UIState>();
			var anyOpen = false;
			ui.MenuOrParentMenuOpen.Subscribe(open => anyOpen = open);
			// Menus are opened by their enum names as strings. Opening Construct as a parent
			// leaves TownUpgrades in place, because only parent menus replace ParentMenuOpen.
			hud.OpenParentMenu("TownUpgrades");
			hud.OpenParentMenu("Construct");
			hud.OpenMenu("Construct");
			Assert.Equal(Menu.TownUpgrades, ui.ParentMenuOpen.Value);
			Assert.Equal(Menu.Construct, ui.MenuOpen.Value);
			// CloseMenus clears only MenuOpen, so the combined flag stays true while the parent is
			// still open.
			hud.CloseMenus("test");
			Assert.Equal(Menu.None, ui.MenuOpen.Value);
			Assert.True(anyOpen);
			// Opening None as the parent clears it, and only then does MenuOrParentMenuOpen turn
			// false.
			hud.OpenParentMenu("None");
			Assert.Equal(Menu.None, ui.ParentMenuOpen.Value);
			Assert.False(anyOpen);
			// Names match case-sensitively: lower-case construct throws ArgumentException instead
			// of opening a menu.
			Assert.Throws<ArgumentException>(() => hud.OpenMenu("construct"));
		}
	}

	[Fact]
	public void FailedAdsOpenTheirPopupAndOtherEndsTheSkipPopup() {
		using (var game = new GameFixture()) {
			game.Hud();
			var ui = game.Get<UIState>();
			var ads = game.Get<AdService>();
			// Setting AdResults directly drives the popup. A failed Vintra ad has its own popup, a
			// failed AppLovin ad the generic AdFailed, and a skip opens AdSkipped whatever the
			// network.
			ads.AdResults.Value = new AdWatched { result = AdService.V2PShowResult.Failed, network = AdNetwork.Vintra };
			Assert.Equal(Menu.AdFailedVintra, ui.MenuOpen.Value);
			ads.AdResults.Value = new AdWatched { result = AdService.V2PShowResult.Failed, network = AdNetwork.AppLovin };
			Assert.Equal(Menu.AdFailed, ui.MenuOpen.Value);
			ads.AdResults.Value = new AdWatched { result = AdService.V2PShowResult.Skipped, network = AdNetwork.Vintra };
			Assert.Equal(Menu.AdSkipped, ui.MenuOpen.Value);
			// The menu is closed first, so the last check shows that a finished ad opens no popup.
			ui.CloseMenus("test");
			ads.AdResults.Value = new AdWatched { result = AdService.V2PShowResult.Finished, network = AdNetwork.Vintra };
			Assert.Equal(Menu.None, ui.MenuOpen.Value);
		}
	}

	[Fact]
	public void TimesShowHoursOnlyWhenThereAreAndTheShortFormKeepsTwoUnits() {
		// 3725 s is 1 h 2 m 5 s. 93600 s gives 26h, so hours are not folded into days. Below an
		// hour the hours part is dropped, negative input shows 0s, and every unit ends with a
		// space.
		Assert.Equal("1h 2m 5s ", HudManager.formatSeconds(3725));
		Assert.Equal("26h 0m 0s ", HudManager.formatSeconds(93600));
		Assert.Equal("2m 0s ", HudManager.formatSeconds(120));
		Assert.Equal("0s ", HudManager.formatSeconds(-5));
		// The short form keeps the two largest units: 3725 drops its 5 seconds, 125 gives 2m 5s,
		// and 45 shows seconds alone.
		Assert.Equal("1h 2m ", HudManager.formatSecondsShort(3725));
		Assert.Equal("2m 5s ", HudManager.formatSecondsShort(125));
		Assert.Equal("45s ", HudManager.formatSecondsShort(45));
	}

	// Job 39
	[Fact]
	public void BackButtonClosesTheMenuThenTheParentThenAsksToQuitAndQuittingSaves() {
		using (var game = new GameFixture()) {
			var ui = game.Get<UIState>();
			var quit = game.Screen<AndroidQuitButton>();
			// The parent-menu button closes the parent on click, and the mailbox button only
			// counts clicks, so the test sees when the back key reaches it.
			game.Screen<AndroidBackButtonParentMenu>(b => b.gameObject.AddComponent<Button>().onClick.AddListener(() => ui.CloseParentMenu("back")));
			var toggle = game.Screen<AndroidBackButtonForToggle>(b => { b.toggle = b.gameObject.AddComponent<Toggle>(); b.toggle.isOn = true; }).toggle;
			var mailboxClicks = 0;
			game.Screen<AndroidBackButtonMailbox>(b => b.gameObject.AddComponent<Button>().onClick.AddListener(() => mailboxClicks++));
			// The toggle starts on and gifting blocks, so the first Escape may only close the open
			// menu.
			game.Get<GiftingService>().BlockingState.Value = true;
			ui.ParentMenuOpen.Value = Menu.TownUpgrades;
			ui.MenuOpen.Value = Menu.Construct;

			// The first Escape closes MenuOpen alone: the parent stays, and the mailbox is not
			// clicked while gifting blocks.
			Input.Press(KeyCode.Escape);
			game.Frames(1);
			Assert.Equal(Menu.None, ui.MenuOpen.Value);
			Assert.Equal(Menu.TownUpgrades, ui.ParentMenuOpen.Value);
			Assert.Equal(0, mailboxClicks);

			// With the toggle off and gifting unblocked, the second Escape closes the parent and
			// clicks the mailbox button once.
			toggle.isOn = false;
			game.Get<GiftingService>().BlockingState.Value = false;
			Input.Press(KeyCode.Escape);
			game.Frames(1);
			Assert.Equal(Menu.None, ui.ParentMenuOpen.Value);
			Assert.Equal(Menu.None, ui.MenuOpen.Value);
			Assert.Equal(1, mailboxClicks);

			// With nothing left open, the third Escape opens the quit popup.
			Input.Press(KeyCode.Escape);
			game.Frames(1);
			Assert.Equal(Menu.AndroidQuitPopup, ui.MenuOpen.Value);

			// Quit must save on the way out: the value set just before it is read back through
			// SaveLoad.
			game.Get<PlayerData>().Gems.Value = 777;
			quit.Quit();
			Assert.True(PlayerLoop.HasQuit);
			Assert.Equal(777, ((PlayerData)game.Get<SaveLoad>().Load()).Gems.Value);
		}
	}

	// Job 40
	[Fact]
	public void ClipsLoadFromAnOverrideFileOrTheDefaultsAndPlayOnlyWithSoundsOn() {
		// A sixteen-byte Theme.ogg in OverrideAudio must be picked for the music source named
		// Theme. Coin still comes from DefaultAudioLoader's list. The folder is deleted in
		// finally.
		var overrides = Path.Combine(AppContext.BaseDirectory, "OverrideAudio");
		Directory.CreateDirectory(overrides);
		File.WriteAllBytes(Path.Combine(overrides, "Theme.ogg"), new byte[16]);
		try {
			using (var game = new GameFixture()) {
				var coin = AudioClip.Create("Coin", 44100, 1, 44100, false);
				game.Get<DefaultAudioLoader>().Clips = new[] { new NamedClip { name = "Coin", clip = coin } };
				var music = game.Screen<DynamicAudioSource>(s => { s.name = "Theme"; s.isMusic = true; s.source = s.gameObject.AddComponent<AudioSource>(); });
				var sound = game.Screen<DynamicClip>(c => c.name = "Coin");
				var random = game.Screen<RandomClip>(c => c.clips = new[] { "Coin", "Coin" });
				// The wait ends once all three components hold a clip; the RandomClip counts as
				// loaded when its loadedClips dictionary has any entry.
				FramesUntil(game, () => music.source.clip != null && Field<AudioClip>(sound, "clip") != null && Field<System.Collections.IDictionary>(random, "loadedClips").Count > 0);
				Assert.Equal("Theme", music.source.clip.name);
				Assert.True(music.source.isPlaying);
				// PlayedAtPoint is static, so it is cleared before counting. DynamicClip and
				// RandomClip then add one Coin play each.
				AudioSource.PlayedAtPoint.Clear();
				sound.Play();
				random.Play();
				Assert.Equal(new[] { coin, coin }, AudioSource.PlayedAtPoint);
				var player = game.Get<PlayerData>();
				// With sounds and music off, Play adds nothing, so the count stays two, and the
				// music source is muted.
				player.SoundsOn.Value = false;
				player.MusicOn.Value = false;
				sound.Play();
				Assert.Equal(2, AudioSource.PlayedAtPoint.Count);
				Assert.True(music.source.mute);
			}
		} finally {
			Directory.Delete(overrides, true);
		}
	}

	[Fact]
	public void AudioEventsFollowActivityBuiltLotsMenusAndToolkitClips() {
		using (var game = new GameFixture()) {
			// Queued belongs to the shared AudioController instance, so it is emptied before
			// GameAudioEvents is added.
			var queued = AudioController.Instance.Queued;
			queued.Clear();
			game.Screen<GameAudioEvents>();
			// After five idle seconds PlayerActivity has dropped to about 0.5, and one mouse press
			// sets it back to 1.
			game.Seconds(5);
			Assert.InRange(queued.Last(e => e.name == "PlayerActivity").value, 0.49f, 0.5f);
			Input.Press(KeyCode.Mouse0);
			game.Frames(1);
			Assert.Equal(1f, queued.Last(e => e.name == "PlayerActivity").value);
			// BlocksOpen is the share of building spots whose lot is active, for example 3 active
			// of 12 spots gives 0.25.
			var built = game.Get<PlayerData>().CityState.Count(l => l.Active.Value);
			Assert.Equal((float)built / game.Get<Economies>().BuildingSpots.Count, queued.Last(e => e.name == "BlocksOpen").value);
			var ui = game.Get<UIState>();
			// City follows how much is open: 1 with nothing, 0.5 with a menu or a parent, 0 with
			// both. Opening Construct, returning to the city and closing the menu each add their
			// own clip in this exact order.
			queued.Clear();
			ui.MenuOpen.Value = Menu.Construct;
			ui.ParentMenuOpen.Value = Menu.TownUpgrades;
			ui.ParentMenuOpen.Value = Menu.None;
			ui.MenuOpen.Value = Menu.None;
			Assert.Equal(new[] { "City = 0.5", "ConstructToggle Play", "City = 0", "City = 0.5", "ReturnToCity Play", "City = 1", "ButtonBasic Play" },
				queued.Where(e => e.name != "PlayerActivity").Select(e => e.ToString()));
			// A ToolkitClip queues its event on its TargetObject, which must be the very
			// GameObject passed in.
			var target = new GameObject("Horn");
			var toolkit = game.Screen<ToolkitClip>(c => { c.name = "Horn"; c.TargetObject = target; });
			toolkit.Play();
			Assert.Same(target, queued.Last().target);
			Assert.Equal("Horn", queued.Last().name);
		}
	}

	// Job 41
	[Fact]
	public void EveryLocalizeKeyHasATextThatFillsItsArgumentsAndAMissingKeyShowsItself() {
		using (var game = new GameFixture()) {
			var texts = game.Get<LocalizationService>();
			// Text returns the key itself when it has no text, so every key from LocalizeKey.Keys
			// must map to something else.
			Assert.DoesNotContain(LocalizeKey.Keys(), key => texts.Text(key) == key);
			// Arguments fill the {0} placeholder and, with none, it stays. A missing key comes
			// back unchanged even when arguments are given.
			Assert.Equal("Thank you! 100", texts.Text("IapNotification.Completed.Text", 100));
			Assert.Equal("Thank you! {0}", texts.Text("IapNotification.Completed.Text"));
			Assert.Equal("No.Such.Key", texts.Text("No.Such.Key", 5));
		}
	}

	// Job 42
	[Fact]
	public void ButtonHoldReportsAmountsAlongItsCurveWhileHeld() {
		using (var game = new GameFixture()) {
			var amounts = new System.Collections.Generic.List<long>();
			// OnHold fires once per held frame, so 30 held frames give exactly 30 amounts. The
			// amounts rise along the curve from about 3 to about 50, and the 10 frames after
			// release add none.
			var hold = game.Screen<ButtonHold>(b => { b.gameObject.AddComponent<Button>(); b.OnHold.AddListener(amounts.Add); });
			ExecuteEvents.Execute(hold.gameObject, new PointerEventData(null), ExecuteEvents.pointerDownHandler);
			game.Frames(30);
			ExecuteEvents.Execute(hold.gameObject, new PointerEventData(null), ExecuteEvents.pointerUpHandler);
			game.Frames(10);
			Assert.Equal(30, amounts.Count);
			Assert.InRange(amounts.First(), 2, 4);
			Assert.InRange(amounts.Last(), 49, 52);
		}
	}

	[Fact]
	public void SceneWidgetsPickOneObjectFollowTheirTargetAndSetTheFrameRate() {
		using (var game = new GameFixture()) {
			var choices = Enumerable.Range(0, 3).Select(i => { var go = new GameObject("Choice" + i); go.SetActive(false); return go; }).ToArray();
			// RandomGameObject activates exactly one of the three inactive choices.
			game.Screen<RandomGameObject>(r => r.objectPool = choices);
			Assert.Single(choices, c => c.activeSelf);
			var target = new GameObject("Target");
			var follower = game.Screen<EnableWhenTargetEnables>(e => e.target = target).gameObject;
			// The follower copies the target's active state both ways.
			target.SetActive(false);
			Assert.False(follower.activeSelf);
			target.SetActive(true);
			Assert.True(follower.activeSelf);
			// The frame rate is applied to Application.targetFrameRate after one frame.
			game.Screen<FrameRateSetup>(f => f.FrameRate = 45);
			game.Frames(1);
			Assert.Equal(45, Application.targetFrameRate);
			// An unknown prefab path makes Instantiate throw a SystemException instead of
			// returning null.
			Assert.Throws<SystemException>(() => game.Get<GameInstantiator>().Instantiate("UI/NoSuchPrefab"));
		}
	}

	[Fact]
	public void DebugBuildsShowLoggedExceptions() {
		// Debug.isDebugBuild is static and set back in finally. There HandleException is also
		// removed from logMessageReceived, so later logs do not reach this screen.
		Debug.isDebugBuild = true;
		DebugException shown = null;
		try {
			using (var game = new GameFixture()) {
				var content = new GameObject("Content");
				content.SetActive(false);
				shown = game.Screen<DebugException>(d => { Set(d, "Content", content); Set(d, "StackTraceText", GameFixture.UI<Text>()); });
				// The logged exception activates Content and writes its type, message and a
				// newline before the trace. The fixture's recorded exceptions are cleared so the
				// deliberate one is not left in them.
				Debug.LogException(new InvalidOperationException("boom"));
				game.Exceptions.Clear();
				Assert.True(content.activeSelf);
				Assert.StartsWith("InvalidOperationException: boom\n", Field<Text>(shown, "StackTraceText").text);
			}
		} finally {
			Debug.isDebugBuild = false;
			if (shown != null) Application.logMessageReceived -= shown.HandleException;
		}
	}
}
