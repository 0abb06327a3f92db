namespace Garvirel.Cafe.MarketData {
    using BaselineInfo;
    using Design;
    using Generic;
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// This class contains basic information about an OEM Product, including access to
    /// baseline data as well as any data revisions caused by mid-stream updates. It
    /// also provides access to the linked Industry object as well any interrelated
    /// OEM Products.
    /// </summary>
    /// <typeparam name="TBaselineInfo">The runtime type of the baseline info object.</typeparam>
    /// <typeparam name="TRevisionInfo">The runtime type of the revision object.</typeparam>
    [Serializable]
    public abstract class OEMProduct<TBaselineInfo, TRevisionInfo> :
        IOEMProduct, IDeserializationCallback
        where TBaselineInfo : class, IOEMProductInfo
        where TRevisionInfo : class, IOEMProductRevision
    {
        #region Revision Properties

        /// <summary>
        /// Gets the current revision info (fixed), or the data going into a revision (evolving).
        /// </summary>
        [field: NonSerialized]
        public TRevisionInfo RevisionInfo { get; protected set; }

        /// <summary>
        /// Gets all product revisions (if baseline product is evolving).
        /// </summary>
        [field: NonSerialized]
        public AnnualValue<TRevisionInfo> Revisions { get; protected set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OEMProduct{TBaselineInfo, TRevisionInfo}"/> class.
        /// </summary>
        /// <param name="baselineInfo">Baseline information.</param>
        protected OEMProduct(TBaselineInfo baselineInfo) {
            // BaselineInfo is assigned before the first revision is built, because
            // CreateNewRevision may read the product's baseline to seed revision year 0.
            BaselineInfo = baselineInfo;
            // Revision year 0 marks the working revision that holds no analysis year; HasRevisions
            // stays false until CreateRevision assigns a real year.
            RevisionInfo = CreateNewRevision(0);
        }

        #endregion

        #region Properties

        /// <summary>Gets baseline information for the OEM Product.</summary>
        public TBaselineInfo BaselineInfo { get; }

        /// <summary>Gets the model year of the current revision.</summary>
        public int RevisionYear => RevisionInfo.RevisionYear;

        /// <summary>Return true if this OEM Product currently has revisions.</summary>
        public bool HasRevisions => RevisionInfo?.RevisionYear > 0;

        /// <summary>Gets the industry to which this OEM Product is currently linked.</summary>
        public IIndustry Industry { get; private set; }

        /// <summary>Gets the manufacturer of this OEM Product.</summary>
        public IManufacturer Manufacturer { get; private set; }

        /// <summary>Gets the available technologies for this OEM Product.</summary>
        public TechnologyUtilization[] TechUtilization { get; protected set; }

        #endregion

        #region IOEMProduct Properties

        /// <summary>
        /// Code, manufacturer and refresh and redesign years always come from the baseline; only
        /// TechKey follows the current revision.
        /// </summary>
        public int Code => BaselineInfo.Code;

        /// <summary>Gets the manufacturer name for this OEM Product.</summary>
        public string ManufacturerName => BaselineInfo.ManufacturerName;

        /// <summary>Gets a discrete list of refresh years for this OEM Product.</summary>
        public ModelYearKey RefreshYears => BaselineInfo.RefreshYears;

        /// <summary>Gets a discrete list of redesign years for this OEM Product.</summary>
        public ModelYearKey RedesignYears => BaselineInfo.RedesignYears;

        /// <summary>
        /// TechKey reads the current revision, so it changes every time CreateRevision advances
        /// RevisionInfo.
        /// </summary>
        public TechKeys.TechKey128 TechKey => RevisionInfo.TechKey;

        #endregion

        #region IOEMProduct Explicit Properties

        IOEMProductInfo IOEMProduct.BaselineInfo => BaselineInfo;

        IOEMProductRevision IOEMProduct.RevisionInfo => RevisionInfo;

        IAnnualValue<IOEMProductRevision> IOEMProduct.Revisions => Revisions;

        #endregion

        #region Methods

        /// <summary>String representation of OEM Product.</summary>
        /// <returns></returns>
        public override string ToString() {
            return BaselineInfo.ToString();
        }

        /// <summary>
        /// Validates and links the baseline OEM Product to an industry.
        /// </summary>
        /// <param name="industry">Industry object.</param>
        public virtual void LinkToIndustry(IIndustry industry) {
            // Linking is allowed only once; a second call throws even when it passes the same
            // industry.
            if (Industry != null) ThrowHelper.ObjectAlreadyLinkedToIndustry();
            if (industry == null) ThrowHelper.IndustryObjectMayNotBeNull();

            Industry = industry;
            // Manufacturer is left null when the name is not found; Vehicle.LinkToIndustry reports
            // that case as a load error.
            Manufacturer = industry.FindManufacturer(ManufacturerName);
        }

        /// <summary>
        /// Called by the industry when the product is initialized for analysis.
        /// </summary>
        /// <param name="minYear">Minimum analysis year.</param>
        /// <param name="maxYear">Maximum analysis year.</param>
        public virtual void InitializeForAnalysis(int minYear, int maxYear) {
            // Calling this again replaces the revision table, so any revisions stored earlier are
            // lost.
            Revisions = new AnnualValue<TRevisionInfo>(minYear, maxYear);
        }

        /// <summary>
        /// Creates a revision, returning the new RevisionInfo instance. Returns null
        /// if OEM Product does not have revisions.
        /// </summary>
        /// <returns></returns>
        public virtual TRevisionInfo CreateRevision() {
            // Revisions is not serialized, so after deserialization this check fails until
            // InitializeForAnalysis runs again.
            if (Revisions == null) {
                throw new InvalidOperationException(
                    "The product must be initialized for analysis before product revisions may be created.");
            }

            // Once the current revision reaches the last analysis year, no later year exists to
            // revise into.
            if (RevisionYear == Revisions.MaxYear) {
                throw new InvalidOperationException(
                    "A product revision may not be created for a model year beyond the last analysis year.");
            }

            // The first revision takes the first analysis year and each later one takes the next
            // year. For example, with years 2020 to 2025, calls give 2020, 2021 and so on up to
            // 2025.
            var revModelYear = HasRevisions ? RevisionYear + 1 : Revisions.MinYear;
            var newRevision = CreateNewRevision(revModelYear);

            // The revision is stored in the table before it becomes current, so GetRevision(year)
            // and RevisionInfo refer to the same object.
            Revisions[revModelYear] = newRevision;
            RevisionInfo = newRevision;

            return newRevision;
        }

        /// <summary>
        /// Returns the latest revision if the year is null, else just return the specificed revision.
        /// </summary>
        /// <returns></returns>
        public virtual TRevisionInfo GetRevision(int? year = null) {
            // Returns null before any real revision exists, even when a year is passed.
            if(!HasRevisions) return null;
            return year == null ? RevisionInfo : Revisions[year.Value];
        }

        /// <summary>Return true if a redesign occurs in supplied year.</summary>
        public bool IsAtRedesign(int year) { return RedesignYears[year]; }

        /// <summary>Return true if a refresh occurs in supplied year.</summary>
        public bool IsAtRefresh(int year) { return RefreshYears[year]; }

        IOEMProductRevision IOEMProduct.CreateRevision() => CreateRevision();

        IOEMProductRevision IOEMProduct.GetRevision(int? year) => GetRevision(year);

        /// <summary>
        /// Called after object deserialization.
        /// </summary>
        /// <param name="sender">The object that initiated the callback.</param>
        void IDeserializationCallback.OnDeserialization(object sender) {
            // RevisionInfo is not serialized, so the working year-0 revision has to be rebuilt
            // from the baseline after loading.
            RevisionInfo = CreateNewRevision(0);
        }
        #endregion

        #region Abstract Methods

        public abstract int[] TechnologyList { get; }

        /// <summary>
        /// Creates a new revision given a model year value.
        /// </summary>
        /// <param name="newYear"></param>
        /// <returns></returns>
        protected abstract TRevisionInfo CreateNewRevision(int newYear);

        #endregion
    }
}
