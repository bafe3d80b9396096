using System.ComponentModel;

namespace Flight.Base
{
    /// <summary>
    /// 平仓状态
    /// </summary>
    public enum LockStatus
    {
        /// <summary>
        /// 已提交
        /// </summary>
        [Description("已提交")]
        Submitted,

        /// <summary>
        /// 已接受
        /// </summary>
        [Description("已接受")]
        Accepted,

        /// <summary>
        /// 已拒绝
        /// </summary>
        [Description("已拒绝")]
        Rejected,
    }
}
