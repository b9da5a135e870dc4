/*
 * xUnit tests that drive the character collection, character unlocks, suitcases, daily rewards and
 * tutorial goals through a GameFixture. Each test builds a game, supplies the fields a screen
 * needs, steps frames or seconds, and then checks player data and UI text against worked numbers.
 * Helpers set a character's level, spawn a character card prefab, and sum building levels as the
 * blueprint count that suitcases raise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Big;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static GameFixture;

public class CollectionTests {
	static Text TextOf(object target, string field) {
		return GameFixture.Field<Text>(target, field);
	}

	/// <summary>
	/// Finds the player's state for the character with this data id and sets its level; an unknown
	/// id makes Find return null, and the level write then throws.
	/// </summary>
	static CharacterState Character(GameFixture game, int id, long level) {
		var cs = game.Get<PlayerData>().CharacterStates.Find(s => s.data.id == id);
		cs.Level.Value = level;
		return cs;
	}

	/// <summary>
	/// Spawns a character card prefab through the game's instantiator and hands it the state
	/// through the installer's reactive property, so the card's children show that character.
	/// </summary>
	static GameObject Card(GameFixture game, CharacterState cs) {
		var card = game.Get<GameInstantiator>().Instantiate("CharacterUI/CardCharacter");
		card.GetComponent<CharacterStateInstaller>().CharacterStates.Value = cs;
		return card;
	}

	/// <summary>
	/// Blueprint count as the sum of all building levels; suitcase tests compare it before and
	/// after opening, e.g. a normal suitcase adds 5.
	/// </summary>
	static int Blueprints(PlayerData player) {
		return player.BuildingStates.Sum(bs => bs.Level.Value);
	}

	// Job 15
	[Fact]
	public void CollectionCardUpgradesAndRetiresACharacter() {
		// Keys are PrestigeMoney: with 100 keys the level-1 upgrade of character 1 costs 12, so
		// one click leaves 88 and raises the shops booster text from 50 to 80 profit.
		using (var game = new GameFixture()) {
			var player = game.Get<PlayerData>();
			var cs = Character(game, 1, 1);
			player.PrestigeMoney.Value = 100;
			// The lambda gives the collection screen an empty parent for its cards; one frame
			// later six cards exist under it.
			var screen = game.Screen<CharacterCollectionManager>(c => c.Container = new GameObject("Cards"));
			game.Frames(1);
			var cards = screen.Container.GetComponentsInChildren<CharacterStateInstaller>(true);
			Assert.Equal(6, cards.Length);
			// Assert.Equal over two sequences compares them in order, so the active cards must
			// follow the player's character list exactly.
			Assert.Equal(player.CharacterStates, cards.Where(c => c.gameObject.activeSelf).Select(c => c.CharacterStates.Value));
			var card = cards.Single(c => c.gameObject.activeSelf && c.CharacterStates.Value == cs);
			var info = card.GetComponentInChildren<CharacterInfoManager>();
			Assert.Equal("1", info.LevelText.text);
			Assert.Equal("12", info.UpgradePriceText.text);
			Assert.True(info.UpgradeButton.interactable);
			Assert.Equal("The Mayor loves shops.", card.GetComponentInChildren<CharacterDescriptionText>().GetComponent<Text>().text);
			var boosters = card.GetComponentInChildren<CharacterBoosterDescriptionManager>().UpgradeInfoTexts;
			Assert.Equal("50 profit for shops", boosters[0].text);

			info.UpgradeButton.onClick.Invoke();
			game.Frames(1);
			Assert.Equal(2, cs.Level.Value);
			Assert.Equal(new BigDouble(88), player.PrestigeMoney.Value);
			Assert.Equal("2", info.LevelText.text);
			Assert.Equal("80 profit for shops", boosters[0].text);

			CharacterRetirement retired = null;
			game.Get<CharacterRunner>().CharacterRetirements.Subscribe(r => retired = r);
			// Gems are set to the retire cost plus 5, so the retire must take exactly that cost
			// and leave 5; the subscription captures the retirement event so its previous level of
			// 2 can be checked.
			player.Gems.Value = game.Get<GameSettings>().CharacterRetireGemCost + 5;
			card.transform.Find("Info/Retire").GetComponent<Button>().onClick.Invoke();
			Assert.Equal(0, cs.Level.Value);
			Assert.Equal(5, player.Gems.Value);
			Assert.Equal(2, retired.previousLevel);
			Assert.False(card.gameObject.activeSelf);
			// Repeated after retiring: the retired card is hidden, and the visible cards must
			// still match the player's list in order.
			Assert.Equal(player.CharacterStates, cards.Where(c => c.gameObject.activeSelf).Select(c => c.CharacterStates.Value));
		}
	}

	// Character upgrade price, locked and max level
	[Fact]
	public void CharacterUpgradeNeedsKeysAndStopsAtMaxLevel() {
		// The upgrade price at level 9 is 5·1.5⁹+5, about 197 before RoundSmall. That is far above
		// the 10 keys held, so the button is off and UpgradeCharacter changes nothing.
		using (var game = new GameFixture()) {
			var player = game.Get<PlayerData>();
			player.PrestigeMoney.Value = 10;
			var cs = Character(game, 1, 9);
			var info = Card(game, cs).GetComponentInChildren<CharacterInfoManager>();
			game.Frames(1);
			var price = cs.data.upgradeCost(9);
			Assert.Equal(new BigDouble(5 * Math.Pow(1.5, 9) + 5).RoundSmall(), price);
			Assert.False(info.UpgradeButton.interactable);
			info.UpgradeCharacter();
			Assert.Equal(9, cs.Level.Value);

			// With price + 1000 keys, the upgrade takes exactly the price and leaves 1000. Level
			// 10 is the top, so the max-level marker replaces the button and a further call is
			// ignored.
			player.PrestigeMoney.Value = price + 1000;
			Assert.True(info.UpgradeButton.interactable);
			info.UpgradeCharacter();
			game.Frames(1);
			Assert.Equal(10, cs.Level.Value);
			Assert.Equal(new BigDouble(1000), player.PrestigeMoney.Value);
			Assert.True(info.MaxLevelReached.activeSelf);
			Assert.False(info.UpgradeButton.gameObject.activeSelf);
			info.UpgradeCharacter();
			Assert.Equal(10, cs.Level.Value);

			// The level-0 card's button stays off while 1000 keys are still held, so a locked
			// character cannot be upgraded whatever the price; the true flag also finds
			// CharacterInfoManager on inactive children.
			var locked = Card(game, Character(game, 2, 0)).GetComponentInChildren<CharacterInfoManager>(true);
			game.Frames(1);
			Assert.False(locked.UpgradeButton.interactable);
		}
	}

	// Job 16
	[Fact]
	public void KeysUnlockARandomLockedCharacter() {
		// Unlock prices trace 10 then 25. 30 keys leave 20 after the first unlock, too few for the
		// second; 135 pays 25 and leaves 110; with both slots filled, a fourth try neither unlocks
		// nor charges.
		using (var game = new GameFixture()) {
			var player = game.Get<PlayerData>();
			var prestige = game.Get<PrestigeRunner>();
			player.PrestigeMoney.Value = 30;
			Assert.Equal(new BigDouble(10), prestige.NextCharacterUnlockPrice.Value);
			Assert.Equal(2, prestige.AvailableSlots.Value);
			prestige.BuyRandomArtifact();
			Assert.Equal(new BigDouble(20), player.PrestigeMoney.Value);
			Assert.Single(player.CharacterStates, s => s.Level.Value == 1);
			Assert.Equal(1, prestige.UnlockedCharacters.Value);
			Assert.Equal(new BigDouble(25), prestige.NextCharacterUnlockPrice.Value);
			prestige.BuyRandomArtifact();
			Assert.Equal(1, prestige.UnlockedCharacters.Value);
			Assert.Equal(new BigDouble(20), player.PrestigeMoney.Value);
			player.PrestigeMoney.Value = 135;
			prestige.BuyRandomArtifact();
			// both slots full: nothing unlocks and the keys stay
			prestige.BuyRandomArtifact();
			Assert.Equal(2, prestige.UnlockedCharacters.Value);
			Assert.Equal(new BigDouble(110), player.PrestigeMoney.Value);
			// every character unlocked, with slots to spare
			player.ExtraCharacterSlots.Value = 2;
			prestige.BuyRandomArtifact();
			Assert.Equal(3, prestige.UnlockedCharacters.Value);
			// Here the balance is checked unchanged rather than the unlock count, so a buy with
			// nothing left to unlock must not take keys.
			player.PrestigeMoney.Value = 275;
			prestige.BuyRandomArtifact();
			Assert.Equal(new BigDouble(275), player.PrestigeMoney.Value);
		}
	}

	// Job 17
	[Fact]
	public void TownUpgradeShowsAPriceCuttingVip() {
		// Character 3 at level 1 is the VIP shown. Two frames pass before CoinUpgrades rises by
		// one, which is the town-upgrade event the screen reacts to.
		using (var game = new GameFixture()) {
			Character(game, 3, 1);
			var screen = game.Screen<ShowCharacterIndicatorOnUpgrade>(s => Set(s, "m_prefabCharacterIndicator", Resources.Load("CharacterUI/CharacterIndicator")));
			game.Frames(2);
			game.Get<PlayerData>().CoinUpgrades.Value += 1;
			game.Frames(1);
			Assert.Equal(1, screen.transform.childCount);
			Assert.Contains(screen.GetComponentsInChildren<Transform>(), t => t.name.StartsWith("CharacterImage3"));
			Assert.Contains(AudioController.Instance.Queued, e => e.name == "vip_male_emote");
			// The indicator and its emote sound appear on the next frame, and the indicator is
			// gone 1.3 s later.
			game.Seconds(1.3f);
			Assert.Equal(0, screen.transform.childCount);
		}
	}

	/// <summary>
	/// Builds a suitcase button screen of type T with the button, badge text and badge object that
	/// every SuitcaseManager subtype here reads; the fields are set by name through the fixture's
	/// Set.
	/// </summary>
	static SuitcaseManager SuitcaseScreen<T>(GameFixture game) where T : SuitcaseManager {
		return game.Screen<T>(s => {
			Set(s, "OpenSuitcaseButton", GameFixture.UI<Button>());
			Set(s, "SuitcaseAmountBadgeText", GameFixture.UI<Text>());
			Set(s, "SuitcaseAmountBadgeGameObject", new GameObject("Badge"));
		});
	}

	// Job 18
	[Fact]
	public void FoundSuitcaseIsAnnouncedAndOpened() {
		// A suitcase found through ads is announced after 1.1 s, which also shows the badge and a
		// count of 1.
		using (var game = new GameFixture()) {
			var player = game.Get<PlayerData>();
			var runner = game.Get<SuitcaseRunner>();
			var normal = SuitcaseScreen<SuitcaseManager>(game);
			var badge = game.Screen<SuitcaseBadgeManager>();
			game.Screen<SuitcaseFoundManager>(f => {
				f.AdSource = new GameObject("Ad").transform;
				f.slerps = game.Slerp();
			});
			var notes = new List<string>();
			game.Get<UIState>().Notifications.Subscribe(notes.Add);

			runner.Found(SuitcaseSource.Ads);
			game.Seconds(1.1f);
			Assert.Contains("Suitcase found after watching a video!", notes);
			Assert.True(badge.gameObject.activeSelf);
			Assert.Equal("1", TextOf(normal, "SuitcaseAmountBadgeText").text);

			// Opening a normal suitcase adds 5 blueprints plus money equal to the larger of the
			// balance and 100. So 0 coins become 100, and 250 would become 500.
			var blueprints = Blueprints(player);
			var money = player.Money.Value;
			normal.Open();
			game.Frames(1);
			Assert.Equal(0, player.UnopenedSuitcases.Value);
			Assert.Equal(1, player.LifetimeSuitcases.Value);
			Assert.Equal(blueprints + 5, Blueprints(player));
			Assert.Equal(money + BigDouble.Max(money, 100), player.Money.Value);
			Assert.False(badge.gameObject.activeSelf);

			player.UnopenedGoldenSuitcases.Value = 1;
			// The helper returns the base type, so the result is cast to reach
			// GoldenSuitcaseManager. The golden suitcase adds 20 blueprints, bringing the total to
			// 25.
			var golden = (GoldenSuitcaseManager)SuitcaseScreen<GoldenSuitcaseManager>(game);
			golden.Open();
			Assert.Equal(0, player.UnopenedGoldenSuitcases.Value);
			Assert.Equal(blueprints + 25, Blueprints(player));

			// Silver and diamond suitcases come as rewards (daily rewards, bundles) and have their own buttons.
			var rewards = game.Get<RewardService>();
			// The rewards parsed from these strings add one silver and one diamond suitcase.
			// Together they add 50 blueprints, taking the total from 25 to 75, and once none is
			// left the badge hides.
			rewards.AddResourceReward(Reward.parseReward("addToSilverSuitcasesX1"), IncomeType.IAP);
			rewards.AddResourceReward(Reward.parseReward("addToDiamondSuitcasesX1"), IncomeType.IAP);
			Assert.True(badge.gameObject.activeSelf);
			var silver = SuitcaseScreen<SilverSuitcaseManager>(game);
			var diamond = SuitcaseScreen<DiamondSuitcaseManager>(game);
			game.Frames(1);
			Assert.Equal("1", TextOf(silver, "SuitcaseAmountBadgeText").text);
			silver.Open();
			diamond.Open();
			Assert.Equal(0, player.UnopenedSilverSuitcases.Value);
			Assert.Equal(0, player.UnopenedDiamondSuitcases.Value);
			Assert.Equal(blueprints + 75, Blueprints(player));
			Assert.False(badge.gameObject.activeSelf);

			game.Screen<SuitcaseInfoManager>().OpenNext();
			Assert.Equal(Menu.SuitcaseInfo, game.Get<UIState>().MenuOpen.Value);
		}
	}

	/// <summary>
	/// Normal suitcase shop screen, with its buy button and price text supplied.
	/// </summary>
	static PurchaseSuitcaseNormalManager NormalShop(GameFixture game) {
		return game.Screen<PurchaseSuitcaseNormalManager>(p => {
			p.NormalSuitcaseButton = GameFixture.UI<Button>();
			p.NormalPrice = GameFixture.UI<Text>();
		});
	}

	// Job 19
	[Fact]
	public void BuyingANormalSuitcaseRaisesItsPrice() {
		// After 1.1 s and tutorial step 2 the shop is open. 250 coins pay the price of 100, the
		// opened suitcase adds the larger of 150 and 100 to give 300, and the next price rises to
		// 150.
		using (var game = new GameFixture()) {
			var player = game.Get<PlayerData>();
			game.Seconds(1.1f);
			player.TutorialStep.Value = 2;
			player.Money.Value = 250;
			var shop = NormalShop(game);
			var blueprints = Blueprints(player);
			Assert.Equal("100", shop.NormalPrice.text);
			shop.NormalSuitcaseButton.onClick.Invoke();
			game.Frames(1);
			Assert.Equal(new BigDouble(150), player.SuitcasePrice.Value);
			Assert.Equal("150", shop.NormalPrice.text);
			Assert.Equal(1, player.LifetimeSuitcases.Value);
			Assert.Equal(blueprints + 5, Blueprints(player));
			Assert.Equal(new BigDouble(300), player.Money.Value);
		}
	}

	// Normal suitcase: gated by the tutorial step and by the price
	[Fact]
	public void NormalSuitcaseNeedsTheTutorialStepAndItsPrice() {
		// The button is off until both the 1.1 s wait and tutorial step 2 are reached. At 99
		// coins, one below the price of 100, it turns off again, and a forced click changes
		// neither money, price nor lifetime count.
		using (var game = new GameFixture()) {
			var player = game.Get<PlayerData>();
			player.Money.Value = 150;
			var shop = NormalShop(game);
			Assert.False(shop.NormalSuitcaseButton.interactable);
			game.Seconds(1.1f);
			player.TutorialStep.Value = 2;
			Assert.True(shop.NormalSuitcaseButton.interactable);
			player.Money.Value = 99;
			Assert.False(shop.NormalSuitcaseButton.interactable);
			shop.NormalSuitcaseButton.onClick.Invoke();
			Assert.Equal(new BigDouble(99), player.Money.Value);
			Assert.Equal(new BigDouble(100), player.SuitcasePrice.Value);
			Assert.Equal(0, player.LifetimeSuitcases.Value);
		}
	}

	// Job 20
	[Fact]
	public void GemSuitcasesAreBoughtWithGems() {
		// Silver shows a price of 20. The expected gem balance is 250 − 20 − 50 − 150 + 10 = 40,
		// the three suitcases add 70 blueprints, and no menu is left open afterwards.
		using (var game = new GameFixture()) {
			var player = game.Get<PlayerData>();
			game.Seconds(1.1f);
			player.TutorialStep.Value = 2;
			player.Gems.Value = 250;
			var silver = game.Screen<PurchaseSuitcaseSilverManager>(p => { p.SilverSuitcaseButton = GameFixture.UI<Button>(); p.SilverPrice = GameFixture.UI<Text>(); });
			var gold = game.Screen<PurchaseSuitcaseGoldManager>(p => { p.GoldenSuitcaseButton = GameFixture.UI<Button>(); p.GoldenPrice = GameFixture.UI<Text>(); });
			var diamond = game.Screen<PurchaseSuitcaseDiamondManager>(p => { p.DiamondSuitcaseButton = GameFixture.UI<Button>(); p.DiamondPrice = GameFixture.UI<Text>(); });
			var blueprints = Blueprints(player);
			Assert.Equal("20", silver.SilverPrice.text);
			silver.SilverSuitcaseButton.onClick.Invoke();
			gold.GoldenSuitcaseButton.onClick.Invoke();
			diamond.DiamondSuitcaseButton.onClick.Invoke();
			game.Frames(1);
			Assert.Equal(250 - 20 - 50 - 150 + 10, player.Gems.Value);
			Assert.Equal(3, player.LifetimeSuitcases.Value);
			Assert.Equal(blueprints + 70, Blueprints(player));
			Assert.Equal(Menu.None, game.Get<UIState>().MenuOpen.Value);
		}
	}

	// Gem shortfall: a suitcase opens the gem offer covering what is missing
	[Fact]
	public void GemShortfallOffersTheSmallestCoveringPack() {
		// With 100 gems the diamond click charges nothing and opens the not-enough-gems menu with
		// a 100-gem offer. Calling NotEnoughGems(500) directly replaces it with a 550-gem offer.
		using (var game = new GameFixture()) {
			var player = game.Get<PlayerData>();
			var ui = game.Get<UIState>();
			var offer = game.Get<NotEnoughGemsRunner>().GemOffer;
			game.Seconds(1.1f);
			player.TutorialStep.Value = 2;
			player.Gems.Value = 100;
			var diamond = game.Screen<PurchaseSuitcaseDiamondManager>(p => { p.DiamondSuitcaseButton = GameFixture.UI<Button>(); p.DiamondPrice = GameFixture.UI<Text>(); });
			diamond.DiamondSuitcaseButton.onClick.Invoke();
			Assert.Equal(100, player.Gems.Value);
			Assert.Equal(0, player.LifetimeSuitcases.Value);
			Assert.Equal(Menu.NotEnoughGems, ui.MenuOpen.Value);
			Assert.Equal(100f, offer.Value.Reward.Amount);
			game.Get<NotEnoughGemsRunner>().NotEnoughGems(500);
			Assert.Equal(550f, offer.Value.Reward.Amount);
		}
	}

	// Job 21
	[Fact]
	public void FirstSuitcasePlaysTheUpgradeReveal() {
		// The tutorial opening reveal puts one building under each node and shows a Profit x2
		// upgrade. SequenceComplete clears the new node and ends ShowingSequence after a frame.
		using (var game = new GameFixture()) {
			var player = game.Get<PlayerData>();
			var ui = game.Get<UIState>();
			var reveal = game.Screen<StructureUpgradeSequenceManager>(s => {
				s.OldBuildingNode = new GameObject("Old");
				s.NewBuildingNode = new GameObject("New");
				s.UpgradeValue = GameFixture.UI<Text>();
				s.BusinessUpgradedText = GameFixture.UI<Text>();
			});
			var runner = game.Get<SuitcaseRunner>();
			runner.Found(SuitcaseSource.Collects);
			runner.StartOpeningSequenceTutorial();
			Assert.True(ui.ShowingSequence.Value);
			Assert.Equal(1, reveal.OldBuildingNode.transform.childCount);
			Assert.Equal(1, reveal.NewBuildingNode.transform.childCount);
			Assert.EndsWith("upgraded!", reveal.BusinessUpgradedText.text);
			Assert.Equal("Profit x2", reveal.UpgradeValue.text);
			reveal.SequenceComplete();
			game.Frames(1);
			Assert.False(ui.ShowingSequence.Value);
			Assert.Equal(0, reveal.NewBuildingNode.transform.childCount);

			// Every building a blueprint short of a structure level: the golden suitcase's reveals play in turn.
			player.BuildingStates.ForEach(bs => bs.Level.Value = 4);
			// With every building at level 4, completing the first golden reveal starts another on
			// the next frame, so the sequence keeps showing with a new building in place.
			runner.StartOpeningBoughtGoldenSequence();
			reveal.SequenceComplete();
			game.Frames(1);
			Assert.True(ui.ShowingSequence.Value);
			Assert.True(reveal.gameObject.activeSelf);
			Assert.Equal(1, reveal.NewBuildingNode.transform.childCount);
		}
	}

	/// <summary>
	/// The object stays inactive while the installer and widget are added, because Unity delays
	/// Awake and OnEnable of components on an inactive object until it is activated. This runs them
	/// only after InjectGameObject has filled their fields.
	/// </summary>
	static T DayWidget<T>(GameFixture game, int day, Action<T> setup = null) where T : MonoBehaviour {
		var go = new GameObject("Day" + day);
		go.SetActive(false);
		go.AddComponent<DailyRewardInstaller>().Day = day;
		var widget = go.AddComponent<T>();
		if (setup != null) setup(widget);
		game.Container.InjectGameObject(go);
		go.SetActive(true);
		return widget;
	}

	// Job 23
	[Fact]
	public void DailyRewardIsCollectedOncePerDay() {
		// The day-0 widgets should show 10 gems and the active state, and the day-3 house widget
		// 4; three frames are stepped before checking.
		using (var game = new GameFixture()) {
			var player = game.Get<PlayerData>();
			var daily = game.Get<DailyRewardsRunner>();
			var amount = DayWidget<DailyRewardAmountText>(game, 0, w => w.gameObject.AddComponent<Text>());
			var state = DayWidget<DailyRewardEnabledWhenState>(game, 0, w => w.State = DailyRewardState.Active);
			var dayText = game.Screen<DailyRewardDayText>(d => d.gameObject.AddComponent<Text>());
			var house = DayWidget<DailyRewardHouseVisualLevelText>(game, 3, w => w.gameObject.AddComponent<Text>());
			var icon = game.Screen<DailyRewardIcon>();
			game.Frames(3);
			Assert.Equal("4", house.GetComponent<Text>().text);
			Assert.Equal(1, icon.transform.childCount);
			Assert.True(daily.RewardAvailable.Value);
			Assert.Equal("10", amount.GetComponent<Text>().text);
			Assert.True(state.gameObject.activeSelf);
			Assert.Equal("1/7", dayText.GetComponent<Text>().text);

			// Collecting pays the 10 gems and advances ActiveDay to 1, yet the day label still
			// reads 1/7.
			daily.CollectReward();
			game.Frames(3);
			Assert.Equal(10, player.Gems.Value);
			Assert.Equal(1, daily.ActiveDay.Value);
			Assert.False(daily.RewardAvailable.Value);
			Assert.Equal("1/7", dayText.GetComponent<Text>().text);
			Assert.False(state.gameObject.activeSelf);
		}
	}

	// Daily reward days and cycles
	[Fact]
	public void DailyRewardsAdvanceDaysThenCycles() {
		// A day's skip plus one second makes the next reward available, and collecting it moves
		// ActiveDay to 2.
		using (var game = new GameFixture()) {
			var player = game.Get<PlayerData>();
			var daily = game.Get<DailyRewardsRunner>();
			daily.CollectReward();
			game.Skip(TimeSpan.FromDays(1));
			game.Seconds(1);
			Assert.True(daily.RewardAvailable.Value);
			daily.CollectReward();
			Assert.Equal(2, daily.ActiveDay.Value);

			// openAllDailyRewards jumps to day 7 and grants a golden suitcase without starting a
			// new cycle. The next day starts cycle 1 at day 0, whose first reward is 20 gems
			// rather than 10.
			game.Get<RewardService>().AddResourceReward(Reward.parseReward("openAllDailyRewardsX1"), IncomeType.IAP);
			Assert.Equal(7, daily.ActiveDay.Value);
			Assert.Equal(1, player.UnopenedGoldenSuitcases.Value);
			Assert.Equal(0, player.DailyGiftCycleIndex.Value);

			game.Skip(TimeSpan.FromDays(1));
			game.Seconds(1);
			Assert.Equal(1, player.DailyGiftCycleIndex.Value);
			Assert.Equal(0, daily.ActiveDay.Value);
			var gems = player.Gems.Value;
			daily.CollectReward();
			Assert.Equal(gems + 20, player.Gems.Value);
		}
	}

	// Job 24
	[Fact]
	public void TutorialGoalShowsProgressAndRewardsCompletion() {
		// At tutorial step 1 the goal asks for one suitcase, and the hint for step Suitcase1
		// shows. Opening a suitcase pays 5 gems, advances to step 2 and hides the hint, and the
		// next goal appears 1.1 s later.
		using (var game = new GameFixture()) {
			var player = game.Get<PlayerData>();
			game.Seconds(1.1f);
			player.TutorialStep.Value = 1;
			var goal = game.Screen<TutorialGoalManager>(g => {
				Set(g, "Panel", new GameObject("Panel"));
				Set(g, "GoalText", GameFixture.UI<Text>());
				Set(g, "ProgressSlider", GameFixture.UI<Slider>());
				Set(g, "ProgressText", GameFixture.UI<Text>());
				Set(g, "EntryAnimator", GameFixture.UI<Animator>());
			});
			var hint = game.Screen<TutorialSetActive>(t => { Set(t, "Step", "Suitcase1"); Set(t, "Op", TutorialSetActiveOp.Equals); });
			game.Seconds(1.1f);
			Assert.Equal("Open a suitcase", TextOf(goal, "GoalText").text);
			Assert.Equal("0/1", TextOf(goal, "ProgressText").text);
			Assert.True(hint.gameObject.activeSelf);

			player.UnopenedSuitcases.Value = 1;
			game.Get<SuitcaseRunner>().StartOpeningSequenceNormal();
			game.Frames(1);
			Assert.Equal(5, player.Gems.Value);
			Assert.Equal(2, player.TutorialStep.Value);
			Assert.False(hint.gameObject.activeSelf);
			game.Seconds(1.1f);
			Assert.Equal("Collect 500 coins", TextOf(goal, "GoalText").text);
		}
	}

	// Goal completion fires once, after a showing sequence ends
	[Fact]
	public void GoalCompletionWaitsForTheSequenceAndFiresOnce() {
		// While ShowingSequence is true, two suitcases open but the goal pays nothing. Once it
		// turns false, one frame pays 5 gems and moves to step 2, and 1.1 s later neither has
		// changed, so the second opening does not pay twice.
		using (var game = new GameFixture()) {
			var player = game.Get<PlayerData>();
			var ui = game.Get<UIState>();
			game.Seconds(1.1f);
			player.TutorialStep.Value = 1;
			game.Seconds(1.1f);
			ui.ShowingSequence.Value = true;
			player.UnopenedSuitcases.Value = 2;
			var runner = game.Get<SuitcaseRunner>();
			runner.StartOpeningSequenceNormal();
			runner.StartOpeningSequenceNormal();
			game.Frames(1);
			Assert.Equal(0, player.Gems.Value);
			Assert.Equal(1, player.TutorialStep.Value);
			ui.ShowingSequence.Value = false;
			game.Frames(1);
			Assert.Equal(5, player.Gems.Value);
			Assert.Equal(2, player.TutorialStep.Value);
			game.Seconds(1.1f);
			Assert.Equal(5, player.Gems.Value);
			Assert.Equal(2, player.TutorialStep.Value);
		}
	}
}
