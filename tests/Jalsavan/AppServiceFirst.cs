using System.Collections.Generic;
using System.Linq;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: TestCollectionOrderer("Tests.Jalsavan.AppServiceFirst", "Tests")]

namespace Tests.Jalsavan
{
    /// <summary>
    /// Runs the AppService collection before every other one. AppService builds its registry on
    /// its first touch and its proxies keep the data process id of their first use, and other
    /// tests reach it too (a quote board's event bus, a trade caller's Code_F): its data process
    /// must be up before any of them runs. The other collections keep xunit's default order.
    /// </summary>
    public class AppServiceFirst : ITestCollectionOrderer
    {
        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> testCollections) =>
            new DefaultTestCollectionOrderer().OrderTestCollections(testCollections).OrderBy(collection => collection.DisplayName != AppServiceStart.Name);
    }
}
