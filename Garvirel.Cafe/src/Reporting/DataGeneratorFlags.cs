using System;

namespace Garvirel.Cafe.Reporting
{
	/// <summary>
	/// Specifies which kinds of report data a generator produces.
	/// </summary>
	[Serializable]
	[Flags]
	public enum DataGeneratorFlags
	{
		/// <summary>No report data.</summary>
		None = 0,
		/// <summary>Summary report data.</summary>
		Summary = 1,
		/// <summary>Incremental report data.</summary>
		Incremental = 2,
		/// <summary>Reclassified report data.</summary>
		Reclassified = 4
	}
}
