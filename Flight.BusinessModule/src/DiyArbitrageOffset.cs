using Flight.Base;

namespace Flight.BusinessModule
{
    /// <summary>
    /// Numeric values are fixed, so code that stores or compares them depends on 0, 1 and 2.
    /// </summary>
    public enum DiyArbitrageOffset
    {
        /// <summary>
        /// 自动
        /// </summary>
        [System.ComponentModel.Description("自动")]
        Auto = 0,
        /// <summary>
        /// 开仓
        /// </summary>
        [System.ComponentModel.Description("开仓")]
		Open = 1,
        
        /// <summary>
        /// 平仓
        /// </summary>
        [System.ComponentModel.Description("平仓")]
        Close = 2
	}
}
