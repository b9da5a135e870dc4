/*
 * Keeps the tax-break popup in step with the runner. Both multiplier labels, the timer label and
 * the active/inactive button pair follow the runner's streams, and the extend description follows
 * the current news event. TryShowAd is the popup's watch-ad action, and NotAvailable posts a
 * notice when the boost cannot be bought.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Zenject;

public class TaxBreaksPopupManager : MonoBehaviour {
  [Inject] GameSettings gameSettings;
  [Inject] LocalizationService localization;
  [Inject] TaxbreakRunner taxbreakRunner;
  [Inject] Economies economies;
  [Inject] PlayerData playerData;
  [Inject] AdService adService;
  [Inject] UIState uiState;
  [Inject] NewsEventRunner NewsRunner;

  public Text InActiveMultiplier;
  public Text InActiveDuration;
  public Text TaxbreakMultiplierText;
  public Text TaxbreakExtendPopupTimerText;
  public Text TaxbreakExtendPopupDescriptionText;
  public GameObject TaxbreakActiveButton;
  public GameObject TaxbreakInActiveButton;

  [Inject]
  void Init() {
    taxbreakRunner.TaxbreakProfitMultiplierText
      .SubscribeToText(InActiveMultiplier).AddTo(this);

    taxbreakRunner.TaxbreakProfitMultiplierText
      .SubscribeToText(TaxbreakMultiplierText).AddTo(this);

    // This is set once here, so later changes to the duration setting do not refresh it.
    InActiveDuration.text = localization.Text("taxbreaks.duration.short", TaxBreaksWorldManager.hours(gameSettings.TaxbreakDuration));

    // A top-up deliveries event swaps in its own maximum duration, and DistinctUntilChanged
    // rebuilds the text only when that yes/no state flips.
    NewsRunner.ActiveNewsEvent.Select(newsEvent => newsEvent.NewsType == NewsEventType.TopUpDeliveries)
      .DistinctUntilChanged()
      .Select(topUp => {
        if (!topUp) {
          return localization.Text("taxbreaks.extend.description",
          TaxBreaksWorldManager.hours(gameSettings.TaxbreakExtendTime),
          TaxBreaksWorldManager.hours(gameSettings.TaxbreakMaxDuration));
        } else {
          return localization.Text("taxbreaks.extend.description",
          TaxBreaksWorldManager.hours(gameSettings.TaxbreakExtendTime),
          TaxBreaksWorldManager.hours(gameSettings.NewsEventTaxbreakMaxDuration));
        }})
      .SubscribeToText(TaxbreakExtendPopupDescriptionText).AddTo(this);

    // Exactly one of the two buttons is visible at a time.
    taxbreakRunner.TaxbreakEventOn.Subscribe(isOn => {
      TaxbreakActiveButton.SetActive(isOn);
      TaxbreakInActiveButton.SetActive(!isOn);
    }).AddTo(this);

    taxbreakRunner.TimerText.SubscribeToText(TaxbreakExtendPopupTimerText)
      .AddTo(this);
  }

  public void TryShowAd() {
    // FindIndex returns -1 when no goal has this ID, so no step matches.
    var tutorialStepTax = economies.PlayerGoals.FindIndex(goal => goal.ID == "Taxbreaks1");
    // At the tax goal, a missing ad still starts the boost through the runner instead of failing.
    if (playerData.TutorialStep.Value == tutorialStepTax && !adService.AdReady.Value) {
      // Force-notify so the runner starts the boost even if the property already holds true.
      taxbreakRunner.TutorialStartWhenAdNotReady.SetValueAndForceNotify(true);
    } else {
      // The runner grants or extends the boost when it sees this placement reported as watched.
      adService.ShowAd(AdPlacement.taxbreak);
    }
  }

  public void NotAvailable() {
    uiState.Notifications.OnNext(localization.Text("DeliveriesNotAvailable.text"));
  }
}
