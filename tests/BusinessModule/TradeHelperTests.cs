using System.Linq;
using Flight.Base;
using Flight.BusinessModule;
using Jalsavan.Sdk;
using Tests.Jalsavan;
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

/// <summary>
/// The close orders TradeHelper builds for a held position (CloseOrderArgs), on Shanghai with the
/// variety on the close-yesterday-first list of the trade settings (AppService's accessor).
/// </summary>
[Collection(AppServiceStart.Name)]
public class TradeHelperCloseOrderTests
{
    [Fact]
    public void EveryCloseOrderOfAHedgePositionCarriesItsHedgeFlag()
    {
        VarietyManager.VarietyInfos["cu"] = new VarietyInfo { Type = "cu", Market = Exchange_F.SHFE, PriceStep = 10, TradeUnit = 5, BidUnit = 1, ProductClass = ProductClass.Futures };
        string stored = AppService.ConfigAccessor.GetProperty<TradeSettings, string>(s => s.Futures.FirstTypeList);
        try
        {
            AppService.ConfigAccessor.SetProperty<TradeSettings, string>(s => s.Futures.FirstTypeList, "cu");
            var position = new PositionInfo { Symbol = "cu2610", Exchange = Exchange_F.SHFE, PosSide = PosSide.Long, HedgeFlag = HedgeFlag.Hedge, Position = 5, TodayEnablePosition = 2 };

            // 3 lots held from before go out as Close, the 4th lot as CloseToday
            var orders = position.CloseOrderArgs(4, 68000);
            Assert.Equal(new[] { (Offset.Close, 3, HedgeFlag.Hedge), (Offset.CloseToday, 1, HedgeFlag.Hedge) },
                orders.Select(o => (o.Offset, o.Quantity, o.HedgeFlag)));
        }
        finally
        {
            AppService.ConfigAccessor.SetProperty<TradeSettings, string>(s => s.Futures.FirstTypeList, stored);
        }
    }
}
