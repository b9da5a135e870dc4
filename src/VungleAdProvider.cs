/*
 * Reports the Vungle network id but never marks ads ready: Init and TryToCache do nothing, and
 * Show always fails.
 */
using UnityEngine;
using UniRx;
using Zenject;
using System;

public class VungleAdProvider : AdProvider
{
    [Inject]
    private GameSettings settings;
    [Inject(Id = "Root")]
    private GameObject root;

    public VungleAdProvider()
    {
    }

    public ReactiveProperty<bool> AdsReady()
    {
        return adReady;
    }

    public AdNetwork GetId()
    {
        return AdNetwork.Vungle;
    }

    private ReactiveProperty<bool> adReady = new ReactiveProperty<bool>(false);

    public void Init()
    {
    }

    public void TryToCache()
    {
    }

    public IObservable<AdService.V2PShowResult> Show(AdPlacement placement)
    {
        // Observable.Return emits Failed and completes as soon as it is subscribed, so callers get
        // the result at once.
        return Observable.Return(AdService.V2PShowResult.Failed);
    }
}
