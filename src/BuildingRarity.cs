/// <summary>
/// Rarity of a building, read by name from the buildings table.
/// </summary>
public enum BuildingRarity {
	Common,
	Rare,
	Legendary
}
