/*
 * Grants rewards to the player and reports what each grant changed. Purchases from the IAP service
 * are split into a main reward and extra rewards, then routed by category to the resource, booster
 * or unique-building handlers. A resource grant first builds its amount through RewardAmount, a
 * reactive formula chosen by reward type and income source. It reads that amount once, applies it
 * through the game service or player data, and returns a RewardGiven holding before and after
 * values. Blueprint rewards go to the lowest-level building, with rarity breaking ties, and unique
 * rewards prefer a legendary building the player has not found yet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Big;
using UniRx;
using UnityEngine;
using Utils;
using Zenject;

public class RewardService
{
    [Inject] PlayerData playerData;
    [Inject] GameService gameService;
    [Inject] PrestigeRunner prestigeRunner;

    [Inject(Id = "Root")] GameObject root;

    [Inject] PlayerData Player;
    [Inject] IAPService iaps;
    [Inject] GameSettings settings;
    [Inject] VisualRewardRunner Rewards;
    [Inject] Economies Economy;
    [Inject] NewBuildingFoundRunner FoundRunner;
    [Inject] BlueprintLevels blueprintLevels;

    /// <summary>
    /// Raised with true when an openAllDailyRewards reward is granted; this service only publishes
    /// it.
    /// </summary>
    public Subject<bool> AllDailyRewardsCollected = new Subject<bool>();

    /// <summary>
    /// As an [Inject] method, Zenject calls this after the fields are injected, so iaps is set;
    /// AddTo ties the subscription to the lifetime of the root object.
    /// </summary>
    [Inject]
    void Init() {
        iaps.IAPCompleted.Subscribe(iap => {
            AddIAPReward(iap.Item, IncomeType.IAP);
        }).AddTo(root);
    }

    /// <summary>
    /// The main reward is granted first, then each extra reward in order; null entries among the
    /// extras are skipped.
    /// </summary>
    void AddIAPReward(IAPItem item, IncomeType incomeType) {
        AddOneIAPReward(item.Reward, incomeType);
        foreach(var reward in item.ExtraReward) {
            if(reward == null)
                continue;

            AddOneIAPReward(reward, incomeType);
        }
    }

    /// <summary>
    /// Only resource rewards are pushed to the visual reward runner here; booster and unique
    /// results are discarded, and a reward in none of the three categories is silently ignored.
    /// </summary>
    void AddOneIAPReward(Reward reward, IncomeType incomeType) {
        if(reward.isResourceReward()) {
            var rewarded = AddResourceReward(reward, incomeType);
            Rewards.RewardGiven.OnNext(rewarded);
        }
        else if(reward.isBoosterReward()) {
            AddBoosterReward(reward, incomeType);
        }
        else if(reward.isUniqueReward()) {
            AddUniqueReward(reward, incomeType);
        }
    }

    /// <summary>
    /// Only UniqueBlueprintLegendary is accepted; the reward amount is added to the chosen
    /// building's level.
    /// </summary>
    public RewardGiven AddUniqueReward(Reward reward, IncomeType incomeType) {
        var type = reward.Type;
        if(type != RewardType.UniqueBlueprintLegendary) {
            throw new SystemException("Don't know what to do with reward: "+reward.Type);
        }

        bool isUnique;
        var state = UniqueLegendaryBuildingOrRandom(out isUnique);
        // NewBuildingFound is set only when the picker returned a legendary that had not been
        // found yet, not when it fell back to a random legendary.
        if(isUnique) {
            FoundRunner.NewBuildingFound.Value = state;
        }

        return AddUnqieBuildingReward(reward, state, () => state.Level.Value, () => state.Level.Value += reward.IntAmount());
    }

    public RewardGiven AddResourceReward(Reward reward, IncomeType incomeType) {
        // The reactive amount is read once at grant time and then released, so later changes in
        // progress do not change this grant.
        var rewardAmount = RewardAmount(reward, incomeType);
        var amount = rewardAmount.Value;
        rewardAmount.Dispose();
        switch(reward.Type) {
            case RewardType.addToGems:
                return AddResourceReward(reward, () => playerData.Gems.Value.ToBigDouble(), () => gameService.AddFundsGems(amount.ToInt(), incomeType.ToString()));
            case RewardType.addToKeys:
                return AddResourceReward(reward, () => playerData.PrestigeMoney.Value, () => gameService.AddFundsPrestigeMoney(amount, incomeType.ToString()));
            case RewardType.multiplyCoins:
            case RewardType.multiplyCoinRate:
                return AddResourceReward(reward, () => playerData.Money.Value, () => gameService.AddFundsGold(amount));
            case RewardType.multiplyLove:
                return AddResourceReward(reward, () => playerData.Love.Value, () => gameService.AddFundsLove(amount));
            case RewardType.addToSuitcases:
                return AddResourceReward(reward, () => playerData.UnopenedSuitcases.Value.ToBigDouble(), () => gameService.AddNormalSuitcase(amount.ToInt()));
            case RewardType.addToSilverSuitcases:
                return AddResourceReward(reward, () => playerData.UnopenedSilverSuitcases.Value.ToBigDouble(), () => gameService.AddSilverSuitcase(amount.ToInt()));
            case RewardType.addToGoldenSuitcases:
                return AddResourceReward(reward, () => playerData.UnopenedGoldenSuitcases.Value.ToBigDouble(), () => gameService.AddGoldenSuitcase(amount.ToInt()));
            case RewardType.addToDiamondSuitcases:
                return AddResourceReward(reward, () => playerData.UnopenedDiamondSuitcases.Value.ToBigDouble(), () => gameService.AddDiamondSuitcase(amount.ToInt()));
            case RewardType.addToExp:
                return AddResourceReward(reward, () => playerData.Experience.Value.ToBigDouble(), () => gameService.AddXP(amount.ToInt()));
            case RewardType.openBlueprintToGold:
                var state = currentBuildingForReward();
                return AddResourceReward(reward, () => state.Level.Value.ToBigDouble(), () => state.Level.Value += amount.ToInt());
            case RewardType.openAllDailyRewards:
                return AddResourceReward(reward, () => BigDouble.one, () => AllDailyRewardsCollected.OnNext(true));
            default:
                throw new SystemException("Don't know what to do with reward: "+reward.Type);
        }
    }

    /// <summary>
    /// Each formula yields a reactive value, so a caller can show an amount that updates live;
    /// AddResourceReward reads it once.
    /// </summary>
    public ReadOnlyReactiveProperty<BigDouble> RewardAmount(Reward reward, IncomeType incomeType) {
        switch(reward.Type) {
            case RewardType.multiplyCoinRate:
                // Per-second earnings times 60 times Amount, for example 10 per second with Amount
                // 5 gives 3000.
                return gameService.TotalEarningsPerSecond.Select(s => s*60*reward.Amount).Select(a => a.RoundSmall()).ToReadOnlyReactiveProperty();
            case RewardType.multiplyCoins:
                var minCoins = BigDouble.one;
                // Gifts and suitcases raise the floor from one to the configured minimum, which
                // the final Max applies.
                if(incomeType == IncomeType.GIFT || incomeType == IncomeType.SUITCASE) {
                    minCoins = settings.GiftMinCoins;
                }
                IObservable<BigDouble> expr;
                if(incomeType == IncomeType.IAP) {
                    expr = prestigeRunner.LoveRequiredToPrestige.Select(l => prestigeRunner.coinsRequiredForLoveAmount(l))
                        .Select(l => l*reward.Amount);
                }
                else {
                    // Outside purchases the grant is Money times (Amount-1), so Amount 2 with 500
                    // coins adds 500 and doubles the balance.
                    expr = playerData.Money.Select(m => m*(reward.Amount-1));
                }
                
                return expr.Select(c => c.RoundSmall())
                    .Select(c => BigDouble.Max(c, minCoins))
                    .ToReadOnlyReactiveProperty();
            case RewardType.multiplyLove:
                var minLove = BigDouble.one;
                if(incomeType == IncomeType.GIFT || incomeType == IncomeType.SUITCASE) {
                    minLove = settings.GiftMinLove;
                }
                IObservable<BigDouble> lovExpr;
                // Purchases and daily rewards scale the love needed to prestige; other sources
                // scale the current love by (Amount-1).
                if(incomeType == IncomeType.IAP || incomeType == IncomeType.DAILY) {
                    lovExpr = prestigeRunner.LoveRequiredToPrestige.Select(l => l*reward.Amount);
                }
                else {
                    lovExpr = playerData.Love.Select(l => l*(reward.Amount-1));
                }
                
                return lovExpr.Select(l => l.RoundSmall())
                    .Select(l => BigDouble.Max(l, minLove))
                    .ToReadOnlyReactiveProperty();
            case RewardType.addToKeys:
                var minKeys = BigDouble.one;

                // The base is the larger of the relics a prestige would give now and a tenth of
                // the current keys; for example 3 relics and 50 keys give a base of 5, which
                // Amount 2 turns into 10, never below 1.
                var a = prestigeRunner.LoveRequiredToPrestige.Select(l => prestigeRunner.calculateRelicsGained(l));
                var b = playerData.PrestigeMoney
                    .Select(m => m*0.1);

                return a.CombineLatest(b, BigDouble.Max)
                    .Select(k => k*reward.Amount)
                    .Select(k => BigDouble.Max(k, minKeys))
                    .ToReadOnlyReactiveProperty();

            case RewardType.openBlueprintToGold:
                return amountOfBlueprints();
            default:
                return Observable.Return(new BigDouble(reward.Amount).RoundSmall()).ToReadOnlyReactiveProperty();

        }
    }

    /// <summary>
    /// Sorts a copy, so the player's own list keeps its order.
    /// </summary>
    List<BuildingState> orderedBuildingStates() {
        var allStates = new List<BuildingState>(playerData.BuildingStates);
        allStates.Sort(buildingStateComparison());
        return allStates;
    }

    /// <summary>
    /// A lower number sorts first: Legendary, then Rare, then every other rarity.
    /// </summary>
    int rarityToInt(BuildingRarity rarity) {
        switch(rarity) {
            case BuildingRarity.Legendary:
                return 1;
            case BuildingRarity.Rare:
                return 2;
            default:
                return 3;
        }
    }

    /// <summary>
    /// Orders by level ascending and, on equal levels, by rarity rank, so the lowest-level building
    /// comes first and a legendary wins a tie.
    /// </summary>
    Comparison<BuildingState> buildingStateComparison() {
        return delegate(BuildingState a, BuildingState b) {
            var level = a.Level.Value - b.Level.Value;
            if(level == 0) {
                return rarityToInt(a.Building.Rarity) - rarityToInt(b.Building.Rarity);
            }
            else {
                return level;
            }
        };
    }

    /// <summary>
    /// Emits the current target building, then, once that building's level changes, starts again
    /// and emits whichever building is lowest at that point. Skip(1) drops the value a reactive
    /// property replays on subscribe, so only real changes trigger the next pick.
    /// </summary>
    public IObservable<BuildingState> buildingForReward() {
        var first = currentBuildingForReward();
        return Observable.Concat(Observable.Return(first), first.Level.Skip(1).SelectMany(_ => buildingForReward())); 
    }

    BuildingState currentBuildingForReward() {
        var states = orderedBuildingStates();
        // First throws if the player has no building states.
        return states.First();
    }

    /// <summary>
    /// Steps NextLevel from the current level a number of times equal to max(StructureLevel+1, 4)
    /// minus StructureLevel, and returns the growth in blueprint requirement. For example,
    /// structure level 1 takes 3 steps and structure level 5 takes 1.
    /// </summary>
    int bluePrintRewardAmount(BuildingState state) {
        var currentLevel = blueprintLevels.CurrentLevel(state.Level.Value); 
        var nextStructureLevel = Math.Max(currentLevel.StructureLevel+1, 4);
        var nextLevel = Enumerable.Range(currentLevel.StructureLevel, nextStructureLevel-currentLevel.StructureLevel)
            .Aggregate(currentLevel, (a, _) => blueprintLevels.NextLevel(a.BlueprintRequirement));
        
        return nextLevel.BlueprintRequirement-currentLevel.BlueprintRequirement;
    }

    ReadOnlyReactiveProperty<BigDouble> amountOfBlueprints() {
        return buildingForReward()
            .Select(bs => bluePrintRewardAmount(bs))
            .Select(am => BigDouble.create(am))
            .ToReadOnlyReactiveProperty();
    }

    public RewardGiven AddBoosterReward(Reward reward, IncomeType incomeType) {
        switch(reward.Type) {
            case RewardType.addToHours:
                return AddBoosterReward(reward, () => TimeSkip(reward.IntAmount()));
            case RewardType.addToDays:
                return AddBoosterReward(reward, () => TimeSkip(24*reward.IntAmount()));
            case RewardType.multiplyGlobal:
                // A multiplier of exactly 1 is replaced, so 1 with Amount 2 becomes 2; any other
                // value is added to, so 2 becomes 4.
                if(Player.CityGlobalMultiplier.Value == 1) {
                    return AddBoosterReward(reward, () => Player.CityGlobalMultiplier.Value = reward.IntAmount());
                }
                else {
                    return AddBoosterReward(reward, () => Player.CityGlobalMultiplier.Value += reward.IntAmount());
                }
            case RewardType.deliveriesMultiplier:
                return AddBoosterReward(reward, () => gameService.IncreaseDurableTaxbreaksTo(reward.IntAmount()));
            case RewardType.suitcaseFromAdChanceTo:
                // The amount is treated as a percentage, so 25 becomes 0.25.
                return AddBoosterReward(reward, () => gameService.IncreaseAdChanceTo(reward.Amount/100f));
            case RewardType.addToCarnivalRewards:
                return AddBoosterReward(reward, () => gameService.SetBetterCarnival(true));
            default:
                throw new SystemException("Don't know what to do with reward: "+reward.Type);
        }
    }

    /// <summary>
    /// Unique rewards are not handled here and throw like unknown types.
    /// </summary>
    public RewardGiven AddBoosterOrResourceReward(Reward reward, IncomeType incomeType) {
        if(reward.isResourceReward()) {
            return AddResourceReward(reward, incomeType);
        }
        if(reward.isBoosterReward()) {
            return AddBoosterReward(reward, incomeType);
        }
        throw new SystemException("Don't know what to do with reward: "+reward.Type);
    }

    /// <summary>
    /// Every economy runner skips the same span, and each hour is scaled by the same constant.
    /// </summary>
    void TimeSkip(int hours) {
        foreach(var runner in gameService.EconomyRunners.Values) {
            runner.TimeSkip(hours*36000000000L);
        }
    }

    /// <summary>
    /// The getter is read on both sides of the action, so Before and After show the real change.
    /// The openAllDailyRewards getter is constant, so it reports 1 and 1.
    /// </summary>
    RewardGiven AddResourceReward(Reward reward, Func<BigDouble> getter, Action rewardAction) {
        var before = getter();
        rewardAction();
        var after = getter();

        return new RewardGiven(){Reward = reward, Before = before, After = after};
    }

    /// <summary>
    /// Booster results carry no amounts, so Before and After keep their zero defaults.
    /// </summary>
    RewardGiven AddBoosterReward(Reward reward, Action rewardAction) {
        rewardAction();
        return new RewardGiven(){Reward = reward};
    }

    /// <summary>
    /// The level is read directly before and after the action and cast to BigDouble for the result.
    /// </summary>
    BuildingRewardedSuitcase AddUnqieBuildingReward(Reward reward, BuildingState state, Func<BigDouble> getter, Action rewardAction) {
        int before = state.Level.Value;
        rewardAction();
        int after = state.Level.Value;

        return new BuildingRewardedSuitcase(){BuildingState = state, Reward = reward, Before = (BigDouble)before, After = (BigDouble)after};
    }

    /// <summary>
    /// Picks at random in priority order: unfound legendaries whose category is active in the city,
    /// then any unfound legendary, then any legendary with isUnique cleared. With no legendaries at
    /// all it returns null and isUnique stays true.
    /// </summary>
    public BuildingState UniqueLegendaryBuildingOrRandom(out bool isUnique) {
        isUnique = true;
        BuildingState unique = null;

        var unlockedCategories = 
        playerData.CityState.Where(ls => ls.Active.Value)
            .Select(ls => ls.Building.Value.category)
                .ToSet();

        var legendaries = Player.BuildingStates.Where(bs => bs.Building.Rarity == BuildingRarity.Legendary)
            .ToArray();
        // A level of zero counts as not found.
        var notFoundLegendaries = legendaries.Where(bs => bs.Level.Value == 0).ToArray();
        var notFoundUnlockedCategories = notFoundLegendaries.Where(bs => unlockedCategories.Contains(bs.Building.category))
            .ToArray();

        if(notFoundUnlockedCategories.Length > 0) {
            unique = notFoundUnlockedCategories[UnityEngine.Random.Range(0, notFoundUnlockedCategories.Length)];
        }
        else if(notFoundLegendaries.Length > 0) {
            unique = notFoundLegendaries[UnityEngine.Random.Range(0, notFoundLegendaries.Length)];
        }
        else if(legendaries.Length > 0) {
            unique = legendaries[UnityEngine.Random.Range(0, legendaries.Length)];
            isUnique = false;
        }


        return unique;
    }
}

/// <summary>
/// The result of a grant, as sent to the visual reward runner; Before and After default to zero.
/// </summary>
public class RewardGiven
{
    public Transform SlerpTransform;
    public Reward Reward;
    public BigDouble Before = new BigDouble(0);
    public BigDouble After = new BigDouble(0);
    public bool SlerpFromHud = true;
}
