/*
 * Opens the suitcase info menu by setting the shared UI state; both public methods do exactly
 * this.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Zenject;

// Opens the suitcase info menu

public class SuitcaseInfoManager : MonoBehaviour {

  [Inject] UIState uiState;

  public GameObject SlotsContainer;
  public GameObject SlotPrefab;

  public void OpenNext() {
    uiState.MenuOpen.Value = Menu.SuitcaseInfo;
  }

  public void OpenInfoOrOpeningSequence() {
    uiState.MenuOpen.Value = Menu.SuitcaseInfo;
  }
}
