/*
 * Specializes the component report for engines. The components are the manufacturer's engines, and
 * a vehicle matches when its revision for the year carries the engine's code. The type column
 * lists the distinct engine type and fuel pairs of the matched vehicles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garvirel.Cafe.MarketData;
using Garvirel.Cafe.MarketData.Design;
using Garvirel.Cafe.ModelSettings;

namespace Garvirel.Cafe.Reporting.Generators
{
    [Serializable]
    public class EnginesReportDataGenerator : ComponentReportDataGeneratorBase<IEngine>
    {
        public EnginesReportDataGenerator(Scenario scen, ReportingData data, ModelingSettings settings)
            : base(scen, data, settings)
        {
        }

        protected override IReadOnlyList<IEngine> GetComponentList(IManufacturer mfr) => mfr.Engines;

        /// <summary>
        /// Uses the same pattern as the tech key column: one distinct pair is shown without braces,
        /// such as "type-fuel", while several are joined as "{a-b}, {c-d}".
        /// </summary>
        protected override string GetComponentTypeString(IEngine component, List<IVehicleRevision> vehs)
        {
            string[] types = vehs.ConvertAll(vehRevision => GetEngineTypeAndFuelString(vehRevision))
                                 .Distinct().ToArray();

            return types.Length != 1
                 ? string.Join(", ", types)
                 : types[0].Substring(1, types[0].Length - 2);
        }

        protected override IOEMComponentRevision GetComponentRevision(IEngine component, IVehicle veh, int year)
        {
            // A code mismatch returns null, which leaves the vehicle out of every row for this
            // engine.
            bool isMatchingEngine = component.Code == veh.GetRevision(year).EngineCode;

            return !isMatchingEngine ? null : veh.GetEngineRevision(year, false);
        }

        /// <summary>
        /// The braces let several pairs stay distinguishable when joined; GetComponentTypeString
        /// strips them when only one pair remains.
        /// </summary>
        internal static string GetEngineTypeAndFuelString(IVehicleRevision vehRevision) =>
            "{" + GeneratorUtils.GetVehicleEngineType(vehRevision, false) + "-" + GeneratorUtils.GetVehicleEngineFuel(vehRevision, false) + "}";
    }
}
