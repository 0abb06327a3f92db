/*
 * Checks how ownership costs add up, copy, reset and print, and that Append takes only another
 * OwnershipCosts.
 */
using System;
using Garvirel.Cafe.Generic;
using Garvirel.Cafe.MarketData;
using Xunit;

namespace Garvirel.Cafe.Tests
{
    public class OwnershipCostsTests
    {
        [Fact]
        public void AppendAddsEachFieldAndTotalSumsThem()
        {
            var costs = new OwnershipCosts { TaxesAndFees = 1, FinancingCosts = 2, InsuranceCosts = 3 };
            IAppendable appendable = costs;

            // Calling through IAppendable exercises the interface method: each field grows by its
            // counterpart, 1+10, 2+20 and 3+30, and Total is their sum, 11+22+33 = 66.
            appendable.Append(new OwnershipCosts { TaxesAndFees = 10, FinancingCosts = 20, InsuranceCosts = 30 });

            Assert.Equal(11, costs.TaxesAndFees);
            Assert.Equal(22, costs.FinancingCosts);
            Assert.Equal(33, costs.InsuranceCosts);
            Assert.Equal(66, costs.Total);
        }

        [Fact]
        public void CloneStaysIndependentAndClearZeroesEveryField()
        {
            var costs = new OwnershipCosts { TaxesAndFees = 1, FinancingCosts = 2, InsuranceCosts = 3 };
            // Clearing the original after cloning shows that the clone keeps its own values, a
            // total of 1+2+3 = 6.
            var clone = (OwnershipCosts)((ICloneable)costs).Clone();

            costs.Clear();

            Assert.Equal(0, costs.Total);
            Assert.Equal(0, costs.TaxesAndFees + costs.FinancingCosts + costs.InsuranceCosts);
            Assert.Equal(6, clone.Total);
            Assert.Equal(2, clone.FinancingCosts);
        }

        [Fact]
        public void TextListsTheFieldsAndTotalInBraces()
        {
            var costs = new OwnershipCosts { TaxesAndFees = 1, FinancingCosts = 2, InsuranceCosts = 3 };

            Assert.Equal("{TaxesAndFees=1, FinancingCosts=2, InsuranceCosts=3, Total=6}", costs.ToString());
        }

        [Fact]
        public void AppendingAnotherAppendableTypeThrows()
        {
            IAppendable costs = new OwnershipCosts();

            // Append throws InvalidCastException for any other IAppendable, here one whose own
            // Append does nothing.
            Assert.Throws<InvalidCastException>(() => costs.Append(new OtherAppendable()));
        }

        private class OtherAppendable : IAppendable
        {
            public void Append(IAppendable value) { }
        }
    }
}
