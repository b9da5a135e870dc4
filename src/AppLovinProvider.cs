/*
 * Adapts the AppLovin SDK's rewarded interstitial to the AdProvider contract. Init must run before
 * Show, because Init creates the event stream that both readiness tracking and Show depend on.
 * Readiness comes from two sources that both write adReady: SDK event strings, and a poll of the
 * SDK every two seconds. Show returns a cold observable. On subscription it starts the ad and
 * emits Finished once the ad has been displayed and then hidden. If no ad is ready when Show is
 * called, it returns Failed immediately.
 */
using System;
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;

public class AppLovinProvider : AdProvider {

    [Inject(Id = "Root")] private GameObject root;

    private ReactiveProperty<bool> adReady = new ReactiveProperty<bool>(false);
    private ReactiveProperty<string> AppLovinEvents;
    private IDisposable adBeingShown;

    public ReactiveProperty<bool> AdsReady() {
        return adReady;
    }

    public AdNetwork GetId() {
        return AdNetwork.AppLovin;
    }

    public void Init() {
        AppLovin.SetSdkKey("YOUR_APPLOVIN_SDK_KEY");
        AppLovin.InitializeSdk();

        var gameObject = new GameObject("AppLovin");
        // The SDK callbacks reach this component through the new object, so its property becomes
        // the single event source for this provider.
        AppLovinEvents = gameObject.AddComponent<ApplovinBehaviour>().AppLovinEvents;
          
        // The listener is registered by object name, so events are routed to the "AppLovin" object
        // created above.
        AppLovin.SetUnityAdListener (gameObject.name);

        // A failed load, a display or a hide each leaves no cached ad, so these events set
        // readiness to false; only LOADEDREWARDED sets it to true.
        var loadAgainEvents = new[] {
            "LOADREWARDEDFAILED", "DISPLAYEDREWARDED", "HIDDENREWARDED"
        };

        var startingAdEvents = AppLovinEvents.Where(e => loadAgainEvents.Contains(e));

        var adDidFireEvents = new[] {
            startingAdEvents.Select(_ => false),
            AppLovinEvents.Where(e => e == "LOADEDREWARDED").Select(_ => true),
        };

        // AddTo(root) ties this subscription's lifetime to the injected root GameObject.
        adDidFireEvents.Merge().Subscribe(
            (ready) => { adReady.Value = ready; }
        ).AddTo(root);

        // DistinctUntilChanged forwards only changes in the polled value. For example, if polling
        // keeps returning true after an event has set adReady to false, adReady stays false until
        // the poll result changes.
        Observable.Interval(TimeSpan.FromSeconds(2))
            .Select(_ => AppLovin.IsIncentInterstitialReady())
            .DistinctUntilChanged()
            .Subscribe(
                (ready) => { adReady.Value = ready; }
            ).AddTo(root);
    }

    public void TryToCache() {
        AppLovin.LoadRewardedInterstitial();
    }

    public IObservable<AdService.V2PShowResult> Show(AdPlacement placement) {
        // Disposing the previous show's subscription stops a pending result from being delivered
        // to an earlier caller.
        if (adBeingShown != null) adBeingShown.Dispose();
        // Readiness is checked when Show is called, not when the returned observable is
        // subscribed.
        if (AppLovin.IsIncentInterstitialReady()) {
            return Observable.Create<AdService.V2PShowResult>(subscriber => {
                // The stream waits for the first start or display event, then for the first hide.
                // Last forwards only the hide, so a single Finished is emitted after the ad
                // closes.
                var disp = AppLovinEvents
                    .Where(e => e == "VIDEOBEGAN" || e == "DISPLAYEDREWARDED")
                    .Take(1)
                    .Concat(
                        AppLovinEvents.Where(e => e == "HIDDENREWARDED")
                            .Take(1)
                    )
                    .Last()
                    .Select(_ => AdService.V2PShowResult.Finished)
                    .Subscribe(res => {
                        subscriber.OnNext(res);
                        subscriber.OnCompleted();
                    })
                    .AddTo(root);

                // The ad is shown after the event subscription exists, so the start and hide
                // events cannot arrive unobserved.
                AppLovin.ShowRewardedInterstitial(placement.ToString());
                return adBeingShown = disp;
            });
        }

        return Observable.Return(AdService.V2PShowResult.Failed);
    }
}
