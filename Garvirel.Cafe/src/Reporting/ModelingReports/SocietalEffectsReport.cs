/*
 * Defines societal effects report variants that reuse the base report's generator and add one or
 * two ReportUtils wrappers. The incremental, reclassified and combined classes are otherwise
 * identical to the base. Each is marked Serializable like the others in this folder, so instances
 * can be serialized together with their path and append settings.
 */
using System;
using Garvirel.Cafe.ModelSettings;

namespace Garvirel.Cafe.Reporting.ModelingReports
{
    [Serializable]
    public class SocietalEffectsIncrementalReport : SocietalEffectsReport
    {
        public SocietalEffectsIncrementalReport(string path, bool append = false) : base(path, append) { }

        public override ReportDataGenerator GetDataGenerator(Scenario scen, ReportingData data, ModelingSettings settings) {
            return ReportUtils.AsIncremental(base.GetDataGenerator(scen, data, settings));
        }
    }

    [Serializable]
    public class SocietalEffectsReclassifiedReport : SocietalEffectsReport
    {
        public SocietalEffectsReclassifiedReport(string path, bool append = false) : base(path, append) { }

        public override ReportDataGenerator GetDataGenerator(Scenario scen, ReportingData data, ModelingSettings settings) {
            return ReportUtils.AsReclassified(base.GetDataGenerator(scen, data, settings));
        }
    }

    [Serializable]
    public class SocietalEffectsIncrementalReclassifiedReport : SocietalEffectsReport
    {
        public SocietalEffectsIncrementalReclassifiedReport(string path, bool append = false) : base(path, append) { }

        public override ReportDataGenerator GetDataGenerator(Scenario scen, ReportingData data, ModelingSettings settings) {
            // AsIncremental is applied before AsReclassified, matching the combined variants of
            // the consumer and societal costs reports.
            return ReportUtils.AsReclassified(ReportUtils.AsIncremental(base.GetDataGenerator(scen, data, settings)));
        }
    }
}
