/*
 * Each test feeds one raw counter record, built as a plain field initializer or key–value
 * dictionary, to a static converter and checks the order it returns.
 */
using System.Collections.Generic;
using Femas;
using Flight.Base;
using Flight.TradeCore;
using Xunit;

/// <summary>
/// The counters' converters, which turn the Femas and Hundsun UFX records into orders.
/// </summary>
public class CounterConvertTests
{
    [Fact]
    public void AFemasQueuedOrderWithTheZeroSystemIDIsNew()
    {
        var order = FemasConvert.GetOrderInfo(new UstpFtdcOrderField
        {
            OrderSysID = "0", ExchangeID = "SHFE", InstrumentID = "rb2610", OrderStatus = EnumOrderStatusType.NOTRADEQUEUEING,
            Volume = 1, UserOrderLocalID = "1", TradingDay = "20260105", ActionDay = "20260105", InsertTime = "09:30:00",
        });

        // The status and ID are checked together as one tuple: system ID "0" must come out as an
        // empty OrderID.
        Assert.Equal((string.Empty, OrderStatus.New), (order.OrderID, order.Status));
    }

    [Fact]
    public void AUfxExerciseOfAnShfeSpreadKeepsItsPrefix()
    {
        // The code joins two contracts with "&".
        var order = HSConvert.BuildExecOrder(new Dictionary<string, object> { ["exercise_no"] = "12", ["futu_code"] = "cu2605&cu2606", ["futu_exch_type"] = "F1" });

        Assert.Equal("SPD cu2605&cu2606", order.Symbol);
    }
}
