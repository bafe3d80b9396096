/*
 * Converts price moves into money and into price-step units for the strategy profit figures.
 */
using Flight.Base;

namespace Flight.TradeCenter.Strategy
{
    class StrategyHelper
    {
        public static double CalProfit(double price, double openPrice, PosSide posSide, int vol, VarietyInfo variety)
        {
            OrderSide orderSide = posSide == PosSide.Long ? OrderSide.Buy : OrderSide.Sell;
            return CalProfit(price, openPrice, orderSide, vol, variety);
        }
        public static double CalProfit(double price, double openPrice, OrderSide orderSide, int vol, VarietyInfo variety)
        {
            // Example: a buy opened at 3500, price now 3510, vol 2, TradeUnit 10 and BidUnit 1
            // gives 200, while a sell gives -200.
            return (price - openPrice) * vol * variety.TradeUnit * variety.BidUnit * (orderSide == OrderSide.Buy ? 1 : -1);
        }

        public static double GetProfitUnit(double profit, int vol, VarietyInfo variety)
        {
            vol = vol == 0 ? 1 : vol;
            // With PriceStep 1, a profit of 200 over vol 2, TradeUnit 10 and BidUnit 1 gives 10
            // steps; a volume of zero is treated as 1.
            return profit / variety.PriceStep / vol / variety.TradeUnit / variety.BidUnit;
        }
    }
}
