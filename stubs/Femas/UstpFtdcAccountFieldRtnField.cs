// Stand-in for Femas.UstpFtdcAccountFieldRtnField (Femas trading API wrapper): the fields the adapter reads and sets.
namespace Femas
{
    public class UstpFtdcAccountFieldRtnField
    {
    }
}
