// Stand-in for Femas.UstpFtdcRspUserLoginField (Femas trading API wrapper): the fields the adapter reads and sets.
namespace Femas
{
    public class UstpFtdcRspUserLoginField
    {
        public int FemasLifeCycle { get; set; }
        public int FrontID { get; set; }
        public string LoginTime { get; set; }
        public int SessionID { get; set; }
        public string TradingDay { get; set; }
    }
}
