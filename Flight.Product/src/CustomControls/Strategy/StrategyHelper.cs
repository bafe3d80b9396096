/*
 * Sizing helpers for strategies: how many lots the account's available funds can margin at a
 * price, and how many price steps one lot's open and close-today commissions cost.
 */
using Flight.Base;
using Flight.Quote;
using Jalsavan.Sdk;

namespace Flight.Product.CustomControls.Strategy;

public class StrategyHelper
{
    public static async Task<int> GetMaxVolume(BrokerAccount account, Code_F code, double price)
    {
        var margin = await account.GetMargin(code.InstrumentId, price, 1);
        var assetInfo = AppService.TradeDataCenter.GetAssetInfo(account);
        if (assetInfo == null)
            return 0;
        // Available funds are divided by the long margin of one lot and cast to int, so a quotient
        // of 3.33 becomes 3.
        return (int)assetInfo.Available.Divide(margin!.MarginLong);
    }

    public static async Task<double> GetMinProfitPoint(BrokerAccount account, Code_F code, double price)
    {
        if (!VarietyManager.VarietyInfos.TryGetValue(code.GetVarietyCode(), out var variety))
            return 0;

        var  openFee = await account.GetCommision(new OrderInfo
        {
            Symbol = code.InstrumentId,
            Exchange = code.Exchange,
            Offset = Offset.Open,
            Price = price,
            Quantity = 1
        }).ConfigureAwait(false);

        var closeFee = await account.GetCommision(new OrderInfo
        {
            Symbol = code.InstrumentId,
            Exchange = code.Exchange,
            Offset = Offset.CloseToday,
            Price = price,
            Quantity = 1
        }).ConfigureAwait(false);

        // The round-trip fee for one lot is expressed in price steps: fees of 3 and 3 with a step
        // of 1 and a coefficient of 10 give 6 / 10 = 0.6.
        return (openFee + closeFee) / (variety.PriceStep * VarietyManager.GetTradeCoefficient(code));

    }
}
