using Flight.Base;
using Flight.BusinessModule;
using Xunit;

public class TradeHelperTests
{
    [Fact]
    public void PriceLabelsPickTheirOrderTypes()
    {
        Assert.Equal(OrderType.LINE, TradeHelper.GetOrderType("排队价"));
        Assert.Equal(OrderType.CPT, TradeHelper.GetOrderType("对手价"));
        Assert.Equal(OrderType.MID, TradeHelper.GetOrderType("中间价"));
        Assert.Equal(OrderType.OVER, TradeHelper.GetOrderType("超价"));
        Assert.Equal(OrderType.LMT, TradeHelper.GetOrderType("限价"));
        Assert.Equal(OrderType.LMT, TradeHelper.GetOrderType(null));
    }

    [Fact]
    public void OrderPricesAreRoundedToTheTickAwayFromTheMarket()
    {
        // buys round down, sells up; a price on the tick and a zero tick stay as they are
        Assert.Equal(10.05m, TradeHelper.GetNearestPrice(10.07, 0.05, OrderSide.Buy));
        Assert.Equal(10.10m, TradeHelper.GetNearestPrice(10.07, 0.05, OrderSide.Sell));
        Assert.Equal(3500m, TradeHelper.GetNearestPrice(3500, 1, OrderSide.Sell));
        Assert.Equal(3500.3m, TradeHelper.GetNearestPrice(3500.3, 0, OrderSide.Buy));
    }
}
