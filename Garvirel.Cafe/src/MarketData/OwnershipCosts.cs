namespace Garvirel.Cafe.MarketData {
    using Generic;
    using System;

    /// <summary>
    /// Provides storage for vehicle ownership costs.
    /// </summary>
    [Serializable]
    public class OwnershipCosts : ICloneable, IAppendable {
        #region Cost Properties

        /// <summary>
        /// Taxes and fees.
        /// </summary>
        public double TaxesAndFees { get; set; }

        /// <summary>
        /// Financing costs.
        /// </summary>
        public double FinancingCosts { get; set; }

        /// <summary>
        /// Insurance costs.
        /// </summary>
        public double InsuranceCosts { get; set; }

        #endregion

        #region Properties

        /// <summary>Gets the total ownership costs.</summary>
        public double Total => TaxesAndFees + InsuranceCosts + FinancingCosts;

        #endregion

        /// <summary>
        /// Returns a string representation of the ownership costs.
        /// </summary>
        /// <returns>A <see cref="string" /> that represents this instance.</returns>
        public override string ToString() {
            // The doubled braces produce literal braces around the field list.
            return
                $"{{TaxesAndFees={TaxesAndFees}, FinancingCosts={FinancingCosts}, " +
                $"InsuranceCosts={InsuranceCosts}, Total={Total}}}";
        }

        /// <summary>
        /// Clears all data.
        /// </summary>
        public void Clear() {
            TaxesAndFees = 0.0;
            FinancingCosts = 0.0;
            InsuranceCosts = 0.0;
        }

        /// <summary>
        /// Appends the specified ownership cost values to existing values.
        /// </summary>
        /// <param name="value">The value to be appended.</param>
        public void Append(OwnershipCosts value) {
            // Each field is added in place; value must not be null.
            TaxesAndFees += value.TaxesAndFees;
            FinancingCosts += value.FinancingCosts;
            InsuranceCosts += value.InsuranceCosts;
        }

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>A new object that is a copy of this instance.</returns>
        public OwnershipCosts Clone() {
            return new OwnershipCosts {
                TaxesAndFees = TaxesAndFees,
                FinancingCosts = FinancingCosts,
                InsuranceCosts = InsuranceCosts
            };
        }

        #region IAppendable Members

        /// <summary>
        /// The cast throws InvalidCastException when another IAppendable type is passed.
        /// </summary>
        void IAppendable.Append(IAppendable value) {
            Append((OwnershipCosts) value);
        }

        #endregion

        #region ICloneable Members

        object ICloneable.Clone() {
            return Clone();
        }

        #endregion
    }
}
