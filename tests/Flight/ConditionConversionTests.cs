using Flight.Base;
using Flight.TradeCenter;
using Xunit;

/// <summary>
/// Condition orders as 003's NewConditionConverter turns them into the gateway's codes.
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
        // The counter kinds that 019 names otherwise reach the same gateway codes.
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
}
