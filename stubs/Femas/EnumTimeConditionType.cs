// Stand-in for Femas.EnumTimeConditionType (Femas trading API wrapper): the flag values of the Femas API
// (USTP), with the spellings the adapter uses for one value sharing it.
namespace Femas
{
    public enum EnumTimeConditionType : sbyte
    {
        IOC = (sbyte)'1',
        IMMEDIATE = (sbyte)'1',
        GFS = (sbyte)'2',
        GFD = (sbyte)'3'
    }
}
