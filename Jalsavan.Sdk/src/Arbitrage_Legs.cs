namespace Jalsavan.Sdk
{
    /// <summary>
    /// The leg indexes ArbitrageHelper.GetLegID gives for a leg of a combination symbol ("SP a&amp;b").
    /// </summary>
    public static class Arbitrage_Legs
    {
        public const int One_Leg = 0;
    }
}
