// Stand-in for Femas.EnumArbiTypeType (Femas trading API wrapper): the flag values of the Femas API
// (USTP), with the spellings the adapter uses for one value sharing it.
namespace Femas
{
    public enum EnumArbiTypeType : sbyte
    {
        STD = (sbyte)'0',
        CALANDER = (sbyte)'1',
        CROSS = (sbyte)'2'
    }
}
