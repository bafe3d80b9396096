/*
 * Adds a close volume count to the inherited TransactionInfo fields.
 */
namespace Flight.Base
{
    public class TradeDeatilInfo : TransactionInfo
    {
        public int CloseVolume { get; set; }
    }
}
