// Stand-in for Femas.UstpFtdcMsgNotifyField (Femas trading API wrapper): the fields the adapter reads and sets.
namespace Femas
{
    public class UstpFtdcMsgNotifyField
    {
    }
}
