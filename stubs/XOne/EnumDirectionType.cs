// Part of the XOne stand-in (the XOne trading API wrapper, namespace XOneWrap): order and trade direction.
namespace XOneWrap
{
    public enum EnumDirectionType
    {
        Buy = '0', Sell = '1',
    }
}
