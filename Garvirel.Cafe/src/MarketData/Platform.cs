namespace Garvirel.Cafe.MarketData {
    using BaselineInfo;
    using Design;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Exposes the baseline <see cref="BaselinePlatform"/>.
    /// </summary>
    [Serializable]
    public class Platform : OEMComponent<IPlatformFamily>, IPlatform {
        /// <summary>
        /// Constructor to initialize BaselineInfo.
        /// </summary>
        /// <param name="baselineInfo">Baseline information.</param>
        public Platform(BaselinePlatform baselineInfo) : base(baselineInfo) { }

        /// <summary>
        /// Returns the list of technologies that apply for Platform.
        /// </summary>
        public override int[] TechnologyList => TechnologyIndexes.PlatformLevel;

        /// <summary>
        /// Gets the baseline platform information.
        /// </summary>
        public new BaselinePlatform BaselineInfo => (BaselinePlatform) base.BaselineInfo;

        /// <summary>
        /// Gets the platform family this platform belongs to.
        /// </summary>
        /// <returns></returns>
        protected override IPlatformFamily FindComponentFamily() {
            // The family is looked up through the industry by name, so Industry must be linked
            // before this is called.
            return Industry.FindPlatformFamilyByName(FamilyName);
        }

        /// <summary>
        /// Gets all vehicles that use this platform.
        /// </summary>
        /// <returns></returns>
        protected override List<IVehicle> FindComponentVehicles() {
            // The lookup is by this platform's code across the whole industry, not only within its
            // manufacturer.
            return Industry.FindVehiclesByPlatformCode(Code);
        }
    }
}
