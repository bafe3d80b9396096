// Part of the XOne stand-in (the XOne trading API wrapper, namespace XOneWrap): order status.
namespace XOneWrap
{
    public enum EnumOrderStatusType
    {
        AllTraded = '0', PartTradedQueueing = '1', PartTradedNotQueueing = '2', NoTradeQueueing = '3', NoTradeNotQueueing = '4', Canceled = '5', Unknown = 'a', NotTouched = 'b', Touched = 'c',
    }
}
