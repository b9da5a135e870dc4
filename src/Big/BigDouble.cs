/*
 * Holds numbers far beyond double range as a mantissa and a long power of ten, the type used for
 * costs and profits. Every value passes through create, which normalises it. While exponents stay
 * within ±290 the arithmetic converts to double and back; beyond that it works on mantissa and
 * exponent directly. CompareTo orders by sign, then exponent, then mantissa, which holds only for
 * normalised values. ToString and Parse give the text form written into saves.
 */
using System;
using System.Globalization;

namespace Big
{
	/// <summary>
	/// numerator * 10^exponent, kept with 1 &lt;= |numerator| &lt; 10 (zero and infinities have exponent 0).
	/// Inside double range the arithmetic runs on doubles, so equal values get equal fields.
	/// </summary>
	public struct BigDouble : IComparable<BigDouble>, IEquatable<BigDouble>
	{
		/// <summary>
		/// Assigning the fields directly skips create, while CompareTo and Equals expect the
		/// normalised form.
		/// </summary>
		public double numerator;
		public long exponent;

		public static readonly BigDouble ZERO = create(0);
		public static readonly BigDouble one = create(1);
		public static readonly BigDouble PositiveInfinity = create(double.PositiveInfinity);
		public static readonly BigDouble NegativeInfinity = create(double.NegativeInfinity);

		public BigDouble(double value) {
			this = create(value, 0);
		}

		/// <summary>
		/// Scales by the floor of log10, so 2500 gives shift 3, mantissa 2.5 and exponent exp10
		/// plus 3. For zero, infinities and NaN exp10 is ignored and the exponent stays 0.
		/// </summary>
		public static BigDouble create(double numerator, long exp10 = 0) {
			var r = new BigDouble();
			if (numerator == 0 || double.IsInfinity(numerator) || double.IsNaN(numerator)) {
				// Also turns -0.0 into 0.
				r.numerator = numerator == 0 ? 0 : numerator;
				return r;
			}
			var shift = (long)Math.Floor(Math.Log10(Math.Abs(numerator)));
			numerator = shift >= 0 ? numerator / Math.Pow(10, shift) : numerator * Math.Pow(10, -shift);
			// Log10 can miss by one near powers of ten; these two checks bring the mantissa back
			// into [1, 10).
			if (Math.Abs(numerator) >= 10) { numerator /= 10; shift++; }
			if (Math.Abs(numerator) < 1) { numerator *= 10; shift--; }
			r.numerator = numerator;
			r.exponent = exp10 + shift;
			return r;
		}

		public static implicit operator BigDouble(double value) {
			return create(value, 0);
		}

		static bool finite(BigDouble a) {
			return !double.IsInfinity(a.numerator) && !double.IsNaN(a.numerator);
		}

		/// <summary>
		/// Keeps a mantissa below 10 times 10^290 well under double's limit of about 1.8e308.
		/// </summary>
		static bool inDoubleRange(long exp) {
			return exp > -290 && exp < 290;
		}

		/// <summary>
		/// Values within a relative 1e-12 of a whole number snap to it, so a power-of-ten error
		/// such as 299.99999999999994 comes back as 300.
		/// </summary>
		public double ToDouble() {
			var d = exponent >= 0 ? numerator * Math.Pow(10, exponent) : numerator / Math.Pow(10, -exponent);
			var r = Math.Round(d);
			return Math.Abs(d - r) <= Math.Abs(d) * 1e-12 ? r : d;
		}

		public float ToFloat() { return (float)ToDouble(); }
		public int ToInt() { return (int)ToDouble(); }
		public long ToLong() { return (long)ToDouble(); }

		public static BigDouble operator -(BigDouble a) {
			a.numerator = -a.numerator;
			return a;
		}

		/// <summary>
		/// With an infinite or NaN operand only the mantissas are added, so positive plus negative
		/// infinity gives NaN.
		/// </summary>
		public static BigDouble operator +(BigDouble a, BigDouble b) {
			if (!finite(a) || !finite(b))
				return create(a.numerator + b.numerator);
			if (inDoubleRange(a.exponent) && inDoubleRange(b.exponent))
				return create(a.ToDouble() + b.ToDouble());
			// Puts the larger exponent in a. Zero counts as smaller whatever its exponent: for 0 +
			// 1E-400, zero's exponent 0 is higher, and without this check the sum would come out
			// as 0.
			if (a.exponent < b.exponent || a.numerator == 0) {
				var t = a; a = b; b = t;
			}
			var diff = a.exponent - b.exponent;
			// b is scaled to a's exponent, e.g. 1E300 + 5E298 gives 1 + 0.05 = 1.05E300; more than
			// 17 digits apart, b lies beyond double precision and is dropped.
			return diff > 17 ? a : create(a.numerator + b.numerator / Math.Pow(10, diff), a.exponent);
		}

		public static BigDouble operator -(BigDouble a, BigDouble b) {
			return a + (-b);
		}

		/// <summary>
		/// Out of range, mantissas multiply (below 100) and exponents add, then create
		/// renormalises: 5E300 * 4E200 gives 20 at 500, that is 2E501.
		/// </summary>
		public static BigDouble operator *(BigDouble a, BigDouble b) {
			if (inDoubleRange(a.exponent) && inDoubleRange(b.exponent) && inDoubleRange(a.exponent + b.exponent))
				return create(a.ToDouble() * b.ToDouble());
			return create(a.numerator * b.numerator, a.exponent + b.exponent);
		}

		/// <summary>
		/// Out of range, e.g. 1E400 / 4E10 gives 0.25 at 390, renormalised to 2.5E389.
		/// </summary>
		public static BigDouble operator /(BigDouble a, BigDouble b) {
			if (inDoubleRange(a.exponent) && inDoubleRange(b.exponent) && inDoubleRange(a.exponent - b.exponent))
				return create(a.ToDouble() / b.ToDouble());
			return create(a.numerator / b.numerator, a.exponent - b.exponent);
		}

		/// <summary>
		/// Works on base-10 logs, so bases and results beyond double range are fine.
		/// </summary>
		public static BigDouble Pow(BigDouble b, double power) {
			if (power == 0)
				return one;
			if (b.numerator == 0)
				return ZERO;
			// Base-10 log of the result: 2E300 squared gives (0.30103 + 300) * 2 = 600.602, so
			// exponent 600 and mantissa 10^0.602, about 4, that is 4E600.
			var log = (Math.Log10(Math.Abs(b.numerator)) + b.exponent) * power;
			// Negative only for a negative base with an odd whole power.
			var sign = b.numerator < 0 && Math.Abs(power % 2) == 1 ? -1 : 1;
			if (inDoubleRange(b.exponent) && inDoubleRange((long)log))
				return create(Math.Pow(b.ToDouble(), power));
			var exp = Math.Floor(log);
			return create(sign * Math.Pow(10, log - exp), (long)exp);
		}

		public static BigDouble Max(BigDouble a, BigDouble b) {
			return a >= b ? a : b;
		}

		public static BigDouble Min(BigDouble a, BigDouble b) {
			return a <= b ? a : b;
		}

		/// <summary>
		/// Rounds to a whole number while the value has fewer than maxDigits integer digits.
		/// </summary>
		public BigDouble RoundSmall(int maxDigits) {
			return exponent < maxDigits && finite(this) ? create(Math.Round(ToDouble())) : this;
		}

		public BigDouble RoundSmall() {
			return RoundSmall(15);
		}

		/// <summary>
		/// Cuts the value down to the given number of decimals, so 9.999 with 2 gives 9.99.
		/// </summary>
		public BigDouble Floor(int decimals) {
			if (exponent >= 15 || !finite(this))
				return this;
			var scale = Math.Pow(10, decimals);
			return create(Math.Floor(ToDouble() * scale) / scale);
		}

		/// <summary>
		/// For equal finite signs the larger exponent wins, flipped for negatives by sign: -5E3
		/// against -2E1 gives -1, so -5000 is smaller. Equal exponents or an infinity fall through
		/// to the mantissas, so 1E400 stays below positive infinity.
		/// </summary>
		public int CompareTo(BigDouble other) {
			if (numerator == other.numerator && exponent == other.exponent)
				return 0;
			int sign = numerator > 0 ? 1 : numerator < 0 ? -1 : 0;
			int otherSign = other.numerator > 0 ? 1 : other.numerator < 0 ? -1 : 0;
			if (sign != otherSign)
				return sign.CompareTo(otherSign);
			if (finite(this) && finite(other) && exponent != other.exponent)
				return sign * exponent.CompareTo(other.exponent);
			return numerator.CompareTo(other.numerator);
		}

		public static bool operator <(BigDouble a, BigDouble b) { return a.CompareTo(b) < 0; }
		public static bool operator >(BigDouble a, BigDouble b) { return a.CompareTo(b) > 0; }
		public static bool operator <=(BigDouble a, BigDouble b) { return a.CompareTo(b) <= 0; }
		public static bool operator >=(BigDouble a, BigDouble b) { return a.CompareTo(b) >= 0; }
		public static bool operator ==(BigDouble a, BigDouble b) { return a.Equals(b); }
		public static bool operator !=(BigDouble a, BigDouble b) { return !a.Equals(b); }

		public bool Equals(BigDouble other) {
			return numerator.Equals(other.numerator) && exponent == other.exponent;
		}

		public override bool Equals(object obj) {
			return obj is BigDouble && Equals((BigDouble)obj);
		}

		public override int GetHashCode() {
			return numerator.GetHashCode() ^ exponent.GetHashCode();
		}

		/// <summary>
		/// The save format: a plain number such as "250" or "0.5" when that reads back exactly, else
		/// "1.5E400"; Parse reads both.
		/// </summary>
		public override string ToString() {
			// The plain form is kept only when reading it back gives the same fields: 2.5E2 writes
			// "250", while 1.5E20 falls outside the exponent window and writes "1.5E20".
			if (exponent > -5 && exponent < 15 && create(ToDouble()).Equals(this))
				return ToDouble().ToString("R", CultureInfo.InvariantCulture);
			var n = numerator.ToString("R", CultureInfo.InvariantCulture);
			return finite(this) ? n + "E" + exponent.ToString(CultureInfo.InvariantCulture) : n;
		}

		public string ToString(int precision) {
			return BigString.ToString(this, precision);
		}

		/// <summary>
		/// With no E, or one at index 0, the whole text goes to double.Parse. Otherwise mantissa
		/// and exponent are parsed apart, so "1.5E400" becomes 1.5 at 400 without overflowing a
		/// double, and "25E1" is renormalised by create to 2.5E2.
		/// </summary>
		public static BigDouble Parse(string s) {
			s = s.Trim();
			var e = s.LastIndexOfAny(new[] { 'E', 'e' });
			if (e <= 0)
				return create(double.Parse(s, CultureInfo.InvariantCulture));
			return create(double.Parse(s.Substring(0, e), CultureInfo.InvariantCulture), long.Parse(s.Substring(e + 1), CultureInfo.InvariantCulture));
		}
	}
}
