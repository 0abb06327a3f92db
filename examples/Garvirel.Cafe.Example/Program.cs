using System;
using System.IO;
using System.Linq;
using Garvirel.Cafe.Resources;
using Garvirel.Cafe.TechKeys;
using Range = Garvirel.Cafe.Reporting.Range;

namespace Garvirel.Cafe.Example
{
	/// <summary>
	/// Shows the technology keys, the year ranges and the embedded resources.
	/// </summary>
	internal static class Program
	{
		private static void Main(string[] args)
		{
			// Technology indexes from the arguments, or a few fixed ones.
			int[] indexes = args.Length > 0 ? args.Select(int.Parse).ToArray() : new[] { 0, 5, 63 };
			TechKey64 key = TechKey64.BuildKey(indexes);
			Console.WriteLine("Key of {0}: {1}", string.Join(", ", indexes), key);
			Console.WriteLine("Contains: {0}", string.Join(", ",
				Enumerable.Range(0, TechKey64.KeyCount).Where(key.Contains)));

			// Model years with the totals slot (null) last.
			var years = new Range(2024, 2027, true);
			Console.WriteLine("Years: {0}", string.Join(", ", years.Select(y => y?.ToString() ?? "total")));

			foreach (EmbeddedResources resource in Enum.GetValues(typeof(EmbeddedResources)))
			{
				using (Stream stream = AppResources.GetResourceStream(resource))
				{
					Console.WriteLine("{0}: {1}", resource.GetResourceName(),
						stream == null ? "missing" : stream.Length + " bytes");
				}
			}
		}
	}
}
