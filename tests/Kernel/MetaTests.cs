/*
 * Checks that the item factory's property lookup finds a property the item has, and returns null
 * for a path through a name it lacks, both searched with false.
 */
using Valdera.Kernel.Meta;
using Xunit;

namespace Backend.Tests.Kernel
{
    public class MetaTests
    {
        [Fact]
        public void PropertyPathThroughAnUnknownPropertyIsNotFound()
        {
            Item.Factory f = TestWorld.Instance.ItemFactory;
            Item item = (Item)f.NewInstance(PersistenceTests.MainManager);
            Assert.NotNull(f.GetProperties(item, null).Find("Name", false));
            Assert.Null(f.GetProperties(item, null).Find("Customer_Name", false));
        }
    }
}
