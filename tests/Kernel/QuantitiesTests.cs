using Valdera.Kernel.Quantities;
using Xunit;

namespace Backend.Tests.Kernel
{
    public class QuantitiesTests
    {
        [Fact]
        public void RegionsCompareWithNull()
        {
            VallaraLineRegion<int> none = null;
            VallaraLineRegion<int> some = new VallaraLineRegion<int>(1, 3);
            // The operators are called with a null left side, so they must handle null without
            // dereferencing it.
            Assert.True(none == null);
            Assert.False(none != null);
            Assert.False(none == some);
            Assert.True(some != none);
        }
    }
}
