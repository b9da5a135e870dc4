/*
 * Counts, finds and opens suitcases of four types and queues the reveals that opening triggers. A
 * found suitcase raises the normal count and is opened by taking one from its type's unopened
 * count, while a bought one skips the count. Each opening raises building levels by the row's
 * blueprint count, pays the row's reward and reports on SuitcasesOpened. Reveals run only while no
 * sequence shows, and playSequences runs again a frame after ShowingSequence turns false. Opening
 * a type needs a row for it in the "suitcases" table, or contents[type] throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Big;
using UniRx;
using UnityEngine;
using Zenject;

/// <summary>
/// Why a suitcase was found, sent on SuitcasesFound.
/// </summary>
public enum SuitcaseSource {
	Collects,
	Ads
}

public enum SuitcaseType {
	Normal,
	Silver,
	Golden,
	Diamond
}

/// <summary>
/// Finds and opens suitcases. Found ones come from tutorial rewards and, by chance, from watched ads.
/// Opening one gives blueprints to buildings picked by rarity (the "suitcases" table) and its reward.
/// A first find plays the building intro, a structure level reached plays the upgrade reveal, one sequence at a time.
/// </summary>
public class SuitcaseRunner
{
	[Inject] PlayerData playerData;
	[Inject] GameService gameService;
	[Inject] RewardService rewardService;
	[Inject] VisualRewardRunner visualRewards;
	[Inject] BlueprintLevels blueprintLevels;
	[Inject] NewBuildingFoundRunner foundRunner;
	[Inject] TutorialRunner tutorialRunner;
	[Inject] AdService ads;
	[Inject] NewsEventRunner newsRunner;
	[Inject] UIState uiState;
	[Inject] BuildingStateLoader buildingLoader;
	[Inject(Id = "Root")] GameObject root;

	/// <summary>
	/// True while the four unopened counts sum above zero. Counts 1, 0, 2, 0 give 3, so true.
	/// </summary>
	public IObservable<bool> HasSuitcases;
	public Subject<SuitcaseSource> SuitcasesFound = new Subject<SuitcaseSource>();
	public Subject<SuitcaseOpened> SuitcasesOpened = new Subject<SuitcaseOpened>();
	public Subject<BuildingRewardedSuitcase> BuildingUpgradeFound = new Subject<BuildingRewardedSuitcase>();

	Dictionary<SuitcaseType, SuitcaseContent> contents;
	/// <summary>
	/// Reveal actions, run in order only while ShowingSequence is false, so one that sets it holds
	/// back the rest.
	/// </summary>
	Queue<Action> sequences = new Queue<Action>();

	[Inject]
	void Init() {
		// A type listed twice in the table makes ToDictionary throw.
		contents = SuitcaseContent.Parse().ToDictionary(c => c.Type, c => c);
		HasSuitcases = new IObservable<int>[] { playerData.UnopenedSuitcases, playerData.UnopenedSilverSuitcases, playerData.UnopenedGoldenSuitcases, playerData.UnopenedDiamondSuitcases }
			.CombineLatest((a, b) => a + b).Select(count => count > 0);
		tutorialRunner.TutorialSuitcaseFound.Subscribe(Found).AddTo(root);
		// Each watched ad rolls once. A chance of 0.1 becomes 0.2 during the DoubleSuitcaseFromAd
		// event.
		ads.AdsWatched.Where(_ => UnityEngine.Random.value < adSuitcaseChance()).Subscribe(_ => Found(SuitcaseSource.Ads)).AddTo(root);
		// A frame later: the sequence that ends clears the flag before it hides its object and destroys its icons.
		uiState.ShowingSequence.Where(showing => !showing).DelayFrame(1).Subscribe(_ => playSequences()).AddTo(root);
	}

	/// <summary>
	/// Every source adds a normal suitcase.
	/// </summary>
	public void Found(SuitcaseSource source) {
		gameService.AddNormalSuitcase(1);
		playerData.LifetimeSuitcasesFound.Value += 1;
		SuitcasesFound.OnNext(source);
	}

	/// <summary>
	/// The first suitcase gives all its blueprints to the building of the first built lot past the town hall, so the reveal shows.
	/// </summary>
	public void StartOpeningSequenceTutorial() {
		var built = playerData.CityState.Where(l => l.Active.Value).ToList();
		// This falls back to the first built lot when every built lot is a town hall. If Find
		// matches no state, target is null and blueprints are picked at random.
		var lot = built.FirstOrDefault(l => !buildingLoader.isTownHall(l)) ?? built.First();
		openFound(playerData.UnopenedSuitcases, SuitcaseType.Normal, playerData.BuildingStates.Find(bs => bs.Building == lot.Building.Value));
	}

	public void StartOpeningSequenceNormal() {
		openFound(playerData.UnopenedSuitcases, SuitcaseType.Normal, null);
	}

	public void StartOpeningFoundSilverSequence() {
		openFound(playerData.UnopenedSilverSuitcases, SuitcaseType.Silver, null);
	}

	public void StartOpeningFoundGoldenSequence() {
		openFound(playerData.UnopenedGoldenSuitcases, SuitcaseType.Golden, null);
	}

	public void StartOpeningFoundDiamondSequence() {
		openFound(playerData.UnopenedDiamondSuitcases, SuitcaseType.Diamond, null);
	}

	public void StartOpeningBoughtNormalSequence() {
		open(SuitcaseType.Normal, "bought", null);
	}

	public void StartOpeningBoughtSilverSequence() {
		open(SuitcaseType.Silver, "bought", null);
	}

	public void StartOpeningBoughtGoldenSequence() {
		open(SuitcaseType.Golden, "bought", null);
	}

	public void StartOpeningBoughtDiamondSequence() {
		open(SuitcaseType.Diamond, "bought", null);
	}

	void openFound(ReactiveProperty<int> unopened, SuitcaseType type, BuildingState target) {
		// Nothing happens with no unopened suitcase, so the count never goes below zero.
		if (unopened.Value <= 0)
			return;
		unopened.Value -= 1;
		open(type, "found", target);
	}

	void open(SuitcaseType type, string origin, BuildingState target) {
		var content = contents[type];
		playerData.LifetimeSuitcases.Value += 1;

		// Grouping sums blueprints per building. Five blueprints landing 3 on A and 2 on B give
		// levels +3 and +2 and Buildings = 2.
		var picks = Enumerable.Range(0, content.Blueprints).Select(_ => target ?? pickBuilding(content)).GroupBy(bs => bs).ToList();
		foreach (var pick in picks) {
			var state = pick.Key;
			var before = state.Level.Value;
			state.Level.Value += pick.Count();
			var given = new BuildingRewardedSuitcase { BuildingState = state, Before = (BigDouble)before, After = (BigDouble)state.Level.Value };
			// A building at level 0 gets the intro, and any other building gets the upgrade reveal
			// only if its structure level rises.
			if (before == 0)
				sequences.Enqueue(() => foundRunner.NewBuildingFound.SetValueAndForceNotify(state));
			else if (blueprintLevels.CurrentLevel(before).StructureLevel < blueprintLevels.CurrentLevel(state.Level.Value).StructureLevel)
				sequences.Enqueue(() => BuildingUpgradeFound.OnNext(given));
		}

		// Reward is null for a blank reward column.
		if (content.Reward != null) {
			var rewarded = rewardService.AddResourceReward(content.Reward, IncomeType.SUITCASE);
			visualRewards.RewardGiven.OnNext(rewarded);
			// The love shown is the difference the reward made, After minus Before.
			if (content.Reward.Type == RewardType.multiplyLove)
				uiState.SuitcaseOpeningLove.OnNext(rewarded.After - rewarded.Before);
		}

		SuitcasesOpened.OnNext(new SuitcaseOpened { Type = type, Origin = origin, Blueprints = content.Blueprints, Buildings = picks.Count });
		// Queued reveals start now if no sequence is showing.
		playSequences();
	}

	void playSequences() {
		// ShowingSequence is rechecked before each action, since an action may start a sequence.
		while (sequences.Count > 0 && !uiState.ShowingSequence.Value)
			sequences.Dequeue()();
	}

	/// <summary>
	/// Rolls the rarity (chances doubled by the matching news event), then a building of that rarity.
	/// </summary>
	BuildingState pickBuilding(SuitcaseContent content) {
		var news = newsRunner.ActiveNewsEvent.Value.NewsType;
		var legendary = content.LegendaryChance * (news == NewsEventType.LegendaryBlueprints ? 2 : 1);
		var rare = content.RareChance * (news == NewsEventType.RareBlueprints ? 2 : 1);
		var roll = UnityEngine.Random.value;
		// With legendary 0.05 and rare 0.4 (doubled from 0.2), a roll of 0.03 gives Legendary, 0.3
		// gives Rare and 0.5 gives Common.
		var rarity = roll < legendary ? BuildingRarity.Legendary : roll < legendary + rare ? BuildingRarity.Rare : BuildingRarity.Common;

		var pool = playerData.BuildingStates.Where(bs => bs.Building.Rarity == rarity).ToList();
		// Each rarity rolled needs at least one building, since an empty pool makes this index
		// throw.
		return pool[UnityEngine.Random.Range(0, pool.Count)];
	}

	float adSuitcaseChance() {
		var doubled = newsRunner.ActiveNewsEvent.Value.NewsType == NewsEventType.DoubleSuitcaseFromAd;
		return playerData.IAPBundleSuitcaseAdChance.Value * (doubled ? 2 : 1);
	}
}

/// <summary>
/// A row of the "suitcases" table: type, blueprints, rare chance, legendary chance, reward ("TypeXamount", may be blank).
/// </summary>
public class SuitcaseContent
{
	public SuitcaseType Type;
	public int Blueprints;
	public float RareChance;
	public float LegendaryChance;
	public Reward Reward;

	public static List<SuitcaseContent> Parse() {
		// Skip(1) drops the header row.
		return TSVParser.parser.parseResource("suitcases").Skip(1).Select(line => new SuitcaseContent {
			Type = line.asEnum<SuitcaseType>(0, line.toError<SuitcaseType>()),
			Blueprints = line.asInt(1, line.toError<int>()),
			RareChance = line.asFloat(2, line.toError<float>()),
			LegendaryChance = line.asFloat(3, line.toError<float>()),
			Reward = line.asCustom<Reward>(4, Reward.parseReward, _ => null)
		}).ToList();
	}
}

public class SuitcaseOpened
{
	public SuitcaseType Type;
	public string Origin;
	public int Blueprints;
	public int Buildings;

	/// <summary>
	/// Gives the fields as string pairs, for example Silver, "bought", "3", "2".
	/// </summary>
	public Dictionary<string, string> asDictionary() {
		return new Dictionary<string, string> {
			{ "Type", Type.ToString() },
			{ "Origin", Origin },
			{ "Blueprints", Blueprints.ToString() },
			{ "Buildings", Buildings.ToString() }
		};
	}
}
