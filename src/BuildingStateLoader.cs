using System.Collections.Generic;
using System.Linq;
using Big;
using UniRx;
using Zenject;

/// <summary>
/// Builds the full lists of lot, building and character states from the game tables and lays the
/// saved entries over them; the save only holds entries that left their defaults.
/// </summary>
public class BuildingStateLoader {
	const string TOWN_HALL = "TownHall";

	[Inject] Economies economies;

	public List<LotState> LoadLotStates(JSONObject saved) {
		var lots = economies.BuildingSpots.Select(spot => {
			var lot = new LotState { BlockSpot = spot.id };
			parseLotState(new JSONObject(), lot);
			return lot;
		}).ToList();
		for (var i = 0; i < saved.Count; i++) {
			var spot = JSONExtracting.asInt(saved[i], "BlockSpot", () => -1);
			var lot = lots.Find(l => l.BlockSpot == spot);
			if (lot != null)
				parseLotState(saved[i], lot);
		}
		return lots;
	}

	public List<BuildingState> LoadBuildingStates(JSONObject saved) {
		var states = economies.Buildings.Select(b => new BuildingState {
			Building = b,
			Level = new ReactiveProperty<int>(economies.BuildingSpots.Any(s => s.buildingId == b.id && isTownHall(b.id)) ? 1 : 0)
		}).ToList();
		for (var i = 0; i < saved.Count; i++) {
			var id = JSONExtracting.asString(saved[i], "id", () => string.Empty);
			var state = states.Find(s => s.Building.id == id);
			if (state == null)
				continue;
			state.Level.Value = JSONExtracting.asInt(saved[i], "level", () => state.Level.Value);
			state.HasBeenUsed.Value = JSONExtracting.asBool(saved[i], "HasBeenUsed", () => false);
			state.LifetimeLove.Value = JSONExtracting.asBigDouble(saved[i], "LifetimeLove", () => BigDouble.ZERO);
		}
		return states;
	}

	public List<CharacterState> LoadCharacterStates(JSONObject saved) {
		var states = economies.CharacterDatas.Select(d => new CharacterState { data = d }).ToList();
		for (var i = 0; i < saved.Count; i++) {
			var id = JSONExtracting.asInt(saved[i], "id", () => -1);
			var state = states.Find(s => s.data.id == id);
			if (state != null)
				state.Level.Value = JSONExtracting.asLong(saved[i], "level", () => 0);
		}
		return states;
	}

	/// <summary>
	/// Sets every field of target from json; what json lacks takes the default of the lot's spot,
	/// so an empty object gives a fresh lot (the town hall stands built from the start).
	/// </summary>
	public void parseLotState(JSONObject json, LotState target) {
		target.BlockSpot = JSONExtracting.asInt(json, "BlockSpot", () => target.BlockSpot);
		var startingBuilding = economies.BuildingSpots.First(s => s.id == target.BlockSpot).buildingId;
		var buildingId = JSONExtracting.asString(json, "Building", () => startingBuilding);
		target.Building.Value = economies.Buildings.First(b => b.id == buildingId);
		long built = isTownHall(target) ? 1 : 0;
		target.ConstructionLevel.Value = JSONExtracting.asLong(json, "ConstructionLevel", () => built);
		target.PowerLevel.Value = JSONExtracting.asLong(json, "PowerLevel", () => 0);
		target.ErectedTimes.Value = JSONExtracting.asLong(json, "ErectedTimes", () => built);
		target.AccumulatedProfit.Value = JSONExtracting.asBigDouble(json, "AccumulatedProfit", () => BigDouble.ZERO);
		target.GenerationEarnings.Value = JSONExtracting.asBigDouble(json, "GenerationEarnings", () => BigDouble.ZERO);
		target.Started.Value = JSONExtracting.asLong(json, "Started", () => 0);
	}

	public bool isTownHall(LotState lot) {
		return isTownHall(lot.Building.Value.id);
	}

	bool isTownHall(string buildingId) {
		return buildingId.StartsWith(TOWN_HALL);
	}
}
