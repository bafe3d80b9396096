// Stand-in for the CTP managed trading API (Ctp.Core): a value set of the API.
namespace Ctp.Core
{
    public enum EnumOrderStatusType : sbyte
    {
        AllTraded = (sbyte)'0',
        PartTradedQueueing = (sbyte)'1',
        PartTradedNotQueueing = (sbyte)'2',
        NoTradeQueueing = (sbyte)'3',
        NoTradeNotQueueing = (sbyte)'4',
        Canceled = (sbyte)'5',
        Unknown = (sbyte)'a',
        NotTouched = (sbyte)'b',
        Touched = (sbyte)'c',
    }
}
