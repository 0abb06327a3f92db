/*
 * Checks how closely vehicle fuel economy after forced technology application matches the values
 * held in the simulation database, one manufacturer at a time. PreProcess fixes one permutation
 * file per manufacturer, and RunManufacturer picks a manufacturer's file by its index. EvalFile
 * snapshots the manufacturer once, then restores a fresh clone before each line so every
 * permutation starts from the same baseline. EvalPermutation applies that line's technologies to
 * every vehicle in order. ApplyTech forces each one, recomplies and logs any rounded mismatch
 * against the database entry for the vehicle's key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Garvirel.Cafe.Data;
using Garvirel.Cafe.IO;
using Garvirel.Cafe.Settings;
using Garvirel.Cafe.TechKeys;
using Garvirel.Cafe.VehicleSimulation;

namespace Garvirel.Cafe.Model
{
    [Serializable]
    [ModelDescription(
        "Argonne DB Tester",
        "Tests the model against the ANL input data using various technology permutations.",
        1.0f)]
    public class ANLDBTester : Compliance
    {
        /// <summary>
        /// Untouched snapshot of the manufacturer taken before the first permutation; it is only
        /// ever cloned, never modified, so each file line can restart from it.
        /// </summary>
        [NonSerialized]
        private Manufacturer _mfrBase;
        /// <summary>
        /// Reused one-element list holding the technology that ApplyTech is currently forcing.
        /// </summary>
        [NonSerialized]
        private List<TechnologyInfo> _techGroup;
        /// <summary>
        /// Single finding object, re-initialized for every technology and vehicle in ApplyTech.
        /// </summary>
        [NonSerialized]
        private ComplianceFinding _cf;
        /// <summary>
        /// Per-file mismatch log, opened and closed by EvalFile and written by ApplyTech.
        /// </summary>
        [NonSerialized]
        private StreamWriter _anlLog;

        public ANLDBTester()
            : base()
        {
        }

        /// <summary>
        /// The two false flags are passed straight to LogWriter, next to the configured log path.
        /// </summary>
        protected override IO.LogWriter CreateLogWriter()
        {
            return new LogWriter(Settings.IOSettings.LogPath, false, false);
        }

        public string[] TestFiles { get; set; }

        public override ICompliance CreateNew()
        {
            return new ANLDBTester();
        }

        protected override bool PreProcess()
        {
            string tfp = @"D:\CAFE Model Runs\2017-testing\ANL_DB_testing\permutations\";
            TestFiles = new string[]
            {
                tfp + @"\set1_MT_path.txt",
                tfp + @"\set1_DCT_path.txt",
                tfp + @"\set1_CVT_path.txt",
                tfp + @"\set1_AT_path.txt",
                tfp + @"\set2_AT10_path.txt",
                tfp + @"\set2_CVTL2B_path.txt",
                tfp + @"\set3_TURBO_path.txt",
                tfp + @"\set3_HCR_path.txt",
                tfp + @"\set3_DSL_path.txt",
                tfp + @"\set3_ADEAC_path.txt",
                tfp + @"\set4_SHEVP2_AUTO_path.txt",
                tfp + @"\set4_SHEVP2_CVT_path.txt",
                tfp + @"\set5_SHEVPS_AUTO_path.txt",
                tfp + @"\set5_SHEVPS_CVT_path.txt",
                tfp + @"\set6_PHEV30_AUTO_path.txt",
                tfp + @"\set6_PHEV30_CVT_path.txt",
                tfp + @"\set7_PHEV50_AUTO_path.txt",
                tfp + @"\set7_PHEV50_CVT_path.txt",
                tfp + @"\set8_BEV200_AUTO_path.txt",
                tfp + @"\set8_BEV200_CVT_path.txt",
                tfp + @"\set9_FCV_AUTO_path.txt",
                tfp + @"\set9_FCV_CVT_path.txt",
                tfp + @"\set10_ELEC_HEV.txt",
            };
            // RunManufacturer indexes TestFiles by manufacturer index, so the counts must agree;
            // with the 23 entries above, a data file holding 22 manufacturers throws here.
            if (TestFiles.Length != Data.ManufacturerCount)
            {
                throw new InvalidOperationException($"Number of test files ({TestFiles.Length}), does not match number of manufacturers in data file ({Data.ManufacturerCount})");
            }
            return base.PreProcess();
        }


        /// <summary>
        /// Resets the finding and tech group for this manufacturer; a manufacturer whose
        /// permutation file does not exist is skipped and left unchanged.
        /// </summary>
        protected override void RunManufacturer(Scenario scen, ModelYear year, Manufacturer mfr)
        {
            _mfr = mfr;

            _techGroup = new List<TechnologyInfo>();
            _cf = new ComplianceFinding();

            string file = TestFiles[mfr.Index];
            if (File.Exists(file))
            {
                EvalFile(scen, year, mfr, file);
            }
        }

        private void SaveMfr(Manufacturer mfr)
        {
            _mfrBase = mfr.Clone();
        }

        private Manufacturer RestoreMfr(Scenario scen, ModelYear year)
        {
            var data = GetData(scen, year);
            var mfr = _mfrBase.Clone();
            data.Manufacturers[mfr.Index] = mfr;
            _mfr = mfr;
            return mfr;
        }

        // Step 1: Test each technology permutation listed in a single file
        private void EvalFile(Scenario scen, ModelYear year, Manufacturer mfr, string file)
        {
            // One log per scenario, year, manufacturer and permutation file, named from all four
            // so separate runs do not overwrite each other.
            string logfile = $"{Settings.IOSettings.OutputPath}\\logs\\log_sn{scen.Index}_{year.Year}_{mfr.Description.Name}_{Path.GetFileName(file)}";
            _anlLog = new StreamWriter(logfile);
            _anlLog.WriteLine("Key\tVehFE1\tVehFE2\tdbFE1\tdbFE2\tMatch?");

            // The snapshot is taken before any line is read, so it holds the manufacturer as it
            // was before any permutation was applied.
            SaveMfr(mfr);
            StreamReader reader = new StreamReader(file);
            string line = null;
            while ((line = reader.ReadLine()) != null)
            {
                // Each line is a semicolon-separated list of technology names, turned into
                // technology indexes in the same order.
                int[] techs = TechnologyIndexes.GetIndexes(line.Split(';'));
                // Replaces the manufacturer in the scenario data with a new clone of the snapshot,
                // so changes made by the previous line do not carry over.
                mfr = RestoreMfr(scen, year);
                EvalPermutation(scen, year, mfr, techs);
                // An abort request is honoured between permutations; the reader and log are still
                // closed below.
                if (AbortRequested) { break; }
            }
            reader.Close();
            _anlLog.Close();
        }

        // Step 2: Test a single technology group
        private void EvalPermutation(Scenario scen, ModelYear year, Manufacturer mfr, int[] techs)
        {
            for (int i = 0; i < mfr.VehicleCount; i++)
            {
                for (int j = 0; j < techs.Length; j++)
                {
                    // Technologies build up on the same vehicle in listed order, and the
                    // comparison in ApplyTech runs after each one, not only after the last.
                    ApplyTech(scen, year, mfr, i, techs[j], j + 1 == techs.Length);
                }
                if (AbortRequested) { break; }
            }
        }

        // Step 3: Apply technology if it applies to the current vehicle
        private void ApplyTech(Scenario scen, ModelYear year, Manufacturer mfr, int vehIndex, int techIndex, bool lastTech)
        {
            Industry[] data = GetData(scen);
            TechnologyInfo techInfo = Settings.Technologies.TechnologyList[techIndex];
            // Clearing first keeps the finding limited to the single technology being forced.
            _techGroup.Clear();
            _techGroup.Add(techInfo);
            _cf.Initialize(scen, year, MinYear, MaxYear, data, mfr.Index, Settings, LogWriter, _techGroup, 99);

            Vehicle veh = mfr.Vehicles[vehIndex];
            // The technology is forced only when the applicability check passes and reports no
            // target flag; otherwise the vehicle is left as it is.
            if (TechnologyApplicability.IsTechValid(data, year, veh, techIndex, true, false, false, out bool hasTarget, out _) && !hasTarget)
            {
                _cf.ExamineForcedApplication(0, mfr.Vehicles, vehIndex, false);
                if (_cf.IsValid)
                {
                    _cf.ApplyFinding();
                    // Recompliance runs before the comparison so the vehicle's fuel economy
                    // reflects the technology just applied.
                    Recomply(scen, year, mfr);

                    TechKey128 key = veh.ModelData.FCAdjKey;
                    // A key missing from the database yields the database's empty result instead
                    // of failing.
                    ISimulationResult result = SimulationDatabase.GetValue(key);
                    double dbFE1 = Math.Round(result.GetFE1Simulated(veh.TechnologyClass), 4);
                    double dbFE2 = Math.Round(result.GetFE2Simulated(veh.TechnologyClass), 4);

                    FuelValue fe = veh.Description.FuelEconomy;
                    double vehFE1 = Math.Round(fe.PrimaryValue, 4);
                    // The second value is the vehicle's electricity fuel economy unless
                    // electricity is already its primary fuel, in which case it is compared as 0.
                    double vehFE2 = Math.Round((fe.PrimaryFuel != FuelType.Electricity ? fe.Electricity : 0), 4);
                    // Both sides are rounded to 4 decimals first, so 35.12341 and 35.12339 both
                    // become 35.1234 and count as a match; only mismatches are written.
                    if (dbFE1 != vehFE1 || dbFE2 != vehFE2)
                    {
                        _anlLog.WriteLine("{0}\t{1}\t{2}\t{3}\t{4}\t{5}", TechnologyIndexes.KeyToString(key, ';'), vehFE1, vehFE2, dbFE1, dbFE2, "no");
                    }
                }
            }
        }
    }
}
