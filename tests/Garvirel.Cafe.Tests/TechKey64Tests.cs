/*
 * Checks the 64-slot technology key: building it from indexes or states, reading and writing
 * single slots, bitwise operators, containment, unsigned order, equality, hashing and hexadecimal
 * text.
 */
using System;
using System.Linq;
using Garvirel.Cafe.TechKeys;
using Xunit;

namespace Garvirel.Cafe.Tests
{
	public class TechKey64Tests
	{
		[Fact]
		public void KeyBuiltFromIndexesMatchesKeyBuiltFromStatesAndBitsReadBack()
		{
			var states = new bool[64];
			states[1] = states[40] = true;
			TechKey64 fromIndexes = TechKey64.BuildKey(1, 40);

			// A true state at position i sets the same slot as index i, so both ways of building
			// give equal keys.
			Assert.Equal(fromIndexes, TechKey64.BuildKey(states));
			Assert.True(fromIndexes[40]);
			Assert.True(fromIndexes.Contains(1));
			Assert.False(fromIndexes.Contains(2));

			TechKey64 key = fromIndexes;
			key[40] = false;
			key[3] = true;
			Assert.Equal(TechKey64.BuildKey(1, 3), key);
		}

		[Fact]
		public void OperatorsCombineAndFlipAllSixtyFourSlots()
		{
			TechKey64 a = TechKey64.BuildKey(0, 1);
			TechKey64 b = TechKey64.BuildKey(1, 2);

			Assert.Equal(TechKey64.BuildKey(0, 1, 2), a | b);
			// Keys[i] is the key with only slot i set, here the one slot a and b share.
			Assert.Equal(TechKey64.Keys[1], a & b);
			Assert.Equal(TechKey64.BuildKey(0, 2), a ^ b);

			TechKey64 flipped = ~a;
			Assert.False(flipped.Contains(0));
			// Range(2, 62) covers slots 2 through 63, so the complement must reach the highest
			// slot.
			Assert.True(Enumerable.Range(2, 62).All(flipped.Contains));
			Assert.True((~TechKey64.Empty).Contains(TechKey64.Keys[63]));
		}

		[Fact]
		public void BuildKeyRejectsMoreThanSixtyFourStates()
		{
			Assert.Throws<ArgumentOutOfRangeException>(() => TechKey64.BuildKey(new bool[65]));
		}

		[Fact]
		public void ContainsNeedsEveryBitAndTheEmptyKeyIsInEveryKey()
		{
			TechKey64 key = TechKey64.BuildKey(4, 9);
			ITechKey asInterface = key;

			Assert.True(key.Contains(TechKey64.Empty));
			Assert.True(TechKey64.Empty.Contains(TechKey64.Empty));
			Assert.True(asInterface.Contains(TechKey64.Keys[9]));
			// Containment needs every slot of the argument: slot 10 is missing from {4, 9}, so {9,
			// 10} is not contained.
			Assert.False(asInterface.Contains(TechKey64.BuildKey(9, 10)));
			Assert.True(TechKey64.Empty.IsEmpty);
			Assert.False(key.IsEmpty);
		}

		[Fact]
		public void OrderIsUnsignedSoIndex63SortsAboveEveryKeyWithoutIt()
		{
			TechKey64 high = TechKey64.Keys[63];
			TechKey64 allBelow = ~high;

			// Slot 63 is the top bit, so under a signed comparison Keys[63] would be negative and
			// sort below its complement.
			Assert.True(high > allBelow);
			Assert.True(allBelow < high);
			Assert.True(high >= TechKey64.Keys[63] && high <= TechKey64.Keys[63]);
			Assert.Equal(new[] { TechKey64.Empty, allBelow, high },
				new[] { high, TechKey64.Empty, allBelow }.OrderBy(k => k).ToArray());
		}

		[Fact]
		public void NonGenericCompareToPutsNullFirstAndRejectsOtherTypes()
		{
			IComparable key = TechKey64.Keys[0];

			// Any key compares greater than null, and an argument that is not a TechKey64, even a
			// ulong, throws ArgumentException.
			Assert.Equal(1, key.CompareTo(null));
			Assert.Equal(0, key.CompareTo(TechKey64.Keys[0]));
			Assert.Throws<ArgumentException>(() => key.CompareTo(1UL));
		}

		[Fact]
		public void EqualKeysAreEqualAndHashAlike()
		{
			TechKey64 a = TechKey64.BuildKey(2, 33);
			TechKey64 b = TechKey64.BuildKey(new[] { false, false, true }) | TechKey64.Keys[33];

			Assert.True(a == b);
			Assert.False(a != b);
			Assert.True(a.Equals((object)b));
			Assert.False(a.Equals((object)33));
			Assert.Equal(a.GetHashCode(), b.GetHashCode());
			// Slots 0 and 32 differ only in which 32-bit half holds the bit, so a hash that merged
			// the halves would collide here.
			Assert.NotEqual(TechKey64.Keys[0].GetHashCode(), TechKey64.Keys[32].GetHashCode());
		}

		[Fact]
		public void HexTextShowsAllSixtyFourBits()
		{
			Assert.Equal("0000000000000000", TechKey64.Empty.ToString());
			// Slots 0, 5 and 63 give bits 0x1, 0x20 and 0x8000000000000000, printed as 16
			// upper-case digits with leading zeros kept.
			Assert.Equal("8000000000000021", TechKey64.BuildKey(0, 5, 63).ToString());
		}
	}
}
