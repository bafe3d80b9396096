// Part of the XOne stand-in (the XOne trading API wrapper, namespace XOneWrap): a login reply.
namespace XOneWrap
{
    public class ThostFtdcRspUserLoginField
    {
        public string TradingDay { get; set; }
        public string LoginTime { get; set; }
        public int FrontID { get; set; }
        public int SessionID { get; set; }
        public string MaxOrderRef { get; set; }
    }
}
