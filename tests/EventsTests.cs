/*
 * End-to-end tests of the game's event features: level-ups, entering the next city, tax breaks,
 * news events, carnival taps, tappable elements, a saved helicopter passenger, and how rewards are
 * granted. Each test creates a GameFixture, which loads the main scene with a save folder of its
 * own, and takes services from its container. Screen components are built with their serialized
 * fields filled by reflection, then injected and activated. The test then drives the game with
 * Frames, Seconds (frames at 60 per second) and Skip (moves the game clock forward), and checks
 * player data and UI text. The helpers at the top build shared screens and set the clock to a news
 * slot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Big;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static GameFixture;

/// <summary>
/// Each test disposes its fixture in a using block, so any exception logged while the game ran
/// fails that test.
/// </summary>
public class EventsTests {
	// Moves the clock to half past the next minute `start` of the news schedule's cycle.
	static void SkipToNews(GameFixture game, long start) {
		// Length of one news cycle in minutes: the largest end minute of any news event. An empty
		// event list makes Max throw.
		var period = game.Get<Economies>().NewsEvents.Max(r => r.StartMinute + r.MinutesActivatable);
		var now = game.Get<TimeService>().NowTicks();
		// Adding one minute means the target minute is always in the future, never the current
		// minute.
		var minute = now / TimeSpan.TicksPerMinute + 1;
		// Adds the distance, from 0 to period − 1, from the minute's place in the cycle to
		// `start`. The extra `+ period` and second `%` are there because C# `%` keeps the sign of
		// a negative dividend. For example, with period 40, minute 105 and start 10: (10 − 25) %
		// 40 = −15, then (−15 + 40) % 40 = 25, giving minute 130, and 130 % 40 = 10.
		minute += ((start - minute % period) % period + period) % period;
		// Moves the clock forward by exactly the gap from now to 30 seconds into the target
		// minute, so the clock does not land on a minute boundary.
		game.Skip(TimeSpan.FromTicks(minute * TimeSpan.TicksPerMinute + TimeSpan.TicksPerMinute / 2 - now));
		// A little over a second of frames lets the per-frame runners see the new time before the
		// test continues.
		game.Seconds(1.1f);
	}

	static NewsEventManager NewsScreen(GameFixture game) {
		return game.Screen<NewsEventManager>(m => {
			// Gives every private GameObject field its own object, named after the field, so a
			// test can look up content panels by name and check their activeSelf.
			foreach (var f in typeof(NewsEventManager).GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => f.FieldType == typeof(GameObject)))
				f.SetValue(m, new GameObject(f.Name));
			// The countdown label, whose text the news test compares with SecondsToNextEvent.
			Set(m, "m_nextScoopTimer", GameFixture.UI<Text>());
		});
	}

	static GameObject UfoSpawnPoint(GameFixture game) {
		var spawnPoint = new GameObject("SpawnPoint");
		// A spawner with one UFO element that uses this single spawn point. Tests count the
		// spawned elements as children of this point.
		game.Screen<ActiveElementSpawner>(s => s.elements = new[] {
			new ActiveElement { ElementType = ActiveElementType.UFO, Prefab = Resources.Load("ActiveElements/UFO") as GameObject, SpawnPoints = new[] { spawnPoint } }
		});
		return spawnPoint;
	}

	static void WaitForAd(GameFixture game) {
		var ads = game.Get<AdService>();
		// Polls in one-second steps, at most 30 times, and stops as soon as an ad is ready. The
		// assert after the loop fails the test if none became ready.
		for (var i = 0; i < 30 && !ads.AdReady.Value; i++)
			game.Seconds(1);
		Assert.True(ads.AdReady.Value);
	}

	// Job 7
	[Fact]
	public void XpFromCollectsAndRewardsRaisesTheLevelAndGrantsGems() {
		using (var game = new GameFixture()) {
			var player = game.Get<PlayerData>();
			Text number = GameFixture.UI<Text>(), title = GameFixture.UI<Text>();
			var effect = new GameObject("Effect");
			// The fields are set before Screen injects and activates the manager, so its setup
			// finds them in place.
			game.Screen<LevelUpManager>(m => {
				Set(m, "NewLevelNumberText", number);
				Set(m, "NewTitleText", title);
				Set(m, "LevelUpEffect", effect);
				Set(m, "GemSlerp", game.Slerp());
				Set(m, "GemLocation", new GameObject("GemLocation"));
				Set(m, "AmountOfGemsText", GameFixture.UI<Text>());
			});
			// One frame lets the manager show the starting level, "1".
			game.Frames(1);
			var xp = game.Get<PlayerXpRunner>();
			var gems = player.Gems.Value;
			Assert.Equal("1", number.text);
			// An XP collect and a 10-XP reward in the same frame must take the player from level 1
			// to level 2.
			xp.XpCollects.OnNext(new PlayerXpCollect(Vector3.zero, PlayerXpSource.Custom));
			game.Get<RewardService>().AddResourceReward(new Reward { Type = RewardType.addToExp, Amount = 10 }, IncomeType.GAMEPLAY);
			game.Frames(1);
			Assert.Equal(2, xp.PlayerLevel.Value);
			Assert.Equal("2", number.text);
			Assert.Equal("Shopkeeper", title.text);
			Assert.True(effect.activeSelf);
			// No gems are added at the moment of the level-up. They arrive within the next 3
			// seconds, when the effect has also been hidden.
			Assert.Equal(gems, player.Gems.Value);
			game.Seconds(3);
			Assert.Equal(gems + 5, player.Gems.Value);
			Assert.False(effect.activeSelf);
		}
	}

	// Job 8
	[Fact]
	public void EnteringTheNextCityPaysKeysResetsTheRunAndReloadsTheNextTheme() {
		using (var game = new GameFixture()) {
			var player = game.Get<PlayerData>();
			player.Love.Value = 10000;
			player.Money.Value = 5000;
			player.SubPrestigeIndex.Value = 2;
			// A location node at index 3. Its animator is a bare component so that OnEnterCity can
			// fire triggers.
			var node = game.Screen<LocationNodeManager>(n => {
				Set(n, "m_locationIndex", 3);
				Set(n, "m_animator", GameFixture.UI<Animator>());
			});
			var loading = MainScene.Context.GetComponent<GameInstaller>().FullScreenLoading;
			node.OnEnterCity();
			Assert.Equal("FullScreenLoadingEntry", loading.GetComponent<Animator>().Triggers.Last());
			// Acts as the end of the closing animation, which is what continues the city change.
			// The Entry trigger is checked before this call.
			loading.OnCloseTransitionDone();
			game.Frames(3);
			// The city change loads a new scene context. Without repointing the container, Get
			// would still return the old services and the old PlayerData.
			game.Container = MainScene.Context.Container;
			var next = game.Get<PlayerData>();
			Assert.NotSame(player, next);
			Assert.Equal(new BigDouble(134), next.PrestigeMoney.Value);
			Assert.Equal(new BigDouble(50), next.Money.Value);
			Assert.Equal(BigDouble.ZERO, next.Love.Value);
			Assert.Equal(1, next.LifetimePrestiges.Value);
			Assert.Equal(0, next.SubPrestigeIndex.Value);
			Assert.Equal(1, next.EpicPrestigeIndex.Value);
			// After the reset, TownHall01 must be the only building with a construction level
			// above zero.
			Assert.Equal(new[] { "TownHall01" }, next.CityState.Where(l => l.ConstructionLevel.Value > 0).Select(l => l.Building.Value.id));
			var themes = new[] { new GameObject("Theme0"), new GameObject("Theme1"), new GameObject("Theme2") };
			var loader = game.Screen<PrestigeThemeLoader>(t => {
				Set(t, "m_themes", themes);
				// Both fields get the same array; only the child created under the loader is
				// checked.
				Set(t, "m_transition", themes);
			});
			// With EpicPrestigeIndex now 1, the loader is expected to create a copy of the second
			// theme. Unity names copies with the "(Clone)" suffix.
			Assert.Equal("Theme1(Clone)", loader.transform.GetChild(0).name);
		}
	}

	static TaxBreaksPopupManager TaxBreaksPopup(GameFixture game) {
		// Every UI field gets a fresh object, so the popup can write its texts and toggle its
		// active and inactive buttons.
		return game.Screen<TaxBreaksPopupManager>(p => {
			p.InActiveMultiplier = GameFixture.UI<Text>();
			p.InActiveDuration = GameFixture.UI<Text>();
			p.TaxbreakMultiplierText = GameFixture.UI<Text>();
			p.TaxbreakExtendPopupTimerText = GameFixture.UI<Text>();
			p.TaxbreakExtendPopupDescriptionText = GameFixture.UI<Text>();
			p.TaxbreakActiveButton = new GameObject("Active");
			p.TaxbreakInActiveButton = new GameObject("InActive");
		});
	}

	// Job 9
	[Fact]
	public void TaxBreakAdStartsTheBoostThatMultipliesProfitAndCountsDown() {
		using (var game = new GameFixture()) {
			var player = game.Get<PlayerData>();
			var popup = TaxBreaksPopup(game);
			// One second lets the first lot compute its round profit before it is recorded.
			game.Seconds(1);
			var lot = game.Get<GameService>().EconomyRunners[0];
			var profit = lot.currentRoundProfit.Value;
			WaitForAd(game);
			Assert.Equal("2 h", popup.InActiveDuration.text);
			Assert.Equal("Watch an ad to add 2 h, up to 4 h.", popup.TaxbreakExtendPopupDescriptionText.text);
			popup.TryShowAd();
			// The ad result is processed over the next frames, not during TryShowAd.
			game.Seconds(0.2f);
			// 7200 seconds is the 2 hours that the popup text offers.
			Assert.Equal(7200f, player.TaxbreakTimer.Value);
			Assert.Equal(profit * 3, lot.currentRoundProfit.Value);
			Assert.True(popup.TaxbreakActiveButton.activeSelf);
			Assert.Equal("3X", popup.TaxbreakMultiplierText.text);
			game.Seconds(2);
			Assert.Equal(HudManager.formatSeconds(player.TaxbreakTimer.Value), popup.TaxbreakExtendPopupTimerText.text);
			// After 2 more seconds, the timer must be between 2 and 3 seconds below 7200.
			Assert.InRange(player.TaxbreakTimer.Value, 7197f, 7198f);
		}
	}

	/// <summary>
	/// The cap is 14400 seconds (4 h) normally and 28800 seconds (8 h) during TopUpDeliveries.
	/// </summary>
	[Fact]
	public void TaxBreakAdExtendsARunningBoostUpToItsCapWhichTopUpDeliveriesRaises() {
		using (var game = new GameFixture()) {
			var player = game.Get<PlayerData>();
			var ads = game.Get<AdService>();
			// Writes a finished tax-break ad result straight into AdService, without the popup or
			// any ad provider.
			Action watch = () => ads.AdResults.Value = new AdWatched { result = AdService.V2PShowResult.Finished, network = AdNetwork.AppLovin, placement = AdPlacement.taxbreak };
			watch();
			Assert.Equal(7200f, player.TaxbreakTimer.Value);
			watch();
			watch();
			// The third ad adds nothing beyond the 4 h cap, yet LifetimeTaxbreaks still counts all
			// three.
			Assert.Equal(14400f, player.TaxbreakTimer.Value);
			Assert.Equal(3, player.LifetimeTaxbreaks.Value);
			// Minute 30 of the cycle is where this test expects TopUpDeliveries.
			SkipToNews(game, 30);
			game.Get<NewsEventRunner>().Activate();
			Assert.Equal(NewsEventType.TopUpDeliveries, game.Get<NewsEventRunner>().ActiveNewsEvent.Value.NewsType);
			player.TaxbreakTimer.Value = 25200;
			watch();
			watch();
			// 25200 + 7200 = 32400 would pass 28800, so the first ad is cut to the cap and the
			// second adds nothing.
			Assert.Equal(28800f, player.TaxbreakTimer.Value);
		}
	}

	[Fact]
	public void AtTheTaxBreakGoalTheBoostStartsWithoutAnAdAndOnlyThere() {
		using (var game = new GameFixture()) {
			var player = game.Get<PlayerData>();
			var runner = game.Get<TaxbreakRunner>();
			var popup = TaxBreaksPopup(game);
			var ads = game.Get<AdService>();
			// Vungle never has an ad in this build
			ads.ForcedProviders.Value = new List<AdProvider> { game.Container.ResolveAll<AdProvider>().First(p => p.GetId() == AdNetwork.Vungle) };
			// Index of the "Taxbreaks1" goal in the goal list. If no goal has that ID, the index
			// is −1.
			var step = game.Get<Economies>().PlayerGoals.FindIndex(goal => goal.ID == "Taxbreaks1");
			// the tutorial's first goal comes a second after the start
			game.Seconds(1.5f);
			player.TutorialStep.Value = step;
			game.Seconds(1.5f);
			Assert.False(ads.AdReady.Value);
			// No ad is ready, yet TryShowAd starts the boost because the tutorial is at the
			// Taxbreaks1 step.
			popup.TryShowAd();
			game.Seconds(0.5f);
			Assert.True(runner.TaxbreakEventOn.Value);
			Assert.Equal(1, player.LifetimeTaxbreaks.Value);

			player.TaxbreakTimer.Value = 0;
			// One step past that goal with the timer cleared: the same call must neither start a
			// boost nor add to the count.
			player.TutorialStep.Value = step + 1;
			popup.TryShowAd();
			game.Seconds(0.5f);
			Assert.False(runner.TaxbreakEventOn.Value);
			Assert.Equal(1, player.LifetimeTaxbreaks.Value);
		}
	}

	// Job 10
	[Fact]
	public void NewsEventCountsDownAndAnAdActivatesItForItsDuration() {
		using (var game = new GameFixture()) {
			var player = game.Get<PlayerData>();
			var news = game.Get<NewsEventRunner>();
			// Puts the clock 30 seconds into minute 19 of the cycle, just before the slot where
			// DailyTriple becomes available.
			SkipToNews(game, 19);
			var screen = NewsScreen(game);
			Func<string, GameObject> content = name => Field<GameObject>(screen, name);
			game.Frames(1);
			Assert.True(content("m_nextScoopContent").activeSelf);
			Assert.Equal(HudManager.formatSeconds(news.SecondsToNextEvent.Value), Field<Text>(screen, "m_nextScoopTimer").text);
			// The countdown must be positive and no more than a minute, matching the next slot.
			Assert.InRange(news.SecondsToNextEvent.Value, 1, 60);
			// One more minute puts the clock in minute 20, where DailyTriple is offered.
			game.Skip(TimeSpan.FromMinutes(1));
			game.Seconds(1.1f);
			Assert.Equal(NewsEventType.DailyTriple, news.AvailableNewsEvent.Value.NewsType);
			Assert.True(content("m_dailyTriple").activeSelf);
			Assert.False(content("m_nextScoopContent").activeSelf);
			WaitForAd(game);
			screen.OnActivate();
			// Activation waits for the ad result, so nothing is active yet and it becomes active
			// 0.2 seconds later.
			Assert.Equal(NewsEventType.None, news.ActiveNewsEvent.Value.NewsType);
			game.Seconds(0.2f);
			Assert.Equal(NewsEventType.DailyTriple, news.ActiveNewsEvent.Value.NewsType);
			// The end time must lie between 4.9 and 5 minutes ahead, as the event has run for a
			// moment.
			Assert.InRange(player.NewsEventEndTime.Value - game.Get<TimeService>().NowTicks(), TimeSpan.FromMinutes(4.9).Ticks, TimeSpan.FromMinutes(5).Ticks);
			game.Skip(TimeSpan.FromMinutes(5));
			// Once the 5 minutes have passed, both the active and the offered event are cleared
			// and the countdown panel shows again.
			game.Seconds(1.1f);
			Assert.Equal(NewsEventType.None, news.ActiveNewsEvent.Value.NewsType);
			Assert.Equal(NewsEventType.None, news.AvailableNewsEvent.Value.NewsType);
			Assert.True(content("m_nextScoopContent").activeSelf);
		}
	}

	[Fact]
	public void BonusBuildingEventWithoutAnAdBoostsOnlyTheFoundUnusedBuildingOnceSwappedIn() {
		using (var game = new GameFixture()) {
			var player = game.Get<PlayerData>();
			var news = game.Get<NewsEventRunner>();
			var boutique = player.BuildingStates.First(b => b.Building.id == "Boutique01");
			// Level 1 marks the Boutique as found while no lot uses it, which makes it the bonus
			// candidate.
			boutique.Level.Value = 1;
			// An empty ad provider means no ad is ever available, so activation must go ahead
			// without one.
			game.Get<AdService>().ForcedProviders.Value = new List<AdProvider> { new UnityEmptyAdProvider() };
			SkipToNews(game, 0);
			var screen = NewsScreen(game);
			Assert.Equal("Boutique01", news.BonusBuildingOrUnusedBuilding.Value);
			var runners = game.Get<GameService>().EconomyRunners;
			runners[1].myState.ConstructionLevel.Value = 1;
			// Swaps the Boutique onto lot 1, so only that lot should get the x3 bonus.
			runners[1].myState.Building.Value = boutique.Building;
			var townHall = runners[0].currentRoundProfit.Value;
			var swapped = runners[1].currentRoundProfit.Value;
			screen.OnActivate();
			Assert.Equal(NewsEventType.BonusBuilding, news.ActiveNewsEvent.Value.NewsType);
			// Both profits were read before activation: lot 1 must triple and the town hall lot
			// must stay the same.
			Assert.Equal(swapped * 3, runners[1].currentRoundProfit.Value);
			Assert.Equal(townHall, runners[0].currentRoundProfit.Value);
			var text = game.Screen<NewsEventBonusBuildingText>();
			Assert.Equal("Boutique earns x3 during this event!", text.GetComponent<Text>().text);
		}
	}

	[Fact]
	public void UfoNewsEventSpawnsExtraTappableUfos() {
		using (var game = new GameFixture()) {
			var spawnPoint = UfoSpawnPoint(game);
			// Minute 10 of the cycle is where this test expects the UFOs event.
			SkipToNews(game, 10);
			game.Get<NewsEventRunner>().Activate();
			game.Seconds(6.5f);
			Assert.Equal(NewsEventType.UFOs, game.Get<NewsEventRunner>().ActiveNewsEvent.Value.NewsType);
			// Within 6.5 seconds, between one and three UFOs must have spawned under the spawn
			// point.
			Assert.InRange(spawnPoint.transform.childCount, 1, 3);
		}
	}

	// Job 11
	[Fact]
	public void CarnivalTapsFillTheSliderReachMilestonesAndPayOutOnlyAtTheEnd() {
		using (var game = new GameFixture()) {
			var player = game.Get<PlayerData>();
			var carnival = game.Screen<CarnivalManager>(c => {
				c.TimeLeft = GameFixture.UI<Text>();
				c.TapSlider = GameFixture.UI<Slider>();
				c.CoinsCollected = GameFixture.UI<Text>();
				c.GemsCollected = GameFixture.UI<Text>();
				c.RewardContainer = new GameObject("Rewards");
				c.GemsToCollected = game.Slerp();
				c.CarnivalNotAvailable = new GameObject("NotAvailable");
				c.CarnivalReady = new GameObject("Ready");
				c.CarnivalEntry = GameFixture.UI<Button>();
			});
			var success = game.Screen<CarnivalSuccessManager>(s => {
				s.CoinSlerps = game.Slerp();
				s.GemsSlerps = game.Slerp();
				s.CoinsCollected = GameFixture.UI<Text>();
				s.GemsCollected = GameFixture.UI<Text>();
				s.CoinsCollectedSource = new GameObject("CoinsSource");
				s.GemsCollectedSource = new GameObject("GemsSource");
			});
			// The lot 0 profit screen. Its collect button is the target of the carnival taps.
			var profit = game.ProfitScreen(0);
			game.Frames(1);
			var markers = carnival.RewardContainer.transform;
			// Four reward markers, one for each milestone. The first pays 2 gems and the third is
			// a 3X multiplier.
			Assert.Equal(4, markers.childCount);
			Assert.Equal("2", markers.GetChild(0).GetComponent<CarnivalRewardGems>().AmountText.text);
			Assert.Equal("3X", markers.GetChild(2).GetComponent<CarnivalRewardMultiplier>().AmountText.text);
			Assert.True(carnival.CarnivalReady.activeSelf);
			var money = player.Money.Value;
			var gems = player.Gems.Value;
			carnival.CarnivalEntry.onClick.Invoke();
			game.Frames(1);
			Assert.False(carnival.CarnivalReady.activeSelf);
			var lot = game.Get<GameService>().EconomyRunners[0].myState;
			for (var i = 0; i < 12; i++) {
				// Each tap finds 10 profit waiting, so every pointer-down on the collect button
				// has something to collect.
				lot.AccumulatedProfit.Value = 10;
				ExecuteEvents.Execute(profit.CollectButton.gameObject, new PointerEventData(null), ExecuteEvents.pointerDownHandler);
			}
			game.Seconds(1);
			Assert.Equal(12f, carnival.TapSlider.value);
			// During the carnival, taps fill the slider and tally coins without changing Money.
			// Money changes only when the carnival ends.
			Assert.Equal(money, player.Money.Value);
			Assert.Equal("140", carnival.CoinsCollected.text);
			Assert.Equal("2", carnival.GemsCollected.text);
			// Reaching the first milestone fires a single RewardClaimed trigger on its marker.
			Assert.Equal("RewardClaimed", markers.GetChild(0).GetComponent<Animator>().Triggers.Single());
			// After 20 seconds the carnival has ended: the tallied coins and gems are paid, and
			// the success menu shows the same totals.
			game.Seconds(20);
			Assert.Equal(money + 140, player.Money.Value);
			Assert.Equal(gems + 2, player.Gems.Value);
			Assert.Equal(1, player.CarnivalsUntilPrestige.Value);
			Assert.Equal(Menu.CarnivalSuccessfull, game.Get<UIState>().MenuOpen.Value);
			Assert.Equal("140", success.CoinsCollected.text);
			Assert.Equal("2", success.GemsCollected.text);
		}
	}

	// Job 12
	[Fact]
	public void TappableElementSpawnsAndATapGrantsAWeightedRewardThatFliesToTheHud() {
		using (var game = new GameFixture()) {
			var spawnPoint = UfoSpawnPoint(game);
			// Moving the spawn point away from the origin lets the test tell that particles start
			// from the element's position.
			spawnPoint.transform.position = new Vector3(300, 0, 0);
			var hud = game.Hud();
			// The HUD's gem slerp plus a new coin slerp, so the particles can be checked whichever
			// reward type is rolled.
			var slerps = new[] { Field<SlerpManager>(hud, "GemSlerp"), game.Slerp() };
			Set(hud, "CoinSlerp", slerps[1]);
			// 40 seconds gives the spawner time to place at least one element.
			game.Seconds(40);
			Assert.True(spawnPoint.transform.childCount > 0);
			var element = spawnPoint.transform.GetChild(0).gameObject;
			var given = new List<RewardGiven>();
			game.Get<VisualRewardRunner>().RewardGiven.Subscribe(given.Add);
			ExecuteEvents.Execute(element, new PointerEventData(null), ExecuteEvents.pointerDownHandler);
			game.Frames(1);
			var reward = given.Single();
			Assert.Same(element.transform, reward.SlerpTransform);
			Assert.False(reward.SlerpFromHud);
			Assert.Contains(reward.Reward.Type, new[] { RewardType.addToGems, RewardType.multiplyCoinRate });
			var player = game.Get<PlayerData>();
			// After must equal the player's actual total for the rolled type: gems for addToGems,
			// otherwise money.
			Assert.Equal(reward.After, reward.Reward.Type == RewardType.addToGems ? (BigDouble)player.Gems.Value : player.Money.Value);
			Assert.True(reward.After > reward.Before);
			Assert.False(element.activeSelf);
			game.Frames(10);
			// Passing true includes inactive particles, so particles already back in the pool are
			// counted too.
			var particles = slerps.SelectMany(sm => sm.Pool.GetComponentsInChildren<SlerpParticle>(true)).ToList();
			Assert.NotEmpty(particles);
			Assert.All(particles, p => Assert.Equal(spawnPoint.transform.position, Field<Vector3>(p, "from")));
			game.Seconds(1);
			// Unity's overloaded == reports a destroyed object as null, so this confirms the
			// element was destroyed within a second.
			Assert.True(element == null);
		}
	}

	// Job 13
	[Fact]
	public void SavedZaltatiaPlayerShowsOnTheHelicopter() {
		using (var first = new GameFixture()) {
			first.Get<PlayerData>().ZaltatiaPlayers.Add(ZaltatiaPlayer.Mayor);
			// Restart quits, which saves, and loads the scene again from the same save folder, so
			// the added passenger must come back from the save.
			using (var game = first.Restart()) {
				Assert.Equal(new[] { ZaltatiaPlayer.Mayor }, game.Get<PlayerData>().ZaltatiaPlayers);
				var from = new GameObject("From").AddComponent<TrafficWaypoint>();
				var to = new GameObject("To").AddComponent<TrafficWaypoint>();
				to.transform.position = new Vector3(1000, 0, 0);
				var traffic = new GameObject("Helicopter").AddComponent<TrafficMove>();
				traffic.Waypoints = new[] { from, to };
				var players = new[] { new GameObject("Pilot"), new GameObject("Mayor"), new GameObject("Reporter") };
				var heli = game.Screen<ZaltatiaHelicopterManager>(h => {
					h.traffic = traffic;
					h.Players = players;
					h.ProfilePictureAnimator = GameFixture.UI<Animator>();
					h.RegularHelicopter = new GameObject("Regular");
				});
				game.Seconds(1);
				Assert.False(heli.RegularHelicopter.activeSelf);
				// Only the second object, "Mayor", is active, matching the saved player.
				Assert.Equal(new[] { false, true, false }, players.Select(p => p.activeSelf));
				Assert.Equal("ShowProfilePicture", heli.ProfilePictureAnimator.Triggers.Single());
			}
		}
	}

	// Job 22
	[Fact]
	public void ResourceAndBoosterRewardsFollowTheirType() {
		using (var game = new GameFixture()) {
			var player = game.Get<PlayerData>();
			var rewards = game.Get<RewardService>();
			// Every reward in this test goes through the combined method that handles both
			// boosters and resources.
			Func<RewardType, float, IncomeType, RewardGiven> give = (type, amount, income) =>
				rewards.AddBoosterOrResourceReward(new Reward { Type = type, Amount = amount }, income);
			var gems = give(RewardType.addToGems, 7, IncomeType.GAMEPLAY);
			Assert.Equal(gems.Before + 7, gems.After);
			Assert.Equal(gems.After, (BigDouble)player.Gems.Value);
			player.Money.Value = 100;
			// From 100 money, multiplyCoins by 3 gives 300 for GAMEPLAY income. For GIFT income
			// starting from 0 money, the result must be 100.
			give(RewardType.multiplyCoins, 3, IncomeType.GAMEPLAY);
			Assert.Equal(new BigDouble(300), player.Money.Value);
			player.Money.Value = 0;
			give(RewardType.multiplyCoins, 3, IncomeType.GIFT);
			Assert.Equal(new BigDouble(100), player.Money.Value);
			give(RewardType.addToSilverSuitcases, 2, IncomeType.GAMEPLAY);
			Assert.Equal(2, player.UnopenedSilverSuitcases.Value);
			give(RewardType.multiplyGlobal, 3, IncomeType.GAMEPLAY);
			Assert.Equal(3, player.CityGlobalMultiplier.Value);
			// multiplyGlobal adds to the multiplier, it does not multiply: 3 followed by 2 gives
			// 5.
			give(RewardType.multiplyGlobal, 2, IncomeType.GAMEPLAY);
			Assert.Equal(5, player.CityGlobalMultiplier.Value);
			// An amount of 25 is stored as the fraction 0.25.
			give(RewardType.suitcaseFromAdChanceTo, 25, IncomeType.IAP);
			Assert.Equal(0.25f, player.IAPBundleSuitcaseAdChance.Value);
			// A unique reward is rejected by this method. Assert.Throws requires exactly
			// SystemException, not a subclass.
			Assert.Throws<SystemException>(() => give(RewardType.UniqueBlueprintLegendary, 1, IncomeType.GAMEPLAY));
		}
	}

	/// <summary>
	/// Amount 2 skips 2 hours for addToHours and 2 days, or 48 hours, for addToDays.
	/// </summary>
	[Fact]
	public void TimeSkipRewardsAddHoursOrDaysOfRoundsAndUniqueBlueprintFindsAnUnfoundLegendary() {
		using (var game = new GameFixture()) {
			var rewards = game.Get<RewardService>();
			var runners = game.Get<GameService>().EconomyRunners;
			var lot = runners[0];
			lot.myState.PowerLevel.Value = 1;
			runners[1].myState.ConstructionLevel.Value = 1;
			game.Seconds(1);
			Func<RewardType, BigDouble> skip = type => {
				// Clearing the lot's profit first means the returned value is only what the skip
				// added.
				lot.myState.AccumulatedProfit.Value = 0;
				rewards.AddBoosterReward(new Reward { Type = type, Amount = 2 }, IncomeType.GAMEPLAY);
				return lot.myState.AccumulatedProfit.Value;
			};
			// Expected profit: the hours converted to ticks and divided by the round length, times
			// the lot's idle round profit.
			Func<long, BigDouble> rounds = hours => (hours * TimeSpan.TicksPerHour / lot.fullRoundLength.Value) * lot.currentRoundProfitIdle.Value;
			Assert.Equal(rounds(2), skip(RewardType.addToHours));
			Assert.Equal(rounds(48), skip(RewardType.addToDays));

			var found = game.Get<NewBuildingFoundRunner>();
			// The unique legendary blueprint picks a legendary building not found yet (Mall01
			// here) and sets its level to Amount, with Before 0.
			var given = rewards.AddUniqueReward(new Reward { Type = RewardType.UniqueBlueprintLegendary, Amount = 3 }, IncomeType.GAMEPLAY);
			var state = ((BuildingRewardedSuitcase)given).BuildingState;
			Assert.Equal("Mall01", state.Building.id);
			Assert.Equal(new BigDouble(0), given.Before);
			Assert.Equal(3, state.Level.Value);
			Assert.Same(state, found.NewBuildingFound.Value);
		}
	}

	/// <summary>
	/// Before the first prestige, 1000000 love gives 645. After one prestige, 4000000 gives 2674.
	/// </summary>
	[Fact]
	public void PrestigeKeysFollowTheLoveFormulaCappedOnlyBeforeTheFirstPrestige() {
		using (var game = new GameFixture()) {
			var player = game.Get<PlayerData>();
			var prestige = game.Get<PrestigeRunner>();
			player.Love.Value = 1000000;
			Assert.Equal(new BigDouble(645), prestige.PrestigeMoneyAvailableFromPrestige.Value);
			player.LifetimePrestiges.Value = 1;
			player.Love.Value = 4000000;
			Assert.Equal(new BigDouble(2674), prestige.PrestigeMoneyAvailableFromPrestige.Value);
			// loveRequiredForRelicCount must be the inverse of calculateRelicsGained: 1337 relics
			// round-trip to 1337.
			Assert.Equal(new BigDouble(1337), prestige.calculateRelicsGained(prestige.loveRequiredForRelicCount(1337)));
		}
	}
}
