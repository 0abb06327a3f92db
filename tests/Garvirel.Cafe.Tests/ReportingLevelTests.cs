/*
 * Checks that the Is methods test for one exact value while the Has methods test for a contained
 * bit, for reporting levels and generator flags alike.
 */
using Garvirel.Cafe.Reporting;
using Xunit;

namespace Garvirel.Cafe.Tests
{
	public class ReportingLevelTests
	{
		[Fact]
		public void ExactLevelDiffersFromContainedBitOnCombinedLevels()
		{
			ReportingLevel level = ReportingLevel.Minimal | ReportingLevel.SplitLargeReports;

			// Minimal | SplitLargeReports is 1 | 32 = 33, which is not exactly Minimal but still
			// holds its bit.
			Assert.False(level.IsMinimal());
			Assert.True(level.HasMinimal());
			Assert.True(level.HasSplitLargeReports());
			Assert.True(ReportingLevel.Minimal.IsMinimal());
			Assert.False(ReportingLevel.Disabled.HasMinimal());
			Assert.True(ReportingLevel.Disabled.IsDisabled());
		}

		[Fact]
		public void CumulativeLevelsHoldTheirOptionBits()
		{
			Assert.True(ReportingLevel.Default.IsDefault());
			Assert.True(ReportingLevel.Default.HasMinimal());
			Assert.True(ReportingLevel.Default.HasAnnualEffectsAndCosts());
			Assert.True(ReportingLevel.Default.HasVehicleAndComponent());
			Assert.False(ReportingLevel.Default.HasDiagnosticReports());
			Assert.True(ReportingLevel.Diagnostic.HasDiagnosticReports());
			Assert.False(ReportingLevel.Diagnostic.IsDefault());
			// Default is 1 | 2 | 4 = 7 and Diagnostic adds 8, so Default | DiagnosticReports is
			// exactly Diagnostic, 15, which lacks ReclassifiedReports, 16.
			Assert.True((ReportingLevel.Default | ReportingLevel.DiagnosticReports).IsDiagnostic());
			Assert.False(ReportingLevel.Diagnostic.HasReclassifiedReports());
		}

		[Fact]
		public void ExactGeneratorFlagDiffersFromContainedFlag()
		{
			DataGeneratorFlags flags = DataGeneratorFlags.Summary | DataGeneratorFlags.Reclassified;

			// Summary | Reclassified is 1 | 4 = 5: it holds both bits but is neither exactly
			// Summary nor None, which only 0 is.
			Assert.False(flags.IsSummary());
			Assert.True(flags.HasSummary());
			Assert.True(flags.HasReclassified());
			Assert.False(flags.HasIncremental());
			Assert.False(flags.IsNone());
			Assert.True(DataGeneratorFlags.None.IsNone());
			Assert.True(DataGeneratorFlags.Reclassified.IsReclassified());
		}
	}
}
