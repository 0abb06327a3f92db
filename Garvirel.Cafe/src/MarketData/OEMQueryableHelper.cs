/*
 * Builds flag sets showing which regulatory classes, vehicle classes and fuel types occur in a
 * list of vehicles, optionally as of a given model year. Each public method reads one field per
 * vehicle through GetRevisionOrBaselineInfo and marks what it finds, keeping no state between
 * calls.
 */
namespace Garvirel.Cafe.MarketData {
    using Design;
    using System.Collections.Generic;
    using Generic;

    /// <summary>
    /// Provides functions adding class query support for OEM object (i.e., linking
    /// in my object methods).
    /// </summary>
    internal static class OEMQueryableHelper {
        public static RCValue<bool> CalcRegClassMix<T>(
            List<T> vehicles,
            int? year = null) where T : IVehicle {

            // An empty list returns this container with no class set to true; duplicates just set
            // the same flag again.
            var regClassMix = new RCValue<bool>();
            foreach (var veh in vehicles) {
                var regClass = GetRevisionOrBaselineInfo(veh, year).RegClass;
                // None is skipped, so an unclassified vehicle never marks an entry.
                if (regClass != RegulatoryClass.None) {
                    regClassMix[regClass] = true;
                }
            }
            return regClassMix;
        }

        public static RCAltValue<bool> CalcAltRegClassMix<T>(
            List<T> vehicles,
            int? year = null) where T : IVehicle {

            // Same scan as CalcRegClassMix, but into the alternate regulatory-class container.
            var regClassMix = new RCAltValue<bool>();
            foreach (var veh in vehicles) {
                var regClass = GetRevisionOrBaselineInfo(veh, year).RegClass;
                if (regClass != RegulatoryClass.None) {
                    regClassMix[regClass] = true;
                }
            }
            return regClassMix;
        }

        public static VCValue<bool> CalcVehClassMix<T>(
            List<T> vehicles,
            int? year = null) where T : IVehicle {

            var vehClassMix = new VCValue<bool>();
            foreach (var veh in vehicles) {
                var vehClass = GetRevisionOrBaselineInfo(veh, year).VehicleClass;
                if (vehClass != VehicleClass.None) {
                    vehClassMix[vehClass] = true;
                }
            }
            return vehClassMix;
        }

        public static FTValue<bool> CalcFuelTypeMix<T>(
            List<T> vehicles,
            int? year = null) where T : IVehicle {

            var fuelTypeMix = new FTValue<bool>();
            foreach (var veh in vehicles) {
                var fuelType = GetRevisionOrBaselineInfo(veh, year).FuelType;
                // FuelType is treated as a bit combination, so one vehicle can mark several fuels.
                foreach (var fuel in FuelTypes.List) {
                    // A fuel counts only when all of its bits are present; for example, a value
                    // combining Gasoline and Diesel marks both, if both are in FuelTypes.List.
                    if ((fuelType & fuel) == fuel) {
                        fuelTypeMix[fuel] = true;
                    }
                }
            }
            return fuelTypeMix;
        }

        /// <summary>
        /// GetRevision also returns null when the vehicle has no revisions at all, so that case
        /// falls back to BaselineInfo too.
        /// </summary>
        private static IVehicleInfo GetRevisionOrBaselineInfo(IVehicle veh, int? year) {
            // With a null year the raw baseline is read; a given year reads that revision, and the
            // baseline while that revision does not exist yet.
            return (year != null ? veh.GetRevision(year) : null) ?? (IVehicleInfo)veh.BaselineInfo;
        }
    }
}
