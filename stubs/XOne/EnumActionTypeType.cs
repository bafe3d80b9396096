// Part of the XOne stand-in (the XOne trading API wrapper, namespace XOneWrap): option exercise action.
namespace XOneWrap
{
    public enum EnumActionTypeType
    {
        Exec = '1', Abandon = '2',
    }
}
