/*
 * Chooses which ad networks serve ads, and drives loading and showing them. Configured per-network
 * weights are grouped into levels. A reactive index picks the active level; it is reset on each
 * session and advanced after each shown ad. That level's providers, or a forced override, become
 * CurrentProviders. AdReady and preloading are both derived from CurrentProviders, so Init has to
 * build the weights before it binds these streams. Showing an ad takes the first ready provider,
 * records the start, and publishes the outcome through AdResults, which the watched and failed
 * streams filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using Zenject;
using UnityEngine;

public class AdService {
    public enum V2PShowResult {
        Failed,
        Skipped,
        Finished,
        None
    }

    [Inject] SaveLoad saveLoad;
    [Inject(Id = "Root")] GameObject root;
    [Inject] List<AdProvider> providers;
    [Inject] BaseData baseData;
    [Inject] TimeService timeService;

    public ReactiveProperty<bool> AdReady;
    public ReadOnlyReactiveProperty<List<AdProvider>> CurrentProviders;

    /// <summary>
    /// When it is non-null, this list replaces the level's provider list in CurrentProviders.
    /// Setting it back to null restores the level's list.
    /// </summary>
    public ReactiveProperty<List<AdProvider>> ForcedProviders = new ReactiveProperty<List<AdProvider>> (null);

    WeightState<AdProvider> networkWeights;

    public IObservable<AdWatched> AdsWatched;
    public IObservable<AdWatched> AdsFailed;
    public IObservable<AdLoadRequest> AdLoadRequests;

    /// <summary>
    /// It is built from a never-emitting source, so it has no initial value and the save
    /// subscription in Init fires only for real ad starts.
    /// </summary>
    public ReactiveProperty<AdWatched> AdStarted = Observable.Never<AdWatched>().ToReactiveProperty();
    /// <summary>
    /// It starts with a None sentinel, which AdsWatched and AdsFailed both filter out.
    /// </summary>
    public ReactiveProperty<AdWatched> AdResults = new ReactiveProperty<AdWatched> (new AdWatched {
        result = V2PShowResult.None,
        network = AdNetwork.None,
        placement = AdPlacement.none
    });

    [Inject]
    void Init () {
        Debuggable.debug (this, "Initialising AdService");
        // This must run first, because every later bind step reads networkWeights.
        bindNetworkWeights ();
        bindSessionStartRestartsNetworkWeights ();
        initializeEnabledProviders ();
        bindCurrentProviders ();
        bindAdReady ();
        bindPreloading ();
        AdsWatched = AdResults.Where (r => r.result == V2PShowResult.Finished);
        AdsFailed = AdResults.Where (r => r.result == V2PShowResult.Failed || r.result == V2PShowResult.Skipped);

        AdStarted.Subscribe (s => {
            saveLoad.Save (baseData, "ads_" + s.network + "_" + s.placement);
        });
    }

    /// <summary>
    /// Calls Init on each injected provider whose id has a positive weight in at least one level.
    /// </summary>
    void initializeEnabledProviders () {
        var enabledIds = networkWeights.weights
            .SelectMany (l => l.Where (w => w.weight > 0))
            .Select (l => l.value.GetId ()).Distinct ();
        
        providers.Where (p => enabledIds.Contains (p.GetId ())).ToList ().ForEach (p => p.Init ());
    }

    void bindSessionStartRestartsNetworkWeights () {
        // Each session number emission puts the rotation back on the first level.
        baseData.SessionNumber.Subscribe (_ => {
            networkWeights.currentIndex.Value = 0;
        }).AddTo (root);
    }

    void bindNetworkWeights () {
        // Provider ids must be unique, because ToDictionary throws on a duplicate key.
        var providersDict = providers.ToDictionary (p => p.GetId ());
        var levels = NetworkWeights.parseLevels ();
        // Config entries with no matching injected provider are dropped, so a level can be shorter
        // than its config row.
        var weights = levels.Select (cur =>
            cur.Select (weighted => new WeightedObject<AdProvider> {
                weight = weighted.weight,
                    value = providersDict.ContainsKey (weighted.value) ? providersDict[weighted.value] : null
            }).Where (w => w.value != null).ToList ()).ToArray ();

        networkWeights = new WeightState<AdProvider> {
            weights = weights
        };
    }

    void bindCurrentProviders () {
        // Each index change rebuilds the list from that level's weights. Switch drops the older
        // ForcedProviders subscription, so only the latest level is combined with the override.
        CurrentProviders = networkWeights.currentIndex
            .Select (_ => networkWeights.CurrentWeights ().AllotQueue ())
            .Select (providers => ForcedProviders.Select (fp => fp ?? providers))
            .Switch ().ToReadOnlyReactiveProperty ();
    }

    void bindAdReady () {
        // This is true while any current provider reports ready, by OR-ing their latest readiness.
        // DistinctUntilChanged drops repeats, and the value lags one frame behind.
        AdReady = CurrentProviders
            .Select (activeProviders => activeProviders.Select (p => p.AdsReady ().AsObservable ()).CombineLatest ((a, b) => a || b))
            .Switch ().DistinctUntilChanged ().DelayFrame (1).ToReactiveProperty ();
    }

    void bindPreloading () {
        float waitTimeForTheNextProvider = 4f;
        float preloadNotAvailableWaitingPeriod = 60f;
        // Tracks only the readiness of the provider at the head of the current list.
        IObservable<bool> firstNetworkHasAds = CurrentProviders
            .Select (ps => ps[0].AdsReady ()).Switch ();
        // Records the time whenever the head provider reports no ads, and every load request
        // carries this timestamp.
        var preloadTimes = firstNetworkHasAds.Where (r => !r)
            .Select (_ => timeService.NowTicks ()).ToReadOnlyReactiveProperty ();
        // For each recorded time, emits the current list at once and then every 60 seconds until
        // the head provider becomes ready.
        var needToPreloadOnProvider = preloadTimes.Select (_ =>
            Observable.Concat (Observable.Return (0L), Observable.Interval (TimeSpan.FromSeconds (preloadNotAvailableWaitingPeriod)))
            .Select (i => CurrentProviders.Value)
            .TakeUntil (firstNetworkHasAds.Where (r => r))).Switch ();
        // Staggers the list so that the provider at position k is requested after 4*k seconds,
        // carrying the providers before it as already tried. For example, [A, B, C] gives A at 0
        // s, B at 4 s and C at 8 s. TakeUntil can cut a request off when it or an earlier provider
        // signals ready, and Switch drops pending requests when a new cycle starts.
        AdLoadRequests = needToPreloadOnProvider
            .Select (providers => providers
                .Select (p => Tuple.Create (p, providers.TakeWhile (pr => pr != p)))
                .ToObservable ()
                .SelectMany (pair => Observable.Return (pair)
                    .Delay (TimeSpan.FromSeconds (waitTimeForTheNextProvider * pair.Item2.Count ()))
                    .SelectMany (p => Observable.Return (p)
                        .TakeUntil (previousOrMeGotReady (pair.Item1, pair.Item2))
                    )
                ))
            .Switch ().Select (p => new AdLoadRequest {
                provider = p.Item1,
                alreadyTriedProviders = p.Item2,
                timeStampSinceNoAds = preloadTimes.Value
            })
            .ToReadOnlyReactiveProperty ();

        AdLoadRequests.Subscribe (r => preload (r.provider)).AddTo (root);
    }

    /// <summary>
    /// Emits true whenever the given provider or any earlier one reports ready, and filters out
    /// false values.
    /// </summary>
    IObservable<bool> previousOrMeGotReady (AdProvider provider, IEnumerable<AdProvider> previousProviders) {
        return Observable.Merge (previousProviders.Select (p => p.AdsReady ().AsObservable ()).ToObservable ())
            .Merge (provider.AdsReady ())
            .Where (r => r);
    }

    void preload (AdProvider provider) {
        // Skips caching if inventory is already there when the request arrives.
        if (provider.AdsReady ().Value) {
            Debuggable.debug (this, "Got inventory from " + provider.GetId () + ", " +
                "not going to preload " + provider.GetId ());
            return;
        }
        Debuggable.debug (this, "Preloading for " + provider.GetId ());
        provider.TryToCache ();
    }

    public IObservable<AdResult> TryToShow (AdPlacement placement) {
        // Providers are checked in list order, so an earlier ready provider wins over a later one.
        var provider = CurrentProviders.Value.FirstOrDefault (p => p.AdsReady ().Value);

        if (provider == null) {
            // When nothing is ready, this fails without advancing the level or recording a start.
            return Observable.Return (new AdResult {
                network = AdNetwork.None,
                result = V2PShowResult.Failed
            });
        }

        // Advances the level before showing the ad, which makes CurrentProviders recompute.
        networkWeights.AdWatched ();

        AdStarted.Value = new AdWatched () {
            network = provider.GetId (),
            placement = placement
        };

        return provider.Show (placement)
            .Select (result => new AdResult {
                network = provider.GetId (),
                result = result
            });
    }

    public void ShowAd (AdPlacement placement) {
        // Publishes the result to AdResults after a 0.1 second delay.
        TryToShow (placement).Delay (TimeSpan.FromSeconds (0.1)).Subscribe (result => AdResults.Value = new AdWatched () {
            network = result.network,
            placement = placement,
            result = result.result
        }).AddTo (root);
    }

    /// <summary>
    /// Keys run Provider_0, Provider_1 and on in list order, and each value is the id plus its
    /// current readiness, e.g. Unity:True.
    /// </summary>
    public Dictionary<string, string> toAdStatusParameters (List<AdProvider> providers) {
        var result = new Dictionary<string, string> ();
        for (int i = 0; i < providers.Count; i++) {
            var p = providers[i];
            result.Add ("Provider_" + i, p.GetId () + ":" + p.AdsReady ().Value);
        }

        return result;
    }
}

/// <summary>
/// Supplies only the network id, and everything else comes from the base class.
/// </summary>
public class UnityEmptyAdProvider : AbstractEmptyAdProvider {
    public override AdNetwork GetId () {
        return AdNetwork.Unity;
    }
}

public class AdColonyEmptyAdProvider : AbstractEmptyAdProvider {
    public override AdNetwork GetId () {
        return AdNetwork.AdColony;
    }
}

public class ChartBoostEmptyAdProvider : AbstractEmptyAdProvider {
    public override AdNetwork GetId () {
        return AdNetwork.ChartBoost;
    }
}

public class AppLovinEmptyAdProvider : AbstractEmptyAdProvider {
    public override AdNetwork GetId () {
        return AdNetwork.AppLovin;
    }
}

public class VungleEmptyAdProvider : AbstractEmptyAdProvider {
    public override AdNetwork GetId () {
        return AdNetwork.Vungle;
    }
}

public class VintraEmptyAdProvider : AbstractEmptyAdProvider {
    public override AdNetwork GetId () {
        return AdNetwork.Vintra;
    }
}

public class FacebookEmptyAdProvider : AbstractEmptyAdProvider {
    
    public override AdNetwork GetId () {
        return AdNetwork.Facebook;
    }
}

/// <summary>
/// Reports the Unity id, the same as UnityEmptyAdProvider, so only one of the two can be in
/// AdService's providers.
/// </summary>
public class EmptyAdProvider : AbstractEmptyAdProvider {
    public override AdNetwork GetId () {
        return AdNetwork.Unity;
    }
}
