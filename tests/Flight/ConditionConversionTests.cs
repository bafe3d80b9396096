using Flight.Base;
using Flight.TradeCenter;
using Xunit;

/// <summary>
/// Condition orders as Flight's NewConditionConverter and CondiConvert turn them into the gateway's
/// codes and the condition server's trigger expressions, and its replies back into statuses.
/// </summary>
public class ConditionConversionTests
{
    [Fact]
    public void AConditionOrderIsTurnedIntoTheGatewaysCodes()
    {
        Assert.Equal(2, NewConditionConverter.ConvertDirectionEnumToInt("ActionType_SELL"));
        Assert.Equal(2, NewConditionConverter.ConvertStatusEnumToInt("ConditionStatusType_TRIGGER"));
        Assert.Equal(11, NewConditionConverter.ConvertStatusEnumToInt("ConditionStatusType_END"));
        Assert.Equal(3, NewConditionConverter.ConvertConditionTypeEnumToInt("ConditionType_ConditionSignal"));
        // The counter kinds that Flight.Sdk names otherwise reach the same gateway codes.
        Assert.Equal(12, NewConditionConverter.ConverterCounterTypeToInterfaceType(CounterType.CounterTypeNSHK));
        Assert.Equal(6, NewConditionConverter.ConverterCounterTypeToInterfaceType(CounterType.ComplexCondition));
    }

    [Fact]
    public void UnknownTextFallsBackToTheFirstCode()
    {
        Assert.Equal(0, NewConditionConverter.ConvertDirectionEnumToInt("ActionType_HOLD"));
        Assert.Equal(0, NewConditionConverter.ConvertStatusEnumToInt(null));
        Assert.Equal(5, NewConditionConverter.ConverterCounterTypeToInterfaceType(CounterType.CTP));
    }

    [Fact]
    public void ConditionAndStopOrdersBecomeTheServersTriggersAndItsStatusesReadBack()
    {
        CondiOrderInfo Order(ConditionType type, string condition, string added = null) =>
            new CondiOrderInfo { Symbol = "rb2610", OrderSide = OrderSide.Buy, OrderType = OrderType.LMT, ConditionType = type, Condition = condition, ConditionAdded = added };
        Assert.Equal("f108(3500)", CondiConvert.ToCondiCondition(Order(ConditionType.Price, ">=3500")));
        Assert.Equal("f109(3400)", CondiConvert.ToCondiCondition(Order(ConditionType.Price, "<=3400")));
        Assert.Equal("f181(093000)", CondiConvert.ToCondiCondition(Order(ConditionType.Time, "09:30:00")));
        Assert.Equal("f1812(093000,3500,1)", CondiConvert.ToCondiCondition(Order(ConditionType.PriceAndTime, "09:30:00", ">=3500")));
        Assert.Equal(string.Empty, CondiConvert.ToCondiCondition(Order(ConditionType.Price, " ")));

        // A stop's side is its position's: a long position's stop-loss fires when the price falls
        // to the trigger, its take-profit when it rises to it.
        var stop = new StopOrderInfo { Symbol = "rb2610", OrderSide = OrderSide.Buy, TriggerPx = 3400, StopType = StopType.StopLoss };
        Assert.Equal("f109(3400)", CondiConvert.GetStopOrderCondition(stop));
        stop.StopType = StopType.StopProfit;
        Assert.Equal("f108(3400)", CondiConvert.GetStopOrderCondition(stop));
        // A trailing stop-loss of 20 points is sent with its reference price 20 above the trigger.
        stop.StopType = StopType.DynamicStopLoss;
        stop.DynamicTrackUnit = 20;
        Assert.StartsWith("f1242(3420,20,", CondiConvert.GetStopOrderCondition(stop));
        Assert.EndsWith(",0)", CondiConvert.GetStopOrderCondition(stop));

        Assert.Equal(OrderType.LMT, CondiConvert.GetOrderType(1, OrderSide.Buy, 3500));
        Assert.Equal(1, CondiConvert.ToOrderPriceType(OrderType.LMT, OrderSide.Buy, "rb2610"));
        Assert.Equal(ConditionStatus.AllTraded, CondiConvert.GetStatus(6));
        Assert.Equal(ConditionStatus.Running, CondiConvert.GetStatus(4));
        Assert.Equal(SourceType.APP, CondiConvert.GetSourceType("SourceType_APP"));
    }
}
