// Stand-in for Femas.EnumActionFlagType (Femas trading API wrapper): the flag values of the Femas API
// (USTP), with the spellings the adapter uses for one value sharing it.
namespace Femas
{
    public enum EnumActionFlagType : sbyte
    {
        DELETE = (sbyte)'0'
    }
}
