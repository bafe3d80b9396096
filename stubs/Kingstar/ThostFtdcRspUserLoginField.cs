// Part of the Kingstar stand-in (the KSFT trading API wrapper, namespace KSFT): a login reply.
namespace KSFT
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
