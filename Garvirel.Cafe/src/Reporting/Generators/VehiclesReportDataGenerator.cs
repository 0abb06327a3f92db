/*
 * Builds the main vehicle report: one row per vehicle for a given year, grouped by manufacturer.
 * Each row holds identity, powertrain, fuel-economy and CO2 ratings, classification, redesign and
 * refresh flags, weights, targets, sales, costs and technology keys. GetYearEnumerator loops over
 * manufacturers and then their vehicles, building a VehiclesReportData snapshot for each before
 * calling GetValues. That snapshot finds the vehicle's components through the revision's codes and
 * formats which revision of each component applies in the model year. GetValues clears the buffer
 * and runs the append methods in a fixed order that defines the columns. A vehicle with zero sales
 * in the year gets a fixed run of "0" cells in place of its sales and cost section.
 */
using System;
using Garvirel.Cafe.Exceptions;
using Garvirel.Cafe.Model;
using Garvirel.Cafe.MarketData;
using Garvirel.Cafe.MarketData.BaselineInfo;
using Garvirel.Cafe.MarketData.Design;
using Garvirel.Cafe.ModelSettings;
using System.Collections.Generic;
using Garvirel.Cafe.Utils;

namespace Garvirel.Cafe.Reporting.Generators
{
    [Serializable]
    public class VehiclesReportDataGenerator : ReportDataGenerator
    {
        /// <summary>
        /// Snapshot for the vehicle currently being written. It is replaced per vehicle and read by
        /// every append method.
        /// </summary>
        private VehiclesReportData _vehData;

        public VehiclesReportDataGenerator(Scenario scen, ReportingData data, ModelingSettings settings)
            : base(scen, data, settings)
        {
        }

        protected override bool WriteYearTotals
        {
            get { return false; }
        }

        /// <summary>
        /// Iterating manufacturers first and then their vehicles groups the rows by manufacturer,
        /// whereas the other two generators walk ScenarioData.Vehicles directly.
        /// </summary>
        protected override IEnumerator<object[]> GetYearEnumerator(int? year)
        {
            var mfs = Data.ScenarioData.Manufacturers;
            foreach (IManufacturer mf in mfs)
            {
                foreach (IVehicle veh in mf.Vehicles)
                {
                    // A year is required, because year.Value throws InvalidOperationException for
                    // null. An empty manufacturer or vehicle list never reaches it.
                    var yearNotNull = year.Value;
                    _vehData = new VehiclesReportData(yearNotNull, veh);
                    yield return GetValues(yearNotNull);
                }
            }
        }

        private object[] GetValues(int year)
        {
            ClearBuffer();

            AppendHeader(year);
            AppendVehicleInfo();
            AppendPowertrainInfo();
            AppendFuelEconomyInfo(year);
            AppendCO2RatingInfo(year);
            AppendRegulatoryClassificationInfo();
            AppendPlanningInfo(year);
            AppendVehAttributes();
            AppendTargetsAndZev(year);
            AppendSalesAndCosts(year);
            AppendTechUtilization();

            return GetBuffer();
        }

        #region Private classes

        /// <summary>
        /// Per-row cache. Components are found through the revision's codes. ModelYear and the
        /// industry's MinYear are kept for formatting component revision strings.
        /// </summary>
        [Serializable]
        private sealed class VehiclesReportData
        {
            public VehiclesReportData(int year, IVehicle veh)
            {
                Vehicle          = veh;
                VehicleRevision  = Vehicle.GetRevision(year);
                BaselineVehicle  = Vehicle.BaselineInfo;
                IManufacturer mf = Vehicle.Manufacturer;
                Platform         = mf.FindPlatformByCode(VehicleRevision.PlatformCode);
                Engine           = mf.FindEngineByCode(VehicleRevision.EngineCode);
                Transmission     = mf.FindTransmissionByCode(VehicleRevision.TransmissionCode);
                ModelYear        = year;
                MinYear          = mf.Industry.MinYear;
            }

            public int ModelYear { get; }
            public int MinYear { get; }
            public IVehicle Vehicle { get; private set; }
            public IVehicleRevision VehicleRevision { get; private set; }
            public BaselineVehicle BaselineVehicle { get; private set; }
            public IPlatform Platform { get; private set; }
            public IEngine Engine { get; private set; }
            public ITransmission Transmission { get; private set; }

            public string GetPlatformRevisionString()
            {
                return GetComponentRevisionString(Vehicle.GetPlatformRevision);
            }

            public string GetEngineRevisionString()
            {
                return GetComponentRevisionString(Vehicle.GetEngineRevision);
            }

            public string GetTransmissionRevisionString()
            {
                return GetComponentRevisionString(Vehicle.GetTransmissionRevision);
            }

            /// <summary>
            /// Calls the component getter with isClosestMatch false first, and calls it again with
            /// true only if the first call returns null. Returns null when both fail, and callers
            /// then write empty cells.
            /// </summary>
            private string GetComponentRevisionString(Func<int, bool, IOEMComponentRevision> getComponentRevision)
            { 
                var isClosestMatch = false;
                IOEMComponentRevision revision = getComponentRevision(ModelYear, isClosestMatch);
                if (revision == null)
                {
                    isClosestMatch = true;
                    revision       = getComponentRevision(ModelYear, isClosestMatch);
                }

                return (revision != null) ? RevisionToString(revision, isClosestMatch) : null;
            }

            /// <summary>
            /// A revision year equal to MinYear is written as "baseline", and any other year as
            /// "v." followed by that year. "-R1" is appended when the fallback call found the
            /// match, giving for example "baseline-R1".
            /// </summary>
            private string RevisionToString(IOEMComponentRevision revision, bool isClosestMatch)
            {
                var revString = revision.RevisionYear == MinYear ? "baseline" : "v." + revision.RevisionYear;
                if (isClosestMatch) revString += "-R1";

                return revString;
            }
        }

        #endregion // Private classes

        #region Append methods

        private void AppendHeader(int year)
        {
            AppendBuffer(Scenario.Index);
            AppendBuffer(Scenario.Description.GetTitleCase());
            AppendBuffer(year);
        }

        private void AppendVehicleInfo()
        {
            AppendBuffer(_vehData.Vehicle.ManufacturerName.GetTitleCase(4));
            AppendBuffer(_vehData.Vehicle.Code);
            AppendBuffer(_vehData.BaselineVehicle.Brand.GetTitleCase());
            AppendBuffer(_vehData.BaselineVehicle.Model.GetTitleCase());
            AppendBuffer(_vehData.BaselineVehicle.Nameplate.GetTitleCase());
            AppendBuffer(_vehData.BaselineVehicle.PlatformCode);
            // The platform name comes from Vehicle.Platform, while the platform code above comes
            // from the baseline.
            AppendBuffer(_vehData.Vehicle.Platform.ComponentName);
            AppendBuffer(_vehData.GetPlatformRevisionString());
        }

        private void AppendPowertrainInfo()
        {
            var vehicle         = _vehData.Vehicle;
            var baseline        = _vehData.BaselineVehicle;
            var vehicleRevision = _vehData.VehicleRevision;
            // The HEV type is taken from the current revision, not the baseline.
            var hevTypeString   = vehicleRevision.HevType.ToString(true);
            AppendBuffer(hevTypeString);
            AppendBuffer(baseline.VehiclePower);
            AppendBuffer(baseline.VehiclePower);

            // The engine is looked up again by the baseline's engine code rather than read from
            // _vehData.Engine, which was found by the revision's code. When it is not found, three
            // empty cells keep the columns aligned.
            var engine = _vehData.Vehicle.Manufacturer.FindEngineByCode(_vehData.BaselineVehicle.EngineCode);
            if (engine != null)
            {
                AppendBuffer(engine.BaselineInfo.Code);
                AppendBuffer(engine.BaselineInfo.Fuel.ToAcronymString(true));
                AppendBuffer(engine.BaselineInfo.ToString());
            }
            else
            {
                AppendEmpty(3);
            }

            // Null when neither the exact nor the closest-match engine revision exists, so the
            // three revision columns are left empty.
            var engineRevisionStr = _vehData.GetEngineRevisionString();
            if (engineRevisionStr != null)
            {
                AppendBuffer(engineRevisionStr);
                AppendBuffer(GeneratorUtils.GetVehicleEngineFuel(vehicleRevision,true));
                AppendBuffer(GeneratorUtils.GetVehicleEngineType(vehicleRevision,true));
            }
            else
            {
                AppendEmpty(3);
            }

            // The transmission is also looked up by the baseline's code, and a miss writes two
            // empty cells, matching the two written on success.
            var transmission = vehicle.Manufacturer.FindTransmissionByCode(baseline.TransmissionCode);
            if (transmission != null)
            {
                AppendBuffer(transmission.BaselineInfo.Code);
                AppendBuffer(transmission.BaselineInfo.ToString());
            }
            else
            {
                AppendEmpty(2);
            }

            var transmissionRevisionStr = _vehData.GetTransmissionRevisionString();
            if (transmissionRevisionStr != null)
            {
                AppendBuffer(transmissionRevisionStr);
                AppendBuffer(GeneratorUtils.GetVehicleTransmissionType(vehicleRevision));
            }
            else
            {
                AppendEmpty(2);
            }
        }

        private void AppendFuelEconomyInfo(int year)
        {
            // The baseline writes raw ratings only, while the revision writes raw and then
            // adjusted ratings. The last argument to AppendVehRatings is therefore true for the
            // baseline, false for the revision's raw ratings, and true for its adjusted ratings.
            AppendFuelEconomyHelper(_vehData.BaselineVehicle, writeAdjustedFE: false);
            AppendFuelEconomyHelper(_vehData.VehicleRevision, writeAdjustedFE: true);

            void AppendFuelEconomyHelper(IVehicleInfo vehInfo, bool writeAdjustedFE = false)
            {
                //raw fuel economy values
                var regClass = vehInfo.RegClass;
                var fuelShare = vehInfo.FuelShare;
                var feRating = vehInfo.FuelEconomy;

                // Unlike the diagnostic generator, the average is computed here with
                // isSummaryFactorImport set to true.
                var average = Standards.GetAverageVehicleFERating(Scenario, year, regClass, feRating, fuelShare, 
                    isSummaryFactorImport: true);
                GeneratorUtils.AppendVehRatings(this, feRating, average, fuelShare, !writeAdjustedFE);

                if (writeAdjustedFE)
                {
                    //adjusted fuel economy values
                    var feRatingAdj = Standards.GetAdjustedVehicleFERating(Scenario, year, vehInfo, Settings);
                    // The adjusted rating is averaged with the same class, fuel share and flag as
                    // the raw rating, so the two sets of figures are comparable.
                    var averageAdj = Standards.GetAverageVehicleFERating(Scenario, year, regClass, feRatingAdj, fuelShare, 
                        isSummaryFactorImport: true);
                    GeneratorUtils.AppendVehRatings(this, feRatingAdj, averageAdj, fuelShare, true);
                }
            }
        }

        private void AppendCO2RatingInfo(int year)
        {
            AppendCO2RatingHelper(_vehData.BaselineVehicle);
            AppendCO2RatingHelper(_vehData.VehicleRevision);

            void AppendCO2RatingHelper(IVehicleInfo vehInfo)
            {
                var scenario = Scenario;
                var regClass = vehInfo.RegClass;
                var fuelShare = vehInfo.FuelShare;
                // The CO2 rating is computed from the whole vehicle info and the settings, then
                // averaged for its regulatory class and fuel share. The baseline comes first, then
                // the revision.
                var co2Rating = Standards.GetVehicleCO2Rating(scenario, year, vehInfo, Settings);
                var average = Standards.GetAverageVehicleCO2Rating(scenario, year, regClass, co2Rating, fuelShare, true);
                GeneratorUtils.AppendVehRatings(this, co2Rating, average, fuelShare, false);
            }
        }

        private void AppendRegulatoryClassificationInfo()
        {
            AppendBuffer(_vehData.VehicleRevision.Style.ToString());
            AppendBuffer(_vehData.VehicleRevision.VehicleClass.ToString());
            AppendBuffer(_vehData.VehicleRevision.RegClass.ToString());
            AppendBuffer(_vehData.VehicleRevision.TechnologyClass.ToString());
            AppendBuffer(_vehData.VehicleRevision.EngineTechnologyClass.ToFriendlyString());
            AppendBuffer(_vehData.VehicleRevision.SafetyClass.ToString());
        }

        private void AppendPlanningInfo(int year)
        {
            // Unlike the diagnostic generator, this uses GeneratorUtils.GetRedesignRefreshString,
            // and the components come from the revision's codes. No component-leader column is
            // written.
            AppendBuffer(GeneratorUtils.GetRedesignRefreshString(_vehData.Vehicle, year));
            AppendBuffer(GeneratorUtils.GetRedesignRefreshString(_vehData.Platform, year));
            AppendBuffer(GeneratorUtils.GetRedesignRefreshString(_vehData.Engine, year));
            AppendBuffer(GeneratorUtils.GetRedesignRefreshString(_vehData.Transmission, year));
        }

        private void AppendVehAttributes()
        {
            var baseline = _vehData.BaselineVehicle;
            var revision = _vehData.VehicleRevision;

            // Weights mostly come in baseline and revision pairs. The glider weight here is taken
            // from the revision, whereas the diagnostic report takes it from the baseline.
            // Footprint and work factor are written for the revision only.
            GeneratorUtils.AppendWeightValue(this, baseline.CurbWeightMR0);
            GeneratorUtils.AppendWeightValue(this, revision.GetGliderMR0(Settings));
            GeneratorUtils.AppendWeightValue(this, baseline.CurbWeight);
            GeneratorUtils.AppendWeightValue(this, revision.CurbWeight);
            GeneratorUtils.AppendWeightValue(this, baseline.GetTestWeight(0));
            GeneratorUtils.AppendWeightValue(this, revision.GetTestWeight(0));
            GeneratorUtils.AppendWeightValue(this, baseline.GVWR);
            GeneratorUtils.AppendWeightValue(this, revision.GVWR);
            GeneratorUtils.AppendWeightValue(this, baseline.GCWR);
            GeneratorUtils.AppendWeightValue(this, revision.GCWR);
            GeneratorUtils.AppendFootprintValue(this, revision.Footprint);
            GeneratorUtils.AppendWeightValue(this, revision.GetWorkFactor());
        }

        private void AppendTargetsAndZev(int year)
        {
            var revision = _vehData.VehicleRevision;
            // The regulatory target comes first, then the CO2 target. NaN is passed as the CO2
            // target's fourth argument.
            AppendBuffer(Standards.GetTarget(Scenario, year, revision, true));
            AppendBuffer(Standards.GetVehicleCO2Target(Scenario, year, revision, double.NaN, isSummaryFactorImport: true));
            GeneratorUtils.AppendVehRating(this, revision.ZEVCredits);
        }

        private void AppendSalesAndCosts(int year)
        {
            var revision = _vehData.VehicleRevision;
            var complianceCosts = revision.ComplianceCosts;
            var aux = revision.AuxiliaryHevCosts;

            AppendBuffer(_vehData.BaselineVehicle.Sales);

            // 28 equals the number of cells the rest of this method writes: 1 sales, 2 price, 3
            // labor, 7 compliance, 7 auxiliary, 6 ownership and 2 payback. Adding or removing a
            // cell below means changing this count. Returning here also skips the divisions by
            // Sales.
            if (revision.Sales == 0.0)
            {
                AppendBuffer("0", 28);
                return;
            }

            AppendBuffer(revision.Sales);
            GeneratorUtils.AppendCostValue(this, revision.Msrp);
            GeneratorUtils.AppendCostValue(this, revision.Msrp + revision.ComplianceCosts.RegCost);

            // Labor-hour totals are divided by the revision's sales to give hours per unit; for
            // example, 5000 total hours over 1000 units gives 5.
            var laborHours = _vehData.Vehicle.CalcLaborHours(year, Settings);
            GeneratorUtils.AppendCostValue(this, laborHours.TotalHours / revision.Sales);
            GeneratorUtils.AppendCostValue(this, laborHours.BaseHours / revision.Sales);
            GeneratorUtils.AppendCostValue(this, laborHours.InnovationHours / revision.Sales);

            GeneratorUtils.AppendCostValue(this, complianceCosts.InnovativeTechCost);
            GeneratorUtils.AppendCostValue(this, complianceCosts.TotalAcOcCost);
            GeneratorUtils.AppendCostValue(this, complianceCosts.BatteryTechCost);
            GeneratorUtils.AppendCostValue(this, complianceCosts.NonBatteryTechCost);
            GeneratorUtils.AppendCostValue(this, complianceCosts.TotalTechCost);
            GeneratorUtils.AppendCostValue(this, complianceCosts.RegCost);
            GeneratorUtils.AppendCostValue(this, complianceCosts.MaintRepairCost);

            GeneratorUtils.AppendCostValue(this, aux.TaxCredit);
            GeneratorUtils.AppendCostValue(this, aux.BatteryTaxCredit);
            GeneratorUtils.AppendCostValue(this, aux.DeltaHevCost);
            GeneratorUtils.AppendCostValue(this, aux.DeltaTaxCredit);
            GeneratorUtils.AppendCostValue(this, aux.DeltaBatteryTaxCredit);
            GeneratorUtils.AppendCostValue(this, aux.DeltaConsumerWtp);
            GeneratorUtils.AppendCostValue(this, aux.TechBurden);

            // Initial and current ownership costs alternate in pairs: taxes and fees, then
            // financing, then insurance.
            GeneratorUtils.AppendCostValue(this, revision.InitOwnershipCosts.TaxesAndFees);
            GeneratorUtils.AppendCostValue(this, revision.OwnershipCosts.TaxesAndFees);
            GeneratorUtils.AppendCostValue(this, revision.InitOwnershipCosts.FinancingCosts);
            GeneratorUtils.AppendCostValue(this, revision.OwnershipCosts.FinancingCosts);
            GeneratorUtils.AppendCostValue(this, revision.InitOwnershipCosts.InsuranceCosts);
            GeneratorUtils.AppendCostValue(this, revision.OwnershipCosts.InsuranceCosts);

            GeneratorUtils.AppendCostValue(this, revision.Payback);
            GeneratorUtils.AppendCostValue(this, revision.PaybackTCO);
        }

        /// <summary>
        /// Writes only the baseline and current technology keys.
        /// </summary>
        private void AppendTechUtilization()
        {
            AppendBuffer(TechnologyIndexes.KeyToString(_vehData.BaselineVehicle.TechKey));
            AppendBuffer(TechnologyIndexes.KeyToString(_vehData.VehicleRevision.TechKey));
        }

        #endregion //Append methods
    }
}
