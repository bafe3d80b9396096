using System.ComponentModel;

namespace Flight.Sdk
{
    /// <summary>
    /// 换仓状态
    /// </summary>
    public enum RepositionStatus
    {
        /// <summary>
        /// 初始化
        /// </summary>
        [Description("初始化")]
        Init = 0,
        /// <summary>
        /// 计算中
        /// </summary>
        [Description("计算中")]
        Calculating = 1,
        /// <summary>
        /// 触发中,等待开始
        /// </summary>
        [Description("信号触发,等待开始")]
        Triggered = 2,
        /// <summary>
        /// 暂停中
        /// </summary>
        [Description("暂停中")]
        Paused = 3,
        /// <summary>
        /// 执行中
        /// </summary>
        [Description("执行中")]
        Execution = 4,
        /// <summary>
        /// 已取消
        /// </summary>
        [Description("已取消")]
        Cancel = 5,
        /// <summary>
        /// 执行结束
        /// </summary>
        [Description("执行结束")]
        End = 6
    }
}
