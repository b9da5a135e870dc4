/*
 * Tracks one goal's progress as a BigDouble stream counted from creation, and marks the goal done
 * once that progress reaches the requirement's amount. The constructor only stores GoalData. Init,
 * run by injection afterwards, picks a source by requirement type and wraps it in a read-only
 * property that subscribes at once. A separate subscription on that property sets done, which ends
 * progress and fires Completed.
 */
using System;
using System.Linq;
using Big;
using UniRx;
using UnityEngine;
using Zenject;

/// <summary>
/// The live state of one tutorial goal: progress counted from the moment the item is created, and
/// Completed once the requirement is met (each subscriber gets it once, also after the fact).
/// </summary>
public class PlayerGoalItem
{
    [Inject] PlayerData playerData;
    [Inject] GameService game;
    [Inject(Id = "Root")] GameObject root;

    public PlayerGoalData GoalData { get; private set; }
    public IObservable<BigDouble> Progress;
    public IObservable<PlayerGoalItem> Completed;

    ReactiveProperty<bool> done = new ReactiveProperty<bool>(false);

    public PlayerGoalItem(PlayerGoalData data)
    {
        GoalData = data;
    }

    [Inject]
    void Init()
    {
        // done is a ReactiveProperty, so it replays its current value and a late subscriber still
        // sees true.
        var finished = done.Where(d => d);
        var progress = progressSource(GoalData.Requirement.Type)
            .TakeUntil(finished)
            .TakeUntilDestroy(root)
            .ToReadOnlyReactiveProperty();
        Progress = progress;
        Completed = finished.Take(1).Select(_ => this);

        // A None goal never sets done here. For Collects with Amount 10, the tenth collect gives
        // 10, which sets done.
        progress.Where(p => GoalData.Requirement.Type != PlayerGoalTaskType.None && p >= GoalData.Requirement.Amount)
            .Take(1)
            .Subscribe(_ => done.Value = true);
    }

    IObservable<BigDouble> progressSource(PlayerGoalTaskType type)
    {
        switch (type)
        {
            case PlayerGoalTaskType.Profits:
                var earned = BigDouble.ZERO;
                // earned lives in this closure, so collects of 5 then 3 give 0, 5, 8.
                return collects().Select(m => earned = earned + m).StartWith(BigDouble.ZERO);
            case PlayerGoalTaskType.Collects:
                var count = 0;
                return collects().Select(_ => (BigDouble)(++count)).StartWith(BigDouble.ZERO);
            case PlayerGoalTaskType.Taxbreaks:
                return countFromNow(playerData.LifetimeTaxbreaks);
            case PlayerGoalTaskType.Constructs:
                return countFromNow(playerData.LifetimeConstructed);
            case PlayerGoalTaskType.Suitcases:
                return countFromNow(playerData.LifetimeSuitcases);
        }
        // None, and any type not listed above, give a single zero.
        return Observable.Return(BigDouble.ZERO);
    }

    IObservable<BigDouble> collects()
    {
        return game.EconomyRunners.Values.Select(r => r.MoneyCollects).Merge();
    }

    static IObservable<BigDouble> countFromNow(ReactiveProperty<int> counter)
    {
        // The start is read when Init runs. A counter at 7 that later reaches 9 gives 0, then 2.
        var start = counter.Value;
        return counter.Select(v => (BigDouble)(v - start));
    }
}
