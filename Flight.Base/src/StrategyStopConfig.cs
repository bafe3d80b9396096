/*
 * Stop type with stop-loss and stop-profit thresholds for a strategy.
 */
namespace Flight.Base
{
    public class StrategyStopConfig
    {
        public StrategyStopType StopType { get; set; }
        public double StopLossValue { get; set; }
        public double StopProfitValue { get; set; }
    }
}
