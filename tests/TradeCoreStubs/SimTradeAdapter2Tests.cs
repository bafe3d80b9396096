using Flight.Base;
using Flight.TradeCore.Simulation;
using Xunit;

/// <summary>
/// The simulation adapter as TradeCaller creates it (new SimTradeAdapter2), through SimTradeImport
/// against the ConditionCppWrap stand-in: simulation trading stays behind its software licence,
/// which the library always refuses.
/// </summary>
public class SimTradeAdapter2Tests
{
    [Fact]
    public void LoginAndOrdersAreRefusedBehindTheSoftwareLicence()
    {
        var adapter = new SimTradeAdapter2
        {
            AdapterCfg = new TradeAdapterCfg { Address = "tcp://127.0.0.1:9103", BrokerAccount = "sim0001", Password = "111111" },
        };

        var result = adapter.Init();

        Assert.Equal(-1, result.ErrorNo);
        Assert.Contains("软件许可", result.ErrorMsg);
        var sent = adapter.SendOrder(new SendOrderArg
        {
            Symbol = "rb2612", Exchange = Exchange_F.SHFE, OrderSide = OrderSide.Buy, Offset = Offset.Open,
            OrderType = OrderType.LMT, Price = 3500, Quantity = 1,
        });
        Assert.True(sent.IsError);
        adapter.Dispose();
    }
}
