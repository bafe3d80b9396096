// Part of the Kingstar stand-in (the KSFT trading API wrapper, namespace KSFT): a login request.
namespace KSFT
{
    public class ThostFtdcReqUserLoginField
    {
        public string BrokerID { get; set; }
        public string UserID { get; set; }
        public string Password { get; set; }
        public string UserProductInfo { get; set; }
    }
}
