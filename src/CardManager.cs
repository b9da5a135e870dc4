using UnityEngine;
using UnityEngine.UI;
using Zenject;

/// <summary>
/// Card of an unlocked building: localized name, rarity and icon of its visual level.
/// </summary>
public class CardManager : MonoBehaviour {
	[Inject] GameInstantiator instantiator;
	[Inject] LocalizationService localization;
	[Inject] BlueprintLevels blueprintLevels;

	public Text BusinessName;
	public Text Rarity;
	public GameObject IconContainer;

	public void Init(BuildingState state) {
		var building = state.Building;
		BusinessName.text = localization.Text("businessName." + building.id);
		Rarity.text = localization.Text("Building.Rarity." + building.Rarity);
		var icon = instantiator.Instantiate(StructureUpgradeSequenceManager.IconPath(building, blueprintLevels.CurrentLevel(state.Level.Value).CurrentVisualLevel()));
		icon.transform.SetParent(IconContainer.transform, false);
	}
}
