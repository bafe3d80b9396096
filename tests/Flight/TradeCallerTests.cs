using System;
using System.Linq;
using System.Threading;
using Ctp.Core;
using Flight.Base;
using Flight.TradeCenter;
using Xunit;

/// <summary>
/// 003's TradeCaller as the program creates it (Load(CounterType.CTP, account), then the login's
/// TradeAdapterCfg and Init), against the in-memory CTP front of stubs/Ctp, and for
/// CounterType.Femas against the Femas counter of stubs/Femas.
/// </summary>
public class TradeCallerTests
{
    private const string Address = "tcp://127.0.0.1:41305";

    private static SendOrderArg Order(OrderSide side, Offset offset, double price, int quantity) =>
        new SendOrderArg { Symbol = "rb2610", Exchange = Exchange_F.SHFE, OrderSide = side, Offset = offset, Price = price, Quantity = quantity, OrderType = OrderType.LMT };

    /// <summary>Queries the caller's orders until the order reaches the status (each poll is a query of its own).</summary>
    private static void WaitForOrder(TradeCaller caller, string orderID, OrderStatus status)
    {
        for (var i = 0; i < 50; i++)
        {
            var orders = caller.GetOrderInfo().Result;
            Assert.Equal(0, orders.ErrorNo);
            if (orders.Data.Any(o => o.OrderID == orderID && o.Status == status))
                return;
            Thread.Sleep(100);
        }
        throw new TimeoutException(orderID + " never " + status);
    }

    [Fact]
    public void ALoggedInCallerQueriesPlacesCancelsAndReportsARefusal()
    {
        CtpBroker.Serve(Address).AddInvestor("9999", "8801", "pw1", 1000000);
        var caller = new TradeCaller(UseTraderMember.MainTrade);
        caller.Load(CounterType.CTP, new BrokerAccount("C1", 1, "8801"));
        caller.AdapterCfg = new TradeAdapterCfg
        {
            CompanyID = "C1", Address = Address, BrokerAccount = "8801", Password = "pw1", BrokerID = "9999",
            BrokerName = "CTP", AppID = "client_app_1.0", AuthCode = "AUTHCODE0001", TradeAdapterCfgEx = new TradeAdapterCfgEx(),
        };
        Assert.Equal(0, caller.Init().Result.ErrorNo);
        Assert.Equal(1000000, caller.GetAssestInfo().Result.Data.Available, 6);

        var filled = caller.SendOrder(Order(OrderSide.Buy, Offset.Open, 3500, 2)).Result;
        Assert.Equal(0, filled.ErrorNo);
        WaitForOrder(caller, filled.Data, OrderStatus.AllDealed);
        Assert.Equal(2, Assert.Single(caller.GetPositionInfo(false).Result.Data).Position);
        Assert.Equal(3500 * 2 * 10 * 0.1, caller.GetAssestInfo().Result.Data.Margin, 6);
        Assert.Equal(filled.Data, Assert.Single(caller.GetTransactionInfo().Result.Data).OrderID);

        var resting = caller.SendOrder(Order(OrderSide.Buy, Offset.Open, 3000, 1)).Result;
        Assert.Equal(0, resting.ErrorNo);
        Assert.Equal(0, caller.CancelOrder(new CancelOrderArg { OrderID = resting.Data, Symbol = "rb2610", Exchange = Exchange_F.SHFE }).Result.ErrorNo);
        WaitForOrder(caller, resting.Data, OrderStatus.AllCancelled);

        // Closing more than is held: the broker refuses it and the position stays.
        Assert.True(caller.SendOrder(Order(OrderSide.Sell, Offset.CloseToday, 3500, 5)).Result.IsError);
        Assert.Equal(2, caller.GetPositionInfo(false).Result.Data.Sum(p => p.Position));
        // A third funds query still runs once the earlier two have ended.
        Assert.Equal(0, caller.GetAssestInfo().Result.ErrorNo);
        caller.Dispose();
    }

    [Fact]
    public void AFemasCallerLogsInAndPlacesAnOrder()
    {
        var caller = new TradeCaller(UseTraderMember.MainTrade);
        caller.Load(CounterType.Femas, new BrokerAccount("C1", 1, "8802"));
        caller.AdapterCfg = new TradeAdapterCfg
        {
            CompanyID = "C1", Address = "tcp://127.0.0.1:41307", BrokerAccount = "8802", Password = "pw2", BrokerID = "0001",
            AppID = "client_app_1.0", AuthCode = "AUTHCODE0002",
        };
        Assert.Equal(0, caller.Init().Result.ErrorNo);

        var resting = caller.SendOrder(Order(OrderSide.Buy, Offset.Open, 3000, 1)).Result;
        Assert.Equal("1-SHFE", resting.Data);
        WaitForOrder(caller, resting.Data, OrderStatus.Inserted);
        Assert.Equal(0, caller.CancelOrder(new CancelOrderArg { OrderID = resting.Data, Symbol = "rb2610", Exchange = Exchange_F.SHFE }).Result.ErrorNo);
        WaitForOrder(caller, resting.Data, OrderStatus.AllCancelled);
        caller.Dispose();
    }
}
