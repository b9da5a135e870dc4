/*
 * Drives the in-world tax-break widgets from the runner's availability and on/off streams. The
 * ready badge shows only when a boost is available and not running, the entry button is
 * interactable only when one is available, and the not-available pieces show otherwise. While a
 * boost runs, the running panel and timer appear, and the timer and multiplier labels follow the
 * runner's text streams.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Zenject;

public class TaxBreaksWorldManager : MonoBehaviour {
  [Inject] UIState uiState;
  [Inject] GameSettings gameSettings;
  [Inject] LocalizationService localization;
  [Inject] TaxbreakRunner taxbreakRunner;

  public GameObject TaxBreakReady;
  public GameObject TaxBreakNotAvailable;
  public GameObject TaxBreakActiveAvailable;
  public GameObject TaxBreakRunning;
  public Button TaxBreakEntry;
  public Button TaxBreakNotAvailableNotifier;
  public GameObject TaxbreakTimer;
  public Text TaxbreakTimerText;
  public Text TaxbreakMultiplierText;

  [Inject]
  void Init() {

    // buy taxbreak UI
    taxbreakRunner.TaxBreaksAvailable
      .CombineLatest(taxbreakRunner.TaxbreakEventOn, (available, isOn) => available && !isOn)
      .SubscribeToActive(TaxBreakReady).AddTo(this);

    taxbreakRunner.TaxBreaksAvailable
      .SubscribeToInteractable(TaxBreakEntry).AddTo(this);

    taxbreakRunner.TaxBreaksAvailable
      .Select(a => !a)
      .SubscribeToActive(TaxBreakNotAvailableNotifier.gameObject).AddTo(this);

    taxbreakRunner.TaxBreaksAvailable
      .Select(available => !available)
      .SubscribeToActive(TaxBreakNotAvailable).AddTo(this);

    taxbreakRunner.TaxBreaksAvailable.And(taxbreakRunner.TaxbreakEventOn)
      .SubscribeToActive(TaxBreakActiveAvailable).AddTo(this);

    // in action
    taxbreakRunner.TaxbreakEventOn
      .SubscribeToActive(TaxBreakRunning).AddTo(this);

    taxbreakRunner.TaxbreakEventOn
      .Subscribe(isOn => {
        TaxbreakTimer.SetActive(isOn);
      }).AddTo(this);

    taxbreakRunner.TimerText
      .SubscribeToText(TaxbreakTimerText).AddTo(this);

    taxbreakRunner.TaxbreakProfitMultiplierText
      .SubscribeToText(TaxbreakMultiplierText).AddTo(this);
  }

  /// <summary>
  /// Converts seconds to fractional hours for display text, so 5400 seconds gives 1.5.
  /// </summary>
  public static double hours(float seconds) {
    return TimeSpan.FromSeconds(seconds).TotalHours;
  }
}
