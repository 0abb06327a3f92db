/*
 * Builds the rows of a compliance report in which reclassifiable vehicles are grouped under the
 * reclassified fleet class. For one year, GetYearEnumerator walks each manufacturer and then the
 * industry total. For each, it builds a ComplianceRfReportData for the scenario and, outside the
 * baseline, one for the baseline. It then yields one row per reporting class enabled in
 * DataFilters.ReportRC. Each row is filled into the base class buffer by a fixed chain of Append
 * steps: header, sales and hours, standard and CAFE values, credits, vehicle attributes, then cost
 * totals and averages or their increments over the baseline. ComplianceRfReportData does the
 * aggregation: it resets per-class accumulators, adds sales-weighted values per vehicle and per
 * manufacturer, then turns the reciprocal sums into sales-weighted harmonic means.
 */
using System;
using System.Collections.Generic;
using Garvirel.Cafe.Effects.Emissions;
using Garvirel.Cafe.Generic;
using Garvirel.Cafe.MarketData;
using Garvirel.Cafe.MarketData.BaselineInfo;
using Garvirel.Cafe.MarketData.Design;
using Garvirel.Cafe.ModelSettings;
using Garvirel.Cafe.Model;
using Garvirel.Cafe.Utils;

namespace Garvirel.Cafe.Reporting.Generators
{
    /// <summary>
    /// Report generator whose rows group every reclassifiable vehicle under
    /// RegulatoryClass.ReclassifiedFleet rather than its baseline regulatory class.
    /// </summary>
    [Serializable]
    public class ComplianceReclassifiedReportDataGenerator : ReportDataGenerator
    {
        /// <summary>
        /// Must equal the number of entries returned by GetArrayOfCosts. The zero-sales branch of
        /// AppendCostTotalsAndAverages pads the row with 2 * NumCostValues zeros instead of calling
        /// that method, so a mismatch would give rows of different widths.
        /// </summary>
        private const int NumCostValues = 15;
        /// <summary>
        /// Manufacturer indexes 0 to ManufacturerCount - 1, followed by the null entry described on
        /// GetYearEnumerator.
        /// </summary>
        private Range _mfrRange;
        /// <summary>
        /// Scenario data for the manufacturer or industry currently being enumerated. It is rebuilt
        /// by InitDataObjects and read by every Append step.
        /// </summary>
        private ComplianceRfReportData _scenData;
        /// <summary>
        /// Baseline counterpart of _scenData. It is only assigned when the scenario is not the
        /// baseline, and it is only read on that same condition.
        /// </summary>
        private ComplianceRfReportData _baseData;

        /// <summary>
        /// Marks the generator as reclassified and builds the manufacturer range once from the
        /// scenario's manufacturer count.
        /// </summary>
        public ComplianceReclassifiedReportDataGenerator(Scenario scen, ReportingData data, ModelingSettings settings)
            : base(scen, data, settings)
        {
            // The Reclassified flag is added to the flags that the base class set up, without
            // clearing them.
            Flags |= DataGeneratorFlags.Reclassified;
            _mfrRange = new Range(0, Data.ScenarioData.ManufacturerCount - 1, true);
        }

        /// <summary>
        /// Returning false tells the base generator not to write year-total rows for this report.
        /// </summary>
        protected override bool WriteYearTotals => false;

        /// <summary>
        /// Rows come out in manufacturer order, then reporting-class order. The range ends with a
        /// null mfr, which gives the industry TOTAL rows. year must not be null, because year.Value
        /// throws InvalidOperationException.
        /// </summary>
        protected override IEnumerator<object[]> GetYearEnumerator(int? year)
        {            
            // Indexed in parallel with RegClasses.RfReportingList and RfReportingNames, so rcIndex
            // selects the same class in the filter, the data and the header.
            bool[] reportRC = DataFilters.ReportRC;
            foreach (var mfr in _mfrRange)
            {
                // The data objects are built once per manufacturer and then shared by all of its
                // class rows. Because this is an iterator, they stay in place until the
                // enumeration moves to the next manufacturer.
                InitDataObjects(year.Value, mfr);

                // For each reg class , yield records for each year only for selection regclasses loaded.
                for (int rcIndex = 0; rcIndex < reportRC.Length; ++rcIndex)
                {
                    if (reportRC[rcIndex])
                        yield return GetValues(year, mfr, rcIndex);
                }
            }
        }

        /// <summary>
        /// Builds the aggregate for a single manufacturer when mfr has a value, or for the whole
        /// industry when mfr is null. It does the same for the baseline data whenever the scenario
        /// is not the baseline.
        /// </summary>
        private void InitDataObjects(int year, int? mfr)
        {
            var industryData = Data.ScenarioData;
            _scenData = mfr == null 
                ? new ComplianceRfReportData(Scenario, year, industryData, Settings)
                : new ComplianceRfReportData(Scenario, year, industryData.Manufacturers[mfr.Value], Settings);

            // A baseline scenario has no separate baseline to compare against, so its increments
            // are never computed and _baseData is not needed.
            if (!Scenario.IsBaseline)
            {
                var baselineData = Data.BaselineData;
                _baseData = mfr == null
                    ? new ComplianceRfReportData(Scenario, year, baselineData, Settings)
                    : new ComplianceRfReportData(Scenario, year, baselineData.Manufacturers[mfr.Value], Settings);
            }
        }

        /// <summary>
        /// Assembles one output row in a fixed column order. The order of the Append calls is the
        /// column layout of the report, so reordering them shifts every column after the change.
        /// </summary>
        private object[] GetValues(int? year, int? mfr, int rcIndex)
        {
            // The buffer is shared across rows, so it is cleared first to keep values from the
            // previous row out.
            ClearBuffer();
            var regClass = RegClasses.RfReportingList[rcIndex];

            AppendHeader(year, mfr, rcIndex);
            AppendSalesAndEmployment(regClass);            
            AppendCafeComplianceMetrics(year, regClass);
            AppendCafeCreditsAndAdjustments(year, mfr, regClass);
            AppendVehAttributes(year, regClass);
            AppendCostTotalsAndAverages(regClass);

            return GetBuffer();
        }

        /// <summary>
        /// Writes the five key columns. A null year or manufacturer is written as TOTAL.
        /// </summary>
        private void AppendHeader(int? year, int? mfr, int rcIndex)
        {
            AppendBuffer(Scenario.Index);
            AppendBuffer(Scenario.Description.GetTitleCase());
            AppendBuffer(year == null ? "TOTAL" : year.ToString());
            // The null test comes first because the industry aggregate sets Manufacturer to null.
            AppendBuffer(mfr == null ? "TOTAL" : _scenData.Manufacturer.ProperName);
            AppendBuffer(RegClasses.RfReportingNames[rcIndex]);
        }

        /// <summary>
        /// Writes the class sales, then the total, base and innovation hours, all from the
        /// aggregate built by AggregateCostsAndJobs.
        /// </summary>
        private void AppendSalesAndEmployment(RegulatoryClass regClass)
        {
            LaborHoursValue hours = _scenData.JobsValues.GetValue(regClass);
            AppendBuffer(_scenData.Sales[regClass]);
            GeneratorUtils.AppendCostValue(this, hours.TotalHours);
            GeneratorUtils.AppendCostValue(this, hours.BaseHours);
            GeneratorUtils.AppendCostValue(this, hours.InnovationHours);
        }

        /// <summary>
        /// Writes the sales-weighted PStandard, CAFE2Cycle and CAFERating values, each rounded to
        /// one decimal. For a null year it writes three empty cells to keep the column count.
        /// </summary>
        private void AppendCafeComplianceMetrics(int? year, RegulatoryClass regClass)
        {
            if (year == null)
            {
                // CAFE Compliance Metrics     
                AppendEmpty(3);
            }
            else
            {
                RFDouble sales = _scenData.Sales;
                var pStandard = _scenData.PStandard.CalcHarmonicMean(regClass, sales);
                var cafe2Cycle = _scenData.CAFE2Cycle.CalcHarmonicMean(regClass, sales);
                var cafeRating = _scenData.CAFERating.CalcHarmonicMean(regClass, sales);

                AppendBuffer(Math.Round(pStandard, 1));  //PStandard
                AppendBuffer(Math.Round(cafe2Cycle, 1));  //CAFE2Cycle
                AppendBuffer(Math.Round(cafeRating, 1));  //FERating
            }
        }

        /// <summary>
        /// Writes the AC efficiency, off-cycle and full-size pickup credits, rounded to three
        /// decimals. Industry total rows and null years get three empty cells instead, and
        /// AcLeakage is not written here.
        /// </summary>
        private void AppendCafeCreditsAndAdjustments(int? year, int? mfr, RegulatoryClass regClass)
        {
            if (year == null || mfr == null)
            {
                // CAFE Credits & Adjustments     
                AppendEmpty(3);
            }
            else
            {
                ComplianceRfReportData data = _scenData;
                RFDouble sales = data.Sales;
                // With no sales in the class, the three credit columns are filled with the text
                // "0" rather than being averaged.
                if (sales[regClass] == 0)
                {
                    AppendBuffer("0", 3);
                }
                else
                {
                    double acEfficiency = data.AcEfficiency.CalcArithmeticMean(regClass, sales);
                    double offCycle = data.OffCycle.CalcArithmeticMean(regClass, sales);
                    double credits = data.FSPCredits.CalcArithmeticMean(regClass, sales);

                    AppendBuffer(Math.Round(acEfficiency, 3)); //AC Efficiency
                    AppendBuffer(Math.Round(offCycle, 3)); //OffCycle
                    AppendBuffer(Math.Round(credits, 3)); //FSP Credits
                }
            }
        }
        
        /// <summary>
        /// Computes sales-weighted averages of curb weight, footprint and work factor over the
        /// vehicles that fall in the reporting class. Example: sales of 100 at 4000.4 and 300 at
        /// 5000.6 round to 4000 and 5001, giving (400000 + 1500300) / 400 = 4750.75.
        /// </summary>
        private void AppendVehAttributes(int? year, RegulatoryClass regClass)
        {
            if (year == null)
            {
                //Vehicle Attributes               
                AppendEmpty(3);
            }
            else
            {
                IReadOnlyList<IVehicle> vehs = _scenData.Vehicles;
                double sumSales = 0, sumWeight = 0, sumFootprint = 0, sumWork = 0;

                foreach (var veh in vehs)
                {
                    IVehicleRevision rev = veh.GetRevision(year);
                    double vehSales = rev.Sales;
                    // The same reclassification as in the aggregation is used, so the attributes
                    // cover the same vehicles as the sales and cost columns.
                    RegulatoryClass regClassOrReclass = GetRegClass(veh);
                    // Uses Contains rather than equality, so a reporting class can take in
                    // vehicles from each class it contains.
                    if (regClass.Contains(regClassOrReclass))
                    {
                        sumSales += vehSales;
                        // Curb weight is rounded to a whole number and footprint to one decimal
                        // before weighting, so the average is taken over the rounded values.
                        sumWeight += vehSales * Math.Round(rev.CurbWeight);
                        sumFootprint += vehSales * Math.Round(rev.Footprint, 1);
                        sumWork += vehSales * rev.GetWorkFactor();
                    }
                }
                //Checking for Zeros from possible divide by zero bugs.
                if (sumSales != 0)
                {
                    // When the matching vehicles all have zero sales, the sums stay at zero and
                    // zeros are written.
                    sumWeight /= sumSales; 
                    sumFootprint /= sumSales; 
                    sumWork /= sumSales; 
                }                
                
                GeneratorUtils.AppendWeightValue(this, sumWeight);
                GeneratorUtils.AppendFootprintValue(this, sumFootprint);
                // The work factor average is written with the weight formatter.
                GeneratorUtils.AppendWeightValue(this, sumWork);
            }
        }

        /// <summary>
        /// Writes NumCostValues cost totals followed by the same number of per-vehicle averages.
        /// When an incremental comparison applies, it writes the differences from the baseline
        /// instead. Example: a cost of 2,000,000 on 1000 sales against a baseline of 1,500,000 on
        /// 1000 sales gives 500,000 and 500.
        /// </summary>
        private void AppendCostTotalsAndAverages(RegulatoryClass regClass)
        {
            bool asBaseline = Scenario.IsBaseline;

            double sales = _scenData.Sales[regClass];
            // A baseline scenario compares with itself, so baseSales equals sales and _baseData is
            // never touched.
            double baseSales = asBaseline ? sales : _baseData.Sales[regClass];

            // Prevent empty rows
            if (sales == 0 && baseSales == 0)
            {
                // Zeros keep the row width: the cost totals plus the cost averages.
                AppendBuffer(0, 2 * NumCostValues);
            }
            else
            {
                // Write totals if this is baseline or there is no incremental column set or there is no baseline
                double[] costs = _scenData.GetArrayOfCosts(regClass);
                // Plain values are written for the baseline, when the flags ask for no increments,
                // or when there are no baseline sales to compare with.
                if (asBaseline || !Flags.HasIncremental() || baseSales == 0)
                {
                    for (int i = 0; i < costs.Length; ++i)
                    {
                        GeneratorUtils.AppendCostValue(this, costs[i]); // cost total
                    }
                    for (int i = 0; i < costs.Length; ++i)
                    {
                        // An average is the total divided by class sales. Zero sales with nonzero
                        // baseline sales can reach this point, and zero is written for that case.
                        double v = sales == 0 ? 0 : costs[i] / sales;
                        GeneratorUtils.AppendCostValue(this, v); // cost average
                    }
                }
                // Write incrementals
                else
                {
                    // Both arrays come from GetArrayOfCosts, so index i names the same cost in
                    // each.
                    double[] baseCosts = _baseData.GetArrayOfCosts(regClass);
                    for (int i = 0; i < costs.Length; ++i)
                    {
                        GeneratorUtils.AppendCostValue(this, costs[i] - baseCosts[i]); // incremental cost total
                    }
                    for (int i = 0; i < costs.Length; ++i)
                    {
                        double sv = sales == 0 ? 0 : costs[i] / sales;
                        // The increment of an average is the difference of the two averages, not
                        // the average of the cost differences, because scenario and baseline sales
                        // can differ.
                        double bv = baseSales == 0 ? 0 : baseCosts[i] / baseSales;
                        GeneratorUtils.AppendCostValue(this, sv - bv); // incremental cost average
                    }
                }
            }
        }

        /// <summary>
        /// Puts reclassifiable vehicles into ReclassifiedFleet and leaves every other vehicle in
        /// its baseline regulatory class. The sales, cost and attribute groupings all depend on
        /// this mapping.
        /// </summary>
        private static RegulatoryClass GetRegClass(IVehicle veh)
        {
            BaselineVehicle b = veh.BaselineInfo;
            return b.IsReclassifiable ? RegulatoryClass.ReclassifiedFleet : b.RegClass;
        }

        /// <summary>
        /// Per-class aggregate of sales, hours, compliance metrics, credits and costs for one
        /// manufacturer or for all manufacturers in one year. It is filled completely by its
        /// constructor.
        /// </summary>
        [Serializable]
        private sealed class ComplianceRfReportData
        {
            // Manufacturer sum
            public ComplianceRfReportData(Scenario scen, int year, IManufacturer mfr, ModelingSettings settings)
            {
                // This constructor builds the aggregate for a single manufacturer and finalizes it
                // at once.
                Industry = mfr.Industry;
                Manufacturer = mfr;
                Vehicles = mfr.Vehicles;
                Scenario = scen;
                Settings = settings;

                // ResetData must run first, because the Aggregate methods add into the containers
                // it creates.
                ResetData();
                AggregateComplianceMetrics(year, mfr);
                AggregateCostsAndJobs(year, mfr);
                // Finalizing turns the accumulated reciprocal sums into means, so it has to follow
                // every aggregation step.
                FinalizeComplianceMetrics();
            }

            // Industry sum
            public ComplianceRfReportData(Scenario scen, int year, IIndustry industry, ModelingSettings settings)
            {
                // This constructor builds the industry aggregate. AggregateIndustryData does the
                // reset and the finalizing itself.
                Industry = industry;
                Manufacturer = null;
                Vehicles = industry.Vehicles;
                Scenario = scen;
                Settings = settings;

                AggregateIndustryData(year, industry);
            }

            public Scenario Scenario { get; }

            public ModelingSettings Settings { get; }

            public IIndustry Industry { get; }

            public IManufacturer Manufacturer { get; }

            public IReadOnlyList<IVehicle> Vehicles { get; }

            /// <summary>
            /// Gets the sales of the regulatory classes of vehicles the manufacturer.
            /// </summary>
            public RFDouble Sales { get; private set; }

            /// <summary>
            /// Gets the hours devoted to work of the regulatory classes of vehicles of the manufacturer
            /// </summary>
            public RFValue<LaborHoursValue> JobsValues { get; private set; }

            /// <summary>
            /// Gets the phi-Standard weighted by sales of the regulatory classes of vehicles of the manufacturer.
            /// </summary>
            public RFDouble PStandard { get; private set; }

            /// <summary>
            /// Gets the CAFE-2Cycle weighted by sales of the regulatory classes of vehicles of the manufacturer.
            /// </summary>
            public RFDouble CAFE2Cycle { get; private set; }

            /// <summary>
            /// Gets the FE-Rating metric weighted by sales of the regulatory classes of vehicles of the manufacturer.
            /// </summary>
            public RFDouble CAFERating { get; private set; }

            /// <summary>
            /// Gets the a/c efficiency credit of the regulatory classes of vehicles of the manufacturer.
            /// </summary>
            public RFDouble AcEfficiency { get; private set; }

            /// <summary>
            /// Gets the a/c leakage credit of the regulatory classes of vehicles of the manufacturer.
            /// </summary>
            public RFDouble AcLeakage { get; private set; }

            /// <summary>
            /// Gets the off-cycle credit of the regulatory classes of vehicles of the manufacturer.
            /// </summary>
            public RFDouble OffCycle { get; private set; }

            /// <summary>
            /// Gets the f.s. pickup credit of the regulatory classes of vehicles of the manufacturer.
            /// </summary>
            public RFDouble FSPCredits { get; private set; }

            public RFValue<ComplianceCosts> ComplianceCosts { get; private set; }
            public RFValue<AuxiliaryHEVCosts> AuxiliaryCosts { get; private set; }

            /// <summary>
            /// Returns the cost totals for the class in a fixed order, compliance costs first and
            /// then auxiliary HEV costs. This order is the column order of both the totals and the
            /// averages. Its length has to match NumCostValues.
            /// </summary>
            public double[] GetArrayOfCosts(RegulatoryClass regClass)
            {
                var comCost = ComplianceCosts.GetValue(regClass);
                var auxCost = AuxiliaryCosts.GetValue(regClass);
                return new double[] {
                    comCost.ACEfficiencyCost,
                    comCost.ACLeakageCost,
                    comCost.OffCycleCost,
                    comCost.BatteryTechCost,
                    comCost.NonBatteryTechCost,
                    comCost.TotalTechCost,
                    comCost.RegCost,
                    comCost.MaintRepairCost,
                    auxCost.TaxCredit,
                    auxCost.BatteryTaxCredit,
                    auxCost.DeltaHevCost,
                    auxCost.DeltaTaxCredit,
                    auxCost.DeltaBatteryTaxCredit,
                    auxCost.DeltaConsumerWtp,
                    auxCost.TechBurden
                };
            }

            /// <summary>
            /// Resets the data once, adds every manufacturer into the same accumulators, and
            /// finalizes only once at the end. Finalizing per manufacturer would invert partial
            /// sums.
            /// </summary>
            private void AggregateIndustryData(int year, IIndustry industry)
            {
                ResetData();

                foreach (IManufacturer mfr in industry.Manufacturers)
                {
                    AggregateComplianceMetrics(year, mfr);
                    AggregateCostsAndJobs(year, mfr);
                }

                FinalizeComplianceMetrics();
            }

            /// <summary>
            /// Adds one manufacturer's sales, reciprocal-FE sums and credits into the per-class
            /// accumulators. Only vehicles with nonzero sales contribute, which avoids dividing by
            /// zero later.
            /// </summary>
            private void AggregateComplianceMetrics(int year, IManufacturer mfr)
            {
                // Caps the AC efficiency, AC leakage and off-cycle credits at the scenario limits.
                // The full-size pickup credit passes through uncapped.
                OffCycleValues GetOffCycleCredits(CreditsAndAdjustmentsInfo credits, OffCycleValues caps)
                {
                    return new OffCycleValues(
                        Math.Min(credits.ACEfficiency, caps.AcEfficiency),
                        Math.Min(credits.ACLeakage, caps.AcLeakage),
                        Math.Min(credits.OffCycleCredits, caps.OffCycle),
                        credits.FSPCredits);
                }

                ModelingSettings settings = Settings;
                Scenario scen = Scenario;
                RFDouble mfrSales = new RFDouble();
                //Values needed for legacy CAFE calculations
                RFDouble mfrPStandTv = new RFDouble();
                RFDouble mfrCAFE2CycleTv = new RFDouble();
                RFDouble mfrFERatingTv = new RFDouble();
                
                // Values needed for FE-Rating calculations
                RFDouble mfrAcEfficiencyCredits = new RFDouble();
                RFDouble mfrAcLeakageCredits = new RFDouble();
                RFDouble mfrOffCycleCredits = new RFDouble();
                RFDouble mfrFFVCredits = new RFDouble();
                RFDouble mfrFSPCredits = new RFDouble();
                RFDouble mfrFERatingDenTv = new RFDouble();

                foreach (IVehicle veh in mfr.Vehicles)
                {
                    // Accumulation uses the reclassified class, while the caps and credits below
                    // are looked up by the vehicle's own rev.RegClass.
                    RegulatoryClass vehClass = GetRegClass(veh);

                    IVehicleRevision rev = veh.GetRevision(year);
                    double vehSales = rev.Sales;

                    if (vehSales != 0)
                    {
                        double vehTarget = Standards.GetTarget(scen, year, rev, true);
                        // The fifth argument is true for the PStandard-style rating and false for
                        // the CAFE2Cycle rating. The other arguments are the same for both.
                        double vehPStandTv = Standards.GetAverageVehicleFERating(scen, year, rev, settings, true, true);
                        double vehCAFE2CycleTv = Standards.GetAverageVehicleFERating(scen, year, rev, settings, false, true);

                        mfrSales[vehClass] += vehSales;
                        // Accumulates Σ(sales / target), so after finalizing, PStandard = total sales
                        // / Σ(sales / target).
                        mfrPStandTv[vehClass] += vehSales / vehTarget;
                        // Like PStandard, this and the FE-rating sum hold Σ(sales / value), so
                        // that FinalizeComplianceMetrics can produce harmonic means.
                        mfrCAFE2CycleTv[vehClass] += vehSales / vehCAFE2CycleTv;
                        mfrFERatingTv[vehClass] += vehSales / vehPStandTv;

                        // FE-Rating Calculations
                        RegulatoryClass vehRc = rev.RegClass;
                        ScenarioInfo scenInfo = Scenario[vehRc, year];
                        // Battery-electric vehicles are capped with a separate set of off-cycle
                        // limits.
                        OffCycleValues caps = (rev.HevType == HEVType.BatteryElectric)
                            ? scenInfo.OffCycleCafeBevCaps
                            : scenInfo.OffCycleCafeCaps;
                        CreditsAndAdjustmentsInfo credits = mfr.CreditsAndAdjustments[vehRc, year];
                        OffCycleValues effectiveVehCredits = GetOffCycleCredits(credits, caps);

                        // The CO2 factor and every credit are multiplied by sales, so dividing by
                        // class sales below gives sales-weighted averages.
                        double co2factor = vehSales * scenInfo.CO2Factor;
                        double ffvcredit = vehSales * credits.FFVCredits;
                        double ofcredit = vehSales * effectiveVehCredits.OffCycle;
                        double acecredit = vehSales * effectiveVehCredits.AcEfficiency;
                        double lkacredit = vehSales * effectiveVehCredits.AcLeakage;
                        double fspcredit = vehSales * effectiveVehCredits.FullSizePickup;

                        mfrFERatingDenTv[vehClass] += co2factor;
                        mfrFFVCredits[vehClass] += ffvcredit;
                        mfrOffCycleCredits[vehClass] += ofcredit;
                        mfrAcEfficiencyCredits[vehClass] += acecredit;
                        mfrAcLeakageCredits[vehClass] += lkacredit;
                        mfrFSPCredits[vehClass] += fspcredit;
                    }
                }

                // Divides each credit sum by the manufacturer's class sales to get the average
                // credit. For an industry object, these per-manufacturer averages are added
                // together in OffCycle and the other credit properties.
                for (int i = 0; i < mfrSales.Items.Length; ++i)
                {
                    double sales = mfrSales.Items[i];
                    // Prevent 0/0 and 1/0
                    if (sales != 0)
                    {
                        // Our weighted values are (sales / SUM(sales/target))
                        // These are to prime the RedFleetAverage objects
                        Sales.Items[i] += sales;
                        mfrOffCycleCredits.Items[i] /= sales;
                        mfrAcEfficiencyCredits.Items[i] /= sales;
                        mfrAcLeakageCredits.Items[i] /= sales;
                        mfrFSPCredits.Items[i] /= sales;

                        //Accumulate final RF Values.
                        OffCycle.Items[i] += mfrOffCycleCredits.Items[i];
                        AcEfficiency.Items[i] += mfrAcEfficiencyCredits.Items[i];
                        AcLeakage.Items[i] += mfrAcLeakageCredits.Items[i];
                        FSPCredits.Items[i] += mfrFSPCredits.Items[i];

                        // Legacy CAFE
                        mfrFERatingTv.Items[i] = Math.Max(0, mfrFERatingTv.Items[i]);

                        // RedFleet Averages are actually 1/(Weighted Average)
                        PStandard.Items[i] += Math.Max(0, mfrPStandTv.Items[i]);
                        CAFE2Cycle.Items[i] += Math.Max(0, mfrCAFE2CycleTv.Items[i]);


                        // FE-Rating Calculations
                        double ffvadd = mfrFERatingDenTv.Items[i] / sales;
                        double credit = mfrFFVCredits.Items[i] / sales;
                        double combfe = mfrFERatingTv.Items[i];
                        double creddn = mfrOffCycleCredits.Items[i] + mfrAcEfficiencyCredits.Items[i] + 
                            mfrAcLeakageCredits.Items[i] + mfrFSPCredits.Items[i];

                        // Adds sales divided by the manufacturer's adjusted FE rating. Example
                        // with sales 1000 and combfe 25 (rating 40), credit 0, ffvadd 8000 and
                        // creddn 10: 8000/40 = 200, 200 - 10 = 190, 8000/190 ≈ 42.1, and 1000/42.1
                        // ≈ 23.75. Finalizing gives 1000/23.75 ≈ 42.1.
                        CAFERating.Items[i] += sales / (ffvadd / ((ffvadd / (sales / combfe + credit)) - creddn));
                    }
                }
            }

            /// <summary>
            /// Inverts each accumulated Σ(sales/value) into sales / Σ, a sales-weighted harmonic
            /// mean. Example: sales of 100 at 30 and 300 at 40 give 400 / (3.333 + 7.5) ≈ 36.92.
            /// Classes with no sales are left as they are.
            /// </summary>
            private void FinalizeComplianceMetrics()
            {
                for (var i = 0; i < Sales.Items.Length; i++)
                {
                    double sales = Sales.Items[i];
                    if (sales != 0)
                    {
                        PStandard.Items[i] = sales / PStandard.Items[i];
                        CAFE2Cycle.Items[i] = sales / CAFE2Cycle.Items[i];
                        CAFERating.Items[i] = sales / CAFERating.Items[i];
                    }
                }
            }

            /// <summary>
            /// Adds sales times the per-vehicle cost into each class total, and appends the
            /// vehicle's labor hours. Unlike the metrics, it does not skip vehicles with zero
            /// sales, but their cost terms come out as zero.
            /// </summary>
            private void AggregateCostsAndJobs(int year, IManufacturer mfr)
            {
                double hoursPerYear = Settings.Parameters.EmploymentValues.AnnualLaborHours;

                // Add in data from each veh
                foreach (IVehicle veh in mfr.Vehicles)
                {
                    RegulatoryClass regClass = GetRegClass(veh);
                    IVehicleRevision rev = veh.GetRevision(year);
                    double sales = rev.Sales;


                    // Costs
                    ComplianceCosts c1 = rev.ComplianceCosts;
                    ComplianceCosts c2 = ComplianceCosts[regClass];
                    c2.ACEfficiencyCost += sales * c1.ACEfficiencyCost;
                    c2.ACLeakageCost += sales * c1.ACLeakageCost;
                    c2.OffCycleCost += sales * c1.OffCycleCost;
                    c2.BatteryTechCost += sales * c1.BatteryTechCost;
                    c2.NonBatteryTechCost += sales * c1.NonBatteryTechCost;
                    c2.InnovativeTechCost += sales * c1.InnovativeTechCost;
                    c2.RegCost += sales * c1.RegCost;
                    c2.MaintRepairCost += sales * c1.MaintRepairCost;

                    AuxiliaryHEVCosts a1 = rev.AuxiliaryHevCosts;
                    AuxiliaryHEVCosts a2 = AuxiliaryCosts[regClass];
                    a2.TaxCredit += sales * a1.TaxCredit;
                    a2.BatteryTaxCredit += sales * a1.BatteryTaxCredit;
                    a2.DeltaHevCost += sales * a1.DeltaHevCost;
                    a2.DeltaTaxCredit += sales * a1.DeltaTaxCredit;
                    a2.DeltaBatteryTaxCredit += sales * a1.DeltaBatteryTaxCredit;
                    a2.DeltaConsumerWtp += sales * a1.DeltaConsumerWtp;
                    a2.TechBurden += sales * a1.TechBurden;

                    // Also loop through the second group item that gives your productivity (hrs worked) levels
                    LaborHoursValue h1 = JobsValues[regClass];
                    LaborHoursValue h2 = veh.CalcLaborHours(year, Settings);
                    // Base and innovation hours are divided by the annual labor hours setting. For
                    // example, 4000 hours over a 2000-hour year is counted as 2.
                    h2.BaseHours /= hoursPerYear;
                    h2.InnovationHours /= hoursPerYear;
                    h1.Append(h2);
                }
            }

            /// <summary>
            /// Creates fresh, empty per-class containers. The RFValue factories supply a new
            /// default entry for each class. This must run before any aggregation, because the
            /// properties are not set until it does.
            /// </summary>
            private void ResetData()
            {
                Sales = new RFDouble();
                JobsValues = new RFValue<LaborHoursValue>(() => new LaborHoursValue());
                PStandard = new RFDouble();
                CAFE2Cycle = new RFDouble();
                CAFERating = new RFDouble();
                AcEfficiency = new RFDouble();
                AcLeakage = new RFDouble();
                OffCycle = new RFDouble();
                FSPCredits = new RFDouble();
                ComplianceCosts = new RFValue<ComplianceCosts>(() => new ComplianceCosts());
                AuxiliaryCosts = new RFValue<AuxiliaryHEVCosts>(() => new AuxiliaryHEVCosts());
            }
        }
    }
}
