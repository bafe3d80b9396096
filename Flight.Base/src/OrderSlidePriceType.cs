namespace Flight.Base
{
    /// <summary>
    /// The slide type Product.Data's CondiOrderOp compares a condition order's SlidePriceType with.
    /// </summary>
    public static class OrderSlidePriceType
    {
        public const SlidePriceType None = SlidePriceType.None;
    }
}
