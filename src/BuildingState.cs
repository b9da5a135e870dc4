using Big;
using UniRx;

/// <summary>
/// The player's blueprint state of one building: Level 0 means not found yet.
/// </summary>
public class BuildingState {
	public Building Building;
	public ReactiveProperty<int> Level = new ReactiveProperty<int>(0);
	public ReactiveProperty<bool> HasBeenUsed = new ReactiveProperty<bool>(false);
	public ReactiveProperty<BigDouble> LifetimeLove = new ReactiveProperty<BigDouble>(BigDouble.ZERO);

	public JSONObject toJSON() {
		var json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("id", Building.id);
		json.AddField("level", Level.Value);
		json.AddField("HasBeenUsed", HasBeenUsed.Value);
		json.AddField("LifetimeLove", LifetimeLove.Value.ToString());
		return json;
	}
}
