/*
 * Each field is read from a fixed column of a building_economies row. A missing or unparsable cell
 * is handled by the row's toError and not by a default, so every column is required.
 */
using Big;

/// <summary>
/// One row of building_economies: prices grow as initialCost * multiplier^level, a round lasts
/// baseProductionTime seconds and pays baseProfitFromConstruct per construction level.
/// </summary>
public class BuildingEconomy {
	public string economyID;
	public BigDouble structureCost;
	public BigDouble powerUnlockCost;
	public BigDouble constructInitialCost;
	public float constructCostMultiplier;
	public BigDouble powerInitialCost;
	public float powerCostMultiplier;
	public float baseProductionTime;
	public BigDouble baseProfitFromConstruct;

	/// <summary>
	/// Column order: id, structure cost, power unlock cost, construct initial cost and multiplier,
	/// power initial cost and multiplier, production time, profit; moving a table column means
	/// changing its index here.
	/// </summary>
	public static BuildingEconomy parse(string[] row) {
		return new BuildingEconomy {
			economyID = row.asString(0, row.toError<string>()),
			structureCost = row.asBigDouble(1, row.toError<BigDouble>()),
			powerUnlockCost = row.asBigDouble(2, row.toError<BigDouble>()),
			constructInitialCost = row.asBigDouble(3, row.toError<BigDouble>()),
			constructCostMultiplier = row.asFloat(4, row.toError<float>()),
			powerInitialCost = row.asBigDouble(5, row.toError<BigDouble>()),
			powerCostMultiplier = row.asFloat(6, row.toError<float>()),
			baseProductionTime = row.asFloat(7, row.toError<float>()),
			baseProfitFromConstruct = row.asBigDouble(8, row.toError<BigDouble>())
		};
	}
}
