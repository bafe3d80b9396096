namespace Flight.Base
{
    public static class OrderSideExtension
    {
        /// <summary>The opposite side: Buy for Sell, Sell for Buy; other sides stay as they are.</summary>
        public static OrderSide Reverse(this OrderSide side)
        {
            return side == OrderSide.Buy ? OrderSide.Sell : side == OrderSide.Sell ? OrderSide.Buy : side;
        }
    }
}
