/*
 * Forwards game, ad, purchase, social and session events to the analytics service and keeps
 * Firebase user properties in step with player state. When Zenject runs Initialize, every event
 * stream is subscribed first and the user properties are set after that. Each subscription turns a
 * stream value into a string-keyed parameter dictionary, often reading other injected state at the
 * moment the event fires, and passes it to trackEvent. Every subscription is tied to the Root
 * GameObject with AddTo, so all of them end when that object is destroyed.
 */
using Firebase.Analytics;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;

public class GameAnalytics : IInitializable
{
    #region Injected
    [Inject]
    AnalyticsService analytics;
    [Inject]
    FacebookService FBService;
    [Inject]
    BaseData Data;
    [Inject]
    GameService game;
    [Inject]
    GameSettings settings;
    [Inject]
    PlayerData player;
    [Inject]
    SessionService sessionService;
    [Inject]
    GiftingService giftingService;
    [Inject]
    IAPService IAPs;
    [Inject]
    TutorialRunner tutorialGoals;
    [Inject]
    AdService Ads;
    [Inject]
    SuitcaseRunner suitcases;
    [Inject]
    UIState uiState;
    /// <summary>
    /// Lifetime owner for every subscription made in this class.
    /// </summary>
    [Inject(Id = "Root")]
    GameObject root;
    [Inject]
    PlayerXpRunner PlayerXp;
    [Inject]
    DeeplinkWatcher deeplinkWatcher;
    [Inject]
    PrestigeRunner prestigeRunner;
    [Inject]
    CharacterRunner characterRunner;
    [Inject]
    NewsEventRunner newsEventRunner;
    [Inject]
    ActiveElementRunner activeElementRunner;
    [Inject]
    TimeService timeService;
    [Inject]
    DailyRewardsRunner dailyRewards;
    [Inject]
    ConnectivityService connectivity;
    #endregion Injected

    public void Initialize()
    {
        this.SubscribeToEvents();
        this.SubscribeToUserProperties();
    }

    /// <summary>
    /// Mutates and returns the dictionary it is given. Dictionary.Add throws if the key Ads_Session
    /// is already present, so the ad payloads passed in must not contain it.
    /// </summary>
    Dictionary<string, string> addAdsInSession(Dictionary<string, string> dict)
    {
        dict.Add("Ads_Session", this.player.AdsInSession.ToString());
        return dict;
    }

    public void SubscribeToEvents()
    {
        // Only a change of the money exponent is reported. For example, money going from 3e5 to
        // 9e5 keeps exponent 5 and sends nothing, while 1.2e6 sends LTE_Digit "6". Skip(1) drops
        // the exponent seen when the subscription starts.
        game.Player.LifetimeMoney.Select(p => p.exponent).DistinctUntilChanged().Skip(1).Subscribe(exponent => analytics.trackEvent("New_LTE_Digit", new Dictionary<string, string>()
        {
            { "LTE_Digit", exponent.ToString()}
        })).AddTo(this.root);

        // Both parameters are read when the step changes, not taken from the emitted value.
        game.Player.TutorialStep.Skip(1).Subscribe(_ => analytics.trackEvent("FTUE_Stage_Done", new Dictionary<string, string>()
        {
            { "FTUE_Stage", tutorialGoals.TutorialItem.Value.GoalData.ID},
            { "FTUE_Stage_ID", this.player.TutorialStep.Value.ToString()}
        })).AddTo(this.root);

        // Sent with no parameters; the initial level is skipped, so only level changes are
        // reported.
        PlayerXp.PlayerLevel.Skip(1).Subscribe(_ => analytics.trackEvent("Level_Up", null)).AddTo(this.root);

        // Subscribes only to the economy runners present at this moment. The first true value is
        // skipped, so a plot that starts inactive reports its first activation as Plot_Unlocked
        // instead, and only later activations count as Prestige.
        this.game.EconomyRunners.ToList().ForEach(KVP =>
            KVP.Value.myState.Active.Where(a => a).Skip(1)
                .Subscribe(_ => analytics.trackEvent("Prestige", new Dictionary<string, string>()
                {
                { "PlotID", KVP.Key.ToString() },
                { "BuildingPlaced", KVP.Value.myState.Building.Value.id }
                }))
                .AddTo(this.root)
        );

        // Take(1) looks at the first Active value only: if the plot is already active the stream
        // becomes Never and nothing is sent; otherwise the next true value is reported once.
        this.game.EconomyRunners.ToList().ForEach(KVP => KVP.Value.myState.Active.Take(1)
            .SelectMany(active => active ? Observable.Never<bool>() : KVP.Value.myState.Active.Where(a => a == true).Take(1)).Subscribe(_ => analytics.trackEvent("Plot_Unlocked", new Dictionary<string, string>()
                {
                { "PlotID", KVP.Key.ToString() },
                { "BuildingPlaced", KVP.Value.myState.Building.Value.id }
                }))
                .AddTo(this.root)
        );

        game.GemTransactions.Subscribe(transaction => analytics.trackEvent("Gem_Transaction", transaction.asDictionary())).AddTo(this.root);

        game.PrestigeMoneyTransactions.Subscribe(transaction => analytics.trackEvent("Prestige_Transaction", transaction.asDictionary())).AddTo(this.root);

        IAPs.IAPStarted.Subscribe(iapStarted => analytics.trackEvent("IAP_Started", iapStarted.asDictionary())).AddTo(this.root);
        IAPs.IAPNotCompleted.Subscribe(iapNotComplete => analytics.trackEvent("IAP_Not_Complete", iapNotComplete.asDictionary())).AddTo(this.root);
        IAPs.IAPCompleted.Subscribe(iapComplete => analytics.trackEvent("IAP_Complete", iapComplete.asDictionary())).AddTo(this.root);
        IAPs.IAPValidated.Subscribe(iapValidated => analytics.trackEvent("IAP_Validated", iapValidated.asDictionary())).AddTo(this.root);

        // The session ad count is read when each event passes, after asDictionary has built the
        // base payload.
        this.Ads.AdStarted.Select(a => a.asDictionary()).Select(addAdsInSession).Subscribe(dict => analytics.trackEvent("Ad_Started", dict)).AddTo(this.root);
        this.Ads.AdsFailed.Select(a => a.asDictionary()).Select(addAdsInSession).Subscribe(dict => analytics.trackEvent("Ad_Failed", dict)).AddTo(this.root);
        this.Ads.AdsWatched.Select(a => a.asDictionary()).Select(addAdsInSession).Subscribe(dict => analytics.trackEvent("Ad_Watched", dict)).AddTo(this.root);
        // Load requests are stamped with the current ticks from the time service.
        this.Ads.AdLoadRequests.Select(a => a.asDictionary(timeService.NowTicks())).Select(addAdsInSession).Subscribe(dict => analytics.trackEvent("Ad_Load", dict)).AddTo(this.root);
        // Each provider update is reported ten seconds after it arrives. The provider value is the
        // one emitted, while the session ad count is read only when the delayed value comes
        // through.
        this.Ads.CurrentProviders.Delay(TimeSpan.FromSeconds(10)).Select(a => this.Ads.toAdStatusParameters(a)).Select(addAdsInSession).Subscribe(dict => analytics.trackEvent("Ad_Status", dict)).AddTo(this.root);

        // Only growth is reported, and the newest id is read at index count - 1. For example, when
        // the count goes from 2 to 3, UnlockedAchievementIDs[2] is sent.
        game.Player.UnlockedAchievementIDs
           .ObserveCountChanged()
           .Where(count => count > 0)
           .Select(count => game.Player.UnlockedAchievementIDs[count - 1])
           .Subscribe(id => analytics.trackEvent("Achievement_Unlocked", new Dictionary<string, string>
           {
               { "Achievement_Name", id.ToString()}
           })).AddTo(this.root);

        // The initial login state is skipped, so only later changes report success as "True" or
        // "False".
        FBService.IsLoggedToFacebook.Skip(1).Subscribe(success => analytics.trackEvent("FB_Login_Callback", new Dictionary<string, string>()
        {
           {"FB_Login_Success", success.ToString() }
        })).AddTo(this.root);

        // Elapsed time is truncated separately for each field. For example, 50 hours since the
        // last save gives DaysSinceLastSession "2" and HoursSinceLastSession "50".
        Data.SessionNumber.Skip(1).Subscribe(_ => analytics.trackEvent("Session_Started", new Dictionary<string, string>()
        {
           {"LastSavedBy", game.Player.LastSavedBy },
           {"DaysSinceLastSession", ((int)TimeSpan.FromTicks(sessionService.TicksSinceLastSave()).TotalDays).ToString()},
           {"HoursSinceLastSession", ((int)TimeSpan.FromTicks(sessionService.TicksSinceLastSave()).TotalHours).ToString()},
           {"Friend_Population", FBService.FriendsInTheCity.Count.ToString() },
           {"Lifetime_Suitcases_Opened", player.LifetimeSuitcases.Value.ToString()}
        })).AddTo(this.root);

        // False values are filtered out, so the event fires only for a true value.
        sessionService.newUser.Where(isNewUser => isNewUser).Subscribe(_ => analytics.trackEvent("New_User", new Dictionary<string, string>())).AddTo(this.root);

        // The distinct filter comes after Skip(1), so it compares post-skip values only; a first
        // new value equal to the skipped one would still be reported.
        Data.DaysRetained.Skip(1).DistinctUntilChanged().Subscribe(_ => analytics.trackEvent("Day_Retained", new Dictionary<string, string>()
        {
           {"DaysSinceLastSession", ((int)TimeSpan.FromTicks(sessionService.TicksSinceLastSave()).TotalDays).ToString()},
           {"HoursSinceLastSession", ((int)TimeSpan.FromTicks(sessionService.TicksSinceLastSave()).TotalHours).ToString()}
        })).AddTo(this.root);

        XPromoPlugin.XPromoActions.Subscribe(XPromoAction => analytics.trackEvent("X_Promo_Action", XPromoAction.asDictionary())).AddTo(this.root);

        suitcases.SuitcasesOpened.Subscribe(suitcaseOpened => analytics.trackEvent("Suitcase_Opened", suitcaseOpened.asDictionary())).AddTo(this.root);
        suitcases.SuitcasesFound.Subscribe(source => analytics.trackEvent("Suitcase_Found", new Dictionary<string, string>()
            {
                { "Source", source.ToString()}
            })).AddTo(this.root);

        // The level is read from the property when the event fires, and the building id from the
        // runner's current state.
        this.game.EconomyRunners.ToList().ForEach(KVP =>
            KVP.Value.currentVisualLevel.Skip(1)
                .Subscribe(_ => analytics.trackEvent("Visual_Upgrade", new Dictionary<string, string>()
                {
                   { "PlotID", KVP.Key.ToString() },
                   { "UpgradeLevel", KVP.Value.currentVisualLevel.Value.ToString() },
                   { "Building", KVP.Value.myState.Building.Value.id }
                }))
                .AddTo(this.root)
        );

        // The level comes from the emitted milestone itself, unlike the visual upgrade above.
        this.game.EconomyRunners.ToList().ForEach(KVP =>
            KVP.Value.LatestConstructionMilestone.Skip(1).Subscribe(milestone => analytics.trackEvent("Milestone_Upgrade", new Dictionary<string, string>()
            {
               { "PlotID", KVP.Key.ToString() },
               { "UpgradeLevel", milestone.level.ToString() },
               { "Building", KVP.Value.myState.Building.Value.id }
            }))
            .AddTo(this.root)
         );

        // Mutates the gift payload in place and appends the lifetime counters as they are when the
        // event passes. Add throws if either key is already in the payload.
        Func<Dictionary<string, string>, Dictionary<string, string>> addLifetimeGifts = p =>
        {
            p.Add("Lifetime_Gifts_Opened", player.LifeTimeGiftsOpened.ToString());
            p.Add("Lifetime_Gifts_Sent", player.LifeTimeGiftsSent.ToString());
            return p;
        };

        giftingService.GiftOpened.Select(g => g.asDictionary()).Select(addLifetimeGifts)
            .Subscribe(d => analytics.trackEvent("Gift_Opened", d)).AddTo(this.root);

        giftingService.GiftSent.Select(g => g.asDictionary()).Select(addLifetimeGifts)
            .Subscribe(d => analytics.trackEvent("Gift_Sent", d)).AddTo(this.root);

        // Covers only the building states present at initialization; the first level value of each
        // is skipped.
        game.Player.BuildingStates.ForEach(building =>
            building.Level.Skip(1).Subscribe(_ => analytics.trackEvent("Blueprint_Upgrade", new Dictionary<string, string>()
            {
                { "Building", building.Building.id.ToString() },
                { "BlueprintLevel", building.Level.ToString()}
            }))
            .AddTo(this.root)
        );

        // The launch URL is sent as received.
        deeplinkWatcher.LaunchUrls.Subscribe(url => analytics.trackEvent("Deeplink", new Dictionary<string, string>()
        {
            { "Url", url}
        })).AddTo(this.root);

        this.prestigeRunner.CharacterUnlocked.Subscribe(cs => analytics.trackEvent("Character_Unlocked", new Dictionary<string, string>()
        {
            {"id", cs.data.id.ToString() }
        })).AddTo(this.root);

        game.Player.LifetimePrestiges.Skip(1).Subscribe(_ => analytics.trackEvent("Hard_Prestige", null)).AddTo(this.root);

        characterRunner.CharacterRetirements.Subscribe(retire => analytics.trackEvent("Character_Retired", new Dictionary<string, string>()
        {
            {"id", retire.characterData.id.ToString() },
            {"level", retire.previousLevel.ToString() },
            {"cost", retire.gemCost.ToString() }
        })).AddTo(this.root);

        // The initial news event is skipped, and changes to the None type are dropped, so only
        // activations are reported.
        this.newsEventRunner.ActiveNewsEvent.Skip(1).Select(e => e.NewsType).Where(t => t != NewsEventType.None).Subscribe(news => analytics.trackEvent("Scoop_Activated", new Dictionary<string, string>()
        {
            { "Scoop_Type", news.ToString()}
        })).AddTo(this.root);

        this.activeElementRunner.ElementTapped.Subscribe(ae => analytics.trackEvent("Object_Tapped", new Dictionary<string, string>()
        {
            { "Object_Type", ae.ToString()}
        })).AddTo(this.root);

        // The emitted reward value is ignored; the day and cycle are read from state when the
        // reward is given.
        this.dailyRewards.RewardsGiven.Select(_ => this.dailyRewards.ActiveDay.Value).Subscribe(day => analytics.trackEvent("Daily_Reward", new Dictionary<string, string>()
        {
            { "Day", day.ToString()},
            { "Cycle", this.game.Player.DailyGiftCycleIndex.Value.ToString()}
        })).AddTo(this.root);
    }

    /// <summary>
    /// Converts each distinct value with Convert.ToString and writes it as a Firebase user property
    /// under the key, so repeated equal values cause no new write.
    /// </summary>
    void subscribeToUserProperty<A>(string key, IObservable<A> dimension)
    {
        dimension
            .DistinctUntilChanged()
            .Select(d => Convert.ToString(d))
            .Subscribe(prop => FirebaseAnalytics.SetUserProperty(key, prop)).AddTo(this.root);
    }

    /// <summary>
    /// Properties set directly here are snapshots taken once at startup, while those passed to
    /// subscribeToUserProperty are rewritten whenever their source changes.
    /// </summary>
    void SubscribeToUserProperties()
    {
        // The user id is set before any property so that the properties attach to this player.
        FirebaseAnalytics.SetUserId(player.playerId);
        // Reports "N/A" when Unity cannot perform the genuine check, otherwise "True" or "False".
        FirebaseAnalytics.SetUserProperty("AppGenuine", Application.genuineCheckAvailable ? Application.genuine.ToString() : "N/A");
        subscribeToUserProperty("Days_Retained", player.DaysRetained);
        FirebaseAnalytics.SetUserProperty("Games_Installed", XPromoPlugin.installedApps());
        // Giftable counts every stored Facebook player, while Friends_Playing below counts only
        // those marked as playing.
        FirebaseAnalytics.SetUserProperty("Friends_Giftable", player.FBPlayers.Count.ToString());
        subscribeToUserProperty("Friends_Invited", player.FriendsInvited);
        FirebaseAnalytics.SetUserProperty("Friends_Playing", player.FBPlayers.Values.Count(p => p.Playing).ToString());
        subscribeToUserProperty("Has_Reviewed", player.HasReviewed);
        // Lifetime play time is truncated to whole hours, so 90 minutes is reported as "1".
        FirebaseAnalytics.SetUserProperty("Hours_In_Lifetime", ((int)TimeSpan.FromTicks(sessionService.TicksPlayedInLifetime()).TotalHours).ToString());
        subscribeToUserProperty("Music", player.MusicOn);
        subscribeToUserProperty("Notifications_Decided", player.NotificationDecision);
        subscribeToUserProperty("Online", connectivity.InternetConnectionAvailable);
        subscribeToUserProperty("Review_State", player.ReviewState);
        subscribeToUserProperty("Sound", player.SoundsOn);
        // Only whether an email address is stored is sent, never the address itself.
        subscribeToUserProperty("Email", player.Email.Select(email => !string.IsNullOrEmpty(email)));
        // Segment names are joined with commas into one property value.
        FirebaseAnalytics.SetUserProperty("Segments", string.Join(",", this.settings.Segments.ToArray()));
    }
}
