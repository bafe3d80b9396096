// Part of the XOne stand-in (the XOne trading API wrapper, namespace XOneWrap): product class.
namespace XOneWrap
{
    public enum EnumProductClassType
    {
        Futures = '1', Options = '2', Combination = '5',
    }
}
