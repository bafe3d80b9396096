using Flight.Base;
using Flight.BusinessModule;
using Xunit;

/// <summary>
/// The smart split orders of 015 as SmartTradeFactory builds them (new ClassicIcebergStrategy(config)): the last slice is cut to what is left.
/// </summary>
public class SmartSplitTests
{
    private static ClassicIcebergConfig Iceberg(int total, int hands) => new ClassicIcebergConfig
    {
        BrokerAccount = new BrokerAccount(), Symbol = "rb2610", Exchange = Exchange_F.SHFE, Price = 3500, TotalVolume = total,
        OrderSide = OrderSide.Buy, Offset = Offset.Open, Hands = hands, TransactionType = TransactionType.CompleteTransaction,
    };

    [Fact]
    public void ASliceIsCutToWhatIsLeft()
    {
        var iceberg = new ClassicIcebergStrategy(Iceberg(7, 10));
        Assert.True(iceberg.GetOrderHandsAndPrice(out int volume, out _));
        Assert.Equal(7, volume);
    }
}
