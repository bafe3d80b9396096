// Stand-in for Femas.UstpFtdcSettlementRspField (Femas trading API wrapper): the fields the adapter reads and sets.
namespace Femas
{
    public class UstpFtdcSettlementRspField
    {
        public string Content { get; set; }
    }
}
