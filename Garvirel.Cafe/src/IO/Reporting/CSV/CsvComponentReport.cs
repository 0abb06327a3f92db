/*
 * Three CSV component reports (engines, platforms and transmissions) plug into a shared generic
 * base. Each one supplies the manufacturer's component list, a type label, a per-year revision
 * lookup, a report name and its header columns. The revision lookup returns the vehicle's
 * component revision only when that year's vehicle revision names the component's code; otherwise
 * it returns null. Engine and transmission type labels come from the technology keys of the
 * vehicle revisions that use the component. Distinct labels are braced and comma-joined, and a
 * lone label is unwrapped. The static helpers that classify aspiration, fuel and transmission type
 * are internal so other code can reuse them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garvirel.Cafe.MarketData.Design;
using Garvirel.Cafe.Model;
using Garvirel.Cafe.ModelSettings;
using Garvirel.Cafe.TechKeys;
using Garvirel.Cafe.Utils;

namespace Garvirel.Cafe.IO.Reporting.CSV
{
    [Serializable]
    class CsvEnginesReport : CsvComponentReportBase<IEngine>
    {
        public CsvEnginesReport(string path, bool append) : base(path, append) { }

        protected override IReadOnlyList<IEngine> GetComponentList(IManufacturer mfr) => mfr.Engines;

        /// <summary>
        /// Builds one "{Aspiration-Fuel}" label per vehicle revision, such as "{Turbo-Gasoline}",
        /// and Distinct collapses repeats, so a component shared by many alike vehicles yields a
        /// single label.
        /// </summary>
        protected override string GetComponentTypeString(IEngine component, List<IVehicleRevision> vehs)
        {
            string[] strs = vehs.ConvertAll(veh => "{" + GetAspirationType(veh.TechKey) + "-" + GetFuelName(veh.FuelType) + "}").Distinct().ToArray();
            // The check is != 1 rather than > 1, so an empty vehicle list also lands here, and
            // joining no labels gives an empty string.
            if (strs.Length != 1)
            {
                return string.Join(", ", strs);
            }
            else
            {
                // With exactly one distinct label the braces are stripped, so "{Turbo-Gasoline}"
                // becomes "Turbo-Gasoline".
                return strs[0].Substring(1, strs[0].Length - 2);
            }
        }

        protected override IOEMComponentRevision GetComponentRevision(IEngine component, IVehicle veh, int year)
        {
            // The match is against the vehicle's revision for this year, so a vehicle that uses a
            // different engine in that year yields null for this component.
            if (component.Code != veh.GetRevision(year).EngineCode)
            {
                return null;
            }
            else
            {
                return veh.GetEngineRevision(year);
            }
        }

        public override string ReportName => "Engines CSV Report";
        protected override string PartialHeader => "Eng Code,Eng Version,Eng Type";

        /// <summary>
        /// Any one of the listed turbo-related technology bits being set makes the key "Turbo";
        /// only a key with none of them set is "NA".
        /// </summary>
        internal static string GetAspirationType(TechKey128 techKey)
        {
            if (!techKey[TechnologyIndexes.TURBO0] && !techKey[TechnologyIndexes.TURBOE] && !techKey[TechnologyIndexes.TURBOD] && !techKey[TechnologyIndexes.TURBO1] && !techKey[TechnologyIndexes.TURBO2] && !techKey[TechnologyIndexes.VCR] && !techKey[TechnologyIndexes.VTG] && !techKey[TechnologyIndexes.VTGE] && !techKey[TechnologyIndexes.TURBOAD] && !techKey[TechnologyIndexes.ADSL] && !techKey[TechnologyIndexes.DSLI])
            {
                return "NA";
            }
            return "Turbo";
        }

        /// <summary>
        /// Checks run in a fixed order and the first contained fuel wins, so a value that contains
        /// both gasoline and diesel reports "Gasoline"; with none of the three, the result is
        /// empty.
        /// </summary>
        internal static string GetFuelName(FuelType fuel)
        {
            if (fuel.Contains(FuelType.Gasoline))
            {
                return "Gasoline";
            }
            if (fuel.Contains(FuelType.Diesel))
            {
                return "Diesel";
            }
            if (fuel.Contains(FuelType.CNG))
            {
                return "CNG";
            }
            return string.Empty;
        }
    }

    [Serializable]
    class CsvPlatformsReport : CsvComponentReportBase<IPlatform>
    {
        public CsvPlatformsReport(string path, bool append) : base(path, append) { }

        protected override IReadOnlyList<IPlatform> GetComponentList(IManufacturer mfr) => mfr.Platforms;

        /// <summary>
        /// Platforms ignore the vehicle list and use the component's own name as their type.
        /// </summary>
        protected override string GetComponentTypeString(IPlatform component, List<IVehicleRevision> vehs) => component.ComponentName;

        protected override IOEMComponentRevision GetComponentRevision(IPlatform component, IVehicle veh, int year)
        {
            if (component.Code != veh.GetRevision(year).PlatformCode)
            {
                return null;
            }
            else
            {
                return veh.GetPlatformRevision(year);
            }
        }

        public override string ReportName => "Platforms CSV Report";
        protected override string PartialHeader => "Plt Code,Plt Version,Plt Name";
    }

    [Serializable]
    class CsvTransmissionsReport : CsvComponentReportBase<ITransmission>
    {
        public CsvTransmissionsReport(string path, bool append) : base(path, append) { }

        protected override IReadOnlyList<ITransmission> GetComponentList(IManufacturer mfr) => mfr.Transmissions;

        /// <summary>
        /// Works like the engine version but labels each revision only by transmission type, such
        /// as "{A8}", with the same brace, join and unwrap rules.
        /// </summary>
        protected override string GetComponentTypeString(ITransmission component, List<IVehicleRevision> vehs)
        {
            string[] strs = vehs.ConvertAll(veh => "{" + GetTransmissionType(veh.TechKey) + "}").Distinct().ToArray();
            if (strs.Length != 1)
            {
                return string.Join(", ", strs);
            }
            else
            {
                return strs[0].Substring(1, strs[0].Length - 2);
            }
        }

        /// <summary>
        /// Returns null for years in which the vehicle's revision names a different transmission
        /// code.
        /// </summary>
        protected override IOEMComponentRevision GetComponentRevision(ITransmission component, IVehicle veh, int year)
        {
            if (component.Code != veh.GetRevision(year).TransmissionCode)
            {
                return null;
            }
            else
            {
                return veh.GetTransmissionRevision(year);
            }
        }

        public override string ReportName => "Transmissions CSV Report";
        protected override string PartialHeader => "Trn Code,Trn Version,Trn Type";

        /// <summary>
        /// Checks run from CVT through the dual-clutch and then the automatic types, with higher
        /// gear counts first, and the first set bit wins; a key with both AT8 and AT6 gives "A8",
        /// and a key with none of these gives "NA".
        /// </summary>
        internal static string GetTransmissionType(TechKey128 techKey)
        {
            if (techKey[TechnologyIndexes.CVTL2] || techKey[TechnologyIndexes.CVT])
            {
                return "CVT";
            }
            else if (techKey[TechnologyIndexes.DCT8])
            {
                return "S8";
            }
            else if (techKey[TechnologyIndexes.DCT6])
            {
                return "S6";
            }
            else if (techKey[TechnologyIndexes.AT10L3] || techKey[TechnologyIndexes.AT10L2])
            {
                return "A10";
            }
            else if (techKey[TechnologyIndexes.AT9L2])
            {
                return "A9";
            }
            else if (techKey[TechnologyIndexes.AT8L3] || techKey[TechnologyIndexes.AT8L2]
                || techKey[TechnologyIndexes.AT8])
            {
                return "A8";
            }
            else if (techKey[TechnologyIndexes.AT7L2])
            {
                return "A7";
            }
            else if (techKey[TechnologyIndexes.AT6])
            {
                return "A6";
            }
            else if (techKey[TechnologyIndexes.AT5])
            {
                return "A5";
            }
            else
            {
                return "NA";
            }
        }
    }
}
