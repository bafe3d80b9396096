using System.ComponentModel;

namespace Flight.Sdk
{
    /// <summary>
    /// 换仓方式
    /// </summary>
    public enum RepositionType
    {

        /// <summary>
        /// 时间间隔移仓
        /// </summary>
        [Description("时间间隔")]
        TimeInterval = 0,

        /// <summary>
        /// 固定价差移仓
        /// </summary>
        [Description("固定价差")]
        FixedSpread = 1
    }
}
