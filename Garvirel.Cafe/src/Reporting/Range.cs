using System;
using System.Collections;
using System.Collections.Generic;

namespace Garvirel.Cafe.Reporting
{
	/// <summary>
	/// Represents a range of integers with an optional NULL suffix.
	/// </summary>
	[Serializable]
	public class Range : IEnumerable<int?>
	{
		#region Constructors

		/// <summary>
		/// Initializes a new range of values.
		/// </summary>
		public Range(int start, int end, bool suffix)
		{
			Start = start;
			End = end;
			Suffix = suffix;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the beginning value inclusive.
		/// </summary>
		public int Start { get; }

		/// <summary>
		/// Gets the ending value inclusive.
		/// </summary>
		public int End { get; }

		/// <summary>
		/// Gets whether to return a NULL at the end.
		/// </summary>
		public bool Suffix { get; }

		#endregion

		#region Methods

		/// <summary>
		/// Gets an enumerator that iterates the values in the range.
		/// </summary>
		public IEnumerator<int?> GetEnumerator()
		{
			unchecked
			{
				// Start greater than End yields a descending sequence, and equal bounds yield one
				// value. For example, Range(3, 1, true) yields 3, 2, 1, null.
				if (Start <= End)
				{
					// Ascending Order
					for (int year = Start; year <= End; year++)
					{
						yield return year;
					}
				}
				else
				{
					// Descending Order
					for (int year = Start; year >= End; year--)
					{
						yield return year;
					}
				}

				// The null comes after the last value in either direction, so consumers can treat
				// it as a totals row.
				if (Suffix)
				{
					// NULL Value
					yield return null;
				}
			}
		}

		/// <summary>
		/// Gets an enumerator that iterates the values in the range.
		/// </summary>
		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		#endregion
	}
}
