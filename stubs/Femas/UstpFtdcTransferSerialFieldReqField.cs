// Stand-in for Femas.UstpFtdcTransferSerialFieldReqField (Femas trading API wrapper): the fields the adapter reads and sets.
namespace Femas
{
    public class UstpFtdcTransferSerialFieldReqField
    {
        public string AccountID { get; set; }
        public string BankID { get; set; }
        public string BrokerID { get; set; }
        public string UserID { get; set; }
    }
}
