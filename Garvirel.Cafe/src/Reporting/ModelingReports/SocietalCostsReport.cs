/*
 * Defines societal costs report variants that differ from their base only in how they post-process
 * its data generator. One applies ReportUtils.AsIncremental, one applies AsReclassified, and one
 * applies both in sequence. Path and append, which defaults to false, pass unchanged to the base
 * constructor.
 */
using System;
using Garvirel.Cafe.ModelSettings;

namespace Garvirel.Cafe.Reporting.ModelingReports
{
    [Serializable]
    public class SocietalCostsIncrementalReport : SocietalCostsReport
    {
        public SocietalCostsIncrementalReport(string path, bool append = false) : base(path, append) { }

        public override ReportDataGenerator GetDataGenerator(Scenario scen, ReportingData data, ModelingSettings settings) {
            return ReportUtils.AsIncremental(base.GetDataGenerator(scen, data, settings));
        }
    }

    [Serializable]
    public class SocietalCostsReclassifiedReport : SocietalCostsReport
    {
        public SocietalCostsReclassifiedReport(string path, bool append = false) : base(path, append) { }

        public override ReportDataGenerator GetDataGenerator(Scenario scen, ReportingData data, ModelingSettings settings) {
            return ReportUtils.AsReclassified(base.GetDataGenerator(scen, data, settings));
        }
    }

    [Serializable]
    public class SocietalCostsIncrementalReclassifiedReport : SocietalCostsReport
    {
        public SocietalCostsIncrementalReclassifiedReport(string path, bool append = false) : base(path, append) { }

        public override ReportDataGenerator GetDataGenerator(Scenario scen, ReportingData data, ModelingSettings settings) {
            // The order is fixed: the incremental wrapper sits innermost, and the reclassifying
            // wrapper receives its output rather than the raw base generator.
            return ReportUtils.AsReclassified(ReportUtils.AsIncremental(base.GetDataGenerator(scen, data, settings)));
        }
    }
}
