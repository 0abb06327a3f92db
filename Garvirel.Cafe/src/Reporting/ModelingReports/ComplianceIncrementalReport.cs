/*
 * Builds the compliance report's data generator through the base class and wraps it with
 * ReportUtils.AsIncremental, leaving path and append handling to the base constructor.
 */
using System;
using Garvirel.Cafe.ModelSettings;

namespace Garvirel.Cafe.Reporting.ModelingReports
{
    [Serializable]
    public class ComplianceIncrementalReport : ComplianceReport
    {
        public ComplianceIncrementalReport(string path, bool append = false) : base(path, append) { }

        public override ReportDataGenerator GetDataGenerator(Scenario scen, ReportingData data, ModelingSettings settings) {
            return ReportUtils.AsIncremental(base.GetDataGenerator(scen, data, settings));
        }
    }
}
