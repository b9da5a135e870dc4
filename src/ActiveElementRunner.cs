/*
 * Produces the stream of active-element types to spawn and pays out the reward when one is
 * collected. Init builds SpawnElement by merging three timer-driven random spawns, which pass only
 * in certain menus, with three spawns driven by news events; it runs on injection and must run
 * before anyone reads SpawnElement. CollectReward draws a weighted reward from the economy table
 * for the type and scales it by the character multiplier. It then grants the reward and notifies
 * ElementTapped and the visual reward runner, in that order.
 */
using System;
using Zenject;
using UnityEngine;
using System.Collections.Generic;
using UniRx;

public class ActiveElementRunner
{
    [Inject]
    Economies economies;

    [Inject]
    RewardService rewardService;

    [Inject]
    VisualRewardRunner Rewards;

    [Inject]
    GameSettings gameSettings;

    [Inject]
    SessionService sessionService;

    [Inject]
    NewsEventRunner NewsRunner;

    [Inject]
    Economies Economy;

    [Inject(Id = "Root")]
    GameObject Root;

    [Inject]
    CharacterRunner characterRunner;

    [Inject]
    UIState uiState;

    public IObservable<ActiveElementType> SpawnElement ;


    [Inject]
    void Init()
    {
        // Only the timer-driven spawns are filtered by the open menu; the news-event spawns merged
        // in below skip this check.
        var spawns = Observable.Where(Observable.Merge(
            normalSpawn(ActiveElementType.Moose),
            normalSpawn(ActiveElementType.Police),
            normalSpawn(ActiveElementType.UFO)
        ), _ => isActiveElementMenu(uiState.MenuOpen.Value));

        // Each UFOs news event starts its own repeating interval stream, which ends once the
        // active event changes to another type.
        var ufo = Observable.Where(NewsRunner.ActiveNewsEvent, newsEvent => newsEvent.NewsType == NewsEventType.UFOs)
        .SelectMany(
            newsEvent => IntervalForNewsEventActiveElement(NewsEventType.UFOs)
        ).Select(_ => ActiveElementType.UFO).ToSequentialReadOnlyReactiveProperty();

        var moose = Observable.Where(NewsRunner.ActiveNewsEvent, newsEvent => newsEvent.NewsType == NewsEventType.Moose)
        .SelectMany(
            newsEvent => IntervalForNewsEventActiveElement(NewsEventType.Moose)
        ).Select(_ => ActiveElementType.Moose).ToSequentialReadOnlyReactiveProperty();

        var police = Observable.Where(NewsRunner.ActiveNewsEvent, newsEvent => newsEvent.NewsType == NewsEventType.Police)
        .SelectMany(
            newsEvent => IntervalForNewsEventActiveElement(NewsEventType.Police)
        ).Select(_ => ActiveElementType.Police).ToSequentialReadOnlyReactiveProperty();


        SpawnElement = spawns.Merge(ufo, moose, police);
    }

    /// <summary>
    /// Each time the app comes to the foreground, Switch drops the running timer and starts again.
    /// It waits out the cooldown, then rolls once per second against displayChance and emits on the
    /// first success; Repeat then restarts the cooldown. For example, with a 60 s cooldown and
    /// chance 0.1, the earliest spawn comes at 61 s, and on average about 10 s later.
    /// </summary>
    ReadOnlyReactiveProperty<ActiveElementType> normalSpawn(ActiveElementType type)
    {
        return sessionService.appComesForeground.Select(fg =>
            Observable.Timer(TimeSpan.FromSeconds(cooldownSeconds(type)))
                .SelectMany(_ => Observable.Interval(TimeSpan.FromSeconds(1)))
                .Where(_ => UnityEngine.Random.Range(0f, 1f) < displayChance(type))
                .Take(1)
                .Repeat()
        ).Switch().Select(_ => type).ToSequentialReadOnlyReactiveProperty();
    }

    /// <summary>
    /// Each cycle waits a random delay between the min and max settings and then emits the current
    /// news event. TakeWhile ends the stream as soon as the active event has another type, and
    /// TakeUntilDestroy ends it when Root is destroyed.
    /// </summary>
    IObservable<NewsEvent> IntervalForNewsEventActiveElement (NewsEventType newsEventType)
    {
        return Observable.Return(true)
            .SelectMany(_ => Observable.Return(true).Delay(TimeSpan.FromSeconds(
                UnityEngine.Random.Range(gameSettings.NewsEventActiveElementSpawnIntervalMin, gameSettings.NewsEventActiveElementSpawnIntervalMax))))
            .Repeat()
            .CombineLatest(NewsRunner.ActiveNewsEvent, (tick, news) => news)
            .TakeWhile(ne => ne.NewsType == newsEventType)
            .TakeUntilDestroy(Root);
    }
    
    /// <summary>
    /// The character value is added as-is: a base of 30 and a value of 5 gives a 35 s cooldown.
    /// </summary>
    int cooldownSeconds(ActiveElementType type)
    {
        return gameSettings.ActiveElementCoolDownSeconds + characterRunner.ActiveElementCooldownMinus(type).Value;
    }

    /// <summary>
    /// The type is ignored, so every type uses the same chance.
    /// </summary>
    float displayChance(ActiveElementType type)
    {
        return gameSettings.ActiveElementDisplayChance;
    }

    bool isActiveElementMenu(Menu menu)
    {
        return menu == Menu.None
            || menu == Menu.Construct
            || menu == Menu.StructureSelect
            || menu == Menu.Power;
    }

    /// <summary>
    /// Any type other than UFO and Police, Moose included, falls through to the moose table.
    /// </summary>
    List<WeightedObject<Reward>> activeElementChances(ActiveElementType type)
    {
        switch (type)
        {
            case ActiveElementType.UFO:
                return economies.ActiveElementChancesUfo;
            case ActiveElementType.Police:
                return economies.ActiveElementChancesPolice;
            default:
                return economies.ActiveElementChancesMoose;
        }
    }

    /// <summary>
    /// Emits the type of each collected element, after its reward is granted and before the visual
    /// runner is notified.
    /// </summary>
    public Subject <ActiveElementType> ElementTapped = new Subject<ActiveElementType> ();

    public RewardGiven CollectReward(Transform moveFrom, bool fromHud, ActiveElementType type)
    {
        var chances = activeElementChances(type);
        // The weighted draw happens first and is then scaled by the character multiplier as a
        // float.
        var reward = chances.AllotObject().MultiplyAmount(characterRunner.ActiveElementMultiplier(type).Value.ToFloat());
        var rewardGiven = rewardService.AddResourceReward(reward, IncomeType.GAMEPLAY);
        rewardGiven.SlerpTransform = moveFrom;
        rewardGiven.SlerpFromHud = fromHud;
        ElementTapped.OnNext(type);
        Rewards.RewardGiven.OnNext(rewardGiven);
        return rewardGiven;
    }
}
