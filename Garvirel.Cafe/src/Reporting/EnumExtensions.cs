using System;

namespace Garvirel.Cafe.Reporting
{
	/// <summary>
	/// Provides a set of extension methods for the <see cref="ReportingLevel"/>
	/// and <see cref="DataGeneratorFlags"/> enumerations.
	/// </summary>
	[Serializable]
	public static class EnumExtensions
	{
		#region ReportingLevel Extensions

		/// <summary>
		/// Indicates whether the <see cref="ReportingLevel"/> is <see cref="ReportingLevel.Disabled"/>.
		/// </summary>
		public static bool IsDisabled(this ReportingLevel src)
		{
			return src == ReportingLevel.Disabled;
		}

		/// <summary>
		/// Indicates whether the <see cref="ReportingLevel"/> is <see cref="ReportingLevel.Minimal"/>.
		/// </summary>
		public static bool IsMinimal(this ReportingLevel src)
		{
			// Exact equality: false when Minimal is combined with any other flag, unlike
			// HasMinimal.
			return src == ReportingLevel.Minimal;
		}

		/// <summary>
		/// Indicates whether the <see cref="ReportingLevel"/> is <see cref="ReportingLevel.Default"/>.
		/// </summary>
		public static bool IsDefault(this ReportingLevel src)
		{
			return src == ReportingLevel.Default;
		}

		/// <summary>
		/// Indicates whether the <see cref="ReportingLevel"/> is <see cref="ReportingLevel.Diagnostic"/>.
		/// </summary>
		public static bool IsDiagnostic(this ReportingLevel src)
		{
			return src == ReportingLevel.Diagnostic;
		}

		/// <summary>
		/// Indicates whether the <see cref="ReportingLevel"/> contains the <see cref="ReportingLevel.Minimal"/> flag.
		/// </summary>
		public static bool HasMinimal(this ReportingLevel src)
		{
			// Still true when other flags are combined with Minimal.
			return Contains(src, ReportingLevel.Minimal);
		}

		/// <summary>
		/// Indicates whether the <see cref="ReportingLevel"/> contains the <see cref="ReportingLevel.AnnualEffectsAndCosts"/> flag.
		/// </summary>
		public static bool HasAnnualEffectsAndCosts(this ReportingLevel src)
		{
			return Contains(src, ReportingLevel.AnnualEffectsAndCosts);
		}

		/// <summary>
		/// Indicates whether the <see cref="ReportingLevel"/> contains the <see cref="ReportingLevel.VehicleAndComponent"/> flag.
		/// </summary>
		public static bool HasVehicleAndComponent(this ReportingLevel src)
		{
			return Contains(src, ReportingLevel.VehicleAndComponent);
		}

		/// <summary>
		/// Indicates whether the <see cref="ReportingLevel"/> contains the <see cref="ReportingLevel.DiagnosticReports"/> flag.
		/// </summary>
		public static bool HasDiagnosticReports(this ReportingLevel src)
		{
			return Contains(src, ReportingLevel.DiagnosticReports);
		}

		/// <summary>
		/// Indicates whether the <see cref="ReportingLevel"/> contains the <see cref="ReportingLevel.ReclassifiedReports"/> flag.
		/// </summary>
		public static bool HasReclassifiedReports(this ReportingLevel src)
		{
			return Contains(src, ReportingLevel.ReclassifiedReports);
		}

		/// <summary>
		/// Indicates whether the <see cref="ReportingLevel"/> contains the <see cref="ReportingLevel.SplitLargeReports"/> flag.
		/// </summary>
		public static bool HasSplitLargeReports(this ReportingLevel src)
		{
			return Contains(src, ReportingLevel.SplitLargeReports);
		}

		/// <summary>
		/// True only when every bit of value is set in src, so extra bits in src are ignored; a
		/// zero value always yields true.
		/// </summary>
		private static bool Contains(this ReportingLevel src, ReportingLevel value)
		{
			return (src & value) == value;
		}

		#endregion

		#region DataGeneratorFlags Extensions

		/// <summary>
		/// Indicates whether the <see cref="DataGeneratorFlags"/> is <see cref="DataGeneratorFlags.None"/>.
		/// </summary>
		public static bool IsNone(this DataGeneratorFlags src)
		{
			// Exact equality, so any set flag makes this false.
			return src == DataGeneratorFlags.None;
		}

		/// <summary>
		/// Indicates whether the <see cref="DataGeneratorFlags"/> is <see cref="DataGeneratorFlags.Summary"/>.
		/// </summary>
		public static bool IsSummary(this DataGeneratorFlags src)
		{
			// Exact equality: false when Summary is combined with Incremental or Reclassified; use
			// HasSummary for combined flags.
			return src == DataGeneratorFlags.Summary;
		}

		/// <summary>
		/// Indicates whether the <see cref="DataGeneratorFlags"/> is <see cref="DataGeneratorFlags.Incremental"/>.
		/// </summary>
		public static bool IsIncremental(this DataGeneratorFlags src)
		{
			return src == DataGeneratorFlags.Incremental;
		}

		/// <summary>
		/// Indicates whether the <see cref="DataGeneratorFlags"/> is <see cref="DataGeneratorFlags.Reclassified"/>.
		/// </summary>
		public static bool IsReclassified(this DataGeneratorFlags src)
		{
			return src == DataGeneratorFlags.Reclassified;
		}

		/// <summary>
		/// Indicates whether the <see cref="DataGeneratorFlags"/> contains the <see cref="DataGeneratorFlags.Summary"/> flag.
		/// </summary>
		public static bool HasSummary(this DataGeneratorFlags src)
		{
			// True for any combination that includes all bits of Summary.
			return Contains(src, DataGeneratorFlags.Summary);
		}

		/// <summary>
		/// Indicates whether the <see cref="DataGeneratorFlags"/> contains the <see cref="DataGeneratorFlags.Incremental"/> flag.
		/// </summary>
		public static bool HasIncremental(this DataGeneratorFlags src)
		{
			return Contains(src, DataGeneratorFlags.Incremental);
		}

		/// <summary>
		/// Indicates whether the <see cref="DataGeneratorFlags"/> contains the <see cref="DataGeneratorFlags.Reclassified"/> flag.
		/// </summary>
		public static bool HasReclassified(this DataGeneratorFlags src)
		{
			return Contains(src, DataGeneratorFlags.Reclassified);
		}

		/// <summary>
		/// Same bit test as the ReportingLevel overload; the overload is chosen by the argument's
		/// enum type.
		/// </summary>
		private static bool Contains(this DataGeneratorFlags src, DataGeneratorFlags value)
		{
			return (src & value) == value;
		}

		#endregion
	}
}
