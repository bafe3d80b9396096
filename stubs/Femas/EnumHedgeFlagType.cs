// Stand-in for Femas.EnumHedgeFlagType (Femas trading API wrapper): the flag values of the Femas API
// (USTP), with the spellings the adapter uses for one value sharing it.
namespace Femas
{
    public enum EnumHedgeFlagType : sbyte
    {
        SPECULATION = (sbyte)'1',
        SPECULATOR = (sbyte)'1',
        ARBITRAGE = (sbyte)'2',
        HEDGE = (sbyte)'3',
        MARKETMAKER = (sbyte)'4'
    }
}
