// Part of the XOne stand-in (the XOne trading API wrapper, namespace XOneWrap): a login request.
namespace XOneWrap
{
    public class ThostFtdcReqUserLoginField
    {
        public string BrokerID { get; set; }
        public string UserID { get; set; }
        public string Password { get; set; }
        public string UserProductInfo { get; set; }
    }
}
