/*
 * Holds a trade id together with its trade date as text.
 */
namespace Flight.BusinessModule
{
    internal class TradeData
    {
        public string TradeId { get; set; }
        public string TradeDate { get; set; }
    }
}
