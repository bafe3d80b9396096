using System.ComponentModel;

namespace Flight.Sdk
{
    /// <summary>
    /// 换仓条件类型
    /// </summary>
    public enum RepositionConditionType
    {

        /// <summary>
        /// 直接移仓
        /// </summary>
        [Description("直接移仓")]
        StartStraight = 0,

        /// <summary>
        /// 设置移仓时间
        /// </summary>
        [Description("到期自动移仓")]
        SetStartDate = 1,

        /// <summary>
        /// 跟随主力移仓
        /// </summary>
        [Description("跟随主力移仓")]
        FollwMainForce = 2,

        /// <summary>
        /// 固定价差移仓
        /// </summary>
        [Description("固定价差移仓")]
        FixedPriceSpread = 3
    }
}
