// Stand-in for the JSONObject asset (a JSON tree the game builds and reads); parsing is handed to System.Text.Json.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Json;

public class JSONObject
{
	static readonly JsonSerializerOptions Relaxed = new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

	public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

	public Type type = Type.NULL;
	public List<JSONObject> list;
	public List<string> keys;
	public string str;
	public double n;
	public long i;
	public bool useInt;
	public bool b;

	public JSONObject() { }
	public JSONObject(Type t) { type = t; if (t == Type.OBJECT || t == Type.ARRAY) { list = new List<JSONObject>(); keys = new List<string>(); } }
	public JSONObject(JSONObject[] objs) : this(Type.ARRAY) { list.AddRange(objs); }

	public static JSONObject Create(Type t) { return new JSONObject(t); }
	public static JSONObject Create(bool val) { return new JSONObject { type = Type.BOOL, b = val }; }
	public static JSONObject Create(double val) { return new JSONObject { type = Type.NUMBER, n = val, i = (long)val }; }
	public static JSONObject Create(long val) { return new JSONObject { type = Type.NUMBER, n = val, i = val, useInt = true }; }
	public static JSONObject CreateStringObject(string val) { return new JSONObject { type = Type.STRING, str = val }; }

	public static JSONObject Create(string json)
	{
		if (string.IsNullOrWhiteSpace(json)) return new JSONObject();
		try { using (var doc = JsonDocument.Parse(json)) return From(doc.RootElement); }
		catch (JsonException) { return new JSONObject(); }
	}

	static JSONObject From(JsonElement e)
	{
		switch (e.ValueKind)
		{
			case JsonValueKind.Object:
				var o = new JSONObject(Type.OBJECT);
				foreach (var p in e.EnumerateObject()) o.AddField(p.Name, From(p.Value));
				return o;
			case JsonValueKind.Array: return new JSONObject(e.EnumerateArray().Select(From).ToArray());
			case JsonValueKind.String: return CreateStringObject(e.GetString());
			case JsonValueKind.Number: return e.TryGetInt64(out var l) ? Create(l) : Create(e.GetDouble());
			case JsonValueKind.True: return Create(true);
			case JsonValueKind.False: return Create(false);
			default: return new JSONObject();
		}
	}

	public bool IsNull => type == Type.NULL;
	public bool IsString => type == Type.STRING;
	public bool IsNumber => type == Type.NUMBER;
	public bool IsBool => type == Type.BOOL;
	public int Count => list == null ? -1 : list.Count;

	public void Add(JSONObject obj)
	{
		if (obj == null) return;
		if (type != Type.ARRAY) { type = Type.ARRAY; list = list ?? new List<JSONObject>(); }
		list.Add(obj);
	}

	public void AddField(string name, JSONObject obj)
	{
		if (obj == null) return;
		if (type != Type.OBJECT)
		{
			keys = new List<string>();
			if (type == Type.ARRAY) for (int k = 0; k < list.Count; k++) keys.Add(k.ToString());
			else list = new List<JSONObject>();
			type = Type.OBJECT;
		}
		keys.Add(name);
		list.Add(obj);
	}
	public void AddField(string name, string val) { AddField(name, CreateStringObject(val)); }
	public void AddField(string name, bool val) { AddField(name, Create(val)); }
	public void AddField(string name, long val) { AddField(name, Create(val)); }
	public void AddField(string name, float val) { AddField(name, Create(val)); }

	public JSONObject GetField(string name)
	{
		var k = type == Type.OBJECT ? keys.IndexOf(name) : -1;
		return k < 0 ? null : list[k];
	}

	public JSONObject this[int index] => list[index];
	public JSONObject this[string name] => GetField(name);

	public override string ToString()
	{
		var sb = new StringBuilder();
		Write(sb);
		return sb.ToString();
	}

	void Write(StringBuilder sb)
	{
		switch (type)
		{
			case Type.STRING: sb.Append(str == null ? "null" : JsonSerializer.Serialize(str, Relaxed)); break;
			// NaN and infinities are written as 0 here, unlike the JSONObject asset, which writes
			// them as the quoted strings NaN, INFINITY or NEGINFINITY.
			case Type.NUMBER:
				if (useInt) sb.Append(i.ToString(CultureInfo.InvariantCulture));
				else if (double.IsNaN(n) || double.IsInfinity(n)) sb.Append("0");
				else sb.Append(n.ToString("R", CultureInfo.InvariantCulture));
				break;
			case Type.BOOL: sb.Append(b ? "true" : "false"); break;
			case Type.OBJECT:
				sb.Append('{');
				for (int k = 0; k < list.Count; k++)
				{
					if (k > 0) sb.Append(',');
					sb.Append(JsonSerializer.Serialize(keys[k], Relaxed)).Append(':');
					list[k].Write(sb);
				}
				sb.Append('}');
				break;
			case Type.ARRAY:
				sb.Append('[');
				for (int k = 0; k < list.Count; k++) { if (k > 0) sb.Append(','); list[k].Write(sb); }
				sb.Append(']');
				break;
			default: sb.Append("null"); break;
		}
	}
}
