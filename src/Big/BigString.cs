using System;
using System.Text;

namespace Big
{
	/// <summary>
	/// Formats a BigDouble as a short number with a K/M/B/T or letter suffix for each power of a
	/// thousand.
	/// </summary>
	public class BigString
	{
		public static readonly string[] names = {
			string.Empty,
			"K",
			"M",
			"B",
			"T",
			"aa",
			"bb",
			"cc",
			"dd",
			"ee",
			"ff",
			"gg",
			"hh",
			"ii",
			"jj",
			"kk",
			"ll",
			"mm",
			"nn",
			"oo",
			"pp",
			"qq",
			"rr",
			"ss",
			"tt",
			"uu",
			"vv",
			"ww",
			"xx",
			"yy",
			"zz",
		};
		private static readonly int[] multiplier_exponents = { 1, 10, 100 };
		/// <summary>
		/// Exponents from this value up (31 names times 3, so 93) use generated letter suffixes
		/// instead of names.
		/// </summary>
		private static readonly int maxExponent = names.Length * 3;
		
		public static string ToString(BigDouble d, int precision = 2)
		{
			if (d == BigDouble.ZERO) {
				return "0";
			}		
			if (d.exponent < 0) {
				return "0.0";
			}
			if (d == BigDouble.PositiveInfinity || d == BigDouble.NegativeInfinity) {
				return "???";
			}

			// Splits the exponent into a multiple of three plus a shift of 0 to 2 digits; 1.5 with
			// exponent 4 becomes 15.0 with "K", printed "15.0K".
			var remainder = (int)d.exponent % 3;
			var exponent3 = d.exponent - remainder;
			// Below exponent 3 no fixed decimal format is applied, so trailing zeros are dropped.
			var integerpart = System.Math.Round(d.numerator * multiplier_exponents[remainder], precision - remainder).ToString(d.exponent >= 3 ? "F" + (precision - remainder) : string.Empty);

			if (exponent3 == 0)
			{
				return integerpart;
			}

			string suffix = exponent3 < maxExponent ? names[exponent3 / 3] : doubleLetterCurrency(exponent3);

			return integerpart + suffix;
		}

		/// <summary>
		/// Exponent 93 gives "Aa" and 96 gives "Ab"; only the last letter is lowercase.
		/// </summary>
		public static string doubleLetterCurrency(long exp) {
			long factor = (exp - maxExponent) / 3;
			StringBuilder sb = new StringBuilder();
			var bigram_start = 'a';
			while(true) {
				var letter = (char)(bigram_start + factor % 26);
				sb.Insert(0, letter);
				if (sb.Length >= 2 && factor < 26) {
					break;
				}
				factor /= 26;
				// Because we count bigrams from 0 to 25 instead of 1 to 26 like a normal number system,
				// You would have gotten to aaz then AA but instead we want AA to follow zz so we need
				// to subtract only when subsequent numbers are longer than 2 letters.
				if (sb.Length >= 2) {
					factor--;
				}
				bigram_start = 'A';
			}
			return sb.ToString();
		}
	}
}
