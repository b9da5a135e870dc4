/*
 * xUnit tests for the lot economy: profit rounds, collecting, building and replacing structures,
 * town upgrades, offline earnings with the welcome-back ad, vehicle movement, BigDouble arithmetic
 * and the price formulas. Most tests build a GameFixture, skip the clock or step frames and
 * seconds, and compare player data and UI text against worked numbers. Times are TimeSpan ticks,
 * 10,000,000 per second.
 */
using System;
using System.Linq;
using Big;
using Spine.Unity;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static GameFixture;

public class EconomyTests {
	/// <summary>
	/// Sends a pointer-click event straight to the object's handlers through ExecuteEvents, with no
	/// EventSystem behind the event data.
	/// </summary>
	static void Click(Component button) {
		ExecuteEvents.Execute(button.gameObject, new PointerEventData(null), ExecuteEvents.pointerClickHandler);
	}

	static BigDouble Big(double value) {
		return new BigDouble(value);
	}

	// Job 1
	[Fact]
	public void LotsEarnInRoundsManualWaitsAutomatedRestartsShortageStops() {
		// Lot 0 is manual at power level 0. After a minute it holds one round of 5 and stays
		// stopped (Started 0, slider hidden), so a second minute adds nothing.
		using (var game = new GameFixture()) {
			var runner = game.Get<GameService>().EconomyRunners[0];
			var lot = runner.myState;
			var screen = game.ProfitScreen(0);
			game.Skip(TimeSpan.FromMinutes(1));
			game.Frames(3);
			Assert.Equal(Big(5), lot.AccumulatedProfit.Value);
			Assert.Equal("5", screen.ProfitAmount.text);
			Assert.False(screen.ProfitSlider.gameObject.activeSelf);
			Assert.Equal(0, lot.Started.Value);
			game.Skip(TimeSpan.FromMinutes(1));
			game.Frames(3);
			Assert.Equal(Big(5), lot.AccumulatedProfit.Value);

			// Power level 1 automates the lot, so it starts at once; 2.5 s later a second round
			// has added 5 and another is under way.
			lot.PowerLevel.Value = 1;
			Assert.True(lot.Started.Value > 0);
			game.Frames(2);
			Assert.True(screen.ProfitSlider.gameObject.activeSelf);
			Assert.InRange(screen.ProfitSlider.fillAmount, 0f, 0.5f);
			game.Skip(TimeSpan.FromSeconds(2.5));
			game.Frames(3);
			Assert.Equal(Big(10), lot.AccumulatedProfit.Value);
			Assert.True(lot.Started.Value > 0);

			// Construction level 25 raises the power requirement above level 1, so the lot loses
			// automation. The running round still pays 750, giving 10 + 750 = 760, and then the
			// lot stops.
			lot.ConstructionLevel.Value = 25;
			Assert.True(runner.PowerShortage.Value);
			Assert.False(runner.Automated.Value);
			game.Skip(TimeSpan.FromSeconds(2.5));
			game.Frames(3);
			Assert.Equal(Big(760), lot.AccumulatedProfit.Value);
			Assert.Equal(0, lot.Started.Value);
		}
	}

	// Job 2
	[Fact]
	public void CollectingAddsMoneyXpAndTextRestartsTheLotAndHidesObjects() {
		// HideAfterCollect gets a 2 s delay. Collection here is triggered by pointer-down, not by
		// a click.
		using (var game = new GameFixture()) {
			var player = game.Get<PlayerData>();
			var screen = game.ProfitScreen(0);
			var hidden = game.Screen<HideAfterCollect>(h => Set(h, "m_delay", 2));
			var lot = game.Get<GameService>().EconomyRunners[0].myState;
			game.Skip(TimeSpan.FromMinutes(1));
			game.Seconds(1);
			var xp = player.Experience.Value;
			// Pointer-down moves the 5 into money, adds 1 xp, restarts the round and shows +5 from
			// the PlusTexts pool. The hidden object reappears once its 2 s delay has passed.
			ExecuteEvents.Execute(screen.CollectButton.gameObject, new PointerEventData(null), ExecuteEvents.pointerDownHandler);
			game.Frames(1);
			Assert.Equal(Big(5), player.Money.Value);
			Assert.Equal(Big(0), lot.AccumulatedProfit.Value);
			Assert.Equal(xp + 1, player.Experience.Value);
			Assert.True(lot.Started.Value > 0);
			Assert.Equal("+5", game.Container.ResolveId<PoolManager>("PlusTexts").GetComponentInChildren<FloatingText>().target.text);
			Assert.False(hidden.gameObject.activeSelf);
			game.Seconds(2.5f);
			Assert.True(hidden.gameObject.activeSelf);

			// With the carnival event on, a second collect leaves money at 5, while the lot's
			// GenerationEarnings count both rounds, 5 + 5 = 10.
			game.Get<CarnivalRunner>().CarnivalEventOn.Value = true;
			game.Skip(TimeSpan.FromMinutes(1));
			game.Seconds(1);
			ExecuteEvents.Execute(screen.CollectButton.gameObject, new PointerEventData(null), ExecuteEvents.pointerDownHandler);
			Assert.Equal(Big(5), player.Money.Value);
			Assert.Equal(Big(10), lot.GenerationEarnings.Value);
		}
	}

	// Job 3
	[Fact]
	public void BuildingAnEmptyLotPaysItsCostAndPlaysTheIntro() {
		// The intro screen starts hidden; UnlockManager is tied to lot 1 and pressed through
		// Click.
		using (var game = new GameFixture()) {
			var player = game.Get<PlayerData>();
			var intro = game.Screen<StructureIntroSequenceManager>(s => {
				s.BuildingNode = new GameObject("Node");
				s.BusinessFoundText = GameFixture.UI<Text>();
			});
			intro.gameObject.SetActive(false);
			var unlock = game.Screen<UnlockManager>(u => {
				u.gameObject.AddComponent<Button>();
				u.UnlockPrice = GameFixture.UI<Text>();
			});
			unlock.Init(1);
			// Building lot 1 costs 25. At 20 coins the click does nothing; at 30 it leaves 5,
			// erects Cafe01 at level 1, hides the unlock button and opens the intro sequence.
			player.Money.Value = 20;
			game.Frames(2);
			Assert.Equal("25", unlock.UnlockPrice.text);
			Click(unlock);
			var lot = player.CityState[1];
			Assert.Equal(0, lot.ConstructionLevel.Value);

			player.Money.Value = 30;
			game.Frames(1);
			Click(unlock);
			game.Frames(1);
			Assert.Equal(Big(5), player.Money.Value);
			Assert.Equal(1, lot.ConstructionLevel.Value);
			Assert.Equal(1, lot.ErectedTimes.Value);
			Assert.Equal(2, player.LifetimeConstructed.Value);
			var cafe = player.BuildingStates.First(b => b.Building.id == "Cafe01");
			Assert.Equal(1, cafe.Level.Value);
			Assert.True(cafe.HasBeenUsed.Value);
			Assert.False(unlock.gameObject.activeSelf);
			Assert.True(intro.gameObject.activeSelf);
			Assert.Equal("You found Cafe!", intro.BusinessFoundText.text);
			Assert.Equal(1, intro.BuildingNode.transform.childCount);
			Assert.True(game.Get<UIState>().ShowingSequence.Value);
		}
	}

	// Job 4
	[Fact]
	public void ReplacingABuildingPaysTheCandidateAndCashesInLove() {
		// Lot 1 carries 4,000,000 generation earnings, shown as 2.67K maximum love (2674).
		// Replacing its Cafe with the Bakery card costs 25 of 100 coins, cashes that love in,
		// resets construction to 1 and earnings to 0, and closes the menu.
		using (var game = new GameFixture()) {
			var player = game.Get<PlayerData>();
			var ui = game.Get<UIState>();
			var lot = player.CityState[1];
			lot.ConstructionLevel.Value = 3;
			lot.GenerationEarnings.Value = 4000000;
			player.BuildingStates.First(b => b.Building.id == "Cafe01").Level.Value = 1;
			player.BuildingStates.First(b => b.Building.id == "Bakery01").Level.Value = 1;
			player.Money.Value = 100;
			var select = game.Screen<StructureSelectManager>(s => {
				s.MenuButton = GameFixture.UI<Button>();
				s.MaximumLove = GameFixture.UI<Text>();
			});
			select.Init(1);
			var menu = game.Screen<StructureSelectMenuManager>(m => {
				m.BusinessInventory = new GameObject("Inventory");
				m.UnlockedAmount = GameFixture.UI<Text>();
				m.ReplacingCardContainer = new GameObject("Replacing");
			});
			ui.MenuOpen.Value = Menu.StructureSelect;
			game.Frames(2);
			Assert.True(select.gameObject.activeSelf);
			Assert.Equal("2.67K", select.MaximumLove.text);
			Click(select.MenuButton);
			game.Frames(1);
			Assert.True(menu.gameObject.activeSelf);
			Assert.Equal("Unlocked 1/3", menu.UnlockedAmount.text);
			Assert.Equal("Cafe", menu.ReplacingCardContainer.GetComponentInChildren<CardManager>().BusinessName.text);
			// Cards are read in child order: Bakery first, then a locked Rare card.
			var cards = Enumerable.Range(0, menu.BusinessInventory.transform.childCount).Select(i => menu.BusinessInventory.transform.GetChild(i).gameObject).ToList();
			Assert.Equal(3, cards.Count);
			Assert.Equal("Rare", cards[1].GetComponent<LockedCardManager>().Rarity.text);
			var card = cards[0].GetComponent<StructureCardManager>();
			Assert.Equal("Bakery", card.BusinessName.text);
			Assert.Equal("25", card.Price.text);
			Assert.Equal("2.67K", card.LoveGained.text);

			Click(card.ReplaceButton);
			game.Frames(1);
			Assert.Equal("Bakery01", lot.Building.Value.id);
			Assert.Equal(Big(75), player.Money.Value);
			Assert.Equal(Big(2674), player.Love.Value);
			Assert.Equal(1, lot.ConstructionLevel.Value);
			Assert.Equal(Big(0), lot.GenerationEarnings.Value);
			Assert.Equal(1, player.BuildingsErected.Value);
			Assert.Equal(Menu.None, ui.MenuOpen.Value);
			Assert.False(menu.gameObject.activeSelf);
		}
	}

	// Job 5
	[Fact]
	public void TownUpgradesAreBoughtMultiplyProfitCutRoundTimeAndShowTheBadge() {
		// The badge shows only while the town screen is active and an item is affordable; 100
		// coins cover the first coin item.
		using (var game = new GameFixture()) {
			var player = game.Get<PlayerData>();
			var runner = game.Get<GameService>().EconomyRunners[0];
			var upgrades = game.Get<PlayerUpgrades>();
			var badge = new GameObject("Badge");
			var town = game.Screen<TownUpgradeManager>(t => t.UpgradeNotification = badge);
			Assert.False(badge.activeSelf);
			player.Money.Value = 100;
			Assert.True(badge.activeSelf);
			town.gameObject.SetActive(false);
			Assert.False(badge.activeSelf);

			town.gameObject.SetActive(true);
			// The first coin item costs 100 and doubles round profit from 5 to 10. The next costs
			// 300, so a buy at 0 coins is refused; after paying 300, the round length is
			// 16,000,000 ticks, 1.6 s.
			town.BuyNextCoinItem();
			Assert.Equal(Big(10), runner.currentRoundProfit.Value);
			Assert.Equal(Big(300), upgrades.NextCoinItem.Value.price);
			town.BuyNextCoinItem();
			Assert.Equal(1, player.CoinUpgrades.Value);
			player.Money.Value = 300;
			town.BuyNextCoinItem();
			Assert.Equal(Big(0), player.Money.Value);
			Assert.Equal(16000000, runner.fullRoundLength.Value);

			// A love item is refused until the tutorial step reaches the LoveUpgrade1 goal. Then
			// the first costs 50 of 250 love, and round profit becomes 5·2·1.5·3 = 45.
			player.Love.Value = 250;
			town.BuyNextLoveItem();
			Assert.Equal(0, player.LoveUpgrades.Value);
			game.Seconds(1.1f);
			player.TutorialStep.Value = game.Get<Economies>().PlayerGoals.FindIndex(goal => goal.ID == "LoveUpgrade1");
			town.BuyNextLoveItem();
			Assert.Equal(1, player.LoveUpgrades.Value);
			Assert.Equal(Big(200), player.Love.Value);
			Assert.Equal(Big(5 * 2 * 1.5 * 3), runner.currentRoundProfit.Value);
		}
	}

	/// <summary>
	/// Welcome-back screen, with its private fields supplied by name.
	/// </summary>
	static WelcomeBackManager WelcomeBack(GameFixture game) {
		return game.Screen<WelcomeBackManager>(w => {
			Set(w, "GoldEarnedText", GameFixture.UI<Text>());
			Set(w, "DoubleButton", new GameObject("Double"));
			Set(w, "LetsGoButton", new GameObject("LetsGo"));
			Set(w, "m_doubleText", GameFixture.UI<Text>());
		});
	}

	/// <summary>
	/// Steps up to 1200 frames until the double button appears, then fails if it never did.
	/// </summary>
	static void AdLoaded(GameFixture game, WelcomeBackManager welcome) {
		var button = Field<GameObject>(welcome, "DoubleButton");
		for (var i = 0; i < 1200 && !button.activeSelf; i++)
			game.Frames(1);
		Assert.True(button.activeSelf);
	}

	static string Text(Component c, string field) {
		return Field<Text>(c, field).text;
	}

	// Job 6
	[Fact]
	public void StartingAfterAnHourAddsOfflineRoundsWithTaxBreakAndOffersTheDouble() {
		// The first session collects one manual round of 5, then sets power level 1 and a 600 s
		// tax break before restarting an hour later in saved time.
		using (var first = new GameFixture()) {
			var lot = first.Get<PlayerData>().CityState[0];
			first.Skip(TimeSpan.FromMinutes(1));
			first.Frames(3);
			// the clock goes back so that the save is written an hour before the next start
			first.Skip(TimeSpan.FromMinutes(-61));
			lot.PowerLevel.Value = 1;
			first.Get<PlayerData>().TaxbreakTimer.Value = 600;
			using (var game = first.Restart()) {
				var player = game.Get<PlayerData>();
				var welcome = WelcomeBack(game);
				game.Frames(1);
				// The offline hour uses up the tax break and adds 5 + 9,000 + 3,000 = 12,005,
				// displayed as 12.0K.
				Assert.Equal(0f, player.TaxbreakTimer.Value);
				Assert.Equal(Big(5 + 1800 * 5 + 300 * 5 * 2), player.CityState[0].AccumulatedProfit.Value);
				Assert.Equal("12.0K", Text(welcome, "GoldEarnedText"));
				Assert.Equal("Double it!", Text(welcome, "m_doubleText"));
				AdLoaded(game, welcome);
			}
		}
	}

	[Fact]
	public void ManualLotEarnsOneRoundOfflineAndTheAdDoublesOrTriplesIt() {
		// The lot is emptied with collectProfits, then an hour passes while the player loop is
		// paused. On resuming, the manual lot holds 5 + 5·2 = 15 and is stopped, and the ad
		// doubles that to 30.
		using (var game = new GameFixture()) {
			var lot = game.Get<PlayerData>().CityState[0];
			var news = game.Get<NewsEventRunner>();
			var welcome = WelcomeBack(game);
			game.Skip(TimeSpan.FromMinutes(1));
			game.Frames(3);
			game.Get<GameService>().EconomyRunners[0].collectProfits();
			game.Get<PlayerData>().TaxbreakTimer.Value = 600;
			PlayerLoop.Pause(true);
			game.Skip(TimeSpan.FromHours(1));
			PlayerLoop.Pause(false);
			game.Frames(3);
			Assert.Equal(Big(5 + 5 * 2), lot.AccumulatedProfit.Value);
			Assert.Equal(0, lot.Started.Value);
			AdLoaded(game, welcome);
			welcome.DoubleButtonClicked();
			game.Seconds(0.5f);
			Assert.Equal(Big(30), lot.AccumulatedProfit.Value);

			// Skips to the next time the clock modulo 55 minutes reads 20.5 minutes. Adding the
			// period before the second % keeps the result non-negative, and a wait under one
			// minute gets a full extra period. At 20 minutes into the period the wait is 0.5 + 55
			// = 55.5 minutes; at 30 it is 45.5.
			var period = TimeSpan.FromMinutes(55).Ticks;
			var wait = (TimeSpan.FromMinutes(20.5).Ticks - game.Get<TimeService>().NowTicks() % period + period) % period;
			game.Skip(TimeSpan.FromTicks(wait < TimeSpan.TicksPerMinute ? wait + period : wait));
			game.Seconds(1.1f);
			// With the daily-triple news active, the button reads Triple it! and the ad triples 30
			// to 90.
			news.ActivateWithoutAd.Value = true;
			game.Frames(2);
			Assert.Equal(NewsEventType.DailyTriple, news.ActiveNewsEvent.Value.NewsType);
			Assert.Equal("Triple it!", Text(welcome, "m_doubleText"));
			AdLoaded(game, welcome);
			welcome.DoubleButtonClicked();
			game.Seconds(0.5f);
			Assert.Equal(Big(90), lot.AccumulatedProfit.Value);
		}
	}

	// Job 14
	[Fact]
	public void VehiclesFollowWaypointsTurnAndPlayTheirSpineStates() {
		using (var game = new GameFixture()) {
			// Components are added while the car is inactive, so none starts before the waypoints,
			// speed and Spine states are set.
			var car = new GameObject("Car");
			car.SetActive(false);
			var skeleton = car.AddComponent<SkeletonAnimation>();
			var states = car.AddComponent<SkeletonAnimationController>();
			states.state = new StringReactiveProperty { Value = "" };
			states.animations = new[] { "Idle", "UR", "DL" }.Select(s => new Animations { state = s, clip = "drive" + s, loop = true }).ToArray();
			// The empty start state lets Entry go to Idle and UR go straight to UR; DL is
			// reachable only from UR.
			states.triggers = new[] {
				new AnimationTrigger { fromState = "", toState = "Idle", eventName = "Entry" },
				new AnimationTrigger { fromState = "", toState = "UR", eventName = "UR" },
				new AnimationTrigger { fromState = "UR", toState = "DL", eventName = "DL" } };
			car.AddComponent<VehicleRotator>().animation = states;
			// The car starts at the origin, where B also lies. A is √8 ≈ 2.83 away, which at speed
			// 4 takes about 0.71 s, so the car is at A by 1 s. It waits 1 s and has left for B by
			// 1.8 s; the arrival before 2.1 s fits a speed of 10 back, about 0.28 s.
			var a = new GameObject("A").AddComponent<TrafficWaypoint>();
			a.transform.position = new Vector3(2, 2, 0);
			a.waitSeconds = 1;
			a.speedOut = 10;
			var b = new GameObject("B").AddComponent<TrafficWaypoint>();
			var move = car.AddComponent<TrafficMove>();
			move.Waypoints = new[] { a, b };
			move.Speed = 4;
			car.SetActive(true);
			Assert.Equal("Idle", states.state.Value);
			game.Seconds(0.5f);
			Assert.Equal("UR", states.state.Value);
			Assert.Equal("driveUR", skeleton.state.GetCurrent(0).Animation.name);
			game.Seconds(0.5f);
			Assert.Equal(a.transform.position, car.transform.position);
			game.Seconds(0.8f);
			Assert.Equal(1, move.CurrentIndex());
			game.Seconds(0.3f);
			Assert.Equal(b.transform.position, car.transform.position);
			Assert.Equal("DL", states.state.Value);
			Assert.Equal("driveDL", skeleton.state.GetCurrent(0).Animation.name);
		}
	}

	[Fact]
	public void BigDoubleArithmeticComparisonFormattingAndParsing() {
		// create(15, 399) is held as 1.5E400. Adding 1 is lost to its precision, and Max picks it
		// over 1e300.
		var huge = BigDouble.create(15, 399);
		Assert.Equal(BigDouble.create(3, 400), huge + huge);
		Assert.Equal(BigDouble.create(2.25, 800), huge * huge);
		Assert.Equal(huge, huge + 1);
		Assert.Equal(BigDouble.create(1, 600), BigDouble.Pow(BigDouble.create(1, 200), 3));
		Assert.Equal(Big(0.5), huge / (huge * 2));
		Assert.Equal(Big(2), Big(5) - 3);
		Assert.True(huge > BigDouble.create(9.9, 399));
		Assert.True(Big(-50) < Big(-2));
		Assert.Equal(huge, BigDouble.Max(huge, Big(1e300)));

		// Display strings keep three significant digits plus a suffix: 12345 shows as 12.3K and
		// 1234567 as 1.23M.
		Assert.Equal("0", BigString.ToString(BigDouble.ZERO));
		Assert.Equal("0.0", BigString.ToString(Big(0.5)));
		Assert.Equal("999", BigString.ToString(Big(999)));
		Assert.Equal("12.3K", BigString.ToString(Big(12345)));
		Assert.Equal("1.23M", BigString.ToString(Big(1234567)));
		Assert.Equal("150aa", BigString.ToString(Big(1.5e17)));

		// Parse must read back ToString's output exactly, for zero, a fraction, a tiny value and a
		// negative huge one.
		foreach (var v in new[] { BigDouble.ZERO, Big(12345.678), Big(1e-7), -huge })
			Assert.Equal(v, BigDouble.Parse(v.ToString()));
		Assert.Equal("250", Big(250).ToString());
		Assert.Equal("1.5E400", huge.ToString());
	}

	[Fact]
	public void ConstructionPowerUpgradeAndLovePricesFollowTheirFormulas() {
		// Round lengths are in ticks: 10,000,000 is 1 s at construction 25 and power 5, and 64
		// coin upgrades cut it to 500,000, or 0.05 s.
		using (var game = new GameFixture()) {
			var player = game.Get<PlayerData>();
			var runner = game.Get<GameService>().EconomyRunners[0];
			var lot = runner.myState;
			var upgrades = game.Get<PlayerUpgrades>();
			Assert.Equal(Big(11), runner.CurrentConstructionPrice.Value);
			Assert.Equal(Big(50), runner.CurrentPowerPrice.Value);
			Assert.Equal(0, runner.PowerRequirement.Value);
			lot.PowerLevel.Value = 3;
			lot.ConstructionLevel.Value = 10;
			Assert.Equal(Big(40), runner.CurrentConstructionPrice.Value);
			Assert.Equal(Big(169), runner.CurrentPowerPrice.Value);
			Assert.Equal(1, runner.PowerRequirement.Value);
			lot.ConstructionLevel.Value = 25;
			lot.PowerLevel.Value = 5;
			Assert.Equal(5, runner.PowerRequirement.Value);
			Assert.Equal(10000000, runner.fullRoundLength.Value);
			player.CoinUpgrades.Value = 64;
			Assert.Equal(500000, runner.fullRoundLength.Value);
			Assert.True(runner.currentRoundProfit.Value > 750 * Big(Math.Pow(6, 16)));

			// Select is lazy, so each coin or love count is set just before its next-item price is
			// read, one after another, when ToList runs.
			var coin = Enumerable.Range(0, 6).Select(i => { player.CoinUpgrades.Value = i; return upgrades.NextCoinItem.Value.price; });
			Assert.Equal(new[] { 100, 300, 600, 1500, 4500, 6750 }.Select(p => Big(p)), coin.ToList());
			var love = Enumerable.Range(0, 4).Select(i => { player.LoveUpgrades.Value = i; return upgrades.NextLoveItem.Value.price; });
			Assert.Equal(new[] { 50, 150, 300, 450 }.Select(p => Big(p)), love.ToList());
		}
	}
}
