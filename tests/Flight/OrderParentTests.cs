using Flight.Base;
using Flight.TradeCenter;
using Xunit;

/// <summary>
/// A trade group's order as Flight's OrderParentManager groups it: one parent, one child order an
/// account, found from any child.
/// </summary>
public class OrderParentTests
{
    [Fact]
    public void EachAccountsOrderIsFoundUnderItsParentUntilTheAccountOrGroupGoes()
    {
        var a = new BrokerAccount("C1", 1, "7101");
        var b = new BrokerAccount("C1", 1, "7102");
        OrderParentManager.AddParentOrder(new ParentOrder { GroupID = "G1", ParentOrderID = "P1" });
        OrderParentManager.AddOrder("P1", a, "1001");
        OrderParentManager.AddOrder("P1", b, "1002");
        // An account has one child under a parent: a second order of it is not recorded.
        OrderParentManager.AddOrder("P1", a, "1003");
        // A child of a parent nobody added is not recorded.
        OrderParentManager.AddOrder("P9", a, "1004");

        Assert.Equal("P1", OrderParentManager.GetParentOrder("1002").ParentOrderID);
        Assert.Equal("1001", OrderParentManager.GetParentOrderByID("P1").ChildOrderIDs["7101"]);
        Assert.Null(OrderParentManager.GetParentOrder("1003"));
        Assert.Null(OrderParentManager.GetParentOrder("1004"));
        Assert.Null(OrderParentManager.GetParentOrder("1002", "G2"));

        OrderParentManager.Remove(b);
        Assert.Null(OrderParentManager.GetParentOrder("1002"));
        OrderParentManager.Remove("G1");
        Assert.Null(OrderParentManager.GetParentOrderByID("P1"));
    }
}
