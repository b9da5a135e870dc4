/*
 * Loads the game's tables when injected. Each table is read from a Resources file, its header row
 * is dropped and every row is parsed into typed records. Milestones are split per building economy
 * into construction and power lists, each sorted by level, and active element chances are split
 * per element type. Required cells fall back to the row's toError handler; a milestone's
 * requirement multiplier defaults to 0 and a news event's last column to null.
 */
using System.Collections.Generic;
using System.Linq;
using Big;
using Zenject;

/// <summary>
/// The game's tables, loaded once from Resources.
/// </summary>
public class Economies {
	[Inject] DiContainer container;

	public List<Building> Buildings;
	public List<BuildingSpot> BuildingSpots;
	public List<BuildingEconomy> BuildingEconomies;
	public Dictionary<string, List<MilestoneLevel>> ConstructionMilestones;
	public Dictionary<string, List<MilestoneLevel>> PowerMilestones;
	public CycledUpgrade CoinUpgrades;
	public CycledUpgrade LoveUpgrades;
	public List<BigDouble> CharacterUnlockCosts;
	public List<CharacterData> CharacterDatas;
	public List<PlayerGoalData> PlayerGoals;
	public List<IAPBundleData> IAPBundles;
	public List<NewsEvent> NewsEvents;
	public List<WeightedObject<Reward>> ActiveElementChancesUfo;
	public List<WeightedObject<Reward>> ActiveElementChancesPolice;
	public List<WeightedObject<Reward>> ActiveElementChancesMoose;

	[Inject]
	void Init() {
		Buildings = rows("buildings").Select(Building.parse).ToList();
		BuildingSpots = rows("building_spots").Select(r => new BuildingSpot {
			id = r.asInt(0, r.toError<int>()),
			buildingId = r.asString(1, r.toError<string>())
		}).ToList();
		BuildingEconomies = rows("building_economies").Select(BuildingEconomy.parse).ToList();

		// Column 1 reading "power" marks a power milestone; any other text marks a construction
		// milestone.
		var milestones = rows("milestones").Select(r => new {
			economyID = r.asString(0, r.toError<string>()),
			power = r.asString(1, r.toError<string>()) == "power",
			milestone = new MilestoneLevel {
				level = r.asLong(2, r.toError<long>()),
				booster = r.asCustom(3, Booster.parseBooster, r.toError<Booster>()),
				requirementMultiplier = r.asFloat(4, _ => 0f)
			}
		}).ToList();
		// Keyed by economyID, so a duplicate id in building_economies makes ToDictionary throw. An
		// economy with no milestones gets an empty list, and milestones whose economyID matches no
		// economy are dropped.
		ConstructionMilestones = BuildingEconomies.ToDictionary(e => e.economyID,
			e => milestones.Where(m => !m.power && m.economyID == e.economyID).Select(m => m.milestone).OrderBy(m => m.level).ToList());
		PowerMilestones = BuildingEconomies.ToDictionary(e => e.economyID,
			e => milestones.Where(m => m.power && m.economyID == e.economyID).Select(m => m.milestone).OrderBy(m => m.level).ToList());

		// Built through the container so that the parser's own injections are filled.
		var upgradeParser = container.Instantiate<UpgradeParser>();
		CoinUpgrades = upgradeParser.parseCoinUpgrades();
		LoveUpgrades = upgradeParser.parseLoveUpgrades();
		CharacterUnlockCosts = CharacterDataParser.ParseCharacterUnlockCosts();
		CharacterDatas = CharacterDataParser.ParseCharacterDatas();
		PlayerGoals = PlayerGoalData.parsePlayerGoals();
		IAPBundles = IAPBundleParser.ParseBundles();
		NewsEvents = rows("news_events").Select(r => new NewsEvent(
			r.asEnum<NewsEventType>(0, r.toError<NewsEventType>()),
			r.asFloat(1, r.toError<float>()),
			r.asLong(2, r.toError<long>()),
			r.asLong(3, r.toError<long>()),
			r.asString(4, _ => null))).ToList();

		// Materialized once so the file is parsed a single time, though it is filtered three times
		// below.
		var chances = rows("active_element_chances").ToList();
		ActiveElementChancesUfo = elementChances(chances, ActiveElementType.UFO);
		ActiveElementChancesPolice = elementChances(chances, ActiveElementType.Police);
		ActiveElementChancesMoose = elementChances(chances, ActiveElementType.Moose);
	}

	/// <summary>
	/// Skip(1) drops the header row. The result is lazy and reparses the file on each enumeration.
	/// </summary>
	static IEnumerable<string[]> rows(string resource) {
		return TSVParser.parser.parseResource(resource).Skip(1);
	}

	/// <summary>
	/// Keeps only rows whose column 0 names this element; column 1 is the reward and column 2 its
	/// weight.
	/// </summary>
	static List<WeightedObject<Reward>> elementChances(List<string[]> chances, ActiveElementType type) {
		return chances.Where(r => r.asEnum<ActiveElementType>(0, r.toError<ActiveElementType>()) == type)
			.Select(r => new WeightedObject<Reward> {
				value = r.asCustom(1, Reward.parseReward, r.toError<Reward>()),
				weight = r.asDouble(2, r.toError<double>())
			}).ToList();
	}
}
