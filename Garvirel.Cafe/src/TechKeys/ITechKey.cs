namespace Garvirel.Cafe.TechKeys
{
	/// <summary>
	/// Represents a set of technology slots, one bit per technology index.
	/// </summary>
	public interface ITechKey
	{
		/// <summary>
		/// Determines whether every technology of the specified key is also set in this key.
		/// </summary>
		/// <param name="key">The key to look for.</param>
		/// <returns>true if this key contains all of key; otherwise false.</returns>
		bool Contains(ITechKey key);
	}
}
