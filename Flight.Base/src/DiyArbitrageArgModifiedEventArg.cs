/*
 * Carries the market, code and ArbitrageContract for one modified arbitrage.
 */
namespace Flight.Base
{
    public class DiyArbitrageArgModifiedEventArg
    {
        public string Market { get; set; }
        public string Code { get; set; }
        public ArbitrageContract Contract { get; set; }
    }
}
