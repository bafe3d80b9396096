using System.ComponentModel;
namespace Privotec.Interface
{
    //与后台对标
    public enum MouseOrderType
    {
        /// <summary>
        /// 撤单
        /// </summary>
        [Description("撤单")] CancelOrder,

        /// <summary>
        /// 买入
        /// </summary>
        [Description("买入")] Buy,

        /// <summary>
        /// 卖出
        /// </summary>
        [Description("卖出")] Sell,

        /// <summary>
        /// 改价
        /// </summary>
        [Description("改价")] UpdatePrice,

        /// <summary>
        /// 平净持仓
        /// </summary>
        [Description("平净持仓")] CloseNetPosition,

        /// <summary>
        /// 平买仓
        /// </summary>
        [Description("平买仓")] CloseBuyPosition,

        /// <summary>
        /// 平卖仓
        /// </summary>
        [Description("平卖仓")] CloseSellPosition,

        /// <summary>
        /// 全平
        /// </summary>
        [Description("全平")] CloseAllPosition,

        /// <summary>
        /// 全部撤单
        /// </summary>
        [Description("全部撤单")] CancelAllOrders,

        /// <summary>
        /// 反手
        /// </summary>
        [Description("反手")] Backhand,

        /// <summary>
        /// 锁仓
        /// </summary>
        [Description("锁仓")] LockPosition,

        // Names callers use that match no member above.
        BuyOneClose,
        SellOneClose,

        // Callers' names for the members above.
        [Description("反手")] BackHand = Backhand,
        [Description("反手")] BackhandPing = Backhand,
        [Description("全部撤单")] CancelAll = CancelAllOrders,
        [Description("平买仓")] CloseLong = CloseBuyPosition,
        [Description("平卖仓")] CloseShort = CloseSellPosition,
        [Description("全平")] CloseOrder = CloseAllPosition,
        [Description("平净持仓")] ClosePosition = CloseNetPosition,
        [Description("平净持仓")] FlatNetPosition = CloseNetPosition,
        [Description("锁仓")] OneKeyLock = LockPosition,
        [Description("改价")] OrderFollowHandle = UpdatePrice
    }
}
