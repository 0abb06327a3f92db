using System;
using Garvirel.Cafe.Generic;

namespace Garvirel.Cafe.Data
{
    #region GeneralEffects Class

    /// <summary>
    /// General fleet effects of a policy alternative.
    /// </summary>
    [Serializable()]
    public sealed class GeneralEffects : ICloneable
    {
        #region Constructors

        /// <summary>
        /// Private, so the only way to obtain a copy is through Clone().
        /// </summary>
        private GeneralEffects(GeneralEffects prototype)
        {
            // Each series is taken through Clone() rather than shared, so the copy and the
            // prototype hold separate references.
            this.Sales = prototype.Sales.Clone();
            this.CurbWeight = prototype.CurbWeight.Clone();
            this.Footprint = prototype.Footprint.Clone();
            this.WorkFactor = prototype.WorkFactor.Clone();
        }

        /// <summary>
        /// Every series starts as a new RCAltFuelValue, so AppendValue and the getters never meet a
        /// null property on a newly built instance.
        /// </summary>
        public GeneralEffects()
        {
            this.Sales = new RCAltFuelValue();
            this.CurbWeight = new RCAltFuelValue();
            this.Footprint = new RCAltFuelValue();
            this.WorkFactor = new RCAltFuelValue();
        }
        #endregion

        #region ICloneable Members

        /// <summary>
        /// The ICloneable form forwards to the typed Clone, so both return the same kind of copy.
        /// </summary>
        object ICloneable.Clone()
        {
            return this.Clone();
        }

        public GeneralEffects Clone()
        {
            return new GeneralEffects(this);
        }
        #endregion
        #region Public Instance Methods

        /// <summary>
        /// Adds the specified effects to these effects.
        /// </summary>
        /// <param name="value">The effects to be added.</param>
        public void AppendValue(GeneralEffects value)
        {
            // Unlike the other AppendValue methods, this one uses the + operator, so each property
            // is reassigned to whatever the operator returns instead of being appended item by
            // item in place. A reference to Sales taken before the call need not reflect the sum.
            // A null value throws NullReferenceException.
            this.Sales += value.Sales;
            this.CurbWeight += value.CurbWeight;
            this.Footprint += value.Footprint;
            this.WorkFactor += value.WorkFactor;
        }
        #endregion

        #region Public Instance Properties

        /// <summary>
        /// Gets the vehicle sales effects.
        /// </summary>
        public RCAltFuelValue Sales
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the vehicle curb weight effects.
        /// </summary>
        public RCAltFuelValue CurbWeight
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the vehicle footprint effects.
        /// </summary>
        public RCAltFuelValue Footprint
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the vehicle work factor effects.
        /// </summary>
        public RCAltFuelValue WorkFactor
        {
            get;
            private set;
        }
        #endregion

    }
    #endregion

    #region EnergyConsumptionEffects Class

    /// <summary>
    /// The effects of a policy alternative on energy consumption.
    /// </summary>
    [Serializable()]
    public sealed class EnergyConsumptionEffects : ICloneable
    {
        #region Constructors

        private EnergyConsumptionEffects(EnergyConsumptionEffects prototype)
        {
            // Each series goes through its own Clone() instead of sharing the prototype's
            // reference. AppendValue changes items in place, so a shared reference would let an
            // append to the copy show up in the prototype.
            this.Fleet = prototype.Fleet.Clone();
            this.VMT = prototype.VMT.Clone();
            this.BTU = prototype.BTU.Clone();
            this.Gallons = prototype.Gallons.Clone();
            this.RatedGallons = prototype.RatedGallons.Clone();
            this.NativeUnits = prototype.NativeUnits.Clone();
        }

        /// <summary>
        /// Every series starts as a new RCAltFuelValue, so AppendValue and the fuel economy queries
        /// never meet a null property on a new instance.
        /// </summary>
        public EnergyConsumptionEffects()
        {
            this.Fleet = new RCAltFuelValue();
            this.VMT = new RCAltFuelValue();
            this.BTU = new RCAltFuelValue();
            this.Gallons = new RCAltFuelValue();
            this.RatedGallons = new RCAltFuelValue();
            this.NativeUnits = new RCAltFuelValue();
        }
        #endregion

        #region ICloneable Members

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        public EnergyConsumptionEffects Clone()
        {
            return new EnergyConsumptionEffects(this);
        }
        #endregion

        #region Public Instance Methods

        /// <summary>
        /// Adds the given effects to these effects.
        /// </summary>
        public void AppendValue(EnergyConsumptionEffects value)
        {
            // The loop bound comes from RCAltFuelValue.Classes, so both instances' Items are
            // indexed by the same class positions and must have at least that many entries. Items
            // are changed in place, so this.Fleet and the other properties stay the same objects
            // after the call.
            Int32 count = RCAltFuelValue.Classes.Length;

            for (Int32 i = 0; i < count; i++)
            {
                this.Fleet.Items[i].Append(value.Fleet.Items[i]);
                this.VMT.Items[i].Append(value.VMT.Items[i]);
                this.BTU.Items[i].Append(value.BTU.Items[i]);
                this.Gallons.Items[i].Append(value.Gallons.Items[i]);
                this.RatedGallons.Items[i].Append(value.RatedGallons.Items[i]);
                this.NativeUnits.Items[i].Append(value.NativeUnits.Items[i]);
            }
        }

        /// <summary>
        /// Calculates rated fuel economy by dividing rated VMT by rated 
        /// gallons for given RegulatoryClass and FuelType
        /// </summary>
        public double GetRatedFuelEconomy(RegulatoryClass regClass, FuelType fuelType)
        {
            // Rated and on-road fuel economy share the same VMT numerator; only the gallons series
            // differs.
            return this.CalcFuelEconomy(regClass, fuelType, this.RatedGallons);
        }

        /// <summary>
        /// Calculates on-road fuel economy by dividing on-road VMT by
        /// on-road gallons for given RegulatoryClass and FuelType
        /// </summary>
        public double GetOnRoadFuelEconomy(RegulatoryClass regClass, FuelType fuelType)
        {
            // Uses Gallons as the divisor, so a class/fuel with zero on-road gallons returns 0.
            return this.CalcFuelEconomy(regClass, fuelType, this.Gallons);
        }

        /// <summary>
        /// Calculates fuel economy by dividing VMT by gallons for the
        /// given RegulatoryClass and FuelType
        /// </summary>
        private double CalcFuelEconomy(RegulatoryClass regClass, FuelType fuelType, 
            RCAltFuelValue gallons)
        {
            // The divisor is the gallons series passed in, summed for the class and fuel, and the
            // VMT sum is the numerator. A zero divisor returns 0 instead of dividing, so a
            // class/fuel with no fuel use reports 0. Example: 30,000 VMT over 1,000 gallons gives
            // 30.
            double rawGallons = gallons.CalcSum(regClass)[fuelType];
            if (rawGallons != 0)
                return this.VMT.CalcSum(regClass)[fuelType] / rawGallons;
            else
                return 0;

        }

        /// <summary>
        /// Calculates fuel share for RegulatoryClass and FuelType by
        /// dividing VMT for the RegulatoryClass and FuelType by the total 
        /// VMT for the Reg Class (or ALL)
        /// </summary>
        public double GetFuelShare(RegulatoryClass regClass, FuelType fuelType)
        {
            // FuelType.All is answered as a share of 1.0 without reading VMT, so the all-fuels row
            // is always 100% even when the class has no VMT.
            if (fuelType == FuelType.All)
                return 1.0;
            else
            {
                FuelValue vmt = this.VMT.CalcSum(regClass);
                // The share is this fuel's VMT over the class's VMT across all fuels, both taken
                // from the same class sum. Example: 250 of 1,000 VMT gives 0.25. A class with no
                // VMT gives 0.
                return (vmt.Total != 0) ? vmt[fuelType] / vmt.Total : 0;
            }
        }

        #endregion

        #region Public Instance Properties

        /// <summary>
        /// Gets the fleet size.
        /// </summary>
        public RCAltFuelValue Fleet
        {
            get;
            private set;
        }

        ///<summary>Gets the VMT.</summary>
        public RCAltFuelValue VMT
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the energy figure in BTU.
        /// </summary>
        public RCAltFuelValue BTU
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the fuel figure in gallons/Joules.
        /// </summary>
        public RCAltFuelValue Gallons
        {
            get;
            private set;
        }

        private RCAltFuelValue _ratedGallons;

        /// <summary>
        /// Gets fuel/Joules used based on EPA rated MPG.
        /// </summary>
        public RCAltFuelValue RatedGallons
        {
            // Reads and writes go straight to _ratedGallons; the setter is private, so only the
            // constructors assign it.
            get { return this._ratedGallons; }
            private set { this._ratedGallons = value; }
        }

        /// <summary>
        /// Gets the value in native units, which are identical to 
        ///  gallons/Joules in all cases.
        /// </summary>
        public RCAltFuelValue NativeUnits
        {
            get;
            private set;
        }

        #endregion
    }
    #endregion

    #region EmissionEffects Class

    /// <summary>
    /// The effects of a policy alternative on pollutant emissions.
    /// </summary>
    [Serializable()]
    public sealed class EmissionEffects : ICloneable
    {
        #region Constructors

        private EmissionEffects(EmissionEffects prototype)
        {
            // Each series is taken through Clone() rather than shared; AppendValue changes items
            // in place, so a shared reference would link the copy to the prototype.
            this.UpstreamCO = prototype.UpstreamCO.Clone();
            this.UpstreamVOC = prototype.UpstreamVOC.Clone();
            this.UpstreamNOx = prototype.UpstreamNOx.Clone();
            this.UpstreamSO2 = prototype.UpstreamSO2.Clone();
            this.UpstreamPM = prototype.UpstreamPM.Clone();
            this.UpstreamCO2 = prototype.UpstreamCO2.Clone();
            this.UpstreamCH4 = prototype.UpstreamCH4.Clone();
            this.UpstreamN2O = prototype.UpstreamN2O.Clone();
            this.UpstreamAcetaldehyde = prototype.UpstreamAcetaldehyde.Clone();
            this.UpstreamAcrolein = prototype.UpstreamAcrolein.Clone();
            this.UpstreamBenzene = prototype.UpstreamBenzene.Clone();
            this.UpstreamButadiene = prototype.UpstreamButadiene.Clone();
            this.UpstreamFormaldehyde = prototype.UpstreamFormaldehyde.Clone();
            this.UpstreamDPM10 = prototype.UpstreamDPM10.Clone();
            this.UpstreamMTBE = prototype.UpstreamMTBE.Clone();
            this.TailpipeCO = prototype.TailpipeCO.Clone();
            this.TailpipeVOC = prototype.TailpipeVOC.Clone();
            this.TailpipeNOx = prototype.TailpipeNOx.Clone();
            this.TailpipeSO2 = prototype.TailpipeSO2.Clone();
            this.TailpipePM = prototype.TailpipePM.Clone();
            this.TailpipeCO2 = prototype.TailpipeCO2.Clone();
            this.TailpipeCH4 = prototype.TailpipeCH4.Clone();
            this.TailpipeN2O = prototype.TailpipeN2O.Clone();
            this.TailpipeAcetaldehyde = prototype.TailpipeAcetaldehyde.Clone();
            this.TailpipeAcrolein = prototype.TailpipeAcrolein.Clone();
            this.TailpipeBenzene = prototype.TailpipeBenzene.Clone();
            this.TailpipeButadiene = prototype.TailpipeButadiene.Clone();
            this.TailpipeFormaldehyde = prototype.TailpipeFormaldehyde.Clone();
            this.TailpipeDPM10 = prototype.TailpipeDPM10.Clone();
            this.TailpipeMTBE = prototype.TailpipeMTBE.Clone();
        }

        /// <summary>
        /// All thirty series start as new instances, so GetEmissions never hands back null for a
        /// supported pollutant.
        /// </summary>
        public EmissionEffects()
        {
            this.UpstreamCO = new RCAltFuelValue();
            this.UpstreamVOC = new RCAltFuelValue();
            this.UpstreamNOx = new RCAltFuelValue();
            this.UpstreamSO2 = new RCAltFuelValue();
            this.UpstreamPM = new RCAltFuelValue();
            this.UpstreamCO2 = new RCAltFuelValue();
            this.UpstreamCH4 = new RCAltFuelValue();
            this.UpstreamN2O = new RCAltFuelValue();
            this.UpstreamAcetaldehyde = new RCAltFuelValue();
            this.UpstreamAcrolein = new RCAltFuelValue();
            this.UpstreamBenzene = new RCAltFuelValue();
            this.UpstreamButadiene = new RCAltFuelValue();
            this.UpstreamFormaldehyde = new RCAltFuelValue();
            this.UpstreamDPM10 = new RCAltFuelValue();
            this.UpstreamMTBE = new RCAltFuelValue();
            this.TailpipeCO = new RCAltFuelValue();
            this.TailpipeVOC = new RCAltFuelValue();
            this.TailpipeNOx = new RCAltFuelValue();
            this.TailpipeSO2 = new RCAltFuelValue();
            this.TailpipePM = new RCAltFuelValue();
            this.TailpipeCO2 = new RCAltFuelValue();
            this.TailpipeCH4 = new RCAltFuelValue();
            this.TailpipeN2O = new RCAltFuelValue();
            this.TailpipeAcetaldehyde = new RCAltFuelValue();
            this.TailpipeAcrolein = new RCAltFuelValue();
            this.TailpipeBenzene = new RCAltFuelValue();
            this.TailpipeButadiene = new RCAltFuelValue();
            this.TailpipeFormaldehyde = new RCAltFuelValue();
            this.TailpipeDPM10 = new RCAltFuelValue();
            this.TailpipeMTBE = new RCAltFuelValue();
        }
        #endregion

        #region ICloneable Members

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        public EmissionEffects Clone()
        {
            return new EmissionEffects(this);
        }
        #endregion
        #region Public Instance Methods

        /// <summary>
        /// Adds the given effects to these effects.
        /// </summary>
        public void AppendValue(EmissionEffects value)
        {
            // Same per-class, in-place append as EnergyConsumptionEffects; both instances' Items
            // must cover every index in RCAltFuelValue.Classes.
            Int32 count = RCAltFuelValue.Classes.Length;

            for (Int32 i = 0; i < count; i++)
            {
                this.UpstreamCO.Items[i].Append(value.UpstreamCO.Items[i]);
                this.UpstreamVOC.Items[i].Append(value.UpstreamVOC.Items[i]);
                this.UpstreamNOx.Items[i].Append(value.UpstreamNOx.Items[i]);
                this.UpstreamSO2.Items[i].Append(value.UpstreamSO2.Items[i]);
                this.UpstreamPM.Items[i].Append(value.UpstreamPM.Items[i]);
                this.UpstreamCO2.Items[i].Append(value.UpstreamCO2.Items[i]);
                this.UpstreamCH4.Items[i].Append(value.UpstreamCH4.Items[i]);
                this.UpstreamN2O.Items[i].Append(value.UpstreamN2O.Items[i]);
                this.UpstreamAcetaldehyde.Items[i].Append(value.UpstreamAcetaldehyde.Items[i]);
                this.UpstreamAcrolein.Items[i].Append(value.UpstreamAcrolein.Items[i]);
                this.UpstreamBenzene.Items[i].Append(value.UpstreamBenzene.Items[i]);
                this.UpstreamButadiene.Items[i].Append(value.UpstreamButadiene.Items[i]);
                this.UpstreamFormaldehyde.Items[i].Append(value.UpstreamFormaldehyde.Items[i]);
                this.UpstreamDPM10.Items[i].Append(value.UpstreamDPM10.Items[i]);
                this.UpstreamMTBE.Items[i].Append(value.UpstreamMTBE.Items[i]);
                this.TailpipeCO.Items[i].Append(value.TailpipeCO.Items[i]);
                this.TailpipeVOC.Items[i].Append(value.TailpipeVOC.Items[i]);
                this.TailpipeNOx.Items[i].Append(value.TailpipeNOx.Items[i]);
                this.TailpipeSO2.Items[i].Append(value.TailpipeSO2.Items[i]);
                this.TailpipePM.Items[i].Append(value.TailpipePM.Items[i]);
                this.TailpipeCO2.Items[i].Append(value.TailpipeCO2.Items[i]);
                this.TailpipeCH4.Items[i].Append(value.TailpipeCH4.Items[i]);
                this.TailpipeN2O.Items[i].Append(value.TailpipeN2O.Items[i]);
                this.TailpipeAcetaldehyde.Items[i].Append(value.TailpipeAcetaldehyde.Items[i]);
                this.TailpipeAcrolein.Items[i].Append(value.TailpipeAcrolein.Items[i]);
                this.TailpipeBenzene.Items[i].Append(value.TailpipeBenzene.Items[i]);
                this.TailpipeButadiene.Items[i].Append(value.TailpipeButadiene.Items[i]);
                this.TailpipeFormaldehyde.Items[i].Append(value.TailpipeFormaldehyde.Items[i]);
                this.TailpipeDPM10.Items[i].Append(value.TailpipeDPM10.Items[i]);
                this.TailpipeMTBE.Items[i].Append(value.TailpipeMTBE.Items[i]);
            }
        }

        /// <summary>
        /// Returns the sum of upstream emissions for this class/fuel
        /// </summary>
        public double GetUpstreamEmissions(Pollutant pollutant, 
            RegulatoryClass regClass, FuelType fuelType)
        {
            // Sums the upstream series over regClass, then picks fuelType from that sum.
            return this.GetUpstreamEmissions(pollutant)
                .CalcSum(regClass)[fuelType];
        }

        /// <summary>
        /// Returns the upstream emissions for all classes/fuels
        /// </summary>
        public RCAltFuelValue GetUpstreamEmissions(Pollutant pollutant)
        {
            RCAltFuelValue upstreamVal;
            RCAltFuelValue tailpipeVal;
            // The lookup always yields both series, and the tailpipe one is discarded here.
            // Routing through GetEmissions keeps the pollutant-to-property mapping in a single
            // switch, and an unsupported pollutant throws ArgumentOutOfRangeException from there.
            this.GetEmissions(pollutant, out upstreamVal, out tailpipeVal);

            return upstreamVal;
        }

        /// <summary>
        /// Returns the sum of tailpipe emissions for this class/fuel
        /// </summary>
        public double GetTailpipeEmissions(Pollutant pollutant,
            RegulatoryClass regClass, FuelType fuelType)
        {
            // Sums the tailpipe series over regClass, then picks fuelType from that sum.
            return this.GetTailpipeEmissions(pollutant)
                .CalcSum(regClass)[fuelType];
        }

        /// <summary>
        /// Returns the tailpipe emissions for all classes/fuels
        /// </summary>
        public RCAltFuelValue GetTailpipeEmissions(Pollutant pollutant)
        {
            RCAltFuelValue upstreamVal;
            RCAltFuelValue tailpipeVal;
            // Same lookup as the upstream method; here the upstream series is the one discarded.
            this.GetEmissions(pollutant, out upstreamVal, out tailpipeVal);

            return tailpipeVal;
        }

        /// <summary>
        /// Returns the sum of tailpipe and upstream emissions for this
        /// class/fuel
        /// </summary>
        public double GetTotalEmissions(Pollutant pollutant,
            RegulatoryClass regClass, FuelType fuelType)
        {
            RCAltFuelValue upstreamVal;
            RCAltFuelValue tailpipeVal;
            this.GetEmissions(pollutant, out upstreamVal, out tailpipeVal);

            // Each side is summed over the class before the two are added. Example: upstream 2.0
            // plus tailpipe 3.5 gives 5.5 for the chosen class and fuel.
            return upstreamVal.CalcSum(regClass)[fuelType] + 
                tailpipeVal.CalcSum(regClass)[fuelType];
        }

        /// <summary>
        /// Retrieves upstream and tail pipe emissions for the specified 
        /// pollutant.
        /// </summary>
        /// <param name="pollutant">The pollutant.</param>
        /// <param name="upstream">The upstream emissions.</param>
        /// <param name="tailpipe">The tail pipe emissions.</param>
        public void GetEmissions(Pollutant pollutant, out RCAltFuelValue upstream,
            out RCAltFuelValue tailpipe)
        {
            // Every case must set both out parameters. The default throws, which is what lets the
            // compiler accept the method without assignments for other values. Adding a pollutant
            // takes an Upstream and a Tailpipe property, a line in both constructors and in
            // AppendValue, and a case here.
            switch (pollutant)
            {
                case Pollutant.CO:
                    upstream = this.UpstreamCO;
                    tailpipe = this.TailpipeCO;
                    break;
                case Pollutant.VOC:
                    upstream = this.UpstreamVOC;
                    tailpipe = this.TailpipeVOC;
                    break;
                case Pollutant.NOx:
                    upstream = this.UpstreamNOx;
                    tailpipe = this.TailpipeNOx;
                    break;
                case Pollutant.SO2:
                    upstream = this.UpstreamSO2;
                    tailpipe = this.TailpipeSO2;
                    break;
                case Pollutant.PM:
                    upstream = this.UpstreamPM;
                    tailpipe = this.TailpipePM;
                    break;
                case Pollutant.CO2:
                    upstream = this.UpstreamCO2;
                    tailpipe = this.TailpipeCO2;
                    break;
                case Pollutant.CH4:
                    upstream = this.UpstreamCH4;
                    tailpipe = this.TailpipeCH4;
                    break;
                case Pollutant.N2O:
                    upstream = this.UpstreamN2O;
                    tailpipe = this.TailpipeN2O;
                    break;
                case Pollutant.Acetaldehyde:
                    upstream = this.UpstreamAcetaldehyde;
                    tailpipe = this.TailpipeAcetaldehyde;
                    break;
                case Pollutant.Acrolein:
                    upstream = this.UpstreamAcrolein;
                    tailpipe = this.TailpipeAcrolein;
                    break;
                case Pollutant.Benzene:
                    upstream = this.UpstreamBenzene;
                    tailpipe = this.TailpipeBenzene;
                    break;
                case Pollutant.Butadiene:
                    upstream = this.UpstreamButadiene;
                    tailpipe = this.TailpipeButadiene;
                    break;
                case Pollutant.Formaldehyde:
                    upstream = this.UpstreamFormaldehyde;
                    tailpipe = this.TailpipeFormaldehyde;
                    break;
                case Pollutant.DPM10:
                    upstream = this.UpstreamDPM10;
                    tailpipe = this.TailpipeDPM10;
                    break;
                case Pollutant.MTBE:
                    upstream = this.UpstreamMTBE;
                    tailpipe = this.TailpipeMTBE;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("pollutant", "The specified pollutant is not supported.");
            }
        }
        #endregion

        #region Public Instance Properties

        /// <summary>Gets the upstream emissions of CO.</summary>
        public RCAltFuelValue UpstreamCO
        {
            get;
            private set;
        }

        /// <summary>Gets the upstream emissions of VOC.</summary>
        public RCAltFuelValue UpstreamVOC
        {
            get;
            private set;
        }

        /// <summary>Gets the upstream emissions of NOx.</summary>
        public RCAltFuelValue UpstreamNOx
        {
            get;
            private set;
        }

        /// <summary>Gets the upstream emissions of SO2.</summary>
        public RCAltFuelValue UpstreamSO2
        {
            get;
            private set;
        }

        /// <summary>Gets the upstream emissions of PM</summary>
        public RCAltFuelValue UpstreamPM
        {
            get;
            private set;
        }

        /// <summary>Gets the upstream emissions of CO2.</summary>
        public RCAltFuelValue UpstreamCO2
        {
            get;
            private set;
        }

        /// <summary>Gets the upstream emissions of CH4.</summary>
        public RCAltFuelValue UpstreamCH4
        {
            get;
            private set;
        }

        /// <summary>Gets the upstream emissions of N2O.</summary>
        public RCAltFuelValue UpstreamN2O
        {
            get;
            private set;
        }

        /// <summary>Gets the upstream emissions of Acetaldehyde.</summary>
        public RCAltFuelValue UpstreamAcetaldehyde
        {
            get;
            private set;
        }

        /// <summary>Gets the upstream emissions of Acrolein.</summary>
        public RCAltFuelValue UpstreamAcrolein
        {
            get;
            private set;
        }

        /// <summary>Gets the upstream emissions of Benzene.</summary>
        public RCAltFuelValue UpstreamBenzene
        {
            get;
            private set;
        }

        /// <summary>Gets the upstream emissions of Butadiene.</summary>
        public RCAltFuelValue UpstreamButadiene
        {
            get;
            private set;
        }

        /// <summary>Gets the upstream emissions of Formaldehyde.</summary>
        public RCAltFuelValue UpstreamFormaldehyde
        {
            get;
            private set;
        }

        /// <summary>Gets the upstream emissions of DPM10.</summary>
        public RCAltFuelValue UpstreamDPM10
        {
            get;
            private set;
        }

        /// <summary>Gets the upstream emissions of MTBE.</summary>
        public RCAltFuelValue UpstreamMTBE
        {
            get;
            private set;
        }

        /// <summary>Gets the tail pipe emissions of CO.</summary>
        public RCAltFuelValue TailpipeCO
        {
            get;
            private set;
        }

        /// <summary>Gets the tail pipe emissions of VOC.</summary>
        public RCAltFuelValue TailpipeVOC
        {
            get;
            private set;
        }

        /// <summary>Gets the tail pipe emissions of NOx.</summary>
        public RCAltFuelValue TailpipeNOx
        {
            get;
            private set;
        }

        /// <summary>Gets the tail pipe emissions of SO2.</summary>
        public RCAltFuelValue TailpipeSO2
        {
            get;
            private set;
        }

        /// <summary>Gets the tail pipe emissions of PM.</summary>
        public RCAltFuelValue TailpipePM
        {
            get;
            private set;
        }

        /// <summary>Gets the tail pipe emissions of CO2.</summary>
        public RCAltFuelValue TailpipeCO2
        {
            get;
            private set;
        }

        /// <summary>Gets the tail pipe emissions of CH4.</summary>
        public RCAltFuelValue TailpipeCH4
        {
            get;
            private set;
        }

        /// <summary>Gets the tail pipe emissions of N2O.</summary>
        public RCAltFuelValue TailpipeN2O
        {
            get;
            private set;
        }

        /// <summary>Gets the tail pipe emissions of Acetaldehyde.</summary>
        public RCAltFuelValue TailpipeAcetaldehyde
        {
            get;
            private set;
        }

        /// <summary>Gets the tail pipe emissions of Acrolein.</summary>
        public RCAltFuelValue TailpipeAcrolein
        {
            get;
            private set;
        }

        /// <summary>Gets the tail pipe emissions of Benzene.</summary>
        public RCAltFuelValue TailpipeBenzene
        {
            get;
            private set;
        }

        /// <summary>Gets the tail pipe emissions of Butadiene.</summary>
        public RCAltFuelValue TailpipeButadiene
        {
            get;
            private set;
        }

        /// <summary>Gets the tail pipe emissions of Formaldehyde.</summary>
        public RCAltFuelValue TailpipeFormaldehyde
        {
            get;
            private set;
        }

        /// <summary>Gets the tail pipe emissions of DPM10.</summary>
        public RCAltFuelValue TailpipeDPM10
        {
            get;
            private set;
        }

        /// <summary>Gets the tail pipe emissions of MTBE.</summary>
        public RCAltFuelValue TailpipeMTBE
        {
            get;
            private set;
        }
        #endregion
    }
    #endregion

    #region SafetyEffects Class

    /// <summary>
    /// The effects of a policy alternative on safety outcomes.
    /// </summary>
    [Serializable()]
    public sealed class SafetyEffects : ICloneable
    {
        #region Constructors

        private SafetyEffects(SafetyEffects prototype)
        {
            // Cloned rather than shared, since AppendValue changes the items of Fatalities in
            // place.
            this.Fatalities = prototype.Fatalities.Clone();
        }

        /// <summary>
        /// Fatalities starts as a new RCAltFuelValue, so AppendValue never meets a null property on
        /// a new instance.
        /// </summary>
        public SafetyEffects()
        {
            this.Fatalities = new RCAltFuelValue();
        }
        #endregion

        #region ICloneable Members

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        public SafetyEffects Clone()
        {
            return new SafetyEffects(this);
        }
        #endregion
        #region Public Instance Methods

        /// <summary>
        /// Adds the given effects to these effects.
        /// </summary>
        public void AppendValue(SafetyEffects value)
        {
            // Per-class, in-place append; Fatalities keeps its object identity, and a null value
            // throws NullReferenceException.
            Int32 count = RCAltFuelValue.Classes.Length;
            for (Int32 i = 0; i < count; i++)
            {
                this.Fatalities.Items[i].Append(value.Fatalities.Items[i]);
            }
        }
        #endregion

        #region Public Instance Properties

        public RCAltFuelValue Fatalities
        {
            get;
            private set;
        }
        #endregion
    }
    #endregion

    #region OwnerAndSocietalCosts Class

    /// <summary>
    /// Represents (initial technology costs + value change + 
    /// maintenance/repair) to vehicle owners.
    /// </summary>
    [Serializable()]
    public sealed class OwnerAndSocietalCosts : ICloneable
    {
        #region Constructors

        private OwnerAndSocietalCosts(OwnerAndSocietalCosts prototype)
        {
            // DiscountRate is a double and is assigned as is, so the copy carries the same rate.
            this.DiscountRate = prototype.DiscountRate;
            // Each cost series is taken through Clone() rather than shared; AppendValue changes
            // items in place, so a shared reference would tie the copy to the prototype.
            this.TechCosts = prototype.TechCosts.Clone();
            this.MaintRepairCosts = prototype.MaintRepairCosts.Clone();
            this.ValueLoss = prototype.ValueLoss.Clone();
            this.RelativeValueLoss = prototype.RelativeValueLoss.Clone();
            this.InitRetailFuelCosts = prototype.InitRetailFuelCosts.Clone();
            this.PreTaxFuelCosts = prototype.PreTaxFuelCosts.Clone();
            this.FuelTaxCosts = prototype.FuelTaxCosts.Clone();
            this.RetailFuelCosts = prototype.RetailFuelCosts.Clone();
            this.DriveSurplus = prototype.DriveSurplus.Clone();
            this.RefuelSurplus = prototype.RefuelSurplus.Clone();
            this.EconomicCosts = prototype.EconomicCosts.Clone();
            this.CongestionCosts = prototype.CongestionCosts.Clone();
            this.AccidentCosts = prototype.AccidentCosts.Clone();
            this.NoiseCosts = prototype.NoiseCosts.Clone();
            this.FatalityCosts = prototype.FatalityCosts.Clone();
            this.NonFatalCrashCosts = prototype.NonFatalCrashCosts.Clone();
            this.InitEmissionsCostsCO2 = prototype.InitEmissionsCostsCO2.Clone();
            this.EmissionsCostsCO = prototype.EmissionsCostsCO.Clone();
            this.EmissionsCostsVOC = prototype.EmissionsCostsVOC.Clone();
            this.EmissionsCostsNOx = prototype.EmissionsCostsNOx.Clone();
            this.EmissionsCostsSO2 = prototype.EmissionsCostsSO2.Clone();
            this.EmissionsCostsPM = prototype.EmissionsCostsPM.Clone();
            this.EmissionsCostsCO2 = prototype.EmissionsCostsCO2.Clone();
            this.EmissionsCostsCH4 = prototype.EmissionsCostsCH4.Clone();
            this.EmissionsCostsN2O = prototype.EmissionsCostsN2O.Clone();
        }

        /// <summary>
        /// The rate is stored as given, with no range check, and every cost series starts as a new
        /// RCAltFuelValue.
        /// </summary>
        public OwnerAndSocietalCosts(double discRate)
        {
            this.DiscountRate = discRate;
            this.TechCosts = new RCAltFuelValue();
            this.MaintRepairCosts = new RCAltFuelValue();
            this.ValueLoss = new RCAltFuelValue();
            this.RelativeValueLoss = new RCAltFuelValue();
            this.InitRetailFuelCosts = new RCAltFuelValue();
            this.PreTaxFuelCosts = new RCAltFuelValue();
            this.FuelTaxCosts = new RCAltFuelValue();
            this.RetailFuelCosts = new RCAltFuelValue();
            this.DriveSurplus = new RCAltFuelValue();
            this.RefuelSurplus = new RCAltFuelValue();
            this.EconomicCosts = new RCAltFuelValue();
            this.CongestionCosts = new RCAltFuelValue();
            this.AccidentCosts = new RCAltFuelValue();
            this.NoiseCosts = new RCAltFuelValue();
            this.FatalityCosts = new RCAltFuelValue();
            this.NonFatalCrashCosts = new RCAltFuelValue();
            this.InitEmissionsCostsCO2 = new RCAltFuelValue();
            this.EmissionsCostsCO = new RCAltFuelValue();
            this.EmissionsCostsVOC = new RCAltFuelValue();
            this.EmissionsCostsNOx = new RCAltFuelValue();
            this.EmissionsCostsSO2 = new RCAltFuelValue();
            this.EmissionsCostsPM = new RCAltFuelValue();
            this.EmissionsCostsCO2 = new RCAltFuelValue();
            this.EmissionsCostsCH4 = new RCAltFuelValue();
            this.EmissionsCostsN2O = new RCAltFuelValue();
        }
        #endregion

        #region ICloneable Members

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        public OwnerAndSocietalCosts Clone()
        {
            return new OwnerAndSocietalCosts(this);
        }
        #endregion
        #region Public Instance Methods

        /// <summary>
        /// Adds the given effects to these effects.
        /// </summary>
        public void AppendValue(OwnerAndSocietalCosts value)
        {
            // DiscountRate is not touched, so the result keeps this instance's rate whatever rate
            // the appended costs were built with. The index follows RCAltFuelValue.Classes, so
            // both instances' Items must have at least that many entries. A null value throws
            // NullReferenceException on the first access.
            Int32 count = RCAltFuelValue.Classes.Length;

            for (Int32 i = 0; i < count; i++)
            {
                this.TechCosts.Items[i].Append(value.TechCosts.Items[i]);
                this.MaintRepairCosts.Items[i].Append(value.MaintRepairCosts.Items[i]);
                this.ValueLoss.Items[i].Append(value.ValueLoss.Items[i]);
                this.RelativeValueLoss.Items[i].Append(value.RelativeValueLoss.Items[i]);
                this.InitRetailFuelCosts.Items[i].Append(value.InitRetailFuelCosts.Items[i]);
                this.PreTaxFuelCosts.Items[i].Append(value.PreTaxFuelCosts.Items[i]);
                this.FuelTaxCosts.Items[i].Append(value.FuelTaxCosts.Items[i]);
                this.RetailFuelCosts.Items[i].Append(value.RetailFuelCosts.Items[i]);
                this.DriveSurplus.Items[i].Append(value.DriveSurplus.Items[i]);
                this.RefuelSurplus.Items[i].Append(value.RefuelSurplus.Items[i]);
                this.EconomicCosts.Items[i].Append(value.EconomicCosts.Items[i]);
                this.CongestionCosts.Items[i].Append(value.CongestionCosts.Items[i]);
                this.AccidentCosts.Items[i].Append(value.AccidentCosts.Items[i]);
                this.NoiseCosts.Items[i].Append(value.NoiseCosts.Items[i]);
                this.FatalityCosts.Items[i].Append(value.FatalityCosts.Items[i]);
                this.NonFatalCrashCosts.Items[i].Append(value.NonFatalCrashCosts.Items[i]);
                this.InitEmissionsCostsCO2.Items[i].Append(value.InitEmissionsCostsCO2.Items[i]);
                this.EmissionsCostsCO.Items[i].Append(value.EmissionsCostsCO.Items[i]);
                this.EmissionsCostsVOC.Items[i].Append(value.EmissionsCostsVOC.Items[i]);
                this.EmissionsCostsNOx.Items[i].Append(value.EmissionsCostsNOx.Items[i]);
                this.EmissionsCostsSO2.Items[i].Append(value.EmissionsCostsSO2.Items[i]);
                this.EmissionsCostsPM.Items[i].Append(value.EmissionsCostsPM.Items[i]);
                this.EmissionsCostsCO2.Items[i].Append(value.EmissionsCostsCO2.Items[i]);
                this.EmissionsCostsCH4.Items[i].Append(value.EmissionsCostsCH4.Items[i]);
                this.EmissionsCostsN2O.Items[i].Append(value.EmissionsCostsN2O.Items[i]);
            }
        }

        /// <summary>
        /// Retrieves the emissions cost for the specified pollutant, 
        /// regulatory class, and fuel type.
        /// </summary>
        public double GetEmissionsCosts(Pollutant pollutant,
            RegulatoryClass regClass, FuelType fuelType)
        {
            // An unsupported pollutant throws before regClass or fuelType are looked at.
            return this.GetEmissionsCosts(pollutant).CalcSum(regClass)[fuelType];
        }

        /// <summary>
        /// Returns the emissions costs for this pollutant
        /// </summary>
        public RCAltFuelValue GetEmissionsCosts(Pollutant pollutant)
        {
            // Only these eight pollutants have cost properties. The air toxics that
            // EmissionEffects carries (Acetaldehyde through MTBE) fall to the default and throw
            // ArgumentOutOfRangeException. CO2 maps to EmissionsCostsCO2, never to
            // InitEmissionsCostsCO2.
            switch (pollutant)
            {
                case Pollutant.CO:
                    return this.EmissionsCostsCO;
                case Pollutant.VOC:
                    return this.EmissionsCostsVOC;
                case Pollutant.NOx:
                    return this.EmissionsCostsNOx;
                case Pollutant.SO2:
                    return this.EmissionsCostsSO2;
                case Pollutant.PM:
                    return this.EmissionsCostsPM;
                case Pollutant.CO2:
                    return this.EmissionsCostsCO2;
                case Pollutant.CH4:
                    return this.EmissionsCostsCH4;
                case Pollutant.N2O:
                    return this.EmissionsCostsN2O;
                    default:
                    throw new ArgumentOutOfRangeException("pollutant", "The specified pollutant is not supported.");
            }
        }
        #endregion

        #region Public Instance Properties

        /// <summary>
        /// The discount rate used to discount costs to CBTY.
        /// </summary>
        public Double DiscountRate
        {
            get;
            private set;
        }

        /// <summary>
        /// Initial Technology Costs for owners.
        /// </summary>
        public RCAltFuelValue TechCosts
        {
            get;
            private set;
        }

        /// <summary>
        /// Maintenance and Repair Costs for owners.
        /// </summary>
        public RCAltFuelValue MaintRepairCosts
        {
            get;
            private set;
        }

        /// <summary>
        /// Value loss to owners.
        /// </summary>
        public RCAltFuelValue ValueLoss
        {
            get;
            private set;
        }

        /// <summary>
        /// The relative Value loss to owners.
        /// </summary>
        public RCAltFuelValue RelativeValueLoss
        {
            get;
            private set;
        }


        /// <summary>
        /// Gets the initial retail fuel price.
        /// </summary>
        public RCAltFuelValue InitRetailFuelCosts
        {
            get;
            private set;
        }


        /// <summary>
        /// Gets the pre-tax fuel price.
        /// </summary>
        public RCAltFuelValue PreTaxFuelCosts
        {
            get;
            private set;
        }


        /// <summary>
        /// Gets the fuel taxes.
        /// </summary>
        public RCAltFuelValue FuelTaxCosts
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the retail price of the fuel for this class/fuel.
        /// </summary>
        public RCAltFuelValue RetailFuelCosts
        {
            get;
            private set;
        }

        /// <summary>Gets the drive-side consumer surplus.</summary>
        public RCAltFuelValue DriveSurplus
        {
            get;
            private set;
        }


        /// <summary>Gets the refueling-side consumer surplus.</summary>
        public RCAltFuelValue RefuelSurplus
        {
            get;
            private set;
        }


        /// <summary>
        /// Gets the economic costs.
        /// </summary>
        public RCAltFuelValue EconomicCosts
        {
            get;
            private set;
        }


        /// <summary>
        /// Gets the congestion costs.
        /// </summary>
        public RCAltFuelValue CongestionCosts
        {
            get;
            private set;
        }


        /// <summary>
        /// Gets the accident costs.
        /// </summary>
        public RCAltFuelValue AccidentCosts
        {
            get;
            private set;
        }


        /// <summary>
        /// Gets the noise costs.
        /// </summary>
        public RCAltFuelValue NoiseCosts
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the fatality costs.
        /// </summary>
        public RCAltFuelValue FatalityCosts
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the non-fatal crash costs.
        /// </summary>
        public RCAltFuelValue NonFatalCrashCosts
        {
            get;
            private set;
        }


        /// <summary>
        /// Gets the initial emission damage cost of CO2.
        /// </summary>
        public RCAltFuelValue InitEmissionsCostsCO2
        {
            get;
            private set;
        }


        /// <summary>
        /// Gets the emissions damage costs of CO.
        /// </summary>
        public RCAltFuelValue EmissionsCostsCO
        {
            get;
            private set;
        }


        /// <summary>
        /// Gets the emissions damage costs of VOC.
        /// </summary>
        public RCAltFuelValue EmissionsCostsVOC
        {
            get;
            private set;
        }


        /// <summary>
        /// Gets the emissions damage costs of NOx.
        /// </summary>
        public RCAltFuelValue EmissionsCostsNOx
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the emissions damage costs of SO2.
        /// </summary>
        public RCAltFuelValue EmissionsCostsSO2
        {
            get;
            private set;
        }


        /// <summary>
        /// Gets the emissions damage costs of PM.
        /// </summary>
        public RCAltFuelValue EmissionsCostsPM
        {
            get;
            private set;
        }


        /// <summary>
        /// Gets the emissions costs of CO2.
        /// </summary>
        public RCAltFuelValue EmissionsCostsCO2
        {
            get;
            private set;
        }


        /// <summary>
        /// Gets the emissions costs of CH4.
        /// </summary>
        public RCAltFuelValue EmissionsCostsCH4
        {
            get;
            private set;
        }


        /// <summary>
        /// Gets the emissions costs of N2O.
        /// </summary>
        public RCAltFuelValue EmissionsCostsN2O
        {
            get;
            private set;
        }
        #endregion
    }
    #endregion
}
