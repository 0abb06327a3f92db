/*
 * Produces consumer-cost report rows for one model year. For the undiscounted costs and then each
 * configured consumer discount rate, it writes one row per reported regulatory class. Each row has
 * a header, paybacks, sales, fifteen per-vehicle cost values and three cost/benefit subtotals. The
 * fifteen values are either absolute or incremental against the baseline scenario. InitDataObjects
 * must run before GetValues, since it sets _scenData and _baseData, which every append method
 * reads.
 */
using System;
using System.Collections.Generic;
using Garvirel.Cafe.EffectsData;
using Garvirel.Cafe.EffectsData.Collections;
using Garvirel.Cafe.ModelSettings;
using Garvirel.Cafe.Utils;

namespace Garvirel.Cafe.Reporting.Generators
{
    [Serializable]
    public class ConsumerCostsReportDataGenerator : ReportDataGenerator
    {
        /// <summary>
        /// Must match the length of the array built by GetArrayOfCosts, so zero-sales rows keep the
        /// same columns.
        /// </summary>
        private const int NumCostValues = 15;

        /// <summary>
        /// The cost collections for the current discount-rate pass. _baseData is only assigned for
        /// non-baseline scenarios, which are the only ones that read it.
        /// </summary>
        private ConsumerCostsCollection _scenData;
        private ConsumerCostsCollection _baseData;

        public ConsumerCostsReportDataGenerator(Scenario scen, ReportingData data, ModelingSettings settings)
            : base(scen, data, settings)
        {
        }

        protected override bool WriteYearTotals => false;

        /// <summary>
        /// year must be non-null. Nothing is produced when the scenario's aggregate effects or
        /// either cost collection is missing.
        /// </summary>
        protected override IEnumerator<object[]> GetYearEnumerator(int? year)
        {
            bool inclReclassified = Flags.HasReclassified();

            ModelingEffectsItem mei = Data.ScenarioEffectsData?[year.Value]?.GetAggregateEffects(inclReclassified);
            if (mei == null || mei.ConsumerCosts == null || mei.DiscConsumerCosts == null)
                yield break;

            // When reclassified data is excluded, the first two regulatory-class filter entries
            // are skipped.
            int rcStartIndex = inclReclassified  ? 0 : 2;
            bool[] reportRC = DataFilters.ReportRC;
            int drCount = Settings.Parameters.EconomicValues.ConsumerDiscRate.Length;

            // dr = -1 is the undiscounted pass; 0 to drCount-1 index DiscConsumerCosts. Example:
            // two discount rates give three passes, -1, 0 and 1, each writing every enabled
            // regulatory class.
            for (int dr = -1; dr < drCount; dr++)
            {
                InitDataObjects(year.Value, dr);

                for (int rcIndex = rcStartIndex; rcIndex < reportRC.Length; rcIndex++)
                    if (reportRC[rcIndex])
                        yield return GetValues(year, rcIndex);
            }
        }

        private void InitDataObjects(int year, int dr)
        {
            bool inclReclassified = Flags.HasReclassified();

            ModelingEffectsItem mei = Data.ScenarioEffectsData[year].GetAggregateEffects(inclReclassified);
            _scenData = dr == -1 ? mei.ConsumerCosts : mei.DiscConsumerCosts[dr];

            // A baseline scenario never reads _baseData, because both AppendSalesAndCostAverages
            // and AppendSubtotals take their baseline branch.
            if (!Scenario.IsBaseline)
            {
                mei = Data.BaselineEffectsData[year].GetAggregateEffects(inclReclassified);
                _baseData = dr == -1 ? mei.ConsumerCosts : mei.DiscConsumerCosts[dr];
            }
        }

        private object[] GetValues(int? year, int rcIndex)
        {
            ClearBuffer();

            RegulatoryClass regClass = DataFilters.RCFilters[rcIndex];

            AppendHeader(year, rcIndex);
            AppendPaybacks(year, regClass);
            AppendSalesAndCostAverages(regClass);
            AppendSubtotals(regClass);

            return GetBuffer();
        }

        private void AppendHeader(int? year, int rcIndex)
        {
            AppendBuffer(Scenario.Index);
            AppendBuffer(Scenario.Description.GetTitleCase());
            // A null year labels the row "TOTAL"; AppendPaybacks leaves payback columns blank in
            // that case.
            AppendBuffer(year is null ? "TOTAL" : year.ToString());
            AppendBuffer(DataFilters.RCFilterNames[rcIndex]);
            AppendBuffer(_scenData.DiscountRate);
        }

        private void AppendPaybacks(int? year, RegulatoryClass regClass)
        {
            if (year is null)
            {
                AppendEmpty(2);
            }
            else
            {
                ConsumerCosts scenCosts = _scenData[regClass];

                GeneratorUtils.AppendRounded(this, scenCosts.Payback);
                GeneratorUtils.AppendRounded(this, scenCosts.PaybackTCO);
            }
        }

        private void AppendSalesAndCostAverages(RegulatoryClass regClass)
        {
            // Turns totals into per-vehicle values scaled by 1000 / Sales. Example: TechCosts 3
            // with Sales 2000 gives 3 × 1000 / 2000 = 1.5. With zero sales the factor is not
            // finite, so the callers check sales first.
            double[] GetArrayOfCosts(ConsumerCosts costs)
            {
                double conversionFactorToAverage = 1000.0 / costs.Sales;

                return new double[] 
                { 
                    conversionFactorToAverage * costs.NewSalesSurplus, 
                    conversionFactorToAverage * costs.TechCosts, 
                    conversionFactorToAverage * costs.RegCosts, 
                    conversionFactorToAverage * costs.TaxCredits, 
                    conversionFactorToAverage * costs.BatteryTaxCredits, 
                    conversionFactorToAverage * costs.MaintRepairCosts, 
                    conversionFactorToAverage * costs.OpportunityCost, 
                    conversionFactorToAverage * costs.OwnershipCosts.TaxesAndFees, 
                    conversionFactorToAverage * costs.OwnershipCosts.FinancingCosts, 
                    conversionFactorToAverage * costs.OwnershipCosts.InsuranceCosts, 
                    conversionFactorToAverage * costs.RetailFuelCosts, 
                    conversionFactorToAverage * costs.ReboundFuelCosts, 
                    conversionFactorToAverage * costs.DriveSurplus, 
                    conversionFactorToAverage * costs.ReallocatedVMTSurplus, 
                    conversionFactorToAverage * costs.RefuelSurplus 
                };
            }

            // Absolute values are written for the baseline scenario, or when incremental reporting
            // is not flagged; otherwise the baseline values are subtracted.
            bool isEngrBaseline = Scenario.IsBaseline || !Flags.HasIncremental();

            ConsumerCosts scenCosts = _scenData[regClass];
            ConsumerCosts baseCosts = isEngrBaseline ? scenCosts : _baseData[regClass];

            AppendBuffer(scenCosts.Sales);

            // If the scenario and the baseline have 0 sales, print 0 for each of the 15 values.
            if (scenCosts.Sales == 0.0 && baseCosts.Sales == 0.0)
            {
                AppendBuffer(0, NumCostValues);
                return;
            }

            double[] scenCostsArr = GetArrayOfCosts(scenCosts);

            // Print the data as is for the engineering baseline.
            if (isEngrBaseline || baseCosts.Sales == 0.0)
            {
                for (int i = 0; i < scenCostsArr.Length; i++)
                    GeneratorUtils.AppendRounded(this, scenCostsArr[i]);

                return;
            }

            // Otherwise, print the differences between the two scenarios for the incremental report.
            double[] baseCostsArr = GetArrayOfCosts(baseCosts);

            for (int i = 0; i < scenCostsArr.Length; i++)
            {
                // When the scenario has no sales but the baseline does, scenCostsArr came from
                // dividing by zero. Its values are replaced with 0, so the row shows the negated
                // baseline averages.
                double incrementalCost = (scenCosts.Sales == 0.0) ? 0.0 : scenCostsArr[i];
                GeneratorUtils.AppendRounded(this, incrementalCost - baseCostsArr[i]);
            }
        }

        private void AppendSubtotals(RegulatoryClass regClass)
        {
            // The baseline scenario has nothing to compare against, so all three subtotals are
            // written as "0".
            if (Scenario.IsBaseline)
            {
                AppendBuffer("0", 3);
            }
            else
            {
                ConsumerCosts scenCosts = _scenData[regClass];
                ConsumerCosts baseCosts = _baseData[regClass];

                // Subtotals are scaled by 1000 to match the cost columns. Example: costs 1.2 and
                // benefits 2.0 give 1200, 2000 and a net of 800.
                double avgCosts = scenCosts.GetAverageConsumerCosts(baseCosts, false);
                double avgBenefits = scenCosts.GetAverageConsumerBenefits(baseCosts, false);

                GeneratorUtils.AppendRounded(this, avgCosts * 1000.0);
                GeneratorUtils.AppendRounded(this, avgBenefits * 1000.0);
                GeneratorUtils.AppendRounded(this, (avgBenefits - avgCosts) * 1000.0);
            }
        }
    }
}
