/*
 * Holds one model year's data for a vehicle. Attributes fixed in the vehicle's baseline info are
 * not stored here; each access reads them again through Vehicle.BaselineInfo. Per-year values such
 * as codes, fuel data, sales, price, weights, regulatory class and HEV type are settable
 * properties that InitializeInternal copies from an IVehicleInfo. The cost and result properties
 * are stored here for other code to assign.
 */
using System;
using Garvirel.Cafe.MarketData.BaselineInfo;
using Garvirel.Cafe.MarketData.Design;

namespace Garvirel.Cafe.MarketData
{
    [Serializable]
    public class VehicleRevision : ProductRevision, IVehicleRevision
    {
        public VehicleRevision(int year, IVehicle veh)
            : base(year, veh)
        {
        }

        /// <summary>
        /// Takes an existing revision instead of a vehicle; both constructors pass everything
        /// straight to the base class.
        /// </summary>
        public VehicleRevision(int year, IVehicleRevision revision)
            : base(year, revision)
        {
        }

        /// <summary>
        /// The cast throws InvalidCastException if Product is not an IVehicle, and every
        /// baseline-backed property below depends on it.
        /// </summary>
        public IVehicle Vehicle { get { return (IVehicle)Product; } }

        public BaselineVehicle BaselineInfo { get { return Vehicle.BaselineInfo; } }

        /// <summary>
        /// These read-through properties have no setters, so they cannot differ per revision and
        /// always match the current baseline object.
        /// </summary>
        public string Brand { get { return BaselineInfo.Brand; } }
        public string Model { get { return BaselineInfo.Model; } }
        public string Nameplate { get { return BaselineInfo.Nameplate; } }

        public int PlatformCode { get; set; }

        public int EngineCode { get; set; }

        public int TransmissionCode { get; set; }

        public FuelValue FuelEconomy { get; set; }
        public FuelValue FuelShare { get; set; }
        
        /// <summary>
        /// Derived from FuelShare rather than stored, so assigning a new FuelShare also changes
        /// this value.
        /// </summary>
        public FuelType FuelType { get { return FuelShare.FuelType; } }

        public double Sales { get; set; }

        public double Msrp { get; set; }

        public bool IsReclassifiable { get { return BaselineInfo.IsReclassifiable; } }

        public RegulatoryClass RegClass { get; set; }

        public SafetyClass SafetyClass { get { return BaselineInfo.SafetyClass; } }

        public VehicleClass VehicleClass { get { return BaselineInfo.VehicleClass; } }

        public TechnologyClass TechnologyClass { get { return BaselineInfo.TechnologyClass; } }

        public EngineTechnologyClass EngineTechnologyClass { get { return BaselineInfo.EngineTechnologyClass; } }

        public bool IsZevCandidate { get { return BaselineInfo.IsZevCandidate; } }

        public int? ZEVCandidate { get { return BaselineInfo.ZEVCandidate; } }

        public int ZevApplicationYear { get { return BaselineInfo.ZevApplicationYear; } }

        public int ZevReferenceVehicleCode { get { return BaselineInfo.ZevReferenceVehicleCode; } }

        public bool CARBAgreement { get { return BaselineInfo.CARBAgreement; } }

        public Origin Origin { get { return BaselineInfo.Origin; } }

        public VehicleStyle Style { get { return BaselineInfo.Style; } }

        public VehicleFrame Structure { get { return BaselineInfo.Structure; } }

        public DriveType Drive { get { return BaselineInfo.Drive; } }

        public double Footprint { get; set; }

        public double CurbWeightMR0 { get { return BaselineInfo.CurbWeightMR0; } }

        public double CurbWeight { get; set; }

        public double GVWR { get; set; }

        public double GCWR { get; set; }

        public double FuelCapacity { get { return BaselineInfo.FuelCapacity; } }
       

        public HEVType HevType { get; set; }

        public ComplianceCosts ComplianceCosts { get; set; }
        public AuxiliaryHEVCosts AuxiliaryHevCosts { get; set; }
        public OwnershipCosts InitOwnershipCosts { get; set; }
        public OwnershipCosts OwnershipCosts { get; set; }
        public double Payback { get; set; }
        public double PaybackTCO { get; set; }
        public double ZEVCredits { get; set; }

        protected override void InitializeInternal(IOEMProductInfo productInfo)
        {
            base.InitializeInternal(productInfo);

            // Throws InvalidCastException if productInfo is not an IVehicleInfo; the base step
            // above has already run by then.
            IVehicleInfo info = (IVehicleInfo)productInfo;
            PlatformCode = info.PlatformCode;
            EngineCode = info.EngineCode;
            TransmissionCode = info.TransmissionCode;
            FuelEconomy = info.FuelEconomy;
            FuelShare = info.FuelShare;
            HevType = info.HevType;
            Sales = info.Sales;
            Msrp = info.Msrp;
            RegClass = info.RegClass;
            Footprint = info.Footprint;
            CurbWeight = info.CurbWeight;
            GVWR = info.GVWR;
            GCWR = info.GCWR;
            TechKey = info.TechKey;
            // Each call replaces the four cost objects with new instances, which discards any
            // costs computed earlier. Payback, PaybackTCO and ZEVCredits are not reset here and
            // keep their previous values.
            ComplianceCosts = new ComplianceCosts();
            AuxiliaryHevCosts = new AuxiliaryHEVCosts();
            InitOwnershipCosts = new OwnershipCosts();
            OwnershipCosts = new OwnershipCosts();
        }
    }
}
