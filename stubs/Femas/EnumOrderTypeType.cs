// Stand-in for Femas.EnumOrderTypeType (Femas trading API wrapper): the flag values of the Femas API
// (USTP), with the spellings the adapter uses for one value sharing it.
namespace Femas
{
    public enum EnumOrderTypeType : sbyte
    {
        EXEC = (sbyte)'1',
        ABANDON = (sbyte)'2',
        ExecuteAbandon = (sbyte)'2'
    }
}
