namespace Garvirel.Cafe.Generic {
    /// <summary>
    /// Represents an object whose values can be added to by another object of the same type.
    /// </summary>
    public interface IAppendable {
        /// <summary>
        /// Appends the specified value to the values of this instance.
        /// </summary>
        /// <param name="value">The value to be appended.</param>
        void Append(IAppendable value);
    }
}
