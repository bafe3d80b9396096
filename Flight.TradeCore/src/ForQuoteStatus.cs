using System.ComponentModel;
namespace Flight.TradeCore
{
    /// <summary>
    /// Values 0 to 2 follow the order of EnumForQuoteStatus 'a' to 'c', but the two enums share no
    /// values.
    /// </summary>
    public enum ForQuoteStatus
    {
        /// <summary>
        /// 已经提交
        /// </summary>
        [Description("已经提交")]
        Submitted = 0,
        /// <summary>
        /// 已经接受
        /// </summary>
        [Description("已经接受")]
        Accepted = 1,
        /// <summary>
        /// 已经被拒绝
        /// </summary>
        [Description("已经被拒绝")]
        Rejected = 2
    }
}
