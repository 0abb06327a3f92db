/*
 * Builds one diagnostic row per vehicle for a given year, covering classification, redesign and
 * refresh flags, weights, fuel-economy ratings and adjustments, battery costs, and per-technology
 * usage and costs. For each vehicle, GetYearEnumerator creates a VehicleDiagnosticReportData
 * snapshot that gathers the revision, the baseline, the components found by the baseline's codes,
 * and simulation results for both the revision's and the baseline's tech keys. GetValues then
 * clears the buffer and runs the append methods in a fixed order, which defines the column layout.
 * The technology section ends the row with three blocks of TechnologyCount cells each.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garvirel.Cafe.Exceptions;
using Garvirel.Cafe.Model;
using Garvirel.Cafe.MarketData;
using Garvirel.Cafe.MarketData.BaselineInfo;
using Garvirel.Cafe.MarketData.Design;
using Garvirel.Cafe.ModelSettings;
using Garvirel.Cafe.VehicleSimulation;
using Garvirel.Cafe.Utils;
using TechnologyInfo = Garvirel.Cafe.ModelSettings.TechnologyInfo;

namespace Garvirel.Cafe.Reporting.Generators
{
    [Serializable]
    public class VehiclesDiagnosticReportDataGenerator : ReportDataGenerator
    {
        /// <summary>
        /// Snapshot for the vehicle currently being written. It is replaced for each vehicle and is
        /// read by every append method.
        /// </summary>
        private VehicleDiagnosticReportData _vehData;

        public VehiclesDiagnosticReportDataGenerator(Scenario scen, ReportingData data, ModelingSettings settings)
            : base(scen, data, settings)
        {
        }

        protected override bool WriteYearTotals
        {
            get { return false; }
        }

        protected override IEnumerator<object[]> GetYearEnumerator(int? year)
        {
            foreach (IVehicle veh in Data.ScenarioData.Vehicles)
            {
                var yearNotNull = year.Value;
                // A new snapshot per vehicle means the component and simulation lookups run once
                // per row rather than once per column.
                _vehData = new VehicleDiagnosticReportData(yearNotNull, veh);
                yield return GetValues(yearNotNull);
            }
        }

        private object[] GetValues(int year)
        {
            ClearBuffer();

            AppendHeader(year, _vehData.Vehicle);
            AppendRegulatoryClassificationInfo();
            AppendPlanningInfo(year);
            AppendTechKeys();
            AppendCurbWeightInfo();
            AppendFuelEconomyInfo(year);
            AppendFEAdjustmentFactorsInfo();
            AppendUnitCostsInfo(year);
            AppendTechUtilizationAndCosts(year);

            return GetBuffer();
        }

        #region Private classes

        /// <summary>
        /// Caches the lookups one row needs. Its components are found through the baseline's
        /// platform, engine and transmission codes, whereas VehiclesReportData uses the revision's
        /// codes.
        /// </summary>
        [Serializable]
        private sealed class VehicleDiagnosticReportData
        {
            public VehicleDiagnosticReportData(int year, IVehicle veh)
            {
                Vehicle          = veh;
                VehicleRevision  = Vehicle.GetRevision(year);
                BaselineVehicle  = Vehicle.BaselineInfo;
                IManufacturer mf = Vehicle.Manufacturer;
                // GetRedesignRefreshString and GetComponentLeaderString both check for null, so a
                // component that is not found produces empty text instead of an exception.
                Platform         = mf.FindPlatformByCode(BaselineVehicle.PlatformCode);
                Engine           = mf.FindEngineByCode(BaselineVehicle.EngineCode);
                Transmission     = mf.FindTransmissionByCode(BaselineVehicle.TransmissionCode);
                // SimResult comes from the revision's tech key and InitSimResult from the
                // baseline's, so the FE-adjustment and battery-cost columns can show the two side
                // by side.
                SimResult        = SimulationDatabase.GetValue(VehicleRevision.TechKey);
                InitSimResult    = SimulationDatabase.GetValue(Vehicle.BaselineInfo.TechKey);
            }

            public IVehicle Vehicle { get; private set; }
            public IVehicleRevision VehicleRevision { get; private set; }
            public BaselineVehicle BaselineVehicle { get; private set; }
            public IPlatform Platform { get; private set; }
            public IEngine Engine { get; private set; }
            public ITransmission Transmission { get; private set; }
            public ISimulationResult SimResult { get; private set; }
            public ISimulationResult InitSimResult { get; private set; }

            /// <summary>
            /// Returns "R" for a redesign year, "F" for a refresh year, "RF" when both apply, and
            /// an empty string when neither applies or the product is null.
            /// </summary>
            public string GetRedesignRefreshString(int year, IOEMProduct product)
            {
                if (product == null)
                    return string.Empty;

                return (product.IsAtRedesign(year) ? "R" : string.Empty) +
                       (product.IsAtRefresh(year) ? "F" : string.Empty);
            }

            /// <summary>
            /// Adds P, E and T, in that order, for each component whose baseline leader code equals
            /// this vehicle's code. For example, vehicle 12 leading the platform and transmission
            /// gives "PT". A missing component gives a null int?, which never equals vehCode.
            /// </summary>
            public string GetComponentLeaderString()
            {
                int? platform = Platform?.BaselineInfo.LeaderCode;
                int? engine = Engine?.BaselineInfo.LeaderCode;
                int? trans = Transmission?.BaselineInfo.LeaderCode;
                int vehCode = Vehicle.Code;

                return (platform == vehCode ? "P" : string.Empty) +
                       (engine == vehCode ? "E" : string.Empty) +
                       (trans == vehCode ? "T" : string.Empty);
            }

            /// <summary>
            /// Picks the first test that matches, in this order: U (used in the baseline), I
            /// (inherited), A (applied this year), X (disabled or not available), P (exhausted for
            /// the manufacturer). "S" is then appended if the technology is superseded, giving for
            /// example "AS".
            /// </summary>
            public string GetTechUsedString(int techIndex, int year)
            {
                var veh = this.Vehicle;
                var tech = veh.TechUtilization[techIndex];
                IManufacturerRevision mfRevision = veh.Manufacturer.GetRevision(year);

                var str =
                    tech.IsUsedInBaseline() ? "U" :
                    tech.IsInherited(year) ? "I" :
                    tech.IsUsed(year) ? "A" :
                    tech.IsDisabled || !tech.IsAvailable(year) ? "X" :
                    mfRevision.TechExhausted[techIndex] ? "P" :
                    string.Empty;

                if (tech.IsSuperseded(year))
                    str += "S";

                //Write out tech word (US) for tech that is never applied (X), but is also always used in baseline (US)
                bool usedFullInBaseline = veh.BaselineInfo.UsedTechnologiesFull[techIndex];
                bool isShevAndLater = veh.BaselineInfo.HevType.IsShevAndLater();
                // Only a bare "X" is rewritten, so "XS" stays as it is. The rewrite also requires
                // full use in the baseline and a baseline HEV type for which IsShevAndLater is
                // false.
                if (str == "X" && usedFullInBaseline && !isShevAndLater)
                    str = "US";
                return str;
            }
        }

        #endregion // Private classes

        #region Append methods

        /// <summary>
        /// This header has no scenario description, unlike the other generators, and the vehicle
        /// code is written as a string.
        /// </summary>
        private void AppendHeader(int year, IVehicle veh)
        {
            AppendBuffer(Scenario.Index);
            AppendBuffer(year.ToString());
            AppendBuffer(veh.ManufacturerName.GetTitleCase(4));
            AppendBuffer(veh.Code.ToString());
        }

        private void AppendRegulatoryClassificationInfo()
        {
            AppendBuffer(_vehData.VehicleRevision.VehicleClass.ToString());
            AppendBuffer(_vehData.VehicleRevision.RegClass.ToString());
            AppendBuffer(_vehData.VehicleRevision.TechnologyClass.ToString());
            AppendBuffer(_vehData.VehicleRevision.EngineTechnologyClass.ToString());
        }

        private void AppendPlanningInfo(int year)
        {
            AppendBuffer(_vehData.GetRedesignRefreshString(year, _vehData.Vehicle));
            AppendBuffer(_vehData.GetRedesignRefreshString(year, _vehData.Platform));
            AppendBuffer(_vehData.GetRedesignRefreshString(year, _vehData.Engine));
            AppendBuffer(_vehData.GetRedesignRefreshString(year, _vehData.Transmission));
            AppendBuffer(_vehData.GetComponentLeaderString());
        }

        private void AppendTechKeys()
        {
            AppendBuffer(TechnologyIndexes.KeyToString(_vehData.BaselineVehicle.TechKey));
            AppendBuffer(TechnologyIndexes.KeyToString(_vehData.VehicleRevision.TechKey));
        }

        private void AppendCurbWeightInfo()
        {
            // Five weight cells. The last is baseline minus revision curb weight, so it is
            // positive when the revision is lighter; for example, 1800 − 1750 gives 50.
            GeneratorUtils.AppendWeightValue(this, _vehData.BaselineVehicle.CurbWeightMR0);
            GeneratorUtils.AppendWeightValue(this, _vehData.BaselineVehicle.GetGliderMR0(Settings));
            GeneratorUtils.AppendWeightValue(this, _vehData.BaselineVehicle.CurbWeight);
            GeneratorUtils.AppendWeightValue(this, _vehData.VehicleRevision.CurbWeight);
            GeneratorUtils.AppendWeightValue(this, _vehData.BaselineVehicle.CurbWeight - _vehData.VehicleRevision.CurbWeight);
        }

        private void AppendFuelEconomyInfo(int year)
        {
            // Writes one vehicle info's rating and the average computed for its regulatory class
            // and fuel share. The baseline is written first, then the revision.
            void AppendFuelEconomyHelper(IVehicleInfo vehInfo)
            {
                var regClass = vehInfo.RegClass;
                var fuelShare = vehInfo.FuelShare;
                var feRating = vehInfo.FuelEconomy;

                var average = Standards.GetAverageVehicleFERating(Scenario, year, regClass, feRating, fuelShare);
                GeneratorUtils.AppendVehRatings(this, feRating, average, fuelShare, true);
            }

            AppendFuelEconomyHelper(_vehData.BaselineVehicle);
            AppendFuelEconomyHelper(_vehData.VehicleRevision);
        }

        private void AppendFEAdjustmentFactorsInfo()
        {
            // The revision's technology class is applied to both the baseline and the revision
            // simulation results.
            var techClass = _vehData.VehicleRevision.TechnologyClass;
            AppendBuffer(_vehData.InitSimResult.GetFE1Adjustment(techClass));
            AppendBuffer(_vehData.InitSimResult.GetFE2Adjustment(techClass));
            AppendBuffer(_vehData.SimResult.GetFE1Adjustment(techClass));
            AppendBuffer(_vehData.SimResult.GetFE2Adjustment(techClass));
        }

        private void AppendUnitCostsInfo(int year)
        {
            var baseline = _vehData.BaselineVehicle;
            var revision = _vehData.VehicleRevision;

            GeneratorUtils.AppendCostValue(this, revision.ComplianceCosts.TotalTechCost);
            GeneratorUtils.AppendCostValue(this, _vehData.InitSimResult.GetBatteryCost(revision.TechnologyClass));
            GeneratorUtils.AppendCostValue(this, _vehData.SimResult.GetBatteryCost(revision.TechnologyClass));
            GeneratorUtils.AppendRounded(this, GetBatteryLearningRate(baseline));
            GeneratorUtils.AppendRounded(this, GetBatteryLearningRate(revision));

            // Uses the technology at the index returned by GetMaxBatteryTech. A result of −1 gives
            // 0.0 without indexing the list. The year comes from the enclosing method.
            double GetBatteryLearningRate(IVehicleInfo vehInfo)
            {
                var techInfo = Settings.Technologies.TechnologyList;
                var maxBattTechIndex = vehInfo.GetMaxBatteryTech();
                return maxBattTechIndex == -1 ? 0.0 : 
                    techInfo[maxBattTechIndex].GetBatteryLearningRate(vehInfo, year);
            }
        }

        private void AppendTechUtilizationAndCosts(int year)
        {
            var list = Settings.Technologies.TechnologyList;
            var vehRev = _vehData.VehicleRevision;

            // Three consecutive loops write all usage codes, then all vehicle costs, then all
            // engine costs, so N technologies produce 3N cells. The list must hold at least
            // TechnologyCount entries.
            for (var i = 0; i < TechnologyIndexes.TechnologyCount; i++)
            {
                AppendBuffer(_vehData.GetTechUsedString(i, year));
            }

            for (var i = 0; i < TechnologyIndexes.TechnologyCount; i++)
            {
                GeneratorUtils.AppendCostValue(this, list[i].GetVehicleCost(vehRev, year));
            }

            for (var i = 0; i < TechnologyIndexes.TechnologyCount; i++)
            {
                GeneratorUtils.AppendCostValue(this, list[i].GetEngineCost(vehRev, year));
            }
        }

        #endregion //Append methods
    }
}
