/*
 * Shows the localized business name of the injected building state's building, keyed as
 * "businessName." plus its id, updating whenever that state changes.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using UniRx;

[RequireComponent(typeof(Text))]
public class DailyRewardHouseNameText : MonoBehaviour
{
  [Inject] ReadOnlyReactiveProperty<BuildingState> buildingState;
  [Inject] LocalizationService localization;

  protected void Start ()
  {
    buildingState.Select(bs => bs.Building).Select(b => localization.Text("businessName."+b.id)).SubscribeToText(GetComponent<Text>()).AddTo(this);
  }
}
