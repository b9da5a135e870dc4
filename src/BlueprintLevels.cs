using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Maps a building's blueprint count (BuildingState.Level) to its structure level, read from the
/// blueprint_levels table (structure level, blueprints required, visual level, profit multiplier,
/// platinum). Past the last row the last level holds.
/// </summary>
public class BlueprintLevels {
	readonly List<BlueprintLevel> levels;

	public BlueprintLevels() {
		levels = TSVParser.parser.parseResource("blueprint_levels").Skip(1).Select(row => new BlueprintLevel {
			StructureLevel = row.asInt(0, row.toError<int>()),
			BlueprintRequirement = row.asInt(1, row.toError<int>()),
			visualLevel = row.asInt(2, row.toError<int>()),
			ProfitMultiplier = row.asFloat(3, row.toError<float>()),
			platinum = row.asBool(4, _ => false)
		}).OrderBy(l => l.BlueprintRequirement).ToList();
		for (var i = 0; i < levels.Count; i++)
			levels[i].previousVisualLevel = levels[System.Math.Max(0, i - 1)].visualLevel;
	}

	public BlueprintLevel CurrentLevel(int blueprints) {
		return levels.Where(l => l.BlueprintRequirement <= blueprints).LastOr(() => levels[0]);
	}

	public BlueprintLevel NextLevel(int blueprints) {
		return levels.Where(l => l.BlueprintRequirement > blueprints).FirstOr(() => levels.Last());
	}
}

public class BlueprintLevel {
	public int StructureLevel;
	public int BlueprintRequirement;
	public float ProfitMultiplier;
	internal int visualLevel;
	internal int previousVisualLevel;
	internal bool platinum;

	public int CurrentVisualLevel() { return visualLevel; }
	public int PreviousVisualLevel() { return previousVisualLevel; }
	public bool isPlatinumLevel() { return platinum; }
}
