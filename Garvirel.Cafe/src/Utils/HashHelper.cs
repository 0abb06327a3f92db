using System;

namespace Garvirel.Cafe.Utils
{
	/// <summary>
	/// Provides hash functions for values that are wider than an <see cref="int"/>.
	/// </summary>
	[Serializable]
	public static class HashHelper
	{
		private const uint FnvOffsetBasis = 2166136261;
		private const uint FnvPrime = 16777619;

		/// <summary>
		/// Computes a modified FNV-1a hash over the eight bytes of each word, low byte first,
		/// followed by a final avalanche so that every input bit reaches every output bit.
		/// </summary>
		/// <param name="value1">The first word.</param>
		/// <param name="value2">The second word.</param>
		/// <returns>The hash of both words.</returns>
		public static int FNVMod(ulong value1, ulong value2)
		{
			unchecked
			{
				uint hash = FnvOffsetBasis;
				hash = AddBytes(hash, value1);
				hash = AddBytes(hash, value2);

				hash += hash << 13;
				hash ^= hash >> 7;
				hash += hash << 3;
				hash ^= hash >> 17;
				hash += hash << 5;
				return (int)hash;
			}
		}

		private static uint AddBytes(uint hash, ulong value)
		{
			unchecked
			{
				for (int i = 0; i < 8; i++)
				{
					hash = (hash ^ (byte)(value >> (i * 8))) * FnvPrime;
				}
				return hash;
			}
		}
	}
}
