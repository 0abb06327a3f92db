/*
 * Computes the car and truck split of new-vehicle sales for one scenario year from a logistic
 * regression over car-minus-truck differences in fuel efficiency, horsepower, power-to-weight and
 * curb weight, plus gasoline price, income per capita, a recession flag and a time trend. A linear
 * bound from the settings then sets a floor under the car share, and every term is written to a
 * per-scenario debug log before the shares are returned.
 */
using System;
using System.Linq;
using Garvirel.Cafe.Generic;
using Garvirel.Cafe.Logging;
using Garvirel.Cafe.MarketData.Design;
using Garvirel.Cafe.ModelSettings;

namespace Garvirel.Cafe.DfsSrModels.DfsModels
{
    [Serializable]
    public class ExperimentalDfsModel : DfsModelBase
    {
        /// <summary>
        /// The scenario index fills the placeholder, so each scenario writes its own log file.
        /// </summary>
        private static readonly string DebugLogFileName = "dfs_sn{0}.txt";
        /// <summary>
        /// Fifteen columns, filled by position from the fifteen values passed to WriteDebugLog.
        /// </summary>
        private static readonly string[] DebugLogFileHeaders = new[] { "Scenario", "Iteration", "Year", "FE_Diff",
            "Price", "RdpiPerCapita", "HpCwDiff", "HpDiff", "CwDiff", "Recession",
            "Share", "ExpShare", "CarShare", "BoundCarShare", "FinalCarShare" };

        public ExperimentalDfsModel(IIndustry data, ModelingSettings settings, ILogger logWriter)
            : base(data, settings, logWriter) { }

        public override AggregationMode PreferredAggregationMode
        {
            get { return AggregationMode.ByRegulatoryClass; }
        }

        public override int NumberOfLaggedYears
        {
            get { return 0; }
        }

        protected override FleetTypeValue CalcNewFleetSharesInternal(Scenario scen, int iteration, int year,
            AnnualValue<ForecastFleet> baseFleet, AnnualValue<ForecastFleet> scenFleet)
        {
            ForecastFleet fleetOutput = scenFleet[year];
            ForecastFleetData car = fleetOutput.CarForecastData;
            ForecastFleetData truck = fleetOutput.TruckForecastData;
            Parameters param = Settings.Parameters;
            // Coefficient layout: c[0] is the intercept, c[1] to c[7] weight the terms below in
            // order, c[8] holds the first year and c[9] the trend weight, so at least ten entries
            // are needed.
            double[] c = param.DfsModelValues.DfsCoefficients;

            // Fuel efficiency
            double diffFE = car.AverageRatedFE - truck.AverageRatedFE;
            // Gasoline prices
            double price = param.FuelPrices.GetFuelPrice(FuelType.Gasoline, year);
            // Real disposable personal income per capita
            double rdpiPc = param.EconomicValues.MacroParameters.GetRdpiPerCapita(year);
            // Difference in horsepower-to-curb weight ratios
            double diffHpCw = car.VehiclePower / (car.CurbWeight / 1000d) - truck.VehiclePower / (truck.CurbWeight / 1000d);
            // Difference in horsepower
            double diffHp = car.VehiclePower - truck.VehiclePower;
            // Difference in curb weight
            double diffCw = (car.CurbWeight - truck.CurbWeight) / 1000d;
            // Dummy variable for domestic recessions
            int recession = year == 2009 || year == 2010 ? 1 : 0;
            // The trend counts the first year as 1: with iFirstCar 2000, year 2010 gives 11.
            int iFirstCar = (int)c[8];

            double exp = c[0] + c[1] * diffFE + c[2] * price + c[3] * rdpiPc + c[4] * diffHpCw +
                c[5] * diffHp + c[6] * diffCw + c[7] * recession + c[9] * (year - iFirstCar + 1);

            // The logistic maps any exponent into (0, 1): exp 0 gives e 1 and a share of 0.5.
            double e = Math.Exp(exp);
            // Expected car share
            double share = e / (1 + e);
            // Bounded expected car share
            double boundedShare = CalcBoundedCarShare(year);
            // Final car market share
            double carShare = Math.Max(share, boundedShare);
            // The bounded share acts only as a floor, e.g. share 0.40 with bound 0.45 gives 0.45;
            // the truck share takes the remainder.
            double truckShare = 1 - carShare;

            // Write result to debug log file
            WriteDebugLog(scen.Index, iteration, year, diffFE, price, rdpiPc,
                diffHpCw, diffHp, diffCw, recession,
                exp, e, share, boundedShare, carShare);

            return new FleetTypeValue(carShare, truckShare, 1d);
        }

        private double CalcBoundedCarShare(int year)
        {
            // share = coeff4 * year + coeff3
            double[] c = Settings.Parameters.DfsModelValues.BoundingCoefficients;
            // Before this year the bound is 0, so Max keeps the logistic share; from then on,
            // coeff4 0.01 and coeff3 -19.7 give 0.55 in 2025.
            int boundedYear = (int)c[0];
            double coeff3 = c[1];
            double coeff4 = c[2];
            return year < boundedYear ? 0 : coeff4 * year + coeff3;
        }

        private void WriteDebugLog(params object[] values)
        {
            // The first value must be a boxed int, or the cast throws.
            int iSc = (int)values[0];
            var log = LogWriter.GetDebugLog(string.Format(DebugLogFileName, iSc), DebugLogFileHeaders, true);
            // No log is written when GetDebugLog returns null.
            if (log != null)
                log.WriteValues(values);
        }
    }
}
