using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Big;
using UniRx;
using UnityEngine;
using Zenject;

/// <summary>
/// The boosters of every character, live with their levels, and what they add up to per target:
/// buildings (filters category / building), active elements (element) and town upgrades (type coin / love).
/// A booster without filters applies to every target.
/// </summary>
public class CharacterRunner
{
	[Inject] PlayerData playerData;
	[Inject] GameService gameService;
	[Inject] GameSettings settings;
	[Inject] UIState uiState;
	[Inject] NotEnoughGemsRunner gemsRunner;
	[Inject(Id = "Root")] GameObject root;

	public List<CharacterBooster> CharacterBoosters;
	public List<TargetedCharacterBooster<BuildingState>> BuildingCharacterBoosters;
	public IObservable<BigDouble> CoinUpgradeCostMultiplier;
	public IObservable<BigDouble> LoveUpgradeCostMultiplier;
	public Subject<CharacterRetirement> CharacterRetirements = new Subject<CharacterRetirement>();

	Dictionary<ActiveElementType, ReadOnlyReactiveProperty<int>> cooldownMinus;
	Dictionary<ActiveElementType, ReadOnlyReactiveProperty<BigDouble>> elementMultiplier;

	[Inject]
	void Init() {
		CharacterBoosters = playerData.CharacterStates.SelectMany(cs => cs.data.boosterDatas.Select(data => new CharacterBooster {
			Data = data,
			Character = cs,
			CurrentMultiplier = cs.Level.Select(l => data.currentMultiplier(l)).ToReadOnlyReactiveProperty()
		})).ToList();

		BuildingCharacterBoosters = CharacterBoosters.Select(b => new TargetedCharacterBooster<BuildingState> {
			Booster = b,
			AppliesToTarget = bs => appliesTo(b, key => key == "category" ? (object)bs.Building.category : key == "building" ? bs.Building.id : null)
		}).ToList();

		CoinUpgradeCostMultiplier = upgradeCostMultiplier("coin");
		LoveUpgradeCostMultiplier = upgradeCostMultiplier("love");

		var elementTypes = Enum.GetValues(typeof(ActiveElementType)).Cast<ActiveElementType>().ToList();
		cooldownMinus = elementTypes.ToDictionary(t => t, t => Aggregate(elementBoosters(CharacterBoosterType.minusActiveElementCooldown, t), BigDouble.ZERO, (a, b) => a + b)
			.Select(s => s.ToInt()).ToReadOnlyReactiveProperty());
		elementMultiplier = elementTypes.ToDictionary(t => t, t => Aggregate(elementBoosters(CharacterBoosterType.multiplyActiveReward, t), BigDouble.one, (a, b) => a * b)
			.ToReadOnlyReactiveProperty());

		// The character card's retire button sends its character here.
		uiState.CharacterDetails.Subscribe(Retire).AddTo(root);
	}

	/// <summary>
	/// Product of the current multipliers of the boosters of this type that apply to the building; 1 with none.
	/// </summary>
	public IObservable<BigDouble> AggregateBuildingMultiplier(BuildingState bs, CharacterBoosterType type) {
		return Aggregate(BuildingCharacterBoosters.Where(b => b.Booster.Data.type == type && b.AppliesToTarget(bs)).Select(b => b.Booster), BigDouble.one, (a, b) => a * b);
	}

	/// <summary>
	/// Sum of the current values of the chosen boosters; 0 with none.
	/// </summary>
	public IObservable<BigDouble> AggregateAbsoluteValue(IEnumerable<TargetedCharacterBooster<BuildingState>> boosters, Func<TargetedCharacterBooster<BuildingState>, bool> predicate) {
		return Aggregate(boosters.Where(predicate).Select(b => b.Booster), BigDouble.ZERO, (a, b) => a + b);
	}

	/// <summary>
	/// Seconds added to the element's cooldown (negative shortens it).
	/// </summary>
	public ReadOnlyReactiveProperty<int> ActiveElementCooldownMinus(ActiveElementType type) {
		return cooldownMinus[type];
	}

	public ReadOnlyReactiveProperty<BigDouble> ActiveElementMultiplier(ActiveElementType type) {
		return elementMultiplier[type];
	}

	/// <summary>
	/// Retiring sends an unlocked character back to level 0 for gems, freeing its slot.
	/// </summary>
	public void Retire(CharacterState cs) {
		var previousLevel = cs.Level.Value;
		if (previousLevel <= 0)
			return;
		var cost = settings.CharacterRetireGemCost;
		gameService.BuyWithGems(cost, "retire_character", () => {
			cs.Level.Value = 0;
			CharacterRetirements.OnNext(new CharacterRetirement { previousLevel = previousLevel, gemCost = new BigDouble(cost), characterData = cs.data });
		}, () => gemsRunner.NotEnoughGems(cost - playerData.Gems.Value));
	}

	IObservable<BigDouble> upgradeCostMultiplier(string upgradeType) {
		return Aggregate(CharacterBoosters.Where(b => b.Data.type == CharacterBoosterType.minusUpgradesPrice && appliesTo(b, key => key == "type" ? upgradeType : null)), BigDouble.one, (a, b) => a * b);
	}

	IEnumerable<CharacterBooster> elementBoosters(CharacterBoosterType type, ActiveElementType element) {
		return CharacterBoosters.Where(b => b.Data.type == type && appliesTo(b, key => key == "element" ? element.ToString() : null));
	}

	static IObservable<BigDouble> Aggregate(IEnumerable<CharacterBooster> boosters, BigDouble none, Func<BigDouble, BigDouble, BigDouble> fold) {
		var values = boosters.Select(b => b.CurrentMultiplier.AsObservable()).ToList();
		return values.Count == 0 ? Observable.Return(none) : values.CombineLatest(fold);
	}

	/// <summary>
	/// Every filter must hold; a filter on a key the target does not have fails.
	/// "=" compares the text, "&lt;" and "&gt;" compare numbers.
	/// </summary>
	static bool appliesTo(CharacterBooster booster, Func<string, object> valueOf) {
		return booster.Data.filtersRaw.All(f => {
			var actual = valueOf(f.key);
			if (actual == null)
				return false;
			if (f.op == "=")
				return actual.ToString() == f.value;
			var diff = Convert.ToDouble(actual, CultureInfo.InvariantCulture) - double.Parse(f.value, CultureInfo.InvariantCulture);
			return f.op == "<" ? diff < 0 : diff > 0;
		});
	}
}
