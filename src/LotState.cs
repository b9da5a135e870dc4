using System;
using Big;
using UniRx;

/// <summary>
/// One lot of the city: its spot, the building standing on it, its levels and its running round
/// (Started in ticks, 0 when no round runs).
/// </summary>
public class LotState {
	public int BlockSpot;
	public ReactiveProperty<Building> Building = new ReactiveProperty<Building>();
	public LongReactiveProperty ConstructionLevel = new LongReactiveProperty(0);
	public LongReactiveProperty PowerLevel = new LongReactiveProperty(0);
	public LongReactiveProperty ErectedTimes = new LongReactiveProperty(0);
	public ReactiveProperty<BigDouble> AccumulatedProfit = new ReactiveProperty<BigDouble>(BigDouble.ZERO);
	public ReactiveProperty<BigDouble> GenerationEarnings = new ReactiveProperty<BigDouble>(BigDouble.ZERO);
	public ReactiveProperty<long> Started = new ReactiveProperty<long>(0);

	// A lot is built once it has a construction level; it runs by itself once it has power.
	public ReadOnlyReactiveProperty<bool> Active;
	public IObservable<bool> Automated { get { return PowerLevel.Select(p => p > 0); } }

	public LotState() {
		Active = ConstructionLevel.Select(l => l > 0).ToReadOnlyReactiveProperty();
	}

	public JSONObject toJSON() {
		var json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("BlockSpot", BlockSpot);
		if (Building.Value != null)
			json.AddField("Building", Building.Value.id);
		json.AddField("ConstructionLevel", ConstructionLevel.Value);
		json.AddField("PowerLevel", PowerLevel.Value);
		json.AddField("ErectedTimes", ErectedTimes.Value);
		json.AddField("AccumulatedProfit", AccumulatedProfit.Value.ToString());
		json.AddField("GenerationEarnings", GenerationEarnings.Value.ToString());
		json.AddField("Started", Started.Value);
		return json;
	}
}
