/*
 * Owns the tax-break boost, whose state is the player's remaining tax-break seconds: a positive
 * value means the boost is on. A countdown lowers the timer each second while the app is in front.
 * Ad rewards start or extend it, a tutorial path starts it without an ad, and a return to the
 * foreground subtracts the time spent away. All subscriptions are tied to the root object.
 */
using System;
using System.Linq;
using UnityEngine;
using UniRx;
using Zenject;

public class TaxbreakRunner {

  [Inject] AdService ads;
  [Inject] FrequencyCaps AdCaps;
  [Inject] GameSettings gameSettings;
  [Inject] PlayerData playerData;
  [Inject] SessionService session;
  [Inject(Id = "Root")] GameObject root;
  [Inject] Economies economies;

  [Inject] NewsEventRunner NewsRunner;

  // is taxbreak available to watch
  public IObservable<Boolean> TaxBreaksAvailable;

  // Taxbreak active
  public ReactiveProperty<Boolean> TaxbreakEventOn;

  public ReactiveProperty<float> LastSecsAwayWithTaxBreak = new ReactiveProperty<float>(0f);

  // boost value
  public ReactiveProperty<float> TaxbreakProfitMultiplier;
  public IObservable<string> TaxbreakProfitMultiplierText;

  // timer
  public IObservable<String> TimerText;

  /// <summary>
  /// Built from a stream that never emits, so the subscription below runs only when the popup
  /// force-sets it.
  /// </summary>
  public ReactiveProperty<bool> TutorialStartWhenAdNotReady =  Observable.Never<bool>().ToReactiveProperty();

  [Inject]
  void Init() {

    // read stats
    TaxbreakEventOn = playerData.TaxbreakTimer.Select(t => t > 0).DistinctUntilChanged().ToReactiveProperty();

    // Emits at once and again one second after each resume; the value is ignored below, so any
    // emission restarts the countdown.
    var runnerStarts = Observable.EveryApplicationPause().Where(p => !p)
      .Delay(TimeSpan.FromSeconds(1))
      .StartWith(true)
      .CombineLatest(TaxbreakEventOn, (a, b) => (!a) ? false : b);

    var runnerStops = Observable.Merge(Observable.EveryApplicationPause().Where(p => p), TaxbreakEventOn.Where(isOn => !isOn));

    // stream: count down timer
    var taxbreakStream = runnerStarts
      .Select(_ => Observable.Interval(TimeSpan.FromSeconds(1))
        .Select(i => Mathf.Max(0, playerData.TaxbreakTimer.Value - 1))
        .TakeUntil(runnerStops)
      )
      .Switch();

    // tick on the stream
    taxbreakStream.Subscribe(t => {
      // Switch drops the previous interval, so only one countdown ticks, one second at a time with
      // a floor of zero, until a pause or the boost ending.
      playerData.TaxbreakTimer.Value = t;
    }).AddTo(root);

    // When the boost is on, the multiplier is the bonus times the durable multiplier, so 2 × 1.5 =
    // 3; when off, it is 1.
    TaxbreakProfitMultiplier = TaxbreakEventOn.CombineLatest(playerData.DurableTaxbreakMultiplier, (eventOn, durable) => !eventOn ? 1f : gameSettings.TaxbreakBonusX * durable).ToReactiveProperty();
    // Unlike the multiplier, this label shows the boosted value even while the boost is off, for
    // example 3X.
    TaxbreakProfitMultiplierText = playerData.DurableTaxbreakMultiplier.Select(durable => (durable * gameSettings.TaxbreakBonusX).ToString() + "X").ToReactiveProperty();
    TimerText = playerData.TaxbreakTimer.Select(HudManager.formatSeconds).DistinctUntilChanged();


    ads.AdsWatched
      .Where(w => w.placement == AdPlacement.taxbreak)
      .Where(_ => TaxbreakEventOn.Value)
      .Subscribe(_ => {
        var max = (NewsRunner.ActiveNewsEvent.Value.NewsType != NewsEventType.TopUpDeliveries ) ? gameSettings.TaxbreakMaxDuration : gameSettings.NewsEventTaxbreakMaxDuration;
        // Raising the cap to the current timer means an extension never shortens it. A timer of
        // 8000 over a cap of 7200 stays 8000, while a timer of 100 plus 3600 under a cap of 7200
        // gives 3700.
        max = Mathf.Max(playerData.TaxbreakTimer.Value, max);
        playerData.TaxbreakTimer.Value = Mathf.Min(playerData.TaxbreakTimer.Value + gameSettings.TaxbreakExtendTime, max);
        playerData.LifetimeTaxbreaks.Value += 1;
      }).AddTo(root);

    ads.AdsWatched
      .Where(w => w.placement == AdPlacement.taxbreak)
      .Where(_ => !TaxbreakEventOn.Value)
      .Subscribe(_ => {
        playerData.TaxbreakTimer.Value = gameSettings.TaxbreakDuration;
        playerData.LifetimeTaxbreaks.Value += 1;
      }).AddTo(root);

    TutorialStartWhenAdNotReady
      .Subscribe(_ => {
        playerData.TaxbreakTimer.Value = gameSettings.TaxbreakDuration;
        playerData.LifetimeTaxbreaks.Value += 1;
      }).AddTo(root);

    var tutorialStepTax = economies.PlayerGoals.FindIndex(goal => goal.ID == "Taxbreaks1");
    // Because && binds before ||, the tax tutorial step is available without a ready ad. Other
    // steps need a ready, uncapped ad and a step at or past that goal.
    TaxBreaksAvailable = ads.AdReady
      .CombineLatest(AdCaps.placementEnabledByCapping(AdPlacement.taxbreak), (r, cp) => r && cp)
      .CombineLatest(playerData.TutorialStep, (available, tutorial) => available && tutorial >= tutorialStepTax || tutorial == tutorialStepTax)
      .DistinctUntilChanged()
      .TakeUntilDestroy(root);

    session.appComesForeground
    .Subscribe(_ => {
      AdvanceIdleTimer();
    }).AddTo(root);
  }

  void AdvanceIdleTimer() {
    var TimeAwayTimeSpan = TimeSpan.FromTicks(session.TicksSinceLastSave());
    float secondsAway = (float)TimeAwayTimeSpan.TotalSeconds;

    // subtract idle seconds from timer
    var prev = playerData.TaxbreakTimer.Value;
    playerData.TaxbreakTimer.Value = Mathf.Max(0, playerData.TaxbreakTimer.Value - secondsAway);

    // With 600 seconds left and 1000 away, the timer becomes 0 and this gets 600. Forcing the
    // notification fires it even when the value repeats.
    LastSecsAwayWithTaxBreak.SetValueAndForceNotify(Mathf.Min(prev, secondsAway));
  }

}
