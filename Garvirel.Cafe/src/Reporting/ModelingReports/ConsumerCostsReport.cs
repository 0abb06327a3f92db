/*
 * Defines three consumer costs report variants. Each asks the base report for its data generator
 * and passes it through ReportUtils wrappers: AsIncremental, AsReclassified, or both. The
 * constructors only forward path and append, so the base class decides how the file is opened.
 */
using System;
using Garvirel.Cafe.ModelSettings;

namespace Garvirel.Cafe.Reporting.ModelingReports
{
    [Serializable]
    public class ConsumerCostsIncrementalReport : ConsumerCostsReport
    {
        public ConsumerCostsIncrementalReport(string path, bool append = false) : base(path, append) { }

        public override ReportDataGenerator GetDataGenerator(Scenario scen, ReportingData data, ModelingSettings settings) {
            return ReportUtils.AsIncremental(base.GetDataGenerator(scen, data, settings));
        }
    }

    [Serializable]
    public class ConsumerCostsReclassifiedReport : ConsumerCostsReport
    {
        public ConsumerCostsReclassifiedReport(string path, bool append = false) : base(path, append) { }

        public override ReportDataGenerator GetDataGenerator(Scenario scen, ReportingData data, ModelingSettings settings) {
            return ReportUtils.AsReclassified(base.GetDataGenerator(scen, data, settings));
        }
    }

    [Serializable]
    public class ConsumerCostsIncrementalReclassifiedReport : ConsumerCostsReport
    {
        public ConsumerCostsIncrementalReclassifiedReport(string path, bool append = false) : base(path, append) { }

        public override ReportDataGenerator GetDataGenerator(Scenario scen, ReportingData data, ModelingSettings settings) {
            // AsIncremental wraps the base generator first, and AsReclassified wraps that result.
            // Reversing the nesting would give AsIncremental the reclassified generator instead.
            return ReportUtils.AsReclassified(ReportUtils.AsIncremental(base.GetDataGenerator(scen, data, settings)));
        }
    }
}
