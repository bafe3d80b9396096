/*
 * Checks that SingleProductClassSearchStrategy keeps only contracts of its own class, returns an
 * empty result for null input, and reports that class as its only supported one.
 */
using System.Collections.Generic;
using Flight.Base;
using Xunit;

public class ContractSearchStrategyTests
{
    [Fact]
    public void SingleClassStrategyKeepsOnlyContractsOfItsClass()
    {
        var future = new ContractInfo { ProductClass = ProductClass.Futures };
        var option = new ContractInfo { ProductClass = ProductClass.Options };
        IContractSearchStrategy strategy = new SingleProductClassSearchStrategy(ProductClass.Options);

        Assert.Equal(new[] { option }, strategy.Filter(new List<ContractInfo> { future, option }));
        // Null input yields an empty sequence rather than null or an exception.
        Assert.Empty(strategy.Filter(null));
        Assert.Equal(new[] { ProductClass.Options }, strategy.GetSupportedProductClasses());
        Assert.False(strategy.IncludesProductClass(ProductClass.Futures));
    }
}
