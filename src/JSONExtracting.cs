using System;
using Big;

/// <summary>
/// Field readers for JSONObject records; a missing key, a null value or a value of another kind
/// gives the fallback.
/// </summary>
public static class JSONExtracting {
	static JSONObject field(JSONObject json, string key) {
		var f = json == null ? null : json.GetField(key);
		return f == null || f.IsNull ? null : f;
	}

	public static T asCustom<T>(this JSONObject json, string key, Func<JSONObject, T> parse, Func<T> fallback) {
		var f = field(json, key);
		return f == null ? fallback() : parse(f);
	}

	public static BigDouble asBigDouble(this JSONObject json, string key, Func<BigDouble> fallback) {
		var f = field(json, key);
		if (f != null && f.IsString)
			return BigDouble.Parse(f.str);
		return f != null && f.IsNumber ? BigDouble.create(f.n) : fallback();
	}

	public static long asLong(this JSONObject json, string key, Func<long> fallback) {
		var f = field(json, key);
		return f != null && f.IsNumber ? (f.useInt ? f.i : (long)f.n) : fallback();
	}

	public static int asInt(this JSONObject json, string key, Func<int> fallback) {
		return (int)json.asLong(key, () => fallback());
	}

	public static float asFloat(this JSONObject json, string key, Func<float> fallback) {
		var f = field(json, key);
		return f != null && f.IsNumber ? (float)f.n : fallback();
	}

	public static bool asBool(this JSONObject json, string key, Func<bool> fallback) {
		var f = field(json, key);
		return f != null && f.IsBool ? f.b : fallback();
	}

	public static string asString(this JSONObject json, string key, Func<string> fallback) {
		var f = field(json, key);
		return f != null && f.IsString ? f.str : fallback();
	}

	/// <summary>
	/// The field when it is of the given type, otherwise a new empty object of that type.
	/// </summary>
	public static JSONObject asJSONObject(this JSONObject json, string key, JSONObject.Type type) {
		var f = field(json, key);
		return f != null && f.type == type ? f : new JSONObject(type);
	}
}
