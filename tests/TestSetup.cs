using System.Collections.Generic;
using System.Linq;
using Xunit;
using Xunit.Abstractions;

// The tests share the install folder, the plug-ins it loads and the local database: one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("Backend.Tests.ServicesLastOrderer", "Backend.Tests")]

namespace Backend.Tests
{
    /// <summary>
    /// Runs the test classes in name order, the services' last: under Mono, the two domains that
    /// their running program needs leave the test domain's appSettings empty behind them.
    /// </summary>
    public class ServicesLastOrderer : ITestCollectionOrderer
    {
        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> testCollections)
        {
            return testCollections.OrderBy(c => c.DisplayName.Contains(".Services.")).ThenBy(c => c.DisplayName);
        }
    }
}
