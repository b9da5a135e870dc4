using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Zenject;

// Attaches to Open Suitcase button.
// Enables it if there are suitcases to open.
// Updates badge with amount of unopened suitcases.
// Opens next suitases with opening sequence.

public class SuitcaseManager : MonoBehaviour {

  [Inject]protected SuitcaseRunner sRunner;
  [Inject]protected PlayerData player;

  [SerializeField] Button OpenSuitcaseButton;
  [SerializeField] Text SuitcaseAmountBadgeText;
  [SerializeField] GameObject SuitcaseAmountBadgeGameObject;

  /// <summary>
  /// All three bindings read UnopenedSuitcases(), so a subclass override changes the button, badge
  /// text and badge visibility together.
  /// </summary>
  void Start() {
    UnopenedSuitcases().Select(count => count > 0)
      .SubscribeToInteractable(OpenSuitcaseButton).AddTo(this);

    UnopenedSuitcases()
      .SubscribeToText(SuitcaseAmountBadgeText).AddTo(this);

    UnopenedSuitcases().Select(count => count > 0)
      .SubscribeToActive(SuitcaseAmountBadgeGameObject).AddTo(this);
    }

  // when creating subclass for tutorial this has to be overriden
  protected virtual IObservable<Int32> UnopenedSuitcases() {
    return player.UnopenedSuitcases;
  }

  public virtual void Open() {
    // Does nothing when nothing is unopened; the very first suitcase ever opened (lifetime count
    // zero) goes through the tutorial sequence.
    if (player.UnopenedSuitcases.Value > 0) {
      if (player.LifetimeSuitcases.Value == 0) {
        sRunner.StartOpeningSequenceTutorial();
      } else {
        sRunner.StartOpeningSequenceNormal();
      }
    }
  }
}
