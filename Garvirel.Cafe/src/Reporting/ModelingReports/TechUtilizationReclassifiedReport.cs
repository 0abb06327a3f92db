/*
 * Takes the technology utilization report's data generator unchanged from the base class and wraps
 * it with ReportUtils.AsReclassified. No incremental variant is defined here.
 */
using System;
using Garvirel.Cafe.ModelSettings;

namespace Garvirel.Cafe.Reporting.ModelingReports
{
    [Serializable]
    public class TechUtilizationReclassifiedReport : TechUtilizationReport
    {
        public TechUtilizationReclassifiedReport(string path, bool append = false) : base(path, append) { }

        public override ReportDataGenerator GetDataGenerator(Scenario scen, ReportingData data, ModelingSettings settings) {
            return ReportUtils.AsReclassified(base.GetDataGenerator(scen, data, settings));
        }
    }
}
