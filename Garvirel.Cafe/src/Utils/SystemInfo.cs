using System;

namespace Garvirel.Cafe.Utils
{
	/// <summary>
	/// Provides information about the machine that runs the model.
	/// </summary>
	[Serializable]
	public static class SystemInfo
	{
		/// <summary>
		/// Gets the number of processors available to the current process.
		/// </summary>
		public static int ProcessorCount
		{
			get { return Environment.ProcessorCount; }
		}
	}
}
