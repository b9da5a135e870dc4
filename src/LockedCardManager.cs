/*
 * Fills a locked building's card with its localized rarity and business name, then places the
 * building's locked icon inside IconContainer.
 */
using Zenject;

using UnityEngine.UI;
using UnityEngine;

public class LockedCardManager : MonoBehaviour, ICardManager
{
    [Inject] GameInstantiator instantiator;
    [Inject] LocalizationService localization;

    public Text BusinessName;
    public Text Rarity;

    [SerializeField] GameObject IconContainer;

    public void Init(BuildingState state, LotState lotState)
    {
        var building = state.Building;
        Rarity.text = localization.Text("Building.Rarity." + building.Rarity);

        BusinessName.text = localization.Text("businessName." + building.id);

        InstantiateBuildingIcon(state);
    }

    void InstantiateBuildingIcon(BuildingState state)
    {
        var prefab = instantiator.Instantiate(StructureUpgradeSequenceManager.IconPathLocked(state.Building));
        // Passing false keeps the icon's local position, rotation and scale instead of its world
        // placement, so it fits the container's layout.
        prefab.transform.SetParent(IconContainer.transform, false);
    }
}
