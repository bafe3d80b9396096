// Stand-in for Femas.EnumOrderStatusType (Femas trading API wrapper): the flag values of the Femas API
// (USTP), with the spellings the adapter uses for one value sharing it.
namespace Femas
{
    public enum EnumOrderStatusType : sbyte
    {
        ALLTRADED = (sbyte)'0',
        PARTTRADEDQUEUEING = (sbyte)'1',
        PARTTRADEDNOTQUEUEING = (sbyte)'2',
        NOTRADEQUEUEING = (sbyte)'3',
        NOTRADENOTQUEUEING = (sbyte)'4',
        CANCELED = (sbyte)'5',
        ACCEPTEDNOREPLY = (sbyte)'6',
        UNKNOWN = (sbyte)'a'
    }
}
