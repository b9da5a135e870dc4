/*
 * Turns int, long and float into BigDouble through create, which normalises the value.
 */
using Big;

namespace Utils
{
	public static class BigDoubleExtensions
	{
		public static BigDouble ToBigDouble(this int value) { return BigDouble.create(value); }
		public static BigDouble ToBigDouble(this long value) { return BigDouble.create(value); }
		public static BigDouble ToBigDouble(this float value) { return BigDouble.create(value); }
	}
}
