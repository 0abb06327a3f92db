namespace Garvirel.Cafe.MarketData {
    using BaselineInfo;
    using Design;
    using Generic;
    using System;
    using TechKeys;

    /// <summary>
    /// Exposes the baseline <see cref="BaselineVehicle"/>.
    /// </summary>
    [Serializable]
    public class Vehicle : OEMProduct<BaselineVehicle, IVehicleRevision>, IVehicle {
        #region Constructors

        /// <summary>
        /// Constructor to initialize BaselineInfo.
        /// </summary>
        /// <param name="baselineInfo">Baseline information.</param>
        public Vehicle(BaselineVehicle baselineInfo) : base(baselineInfo) {
            // The array has one slot per technology index, and every slot starts null.
            TechUtilization = new TechnologyUtilization[TechnologyIndexes.TechnologyCount];
        }

        #endregion

        #region Properties

        /// <summary>
        /// Returns the list of technologies that apply to vehicles.
        /// </summary>
        public override int[] TechnologyList => TechnologyIndexes.AllTechnologies;

        /// <summary>
        /// Gets the platform.
        /// </summary>
        public IPlatform Platform { get; private set; }

        /// <summary>
        /// Gets the engine.
        /// </summary>
        public IEngine Engine { get; private set; }

        /// <summary>
        /// Gets the transmission.
        /// </summary>
        public ITransmission Transmission { get; private set; }

        /// <summary>
        /// Gets a reference to the CAFE <see cref="Vehicle"/> for which a zev
        /// reference applies (if a zev reference exists).
        /// </summary>
        public IVehicle ZevReferenceVehicle { get; private set; }

        #endregion

        #region Overridden Revision properties

        /// <summary>
        /// These members read the current revision, so they follow CreateRevision; the validation
        /// in LinkToIndustry reads BaselineInfo instead.
        /// </summary>
        public string Brand => RevisionInfo.Brand;

        public string Model => RevisionInfo.Model;

        public string Nameplate => RevisionInfo.Nameplate;

        public int PlatformCode => RevisionInfo.PlatformCode;

        public int EngineCode => RevisionInfo.EngineCode;

        public int TransmissionCode => RevisionInfo.TransmissionCode;

        public FuelValue FuelEconomy => RevisionInfo.FuelEconomy;

        public FuelValue FuelShare => RevisionInfo.FuelShare;

        public FuelType FuelType => RevisionInfo.FuelType;

        public double Sales => RevisionInfo.Sales;

        public double Msrp => RevisionInfo.Msrp;

        public RegulatoryClass RegClass => RevisionInfo.RegClass;

        public SafetyClass SafetyClass => RevisionInfo.SafetyClass;

        public VehicleClass VehicleClass => RevisionInfo.VehicleClass;

        public TechnologyClass TechnologyClass => RevisionInfo.TechnologyClass;

        public EngineTechnologyClass EngineTechnologyClass => RevisionInfo.EngineTechnologyClass;

        public bool IsZevCandidate => RevisionInfo.IsZevCandidate;

        public int? ZEVCandidate => RevisionInfo.ZEVCandidate;

        public int ZevApplicationYear => RevisionInfo.ZevApplicationYear;

        public int ZevReferenceVehicleCode => RevisionInfo.ZevReferenceVehicleCode;

        public bool CARBAgreement => RevisionInfo.CARBAgreement;

        public Origin Origin => RevisionInfo.Origin;

        public VehicleStyle Style => RevisionInfo.Style;

        public VehicleFrame Structure => RevisionInfo.Structure;

        public DriveType Drive => RevisionInfo.Drive;

        public double Footprint => RevisionInfo.Footprint;

        public double CurbWeightMR0 => RevisionInfo.CurbWeightMR0;

        public double CurbWeight => RevisionInfo.CurbWeight;

        public double GVWR => RevisionInfo.GVWR;

        public double GCWR => RevisionInfo.GCWR;

        public double FuelCapacity => RevisionInfo.FuelCapacity;

        public HEVType HevType => RevisionInfo.HevType;

        #endregion

        #region Overridden methods

        IAnnualValue<IVehicleRevision> IVehicle.Revisions => Revisions;

        /// <summary>
        /// Validates and links the vehicle to an industry.
        /// </summary>
        /// <param name="industry"></param>
        public override void LinkToIndustry(IIndustry industry) {
            // The base call sets Industry and Manufacturer before the cross-checks below read
            // them.
            base.LinkToIndustry(industry);

            // Cross validate Industry objects and Baseline values
            string annot = string.Empty;
            // Every error is gathered into one message so that a single load reports all the
            // problems with this vehicle.
            string errHead = $"Vehicle (Code:{Code},Mfr:{ManufacturerName}): ";

            // Sales must have at least 1 valid model year
            if (BaselineInfo.Sales < 0)
                annot += errHead + "does not have any valid production years.\n";

            // Mfr becomes null if the name is not found
            if (Manufacturer == null)
                annot += errHead + "Manufacturer Name is not valid.\n";

            // Drivetrain type, require engine and transmission if mild or no hybrid
            HEVType hevType = BaselineInfo.HevType;
            // Only conventional and mild-hybrid drivetrains must have an engine and a
            // transmission. Other hybrid types leave both unassigned.
            bool requireTran = hevType == HEVType.NotApplicable || hevType == HEVType.MildHybrid;
            bool requireEng = hevType == HEVType.NotApplicable || hevType == HEVType.MildHybrid;

            // Transmission
            if (requireTran) {
                Transmission = industry.FindTransmissionByCode(BaselineInfo.TransmissionCode);
                if (Transmission == null)
                    annot += errHead + "Transmission Code is not valid.\n";
            }

            // Engine
            if (requireEng) {
                Engine = industry.FindEngineByCode(BaselineInfo.EngineCode);
                if (Engine == null)
                    annot += errHead + "Engine Code is not valid.\n";
            }

            // Platform
            Platform = industry.FindPlatformByCode(BaselineInfo.PlatformCode);
            if (Platform == null)
                annot += errHead + "Platform Code is not valid.\n";

            // Connect to the zev reference car (optional)
            if (IsZevCandidate && ZevReferenceVehicleCode != 0) {
                // A reference code of 0 means there is no reference vehicle, so no lookup is made.
                ZevReferenceVehicle = industry.FindVehicleByCode(ZevReferenceVehicleCode);
                if (ZevReferenceVehicle == null)
                    annot += errHead + "ZEV Reference Vehicle Code is not valid.\n";
            }

            // Handle Baseline Fuel States
            annot += CrossValidateBaselineFuelStates(errHead, requireEng);

            // Throw exception upon error (this will cause the load errors to fail)
            if (annot.Length > 0)
                throw new Exception(annot);
        }

        /// <summary>
        /// Get vehicle platform revision/baseline for given year.
        /// </summary>
        /// <param name="year">Model year.</param>
        /// <returns></returns>
        public IOEMComponentRevision GetPlatformRevision(int year, bool closestMatch = false) {
            // GetRevision returns null before any revisions exist, and reading PlatformCode would
            // then throw; Manufacturer must also be set.
            IVehicleRevision vehRevision = GetRevision(year);
            int platformCode = vehRevision.PlatformCode;
            IPlatform platform = Manufacturer.FindPlatformByCode(platformCode);
            return GetComponentRevision(platform, year, vehRevision.TechKey, closestMatch);
        }

        /// <summary>
        /// Get vehicle engine revision/baseline for given year.
        /// </summary>
        /// <param name="year">Model year.</param>
        /// <returns></returns>
        public IOEMComponentRevision GetEngineRevision(int year, bool closestMatch = false) {
            IVehicleRevision vehRevision = GetRevision(year);
            int engCode = vehRevision.EngineCode;
            IEngine engine = Manufacturer.FindEngineByCode(engCode);
            return GetComponentRevision(engine, year, vehRevision.TechKey, closestMatch);
        }

        /// <summary>
        /// Get vehicle transmission revision/baseline for given year.
        /// </summary>
        /// <param name="year">Model year.</param>
        /// <returns></returns>
        public IOEMComponentRevision GetTransmissionRevision(int year, bool closestMatch = false) {
            IVehicleRevision vehRevision = GetRevision(year);
            int tranCode = vehRevision.TransmissionCode;
            ITransmission transmission = Manufacturer.FindTransmissionByCode(tranCode);
            return GetComponentRevision(transmission, year, vehRevision.TechKey, closestMatch);
        }

        /// <summary>
        /// Shared function to get the latest component revision given a year.
        /// </summary>
        /// <param name="component"></param>
        /// <param name="maxYear"></param>
        /// <param name="vehTechKey"></param>
        /// <returns></returns>
        private IOEMComponentRevision GetComponentRevision(
            IOEMComponent component, int maxYear, TechKey128 vehTechKey, bool closestMatch) 
        {
            if (component != null) {
                // The vehicle key is masked to this component's technologies, so vehicle-only
                // technologies do not block a match.
                vehTechKey = vehTechKey & TechKey128.BuildKey(component.TechnologyList);
                // The search is capped at the component's last analysis year and walks backward,
                // so the latest qualifying year is returned.
                maxYear = Math.Min(maxYear, component.Revisions.MaxYear);
                if (closestMatch) {                    
                    for (int y = maxYear; y >= component.Revisions.MinYear; y--) {
                        // The closest match accepts the latest year whose component key the masked
                        // vehicle key meets or exceeds under TechKey128's ordering.
                        if (vehTechKey >= component.Revisions[y].TechKey)
                            return component.Revisions[y];
                    }
                } 
                else {
                    for (int y = maxYear; y >= component.Revisions.MinYear; y--) {
                        if (vehTechKey == component.Revisions[y].TechKey)
                            return component.Revisions[y];
                    }
                }
            }

            // Returns null when the component is missing or no year matches.
            return null;
        }

        protected override IVehicleRevision CreateNewRevision(int newYear) {
            IVehicleRevision last = RevisionInfo;
            // The first revision copies the baseline, and later ones copy the current revision.
            // This runs in the base constructor before the Vehicle constructor body.
            return !HasRevisions ? new VehicleRevision(newYear, this) : new VehicleRevision(newYear, last);
        }

        /// <summary>
        /// Cross validates FuelStates.
        /// </summary>
        private string CrossValidateBaselineFuelStates(string errHeader, bool requireEng) {
            string anno = string.Empty;

            // Determine what the engine state types should be
            FuelType engFuelState = Engine == null ? FuelType.None : Engine.BaselineInfo.Fuel;

            // Get the (raw) fuel share and fuel economies from the vehicle baseline as the 
            // model's properties may adjust them (ex. Drops the MR if engine state is DSL).
            FuelValue fuelEconomy = BaselineInfo.FuelEconomy;
            // Share and economy are indexed by the engine's fuel. Any value of 0 or less counts as
            // missing.
            FuelValue fuelShare = BaselineInfo.FuelShare;

            // Handle traditional engines
            if (engFuelState != FuelType.None) {
                var objName = $"Engine is listed as using {engFuelState} Fuel";
                var propName = $"Vehicle {engFuelState}";

                // Verify Fuel Share requirement
                if (fuelShare[engFuelState] <= 0.0)
                    anno += $"{errHeader}{objName}, but {propName} Fuel Share is not specified or not valid.\n";

                // Verify Fuel Economy requirement
                if (fuelEconomy[engFuelState] <= 0.0)
                    anno += $"{errHeader}{objName}, but {propName} Fuel Economy is not specified or not valid.\n";
            }
            // No Engine fuel share or fuel economies allowed unless engine is not yet linked
            else if (requireEng) {
                // With no linked engine while one is required, a vehicle must not give a share or
                // economy for these fuels. This check runs after an engine lookup that failed.
                var combined = new[] {FuelType.Gasoline, FuelType.Diesel, FuelType.CNG};
                foreach (var fuel in combined) {
                    var annot = $"but the Engine is not listed as using {fuel} Fuel.";

                    // Verify Fuel Share state
                    if (fuelShare[fuel] > 0.0)
                        anno += $"{errHeader}Vehicle specifies a {fuel} Fuel Share, {annot}\n";

                    // Verify Fuel Economy state
                    if (fuelEconomy[fuel] > 0.0)
                        anno += $"{errHeader}Vehicle specifies a {fuel} Fuel Economy, {annot}\n";
                }
            }

            return anno;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Clears the engine assignment. Returns true if an engine was assigned.
        /// </summary>
        /// <returns></returns>
        public bool ClearEngine() {
            // Returns true only if an engine was assigned, so a caller can tell whether anything
            // changed.
            if (Engine != null) {
                Engine = null;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Clears the transmission assignment. Returns true if a transmission was assigned.
        /// </summary>
        /// <returns></returns>
        public bool ClearTransmission() {
            if (Transmission != null) {
                Transmission = null;
                return true;
            }
            return false;
        }

        #endregion
    }
}
