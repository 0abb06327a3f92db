/*
 * Builds one report row per vehicle for a given year, holding a header, the vehicle's identity and
 * component codes, its battery and motor figures from the simulation lookup, and its baseline and
 * current technology keys. GetYearEnumerator walks the scenario's vehicles, stores each one's
 * revision for that year in _vehData, and yields the row that GetValues builds from it. Every
 * append method reads that shared field, so they are valid only after it is set for the current
 * vehicle. GetValues clears the inherited buffer before appending, so the order of its calls fixes
 * the column order. Per-year totals are switched off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garvirel.Cafe.MarketData.Design;
using Garvirel.Cafe.ModelSettings;
using Garvirel.Cafe.VehicleSimulation;
using Garvirel.Cafe.Utils;

namespace Garvirel.Cafe.Reporting.Generators
{
    [Serializable]
    public class VehiclesBatteryMotorReportDataGenerator : ReportDataGenerator
    {
        /// <summary>
        /// Revision of the vehicle whose row is being built. GetYearEnumerator sets it before each
        /// GetValues call, and every append method reads it.
        /// </summary>
        private IVehicleRevision _vehData;

        public VehiclesBatteryMotorReportDataGenerator(Scenario scen, ReportingData data, ModelingSettings settings)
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
                // A year is required, because year.Value throws InvalidOperationException for
                // null. Since this sits inside the loop, an empty vehicle list never reaches it.
                var yearNotNull = year.Value;
                _vehData = veh.GetRevision(year: year);
                // Rows are produced lazily, so _vehData refers to this vehicle only until the
                // enumerator advances.
                yield return GetValues(yearNotNull);
            }
        }

        private object[] GetValues(int year)
        {
            ClearBuffer();

            AppendHeaderValues(year);
            AppendGeneralInfo();
            AppendMotorAndBatteryInfo();
            AppendTechKeyInfo();

            return GetBuffer();
        }

        #region Append methods

        private void AppendHeaderValues(int year)
        {
            AppendBuffer(Scenario.Index);
            AppendBuffer(Scenario.Description.GetTitleCase());
            AppendBuffer(year.ToString());
            AppendBuffer(_vehData.ManufacturerName.GetTitleCase(4));
        }

        private void AppendGeneralInfo()
        {
            // Conventional vehicles are written as "CONV", and every other HEV type goes through
            // the ToString(true) overload.
            var transType = _vehData.HevType == HevType.Conventional ? "CONV" : _vehData.HevType.ToString(true);

            AppendBuffer(_vehData.Code);
            AppendComponentCode(_vehData.PlatformCode);
            AppendComponentCode(_vehData.EngineCode);
            AppendComponentCode(_vehData.TransmissionCode);
            AppendBuffer(transType);
            AppendBuffer(_vehData.TechnologyClass);

            // A code of zero or below becomes one empty cell rather than being skipped, so the
            // column count stays the same for every row.
            void AppendComponentCode(int code)
            {
                if (code > 0)
                    AppendBuffer(code);
                else
                    AppendEmpty(1);
            }
        }

        private void AppendMotorAndBatteryInfo()
        {
            // The simulation result is keyed by the current revision's tech key, and each getter
            // below is given the revision's technology class.
            var simResult = SimulationDatabase.GetValue(_vehData.TechKey);
            var vehClass = _vehData.TechnologyClass;
            
            AppendBuffer(simResult.GetBatteryCost(vehClass));
            AppendBuffer(simResult.GetBatteryEnergy(vehClass));
            AppendBuffer(simResult.GetMotor1PeakPower(vehClass));
            AppendBuffer(simResult.GetMotor1ContPower(vehClass));
            AppendBuffer(simResult.GetMotor2PeakPower(vehClass));
            AppendBuffer(simResult.GetMotor2ContPower(vehClass));
        }

        private void AppendTechKeyInfo()
        {
            // The baseline key is written first, then the current revision's key.
            AppendBuffer(TechnologyIndexes.KeyToString(_vehData.BaselineInfo.TechKey));
            AppendBuffer(TechnologyIndexes.KeyToString(_vehData.TechKey));
        }

        #endregion //Append methods
    }
}
