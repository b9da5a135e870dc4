// Stand-in for MiniJSON: Json.Deserialize gives Dictionary<string,object> / List<object> / long / double / string / bool / null
// (src only imports the namespace; the Facebook stand-in reads its data file with it). Parsing is handed to System.Text.Json.
using System.Linq;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json)
		{
			using (var doc = JsonDocument.Parse(json)) return From(doc.RootElement);
		}

		static object From(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object: return e.EnumerateObject().ToDictionary(p => p.Name, p => From(p.Value));
				case JsonValueKind.Array: return e.EnumerateArray().Select(From).ToList();
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number: return e.TryGetInt64(out var l) ? (object)l : e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}
	}
}
