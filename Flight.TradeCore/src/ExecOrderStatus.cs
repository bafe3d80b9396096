using System.ComponentModel;

namespace Flight.TradeCore
{
    /// <summary>
    /// 执行订单状态
    /// </summary>
    public enum ExecOrderStatus
    {
        /// <summary>
        /// 未知
        /// </summary>
        [Description("未知")]
        Unknow = 0,
        /// <summary>
        /// 已发送
        /// </summary>
        [Description("已发")]
        Sended = 1,
        /// <summary>
        /// 已报
        /// </summary>
        [Description("已报")]
        Accepted = 2,
        /// <summary>
        /// 已撤单
        /// </summary>
        [Description("已撤单")]
        Cancelled = 3,
        /// <summary>
        /// 已拒绝
        /// </summary>
        [Description("已拒绝")]
        Rejected = 4,
        /// <summary>
        /// 执行成功
        /// </summary>
        [Description("执行成功")]
        OK = 5
    }

}
