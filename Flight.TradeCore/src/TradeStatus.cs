using System.ComponentModel;

namespace Flight.TradeCore
{
    /// <summary>
    /// 交易状态
    /// </summary>
    public enum TradeStatus
    {
        /// <summary>
        /// Members after None take implicit values 1 to 7, in the same order as
        /// EnumInstrumentStatus '0' to '6'. Inserting a member shifts every later value.
        /// </summary>
        [Description("")]
        None = 0,
        /// <summary>
        /// 进入交易前集合竞价状态。
        /// </summary>
        [Description("盘前")]
        BeforeTrading,
        /// <summary>
        /// 非交易状态。
        /// </summary>
        [Description("休市")]
        NoTrading,
        /// <summary>
        /// 连续交易阶段。
        /// </summary>
        [Description("盘中")]
        Continous,
        /// <summary>
        /// 集合竞价报单阶段。
        /// </summary>
        [Description("集合竞价报单")]
        AuctionOrdering,
        /// <summary>
        /// 结合竞价价格平衡阶段。
        /// </summary>
        [Description("集合竞价")]
        AuctionBalance,
        /// <summary>
        /// 集合竞价撮合阶段。
        /// </summary>
        [Description("集合竞价撮合")]
        AuctionMatch,
        /// <summary>
        /// 收市状态。
        /// </summary>
        [Description("闭市")]
        Closed
    }
}
