namespace Garvirel.Cafe.MarketData
{
    using System;

    using BaselineInfo;
    using Design;

    /// <summary>
    /// A revision of a <see cref="Component"/>.
    /// </summary>
    [Serializable]
    public class ComponentRevision : ProductRevision, IOEMComponentRevision
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ComponentRevision"/> class.
        /// </summary>
        /// <param name="year">Revision year.</param>
        /// <param name="component">The component this revision derives from.</param>
        public ComponentRevision(int year, IOEMComponent component)
            : base(year, component)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ComponentRevision"/> class.
        /// </summary>
        /// <param name="year">Revision year.</param>
        /// <param name="revision">Component revision.</param>
        public ComponentRevision(int year, IOEMComponentRevision revision)
            : base(year, revision)
        {
        }

        /// <summary>
        /// Gets the <see cref="Component"/> this Revision derives from.
        /// </summary>
        public IOEMComponent Component { get => (IOEMComponent)this.Product; }

        /// <inheritdoc/>
        public BaselineComponent BaselineInfo => this.Component.BaselineInfo;

        /// <summary>
        /// Gets the name of the <see cref="Component"/> this Revision derives from.
        /// </summary>
        public string ComponentName => this.BaselineInfo.ComponentName;

        /// <summary>
        /// Gets the name of the <see cref="ComponentFamily"/> this Revision derives from.
        /// </summary>
        public string FamilyName => this.BaselineInfo.FamilyName;
    }
}
