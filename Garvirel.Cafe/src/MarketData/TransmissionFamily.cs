namespace Garvirel.Cafe.MarketData {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using BaselineInfo;
    using Design;

    /// <summary>
    /// Exposes a <see cref="BaselineComponentFamily"/>.
    /// </summary>
    [Serializable]
    public class TransmissionFamily : OEMComponentFamily<ITransmission>, ITransmissionFamily {
        /// <summary>
        /// Constructor to initialize BaselineInfo.
        /// </summary>
        /// <param name="baselineInfo">Baseline information.</param>
        public TransmissionFamily(BaselineComponentFamily baselineInfo) : 
            base(baselineInfo) { }

        /// <summary>
        /// Returns the list of technologies that apply for Transmission Family.
        /// </summary>
        public override int[] TechnologyList => TechnologyIndexes.TransmissionLevel;

        /// <summary>
        /// Gets all transmissions that are part of this Family.  Returns an empty
        /// list if no records are found.
        /// </summary>
        /// <returns></returns>
        protected override List<ITransmission> FindComponentFamilyComponents() {
            return Industry.FindTransmissionsByFamilyName(FamilyName);
        }

        /// <summary>
        /// Gets all vehicles that use a transmission that is part of this family.  Returns
        /// an empty list if no records are found.
        /// </summary>
        /// <returns></returns>
        protected override List<IVehicle> FindComponentFamilyVehicles() {
            // Each family transmission adds its own vehicles, so the result is empty when the
            // family has no members.
            return FindComponentFamilyComponents().SelectMany(
                item => Industry.FindVehiclesByTransmissionCode(item.Code)).ToList();
        }
    }
}
