using System;

namespace Garvirel.Cafe.Reporting
{
	/// <summary>
	/// Specifies which reports the model generates. The option bits combine freely; Default and
	/// Diagnostic are the cumulative levels built from them.
	/// </summary>
	[Serializable]
	[Flags]
	public enum ReportingLevel
	{
		/// <summary>No reports are generated.</summary>
		Disabled = 0,
		/// <summary>The minimal set of reports.</summary>
		Minimal = 1,
		/// <summary>The annual effects and costs reports.</summary>
		AnnualEffectsAndCosts = 2,
		/// <summary>The vehicle and component reports.</summary>
		VehicleAndComponent = 4,
		/// <summary>The diagnostic reports.</summary>
		DiagnosticReports = 8,
		/// <summary>The reclassified reports.</summary>
		ReclassifiedReports = 16,
		/// <summary>Large reports are split into several files.</summary>
		SplitLargeReports = 32,
		/// <summary>The minimal reports with the annual effects and costs and the vehicle and component reports.</summary>
		Default = Minimal | AnnualEffectsAndCosts | VehicleAndComponent,
		/// <summary>The default reports with the diagnostic reports.</summary>
		Diagnostic = Default | DiagnosticReports
	}
}
