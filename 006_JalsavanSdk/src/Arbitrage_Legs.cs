namespace Jalsavan.Sdk
{
    /// <summary>
    /// The leg ids ArbitrageHelper.GetLegID gives (the leg's index in the combination's name).
    /// </summary>
    public static class Arbitrage_Legs
    {
        public const int One_Leg = 0;
    }
}
