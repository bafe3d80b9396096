// Stand-in for Femas.UstpFtdcRspTradingCodeField (Femas trading API wrapper): the fields the adapter reads and sets.
namespace Femas
{
    public class UstpFtdcRspTradingCodeField
    {
        public EnumHedgeFlagType ClientHedgeFlag { get; set; }
        public string ClientID { get; set; }
        public string ExchangeID { get; set; }
    }
}
