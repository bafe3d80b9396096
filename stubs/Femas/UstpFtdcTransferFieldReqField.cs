// Stand-in for Femas.UstpFtdcTransferFieldReqField (Femas trading API wrapper): the fields the adapter reads and sets.
namespace Femas
{
    public class UstpFtdcTransferFieldReqField : UstpFtdcAccountFieldReqField
    {
        public double TradeAmount { get; set; }
    }
}
