/*
 * Builds report rows for each OEM component of each manufacturer in one model year. A derived
 * class supplies the components, a way to find which revision of a component a vehicle uses, and a
 * type label. GetYearEnumerator walks manufacturers and components, and GetReportData groups the
 * manufacturer's vehicles by component revision. It makes one record per group, plus a combined
 * record whenever the group count is not exactly one. Each ComponentReportData is flattened into
 * the shared buffer in a fixed order: header, design and leader columns, then paired
 * baseline/revision aggregates computed by two AttributeData instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garvirel.Cafe.MarketData;
using Garvirel.Cafe.MarketData.Design;
using Garvirel.Cafe.Model;
using Garvirel.Cafe.TechKeys;
using Garvirel.Cafe.Utils;

namespace Garvirel.Cafe.Reporting.Generators
{
    /// <summary>
    /// Derived classes supply the three abstract lookups. A null result from GetComponentRevision
    /// means the vehicle does not use the component that year, and that vehicle is left out of
    /// every row for it.
    /// </summary>
    [Serializable]
    public abstract class ComponentReportDataGeneratorBase<T> : ReportDataGenerator
        where T : IOEMComponent
    {
        /// <summary>
        /// Must equal the number of values the populated branch of AppendAggregateVehicleInfo
        /// appends: two each for sales, MSRP, four weights, footprint, two FE ratings and the tech
        /// key string, which is 20. This keeps rows without vehicles aligned with the same columns.
        /// </summary>
        private const int NumAggregateVehInfoValues = 20;

        protected abstract IReadOnlyList<T> GetComponentList(IManufacturer mfr);
        /// <summary>
        /// vehRevisions holds either one revision group's vehicles or, for the combined record,
        /// every matching vehicle; it is never empty when this is called.
        /// </summary>
        protected abstract string GetComponentTypeString(T component, List<IVehicleRevision> vehRevisions);
        protected abstract IOEMComponentRevision GetComponentRevision(T component, IVehicle vehicle, int year);

        public ComponentReportDataGeneratorBase(ModelSettings.Scenario scen, ReportingData data, ModelSettings.ModelingSettings settings)
            : base(scen, data, settings)
        {
        }

        protected override bool WriteYearTotals => false;

        /// <summary>
        /// year must be non-null, because year.Value is read for every component. Rows are yielded
        /// lazily in manufacturer, then component, then revision-group order.
        /// </summary>
        protected override IEnumerator<object[]> GetYearEnumerator(int? year)
        {
            foreach (IManufacturer mfr in Data.ScenarioData.Manufacturers)
            {
                IReadOnlyList<T> componentList = GetComponentList(mfr);
                IReadOnlyList<IVehicle> vehs = mfr.Vehicles;

                foreach (T component in componentList)
                {
                    int yearVal = year.Value;
                    List<ComponentReportData> reportDataList = GetReportData(yearVal, component, vehs);

                    foreach (ComponentReportData reportData in reportDataList)
                        yield return GetValues(reportData);
                }
            }
        }

        /// <summary>
        /// Example: three vehicles use engine E, two on one revision and one on another, giving two
        /// group rows plus a combined "Multiple" row, three in all. If every vehicle shares one
        /// revision, there is exactly one row. If no vehicle matches, the dictionary is empty, so
        /// the count is 0 and only the combined record is made; its list is empty, which labels it
        /// "Obsolete".
        /// </summary>
        private List<ComponentReportData> GetReportData(int year, T component, IEnumerable<IVehicle> vehs)
        {
            // Collects every matching vehicle's revision across all groups, for use by the
            // combined record.
            List<IVehicleRevision> vehRevisions = new List<IVehicleRevision>();
            Dictionary<IOEMComponentRevision, List<IVehicleRevision>> componentRevisionDict = new Dictionary<IOEMComponentRevision, List<IVehicleRevision>>();

            foreach (IVehicle veh in vehs)
            {
                IOEMComponentRevision componentRevision = GetComponentRevision(component, veh, year);
                if (componentRevision != null)
                {
                    // The first vehicle seen with a given revision creates that revision's group
                    // list.
                    if (!componentRevisionDict.ContainsKey(componentRevision))
                        componentRevisionDict.Add(componentRevision, new List<IVehicleRevision>());

                    IVehicleRevision vehRevision = veh.GetRevision(year);
                    componentRevisionDict[componentRevision].Add(vehRevision);
                    vehRevisions.Add(vehRevision);
                }
            }

            List<ComponentReportData> reportDataList = new List<ComponentReportData>();

            foreach (KeyValuePair<IOEMComponentRevision, List<IVehicleRevision>> kvp in componentRevisionDict)
            {
                ComponentReportData reportData = new ComponentReportData(this, year, component, kvp.Key, kvp.Value);
                reportDataList.Add(reportData);
            }

            // If the component was created in this model year or is obsolete in this model year,
            // create a new record based on combined data.
            if (reportDataList.Count != 1)
            {
                // A null revision marks the combined record; ComponentReportData turns it into
                // "Multiple", or into "Obsolete" when the list is empty.
                ComponentReportData reportData = new ComponentReportData(this, year, component, null, vehRevisions);
                reportDataList.Add(reportData);
            }

            return reportDataList;
        }

        /// <summary>
        /// The buffer is shared across rows, so it is cleared first. The order of the append calls
        /// fixes the column order.
        /// </summary>
        private object[] GetValues(ComponentReportData reportData)
        {
            ClearBuffer();

            AppendHeaderValues(reportData);
            AppendDesignAndLeaderInfo(reportData);
            AppendAggregateVehicleInfo(reportData);

            return GetBuffer();
        }

        /// <summary>
        /// Seven header columns, in the same order for every row.
        /// </summary>
        private void AppendHeaderValues(ComponentReportData reportData)
        {
            AppendBuffer(reportData.ScenarioIndex);
            AppendBuffer(reportData.ScenarioName);
            AppendBuffer(reportData.ModelYear);
            AppendBuffer(reportData.Manufacturer);
            AppendBuffer(reportData.Code);
            AppendBuffer(reportData.ComponentVersion);
            AppendBuffer(reportData.ComponentType);
        }

        /// <summary>
        /// Writes the design state and then always three leader columns: blanks when there are no
        /// vehicles, "N/A" when there is no leader (code -1), otherwise code, sales and MSRP with
        /// regulatory cost.
        /// </summary>
        private void AppendDesignAndLeaderInfo(ComponentReportData reportData)
        {
            AppendBuffer(reportData.DesignState);

            if (!reportData.HasVehicles)
            {
                AppendEmpty(3);
            }
            else if (reportData.LeaderCode == -1)
            {
                AppendBuffer("N/A", 3);
            }
            else
            {
                AppendBuffer(reportData.LeaderCode);
                AppendBuffer(reportData.LeaderSales);
                GeneratorUtils.AppendCostValue(this, reportData.LeaderMsrp);
            }
        }

        private void AppendAggregateVehicleInfo(ComponentReportData reportData)
        {
            // Writes baseline then revision for one weight attribute, keeping the
            // baseline/revision pairing used by every column in this group.
            void AppendWeightHelper(double baselineValue, double revisionValue)
            {
                GeneratorUtils.AppendWeightValue(this, baselineValue);
                GeneratorUtils.AppendWeightValue(this, revisionValue);
            }

            // BaselineData and RevisionData are only built when vehicles exist, so that branch
            // must not be entered otherwise.
            if (!reportData.HasVehicles)
            {
                AppendEmpty(NumAggregateVehInfoValues);
            }
            else
            {
                AttributeData baselineData = reportData.BaselineData;
                AttributeData revisionData = reportData.RevisionData;

                AppendBuffer(baselineData.Sales);
                AppendBuffer(revisionData.Sales);

                GeneratorUtils.AppendCostValue(this, baselineData.AvgMsrp);
                GeneratorUtils.AppendCostValue(this, revisionData.AvgMsrp);

                AppendWeightHelper(baselineData.AvgCurbWeight, revisionData.AvgCurbWeight);
                AppendWeightHelper(baselineData.AvgTestWeight, revisionData.AvgTestWeight);
                AppendWeightHelper(baselineData.AvgGvwr, revisionData.AvgGvwr);
                AppendWeightHelper(baselineData.AvgGcwr, revisionData.AvgGcwr);

                GeneratorUtils.AppendFootprintValue(this, baselineData.AvgFootprint);
                GeneratorUtils.AppendFootprintValue(this, revisionData.AvgFootprint);

                GeneratorUtils.AppendVehRating(this, baselineData.AvgRatedFE);
                GeneratorUtils.AppendVehRating(this, revisionData.AvgRatedFE);

                GeneratorUtils.AppendVehRating(this, baselineData.AvgComplianceFE);
                GeneratorUtils.AppendVehRating(this, revisionData.AvgComplianceFE);

                AppendBuffer(baselineData.TechKeyString);
                AppendBuffer(revisionData.TechKeyString);
            }
        }

        /// <summary>
        /// Immutable snapshot of one row; every value is computed in the constructor from the
        /// component, the year and the vehicle revisions of one group.
        /// </summary>
        [Serializable]
        private sealed class ComponentReportData
        {
            public ComponentReportData(ComponentReportDataGeneratorBase<T> parent, int year, T component, IOEMComponentRevision componentRevision, List<IVehicleRevision> vehRevisions)
            {
                // Drives the "Obsolete" labels, the blank leader and aggregate columns, and
                // whether BaselineData and RevisionData are built. Without vehicles those two stay
                // null.
                HasVehicles = vehRevisions.Count > 0;

                var scen = parent.Scenario;

                ScenarioIndex = scen.Index;
                ScenarioName = scen.Description.GetTitleCase();
                ModelYear = year;

                Manufacturer = component.ManufacturerName;
                Code = component.Code;

                // Example with MinYear 2020: a revision from 2020 gives "baseline", one from 2023
                // gives "v.2023", and the combined record with vehicles gives "Multiple".
                ComponentVersion =
                    !HasVehicles          ? "Obsolete" :
                    componentRevision == null ? "Multiple" :
                    componentRevision.RevisionYear == parent.Data.MinYear ? "baseline" :
                    $"v.{componentRevision.RevisionYear}";

                ComponentType = HasVehicles ? parent.GetComponentTypeString(component, vehRevisions) : "Obsolete";

                DesignState = GeneratorUtils.GetRedesignRefreshString(component, year);

                // A LeaderCode of -1 means no leader; LeaderSales and LeaderMsrp then stay 0 and
                // AppendDesignAndLeaderInfo writes "N/A".
                LeaderCode = component.BaselineInfo.LeaderCode;
                if (LeaderCode != -1)
                {
                    IVehicle leader = component.Industry.FindVehicleByCode(LeaderCode);
                    IVehicleRevision leaderRevision = leader.Revisions[year];

                    LeaderSales = leaderRevision.Sales;
                    // Leader MSRP includes the leader revision's regulatory cost, matching the
                    // revision-side MSRP in AttributeData.
                    LeaderMsrp = leaderRevision.Msrp + leaderRevision.ComplianceCosts.RegCost;
                }

                if (HasVehicles)
                {
                    var settings = parent.Settings;
                    // The component's own technologies, used as a mask so each vehicle's tech key
                    // string shows only component-level technologies.
                    var tk = TechKey128.BuildKey(component.TechnologyList);

                    // Both sides aggregate the same vehicles. The baseline side reads each
                    // vehicle's baseline info and adds no regulatory cost; the revision side reads
                    // the current revision and adds regulatory cost.
                    BaselineData = new AttributeData(scen, year, true , tk, vehRevisions, settings);
                    RevisionData = new AttributeData(scen, year, false, tk, vehRevisions, settings);
                }
            }

            public int         ScenarioIndex    { get; }
            public string      ScenarioName     { get; }
            public int         ModelYear        { get; }
            public string      Manufacturer     { get; }
            public int         Code             { get; }
            public string      ComponentVersion { get; }
            public string      ComponentType    { get; }
            public string      DesignState      { get; }
            public int         LeaderCode       { get; }
            public double      LeaderSales      { get; }
            public double      LeaderMsrp       { get; }
            public bool        HasVehicles      { get; }
            public AttributeData BaselineData  { get; }
            public AttributeData RevisionData  { get; }
        }

        /// <summary>
        /// Sales-weighted averages over a set of vehicles, taken from either their baseline info or
        /// their current revision.
        /// </summary>
        [Serializable]
        private class AttributeData
        {
            public AttributeData(ModelSettings.Scenario scen, int year, bool useBaselineInfo, TechKey128 componentLevelTechs, List<IVehicleRevision> vehRevisions, ModelSettings.ModelingSettings settings)
            {
                IsBaselineInfo = useBaselineInfo;

                foreach (IVehicleRevision vehRevision in vehRevisions)
                {
                    IVehicleInfo vehInfo = AsVehicleInfo(vehRevision);
                    double regCost = useBaselineInfo ? 0.0 : vehRevision.ComplianceCosts.RegCost;

                    // Each attribute is accumulated as a sales-weighted sum and divided by total
                    // sales once the loop ends.
                    Sales          += vehInfo.Sales;
                    AvgMsrp        += vehInfo.Sales * (vehInfo.Msrp + regCost);
                    AvgCurbWeight  += vehInfo.Sales * vehInfo.CurbWeight;
                    AvgTestWeight  += vehInfo.Sales * vehInfo.GetTestWeight(0);
                    AvgGvwr        += vehInfo.Sales * vehInfo.GVWR;
                    AvgGcwr        += vehInfo.Sales * vehInfo.GCWR;
                    AvgFootprint   += vehInfo.Sales * vehInfo.Footprint;

                    double stdFE = Standards.GetAverageVehicleFERating(scen, year, vehInfo, settings, false, true);
                    double cmplFE = Standards.GetAverageVehicleFERating(scen, year, vehInfo, settings, true, true);

                    // FE is averaged harmonically: sales/FE is summed, and the total is later
                    // divided into Sales. Example: 100 sales at 20 and 100 at 40 give 5 + 2.5 =
                    // 7.5, and 200 / 7.5 ≈ 26.67 rather than the arithmetic mean of 30.
                    AvgRatedFE      += vehInfo.Sales / stdFE;
                    AvgComplianceFE += vehInfo.Sales / cmplFE;
                }

                // When HasSales is false the accumulated values are left unchanged, and
                // TechKeyString stays null.
                if (HasSales)
                {
                    AvgMsrp        /= Sales;
                    AvgCurbWeight  /= Sales;
                    AvgTestWeight  /= Sales;
                    AvgGvwr        /= Sales;
                    AvgGcwr        /= Sales;
                    AvgFootprint   /= Sales;
                    AvgRatedFE       = Sales / AvgRatedFE;
                    AvgComplianceFE  = Sales / AvgComplianceFE;

                    TechKeyString = CalcTechKeyString(vehRevisions, componentLevelTechs);
                }
            }

            public bool   IsBaselineInfo { get; }
            public bool   HasSales       => Sales > 0.0;

            public double Sales           { get; }
            public double AvgMsrp         { get; }
            public double AvgCurbWeight   { get; }
            public double AvgTestWeight   { get; }
            public double AvgGvwr         { get; }
            public double AvgGcwr         { get; }
            public double AvgFootprint    { get; }
            public double AvgRatedFE      { get; }
            public double AvgComplianceFE { get; }

            public string TechKeyString   { get; }

            /// <summary>
            /// The single point that chooses the data source, shared by the attribute loop and
            /// CalcTechKeyString.
            /// </summary>
            private IVehicleInfo AsVehicleInfo(IVehicleRevision vehRevision) =>
                IsBaselineInfo ? (IVehicleInfo)vehRevision.BaselineInfo :
                                 vehRevision;

            /// <summary>
            /// Each vehicle's tech key is masked with the component techs, written with ';'
            /// separators and wrapped in braces. Duplicates are then removed.
            /// </summary>
            private string CalcTechKeyString(List<IVehicleRevision> vehRevisions, TechKey128 componentLevelTechs)
            {
                List<string> techKeyStrings =
                    vehRevisions.ConvertAll(vehRevision =>
                        {
                            IVehicleInfo vehInfo = AsVehicleInfo(vehRevision);

                            string key = TechnologyIndexes.KeyToString(vehInfo.TechKey & componentLevelTechs, ';');
                            return $"{{{key}}}";
                        })
                    .Distinct().ToList();

                // Only called when HasSales is true, so the list has at least one entry. One
                // distinct key is shown without braces, such as "X;Y". Several are joined with
                // their braces kept, such as "{X;Y}, {X}".
                return techKeyStrings.Count != 1
                     ? string.Join(", ", techKeyStrings)
                     : techKeyStrings[0].Substring(1, techKeyStrings[0].Length - 2);
            }
        }
    }
}
