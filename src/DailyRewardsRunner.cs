using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;

/// <summary>
/// The daily reward calendar. The "daily_rewards" table has one column per cycle and one row per
/// day; one day can be collected per calendar day (server time synced). After the last day of a
/// cycle the next day starts the next cycle. The daily-reward IAP collects the rest of the cycle.
/// </summary>
public class DailyRewardsRunner
{
    [Inject] PlayerData playerData;
    [Inject] TimeService timeService;
    [Inject] ServerTimeService serverTime;
    [Inject] RewardService rewardService;
    [Inject] VisualRewardRunner visualRewards;
    [Inject] IAPService iaps; // resolved first so that IAPService.Items is parsed
    [Inject(Id = "Root")] GameObject root;

    // Days collected in the current cycle, so also the index of the next day to collect.
    public ReadOnlyReactiveProperty<int> ActiveDay;
    public ReadOnlyReactiveProperty<bool> RewardAvailable;
    public IObservable<IAPItem> DailyRewardIAP;
    public Subject<Reward> RewardsGiven = new Subject<Reward>();

    List<List<Reward>> rewards;
    ReactiveProperty<bool> newDay = new ReactiveProperty<bool>(false);

    [Inject]
    void Init()
    {
        rewards = DailyRewardsParser.parseDailyRewards();
        ActiveDay = playerData.DailyGiftClaimedDay.Select(d => d + 1).ToReadOnlyReactiveProperty();
        RewardAvailable = newDay.CombineLatest(serverTime.IsSynced, (day, synced) => day && synced).ToReadOnlyReactiveProperty();
        DailyRewardIAP = Observable.Return(IAPService.Items.Values.FirstOrDefault(i => i.Reward != null && i.Reward.Type == RewardType.openAllDailyRewards))
            .Where(i => i != null);

        rewardService.AllDailyRewardsCollected.Subscribe(_ => CollectAll()).AddTo(root);
        Observable.Interval(TimeSpan.FromSeconds(1)).StartWith(0L).Subscribe(_ => Refresh()).AddTo(root);
    }

    public int MaxDays()
    {
        return rewards[0].Count;
    }

    public Reward RewardForDay(int day)
    {
        return rewards[Math.Min(playerData.DailyGiftCycleIndex.Value, rewards.Count - 1)][day];
    }

    /// <summary>
    /// Collects today's reward, if there is one and server time is synced.
    /// </summary>
    public void CollectReward()
    {
        Refresh();
        if (!RewardAvailable.Value)
            return;
        Give(ActiveDay.Value);
        playerData.DailyGiftClaimedTime.Value = timeService.NowTicks();
        Refresh();
    }

    void CollectAll()
    {
        while (ActiveDay.Value < MaxDays())
            Give(ActiveDay.Value);
        playerData.DailyGiftClaimedTime.Value = timeService.NowTicks();
        Refresh();
    }

    void Give(int day)
    {
        var reward = RewardForDay(day);
        playerData.DailyGiftClaimedDay.Value = day;
        var given = rewardService.AddBoosterOrResourceReward(reward, IncomeType.DAILY);
        if (reward.isResourceReward())
            visualRewards.RewardGiven.OnNext(given);
        RewardsGiven.OnNext(reward);
    }

    void Refresh()
    {
        var isNewDay = timeService.NowTicks() / TimeSpan.TicksPerDay > playerData.DailyGiftClaimedTime.Value / TimeSpan.TicksPerDay;
        if (isNewDay && ActiveDay.Value >= MaxDays())
        {
            playerData.DailyGiftCycleIndex.Value += 1;
            playerData.DailyGiftClaimedDay.Value = -1;
        }
        newDay.Value = isNewDay;
    }
}
