// Part of the XOne stand-in (the XOne trading API wrapper, namespace XOneWrap): position direction.
namespace XOneWrap
{
    public enum EnumPosiDirectionType
    {
        Net = '1', Long = '2', Short = '3',
    }
}
