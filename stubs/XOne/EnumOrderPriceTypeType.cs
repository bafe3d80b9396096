// Part of the XOne stand-in (the XOne trading API wrapper, namespace XOneWrap): order price type.
namespace XOneWrap
{
    public enum EnumOrderPriceTypeType
    {
        AnyPrice = '1', LimitPrice = '2',
    }
}
