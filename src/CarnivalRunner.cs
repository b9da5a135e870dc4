/*
 * StartCarnival resets the run's counters and subscribes to the money collects of every economy
 * runner and to the frame update; both subscriptions end when CarnivalEventOn turns false. Each
 * collect is a tap that adds its coins times the current multiplier and then fires every milestone
 * the tap count has reached. The timer runs down each frame and calls EndCarnival at zero, which
 * pays out the gold and gems and counts the carnival. Boosters are re-read from the table whenever
 * the better-boosters purchase flag changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Big;
using UniRx;
using UnityEngine;
using Zenject;

/// <summary>
/// The carnival: a timed event in which every profit collect is a tap. Collected coins go to
/// MoneyCollected instead of the wallet (ProfitManager), milestones on the tap bar give gems or
/// multiply the coins, and at the end the totals are paid out. A few carnivals are allowed per city.
/// </summary>
public class CarnivalRunner
{
    [Inject] GameService game;
    [Inject] PlayerData playerData;
    [Inject] GameSettings settings;
    [Inject(Id = "Root")] GameObject root;

    public ReactiveProperty<bool> CarnivalEventOn = new ReactiveProperty<bool>(false);
    public ReactiveProperty<float> CarnivalTimer = new ReactiveProperty<float>(0);
    public ReactiveProperty<BigDouble> MoneyCollected = new ReactiveProperty<BigDouble>(BigDouble.ZERO);
    public ReactiveProperty<int> Taps = new ReactiveProperty<int>(0);
    public ReactiveProperty<int> MaxTaps = new ReactiveProperty<int>(0);
    public ReactiveProperty<int> GemsClaimed = new ReactiveProperty<int>(0);
    public ReactiveProperty<List<CarnivalBooster>> CarnivalBoosters = new ReactiveProperty<List<CarnivalBooster>>(new List<CarnivalBooster>());
    public IObservable<bool> CarnivalAvailable;
    public Subject<Unit> CarnivalEnds = new Subject<Unit>();
    public Subject<CarnivalBooster> MilestoneReached = new Subject<CarnivalBooster>();

    float coinMultiplier;
    int nextMilestone;

    [Inject]
    void Init()
    {
        MaxTaps.Value = settings.CarnivalMaxTaps;
        // EndCarnival raises CarnivalsUntilPrestige by one, so with a limit of 3 the counts 0, 1
        // and 2 allow a start and the fourth start is refused.
        CarnivalAvailable = playerData.CarnivalsUntilPrestige.Select(n => n < settings.CarnivalsPerPrestige);
        // The property gives its current value on subscribe, so CarnivalBoosters is filled during
        // Init; AddTo(root) disposes the subscription with the root object.
        playerData.IAPBetterCarnivalBoosters
            .Subscribe(better => CarnivalBoosters.Value = parseBoosters(better))
            .AddTo(root);
    }

    /// <summary>
    /// Columns: TriggerPoint, Type, Amount. The better-carnival purchase doubles every amount.
    /// </summary>
    static List<CarnivalBooster> parseBoosters(bool better)
    {
        // Sorted by TriggerPoint so that Tap can walk the milestones in order with one index.
        return TSVParser.parser.parseResource("carnival_boosters").Skip(1).Select(l => new CarnivalBooster
        {
            TriggerPoint = l.asFloat(0, l.toError<float>()),
            Type = l.asEnum<CarnivalBoosterType>(1, l.toError<CarnivalBoosterType>()),
            Amount = l.asFloat(2, l.toError<float>()) * (better ? 2 : 1)
        }).OrderBy(b => b.TriggerPoint).ToList();
    }

    public void StartCarnival()
    {
        if (CarnivalEventOn.Value || playerData.CarnivalsUntilPrestige.Value >= settings.CarnivalsPerPrestige)
            return;

        MoneyCollected.Value = BigDouble.ZERO;
        Taps.Value = 0;
        GemsClaimed.Value = 0;
        coinMultiplier = 1;
        nextMilestone = 0;
        // Fresh markers for the new run.
        CarnivalBoosters.SetValueAndForceNotify(CarnivalBoosters.Value);
        CarnivalTimer.Value = settings.CarnivalDuration;
        // Must be set before the subscriptions below: the property replays its value on subscribe,
        // and a replayed false would end both TakeUntil streams at once.
        CarnivalEventOn.Value = true;

        var ended = CarnivalEventOn.Where(on => !on);
        game.EconomyRunners.Values.Select(r => r.MoneyCollects).Merge()
            .TakeUntil(ended)
            .Subscribe(Tap)
            .AddTo(root);
        Observable.EveryUpdate()
            .TakeUntil(ended)
            .Subscribe(_ =>
            {
                CarnivalTimer.Value = Mathf.Max(0, CarnivalTimer.Value - Time.deltaTime);
                // EndCarnival sets CarnivalEventOn to false, which ends this subscription, so it
                // runs once per carnival.
                if (CarnivalTimer.Value <= 0)
                    EndCarnival();
            })
            .AddTo(root);
    }

    void Tap(BigDouble money)
    {
        Taps.Value += 1;
        // The coins are counted before the milestones below are checked, so a multiplier reached
        // on this tap applies only from the next tap on.
        MoneyCollected.Value = MoneyCollected.Value + money * coinMultiplier;

        var boosters = CarnivalBoosters.Value;
        // A milestone fires at TriggerPoint times MaxTaps, e.g. 0.5 with 100 taps fires on tap 50.
        // The loop fires every milestone at or below the count, e.g. two boosters with the same
        // point on one tap.
        while (nextMilestone < boosters.Count && boosters[nextMilestone].TriggerPoint * MaxTaps.Value <= Taps.Value)
        {
            var booster = boosters[nextMilestone++];
            if (booster.Type == CarnivalBoosterType.Gems)
                GemsClaimed.Value += (int)booster.Amount;
            else
                coinMultiplier = Mathf.Max(coinMultiplier, booster.Amount);
            MilestoneReached.OnNext(booster);
        }
    }

    void EndCarnival()
    {
        // The whole run's coins are paid in one sum, before CarnivalEventOn turns false.
        game.AddFundsGold(MoneyCollected.Value);
        if (GemsClaimed.Value > 0)
            game.AddFundsGems(GemsClaimed.Value, "carnival");
        playerData.LifetimeCarnivals.Value += 1;
        playerData.CarnivalsUntilPrestige.Value += 1;
        // Ends the tap and timer subscriptions made in StartCarnival and lets a new carnival
        // start.
        CarnivalEventOn.Value = false;
        CarnivalEnds.OnNext(Unit.Default);
    }
}
