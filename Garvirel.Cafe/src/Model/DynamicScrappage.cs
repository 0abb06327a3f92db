/*
 * Projects, for each vehicle segment, how many vehicles of each age from 0 to 39 survive in each
 * calendar year from the first model year through the last effects year plus 40. All of the work
 * runs in the constructor: InitializeData reads the compliance model's data and settings, and then
 * ProjectSurvivingFleet builds one 40-age array per segment for each calendar year. The first year
 * takes its older ages from historic fleet data. Each later year ages the previous array by one
 * year with a scrappage ratio from CalculateNextFleet and puts that year's new vehicles at age 0.
 * The public getters index the stored years by calendar year minus the first year.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garvirel.Cafe.Data;
using Garvirel.Cafe.Generic;
using Garvirel.Cafe.Model;
using Garvirel.Cafe.Settings;
using Garvirel.Cafe.Utils;

namespace Garvirel.Cafe.Model
{
    [Serializable]
    public class DynamicScrappage
    {
        /// <summary>
        /// One age slot of one segment's fleet: its model year, its starting and surviving counts,
        /// the logits of its last three scrappage ratios, and sales-weighted averages of its
        /// characteristics.
        /// </summary>
        private struct FleetData
        {
            public int ModelYear;
            public double InitialFleet;
            public double Fleet;
            public double LagScrappage;
            public double Lag2Scrappage;
            public double Lag3Scrappage;
            /// <summary>
            /// Fraction of Fleet counted as passenger cars; PCFleet and LTFleet use it to split the
            /// fleet into two parts that together equal Fleet.
            /// </summary>
            public double PCShare;
            public FuelValue FuelEconomy;
            public FuelValue FuelShare;
            // Character:
            public double Horsepower;
            public double CurbWeight;
            // Price:
            public double VehPrice;

            public FleetData(int modelYear, double initialFleet, double fleet, double lag, double lag2, double lag3, double pcShare, FuelValue fe, FuelValue fs, double hp, double cw, double vehPrice)
            {
                ModelYear = modelYear;
                InitialFleet = initialFleet;
                Fleet = fleet;
                LagScrappage = lag;
                Lag2Scrappage = lag2;
                Lag3Scrappage = lag3;
                PCShare = pcShare;
                FuelEconomy = fe;
                FuelShare = fs;
                // Character:
                Horsepower = hp;
                CurbWeight = cw;
                // Price:
                VehPrice = vehPrice;
            }
            public double PCFleet => Fleet * PCShare;
            public double LTFleet => Fleet * (1 - PCShare);
        }

        /// <summary>
        /// Ages run from 0 to MaxAge, giving the 40-slot arrays used throughout; vehicles already
        /// at age 39 are not carried into the next year.
        /// </summary>
        private const int MaxAge = 39;

        private ICompliance _complianceModel;
        private Scenario _scen;
        private Industry[] _modelData;
        private ModelingSettings _settings;
        private Parameters _parameters;
        private DynamicScrappageModelValues _scrapValues;
        // Time span:
        private int _minCY;
        private int _maxCY;
        // Compliance year span:
        private int _minComplianceYear;
        private int _maxComplianceYear;
        // Fleet data:
        private List<VSValue<FleetData[]>> _fleetData;

        public DynamicScrappage(ICompliance complianceModel, Scenario scen)
        {
            _complianceModel = complianceModel;
            _scen = scen;

            InitializeData();
            ProjectSurvivingFleet();
        }

        private void InitializeData()
        {
            _modelData = _complianceModel.GetData(_scen);
            _settings = _complianceModel.Settings;
            _parameters = _settings.Parameters;
            _scrapValues = _parameters.ScrappageModelValues;
            // ---
            _minCY = _complianceModel.MinYear;
            // The span reaches 40 years past the last effects year so that a model year sold in
            // that year can be followed through all 40 ages; for example, an effects year of 2050
            // gives a last calendar year of 2090.
            _maxCY = _complianceModel.MaxEffectsYear + MaxAge + 1;
            _minComplianceYear = _complianceModel.MinYear;
            _maxComplianceYear = _complianceModel.MaxYear;
            _fleetData = new List<VSValue<FleetData[]>>();
        }

        private void ProjectSurvivingFleet()
        {
            VSValue<FleetData[]> cfd = null;
            for (int i = _minCY; i <= _maxCY; i++)
            {
                Industry data = _modelData[ModelYear.ToIndex(Math.Min(i, _maxComplianceYear))]; // I.e., post final compliance year, assume the data from the last year
                VSValue<FleetData[]> nfd;
                if (i == _minCY)
                {
                    cfd = CalculateInitialFleet(data);
                }
                else
                {
                    // After the first year, cfd holds the previous year aged by one, and only
                    // segments that estimate scrappage get new model-year vehicles at age 0.
                    VSValue<FleetData> modelYearData = CalculateModelYearData(data, i);
                    for (int j = 0; j < cfd.Items.Length; j++)
                    {
                        if (_scrapValues.EstimateScrappage.Items[j])
                        {
                            cfd.Items[j][0] = modelYearData.Items[j];
                        }
                    }
                }
                // Each year stores its own array object, because nfd is newly allocated below, so
                // filling later years does not change years already stored.
                _fleetData.Add(cfd);
                // ---
                nfd = new VSValue<FleetData[]>();
                for (int j = 0; j < nfd.Items.Length; j++)
                {
                    if (_scrapValues.EstimateScrappage.Items[j])
                    {
                        // Segments that do not estimate scrappage get no array for later years.
                        nfd.Items[j] = CalculateNextFleet(j, i, cfd.Items[j]);
                    }
                }
                cfd = nfd;
            }
        }

        /// <summary>
        /// Age 0 comes from the modeled vehicles of data.MinYear; age j comes from historic data
        /// for model year MinYear - j, so with a MinYear of 2016 age 1 is model year 2015 and age
        /// 39 is 1977.
        /// </summary>
        private VSValue<FleetData[]> CalculateInitialFleet(Industry data)
        {
            VSValue<FleetData[]> result = new VSValue<FleetData[]>();
            VSValue<FleetData> initialFleet = CalculateModelYearData(data, data.MinYear);

            for (int i = 0; i < result.Items.Length; i++)
            {
                result.Items[i] = new FleetData[40];
                result.Items[i][0] = initialFleet.Items[i];
            }

            for (int i = 0; i < result.Items.Length; i++)
            {
                for (int j = 1; j < 40; j++)
                {
                    int year = data.MinYear - j;
                    DynamicScrappageModelValues.HistoricFleetData hfd = _scrapValues.GetHistoricFleetData(i, year);
                    // Historic cohorts are stored as gasoline only, with a fuel share of 1 and the
                    // historic fuel economy.
                    FuelValue fe = FuelValue.Zero, fs = FuelValue.Zero;
                    fe[FuelType.Gasoline] = hfd.FuelEconomy;
                    fs[FuelType.Gasoline] = 1;
                    result.Items[i][j] = new FleetData(year, hfd.InitialFleet, hfd.Fleet, hfd.LagScrappage, hfd.Lag2Scrappage, hfd.Lag3Scrappage, hfd.PCShare, fe, fs, hfd.Horsepower, hfd.CurbWeight, hfd.TransactionPrice);
                }
            }

            return result;
        }

        /// <summary>
        /// Aggregates one model year's vehicles into one FleetData per segment, weighting each
        /// vehicle by its sales.
        /// </summary>
        private VSValue<FleetData> CalculateModelYearData(Industry data, int year)
        {
            // Sales for years after the last compliance year are read from that last year's
            // column.
            int cyi = ModelYear.ToIndex(Math.Min(year, _maxComplianceYear));
            // Initialize accumulators...
            VSValue<double> pcSales = new VSValue<double>();
            VSValue<FuelValue> fs = new VSValue<FuelValue>();
            VSValue<FuelValue> fe = new VSValue<FuelValue>();
            VSValue<FuelValue> fuel = new VSValue<FuelValue>();
            VSValue<double> hp = new VSValue<double>();
            VSValue<double> cw = new VSValue<double>();
            // Transaction Price
            double tp = 0;
            // Tech unknowns
            double inewt = -10, dslt = -10, realt = -10;
            // Accumulate fleet data by segment...
            foreach (Manufacturer mfr in data.Manufacturers)
            {
                foreach (Vehicle veh in mfr.Vehicles)
                {
                    Vehicle.CDescription stats = veh.Description;
                    double sales = stats.Sales[cyi];
                    FuelValue vehFE = stats.FuelEconomy;
                    FuelValue vehFS = stats.FuelShare;
                    int index = VSValue<object>.GetIndex(veh);
                    // Passenger cars
                    if (veh.RegClass.IsPC())
                    {
                        pcSales.Items[index] += sales;
                    }
                    // FE and FS calculations
                    foreach (FuelType ft in FTValue<object>.Classes)
                    {
                        // In the accumulators, fs collects sales share over fuel economy and fe
                        // collects sales share; the division below turns fs into a harmonic-mean
                        // fuel economy and fe into a fuel share.
                        if (vehFS[ft] != 0)
                        {
                            double fuelUse = sales * vehFS[ft]; // However many gallons
                            // For two gasoline-only vehicles selling 100 units each at 20 and 40
                            // mpg, fs gathers 5 + 2.5 = 7.5 and fuel gathers 200, so fs becomes
                            // 200 / 7.5 = 26.67 mpg and fe becomes 200 / 200 = 1.
                            fs.Items[index][ft] += fuelUse / vehFE[ft];
                            fuel.Items[index][ft] += fuelUse;
                            fe.Items[index][ft] += fuelUse; // Mark as "used" - shortcut for: * vehFE[ft];
                        }
                    }
                    // Power and weight stats
                    hp.Items[index] += sales * stats.VehiclePower;
                    cw.Items[index] += sales * stats.CurbWeight;
                    // Transaction price
                    tp += sales * veh.ModelData.RegCost; // Must divide by the sum of the sales of all vehicles
                }
            }
            // Segments with no sales keep a default FleetData.
            VSValue<FleetData> result = new VSValue<FleetData>();
            // Average the results, lag the scrappage
            double totalSales = 0;
            for (int i = 0; i < result.Items.Length; i++)
            {
                // The denominator for the average price is the total across all segments, because
                // tp accumulates over every vehicle rather than per segment.
                totalSales += fuel.Items[i].Total;
            }
            tp = (tp / totalSales) + 33_883; // NOTE: I.e., Average + OEMsuppliescosts, where OEMsuppliescosts in 2016 dollars
            for (int i = 0; i < result.Items.Length; i++)
            {
                FuelValue values = fuel.Items[i];
                if (values.Total != 0)
                {
                    foreach (FuelType ft in FTValue<object>.Classes)
                    {
                        if (values[ft] != 0)
                        {
                            fs.Items[i][ft] = values[ft] / fs.Items[i][ft]; // Reciprocal
                            // After this step fe.Items holds each fuel's share of the segment's
                            // total.
                            fe.Items[i][ft] = fe.Items[i][ft] / values.Total;
                        }
                    }
                    // Horsepower and curb weight become sales-weighted averages for the segment.
                    hp.Items[i] /= values.Total;
                    cw.Items[i] /= values.Total;
                    // The harmonic-mean economy (fs) goes into the constructor's FuelEconomy slot
                    // and the share (fe) into FuelShare; a new cohort starts with its initial and
                    // current fleet both equal to its sales and with all three lag values set to
                    // the same constant.
                    result.Items[i] = new FleetData(year, values.Total, values.Total, inewt, dslt, realt, pcSales.Items[i] / values.Total, fs.Items[i], fe.Items[i], hp.Items[i], cw.Items[i], tp);
                }
            }
            return result;
        }

        /// <summary>
        /// Ages one segment's array by one calendar year: the count at age i is multiplied by one
        /// minus its scrappage ratio and becomes age i + 1.
        /// </summary>
        private FleetData[] CalculateNextFleet(int vsIndex, int calendarYear, FleetData[] fleetData)
        {
            const int baseYear = 1959;
            FleetData cyd = fleetData[0]; // current year data // NOTE: This is the model year data for the current vehicle segment
            // Slot 0 of the result stays default; ProjectSurvivingFleet fills it with the next
            // model year's vehicles.
            FleetData[] result = new FleetData[40];
            // Fetch parameters:
            MacroeconomicParameters macroParams = _parameters.EconomicValues.MacroParameters;
            double[] coefficients = _scrapValues.BetaCoefficients.Items[vsIndex];
            // The last two coefficients are not regression terms: one is the age at which the
            // regression hands off, the other the survival fraction the tail decays toward.
            int maxInflection = (int)coefficients[coefficients.Length - 2];
            double finalRate = coefficients[coefficients.Length - 1];
            Estimates fpEstimates = _settings.OperatingModes.FuelPriceEstimates;
            double fuelPrice = _parameters.FuelPrices.GetFuelPrice(fpEstimates, FuelType.Gasoline, calendarYear);
            for (int i = 0; i < MaxAge; i++)
            {
                FleetData fd = fleetData[i];
                double ratioS;
                // A cohort whose surviving fraction is already below the final rate is no longer
                // scrapped.
                if (fd.Fleet / fd.InitialFleet < finalRate)
                {
                    ratioS = 0;
                }
                else if (i < maxInflection)
                {
                    // Calc once and reference...
                    int i2 = i * i, i3 = i2 * i;
                    // Model years must be after 1959 for this logarithm; 2016 gives log(57).
                    double yr = Math.Log(fd.ModelYear - baseYear);
                    double vp = cyd.VehPrice; // Vehicle price
                    double vp1 = fleetData[1].VehPrice;
                    double vp2 = fleetData[2].VehPrice;
                    double vp3 = fleetData[3].VehPrice;
                    // Cost per mile in cents, taken both for this cohort and for new vehicles, in
                    // this year and in the year before.
                    double fs = CalculateCPMCents(fd, calendarYear); // (cents/mile)
                    double fs0 = CalculateCPMCents(cyd, calendarYear);
                    double fsm1 = CalculateCPMCents(fd, calendarYear - 1);
                    double fsm1a1 = CalculateCPMCents(fleetData[1], calendarYear - 1);
                    double g0 = macroParams.GetGDPGrowthRate(calendarYear);
                    double gm1 = macroParams.GetGDPGrowthRate(calendarYear - 1);
                    double gm2 = macroParams.GetGDPGrowthRate(calendarYear - 2);
                    // Predictor function that uses an offset of one-slot when referencing the data ("fleetData")
                    double e = Math.Exp(
                        coefficients[0] * i + coefficients[1] * i2 + coefficients[2] * i3 + yr * (coefficients[3] + coefficients[4] * i + coefficients[5] * i2 + coefficients[6] * i3) + vp * (coefficients[7] + coefficients[8] * i + coefficients[9] * i2 + coefficients[10] * i3) + vp1 * (coefficients[11] + coefficients[12] * i + coefficients[13] * i2 + coefficients[14] * i3) + vp2 * (coefficients[15] + coefficients[16] * i + coefficients[17] * i2 + coefficients[18] * i3) + vp3 * (coefficients[19] + coefficients[20] * i + coefficients[21] * i2 + coefficients[22] * i3) + coefficients[23] * fs + coefficients[24] * fsm1 + coefficients[25] * fs0 + coefficients[26] * fsm1a1 + coefficients[27] * g0 + coefficients[28] * gm1 + coefficients[29] * gm2 + coefficients[30] * fd.LagScrappage + coefficients[31] * fd.Lag2Scrappage + coefficients[32] * fd.Lag3Scrappage + coefficients[33]
                    );
                    // The logistic transform keeps the ratio strictly between 0 and 1.
                    ratioS = e / (1 + e);
                }
                else
                {
                    // Reads the previous calendar year's fleet at age i - 1, so maxInflection must
                    // be at least 1 for this index to stay in range.
                    double ratio = _fleetData[Math.Max(0, calendarYear - 1 - _minCY)].Items[vsIndex][i - 1].Fleet / fd.InitialFleet;
                    // Applies a constant yearly rate that takes the surviving fraction from ratio
                    // to finalRate by age 40; with finalRate 0.01, ratio 0.16 and i = 36
                    // (maxInflection 30), (0.01/0.16)^(1/4) = 0.5, so half the cohort is scrapped.
                    ratioS = 1 - Math.Exp(Math.Log(finalRate / ratio) / (40 - Math.Max(i, maxInflection)));
                }
                // Calculate the fleet
                int nextAge = i + 1;
                // Copying the struct keeps the model year, initial fleet and characteristics, and
                // only the count and lags are updated below.
                result[nextAge] = fd;
                result[nextAge].Fleet = fd.Fleet * (1 - ratioS);
                result[nextAge].Lag3Scrappage = fd.Lag2Scrappage;
                result[nextAge].Lag2Scrappage = fd.LagScrappage;
                // The lags shift down one place and the newest lag stores the logit of this year's
                // ratio, matching the regression's lag inputs.
                result[nextAge].LagScrappage = Math.Log(ratioS / (1 - ratioS));
            }
            return result;
        }

        private double CalculateCPMCents(FleetData stats, int year)
        {
            FuelPrices fuelPrices = _parameters.FuelPrices;
            FuelProperties fuelProperties = _parameters.FuelProperties;
            Estimates fEstimates = _settings.OperatingModes.FuelPriceEstimates;
            FuelValue fe = stats.FuelEconomy;
            FuelValue fs = stats.FuelShare;
            double cpm = 0;
            foreach (FuelType ft in FTValue<object>.Classes)
            {
                if (fs[ft] > 0)
                {
                    double fuelPrice = fuelPrices.GetFuelPrice(fEstimates, ft, year, fuelProperties);
                    // Each fuel's price over its economy is weighted by its share; for example,
                    // gasoline at 3 per gallon and 30 mpg with a share of 1 gives 0.1 per mile, or
                    // 10 cents.
                    cpm += (fuelPrice / fe[ft]) * fs[ft];
                }
            }
            return cpm * 100; // As cents
        }

        /// <summary>
        /// Follows model year `year` through ages 0 to 39, reading age i at calendar year year + i
        /// and summing segments 0 to 2 into passenger cars and light trucks by their passenger-car
        /// share.
        /// </summary>
        public RCAltValue<double[]> GetScrappedFleetByRC(int year)
        {
            RCAltValue<double[]> result = new RCAltValue<double[]>(new double[40], new double[40], new double[40]);
            HistoricFleetData hfd = _parameters.HistoricFleetData;
            for (int i = 0; i < 40; i++)
            {
                int calendarYear = year + i;
                // Calendar years before the projection start fall back to historic fleet data for
                // all three classes.
                if (calendarYear >= _minCY)
                {
                    FleetData[][] data = _fleetData[calendarYear - _minCY].Items;
                    FleetData pc = data[0][i], l3 = data[1][i], h8 = data[2][i];
                    result[RegulatoryClass.AllPassengerCar][i] = pc.PCFleet + l3.PCFleet + h8.PCFleet;
                    result[RegulatoryClass.LightTruck][i] = pc.LTFleet + l3.LTFleet + h8.LTFleet;
                    // LightTruck2b3 always comes from historic data, even inside the projected
                    // years.
                    result[RegulatoryClass.LightTruck2b3][i] = hfd.GetFleetData(RegulatoryClass.LightTruck2b3, year, i);
                }
                else
                {
                    result[RegulatoryClass.AllPassengerCar][i] = hfd.GetFleetData(RegulatoryClass.AllPassengerCar, year, i);
                    result[RegulatoryClass.LightTruck][i] = hfd.GetFleetData(RegulatoryClass.LightTruck, year, i);
                    result[RegulatoryClass.LightTruck2b3][i] = hfd.GetFleetData(RegulatoryClass.LightTruck2b3, year, i);
                }
            }
            return result;
        }

        public RCAltValue<double[]> GetSurvivalRatesByRC(int year)
        {
            RCAltValue<double[]> result = GetScrappedFleetByRC(year);
            foreach (double[] list in result.Items)
            {
                // The age-0 count is saved before the loop because the first division turns
                // list[0] into 1; for example, [1000, 950, ...] becomes [1, 0.95, ...].
                double initialFleet = list[0];
                for (int i = 0; i < 40; i++)
                {
                    list[i] /= initialFleet;
                }
            }
            return result;
        }

        /// <summary>Gets a set of 40-element arrays of fleet survival rate values.</summary>
        /// <param name="year">Calendar year that the model projects from.</param>
        /// <returns>The set of survival rates</returns>
        /// <desc>
        /// Survival rate values are calculated as follows:
        ///   (year+i)_x[i] / year_x[0],
        ///   where (year+i)_x[i] represents the fleet of age 'i' for vehicle segment 'x' at calendar year 'year + i',
        ///   and year_x[0] represents the initial fleet for vehicle segment 'x' at calendar year 'year'.
        /// </desc>
        public VSValue<double[]> GetSurvivalRates(int year)
        {
            // Years before the projection use the configured survival rates unchanged.
            if (year < _minCY)
            {
                return _parameters.SurvivalRates;
            }

            // The fourth segment copies the configured LightTruck2b3 rates instead of projected
            // values.
            double[] lt23Rates = _parameters.SurvivalRates[VehicleStyle.None, RegulatoryClass.LightTruck2b3];
            VSValue<double[]> result = new VSValue<double[]>(); // Rates by regulatory class
            for (int i = 0; i < result.Items.Length; i++)
            {
                result.Items[i] = new double[40];
            }

            // Each age's projected count is divided by the same segment's age-0 count in the
            // starting year.
            FleetData[][] fleetDB0 = _fleetData[year - _minCY].Items;
            for (int i = 0; i < 40; i++)
            {
                int ahead = year + i;
                FleetData[][] fleetDB = _fleetData[ahead - _minCY].Items;
                result.Items[0][i] = fleetDB[0][i].Fleet / fleetDB0[0][0].Fleet;
                result.Items[1][i] = fleetDB[1][i].Fleet / fleetDB0[1][0].Fleet;
                result.Items[2][i] = fleetDB[2][i].Fleet / fleetDB0[2][0].Fleet;
                result.Items[3][i] = lt23Rates[i];
            }
            return result;
        }
    }
}
