/*
 * Checks three static helpers of the filter meta model: combining two filter texts, quoting a
 * filter value, and mapping condition operators to their filter text.
 */
using System;
using Sage.Shared.MetaModel;
using Xunit;

namespace Backend.Tests.Shared
{
    public class MetaHelperTests
    {
        [Fact]
        public void CombineFiltersKeepsEachSidesPrecedence()
        {
            // With both sides present each is wrapped in parentheses, so the "or" on the left
            // cannot bind into the "and". With one side empty the other comes back bare, and two
            // nulls give null.
            Assert.Equal("(a or b) and (c)", MetaHelper.CombineFilters("a or b", "c"));
            Assert.Equal("c", MetaHelper.CombineFilters("", "c"));
            Assert.Null(MetaHelper.CombineFilters(null, null));
        }

        [Fact]
        public void StringifyFilterQuotesAndKeepsNullDistinct()
        {
            Assert.Equal("null", MetaHelper.StringifyFilter(null));
            // Inner quotes are escaped with a backslash and the whole value is wrapped in quotes,
            // while null gives the unquoted word null.
            Assert.Equal("\"say \\\"hi\\\"\"", MetaHelper.StringifyFilter("say \"hi\""));
        }

        [Fact]
        public void ConditionOperatorsMapToTheirFilterText()
        {
            Assert.Equal("<=", MetaFilterConfiguration.ToString(MetaFilterConfiguration.OpEnum.LessThanOrEqual));
            Assert.Equal("StartsWith", MetaFilterConfiguration.ToString(MetaFilterConfiguration.OpEnum.StartingWith));
            // An operator value outside the enum (42) must throw rather than yield text.
            Assert.Throws<ApplicationException>(() => MetaFilterConfiguration.ToString((MetaFilterConfiguration.OpEnum)42));
        }
    }
}
