/*
 * Holds a set of up to 64 tech flags in one ulong, where bit i marks tech i. Single-bit keys are
 * precomputed in Keys and combined through the bitwise operators, the indexer or BuildKey.
 * Contains tests whether every bit of another key is set. Equality, hashing and ordering all use
 * the raw ulong, so the ordering follows numeric value, not set inclusion.
 */
using System;
using System.Linq;
using Garvirel.Cafe.Utils;

namespace Garvirel.Cafe.TechKeys
{
	[Serializable]
	public struct TechKey64 : ITechKey, IComparable, IComparable<TechKey64>
	{
		public const int KeyCount = 64;

		private ulong _value;

		/// <summary>
		/// Keys[i] has only bit i set, so Keys[3] wraps 8; any index outside 0 to 63 throws
		/// IndexOutOfRangeException at every place that reads this array.
		/// </summary>
		public static readonly TechKey64[] Keys = Enumerable.Range(0, KeyCount)
			.Select(i => NewKey(1UL << i)).ToArray();

		public static TechKey64 Empty
		{
			get { return NewKey(0); }
		}

		public bool IsEmpty
		{
			get { return Equals(Empty); }
		}

		// indexer to get/set particular bit in key 
		public bool this[int techIndex]
		{
			get { return Contains(Keys[techIndex]); }
			// OR sets the bit and AND with the complement clears it. Because this is a struct,
			// only the variable the indexer is used on changes, not earlier copies.
			set
			{
				var key = Keys[techIndex];

				if (value)
					_value |= key._value;
				else
					_value &= ~key._value;
			}
		}

		#region operators
		public static bool operator ==(TechKey64 value1, TechKey64 value2)
		{
			return value1.Equals(value2);
		}

		public static bool operator !=(TechKey64 value1, TechKey64 value2)
		{
			return !value1.Equals(value2);
		}

		public static bool operator >(TechKey64 value1, TechKey64 value2)
		{
			return Compare(value1, value2) > 0;
		}

		public static bool operator <(TechKey64 value1, TechKey64 value2)
		{
			return Compare(value1, value2) < 0;
		}

		public static bool operator >=(TechKey64 value1, TechKey64 value2)
		{
			return Compare(value1, value2) >= 0;
		}

		public static bool operator <=(TechKey64 value1, TechKey64 value2)
		{
			return Compare(value1, value2) <= 0;
		}

		public static TechKey64 operator |(TechKey64 value1, TechKey64 value2)
		{
			return NewKey(value1._value | value2._value);
		}

		public static TechKey64 operator &(TechKey64 value1, TechKey64 value2)
		{
			return NewKey(value1._value & value2._value);
		}

		public static TechKey64 operator ^(TechKey64 value1, TechKey64 value2)
		{
			return NewKey(value1._value ^ value2._value);
		}

		public static TechKey64 operator ~(TechKey64 value)
		{
			return NewKey(~value._value);
		}
		#endregion

		/// <summary>
		/// A repeated index sets the same bit again and has no further effect.
		/// </summary>
		public static TechKey64 BuildKey(params int[] indexes)
		{
			if (indexes == null || indexes.Length == 0)
				return Empty;

			ulong key = 0;
			for (int i = 0; i < indexes.Length; i++)
			{
				key |= Keys[indexes[i]]._value;
			}

			return NewKey(key);
		}

		public static TechKey64 BuildKey(bool[] states)
		{
			if (states == null || states.Length == 0)
				return Empty;

			// Element i maps to bit i, so {true, false, true} gives 5; bits past 63 cannot be
			// stored, so longer arrays are rejected.
			if (states.Length > KeyCount)
				throw new ArgumentOutOfRangeException("states",
					string.Format("Length of states array may not exceed {0} elements.", KeyCount));

			ulong key = 0;
			for (int i = 0; i < states.Length; i++)
			{
				if (states[i])
					key |= Keys[i]._value;
			}

			return NewKey(key);
		}

		public override string ToString()
		{
			return _value.GetHexString();
		}

		public override int GetHashCode()
		{
			return HashHelper.FNVMod(_value, 0UL);
		}

		public override bool Equals(object obj)
		{
			if (obj is TechKey64)
			{
				return Equals((TechKey64) obj);
			}
			else
				return false;
		}

		public bool Equals(TechKey64 value)
		{
			return _value == value._value;
		}

		public bool Contains(int techIndex)
		{
			return Contains(Keys[techIndex]);
		}

		/// <summary>
		/// 0b1011 contains 0b0011 because 0b1011 &amp; 0b0011 equals 0b0011; the empty key is
		/// contained in every key.
		/// </summary>
		public bool Contains(TechKey64 key)
		{
			return (this & key) == key;
		}

		private static int Compare(TechKey64 value1, TechKey64 value2)
		{
			return value1._value.CompareTo(value2._value);
		}

		private static TechKey64 NewKey(ulong value)
		{
			return new TechKey64 {_value = value};
		}

		#region Explicit Interface Impl
		bool ITechKey.Contains(ITechKey key)
		{
			// The cast throws if key is not a TechKey64.
			return Contains((TechKey64) key);
		}

		int IComparable.CompareTo(object value)
		{
			// Null sorts before every key.
			if (value == null)
				return 1;

			TechKey64 key;

			if (value is TechKey64)
				key = (TechKey64) value;
			else
				throw new ArgumentException("Value must be TechKey64");

			return Compare(this, key);
		}

		int IComparable<TechKey64>.CompareTo(TechKey64 value)
		{
			return Compare(this, value);
		}
		#endregion
	}
}
