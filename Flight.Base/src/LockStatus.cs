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

        // Flight.Product's stock-option board: a lock still being submitted, a lock accepted
        [Description("已提交")] Submitting = Submitted, [Description("已接受")] Success = Accepted,
    }
}
