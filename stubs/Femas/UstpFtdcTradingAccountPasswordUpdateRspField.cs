// Stand-in for Femas.UstpFtdcTradingAccountPasswordUpdateRspField (Femas trading API wrapper): the fields the adapter reads and sets.
namespace Femas
{
    public class UstpFtdcTradingAccountPasswordUpdateRspField
    {
    }
}
