/*
 * Writes two CSV reports, each of which supplies a header, a per-scenario, per-year data pass and
 * a name to the shared reporting base. The vehicle diagnostic report writes one row per vehicle.
 * Each row holds the vehicle's identity, its redesign and refresh flags, baseline and current
 * technology keys, weights, and fuel values. It continues with the simulation adjustment factors,
 * battery cost and learning rate, a status code per technology, and per-technology vehicle and
 * engine costs. The order of the Write calls must match the header columns exactly. The technology
 * utilization report sums, for the scenario and for the first scenario, each manufacturer's sales
 * that use each technology by regulatory class, plus a TOTAL entry. It then writes application and
 * penetration rates and their increments over that first scenario.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garvirel.Cafe.MarketData.BaselineInfo;
using Garvirel.Cafe.MarketData.Design;
using Garvirel.Cafe.Model;
using Garvirel.Cafe.ModelSettings;
using Garvirel.Cafe.Utils;
using Garvirel.Cafe.VehicleSimulation;

namespace Garvirel.Cafe.IO.Reporting.CSV
{
    public class CsvVehiclesDiagnosticReport : CsvReportingBase
    {
        public CsvVehiclesDiagnosticReport(string path, bool append) : base(path, append) { }

        /// <summary>
        /// Each per-technology cost block has one column per name, each with a leading comma; with
        /// names A and B this gives ",A_VehCost,B_VehCost" followed by ",A_EngCost,B_EngCost".
        /// </summary>
        protected override string GetHeader()
        {
            string techClassCostCols = string.Empty, engClassCostCols = string.Empty;

            Array.ForEach(TechnologyIndexes.TechNames, techName =>
            {
                techClassCostCols = techClassCostCols + "," + techName + "_VehCost";
            });
            Array.ForEach(TechnologyIndexes.TechNames, techName =>
            {
                engClassCostCols = engClassCostCols + "," + techName + "_EngCost";
            });

            // The four Redesign/Refresh columns and Component Leader come from WritePlanningInfo,
            // and the two groups of five FE columns come from the two WriteFuelValues calls.
            return "Scenario,Model Year,Manufacturer,Veh Code,Veh Class,Reg Class,Tech Class,Eng Tech Class"
                + ",Veh Redesign/Refresh,Plt Redesign/Refresh,Eng Redesign/Refresh,Trn Redesign/Refresh,Component Leader"
                + ",TechKey Initial,TechKey,CW (MR0),GW (MR0),CW Initial,CW,Delta CW"
                + ",FE Primary Initial,FE Secondary Initial,FE Initial,Fuel Initial,FS Initial,FE Primary,FE Secondary,FE,Fuel,Fuel Share"
                + ",FE1 Adj Factor Initial,FE2 Adj Factor Initial,FE1 Adj Factor,FE2 Adj Factor,Tech Cost"
                + ",Battery Tech Cost Initial,Battery Tech Cost"
                + ",Battery Learning Rate Initial,Battery Learning Rate"
                + "," + TechnologyIndexes.TechNamesCSV + techClassCostCols + engClassCostCols;
        }

        /// <summary>
        /// Write out vehicle data, including technology penetration/applicability for each vehicle.
        /// </summary>
        protected override void ParseData_Internal(Scenario scen, ModelYear year, ICompliance compliance, DataFilters dataFilters)
        {
            var vehs = compliance.GetData(scen, (int)year).Vehicles;
            var moset = compliance.Settings;
            var techs = moset.Technologies.TechnologyList;

            for (int k = 0; k < vehs.Count; k++)
            {
                var veh = vehs[k];
                // This revision is read only for TechExhausted, which gives the "P" status code
                // below.
                var mfrRev = veh.Manufacturer.GetRevision((int)year);
                var bi = veh.BaselineInfo;
                var rev = veh.GetRevision((int)year);

                Write(scen.Index);
                Write(year.Year);
                Write(StringHelper.GetTitleCase(veh.ManufacturerName, 4));
                Write(veh.Code);
                Write(veh.VehicleClass.ToString());
                Write(veh.RegClass.ToString());
                Write(veh.TechnologyClass.ToString());
                Write(veh.EngineTechnologyClass.ToString());
                WritePlanningInfo(year, veh);
                // The keys are joined with ';' so that each key stays within a single
                // comma-separated cell.
                Write(TechnologyIndexes.KeyToString(bi.TechKey, ';'));
                Write(TechnologyIndexes.KeyToString(rev.TechKey, ';'));
                Write(bi.CurbWeightMR0);
                Write(TechnologyApplicability.GetGliderMR0(moset.Technologies, rev));
                Write(bi.CurbWeight);
                Write(rev.CurbWeight);
                // Delta CW is the baseline minus the current weight, so a reduction from 1500 to
                // 1450 writes 50.
                Write(bi.CurbWeight - rev.CurbWeight);
                // Baseline values first, then this year's revision. Each call writes five columns:
                // primary FE, secondary FE, combined FE, fuel and fuel share.
                WriteFuelValues(scen, year, bi.FuelEconomy, bi.FuelShare, veh.RegClass);
                WriteFuelValues(scen, year, rev.FuelEconomy, rev.FuelShare, veh.RegClass);

                // Simulation results are looked up by both the baseline and the current technology
                // key, and they feed the FE adjustment and battery cost columns in header order.
                var simResultBase = SimulationDatabase.GetValue(bi.TechKey);
                var simResultRev = SimulationDatabase.GetValue(rev.TechKey);
                Write(simResultBase.GetFE1Adjustment(veh.TechnologyClass));
                Write(simResultBase.GetFE2Adjustment(veh.TechnologyClass));
                Write(simResultRev.GetFE1Adjustment(veh.TechnologyClass));
                Write(simResultRev.GetFE2Adjustment(veh.TechnologyClass));
                Write(rev.ComplianceCosts.TotalTechCost);
                Write(simResultBase.GetBatteryCost(veh.TechnologyClass));
                Write(simResultRev.GetBatteryCost(veh.TechnologyClass));
                // An index of -1 means the key holds no battery technology, so 0.0 is written
                // instead of indexing the technology list.
                var batteryTechBaseIdx = TechnologyApplicability.GetMaxBatteryTech(bi.TechKey);
                var batteryTechRevIdx = TechnologyApplicability.GetMaxBatteryTech(rev.TechKey);
                Write(batteryTechBaseIdx == -1 ? 0.0 :
                    techs[batteryTechBaseIdx].GetBatteryLearningRate(veh, (int)year));
                Write(batteryTechRevIdx == -1 ? 0.0 :
                    techs[batteryTechRevIdx].GetBatteryLearningRate(veh, (int)year));

                for (int i = 0; i < TechnologyIndexes.TechnologyCount; i++)
                {
                    var techUtil = veh.TechUtilization[i];
                    string techStatus =
                        (techUtil.IsUsedInBaseline() ? "U" : techUtil.IsInherited((int)year) ? "I" :
                        techUtil.IsUsed((int)year) ? "A" : (techUtil.IsDisabled || !techUtil.IsAvailable((int)year)) ? "X" : mfrRev.TechExhausted[i] ? "P" : string.Empty)
                        + (techUtil.IsSuperseded((int)year) ? "S" : string.Empty);

                    var isBaselineTech = veh.BaselineInfo.UsedTechnologiesFull[i];
                    var isFlexibleBaseline = veh.BaselineInfo.HevType.IsShevAndLater();

                    // Only a bare "X", not "XS", is rewritten to "US". This happens for a
                    // technology that the baseline marks as fully used, on a vehicle whose
                    // baseline HEV type fails IsShevAndLater.
                    if (techStatus == "X" && isBaselineTech && !isFlexibleBaseline)
                    {
                        techStatus = "US";
                    }

                    Write(techStatus);
                }

                // The two cost loops run in technology index order so they line up with the
                // _VehCost and _EngCost header columns.
                for (int i = 0; i < TechnologyIndexes.TechnologyCount; i++)
                {
                    Write(techs[i].GetVehicleCost(veh, (int)year));
                }
                for (int i = 0; i < TechnologyIndexes.TechnologyCount; i++)
                {
                    Write(techs[i].GetEngineCost(veh, (int)year));
                }

                NewRow();
            }
        }

        /// <summary>
        /// Writes five cells: the redesign and refresh state of the vehicle, platform, engine and
        /// transmission, then the component-leader letters.
        /// </summary>
        private void WritePlanningInfo(ModelYear year, IVehicle veh)
        {
            // A null component writes an empty cell so the columns stay aligned; otherwise the
            // cell is "R", "F", "RF" or empty.
            void WriteRedesignRefreshState(IOEMProduct product)
            {
                if (product == null)
                {
                    WriteEmpty();
                }
                else
                {
                    Write((product.IsAtRedesign((int)year) ? "R" : string.Empty)
                        + (product.IsAtRefresh((int)year) ? "F" : string.Empty));
                }
            }
            // The components are found by their baseline codes, not by this year's revision codes.
            var plat = veh.Manufacturer.FindPlatformByCode(veh.BaselineInfo.PlatformCode);
            var eng = veh.Manufacturer.FindEngineByCode(veh.BaselineInfo.EngineCode);
            var trans = veh.Manufacturer.FindTransmissionByCode(veh.BaselineInfo.TransmissionCode);
            WriteRedesignRefreshState(veh);
            WriteRedesignRefreshState(plat);
            WriteRedesignRefreshState(eng);
            WriteRedesignRefreshState(trans);

            int? platLeader = plat?.BaselineInfo.LeaderCode;
            int? engLeader = eng?.BaselineInfo.LeaderCode;
            int? transLeader = trans?.BaselineInfo.LeaderCode;
            // Adds a letter for each component whose baseline leader code equals this vehicle's
            // code; a vehicle that leads both its platform and its engine gets "PE".
            Write((platLeader != null && platLeader == veh.Code ? "P" : string.Empty)
                + (engLeader != null && engLeader == veh.Code ? "E" : string.Empty)
                + (transLeader != null && transLeader == veh.Code ? "T" : string.Empty));
        }

        /// <summary>
        /// Writes five cells: primary FE, secondary FE, the combined rating from Standards, the
        /// fuel acronym, and the fuel share formatted with "0.00##".
        /// </summary>
        private void WriteFuelValues(Scenario scen, ModelYear year, FuelValue vehFE, FuelValue vehFS, RegulatoryClass vehRC)
        {
            Write(vehFE, vehFS);
            Write(Standards.GetAverageVehicleFERating(scen, (int)year, vehFE, vehFS, vehRC, null, false, false));
            Write(vehFS.FuelType.ToAcronymString());
            Write(vehFS.ToString("0.00##", true, true));
        }

        /// <summary>
        /// Every branch writes exactly two cells, primary then secondary or empty, so the column
        /// count is fixed. Electricity is tested before E85, so a share with both reports
        /// electricity.
        /// </summary>
        private void Write(FuelValue value, FuelValue fuelShare)
        {
            // The secondary column gets the electricity value if that share is non-zero, otherwise
            // the E85 value. A multi-fuel share with neither writes an empty secondary cell, so the
            // following columns keep their place.
            if (fuelShare.IsMultiFuel)
            {
                Write(value.PrimaryValue);
                if (fuelShare.Electricity != 0)
                {
                    Write(value.Electricity);
                    return;
                }
                if (fuelShare.Ethanol85 != 0)
                {
                    Write(value.Ethanol85);
                    return;
                }
                WriteEmpty();
            }
            else
            {
                Write(value.PrimaryValue);
                WriteEmpty(); // account for the diesel secondary or electricity which are not reported for non-multi-fuel
            }
        }

        public override string ReportName { get { return "Vehicles Diagnostic CSV Report"; } }
    }

    /// <summary>
    /// Report comparison of technology utilization by regulatory class
    /// </summary>
    [Serializable]
    public sealed class CsvTechnologyUtilizationReport : CsvReportingBase
    {
        public CsvTechnologyUtilizationReport(string path, bool append) : base(path, append) { }

        protected override string GetHeader() =>
            "Scenario,Scenario Name,Model Year,Manufacturer,Reg-Class,Param Type," + TechnologyIndexes.TechNamesCSV;

        /// <summary>
        /// The first configured scenario is the baseline. The two aggregated lists are paired by
        /// position, which assumes both scenarios list the same manufacturers in the same order;
        /// the last entry of each is TOTAL.
        /// </summary>
        protected override void ParseData_Internal(Scenario scen, ModelYear year, ICompliance compliance, DataFilters dataFilters)
        {
            var baseScen = compliance.Settings.Scenarios[0];
            var baseMfrs = compliance.GetData(baseScen, (int)year).Manufacturers;
            var scenMfrs = compliance.GetData(scen, (int)year).Manufacturers;

            var baseStats = AggregateTechUtilization(year, baseMfrs);
            var scenStats = AggregateTechUtilization(year, scenMfrs);

            for (int m = 0; m < scenStats.Count; m++)
            {
                for (int rc = 0; rc < RegClasses.ReportingList.Length; rc++)
                {
                    // Regulatory classes that the filters exclude produce no rows.
                    if (!dataFilters.ReportRC[rc])
                        continue;

                    WriteTechUtilization(scen, year, rc, scenStats[m], baseStats[m]);
                }
            }
        }

        /// <summary>
        /// Returns one stats entry per manufacturer in input order, followed by a TOTAL entry that
        /// sums total sales and each technology's applied and used sales across them.
        /// </summary>
        private List<UtilizationStats> AggregateTechUtilization(ModelYear year, IReadOnlyList<IManufacturer> mfrs)
        {
            var list = new List<UtilizationStats>();
            var total = new UtilizationStats("TOTAL");
            foreach (var mfr in mfrs)
            {
                var stats = CalcTechUtilization(year, mfr);
                list.Add(stats);

                for (int t = 0; t < TechnologyIndexes.TechnologyCount; t++)
                {
                    total.AppliedSales[t] += stats.AppliedSales[t];
                    total.UsedSales[t] += stats.UsedSales[t];
                }
                total.TotalSales += stats.TotalSales;
            }
            list.Add(total);
            return list;
        }
        /// <summary>
        /// Total sales come from the manufacturer's compliance stats for the year. Per-technology
        /// sales are then gathered vehicle by vehicle into the regulatory class of each vehicle.
        /// </summary>
        private UtilizationStats CalcTechUtilization(ModelYear year, IManufacturer mfr)
        {
            var mfrRev = mfr.GetRevision((int)year);
            var stats = new UtilizationStats(mfr.ProperName) { TotalSales = mfrRev.ComplianceStats.GetSales() };

            for (int i = 0; i < TechnologyIndexes.TechnologyCount; i++)
            {
                var appliedSales = stats.AppliedSales[i];
                var usedSales = stats.UsedSales[i];

                foreach (var veh in mfr.Vehicles)
                {
                    var rev = veh.GetRevision((int)year);
                    var techUtil = veh.TechUtilization[i];
                    // Only technologies that are used and not superseded count. A vehicle selling
                    // 1000 where the technology is applied adds 1000 to both applied and used
                    // sales; if the technology is used but not applied, it adds to used sales
                    // only.
                    if (techUtil.IsUsed((int)year) && !techUtil.IsSuperseded((int)year))
                    {
                        var rc = veh.RegClass;
                        var sales = rev.Sales;
                        if (techUtil.IsApplied((int)year))
                        {
                            appliedSales[rc] += sales;
                        }
                        usedSales[rc] += sales;
                    }
                }
            }
            return stats;
        }

        /// <summary>
        /// Writes four rows: App-Rate and Pen-Rate are the scenario's own shares, and Incr.AR and
        /// Incr.PR subtract the baseline's shares.
        /// </summary>
        private void WriteTechUtilization(Scenario scen, ModelYear year, int rc, UtilizationStats scenStats, UtilizationStats baseStats)
        {
            string mfrName = scenStats.MfrName;
            var reportingRC = RegClasses.ReportingList[rc];

            var scenSales = scenStats.TotalSales[reportingRC];
            var baseSales = baseStats.TotalSales[reportingRC];

            WriteRowData(scen, year, mfrName, rc, "App-Rate", scenSales, scenStats.AppliedSales, 0, null);
            WriteRowData(scen, year, mfrName, rc, "Pen-Rate", scenSales, scenStats.UsedSales, 0, null);
            WriteRowData(scen, year, mfrName, rc, "Incr.AR", scenSales, scenStats.AppliedSales, baseSales, baseStats.AppliedSales);
            WriteRowData(scen, year, mfrName, rc, "Incr.PR", scenSales, scenStats.UsedSales, baseSales, baseStats.UsedSales);
        }
        private void WriteRowData(Scenario scen, ModelYear year, string mfrName, int rc, string paramType,
            double scenSales, RCDouble[] scenUtilizationSales,
            double baseSales, RCDouble[] baseUtilizationSales)
        {
            var reportingRC = RegClasses.ReportingList[rc];

            WriteRowHeader(scen, year, mfrName, rc, paramType);
            for (int tech = 0; tech < TechnologyIndexes.TechnologyCount; tech++)
            {
                // Each rate is technology sales over total sales, or 0 when total sales are 0. For
                // example, 300/1000 minus 200/1000 writes 0.10. For the non-incremental rows
                // baseSales is 0, so the null baseline array is never indexed.
                Write((scenSales == 0 ? 0.0 : scenUtilizationSales[tech][reportingRC] / scenSales) - (baseSales == 0 ? 0.0 : baseUtilizationSales[tech][reportingRC] / baseSales));
            }
            NewRow();
        }
        private void WriteRowHeader(Scenario scen, ModelYear year, string mfrName, int rc, string paramType)
        {
            Write(scen.Index);
            Write(StringHelper.GetTitleCase(scen.Description));
            Write(year.ToString());
            Write(mfrName);
            Write(RegClasses.ReportingNames[rc]);
            Write(paramType);
        }

        public override string ReportName => "Technology Utilization CSV Report";

        /// <summary>
        /// Accumulators for one manufacturer, or for the TOTAL, indexed first by technology and
        /// then by regulatory class.
        /// </summary>
        private class UtilizationStats
        {
            public RCDouble[] AppliedSales, UsedSales;
            public RCDouble TotalSales;
            public string MfrName;

            public UtilizationStats(string mfrName)
            {
                AppliedSales = new RCDouble[TechnologyIndexes.TechnologyCount];
                UsedSales = new RCDouble[TechnologyIndexes.TechnologyCount];

                // Every entry is allocated up front so the sums start from empty values instead of
                // null.
                for (int i = 0; i < TechnologyIndexes.TechnologyCount; i++)
                {
                    AppliedSales[i] = new RCDouble();
                    UsedSales[i] = new RCDouble();
                }

                TotalSales = new RCDouble();
                MfrName = mfrName;
            }
        }
    }
}
