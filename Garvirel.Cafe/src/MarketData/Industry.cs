using Garvirel.Cafe.MarketData.Design;
using Garvirel.Cafe.Utils;
using Garvirel.Cafe.Generic;
using System.Linq;
using System;
using System.Collections.Generic;
using Garvirel.Cafe.MarketData.BaselineInfo;
using System.IO;

namespace Garvirel.Cafe.MarketData
{
    /// <summary>
    /// The complete set of data objects being used in the analysis.
    /// </summary>
    [Serializable]
    public class Industry : IIndustry, IOEMQueryable
    {
        // Analytical structures.
        readonly List<Manufacturer> _manufacturers = new List<Manufacturer>();
        readonly List<Vehicle> _vehicles = new List<Vehicle>();
        readonly List<Platform> _platforms = new List<Platform>();
        readonly List<Engine> _engines = new List<Engine>();
        readonly List<Transmission> _transmissions = new List<Transmission>();
        readonly List<PlatformFamily> _platformFamilies = new List<PlatformFamily>();
        readonly List<EngineFamily> _engineFamilies = new List<EngineFamily>();
        readonly List<TransmissionFamily> _transmissionFamilies = new List<TransmissionFamily>();

        /// <summary>
        /// Construct a new Industry.
        /// </summary>
        /// <param name="bMfrs">Baseline Manufacturer/CreditBank/CreditsAndAdjustments data.</param>
        /// <param name="bVehs">Baseline Vehicle data.</param>
        /// <param name="bPlts">Baseline Platform data.</param>
        /// <param name="bEngs">Baseline Engine data.</param>
        /// <param name="bTrns">Baseline Transmission data.</param>
        /// <param name="bPltFams">Baseline PlatformFamily data.</param>
        /// <param name="bEngFams">Baseline EngineFamily data.</param>
        /// <param name="bTrnFams">Baseline TransmissionFamily data.</param>
        public Industry(List<(BaselineManufacturer, BaselineCreditBank, CreditsAndAdjustments)> bMfrs,
                        List<BaselineVehicle> bVehs,
                        List<BaselinePlatform> bPlts,
                        List<BaselineEngine> bEngs,
                        List<BaselineTransmission> bTrns,
                        List<BaselineComponentFamily> bPltFams,
                        List<BaselineComponentFamily> bEngFams,
                        List<BaselineComponentFamily> bTrnFams)
        {
            // Sort the baseline data.
            bMfrs = bMfrs.OrderBy(item => item.Item1.Code).ToList();
            // Every component list is sorted by manufacturer name and then by code. This fixes the
            // order that the Find methods search and the order of the exported lists, whatever
            // order the caller's input had. Since OrderBy is stable, items with equal keys keep
            // their input order.
            bVehs = bVehs.OrderBy(item => item.ManufacturerName).ThenBy(item => item.Code).ToList();
            bPlts = bPlts.OrderBy(item => item.ManufacturerName).ThenBy(item => item.Code).ToList();
            bEngs = bEngs.OrderBy(item => item.ManufacturerName).ThenBy(item => item.Code).ToList();
            bTrns = bTrns.OrderBy(item => item.ManufacturerName).ThenBy(item => item.Code).ToList();
            bPltFams = bPltFams.OrderBy(item => item.ManufacturerName).ThenBy(item => item.Code).ToList();
            bEngFams = bEngFams.OrderBy(item => item.ManufacturerName).ThenBy(item => item.Code).ToList();
            bTrnFams = bTrnFams.OrderBy(item => item.ManufacturerName).ThenBy(item => item.Code).ToList();

            // Create analysis structures.
            int mfrIndex = 0;
            // Indices are handed out in the order of the sorted list, because ConvertAll visits
            // items in order. The first manufacturer by Code gets 0, the next gets 1, and so on.
            // The index always equals the manufacturer's position in _manufacturers.
            _manufacturers = bMfrs.ConvertAll(bInfo => new Manufacturer(mfrIndex++, bInfo));
            _vehicles = bVehs.ConvertAll(bInfo => new Vehicle(bInfo));
            _platforms = bPlts.ConvertAll(bInfo => new Platform(bInfo));
            _engines = bEngs.ConvertAll(bInfo => new Engine(bInfo));
            _transmissions = bTrns.ConvertAll(bInfo => new Transmission(bInfo));
            _platformFamilies = bPltFams.ConvertAll(bInfo => new PlatformFamily(bInfo));
            _engineFamilies = bEngFams.ConvertAll(bInfo => new EngineFamily(bInfo));
            _transmissionFamilies = bTrnFams.ConvertAll(bInfo => new TransmissionFamily(bInfo));

            // Cross-link components.
            _manufacturers.ForEach(item => item.LinkToIndustry(this));
            _vehicles.ForEach(item => item.LinkToIndustry(this));
            _platforms.ForEach(item => item.LinkToIndustry(this));
            _engines.ForEach(item => item.LinkToIndustry(this));
            _transmissions.ForEach(item => item.LinkToIndustry(this));
            _platformFamilies.ForEach(item => item.LinkToIndustry(this));
            _engineFamilies.ForEach(item => item.LinkToIndustry(this));
            _transmissionFamilies.ForEach(item => item.LinkToIndustry(this));

            // Export read-only containers.
            Manufacturers = _manufacturers.AsReadOnly();
            Vehicles = _vehicles.AsReadOnly();
            Platforms = _platforms.AsReadOnly();
            Engines = _engines.AsReadOnly();
            Transmissions = _transmissions.AsReadOnly();
            PlatformFamilies = _platformFamilies.AsReadOnly();
            EngineFamilies = _engineFamilies.AsReadOnly();
            TransmissionFamilies = _transmissionFamilies.AsReadOnly();
        }

        /// <summary>
        /// Gets a read-only list of Manufacturers.
        /// </summary>
        public IReadOnlyList<IManufacturer> Manufacturers { get; }

        /// <summary>
        /// Gets a read-only list of Vehicles.
        /// </summary>
        public IReadOnlyList<IVehicle> Vehicles { get; }

        /// <summary>
        /// Gets a read-only list of Platforms.
        /// </summary>
        public IReadOnlyList<IPlatform> Platforms { get; }

        /// <summary>
        /// Gets a read-only list of Engines.
        /// </summary>
        public IReadOnlyList<IEngine> Engines { get; }

        /// <summary>
        /// Gets a read-only list of Transmissions.
        /// </summary>
        public IReadOnlyList<ITransmission> Transmissions { get; }

        /// <summary>
        /// Gets a read-only list of PlatformFamilies.
        /// </summary>
        public IReadOnlyList<IPlatformFamily> PlatformFamilies { get; }

        /// <summary>
        /// Gets a read-only list of EngineFamilies.
        /// </summary>
        public IReadOnlyList<IEngineFamily> EngineFamilies { get; }

        /// <summary>
        /// Gets a read-only list of TransmissionFamilies.
        /// </summary>
        public IReadOnlyList<ITransmissionFamily> TransmissionFamilies { get; }

        #region Component Counts

        /// <summary>
        /// Gets the number of Manufacturers in the Industry.
        /// </summary>
        public int ManufacturerCount => _manufacturers.Count;

        /// <summary>
        /// Gets the number of Vehicles in the Industry.
        /// </summary>
        public int VehicleCount => _vehicles.Count;

        /// <summary>
        /// Gets the number of Platforms in the Industry.
        /// </summary>
        public int PlatformCount => _platforms.Count;

        /// <summary>
        /// Gets the number of Engines in the Industry.
        /// </summary>
        public int EngineCount => _engines.Count;

        /// <summary>
        /// Gets the number of Transmissions in the Industry.
        /// </summary>
        public int TransmissionCount => _transmissions.Count;

        /// <summary>
        /// Gets the number of PlatformFamilies in the Industry.
        /// </summary>
        public int PlatformFamilyCount => _platformFamilies.Count;

        /// <summary>
        /// Gets the number of EngineFamilies in the Industry.
        /// </summary>
        public int EngineFamilyCount => _engineFamilies.Count;

        /// <summary>
        /// Gets the number of TransmissionFamilies in the Industry.
        /// </summary>
        public int TransmissionFamilyCount => _transmissionFamilies.Count;

        #endregion Component Counts

        #region Fleetwide Values

        /// <summary>
        /// Industrywide compliance values (per-year).
        /// </summary>
        public AnnualValue<double> AveragePCStandard { get; private set; }

        /// <summary>
        /// Industrywide compliance values (per-year).
        /// </summary>
        public AnnualValue<double> MDPCStandard { get; private set; }

        #endregion Fleetwide Values

        /// <summary>
        /// A human-readable string summarizing the Industry.
        /// </summary>
        public override string ToString()
        {
            // The doubled braces produce literal braces in the output. A typical result is "{2
            // mfrs, 10 vehicles, 4 platforms (3 families), 5 engines (2 families), 6 transmissions
            // (2 families)}".
            return $"{{{ManufacturerCount} mfrs, {VehicleCount} vehicles, " +
                   $"{PlatformCount} platforms ({PlatformFamilyCount} families), " +
                   $"{EngineCount} engines ({EngineFamilyCount} families), " +
                   $"{TransmissionCount} transmissions ({TransmissionFamilyCount} families)}}";
        }

        /// <summary>
        /// Write a summary describing the Industry.
        /// </summary>
        /// <param name="writer">The file as a TextWriter.</param>
        public void WriteSummaryLog(TextWriter writer)
        {
            // A null writer is ignored and nothing is written, so callers may pass one without
            // checking it first.
            if (writer == null)
            {
                return;
            }

            // This builds one "name=count" entry per alternative vehicle class, joined by commas.
            // For example, two classes with counts 3 and 0 give "A=3, B=0", where A and B stand
            // for the entries of AltNames. The vehicles are enumerated once per class. A vehicle
            // is counted under every class whose Contains accepts it, so the counts need not add
            // up to the total.
            string GetVehCountByClassString(IEnumerable<IVehicle> vehs)
            {
                string str = string.Empty;
                // AltList and AltNames are read with the same index, so the two arrays are
                // expected to be the same length and in matching order.
                for (int i = 0; i < VehicleClasses.AltList.Length; i++)
                {
                    VehicleClass vehClass = VehicleClasses.AltList[i];
                    // Contains tests whether this alternative class covers the vehicle's own
                    // class, rather than comparing the two for equality.
                    int count = vehs.Count(veh => vehClass.Contains(veh.VehicleClass));
                    // The separator is left out before the first entry, so the string never starts
                    // with a comma.
                    str += $"{(i == 0 ? string.Empty : ", ")}{VehicleClasses.AltNames[i]}={count}";
                }
                return str;
            }

            writer.WriteLine("---------- Modeling Data ----------");

            writer.WriteLine("--- Valid Manufacturers ---");
            // Manufacturers are numbered from 0 in list order, which matches the index each one
            // was given at construction.
            for (int i = 0; i < _manufacturers.Count; ++i)
            {
                Manufacturer mfr = _manufacturers[i];
                writer.WriteLine($"  {i}. Code={mfr.Code}, Name={mfr.Name}");
                // The per-manufacturer class breakdown uses the same helper as the industry total,
                // so the two sections can be compared line by line.
                writer.WriteLine($"      Vehicles={mfr.VehicleCount} ({GetVehCountByClassString(mfr.Vehicles)})");
                writer.WriteLine($"      Platforms={mfr.PlatformCount} ({mfr.PlatformFamilyCount} families)");
                writer.WriteLine($"      Engines={mfr.EngineCount} ({mfr.EngineFamilyCount} families)");
                writer.WriteLine($"      Transmissions={mfr.TransmissionCount} ({mfr.TransmissionFamilyCount} families)");
            }
            writer.WriteLine();

            writer.WriteLine("--- Industry Summary ---");
            writer.WriteLine($"  Total Manufacturers Analyzed: {ManufacturerCount}");
            // The industry line counts every vehicle in _vehicles, not only those reached through
            // a manufacturer.
            writer.WriteLine($"  Total Vehicles Analyzed: {VehicleCount} ({GetVehCountByClassString(_vehicles)})");
            writer.WriteLine($"  Total Platforms Analyzed: {PlatformCount} ({PlatformFamilyCount} families)");
            writer.WriteLine($"  Total Engines Analyzed: {EngineCount} ({EngineFamilyCount} families)");
            writer.WriteLine($"  Total Transmissions Analyzed: {TransmissionCount} ({TransmissionFamilyCount} families)");
            writer.WriteLine();
        }

        /// <summary>
        /// Generate a copy of the Industry that contains matching Baseline data.
        /// </summary>
        /// <returns>The new copy of the Industry.</returns>
        public IIndustry CreateNew()
        {
            // This rebuilds the industry from each component's baseline data only. The baseline
            // objects are passed as they are and are not cloned here. The constructor sorts and
            // links them again. Per-year standards are not carried over, so InitializeForAnalysis
            // must be called on the copy before it is analyzed.
            var mfrs = _manufacturers.ConvertAll(item => (item.BaselineInfo, item.BaselineCreditBank, item.CreditsAndAdjustments));
            var vehs = _vehicles.ConvertAll(item => item.BaselineInfo);
            var plts = _platforms.ConvertAll(item => item.BaselineInfo);
            var engs = _engines.ConvertAll(item => item.BaselineInfo);
            var trns = _transmissions.ConvertAll(item => item.BaselineInfo);
            var pltFams = _platformFamilies.ConvertAll(item => item.BaselineInfo);
            var engFams = _engineFamilies.ConvertAll(item => item.BaselineInfo);
            var trnFams = _transmissionFamilies.ConvertAll(item => item.BaselineInfo);
            // Because the constructor re-sorts its input, the copy ends up in the same order as
            // this industry.
            return new Industry(mfrs, vehs, plts, engs, trns, pltFams, engFams, trnFams);
        }

        /// <summary>
        /// Set up reference to compliance information.
        /// </summary>
        /// <param name="minYear">The first model year of the analysis.</param>
        /// <param name="maxYear">The last model year of the analysis.</param>
        public void InitializeForAnalysis(int minYear, int maxYear)
        {
            // Industrywide compliance information.
            AveragePCStandard = new AnnualValue<double>(minYear, maxYear);
            MDPCStandard = new AnnualValue<double>(minYear, maxYear);

            // Per-Manufacturer compliance info.
            _manufacturers.ForEach(item => item.InitializeForAnalysis(minYear, maxYear));
        }

        #region Component Finders

        /// <summary>
        /// Attempt to find a Manufacturer by name.
        /// </summary>
        /// <param name="mfrName">The Manufacturer name to find.</param>
        /// <returns>The Manufacturer, or null if not found.</returns>
        public IManufacturer FindManufacturer(string mfrName) => _manufacturers.Find(mfr => StringHelper.Equals(mfrName, mfr.Name));

        /// <summary>
        /// Find a list of Vehicles by Manufacturer name.
        /// </summary>
        /// <param name="mfrName">The Manufacturer name.</param>
        /// <returns>The list of Vehicles.</returns>
        public List<IVehicle> FindVehiclesByMfrName(string mfrName) => _vehicles.FindAll(item => StringHelper.Equals(item.BaselineInfo.ManufacturerName, mfrName)).ConvertAll(item => item as IVehicle);

        /// <summary>
        /// Find a list of Platforms by Manufacturer name.
        /// </summary>
        /// <param name="mfrName">The Manufacturer name.</param>
        /// <returns>The list of Platforms.</returns>
        public List<IPlatform> FindPlatformsByMfrName(string mfrName) => _platforms.FindAll(item => StringHelper.Equals(item.BaselineInfo.ManufacturerName, mfrName)).ConvertAll(item => item as IPlatform);

        /// <summary>
        /// Find a list of Engines by Manufacturer name.
        /// </summary>
        /// <param name="mfrName">The Manufacturer name.</param>
        /// <returns>The list of Engines.</returns>
        public List<IEngine> FindEnginesByMfrName(string mfrName) => _engines.FindAll(item => StringHelper.Equals(item.BaselineInfo.ManufacturerName, mfrName)).ConvertAll(item => item as IEngine);

        /// <summary>
        /// Find a list of Transmissions by Manufacturer name.
        /// </summary>
        /// <param name="mfrName">The Manufacturer name.</param>
        /// <returns>The list of Transmissions.</returns>
        public List<ITransmission> FindTransmissionsByMfrName(string mfrName) => _transmissions.FindAll(item => StringHelper.Equals(item.BaselineInfo.ManufacturerName, mfrName)).ConvertAll(item => item as ITransmission);

        /// <summary>
        /// Find a list of PlatformFamilies by Manufacturer name.
        /// </summary>
        /// <param name="mfrName">The Manufacturer name.</param>
        /// <returns>The list of PlatformFamilies.</returns>
        public List<IPlatformFamily> FindPlatformFamiliesByMfrName(string mfrName) => _platformFamilies.FindAll(item => StringHelper.Equals(item.BaselineInfo.ManufacturerName, mfrName)).ConvertAll(item => item as IPlatformFamily);

        /// <summary>
        /// Find a list of EngineFamilies by Manufacturer name.
        /// </summary>
        /// <param name="mfrName">The Manufacturer name.</param>
        /// <returns>The list of EngineFamilies.</returns>
        public List<IEngineFamily> FindEngineFamiliesByMfrName(string mfrName) => _engineFamilies.FindAll(item => StringHelper.Equals(item.BaselineInfo.ManufacturerName, mfrName)).ConvertAll(item => item as IEngineFamily);

        /// <summary>
        /// Find a list of TransmissionFamilies by Manufacturer name.
        /// </summary>
        /// <param name="mfrName">The Manufacturer name.</param>
        /// <returns>The list of TransmissionFamilies.</returns>
        public List<ITransmissionFamily> FindTransmissionFamiliesByMfrName(string mfrName) => _transmissionFamilies.FindAll(item => StringHelper.Equals(item.BaselineInfo.ManufacturerName, mfrName)).ConvertAll(item => item as ITransmissionFamily);

        /// <summary>
        /// Find a list of Vehicles based on a Platform Code.
        /// In this context you might have multiple Vehicles with the same code, so it is set up to return a list of them.
        /// </summary>
        /// <param name="code">The Platform Code.</param>
        /// <returns>The list of Vehicles.</returns>
        public List<IVehicle> FindVehiclesByPlatformCode(int code) => _vehicles.FindAll(item => item.BaselineInfo.PlatformCode == code).ConvertAll(item => item as IVehicle);

        /// <summary>
        /// Find a list of Vehicles based on an Engine Code.
        /// In this context you might have multiple Vehicles with the same code, so it is set up to return a list of them.
        /// </summary>
        /// <param name="code">The Engine Code.</param>
        /// <returns>The list of Vehicles.</returns>
        public List<IVehicle> FindVehiclesByEngineCode(int code) => _vehicles.FindAll(item => item.BaselineInfo.EngineCode == code).ConvertAll(item => item as IVehicle);

        /// <summary>
        /// Find a list of Vehicles based on a Transmission Code.
        /// In this context you might have multiple Vehicles with the same code, so it is set up to return a list of them.
        /// </summary>
        /// <param name="code">The Transmission Code.</param>
        /// <returns>The list of Vehicles.</returns>
        public List<IVehicle> FindVehiclesByTransmissionCode(int code) => _vehicles.FindAll(item => item.BaselineInfo.TransmissionCode == code).ConvertAll(item => item as IVehicle);

        /// <summary>
        /// Find a Vehicle based on a Model Code.
        /// </summary>
        /// <param name="code">The Vehicle Code.</param>
        /// <returns>The Vehicle.</returns>
        public IVehicle FindVehicleByCode(int code) => _vehicles.Find(item => item.BaselineInfo.Code == code);

        /// <summary>
        /// Find a Platform based on a Platform Code.
        /// </summary>
        /// <param name="code">The Platform Code.</param>
        /// <returns>The Platform.</returns>
        public IPlatform FindPlatformByCode(int code) => _platforms.Find(item => item.BaselineInfo.Code == code);

        /// <summary>
        /// Find an Engine based on an Engine Code.
        /// </summary>
        /// <param name="code">The Engine Code.</param>
        /// <returns>The Engine.</returns>
        public IEngine FindEngineByCode(int code) => _engines.Find(item => item.BaselineInfo.Code == code);

        /// <summary>
        /// Find a Transmission based on a Transmission Code.
        /// </summary>
        /// <param name="code">The Transmission Code.</param>
        /// <returns>The Transmission.</returns>
        public ITransmission FindTransmissionByCode(int code) => _transmissions.Find(item => item.BaselineInfo.Code == code);

        /// <summary>
        /// Find a PlatformFamily by code.
        /// </summary>
        /// <param name="code">The code of the PlatformFamily.</param>
        /// <returns>The PlatformFamily, or null if not found.</returns>
        public IPlatformFamily FindPlatformFamilyByCode(int code) => _platformFamilies.Find(item => item.BaselineInfo.Code == code);

        /// <summary>
        /// Find an EngineFamily by code.
        /// </summary>
        /// <param name="code">The code of the EngineFamily.</param>
        /// <returns>The EngineFamily, or null if not found.</returns>
        public IEngineFamily FindEngineFamilyByCode(int code) => _engineFamilies.Find(item => item.BaselineInfo.Code == code);

        /// <summary>
        /// Find a TransmissionFamily by code.
        /// </summary>
        /// <param name="code">The code of the TransmissionFamily.</param>
        /// <returns>The TransmissionFamily, or null if not found.</returns>
        public ITransmissionFamily FindTransmissionFamilyByCode(int code) => _transmissionFamilies.Find(item => item.BaselineInfo.Code == code);

        /// <summary>
        /// Find a PlatformFamily by name.
        /// </summary>
        /// <param name="familyName">The name of the PlatformFamily.</param>
        /// <returns>The PlatformFamily, or null if not found.</returns>
        public IPlatformFamily FindPlatformFamilyByName(string familyName) => _platformFamilies.Find(item => StringHelper.Equals(item.BaselineInfo.FamilyName, familyName));

        /// <summary>
        /// Find an EngineFamily by name.
        /// </summary>
        /// <param name="familyName">The name of the EngineFamily.</param>
        /// <returns>The EngineFamily, or null if not found.</returns>
        public IEngineFamily FindEngineFamilyByName(string familyName) => _engineFamilies.Find(item => StringHelper.Equals(item.BaselineInfo.FamilyName, familyName));

        /// <summary>
        /// Find a TransmissionFamily by name.
        /// </summary>
        /// <param name="familyName">The name of the TransmissionFamily.</param>
        /// <returns>The TransmissionFamily, or null if not found.</returns>
        public ITransmissionFamily FindTransmissionFamilyByName(string familyName) => _transmissionFamilies.Find(item => StringHelper.Equals(item.BaselineInfo.FamilyName, familyName));

        /// <summary>
        /// Find a list of Platforms by Family name.
        /// </summary>
        /// <param name="familyName">The PlatformFamily name.</param>
        /// <returns>The list of Platforms.</returns>
        public List<IPlatform> FindPlatformsByFamilyName(string familyName) => _platforms.FindAll(item => StringHelper.Equals(item.BaselineInfo.FamilyName, familyName)).ConvertAll(item => item as IPlatform);

        /// <summary>
        /// Find a list of Engines by Family name.
        /// </summary>
        /// <param name="familyName">The EngineFamily name.</param>
        /// <returns>The list of Engines.</returns>
        public List<IEngine> FindEnginesByFamilyName(string familyName) => _engines.FindAll(item => StringHelper.Equals(item.BaselineInfo.FamilyName, familyName)).ConvertAll(item => item as IEngine);

        /// <summary>
        /// Find a list of Transmissions by Family name.
        /// </summary>
        /// <param name="familyName">The TransmissionFamily name.</param>
        /// <returns>The list of Transmissions.</returns>
        public List<ITransmission> FindTransmissionsByFamilyName(string familyName) => _transmissions.FindAll(item => StringHelper.Equals(item.BaselineInfo.FamilyName, familyName)).ConvertAll(item => item as ITransmission);

        #endregion Component Finders

        #region CalcXXXMix routines

        /// <summary>
        /// Calculate the statistical mixes of regulatory classes passed through a stream, optionally filtered by year.
        /// </summary>
        /// <param name="year">Optional filter by year.</param>
        /// <returns>The mix of starting MY vehicles by regulatory class.</returns>
        public RCValue<bool> CalcRegClassMix(int? year = null) =>
            _vehicles.CalcRegClassMix(year);

        /// <summary>
        /// Calculate the statistical mix of alternative regulatory classes passed through a stream, optionally filtered by year.
        /// </summary>
        /// <param name="year">Optional filter by year.</param>
        /// <returns>The mix of starting vehicles by alternative regulatory class.</returns>
        public RCAltValue<bool> CalcAltRegClassMix(int? year = null) =>
            _vehicles.CalcAltRegClassMix(year);

        /// <summary>
        /// Calculate the statistical mix of vehicle classes passed through a stream, optionally filtered by year.
        /// </summary>
        /// <param name="year">Optional filter by year.</param>
        /// <returns>The mix of starting vehicles by vehicle class.</returns>
        public VCValue<bool> CalcVehClassMix(int? year = null) => 
            _vehicles.CalcVehClassMix(year);

        /// <summary>
        /// Calculate the statistical mix of fuel types passed through a stream, optionally filtered by year.
        /// </summary>
        /// <param name="year">Optional filter by year.</param>
        /// <returns>The mix of starting vehicles by fuel type.</returns>
        public FTValue<bool> CalcFuelTypeMix(int? year = null) => 
            _vehicles.CalcFuelTypeMix(year);

        #endregion CalcXXXMix routines
    }
}
