namespace Garvirel.Cafe.MarketData {
    using Generic;
    using System;

    /// <summary>
    /// Provides storage for vehicle statistics by regulatory class.
    /// </summary>
    [Serializable]
    public sealed class RCVehicleStatistics : RCValue<VehicleStatistics>, ICloneable {
        /// <summary>
        /// Initializes a new instance of the <see cref="RCVehicleStatistics" /> class.
        /// </summary>
        public RCVehicleStatistics() 
            : base(() => new VehicleStatistics()) { }

        #region RCValue<VehicleStatistics> Members

        /// <summary>
        /// Gets or sets the value associated with the specified regulatory class.
        /// </summary>
        /// <param name="regClass">The regulatory class.</param>
        public new VehicleStatistics this[RegulatoryClass regClass]
        {
            // The aggregate classes are computed fresh on each read from the stored classes, so
            // changes to a returned total are not kept.
            get {
                switch (regClass) {
                    case RegulatoryClass.AllLightDuty:
                        return TotalLD;
                    case RegulatoryClass.AllPassengerCar:
                        return TotalPC;
                    case RegulatoryClass.All:
                        return Total;
                    default:
                        return base[regClass];
                }
            }
            set
            {
                // Setting an aggregate class goes to the base storage and is never read back by
                // the getter.
                base[regClass] = value;
            }
        }

        #endregion

        #region Properties

        private VehicleStatistics TotalPC => CombineVehStats(
            RegulatoryClass.DomesticCar, RegulatoryClass.ImportedCar);

        private VehicleStatistics TotalLD => CombineVehStats(
            RegulatoryClass.DomesticCar, 
            RegulatoryClass.ImportedCar, 
            RegulatoryClass.LightTruck);

        /// <summary>
        /// This passes the whole Items array as the params argument, so every stored class is
        /// summed.
        /// </summary>
        private VehicleStatistics Total => CombineVehStats(Items);

        #endregion

        #region Methods

        /// <summary>
        /// Clears all data.
        /// </summary>
        public void Clear() {
            Clear(item => item.Clear());
        }

        /// <summary>
        /// Appends the specified vehicle statistics values to existing values.
        /// </summary>
        /// <param name="value">The value to be appended.</param>
        public void Append(RCVehicleStatistics value) {
            // Both objects share the same regulatory-class layout, so items are paired by index.
            for (int idx = 0; idx < Items.Length; idx++) Items[idx].Append(value.Items[idx]);
        }

        /// <summary>
        /// Copies the current value to the specified object.
        /// </summary>
        /// <param name="value">The <see cref="RCVehicleStatistics" /> object to copy to.</param>
        public void CopyTo(RCVehicleStatistics value) {
            for (int idx = 0; idx < Items.Length; idx++) Items[idx].CopyTo(value.Items[idx]);
        }

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>A new object that is a copy of this instance.</returns>
        public RCVehicleStatistics Clone() {
            // This is a deep copy: each item is copied into the new instance's own freshly built
            // statistics.
            RCVehicleStatistics rcVehStats = new RCVehicleStatistics();
            CopyTo(rcVehStats);
            return rcVehStats;
        }

        private VehicleStatistics CombineVehStats(params RegulatoryClass[] regClasses) {
            VehicleStatistics vehStats = new VehicleStatistics();
            // Reading through the indexer lets totals of totals resolve, though the classes listed
            // here are all stored classes.
            foreach (var regClass in regClasses) vehStats.Append(this[regClass]);
            return vehStats;
        }

        private VehicleStatistics CombineVehStats(params VehicleStatistics[] stats) {
            VehicleStatistics vehStats = new VehicleStatistics();
            for (int i = 0; i < stats.Length; ++i) {
                vehStats.Append(stats[i]);
            }

            return vehStats;
        }

        #endregion

        #region ICloneable Members

        object ICloneable.Clone() {
            return Clone();
        }

        #endregion
    }
}
