/*
 * Close profit and position profit for a strategy, each paired with a separate Unit value.
 */
namespace Flight.Base
{
    public class StrategyProfitInfo
    {
        public double CloseProfit { get; set; }
        public double CloseProfitUnit { get; set; }
        public double PositionProfit { get; set; }
        public double PositionProfitUnit { get; set; }
    }

}
