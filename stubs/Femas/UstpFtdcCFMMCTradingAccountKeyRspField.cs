// Stand-in for Femas.UstpFtdcCFMMCTradingAccountKeyRspField (Femas trading API wrapper): the fields the adapter reads and sets.
namespace Femas
{
    public class UstpFtdcCFMMCTradingAccountKeyRspField
    {
        public string AccountID { get; set; }
        public string BrokerID { get; set; }
        public string CurrentKey { get; set; }
        public int KeyID { get; set; }
        public string ParticipantID { get; set; }
    }
}
