/*
 * Holds a long-side and a short-side margin amount, both zero by default.
 */
namespace Flight.TradeCenter
{
    public struct MarginInfo
    {
        public double MarginLong { get; set; }

        public double MarginShort { get; set; }
    }
}
