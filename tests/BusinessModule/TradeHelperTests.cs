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
}
