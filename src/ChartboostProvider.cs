/*
 * Wraps Chartboost interstitials as an AdProvider. Subclasses change only the location and the
 * reported network id. The adsReady flag is set whenever the SDK reports a cached interstitial. It
 * is cleared by any Show call. Init must run first to hook the caching and display callbacks. A
 * new TryToCache call is needed after each show.
 */
using System;
using ChartboostSDK;
using UniRx;
using UnityEngine;

public class ChartboostProvider : AdProvider {

    protected CBLocation location = CBLocation.Default;
    protected AdNetwork network = AdNetwork.ChartBoost;

    private ReactiveProperty<bool> adsReady = new ReactiveProperty<bool>(false);

    public ReactiveProperty<bool> AdsReady() {
        return adsReady;
    }

    public AdNetwork GetId() {
        return network;
    }

    public void Init() {
        // With auto-caching off, interstitials are fetched only when TryToCache is called.
        Chartboost.setAutoCacheAds(false);

        Chartboost.didCacheInterstitial += (CBLocation loc) => {
            // This fires for any location, not only this provider's location.
            adsReady.Value = true;
        };

        Chartboost.shouldDisplayInterstitial += (loc) => {
            // Audio is paused just before display; returning true lets the SDK show the ad. The
            // handlers in Show unpause it.
            AudioListener.pause = true;
            return true;
        };
    }

    public void TryToCache() {
        Chartboost.cacheInterstitial(location);
    }

    public IObservable<AdService.V2PShowResult> Show(AdPlacement placement) {
        if (adsReady.Value) {
            return Observable.Create<AdService.V2PShowResult>(subscriber => {
                // Both handlers are declared as null first so that each lambda can refer to the
                // other and unsubscribe both.
                Action<CBLocation> listener = null;
                Action<CBLocation, CBImpressionError> errorListener = null;

                // Closing the ad counts as Finished. The handler then detaches both handlers so
                // that a later ad cannot reach this subscriber.
                listener = (loc) => {
                    AudioListener.pause = false;
                    subscriber.OnNext(AdService.V2PShowResult.Finished);
                    subscriber.OnCompleted();
                    if (errorListener != null) Chartboost.didFailToLoadInterstitial -= errorListener;
                    if (listener != null) Chartboost.didCloseInterstitial -= listener;;
                };

                // A failure reports Failed and detaches both handlers, mirroring the close path.
                errorListener = (loc, error) => {
                    AudioListener.pause = false;
                    subscriber.OnNext(AdService.V2PShowResult.Failed);
                    subscriber.OnCompleted();
                    if (listener != null) Chartboost.didCloseInterstitial -= listener;;
                    if (errorListener != null) Chartboost.didFailToLoadInterstitial -= errorListener;
                };

                Chartboost.didCloseInterstitial += listener;
                Chartboost.didFailToLoadInterstitial += errorListener;

                Chartboost.showInterstitial(location);
                // Readiness is cleared right after the show request, so the next Show fails until
                // another interstitial is cached.
                adsReady.Value = false;
                // Disposing this does not detach the SDK handlers; they are removed only when the
                // ad closes or fails.
                return new BooleanDisposable();
            });
        }

        adsReady.Value = false;

        return Observable.Return(AdService.V2PShowResult.Failed);
    }
}
