// Stand-in for Femas.EnumDirectionType (Femas trading API wrapper): the flag values of the Femas API
// (USTP), with the spellings the adapter uses for one value sharing it.
namespace Femas
{
    public enum EnumDirectionType : sbyte
    {
        BUY = (sbyte)'0',
        SELL = (sbyte)'1',
        DIRECTION_BUY = (sbyte)'0',
        DIRECTION_SELL = (sbyte)'1',
        FORCECLOSE = (sbyte)'2'
    }
}
