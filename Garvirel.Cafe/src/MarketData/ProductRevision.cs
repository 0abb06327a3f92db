namespace Garvirel.Cafe.MarketData {
    using Design;
    using System;
    using TechKeys;

    /// <summary>
    /// Product revision class.
    /// </summary>
    [Serializable]
    public class ProductRevision : IOEMProductRevision {
        /// <summary>
        /// Constructs a <see cref="ProductRevision"/> given 
        /// the year and a baseline info.
        /// </summary>
        /// <param name="year"></param>
        /// <param name="product"></param>
        public ProductRevision(int year, IOEMProduct product) {
            // This overload seeds the revision from the product's baseline.
            RevisionYear = year;
            Product = product;
            InitializeInternal(product.BaselineInfo);
        }

        /// <summary>
        /// Constructs a <see cref="ProductRevision"/> given the year and
        /// a revision info object.
        /// </summary>
        /// <param name="year"></param>
        /// <param name="revision"></param>
        public ProductRevision(int year, IOEMProductRevision revision) {
            // This overload copies the data from an earlier revision, so each year starts from the
            // previous year's values.
            RevisionYear = year;
            Product = revision.Product;
            InitializeInternal(revision);
        }

        #region Properties

        /// <summary>
        /// The product to which the revision refers.
        /// </summary>
        public IOEMProduct Product { get; }

        /// <summary>
        /// The base <see cref="IOEMProductInfo"/>.
        /// </summary>
        public IOEMProductInfo BaselineInfo => Product.BaselineInfo;

        public int RevisionYear { get; }

        #endregion

        #region IOEMProductInfo properties

        public int Code => BaselineInfo.Code;

        public string ManufacturerName => BaselineInfo.ManufacturerName;

        public ModelYearKey RefreshYears => BaselineInfo.RefreshYears;

        public ModelYearKey RedesignYears => BaselineInfo.RedesignYears;

        public TechKey128 TechKey { get; set; }

        #endregion

        #region Methods

        public void CopyFrom(IOEMProductRevision revision) {
            InitializeInternal(revision);
        }

        /// <summary>
        /// Subclasses override this to copy their own fields; TechKey is the only field copied
        /// here.
        /// </summary>
        protected virtual void InitializeInternal(IOEMProductInfo productInfo) {
            TechKey = productInfo.TechKey;
        }

        #endregion
    }
}
