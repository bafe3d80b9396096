// Stand-in for Femas.UstpFtdcAccountFieldRspField (Femas trading API wrapper): the fields the adapter reads and sets.
namespace Femas
{
    public class UstpFtdcAccountFieldRspField
    {
        public double WithdrawableBalance { get; set; }
    }
}
