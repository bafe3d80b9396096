/*
 * Lists a smart-trade strategy's run status, each with Description text. The alias rows map other
 * status names onto running, paused and ended, so values parsed from any of them compare equal to
 * the three base members.
 */
using System.ComponentModel;

namespace Flight.BusinessModule
{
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
        // names the strategy, reposition and arbitrage grids spell
        [Description("正在运行")] Running = IsRunning, [Description("正在运行")] Exeing = IsRunning, [Description("正在运行")] POSITIVE = IsRunning, [Description("正在运行")] Normal = IsRunning,
        [Description("暂停")] Break = Pause, [Description("暂停")] Pausing = Pause, [Description("暂停")] PAUSE = Pause, [Description("暂停")] Terminated = Pause,
        [Description("结束")] Finish = End, [Description("结束")] Done = End, [Description("结束")] CLOSE = End,
        /// <summary>
        /// UnStarted takes 3, one past CLOSE, which equals End at 2;
        /// default(SmartTradeStrategyStatusType) is still 0, IsRunning, not the member named
        /// Default.
        /// </summary>
        [Description("未开始")] UnStarted, [Description("未开始")] Default = UnStarted,
    }
}
