/*
 * Checks the order of the values a Range yields: counting up or down between inclusive bounds,
 * with a null totals slot last when the third argument is true.
 */
using System.Linq;
using Garvirel.Cafe.Reporting;
using Xunit;

namespace Garvirel.Cafe.Tests
{
	public class RangeTests
	{
		[Fact]
		public void AscendingRangeEndsWithTheNullTotalsSlot()
		{
			Assert.Equal(new int?[] { 2024, 2025, 2026, null }, new Range(2024, 2026, true).ToArray());
		}

		[Fact]
		public void StartAboveEndCountsDown()
		{
			Assert.Equal(new int?[] { 3, 2, 1, null }, new Range(3, 1, true).ToArray());
			Assert.Equal(new int?[] { 3, 2, 1 }, new Range(3, 1, false).ToArray());
		}

		[Fact]
		public void EqualBoundsGiveOneValue()
		{
			Assert.Equal(new int?[] { 2030 }, new Range(2030, 2030, false).ToArray());
		}
	}
}
