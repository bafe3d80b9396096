// Stand-in for Femas.EnumForceCloseReasonType (Femas trading API wrapper): the flag values of the Femas API
// (USTP), with the spellings the adapter uses for one value sharing it.
namespace Femas
{
    public enum EnumForceCloseReasonType : sbyte
    {
        NOT_FORCE_CLOSE = (sbyte)'0'
    }
}
