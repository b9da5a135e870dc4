using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Zenject;

// Shows suitcase found badge if suitcases have been found but not received.

public class SuitcaseBadgeManager : MonoBehaviour {

  [Inject] SuitcaseRunner suitcaseRunner;

  [Inject]
  void Init() {
    // Show Badge
    suitcaseRunner.HasSuitcases.SubscribeToActive(gameObject);
  }
}
