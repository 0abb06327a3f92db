namespace Garvirel.Cafe.MarketData {
    using BaselineInfo;
    using Design;
    using System;
    using System.Linq;
    using System.Collections.Generic;

    /// <summary>
    /// Exposes a <see cref="BaselineComponentFamily"/>.
    /// </summary>
    [Serializable]
    public class PlatformFamily : OEMComponentFamily<IPlatform>, IPlatformFamily {
        /// <summary>
        /// Constructor to initialize BaselineInfo.
        /// </summary>
        /// <param name="baselineInfo">Baseline information.</param>
        public PlatformFamily(BaselineComponentFamily baselineInfo) : 
            base(baselineInfo) { }

        /// <summary>
        /// Returns the list of technologies that apply for Platform Family.
        /// </summary>
        public override int[] TechnologyList => TechnologyIndexes.PlatformLevel;

        /// <summary>
        /// Gets all platforms that are part of this Family.  Returns an empty
        /// list if no records are found.
        /// </summary>
        /// <returns></returns>
        protected override List<IPlatform> FindComponentFamilyComponents() {
            return Industry.FindPlatformsByFamilyName(FamilyName);
        }

        /// <summary>
        /// Gets all vehicles that use a platform that is part of this family.  Returns
        /// an empty list if no records are found.
        /// </summary>
        /// <returns></returns>
        protected override List<IVehicle> FindComponentFamilyVehicles() {
            // A vehicle appears once for each family platform it matches. An empty family gives an
            // empty list.
            return FindComponentFamilyComponents().SelectMany(
                item => Industry.FindVehiclesByPlatformCode(item.Code)).ToList();
        }
    }
}
