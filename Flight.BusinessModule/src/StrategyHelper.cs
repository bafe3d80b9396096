/*
 * Converts a futures price move into money profit, and money profit back into price steps per unit
 * of volume.
 */
using Flight.Base;
using Jalsavan.Sdk;

namespace Flight.BusinessModule
{
    internal class StrategyHelper
    {
        /// <summary>
        /// Maps Long to Buy and any other side to Sell.
        /// </summary>
        public static double CalProfit(Code_F code, double price, double openPrice, PosSide posSide, int vol, VarietyInfo variety)
        {
            var side = posSide == PosSide.Long ? OrderSide.Buy : OrderSide.Sell;
            return CalProfit(code, price, openPrice, side, vol, variety);
        }

        /// <summary>
        /// Example: a buy of 2 opened at 3500, price 3510, coefficient 10 gives (3510 − 3500) × 2 ×
        /// 10 = 200; a sell gives −200.
        /// </summary>
        public static double CalProfit(Code_F code, double price, double openPrice, OrderSide orderSide, int vol, VarietyInfo variety)
        {
            //盈亏=（收盘价-开仓价）*数量*吨数*（买or卖（买1卖-1））
            var profit = (price - openPrice) * vol * VarietyManager.GetTradeCoefficient(code) * (orderSide == OrderSide.Buy ? 1 : -1);
            return profit;
        }

        /// <summary>
        /// Zero volume counts as 1. Example: 200 profit, PriceStep 1, volume 2, coefficient 10
        /// gives 10.
        /// </summary>
        public static double GetProfitUnit(Code_F code, double profit, int vol, VarietyInfo variety)
        {
            vol = vol == 0 ? 1 : vol;
            return (profit / (variety.PriceStep) / vol / VarietyManager.GetTradeCoefficient(code));
        }
    }
}
