/*
 * Checks that the shared company list finds an account's counter by its company ID and counter ID
 * together. It also checks that the simulated-firm test accepts the MoNi IDs but not the SimNow
 * one, and returns false for a null account.
 */
using System.Collections.Generic;
using Flight.Base;
using Xunit;

public class CompanyRegistryTests
{
    [Fact]
    public void GetCounterFindsTheAccountsCounterAndIsMoNiKnowsSimulatedFirms()
    {
        var ctp = new Counter { CounterID = 2, CounterName = "CTP" };
        CompanyCollection.Companies = new List<ICompany>
        {
            new Company { CompanyID = "A", CounterList = new List<Counter> { new Counter { CounterID = 1 }, ctp } },
            new Company { CompanyID = "B", CounterList = new List<Counter> { new Counter { CounterID = 2 } } },
        };
        // Counter ID 2 exists under both A and B; the account's company picks A's.
        Assert.Same(ctp, CompanyCollection.GetCounter(new BrokerAccount("A", 2, "acc")));
        Assert.Null(CompanyCollection.GetCounter(new BrokerAccount("A", 3, "acc")));
        // Company C is not in the list, so its counter ID 2 finds nothing.
        Assert.Null(CompanyCollection.GetCounter(new BrokerAccount("C", 2, "acc")));

        Assert.True(CompanyCollection.IsMoNi(new BrokerAccount(CompanyCollection.MoNiId, 1, "acc")));
        Assert.True(CompanyCollection.IsMoNi(CompanyCollection.MoNiContestId));
        Assert.False(CompanyCollection.IsMoNi(CompanyCollection.SimNowId));
        Assert.False(CompanyCollection.IsMoNi((BrokerAccount)null));
    }
}
