// Part of the XOne stand-in (the XOne trading API wrapper, namespace XOneWrap): open or close flag.
namespace XOneWrap
{
    public enum EnumOffsetFlagType
    {
        Open = '0', Close = '1', ForceClose = '2', CloseToday = '3', CloseYesterday = '4',
    }
}
