/*
 * Adapts the VisualPlay challenges SDK to AdProvider by turning its callbacks into main-thread
 * observables. Init configures the SDK and creates the solution and cancel streams that Show
 * reads. Availability callbacks drive AdsReady, and cache requests reach the SDK only after a
 * successful init. Subscriptions are tied to the injected root object.
 */
using System;
using UnityEngine;
using UniRx;
using Zenject;
using VisualPlay.Challenges;

public class VintraProvider : AdProvider
{
    [Inject(Id = "Root")]
    private GameObject root;
    [Inject]
    private BaseData baseData;
    [Inject]
    private BaseSettings settings;

    private IObservable<VPCHALLENGE> solutions;
    private IObservable<Unit> cancels;

    private ReadOnlyReactiveProperty<bool> initialized;

    /// <summary>
    /// Starts with no value, so nothing reaches the SDK until TryToCache sets one; a request made
    /// before init succeeds is still delivered, because the subscriber added in Init receives the
    /// current value.
    /// </summary>
    private ReactiveProperty<bool> cacheRequests = Observable.Never<bool>().ToReactiveProperty();

    public VintraProvider()
    {
    }

    public ReactiveProperty<bool> AdsReady()
    {
        return adReady;
    }

    public AdNetwork GetId()
    {
        return AdNetwork.Vintra;
    }

    private ReactiveProperty<bool> adReady = new ReactiveProperty<bool>(false);

    public void Init()
    {
        var options = new VisualPlayOptions(settings.VintraAppId).SetUserId(baseData.playerId).SetChallengeFinalizeFeedback(false);
        if (settings.IsDebug)
            options.SetLanguage("TEST");
        Instance.Configure(options);
        // Only the first init callback counts: the value is false until that callback arrives and
        // stays false if it reports anything other than Success.
        initialized = Observable.FromEvent<VisualPlay.Challenges.VPChallengesInit, VPCINIT>(
              h => init => h(init),
              h => Instance.OnInit += h,
              h => Instance.OnInit -= h
        ).Take(1).Select(c => c == VPCINIT.Success).ToReadOnlyReactiveProperty(false);

        initialized.Subscribe(init => Debuggable.debug(this, "VPCHALLENGEs init: " + init)).AddTo(root);

        // Every availability callback overwrites adReady, which is true only for Available.
        Observable.FromEvent<VisualPlay.Challenges.VPChallengesAvChallanges, VPCHALLENGE>(
			h => init => h(init),
			h => Instance.OnAvailableChallenges += h,
			h => Instance.OnAvailableChallenges -= h
         ).ObserveOnMainThread().
			Subscribe(vpc => adReady.Value = vpc == VPCHALLENGE.Available).AddTo(root);

        solutions = Observable.FromEvent<VisualPlay.Challenges.VPChallengesSolution, VPCHALLENGE>(
            h => init => h(init),
            h => Instance.OnSolution += h,
            h => Instance.OnSolution -= h
         ).ObserveOnMainThread();
        
        cancels = Observable.FromEvent<VisualPlay.Challenges.VPChallengesCancel>(
            h => () => h(),
            h => Instance.OnCancel += h,
            h => Instance.OnCancel -= h
         ).ObserveOnMainThread();

        //cache only, once initialized
        initialized.Where(i => i).Take(1).SelectMany(_ => cacheRequests).Subscribe(_ => {
            //Once we get an instance, we can call availablechallanges method.
            Instance.AvailableChallenges();
        }).AddTo(root);


    }

    public void TryToCache()
    {
        // Once a value exists, setting true again would not notify because the value is unchanged,
        // so the notification is forced to repeat the SDK availability call.
        if (cacheRequests.HasValue)
        {
            cacheRequests.SetValueAndForceNotify(true);
        }
        else
        {
            cacheRequests.Value = true;
        }
    }

    public IObservable<AdService.V2PShowResult> Show(AdPlacement placement)
    {
        return Observable.Create<AdService.V2PShowResult>(subscriber => {
            // The first solution or cancel decides the result: Success is Finished, any other
            // solution is Failed, and a cancel is Skipped.
            var subscription = solutions.Select(s => s == VPCHALLENGE.Success ? AdService.V2PShowResult.Finished : AdService.V2PShowResult.Failed).Merge(
                cancels.Select(_ => AdService.V2PShowResult.Skipped)
            ).Take(1).Subscribe(res => {
                subscriber.OnNext(res);
                subscriber.OnCompleted();
            }, e => {
                subscriber.OnError(e);
                subscriber.OnCompleted();
            }).AddTo(root);
            // The challenge is shown only after the result listener is attached, and each
            // subscription to Show shows its own challenge.
            Instance.ShowChallenge();
            return subscription;
        });
    }
}
