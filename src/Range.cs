/*
 * A closed interval over comparable values in which both ends count as inside. Both range
 * comparisons return false when either range has Minimum greater than Maximum.
 */
using System;

public class Range<T> where T : IComparable<T> {
	 public T Minimum { get; set; }
	 public T Maximum { get; set; }

	 public override string ToString() {
		return string.Format("[{0} - {1}]", Minimum, Maximum);
	}

	 public  bool IsValid() {
		return Minimum.CompareTo(Maximum) <= 0;
	}

	 public bool ContainsValue(T value) {
		return (Minimum.CompareTo(value) <= 0) && (value.CompareTo(Maximum) <= 0);
	}

	 /// <summary>
	 /// True when this range lies within the argument, e.g. [2 - 5] inside [1 - 9]; ContainsRange
	 /// is the reverse check.
	 /// </summary>
	 public bool IsInsideRange(Range<T> Range) {
		return IsValid() && Range.IsValid() && Range.ContainsValue(this.Minimum) && Range.ContainsValue(this.Maximum);

    }

	 public bool ContainsRange(Range<T> Range) {
		 return IsValid() && Range.IsValid() && (this.ContainsValue(Range.Minimum)) && (this.ContainsValue(Range.Maximum));
    }
}
