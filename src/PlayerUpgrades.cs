/*
 * Derives the player's upgrade effects as reactive values from the coin and love upgrade levels in
 * PlayerData. Init runs through Zenject after the injected fields are set. It builds each stream
 * from the item lists in Economies: the next item to buy, with its price scaled by
 * CharacterRunner's cost multipliers; profit and production-time multipliers from bought boosters;
 * and a love percentage that feeds the prestige multiplier. A level counts how many items have
 * been bought from the front of the item list. Later streams read fields assigned earlier in Init,
 * so the order of the assignments matters.
 */
using System;
using System.Collections.Generic;
using Zenject;
using UniRx;
using System.Linq;

public class PlayerUpgrades {

    [Inject]
    PlayerData playerData;

    [Inject]
    Economies economies;

    [Inject]
    GameSettings gameSettings;

    [Inject]
    CharacterRunner characterRunner;

    // Upgrade-totals

    public ReactiveProperty<Big.BigDouble> ProfitMultiplier;
    /// <summary>
    /// Product of the profit boosters among bought coin items; it stays private and is merged into
    /// ProfitMultiplier.
    /// </summary>
    ReactiveProperty<Big.BigDouble> ProfitMultiplierFromCoinUpgrades;
    ReactiveProperty<Big.BigDouble> ProfitMultiplierFromLoveUpgrades;

    public ReactiveProperty<Big.BigDouble> ProductionTimeMultiplier;

    // Next Upgrade-Items

    public ReactiveProperty<UpgradeItem> NextCoinItem;
    public IObservable<bool> CanAffordNextCoinItem;

    public ReactiveProperty<UpgradeItem> NextLoveItem;
    /// <summary>
    /// True only when the player's love covers the next love item's price and the tutorial has
    /// reached the love-upgrade goal.
    /// </summary>
    public IObservable<bool> IsAllowedToBuyNextLoveItem;

    // Derived from Upgrades

    public ReactiveProperty<int> LovePercentageBonus;
    ReactiveProperty<int> LovePercentageBonusFromCoinUpgrades;
    ReactiveProperty<int> LovePercentageBonusFromLoveUpgrades;

    public ReactiveProperty<int> CurrentLovePercentage;
    public ReactiveProperty<Big.BigDouble> CurrentLoveMultiplier;

    /// <summary>
    /// Multiplies the profit-type boosters among the first level items, starting from 1. Example:
    /// level 3 over items with profit 2, cutTime 0.5 and profit 1.5 gives 1 × 2 × 1.5 = 3, and
    /// level 0 gives 1.
    /// </summary>
    Big.BigDouble acquiredMultiplier(int level, IEnumerable<UpgradeItem> items) {
        return items
            .Take(level)
            .Where(i => i.booster.Type == BoosterType.profit)
            .Select(i => i.booster.Multiplier)
            .Aggregate(new Big.BigDouble(1.0), (a,b) => a * (Big.BigDouble)b);
    }

    [Inject]
	void Init() {

        // The item at index lvl is the next one to buy, and First throws if upgradeItems() yields
        // nothing past lvl. CombineLatest emits only after both the level and the cost multiplier
        // have a value. MultiplyPrice builds a new item, so the economy's item keeps its base
        // price.
        NextCoinItem = playerData.CoinUpgrades
                                    .CombineLatest(
                                        characterRunner.CoinUpgradeCostMultiplier,
                                            (lvl, multiplier)
                                            => economies.CoinUpgrades.upgradeItems()
                                                .Skip(lvl)
                                                .First()
                                                .MultiplyPrice(multiplier)
                                    )
                                    .ToReactiveProperty();

        NextLoveItem = playerData.LoveUpgrades
                                    .CombineLatest(
                                        characterRunner.LoveUpgradeCostMultiplier,
                                            (lvl, multiplier)
                                            => economies.LoveUpgrades.upgradeItems()
                                                .Skip(lvl)
                                                .First()
                                                .MultiplyPrice(multiplier)
                                    )
                                    .ToReactiveProperty();

        ProfitMultiplierFromCoinUpgrades = playerData.CoinUpgrades
                                                    .Select(lvl => acquiredMultiplier(lvl, economies.CoinUpgrades.upgradeItems()))
                                                    .ToReactiveProperty();

        ProfitMultiplierFromLoveUpgrades = playerData.LoveUpgrades
                                                    .Select(lvl => acquiredMultiplier(lvl, economies.LoveUpgrades.upgradeItems()))
                                                    .ToReactiveProperty();

        // Coin and love profit multipliers combine by multiplication, so 3 from coins and 2 from
        // love give 6.
        ProfitMultiplier = ProfitMultiplierFromCoinUpgrades
                              .CombineLatest(
                                  ProfitMultiplierFromLoveUpgrades,
                                        (a,b) => a*b
                              )
                              .ToReactiveProperty();

        // Only coin upgrades count here; cutTime boosters multiply from 1 in the same way
        // acquiredMultiplier does for profit.
        ProductionTimeMultiplier = playerData.CoinUpgrades
                                               .Select((lvl)=>economies.CoinUpgrades.upgradeItems()
                                                .Take(lvl)
                                                .Where(i => i.booster.Type == BoosterType.cutTime)
                                                .Select(i => i.booster.Multiplier)
                                                .Aggregate(new Big.BigDouble(1.0), (a,b) => a * (Big.BigDouble)b))
                                               .ToReactiveProperty();

        // Needs NextCoinItem, assigned above. DistinctUntilChanged passes a value only when
        // affordability flips.
        CanAffordNextCoinItem = playerData.Money.CombineLatest(NextCoinItem, (m, item) => m >= item.price)
                                                .DistinctUntilChanged();

        // FindIndex gives -1 when no goal has this ID, and then any tutorial step of 0 or more
        // passes the check below.
        int tutorialStep = economies.PlayerGoals.FindIndex(goal => goal.ID == "LoveUpgrade1");
        IsAllowedToBuyNextLoveItem = playerData.Love.CombineLatest(NextLoveItem,
                                                      (m,item) => m >= item.price)
                                                      .CombineLatest(playerData.TutorialStep,
                                                                     (isOn,step) => isOn && step >= tutorialStep)
                                                      .DistinctUntilChanged();

        LovePercentageBonusFromCoinUpgrades = playerData.CoinUpgrades
                                                        .Select(lvl => acquiredLoveBonus(lvl, economies.CoinUpgrades.upgradeItems()))
                                                        .ToReactiveProperty();

        LovePercentageBonusFromLoveUpgrades = playerData.LoveUpgrades
                                                        .Select(lvl => acquiredLoveBonus(lvl, economies.LoveUpgrades.upgradeItems()))
                                                        .ToReactiveProperty();

        LovePercentageBonus = LovePercentageBonusFromCoinUpgrades.CombineLatest(
                                                                    LovePercentageBonusFromLoveUpgrades,
                                                                    (a,b)=> a+b
                                                                 ).ToReactiveProperty();

        // Adds the base percentage from GameSettings to the summed bonus, so a base of 10 plus a
        // bonus of 25 gives 35.
        CurrentLovePercentage = LovePercentageBonus
                                    .Select(b => b + gameSettings.PrestigeProfitMultiplierBasePercentage)
                                    .ToReactiveProperty();

        CurrentLoveMultiplier = playerData.Love
                                          .CombineLatest(
                                              CurrentLovePercentage,
                                                (amount, bonus)=> PrestigeMultiplier(amount, bonus)
                                             )
                                          .ToReactiveProperty();

	}

    /// <summary>
    /// Turns each love booster multiplier into whole percentage points and sums them. A multiplier
    /// of 1.25 adds 25, so two such items give 50, and level 0 gives 0.
    /// </summary>
    int acquiredLoveBonus(int level, IEnumerable<UpgradeItem> items) {

        return items
            .Take(level)
            .Where(i => i.booster.Type == BoosterType.love)
            .Select(i => i.booster.Multiplier)
            .Aggregate(
                0,
                (a,b) => {
                    // Convert.ToInt32 rounds to the nearest integer, sending halves to the even
                    // neighbour.
                    return a + System.Convert.ToInt32((b - 1.0f) * 100);
                }
            );
    }

    /// <summary>
    /// Each unit of love adds lovePercentage hundredths: 10 love at 35 percent gives 1 + 0.01 × 10
    /// × 35 = 4.5.
    /// </summary>
    public Big.BigDouble PrestigeMultiplier(Big.BigDouble loveAmount, float lovePercentage) {
        return 1 + 0.01 * loveAmount * lovePercentage;
    }

}
