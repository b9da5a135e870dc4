using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A construction or power milestone of an economy: reached at level, it grants booster. A
/// construction milestone needs power priced above requirementMultiplier times its construction
/// price (0: no power needed).
/// </summary>
public class MilestoneLevel {
	public static readonly MilestoneLevel ZERO_LEVEL = new MilestoneLevel { booster = new Booster { Type = BoosterType.profit, Multiplier = 1 } };

	public long level;
	public float requirementMultiplier;
	public Booster booster;
}

public static class MilestoneLevelExtensions {
	/// <summary>
	/// The milestones reached at this level (the tables' lists are in level order).
	/// </summary>
	public static IEnumerable<MilestoneLevel> owned(this IEnumerable<MilestoneLevel> milestones, long level) {
		return milestones.Where(m => m.level <= level).ToList();
	}

	public static IEnumerable<MilestoneLevel> ofType(this IEnumerable<MilestoneLevel> milestones, BoosterType type) {
		return milestones.Where(m => m.booster.Type == type);
	}
}
