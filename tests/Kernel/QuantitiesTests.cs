/*
 * Checks two small rules of the kernel's value types: null comparison of line regions and
 * subtraction of permissions.
 */
using Valdera.Kernel.Quantities;
using Valdera.Kernel.Security;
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
            // The == and != operators take a null region on either side and give answers rather
            // than throwing.
            Assert.True(none == null);
            Assert.False(none != null);
            Assert.False(none == some);
            Assert.True(some != none);
        }

        [Fact]
        public void UnrestrictedMinusAPermissionKeepsEveryOtherOne()
        {
            VallaraPermission read = VallaraPermission.Make("QuantitiesTests.read");
            VallaraPermission write = VallaraPermission.Make("QuantitiesTests.write");
            // Removing read from the unrestricted permission leaves read out but keeps write
            // inside.
            VallaraPermission rest = VallaraPermission.Unrestricted.Minus(read);
            Assert.False(read.IsSubsetOf(rest));
            Assert.True(write.IsSubsetOf(rest));
        }
    }
}
