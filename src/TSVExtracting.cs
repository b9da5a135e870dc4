/*
 * Each typed reader hands asCustom a parse function, and asCustom checks that the cell exists,
 * trims it and parses it. A missing cell or a caught parse failure goes to the caller's fallback,
 * which toError can make throw. Numbers use the invariant culture, so "1.5" reads the same under
 * every device locale.
 */
using System;
using System.Globalization;
using Big;

/// <summary>
/// Cell readers for TSV rows. A missing or blank cell, or one that does not parse, gives
/// fallback(description of the cell).
/// </summary>
public static class TSVExtracting {
	public static bool nonEmpty(this string[] row, int col) {
		// A col past the end of a short row counts as empty, so asCustom never indexes beyond the
		// row.
		return col < row.Length && !string.IsNullOrWhiteSpace(row[col]);
	}

	public static T asCustom<T>(this string[] row, int col, Func<string, T> parse, Func<string, T> fallback) {
		if (!row.nonEmpty(col))
			return fallback("column " + col + " is empty");
		var cell = row[col].Trim();
		// Only these four exception kinds go to the fallback; anything else that parse throws
		// reaches the caller.
		try {
			return parse(cell);
		} catch (Exception e) when (e is FormatException || e is OverflowException || e is ArgumentException || e is IndexOutOfRangeException) {
			return fallback("column " + col + " '" + cell + "': " + e.Message);
		}
	}

	public static string asString(this string[] row, int col, Func<string, string> fallback) {
		return row.asCustom(col, s => s, fallback);
	}

	public static int asInt(this string[] row, int col, Func<string, int> fallback) {
		return row.asCustom(col, s => int.Parse(s, CultureInfo.InvariantCulture), fallback);
	}

	public static long asLong(this string[] row, int col, Func<string, long> fallback) {
		return row.asCustom(col, s => long.Parse(s, CultureInfo.InvariantCulture), fallback);
	}

	public static float asFloat(this string[] row, int col, Func<string, float> fallback) {
		return row.asCustom(col, s => float.Parse(s, CultureInfo.InvariantCulture), fallback);
	}

	public static double asDouble(this string[] row, int col, Func<string, double> fallback) {
		return row.asCustom(col, s => double.Parse(s, CultureInfo.InvariantCulture), fallback);
	}

	public static BigDouble asBigDouble(this string[] row, int col, Func<string, BigDouble> fallback) {
		return row.asCustom(col, BigDouble.Parse, fallback);
	}

	public static bool asBool(this string[] row, int col, Func<string, bool> fallback) {
		return row.asCustom(col, bool.Parse, fallback);
	}

	public static T asEnum<T>(this string[] row, int col, Func<string, T> fallback) where T : struct {
		// Enum.Parse is case-sensitive here and also accepts digits, so "7" gives (T)7 even if no
		// member has that value.
		return row.asCustom(col, s => (T)Enum.Parse(typeof(T), s), fallback);
	}

	/// <summary>
	/// A fallback for required cells: it throws, naming the row.
	/// </summary>
	public static Func<string, T> toError<T>(this string[] row) {
		// The throw happens inside the fallback, outside asCustom's try, so it reaches the caller,
		// e.g. "Cannot read Int32, column 3 is empty, in row: ...".
		return problem => throw new FormatException("Cannot read " + typeof(T).Name + ", " + problem + ", in row: " + string.Join("\t", row));
	}
}
