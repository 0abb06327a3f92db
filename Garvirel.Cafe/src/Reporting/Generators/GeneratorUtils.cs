/*
 * Static extension helpers that turn a vehicle revision or product into report text (regulatory
 * class, fuel, engine type, transmission, redesign or refresh label) and write rounded numbers to
 * a ReportDataGenerator. Every numeric append goes through AppendRoundedHelper, which rounds with
 * Math.Round and then formats the result. The digits and format strings come from the static
 * Precision property, which SetLowPrecisionMode and SetDefaultPrecisionMode switch between two
 * preset tables. Precision is process-wide, so the mode must be set before a report is generated,
 * and a switch affects every later append from any caller.
 */
using System;
using System.Linq;
using Garvirel.Cafe.TechKeys;
using Garvirel.Cafe.MarketData.Design;

namespace Garvirel.Cafe.Reporting.Generators
{
    [Serializable]
    internal static class GeneratorUtils
    {
        /// <summary>
        /// Properly returns regulatory class accounting for reclassified fleet
        /// </summary>
        /// <returns></returns>
        public static RegulatoryClass GetVehicleRegClass(this IVehicleRevision veh, bool useReclassifiedBinning)
        {
            // The vehicle's own class is kept unless the caller asks for reclassified binning and
            // the baseline marks the vehicle as reclassifiable.
            if (!useReclassifiedBinning || !veh.BaselineInfo.IsReclassifiable)
                return veh.RegClass;
            return RegulatoryClass.ReclassifiedFleet;
        }

        /// <summary>
        /// These two arrays are parallel: GetVehicleEngineFuel reads indexes 0, 1 and 2 from
        /// whichever one is chosen, so their order must stay the same.
        /// </summary>
        static readonly string[] EngineFuelAcronyms = new string[] { "G", "D", "CNG" };
        static readonly string[] EngineFuelNames = new string[] { "Gasoline", "Diesel", "CNG" };

        public static string GetVehicleEngineFuel(this IVehicleRevision vehRevision, bool acronym)
        {
            var res = acronym ? EngineFuelAcronyms : EngineFuelNames;
            var fuel = vehRevision.FuelType;

            // The checks run in order and the first match wins, so a fuel type that contains both
            // gasoline and diesel reports gasoline. If none match, the result is an empty string.
            if (fuel.Contains(FuelType.Gasoline))
                return res[0];

            if (fuel.Contains(FuelType.Diesel))
                return res[1];

            if (fuel.Contains(FuelType.CNG))
                return res[2];

            return string.Empty;
        }


        public static string GetVehicleEngineType(this IVehicleRevision vehRevision, bool acronym)
        {
            var tk = vehRevision.TechKey;

            // Any one of these eleven technology flags makes the engine count as turbo.
            bool isTurbo =
                tk[TechnologyIndexes.TURBO0] ||
                tk[TechnologyIndexes.TURBOE] ||
                tk[TechnologyIndexes.TURBOD] ||
                tk[TechnologyIndexes.TURBO1] ||
                tk[TechnologyIndexes.TURBO2] ||
                tk[TechnologyIndexes.VCR] ||
                tk[TechnologyIndexes.VTG] ||
                tk[TechnologyIndexes.VTGE] ||
                tk[TechnologyIndexes.TURBOAD] ||
                tk[TechnologyIndexes.ADSL] ||
                tk[TechnologyIndexes.DSLI];

            if (isTurbo)
                return acronym ? "T" : "Turbo";

            // "NA" is returned for both the acronym form and the full form.
            return "NA";
        }


        public static string GetVehicleTransmissionType(this IVehicleRevision vehRevision)
        {
            var tk = vehRevision.TechKey;

            // The checks are ordered and the first set flag decides, so a key with both CVT and
            // AT6 yields "CVT". A key with none of these flags gives "N/A".
            if (tk[TechnologyIndexes.CVTL2] || tk[TechnologyIndexes.CVT])
                return "CVT";

            if (tk[TechnologyIndexes.DCT8])
                return "S8";

            if (tk[TechnologyIndexes.DCT6])
                return "S6";

            if (tk[TechnologyIndexes.AT10L3] || tk[TechnologyIndexes.AT10L2])
                return "A10";

            if (tk[TechnologyIndexes.AT9L2])
                return "A9";

            if (tk[TechnologyIndexes.AT8L3] || tk[TechnologyIndexes.AT8L2] || tk[TechnologyIndexes.AT8])
                return "A8";

            if (tk[TechnologyIndexes.AT7L2])
                return "A7";

            if (tk[TechnologyIndexes.AT6])
                return "A6";

            if (tk[TechnologyIndexes.AT5])
                return "A5";

            return "N/A";
        }

        public static string GetRedesignRefreshString(this IOEMProduct product, int year)
        {
            if (product != null)
            {
                // Redesign is tested before refresh, so a year that is both is labelled "At
                // Redesign". A null product gives an empty string.
                if (product.IsAtRedesign(year))
                    return "At Redesign";
                if (product.IsAtRefresh(year))
                    return "At Refresh";
            }

            return string.Empty;
        }

        /// <summary>
        /// The digits fields are passed to Math.Round and the format fields to ToString. Weights
        /// and footprint have no format, so they use the default ToString output.
        /// </summary>
        public class NumericPrecision
        {
            public int DefaultDigits;
            public string DefaultFormat;

            public int CostDigits;
            public string CostFormat;

            public int VehRatingsDigits;
            public string VehRatingsFormat;

            public int WeightsDigits;

            public int FootprintDigits;
        }

        /// <summary>
        /// Example for cost: 12.34567 rounds to 12.35 and prints as "12.35". With 12.5, the "0.##"
        /// format drops trailing zeros and gives "12.5".
        /// </summary>
        static readonly NumericPrecision LowPrecision = new NumericPrecision
        {
            DefaultDigits = 4,
            DefaultFormat = "0.####",
            CostDigits = 2,
            CostFormat = "0.##",
            VehRatingsDigits = 4,
            VehRatingsFormat = "0.0###",
            WeightsDigits = 0,
            FootprintDigits = 1
        };

        static readonly NumericPrecision DefaultPrecision = new NumericPrecision
        {
            DefaultDigits = 8,
            DefaultFormat = "0.########",
            CostDigits = 4,
            CostFormat = "0.####",
            VehRatingsDigits = 4,
            VehRatingsFormat = "0.0###",
            WeightsDigits = 0,
            FootprintDigits = 1
        };

        public static NumericPrecision Precision { get; private set; } = DefaultPrecision;

        public static void SetLowPrecisionMode()
        {
            Precision = LowPrecision;
        }

        public static void SetDefaultPrecisionMode()
        {
            Precision = DefaultPrecision;
        }

        public static void AppendRounded(this ReportDataGenerator generator, double value)
        {
            AppendRoundedHelper(generator, value, Precision.DefaultDigits, Precision.DefaultFormat);
        }

        public static void AppendCostValue(this ReportDataGenerator generator, double value)
        {
            AppendRoundedHelper(generator, value, Precision.CostDigits, Precision.CostFormat);
        }

        public static void AppendWeightValue(this ReportDataGenerator generator, double value)
        {
            // Weights round to zero digits using Math.Round's default to-even rule, so 2.5 becomes
            // "2" and 1234.6 becomes "1235".
            AppendRoundedHelper(generator, value, Precision.WeightsDigits);
        }

        public static void AppendFootprintValue(this ReportDataGenerator generator, double value)
        {
            AppendRoundedHelper(generator, value, Precision.FootprintDigits);
        }

        public static void AppendVehRating(this ReportDataGenerator generator, double value)
        {
            AppendRoundedHelper(generator, value, Precision.VehRatingsDigits, Precision.VehRatingsFormat);
        }

        public static void AppendVehRatings(this ReportDataGenerator generator, FuelValue rating, double averageRating, FuelValue fuelShare, bool appendFuelInfo)
        {
            var digits = Precision.VehRatingsDigits;
            var format = Precision.VehRatingsFormat;
            AppendRoundedHelper(generator, rating.PrimaryValue, digits, format);

            // The second column shows electricity when that share is nonzero and only otherwise
            // E85. A single-fuel vehicle, or a multi-fuel one with neither share, gets an empty
            // cell so later columns keep their position.
            if (fuelShare.IsMultiFuel)
            {
                if (fuelShare.Electricity != 0)
                    AppendRoundedHelper(generator, rating.Electricity, digits, format);
                else
                    if (fuelShare.Ethanol85 != 0)
                    AppendRoundedHelper(generator, rating.Ethanol85, digits, format);
                    else
                        generator.AppendEmpty(1);
            }
            else
                generator.AppendEmpty(1);

            // The third column is the average rating. It is written after the primary value and
            // the electricity-or-E85 cell.
            AppendRoundedHelper(generator, averageRating, digits, format);


            // When requested, two more columns follow: the fuel-type acronym, then the fuel shares
            // formatted with the ratings format.
            if (appendFuelInfo)
            {
                generator.AppendBuffer(fuelShare.FuelType.ToAcronymString(false));
                generator.AppendBuffer(fuelShare.ToString(format, true, true));
            }
        }

        public static void AppendArrayOfValues(this ReportDataGenerator generator, double[] scenValues, double[] baseValues)
        {
            // When baseValues is given, scenValues is overwritten in place with the differences,
            // so the caller's array is changed. baseValues must be at least as long as scenValues.
            if (baseValues != null)
                for (int i = 0; i < scenValues.Length; i++)
                    scenValues[i] -= baseValues[i];

            // Each value uses the default digits and format. An empty array appends nothing.
            for (int i = 0; i < scenValues.Length; i++)
                generator.AppendRounded(scenValues[i]);
        }

        private static void AppendRoundedHelper(this ReportDataGenerator generator, double value, int digits, string numberFormat = null)
        {
            // ToString uses the current culture. With the ratings format "0.0###", 3 prints as
            // "3.0" and 1.23456 prints as "1.2346".
            var roundedValue = Math.Round(value, digits).ToString(numberFormat);
            generator.AppendBuffer(roundedValue);
        }
    }
}
