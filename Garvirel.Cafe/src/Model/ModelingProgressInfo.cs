/*
 * Holds a snapshot of where a modeling run stands and renders it as text. Which public constructor
 * is used decides the shape: a free-form progress string, or a scenario, iteration, model year and
 * manufacturer. ToString prefers the string and falls back to a fixed message when no scenario is
 * set. Otherwise it prints each field, showing "N/A" for nulls, and adds the manufacturer's
 * compliance figures for that model year. Every value except AdditionalInfo is fixed at
 * construction.
 */
using System;
using System.Text;

using Garvirel.Cafe.ModelSettings;
using Garvirel.Cafe.MarketData.Design;
using Garvirel.Cafe.Generic;

namespace Garvirel.Cafe.Model
{
    /// <summary>
    /// Modeling progress info.
    /// </summary>
    [Serializable]
    public class ModelingProgressInfo
    {
        #region Constructors
        /// <summary>
        /// Leaves ProgressString null, so ToString takes the field-by-field path whenever scen is
        /// non-null.
        /// </summary>
        public ModelingProgressInfo(Scenario scen, int? iteration, int? year, IManufacturer mfr, object additionalInfo = null)
            : this(null, scen, iteration, year, mfr, additionalInfo)
        {
        }

        /// <summary>
        /// Leaves every structured field null, so ToString returns progressString, or the fixed "no
        /// progress" message if progressString is null.
        /// </summary>
        public ModelingProgressInfo(string progressString, object additionalInfo = null)
            : this(progressString, null, null, null, null, additionalInfo)
        {
        }

        private ModelingProgressInfo(string progressString, Scenario scen, int? iteration, int? year, IManufacturer mfr, object additionalInfo)
        {
            ProgressString = progressString;
            Scenario = scen;
            Iteration = iteration;
            ModelYear = year;
            Manufacturer = mfr;
            AdditionalInfo = additionalInfo;
        }
        #endregion

        public virtual string ProgressString { get; }

        public virtual Scenario Scenario { get; }

        public virtual int? Iteration { get; }

        public virtual int? ModelYear { get; }

        public virtual IManufacturer Manufacturer { get; }

        public virtual object AdditionalInfo { get; set; }

        /// <summary>
        /// Gets a string representation of the progress info.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // The string check comes first, so a set ProgressString hides all structured fields.
            if (this.ProgressString != null)
            {
                return ProgressString;
            }
            else if (this.Scenario == null)
            {
                return "No progress information available.";
            }

            StringBuilder sb = new StringBuilder(128);

            // Null values print as "N/A" rather than an empty gap, so every label always has a
            // value after it.
            void AppendValue(string title, object value)
            {
                sb.Append(title);
                sb.Append(value ?? "N/A");
            }

            void AppendMfr(string title, IManufacturer value)
            {
                // With no manufacturer this prints "N/A" and returns before the revision lookup,
                // which needs a manufacturer.
                AppendValue(title, Manufacturer?.ProperName);

                if (Manufacturer == null)
                {
                    return;
                }

                var mfrRev = Manufacturer.GetRevision(ModelYear);
                var cs = mfrRev.ComplianceStats;
                var costs = mfrRev.ComplianceCosts;
                RCDouble tc = new RCDouble();
                // Copies each item's TechCost into its own RCDouble, so tech costs are formatted
                // with the same ToString(0) as the other figures.
                for (int i = 0; i < tc.Items.Length; i++)
                {
                    tc.Items[i] = costs.Items[i].TechCost;
                }

                AppendValue("\n  CAFE Standard: ", cs.Standard.ToString(2));
                AppendValue("\n  CAFE Rating  : ", cs.CAFERating.ToString(2));
                AppendValue("\n  CAFE Credits : ", cs.Credits.ToString(0));
                AppendValue("\n  CAFE Fines   : ", cs.Fines.ToString(0));
                AppendValue("\n  --------------------------------------------------", null);
                AppendValue("\n  CO2 Standard : ", cs.CO2Standard.ToString(0));
                AppendValue("\n  CO2 Rating   : ", cs.CO2Rating.ToString(0));
                AppendValue("\n  CO2 Credits  : ", cs.CO2Credits.ToString(0));
                AppendValue("\n  --------------------------------------------------", null);
                AppendValue("\n  Tech Costs   : ", tc.ToString(0));
            }

            // For example, with iteration 2 and a null model year this prints "Iteration   : 2"
            // and "ModelYear   : N/A".
            AppendValue("Scenario    : ", this.Scenario);
            AppendValue("\nIteration   : ", this.Iteration);
            AppendValue("\nModelYear   : ", this.ModelYear);
            AppendMfr("\nManufacturer: ", this.Manufacturer);

            return sb.ToString();
        }
    }
}
