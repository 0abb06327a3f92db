namespace Garvirel.Cafe.MarketData {
    using BaselineInfo;
    using Design;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Exposes the baseline <see cref="BaselineTransmission"/>.
    /// </summary>
    [Serializable]
    public class Transmission : OEMComponent<ITransmissionFamily>, ITransmission {
        #region Constructors

        /// <summary>
        /// Constructor to initialize BaselineInfo.
        /// </summary>
        /// <param name="baselineInfo">Baseline information.</param>
        public Transmission(BaselineTransmission baselineInfo) : base(baselineInfo) { }

        #endregion

        #region Properties

        /// <summary>
        /// Returns the list of technologies that apply for Transmission.
        /// </summary>
        public override int[] TechnologyList => TechnologyIndexes.TransmissionLevel;

        /// <summary>
        /// Gets the baseline transmission information.
        /// </summary>
        public new BaselineTransmission BaselineInfo => (BaselineTransmission) base.BaselineInfo;

        #endregion

        #region Methods

        /// <summary>
        /// Gets the transmission family this transmission belongs to.
        /// </summary>
        /// <returns></returns>
        protected override ITransmissionFamily FindComponentFamily() {
            // The family is looked up by name through the linked industry, so this needs
            // LinkToIndustry to have run first.
            return Industry.FindTransmissionFamilyByName(FamilyName);
        }

        /// <summary>
        /// Gets all vehicles that use this transmission.
        /// </summary>
        /// <returns></returns>
        protected override List<IVehicle> FindComponentVehicles() {
            // The lookup covers the whole industry by this transmission's code.
            return Industry.FindVehiclesByTransmissionCode(Code);
        }

        #endregion
    }
}
