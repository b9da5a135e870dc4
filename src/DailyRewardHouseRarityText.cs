/*
 * Shows the localized rarity of the injected building state's building, keyed as
 * "Building.Rarity." plus its Rarity, updating whenever that state changes.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Zenject;

[RequireComponent(typeof(Text))]
public class DailyRewardHouseRarityText : MonoBehaviour
{
  [Inject] ReadOnlyReactiveProperty<BuildingState> buildingState;
  [Inject] LocalizationService localization;

  protected void Start()
  {
    buildingState.Select(bs => bs.Building).Select(b => localization.Text("Building.Rarity."+b.Rarity)).SubscribeToText(GetComponent<Text>()).AddTo(this);
  }
}
