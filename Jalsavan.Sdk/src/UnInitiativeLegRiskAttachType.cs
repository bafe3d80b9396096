namespace Jalsavan.Sdk
{
    /// <summary>
    /// 被动腿风控附加方式
    /// </summary>
    public enum UnInitiativeLegRiskAttachType
    {
        /// <summary>
        /// The numbers are set explicitly, with None as -1. Keep them stable if they are stored or
        /// sent.
        /// </summary>
        None = -1,
        Time = 0,
        Offset = 1,
        TimeOrOffset = 2,
        TimeAndOffset = 3,
        // the names the DIY-arbitrage state machine (Flight.BusinessModule) uses
        TIME = Time, TICK_OFFSET = Offset, TIME_OR_TICK_OFFSET = TimeOrOffset, TIME_AND_TICK_OFFSET = TimeAndOffset,
        // Flight.Product's settings control (its combo items in this order)
        OrderNotFilledSeconds = Time, TickOffset = Offset, Or = TimeOrOffset, And = TimeAndOffset,
    }
}
