using System;

namespace Garvirel.Cafe.Utils
{
	/// <summary>
	/// Provides hexadecimal text forms of numeric values.
	/// </summary>
	[Serializable]
	public static class HexHelper
	{
		/// <summary>
		/// Gets the hexadecimal text of the value with all 64 bits shown, as 16 upper-case digits.
		/// </summary>
		/// <param name="value">The value to format.</param>
		/// <returns>The hexadecimal text of the value.</returns>
		public static string GetHexString(this ulong value)
		{
			return value.ToString("X16");
		}
	}
}
