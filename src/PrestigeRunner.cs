/*
 * Runs the prestige reset and the reactive values around it, built from player data, settings and
 * economies. Init, run on injection, turns collected love into the relic payout and into progress
 * toward the key requirement. It counts unlocked characters to price the next unlock, and it
 * recomputes the key requirement whenever the lifetime prestige count changes. Prestige pays out,
 * resets currencies and lots, advances the location and theme counters, saves and reloads the Main
 * scene. BuyRandomArtifact spends prestige money to unlock a random locked character.
 */
using UnityEngine;
using UniRx;
using System;
using System.Linq;
using Zenject;
using Big;

public class PrestigeRunner {

	public static readonly BigDouble LEET = new BigDouble(1337);

	[Inject] private GameService game;
	[Inject] private GameSettings settings;
	[Inject] private PlayerData playerData;
	[Inject] private SaveLoad saveLoad;
	[Inject] private BuildingStateLoader buildingLoader;
	[Inject] private Economies economies;
	[Inject(Id="Root")] private GameObject root;

	public ReadOnlyReactiveProperty<BigDouble> LoveRequiredToPrestige;
	public ReadOnlyReactiveProperty<BigDouble> CollectedLove;
	public ReadOnlyReactiveProperty<BigDouble> PrestigeMoneyAvailableFromPrestige;
	public ReadOnlyReactiveProperty<float> PrestigeRequirementReachedPercentage;
	public ReadOnlyReactiveProperty<bool> CanPrestige;
	public Subject<CharacterState> CharacterIntroductionDone = new Subject<CharacterState>();
	public ReadOnlyReactiveProperty<int> UnlockedCharacters;
	public ReadOnlyReactiveProperty<BigDouble> NextCharacterUnlockPrice;
	public ReadOnlyReactiveProperty<BigDouble> CheapestCharacterUpgradePrice;
	public IObservable<CharacterState> CharacterUnlocked;
	public ReadOnlyReactiveProperty<int> AvailableSlots;
	public ReadOnlyReactiveProperty<long> GemsRequiredToIncreaseSlots;

	[Inject]
	void Init() {
		// Slots are the base plus purchased extras, never more than the character count. Example:
		// 3 base + 2 extra with 4 characters gives 4.
		AvailableSlots =
			playerData.ExtraCharacterSlots
					.Select(s => s + settings.AvailableCharacterSlots)
					.Select(s => Math.Min(s, playerData.CharacterStates.Count))
					.ToReadOnlyReactiveProperty();
		GemsRequiredToIncreaseSlots =
			playerData.ExtraCharacterSlots
					.Select(e => (long)settings.SlotPrices.Evaluate(e))
					.ToReadOnlyReactiveProperty();
		// Each character contributes min(level, 1), and CombineLatest re-sums these whenever any
		// level changes.
		UnlockedCharacters = playerData.CharacterStates
			.Select(s => s.Level.Select(l => (int)Math.Min(l, 1)))
			.CombineLatest((a, b) => a + b)
			.ToReadOnlyReactiveProperty();
		// Skip(1) drops the value emitted on subscribe, so only a later change to level 1 counts
		// as an unlock.
		CharacterUnlocked = Observable.Merge(playerData.CharacterStates.Select(state =>
			state.Level.Skip(1).Where(l => l == 1).Select(_ => state)));
		// The count is clamped to the last cost entry, so unlocks past the table's end reuse the
		// final price.
		NextCharacterUnlockPrice = UnlockedCharacters
			.Select(count => Math.Min(count, economies.CharacterUnlockCosts.Count - 1))
			.Select(count => economies.CharacterUnlockCosts[count])
			.ToReadOnlyReactiveProperty();
		CheapestCharacterUpgradePrice = playerData.CharacterStates
			.Select(cs => cs.Level.Select(l => cs.data.upgradeCost(l)))
			.CombineLatest((a, b) => BigDouble.Min(a, b))
			.DistinctUntilChanged()
			.ToReadOnlyReactiveProperty()
		;
		LoveRequiredToPrestige = playerData.KeysRequiredToPrestige
			.Select(m => loveRequiredForRelicCount(m))
			.ToReadOnlyReactiveProperty();

		CollectedLove = playerData.Love.ToReadOnlyReactiveProperty();
		// Relics for the current love, capped before the first prestige, then rounded.
		PrestigeMoneyAvailableFromPrestige = CollectedLove
			.Select(love => calculateRelicsGained(love))
			.Select(relics => capFirstRelics(relics))
			.Select(k => k.RoundSmall())
			.ToReadOnlyReactiveProperty();
		// Progress is love over the love the current key requirement needs, clamped at 1, so
		// CanPrestige turns true at exactly 100%.
		PrestigeRequirementReachedPercentage = LoveRequiredToPrestige
			.CombineLatest(CollectedLove, (req, love) => BigDouble.Min(1, love / req))
			.Select(r => r.ToFloat())
			.ToReadOnlyReactiveProperty();
		CanPrestige = PrestigeRequirementReachedPercentage
			.Select(p => p >= 1)
			.ToReadOnlyReactiveProperty();

		// When a saved requirement above zero exists, the value emitted on subscribe is skipped,
		// so loading keeps it. The subscription is tied to the root GameObject.
		playerData.LifetimePrestiges
			.Skip(playerData.KeysRequiredToPrestige.Value > 0 ? 1 : 0)
			.Select(_ => calculateKeysRequiredToPrestige())
			.Subscribe(keys => playerData.KeysRequiredToPrestige.Value = keys)
            .AddTo(root);
	}

	BigDouble capFirstRelics(BigDouble relics) {
		if (playerData.LifetimePrestiges.Value <= 0)
			return BigDouble.Min(firstPrestigeKeyCap(), relics);
		return relics;
	}

	/// <summary>
	/// Sums the first five unlock costs, or fewer if the table is shorter.
	/// </summary>
	public BigDouble firstPrestigeKeyCap() {
		return economies.CharacterUnlockCosts.Take(5).Aggregate(BigDouble.ZERO, (a, b) => a + b);
	}

	/// <summary>
	/// Greedily spends current prestige money, first on unlocks in cost order up to the slot limit,
	/// then on upgrades. It then prices the next step the leftover money cannot cover.
	/// </summary>
	BigDouble calculateKeysRequiredToPrestige() {
		var moneyToSpend = playerData.PrestigeMoney.Value;
		var characterCount = UnlockedCharacters.Value;
		BigDouble cost;
		while (characterCount < AvailableSlots.Value && moneyToSpend >= (cost = economies.CharacterUnlockCosts[Math.Min(characterCount, economies.CharacterUnlockCosts.Count - 1)])) {
			moneyToSpend -= cost;
			characterCount++;
		}
		// With all slots filled, unlocking is priced at infinity so only upgrades remain as a
		// goal.
		var requiredMoneyToUnlockNext = characterCount >= AvailableSlots.Value
			? BigDouble.PositiveInfinity
			: economies.CharacterUnlockCosts[Math.Min(characterCount, economies.CharacterUnlockCosts.Count - 1)];
		var cheapestUpgradeMoney = playerData.CharacterStates
			.Where(cs => cs.Level.Value > 0)
			.Select(cs =>
			{
				var level = cs.Level.Value;
				BigDouble costsForNextUpgrade;
				// moneyToSpend is shared, so characters earlier in the list use the budget first.
				// Each lambda returns its first unaffordable upgrade price.
				while (moneyToSpend >= (costsForNextUpgrade = cs.data.upgradeCost(level)))
				{
					moneyToSpend -= costsForNextUpgrade;
					level++;
				}
				return costsForNextUpgrade;
			})
			.Aggregate(BigDouble.PositiveInfinity, BigDouble.Min);
		var cheaperCost = cheapestUpgradeMoney * (BigDouble) characterUpgradeMultiplier();
		var currentRequirement = playerData.KeysRequiredToPrestige.Value;
		// Takes the shortfall to the cheaper goal and never goes below the current requirement.
		// Example: current 10, unlock 50, scaled upgrade 40, 5 left over gives max(10, 35) = 35.
		var moneyNeeded = BigDouble.Max(currentRequirement, BigDouble.Min(requiredMoneyToUnlockNext, cheaperCost) - moneyToSpend).RoundSmall();
		// If both goals are infinite, the requirement becomes three times the current prestige
		// money.
		if (moneyNeeded == BigDouble.PositiveInfinity)
		{
			moneyNeeded = playerData.PrestigeMoney.Value * 3;
		}
		return moneyNeeded;
	}

	float characterUpgradeMultiplier() {
		// Shrinks linearly with prestige count. Example: multiplier 2, rate 10, 5 prestiges gives
		// 2·0.5 = 1.
		return settings.PrestigeRequirementUpgradeMultiplier *
			(float) (1 - playerData.LifetimePrestiges.Value / (float) settings.PrestigeRequirementUpgradeMultiplierRateToZero);
	}

	public void Prestige() {
		// The payout must be read before love is reset below.
		game.AddFundsPrestigeMoney(PrestigeMoneyAvailableFromPrestige.Value, "prestige");

		playerData.LastPrestigeLifetimeLove.Value = playerData.LifetimeLove.Value;

		// Generator
		playerData.CarnivalsUntilPrestige.Value = 0;
		playerData.MoneyUntilPrestige.Value = 0;
		playerData.Money.Value = settings.InitialMoneyAfterPrestige;
		playerData.Love.Value = 0;
		playerData.CoinUpgrades.Value = 0;
		playerData.LoveUpgrades.Value = 0;
		playerData.PrestigeHappened.Value = true;

		// LotState
		IncreasePrestigeIndex();
		// Each lot is rebuilt keeping only its block spot and erected count; the town hall
		// restarts at construction level 1 and every other lot at 0.
		playerData.CityState.ForEach(lotState => {
			buildingLoader.parseLotState(new LotState {
				ConstructionLevel = new LongReactiveProperty(buildingLoader.isTownHall(lotState) ? 1 : 0),
				BlockSpot = lotState.BlockSpot,
				ErectedTimes = new LongReactiveProperty(lotState.ErectedTimes.Value)
			}.toJSON(), lotState);
		});
		playerData.BuildingStates.ForEach(buildingState => {
			buildingState.LifetimeLove.Value = 0;
		});
		// Saving before LoadScene lets the reloaded scene start from the reset data.
		saveLoad.Save(playerData, "HardPrestige");
		UnityEngine.SceneManagement.SceneManager.LoadScene("Main");
	}

	void IncreasePrestigeIndex() {
		playerData.LifetimePrestiges.Value += 1;
		// Counters cascade: a location wrap advances the theme, and a theme wrap advances the
		// world counter. Example: with 3 locations, going from 2 to 0 bumps the theme.
		playerData.SubPrestigeIndex.Value = (playerData.SubPrestigeIndex.Value  + 1) % settings.NumPrestigeLocations;
		if (playerData.SubPrestigeIndex.Value == 0) {
			playerData.EpicPrestigeIndex.Value = (playerData.EpicPrestigeIndex.Value + 1) % settings.NumPrestigeThemes;
			// Themes found is capped at NumPrestigeThemes - 1.
			playerData.EpicThemesFound.Value = Mathf.Min(playerData.EpicThemesFound.Value + 1, settings.NumPrestigeThemes - 1);
			if (playerData.EpicPrestigeIndex.Value == 0) {
				playerData.WorldPrestigeCounter.Value += 1;
			}
		}
	}

	public void BuyRandomArtifact() {
		// Returns without buying when every slot is taken; the unlock runs in the purchase
		// callback.
		if (UnlockedCharacters.Value >= AvailableSlots.Value)
			return;
		game.BuyWithPrestigeMoney(NextCharacterUnlockPrice.Value, "unlock_random_artifact", () => {
			var lockedStates = playerData.CharacterStates.Where(s => s.Level.Value <= 0).ToList();
			// Integer Random.Range excludes the upper bound, so the index stays within the locked
			// list.
			var newEnabledCharacter = lockedStates[UnityEngine.Random.Range(0, lockedStates.Count)];
			newEnabledCharacter.Level.Value += 1;
		});
	}

	public BigDouble coinsRequiredForLoveAmount(BigDouble loveAmount) {
		var denom = BigDouble.create(1, settings.PrestigePointFormulaDenominatorExp);
		var root = 1.0 / (double) settings.PrestigePointFormulaRoot;
		var intersect = settings.PrestigePointFormulaIntersect;
		return denom * BigDouble.Pow((loveAmount - intersect) / LEET, root);
	}

	/// <summary>
	/// Inverts calculateRelicsGained: solving relics = LEET·(love/denom)^root + intersect for love
	/// gives this expression.
	/// </summary>
	public BigDouble loveRequiredForRelicCount(BigDouble relicCount) {
		var denom = BigDouble.create(1, settings.HardPrestigePointFormulaDenominatorExp);
		var root = 1.0 / (double) settings.HardPrestigePointFormulaRoot;
		var intersect = settings.HardPrestigePointFormulaIntersect;
		return denom * BigDouble.Pow((relicCount - intersect) / LEET, root);
	}

	public BigDouble calculateRelicsGained(BigDouble loveEarned) {
		var denom = BigDouble.create(1, settings.HardPrestigePointFormulaDenominatorExp);
		var root = (double) settings.HardPrestigePointFormulaRoot;
		var intersect = settings.HardPrestigePointFormulaIntersect;
		// Example: with denom 1, root 0.5 and intersect 0, love 4 gives LEET·2 = 2674 relics.
		return (LEET * BigDouble.Pow(loveEarned / denom, root)).RoundSmall() + intersect;
	}
}
