// Stand-in for Femas.EnumOffsetFlagType (Femas trading API wrapper): the flag values of the Femas API
// (USTP), with the spellings the adapter uses for one value sharing it.
namespace Femas
{
    public enum EnumOffsetFlagType : sbyte
    {
        OPEN = (sbyte)'0',
        CLOSE = (sbyte)'1',
        FORCECLOSE = (sbyte)'2',
        CLOSETODAY = (sbyte)'3',
        CLOSEYESTERDAY = (sbyte)'4'
    }
}
