/*
 * One second after each suitcase is found, flies a slerp effect from the source's position and
 * posts a localized notification keyed by the source. Both pipelines end when this object is
 * destroyed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Zenject;

public class SuitcaseFoundManager : MonoBehaviour {

  [Inject]SuitcaseRunner suitcaseRunner;
  [Inject]LocalizationService localization;
  [Inject]UIState uiState;

  public Transform AdSource;
  public SlerpManager slerps;

  [Inject]
  void Init() {
    var showReceived = suitcaseRunner.SuitcasesFound.Delay(TimeSpan.FromSeconds(1f)).TakeUntilDestroy(this);

    showReceived
      .Select(s => sourceToTransform(s))
      .Subscribe(source => {
        slerps.SlerpFromHud(source.position);
      });

    showReceived
      .Select(s => "Suitcase.Found.From"+s)
      .Select(key => localization.Text(key))
      .Subscribe(message => {
        uiState.Notifications.OnNext(message);
      });
  }

  /// <summary>
  /// Every source maps to AdSource.
  /// </summary>
  private Transform sourceToTransform(SuitcaseSource source) {
    return AdSource;
  }
}
