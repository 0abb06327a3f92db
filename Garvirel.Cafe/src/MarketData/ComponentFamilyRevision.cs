namespace Garvirel.Cafe.MarketData
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    using Garvirel.Cafe.MarketData.BaselineInfo;
    using Garvirel.Cafe.MarketData.Design;

    /// <summary>
    /// A specific revision of a Component Family.
    /// </summary>
    [Serializable]
    public class ComponentFamilyRevision : ProductRevision, IOEMComponentFamilyRevision
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ComponentFamilyRevision"/> class.
        /// </summary>
        /// <param name="year">Revision year.</param>
        /// <param name="family">Component family.</param>
        public ComponentFamilyRevision(int year, IOEMComponentFamily family)
            : base(year, family)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ComponentFamilyRevision"/> class.
        /// </summary>
        /// <param name="year">Revision year.</param>
        /// <param name="revision">Component family revision.</param>
        public ComponentFamilyRevision(int year, IOEMComponentFamilyRevision revision)
            : base(year, revision)
        {
        }

        /// <summary>
        /// Gets the <see cref="IOEMComponentFamily"/> for this Revision.
        /// </summary>
        public IOEMComponentFamily ComponentFamily { get => (IOEMComponentFamily)this.Product; }

        /// <inheritdoc/>
        public BaselineComponentFamily BaselineInfo => this.ComponentFamily.BaselineInfo;

        /// <summary>
        /// Gets the family.
        /// </summary>
        /// <returns>Component family name.</returns>
        public string FamilyName => this.BaselineInfo.FamilyName;
    }
}
