// Stand-in for Femas.UstpFtdcReqUserLoginField (Femas trading API wrapper): the fields the adapter reads and sets.
namespace Femas
{
    public class UstpFtdcReqUserLoginField
    {
        public string BrokerID { get; set; }
        public string MacAddress { get; set; }
        public string Password { get; set; }
        public string UserID { get; set; }
        public string UserProductInfo { get; set; }
    }
}
