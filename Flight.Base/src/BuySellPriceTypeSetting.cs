/*
 * Integer codes for the two price types: buy is 0, sell is 1.
 */
namespace Flight.Base
{
    public class BuySellPriceTypeSetting
    {
        public const int BuyPriceType = 0;

        public const int SellPriceType = 1;
    }
}
