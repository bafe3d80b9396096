// Stand-in for Femas.EnumProductClassType (Femas trading API wrapper): the flag values of the Femas API
// (USTP), with the spellings the adapter uses for one value sharing it.
namespace Femas
{
    public enum EnumProductClassType : sbyte
    {
        FUTURE = (sbyte)'1',
        OPTION = (sbyte)'2',
        ARBITRAGE = (sbyte)'3'
    }
}
