// Stand-in for Femas.UstpFtdcSettlementInfoConfirmField (Femas trading API wrapper): the fields the adapter reads and sets.
namespace Femas
{
    public class UstpFtdcSettlementInfoConfirmField
    {
        public string ConfirmDate { get; set; }
        public string ConfirmTime { get; set; }
    }
}
