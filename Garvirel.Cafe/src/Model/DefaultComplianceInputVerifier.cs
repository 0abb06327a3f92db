using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Garvirel.Cafe.ModelSettings;
using Garvirel.Cafe.VehicleSimulation;
using Garvirel.Cafe.MarketData.Design;

namespace Garvirel.Cafe.Model
{
    /// <summary>
    /// Verifies the modeling inputs and provides high-level summary of data error(s) in case
    /// the modeling inputs fail data verification. Normally developers will not need to customize
    /// this class though the existing methods may be overriden or new methods added + marked virtual if need be.
    /// </summary>
    [Serializable]
    public class DefaultComplianceInputVerifier : IComplianceInputVerifier
    {
        /// <summary>
        /// Wraps every section collected by Verify. {0} receives the joined sections, and each
        /// section starts with its own newline and indent.
        /// </summary>
        private const string InputVerificationErrors =
            "The following errors have occurred during input verification:\n" +
            "{0}\n\nThe model will not run.";

        private const string IndustryDataNotSpecified =
            "\n    The industry data were not specified.";

        private const string IndustryDataNotValid =
            "\n    The industry data do not contain any valid manufacturers or vehicles.";

        private const string ModelingSettingsNotSpecified =
            "\n    The modeling settings were not specified.";

        /// <summary>
        /// Used when exactly one settings file is missing. ModelingSettingsNotValid2 takes a list
        /// that is already joined with commas and "and".
        /// </summary>
        private const string ModelingSettingsNotValid1 =
            "\n    The {0} file is missing from the modeling settings.";

        private const string ModelingSettingsNotValid2 =
            "\n    The {0} files are missing from the modeling settings.";

        private const string RuntimeSettingsErrors =
            "\n    The analysis start year (MY-{0}) in the runtime settings conflicts" +
            " with the following input(s):{1}";

        /// <summary>
        /// {2} is "at least" or "exactly", and {3} is the year before the analysis start year.
        /// </summary>
        private const string RuntimeSettingsError = "\n    - The '{0}' in the '{1}' file must" +
            " be defined through {2} MY/CY-{3}.";

        private const string TechKeyErrors =
            "\n    {0} vehicle(s) have initial technology keys not found in the vehicle simulation database";

        private const string TechKeyErrorsLessThanMax =
            "\n    {0} vehicle(s) have initial technology keys not found in the vehicle simulation database:{1}";

        /// <summary>
        /// {2} is the display limit. The trailing ellipsis marks vehicles that were left out of the
        /// list.
        /// </summary>
        private const string TechKeyErrorsMoreThanMax =
            "\n    {0} vehicle(s) have initial technology keys not found in the vehicle simulation database" +
            " (first {2} are shown):{1}\n    ...";

        private const string VehicleTechKeyError =
            "\n    - Vehicle '{0}' with technology key '{1}'";

        internal const int DefaultMaxVehTechKeyErrorsToDisplay = 10;

        #region IComplianceInputVerifier Members

        /// <summary>
        /// Gets or sets whether input verification of industry data should be skipped.
        /// </summary>
        public bool SkipIndustryDataVerification { get; set; }

        /// <summary>
        /// Gets or sets whether verification of the technologies input should be skipped.
        /// </summary>
        public bool SkipTechnologiesVerification { get; set; }

        /// <summary>
        /// Gets or sets whether verification of the parameters input should be skipped.
        /// </summary>
        public bool SkipParametersVerification { get; set; }

        /// <summary>
        /// Gets or sets whether verification of the scenarios input should be skipped.
        /// </summary>
        public bool SkipScenariosVerification { get; set; }

        /// <summary>
        /// Verifies the given industry data (manufacturers & attributes) and modeling settings
        /// </summary>
        /// <param name="data">originally loaded IndustryData from spreadsheet(s).</param>
        /// <param name="settings">originally loaded ModelingSettings</param>
        /// <param name="verificationErrors">high level summary of data error(s)</param>
        /// <returns>true if no errror; otherwise false</returns>
        public bool Verify(IIndustry data, ModelingSettings settings, out string verificationErrors)
        {
            // Need to set verificationErrors even if there is no error because otherwise 'out'
            // assignment thinks its unassigned. And if no error, we want it to be null, which is
            // fine. Assignment is required unless we changed 'out' to 'ref'
            verificationErrors = null;

            // If verification of industry is not to be skipped, then ensure that the reference data
            // and manufacturers were both found
            if (!SkipIndustryDataVerification)
            {
                // A null industry and an empty one give different messages. The empty check also
                // guarantees that Manufacturers[0] exists for the credit bank checks in
                // VerifyRuntimeSettings.
                if (data == null)
                {
                    verificationErrors += IndustryDataNotSpecified;
                }
                else if (data.ManufacturerCount == 0 || data.VehicleCount == 0)
                {
                    verificationErrors += IndustryDataNotValid;
                }
            }

            // Ensure that the modeling settings were all defined
            if (settings == null)
            {
                // With no settings nothing else can be checked. The message also keeps
                // verificationErrors non-null, so VerifyRuntimeSettings never runs against null
                // settings.
                verificationErrors += ModelingSettingsNotSpecified;
            }
            else
            {
                List<string> missingModelingSettingsFiles = new List<string>();

                // A file whose Skip flag is set is never listed as missing, even when it is
                // absent.
                if (!SkipTechnologiesVerification && !settings.HasTechnologies)
                {
                    missingModelingSettingsFiles.Add("'Technologies'");
                }

                if (!SkipParametersVerification && !settings.HasParameters)
                {
                    missingModelingSettingsFiles.Add("'Parameters'");
                }

                if (!SkipScenariosVerification && !settings.HasScenarios)
                {
                    missingModelingSettingsFiles.Add("'Scenarios'");
                }

                // Num. missing is singular
                if (missingModelingSettingsFiles.Count == 1)
                {
                    verificationErrors +=
                        string.Format(ModelingSettingsNotValid1, missingModelingSettingsFiles[0]);
                }
                // Num. missing is more than 1
                else if (missingModelingSettingsFiles.Count > 0)
                {
                    // Example: First[1], Second[2] and Last[0]
                    string lastString = string.Join(", ", missingModelingSettingsFiles.Skip(1)) +
                        " and " + missingModelingSettingsFiles[0];

                    // The first entry goes last. With all three missing the text reads
                    // 'Parameters', 'Scenarios' and 'Technologies'.
                    verificationErrors += string.Format(ModelingSettingsNotValid2, lastString);
                }
            }

            // Ensure runtime settings dependencies are met
            bool verified = (verificationErrors == null) &&
                VerifyRuntimeSettings(data, settings, out verificationErrors) &&
                VerifyVehicleTechKeys(data, settings, out verificationErrors);

            // Add overall message if verification did not pass
            if (!verified)
            {
                // The checks above short-circuit, so the order matters. Runtime settings run only
                // when the basic checks left no message, and tech keys run only when runtime
                // settings passed. Each out call therefore overwrites an empty message, and only
                // one section is ever wrapped here.
                verificationErrors = string.Format(InputVerificationErrors, verificationErrors);
            }

            return verified;
        }

        /// <summary>
        /// Verifies runtime settings input.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="settings"></param>
        /// <returns></returns>
        public bool VerifyRuntimeSettings(IIndustry data, ModelingSettings settings, out string verificationErrors)
        {
            // The errors counter, not the builder's length, decides the result.
            StringBuilder sb = new StringBuilder();
            int errors = 0;

            int mYear = settings.RuntimeSettings.AnalysisStartYear;
            // Inputs must reach the year before analysis starts. For example, an AnalysisStartYear
            // of 2024 gives a target of 2023.
            int targetYear = mYear - 1;

            string GetErrorString(string parameter, string inputFile, string equality)
            {
                return string.Format(RuntimeSettingsError, parameter, inputFile, equality, targetYear);
            }

            // Only skip if instructed: data.functions below do not check for null
            if (!SkipParametersVerification)
            {
                // Reads settings.Parameters, so this runs only when parameter verification is not
                // skipped. The VMT check applies only with dynamic economic modeling.
                int vmtMaxCY = settings.Parameters.EconomicValues.VMTModelParameters.MaxCY;

                if (settings.RuntimeSettings.DynamicEconomicModeling && vmtMaxCY < targetYear)
                {
                    sb.Append(GetErrorString("VMT Model Parameters", "Parameters", "at least"));

                    errors++;
                }

                // Don't allow the historic fleet data from being defined beyond the target year
                if (settings.Parameters.HistoricFleetData.MaxMY != targetYear)
                {
                    // Unlike the other checks, this one also fails when the data run past the
                    // target year.
                    sb.Append(GetErrorString("Historic Fleet Data", "Parameters", "exactly"));

                    errors++;
                }
            }

            // Only validate if inputs were loaded and modeling settings was loaded, too
            if (!SkipIndustryDataVerification && settings.RuntimeSettings.AllowCreditTrading)
            {
                // Only the first manufacturer's banks are inspected. When industry checks are on,
                // Verify has already ensured there is at least one manufacturer.
                if (data.Manufacturers[0].CAFEBank.MaxYear < targetYear)
                {
                    sb.Append(GetErrorString("CAFE Credit Bank", "Market Data", "at least"));

                    errors++;
                }

                if (data.Manufacturers[0].CO2Bank.MaxYear < targetYear)
                {
                    sb.Append(GetErrorString("CO-2 Credit Bank", "Market Data", "at least"));

                    errors++;
                }
            }

            bool verified = errors <= 0;

            // Stays null on success so Verify can tell a pass from a failure.
            verificationErrors = verified ? null : string.Format(RuntimeSettingsErrors, mYear, sb);

            return verified;
        }

        /// <summary>
        /// Verifies the vehicle tech keys against the vehicle simulation database.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="settings"></param>
        /// <returns></returns>
        public bool VerifyVehicleTechKeys(IIndustry data, ModelingSettings settings, out string verificationErrors)
        {
            verificationErrors = null;

            // Returns before touching data, which may be null when industry verification is
            // skipped.
            if (SkipIndustryDataVerification)
            {
                return true;
            }

            StringBuilder sb = new StringBuilder();

            int errors = 0;

            foreach (IVehicle veh in data.Vehicles)
            {
                if (!SimulationDatabase.HasValue(veh.TechKey))
                {
                    // Every unknown key is counted, but only the first
                    // MaxVehTechKeyErrorsToDisplay are described. The parts of each key are joined
                    // with ';'.
                    if (errors < MaxVehTechKeyErrorsToDisplay)
                    {
                        string techKey = TechnologyIndexes.KeyToString(veh.TechKey, ';');

                        sb.Append(string.Format(VehicleTechKeyError, veh.BaselineInfo.Code, techKey));
                    }

                    errors++;
                }
            }

            // With the default limit of 10, 14 failures give "14 vehicle(s) ... (first 10 are
            // shown)" plus an ellipsis. Exactly 10 failures list all of them with no ellipsis.
            bool maxTechKeyErrorsToDisplayExceeded = errors > MaxVehTechKeyErrorsToDisplay;
            bool verified = errors <= 0;

            verificationErrors = maxTechKeyErrorsToDisplayExceeded ?
                string.Format(TechKeyErrorsMoreThanMax, errors, sb, MaxVehTechKeyErrorsToDisplay) :
                verified ? null : string.Format(TechKeyErrorsLessThanMax, errors, sb);

            return verified;
        }

        /// <summary>
        /// A value of 0 or less lists no vehicles, and any failure then uses the "first N are
        /// shown" text.
        /// </summary>
        public int MaxVehTechKeyErrorsToDisplay { get; set; } = DefaultMaxVehTechKeyErrorsToDisplay;
        #endregion
    }
}
