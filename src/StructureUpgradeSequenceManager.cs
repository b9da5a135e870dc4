/*
 * Plays the building-upgrade reveal for each upgrade the runner reports, skipping upgrades whose
 * current level is platinum. One filtered stream feeds three subscribers. The first flags the
 * sequence as showing, spawns icons for the previous and current visual levels under their nodes,
 * and activates this object. The other two fill the title label and the profit-multiplier label.
 * SequenceComplete undoes this by clearing the flag, hiding the object and destroying the icons
 * spawned under both nodes.
 */
using System;
using UnityEngine;
using UniRx;
using Zenject;
using UnityEngine.UI;

public class StructureUpgradeSequenceManager : MonoBehaviour {

  [Inject]GameInstantiator instantiator;
  [Inject]LocalizationService localization;
  [Inject]BlueprintLevels blueprintlevels;
  [Inject]SuitcaseRunner sRunner;
  [Inject]UIState uiState;

  public GameObject OldBuildingNode;
  public GameObject NewBuildingNode;

  public Text UpgradeValue;
  public Text BusinessUpgradedText;

  [Inject]
  void Init() {
    var outStream = sRunner.BuildingUpgradeFound
      .Where(p => !blueprintlevels.CurrentLevel(p.BuildingState.Level.Value).isPlatinumLevel())
      .Select(current => current.BuildingState);

    outStream.Subscribe(state => {
      uiState.ShowingSequence.Value = true;
      Building bldg = state.Building;
      int buildingLevel = state.Level.Value;

      GameObject oldBuilding = instantiator.Instantiate(IconPath(
            bldg,
            blueprintlevels.CurrentLevel(buildingLevel).PreviousVisualLevel())
      );
      // Passing false keeps the icon's local position and scale relative to the node instead of
      // its world placement.
      oldBuilding.transform.SetParent(OldBuildingNode.transform, false);

      GameObject newBuilding = instantiator.Instantiate(IconPath(
            bldg,
            blueprintlevels.CurrentLevel(buildingLevel).CurrentVisualLevel())
      );
      newBuilding.transform.SetParent(NewBuildingNode.transform, false);

      gameObject.SetActive(true);
    }).AddTo(this);

    outStream.Select(state => localization.Text("business.Upgraded.Title", localization.Text("businessName."+state.Building.id)))
      .SubscribeToText(BusinessUpgradedText).AddTo(this);

    outStream.Select(state => blueprintlevels.CurrentLevel(state.Level.Value).ProfitMultiplier)
      .Select(multiplier => localization.Text("business.Upgraded.Value", multiplier))
      .SubscribeToText(UpgradeValue).AddTo(this);
  }

  /// <summary>
  /// For example, category 2, id Shop and level 3 give
  /// StructuresUI/StructureIcons/Category2/Shop/ShopLvl3.
  /// </summary>
  public static string IconPath(Building building, int level) {
    return "StructuresUI/StructureIcons/Category"+building.category+"/"+building.id+"/"+building.id+"Lvl"+level;
  }

  public static string IconPathLocked(Building building) {
    return "StructuresUI/StructureIconsGrayscale/Category"+building.category+"/"+building.id+"/"+building.id+"Lvl"+1;
  }

  public void SequenceComplete() {
    uiState.ShowingSequence.Value = false;
    gameObject.SetActive(false);
    RXExt.DestroyAndNotifyChildren(OldBuildingNode);
    RXExt.DestroyAndNotifyChildren(NewBuildingNode);
  }

}
