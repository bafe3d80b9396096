/*
 * Defines keyboard order actions and the price types they use. In each enum only the first group
 * of members carries Description labels; members added after it have none. Values are implicit, so
 * the order of declaration fixes each integer.
 */
using System.ComponentModel;
using Privotec.Core;
using Privotec.Util;

namespace Privotec.Interface
{
    //键盘下单动作枚举
    public enum KeyBoardOrder
    {
        /// <summary>
        /// Values start at 0 and run on without gaps. The undescribed members after
        /// CancelLastOrders (14) therefore run from BuyOpen at 15 to SellCloseByOppsoitPrice at 22.
        /// </summary>
        [Description("限价买入")] LimitPurchase,
        [Description("限价卖出")] SellLimit,
        [Description("手数增减")] HandPlusOrReduce,
        [Description("指定手数")] SpecifiedQuantity,
        [Description("调整倍率")] PlusOrReduceMultiple,
        [Description("一键平仓")] OneKeyClosePosition,
        [Description("一键反手")] OneKeyBackhand,
        [Description("一键平仓与撤单")] OneKeyCloseAndCancel,
        [Description("一键锁仓")] OneKeyLock,
        [Description("平净持仓")] FlatNetPosition,
        [Description("全部撤单")] CancelAllOrders,
        [Description("撤买入")] CancelBuyOrders,
        [Description("撤卖出")] CancelSellOrders,
        [Description("撤最近一笔")] CancelFirstOrders,
        [Description("撤最早一笔")] CancelLastOrders,

        // Names callers use that match no member above.
        BuyOpen,
        SellOpen,
        BuyClose,
        SellClose,
        BuyOpenByOppsoitPrice,
        SellOpenByOppsoitPrice,
        BuyCloseByOppsoitPrice,
        SellCloseByOppsoitPrice

    }

    //键盘下单价格类型
    public enum KeyBoardOrderType
    {
        /// <summary>
        /// None is 0 and OVER is 5. SX, YI, EE and SI continue the sequence at 6 to 9.
        /// </summary>
        [Description("空")] None,
        [Description("对手价")] CPT,
        [Description("最新价")] LAST,
        [Description("排队价")] LINE,
        [Description("市价")] MKT,
        [Description("超价")] OVER,

        // Names callers use that match no member above.
        SX,
        YI,
        EE,
        /// <summary>
        /// After SI, Over is set equal to OVER, so both names share the value 5. Turning 5 back
        /// into a name may give either one.
        /// </summary>
        SI,

        // Callers' names for the members above.
        [Description("超价")] Over = OVER
    }
}
