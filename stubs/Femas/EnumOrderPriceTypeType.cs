// Stand-in for Femas.EnumOrderPriceTypeType (Femas trading API wrapper): the flag values of the Femas API
// (USTP), with the spellings the adapter uses for one value sharing it.
namespace Femas
{
    public enum EnumOrderPriceTypeType : sbyte
    {
        AnyPrice = (sbyte)'1',
        LimitPrice = (sbyte)'2',
        LIMIT = (sbyte)'2'
    }
}
