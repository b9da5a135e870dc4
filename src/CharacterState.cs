/*
 * Pairs a table row with a reactive level and saves them as JSON id and level fields.
 */
using UniRx;

public class CharacterState
{
	public CharacterData data;

	public ReactiveProperty<long> Level = new ReactiveProperty<long>();

	public JSONObject toJSON()
	{
		var jsonObject = new JSONObject();
		jsonObject.AddField("id", data.id);
		jsonObject.AddField("level", Level.Value);
		return jsonObject;
	}
}
