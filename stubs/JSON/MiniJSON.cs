// Stand-in for MiniJSON: Json.Deserialize gives Dictionary<string,object> / List<object> / long / double / string / bool / null; Serialize writes them back. Parsing is handed to System.Text.Json.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		static readonly JsonSerializerOptions Relaxed = new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		public static object Deserialize(string json)
		{
			if (json == null) return null;
			try { using (var doc = JsonDocument.Parse(json)) return From(doc.RootElement); }
			catch (JsonException) { return null; }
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

		public static string Serialize(object obj)
		{
			switch (obj)
			{
				case null: return "null";
				case string s: return JsonSerializer.Serialize(s, Relaxed);
				case bool b: return b ? "true" : "false";
				case IDictionary d:
					return "{" + string.Join(",", d.Keys.Cast<object>().Select(k => JsonSerializer.Serialize(k.ToString(), Relaxed) + ":" + Serialize(d[k]))) + "}";
				case IEnumerable list: return "[" + string.Join(",", list.Cast<object>().Select(Serialize)) + "]";
				case char c: return JsonSerializer.Serialize(c.ToString(), Relaxed);
				case float f: return f.ToString("R", CultureInfo.InvariantCulture);
				case double db: return db.ToString("R", CultureInfo.InvariantCulture);
				case System.IConvertible cv when obj.GetType().IsPrimitive || obj is decimal: return cv.ToString(CultureInfo.InvariantCulture);
				default: return JsonSerializer.Serialize(obj.ToString(), Relaxed);
			}
		}
	}
}
