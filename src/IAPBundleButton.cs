/*
 * Shows the bundle offer button only after the next bundle ID has been set, with product data
 * fetched, for OfferDelaySecs without changing. It also keeps the remaining offer time displayed
 * in short form.
 */
using UnityEngine.UI;
using System;
using UnityEngine;
using Zenject;
using UniRx;

public class IAPBundleButton : MonoBehaviour
{
    [Inject(Id = "Root")] private GameObject Root;
    [Inject] IAPBundleRunner BundleRunner;
    [Inject] PlayerData Player;
    [Inject] GameSettings Settings;
    [Inject] private IAPService IAPs;

    [SerializeField] Text m_timerText;

    IObservable<int> idExists;
    IObservable<int> idExist_delayed;

    [Inject]
    protected void Init()
    {
        // Stamps the frame at which a usable ID appears, or -1 when there is none, then delays
        // that value.
        idExist_delayed = Player.NextIAPBundleID
            .CombineLatest(
                IAPs.ProductDataFetched,
                (id, fetched) => fetched ? id : null)
            .Select(bundle => !string.IsNullOrEmpty(bundle) ? Time.frameCount : -1)
            .Delay(TimeSpan.FromSeconds(Settings.OfferDelaySecs));

        // The same stamp without delay, using -2 so an unavailable state never equals the delayed
        // -1.
        idExists = Player.NextIAPBundleID
            .CombineLatest(
                IAPs.ProductDataFetched,
                (id, fetched) => fetched ? id : null)
            .Select(bundle => !string.IsNullOrEmpty(bundle) ? Time.frameCount : -2);

        // The button is active only when the delayed stamp equals the current one. For example, if
        // an ID appears at frame 100, the button stays hidden until 100 arrives delayed. An ID
        // change in between produces a new stamp and keeps it hidden.
        idExists.CombineLatest(idExist_delayed, (a, b) => a == b)
            .TakeUntilDestroy(Root)
            .SubscribeToActive(gameObject)
            .AddTo(this);

        // OfferTimeLeft emits ticks, which are converted to seconds before short formatting.
        BundleRunner
            .OfferTimeLeft
            .TakeUntilDestroy(Root)
            .Select(ticks => HudManager.formatSecondsShort(
                (float)TimeSpan.FromTicks(ticks).TotalSeconds
                    ))
            .SubscribeToText(m_timerText)
            .AddTo(this);
    }
}
