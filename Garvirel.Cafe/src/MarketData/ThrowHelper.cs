namespace Garvirel.Cafe.MarketData {
    using System;

    /// <summary>
    /// Provides shared helpers for throwing common exceptions.
    /// </summary>
    internal static class ThrowHelper {
        /// <summary>
        /// Throws when an object is linked to an industry more than once.
        /// </summary>
        public static void ObjectAlreadyLinkedToIndustry() {
            // These helpers always throw; callers rely on that, and code after the call runs only
            // when no exception occurs.
            throw new InvalidOperationException("This object has already been linked to an industry.");
        }

        /// <summary>
        /// Throws when a null industry object is supplied.
        /// </summary>
        /// <param name="paramName">The name of the offending parameter.</param>
        public static void IndustryObjectMayNotBeNull(string paramName = "industry") {
            throw new ArgumentNullException(paramName, "The industry object may not be null.");
        }
    }
}
