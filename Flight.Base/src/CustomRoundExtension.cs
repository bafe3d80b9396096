using System;

namespace Flight.Base
{
    /// <summary>
    /// Rounds a price to the nearest whole number of price steps (Flight.BusinessModule's TradeHelper.GetPriceValue).
    /// </summary>
    public static class CustomRoundExtension
    {
        /// <summary>
        /// 10.07 with step 0.05 gives 10.05; a step of 0 or less leaves the price as it is.
        /// </summary>
        public static double CustomRound(this double price, double step)
        {
            if (step <= 0 || double.IsNaN(price))
            {
                return price;
            }
            var s = (decimal)step;
            return (double)(Math.Round((decimal)price / s, MidpointRounding.AwayFromZero) * s);
        }
    }
}
