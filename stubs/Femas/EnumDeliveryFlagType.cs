// Stand-in for Femas.EnumDeliveryFlagType (Femas trading API wrapper): the flag values of the Femas API
// (USTP), with the spellings the adapter uses for one value sharing it.
namespace Femas
{
    public enum EnumDeliveryFlagType : sbyte
    {
        YES = (sbyte)'1',
        NO = (sbyte)'0'
    }
}
