// Stand-in for Femas.UstpFtdcTransferSerialFieldRspField (Femas trading API wrapper): the fields the adapter reads and sets.
namespace Femas
{
    public class UstpFtdcTransferSerialFieldRspField
    {
        public string BankAccount { get; set; }
        public string BankID { get; set; }
        public string FutureSerial { get; set; }
        public string RtnCode { get; set; }
        public string RtnMsg { get; set; }
        public double TradeAmount { get; set; }
        public string TradeCode { get; set; }
        public string TradeTime { get; set; }
        public string TradingDay { get; set; }
    }
}
