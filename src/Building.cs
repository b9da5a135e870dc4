/// <summary>
/// One row of the buildings table: id, category (buildings of a category replace each other),
/// economyID (its row of building_economies) and rarity.
/// </summary>
public class Building {
	public string id;
	public int category;
	public string economyID;
	public BuildingRarity Rarity;

	public static Building parse(string[] row) {
		return new Building {
			id = row.asString(0, row.toError<string>()),
			category = row.asInt(1, row.toError<int>()),
			economyID = row.asString(2, row.toError<string>()),
			Rarity = row.asEnum<BuildingRarity>(3, row.toError<BuildingRarity>())
		};
	}
}
