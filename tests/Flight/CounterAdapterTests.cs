using System.Collections.Concurrent;
using Flight.Base;
using Flight.TradeCore;
using Xunit;

/// <summary>
/// The Kingstar and XOne adapters as TradeCaller creates them for CounterType.KSFT and
/// CounterType.XONE_TRADE, against the in-memory counters of stubs/Kingstar and stubs/XOne.
/// </summary>
public class CounterAdapterTests
{
    private static SendOrderArg Order(OrderSide side, Offset offset, double price, int quantity) =>
        new SendOrderArg { Symbol = "rb2610", Exchange = Exchange_F.SHFE, OrderSide = side, Offset = offset, Price = price, Quantity = quantity, OrderType = OrderType.LMT };

    private static void LogsInOrdersAndCancels(ITradeAdapter adapter, string address)
    {
        var orders = new BlockingCollection<OrderInfo>();
        var trades = new BlockingCollection<TransactionInfo>();
        adapter.OnOrderChanged += orders.Add;
        adapter.OnTransactionChanged += trades.Add;
        adapter.AdapterCfg = new TradeAdapterCfg { Address = address, BrokerID = "9999", BrokerAccount = "7001", Password = "pw", AppID = "app" };
        Assert.Equal(0, adapter.Init().ErrorNo);

        var filled = adapter.SendOrder(Order(OrderSide.Buy, Offset.Open, 3600, 2));
        Assert.Equal(0, filled.ErrorNo);
        Assert.Equal(OrderStatus.AllDealed, Reports.Next(orders, o => o.OrderID == filled.Data && o.Status == OrderStatus.AllDealed).Status);
        Assert.Equal(filled.Data, Reports.Next(trades, t => true).OrderID);
        var position = Assert.Single(adapter.GetPositionInfo(false).Data);
        Assert.Equal(PosSide.Long, position.PosSide);
        Assert.Equal(2, position.Position);
        Assert.Equal(3500 * 2 * 10 * 0.1, adapter.GetAssestInfo().Data.Margin, 6);

        var resting = adapter.SendOrder(Order(OrderSide.Buy, Offset.Open, 3000, 1));
        Assert.Equal(0, adapter.CancelOrder(new CancelOrderArg { OrderID = resting.Data, Symbol = "rb2610", Exchange = Exchange_F.SHFE }).ErrorNo);
        Assert.Contains(adapter.GetOrderInfo().Data, o => o.OrderID == resting.Data && o.Status == OrderStatus.AllCancelled);
        Assert.True(adapter.CancelOrder(new CancelOrderArg { OrderID = resting.Data, Symbol = "rb2610", Exchange = Exchange_F.SHFE }).IsError);

        var refused = adapter.SendOrder(Order(OrderSide.Sell, Offset.Close, 3500, 5));
        Assert.Contains("平仓量超过持仓量", refused.ErrorMsg);
        adapter.Dispose();
    }

    [Fact]
    public void KingstarLogsInOrdersAndCancels() => LogsInOrdersAndCancels(new KSFTTradeAdapter(), "tcp://127.0.0.1:41301");

    [Fact]
    public void TheFirstSimulationCounterStaysBehindItsRefusedLicence()
    {
        var adapter = new Flight.TradeCore.Simulation.SimTradeAdapter
        {
            AdapterCfg = new TradeAdapterCfg { Address = "tcp://127.0.0.1:41303", BrokerAccount = "7001", Password = "pw" }
        };
        var result = adapter.Init();
        Assert.Equal(-1, result.ErrorNo);
        Assert.Equal("模拟交易初始化失败", result.ErrorMsg);
        adapter.Dispose();
    }

    [Fact]
    public void XOneLogsInOrdersAndCancels() => LogsInOrdersAndCancels(new XOneTradeAdapter(), "tcp://127.0.0.1:41302");
}
