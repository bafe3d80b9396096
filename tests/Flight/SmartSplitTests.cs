using Flight.Base;
using Flight.BusinessModule;
using Xunit;

/// <summary>
/// The smart split orders of 015 as SmartTradeFactory builds them (new ClassicIcebergStrategy(config)): how a slice is sized and when
/// the next one may go.
/// </summary>
public class SmartSplitTests
{
    private static ClassicIcebergConfig Iceberg(int total, int hands) => new ClassicIcebergConfig
    {
        BrokerAccount = new BrokerAccount(), Symbol = "rb2610", Exchange = Exchange_F.SHFE, Price = 3500, TotalVolume = total,
        OrderSide = OrderSide.Buy, Offset = Offset.Open, Hands = hands, TransactionType = TransactionType.CompleteTransaction,
    };

    [Fact]
    public void AnIcebergReleasesOneSliceOfItsSizeAtItsPrice()
    {
        var iceberg = new ClassicIcebergStrategy(Iceberg(23, 10));
        Assert.Equal(SmartTradeType.ClassicIceberg, iceberg.SmartTradeType);
        Assert.Equal(SmartTradeStrategyStatusType.IsRunning, iceberg.Status);
        Assert.True(iceberg.IsCanExecute);
        // The release is used up until a new slice is sent.
        Assert.False(iceberg.IsCanExecute);
        Assert.True(iceberg.GetOrderHandsAndPrice(out int volume, out double price));
        Assert.Equal(10, volume);
        Assert.Equal(3500, price);
        Assert.Equal(0, iceberg.Progress);
        Assert.StartsWith("10,", iceberg.GetConfigString());
    }

    [Fact]
    public void ASliceIsCutToWhatIsLeft()
    {
        var iceberg = new ClassicIcebergStrategy(Iceberg(7, 10));
        Assert.True(iceberg.GetOrderHandsAndPrice(out int volume, out _));
        Assert.Equal(7, volume);
    }
}
