/*
 * Checks the model attribute's title text and its default detection, the predicates that group
 * modeling states, a progress predicate and the text of a modeling event.
 */
using System;
using System.Linq;
using Garvirel.Cafe.Model;
using Xunit;

namespace Garvirel.Cafe.Tests
{
    public class ModelTests
    {
        [Fact]
        public void FullTitleShowsTheVersionWithOneDecimalAtLeast()
        {
            var attribute = new ModelDescriptionAttribute("Title", "Description", 1F);

            // A whole-number version still prints one decimal, so 1 shows as 1.0, while 1.25 keeps
            // both decimals; ToString gives the same text as FullTitle.
            Assert.Equal("Title (v.1.0)", attribute.FullTitle);
            Assert.Equal("Title (v.1.25)", new ModelDescriptionAttribute("Title", null, 1.25F).ToString());
        }

        [Fact]
        public void AttributeIsDefaultOnlyWhenTitleDescriptionAndVersionAreUnset()
        {
            // Only the parameterless attribute counts as default; setting any one of title,
            // description or a nonzero version is enough to make it non-default.
            Assert.True(new ModelDescriptionAttribute().IsDefaultAttribute());
            Assert.False(new ModelDescriptionAttribute("Title", null, 0F).IsDefaultAttribute());
            Assert.False(new ModelDescriptionAttribute(null, "Description", 0F).IsDefaultAttribute());
            Assert.False(new ModelDescriptionAttribute(null, null, 2F).IsDefaultAttribute());
        }

        [Fact]
        public void CombinedStatePredicatesCoverExactlyTheirStates()
        {
            var states = Enum.GetValues(typeof(ModelingState)).Cast<ModelingState>().ToArray();

            // Enum.GetValues returns members in value order and Where keeps that order, so these
            // comparisons also fix the order; Unstarted and StartRequested fall in neither group.
            Assert.Equal(new[] { ModelingState.Running, ModelingState.StopRequested, ModelingState.Compressing },
                states.Where(s => s.IsRunningStoppingOrCompressing()));
            Assert.Equal(new[] { ModelingState.Stopped, ModelingState.Completed },
                states.Where(s => s.IsStoppedOrCompleted()));
        }

        [Fact]
        public void ProgressPredicatesMatchTheirOwnStepOnly()
        {
            Assert.True(ModelingProgress.ModelYearCompleted.IsModelYearCompleted());
            Assert.False(ModelingProgress.ModelYearStarting.IsModelYearCompleted());
        }

        [Fact]
        public void EventTextNamesTheState()
        {
            Assert.Equal("State=Running", new ModelingEventArgs(ModelingState.Running).ToString());
        }
    }
}
