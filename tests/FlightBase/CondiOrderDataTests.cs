/*
 * Checks that the condition-order combo texts and their values convert both ways: order types,
 * stop types, offsets, sides and valid-day counts each round-trip, and the trade settings' default
 * order type is one of the listed texts.
 */
using System.Linq;
using Flight.Base;
using Xunit;

public class CondiOrderDataTests
{
    [Fact]
    public void ComboTextsMapBackToTheirValues()
    {
        var types = CondiOrderData.GetOrderTypes();
        var texts = CondiOrderData.GetOrderTypeItems();
        // Mapping each text back must give the types in the same order, so the two lists line up
        // index by index.
        Assert.Equal(types, texts.Select(CondiOrderData.GetOrderType));
        Assert.Equal(texts, types.Select(CondiOrderData.GetOrderType));
        Assert.Contains(new ProductTradeSettings().CondiDefaultOrderType, texts);

        Assert.Equal(new[] { StopOrderType.None, StopOrderType.LimitStopOrder, StopOrderType.PriceStopOrder, StopOrderType.DynamicTrack },
            CondiOrderData.GetStopTypeItems().Select(CondiOrderData.GetStopType).ToArray());

        Assert.Equal(Offset.Open, CondiOrderData.GetOffset(CondiOrderData.GetOffset(Offset.Open)));
        Assert.Equal(OrderSide.Sell, CondiOrderData.GetOrderSide(CondiOrderData.GetOrderSide(OrderSide.Sell)));
        Assert.Equal(new[] { 1, 10, 30, 365 }, CondiOrderData.GetValidDaysItems().Select(CondiOrderData.GetValidDay).ToArray());
        Assert.Equal("30日", CondiOrderData.GetValidDay(30));
    }
}
