using System;
using System.ComponentModel;

namespace Flight.TradeCenter.Strategy
{
    /// <summary>
    /// 策略接口定义
    /// </summary>
    public interface ITradeStrategy
    {
        /// <summary>
        /// 唯一Key
        /// </summary>
        string ID { get; set; }

        /// <summary>
        /// 策略类型
        /// </summary>
        StrategyType StrategyType { get; set; }

        /// <summary>
        /// 合约品种
        /// </summary>
        string Symbol { get; set; }

        /// <summary>
        /// 运行状态
        /// </summary>
        StrategyState State { get; set; }

        /// <summary>
        /// 策略正常结束(对外)
        /// </summary>
        event Action<StopStrategyMode, string> OnStrategyStoped;

        /// <summary>
        /// 释放资源
        /// </summary>
        void Dispose();
    }

    /// <summary>
    /// Stop threshold units: 1 accumulated profit or loss in points, 2 accumulated profit or loss
    /// in money, 3 a fixed stop price. Numbering starts at 1, so default(StrategyStopType), which
    /// is 0, is none of these.
    /// </summary>
    public enum StrategyStopType
    {
        /// <summary>
        /// [累计盈亏点数]
        /// </summary>
        [Description("累计盈亏点数")]
        TotalUnit = 1,

        /// <summary>
        /// [累计盈亏金额]
        /// </summary>
        [Description("累计盈亏金额")]
        TotalAmount = 2,

        /// <summary>
        /// [固定损盈价格]
        /// </summary>
        [Description("固定损盈价格")]
        LimitPrice = 3,
    }

    /// <summary>
    /// 策略状态
    /// </summary>
    public enum StrategyState
    {
        /// <summary>
        /// 未启动
        /// </summary>
        [Description("未启动")]
        NoStart = 0,

        /// <summary>
        /// 运行中
        /// </summary>
        [Description("运行中")]
        Running,

        /// <summary>
        /// 暂停
        /// </summary>
        [Description("暂停")]
        Paused,

        /// <summary>
        /// 停止
        /// </summary>
        [Description("终止")]
        Stoped,

        /// <summary>
        /// 正在准备停止
        /// </summary>
        [Description("结束中")]
        Stopping,
    }

    /// <summary>
    /// 策略类型
    /// </summary>
    public enum StrategyType
    {
        /// <summary>
        /// [智能交易]
        /// </summary>
        [Description("智能交易")]
        SmartTrade,

        /// <summary>
        /// [网格交易]
        /// </summary>
        [Description("网格策略")]
        GridStrategy,

        /// <summary>
        /// [移仓助手]
        /// </summary>
        [Description("移仓助手")]
        MovingAssistant,
    }

    /// <summary>
    /// Reason passed through OnStrategyStoped when a strategy ends. Manual is the default value
    /// (0), so an unset mode reads as a manual stop. ForceClose marks shutdown by the application,
    /// MarketClose the market session ending, DisConnected a lost connection, and TradeError an
    /// abnormal trade. ReachTimes means the cycle count was reached, and OverPrice that the price
    /// left the set range.
    /// </summary>
    public enum StopStrategyMode
    {
        /// <summary>
        /// [手动结束]
        /// </summary>
        [Description("手动结束")]
        Manual,

        /// <summary>
        /// [达到循环次数]
        /// </summary>
        [Description("达到循环次数")]
        ReachTimes,

        /// <summary>
        /// [触发止损]
        /// </summary>
        [Description("触发止损")]
        StopLoss,

        /// <summary>
        /// [触发止盈]
        /// </summary>
        [Description("触发止盈")]
        StopProfit,

        /// <summary>
        /// [超过价格区间]
        /// </summary>
        [Description("超过价格区间")]
        OverPrice,

        /// <summary>
        /// [闭市结束]
        /// </summary>
        [Description("闭市结束")]
        MarketClose,

        /// <summary>
        /// [软件强制关闭]
        /// </summary>
        [Description("软件强制关闭")]
        ForceClose,

        /// <summary>
        /// 异常交易
        /// </summary>
        [Description("异常交易")]
        TradeError,

        /// <summary>
        /// 断线
        /// </summary>
        [Description("断线")]
        DisConnected,
    }
}
