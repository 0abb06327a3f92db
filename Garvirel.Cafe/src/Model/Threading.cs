/*
 * Picks the parallel worker count once from the processor count, capped at 6.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Garvirel.Cafe.Model
{
	internal class Threading
	{
		public static int WorkerCount { get; }

		public static ParallelOptions ParallelOptions =>
			new ParallelOptions() { MaxDegreeOfParallelism = Threading.WorkerCount };

		static Threading()
		{
			// Examples: 8 processors gives √16 = 4; 32 gives 8, capped to 6.
			WorkerCount = Utils.SystemInfo.ProcessorCount < 3 ?
				          1 :
						  Math.Min((int)Math.Round(Math.Sqrt(Utils.SystemInfo.ProcessorCount * 2.0)), 6);
		}
	}
}
