using System.ComponentModel;

namespace Flight.BusinessModule
{
    /// <summary>
    /// Run state of a smart order. Description captions are shown in the UI, and there is no state
    /// for a run that has not started yet.
    /// </summary>
    public enum SmartTradeStrategyStatusType
    {
        /// <summary>
        /// 正在运行
        /// </summary>
        [Description("正在运行")]
        IsRunning,

        /// <summary>
        /// 暂停
        /// </summary>
        [Description("暂停")]
        Pause,

        /// <summary>
        /// 结束
        /// </summary>
        [Description("结束")]
        End,
    }
}
