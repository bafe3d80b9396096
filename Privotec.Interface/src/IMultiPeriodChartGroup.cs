using Privotec;
using System.Collections.Generic;

namespace Privotec.Interface
{
    /// <summary>
    /// IMultiPeriodChartGroup 表示该Component需要显示多周期分时图。
    /// 由于 IRefactoryChartGroup 不支持多周期，需要提供手动切换指标的能力。
    /// </summary>
    public interface IMultiPeriodChartGroup
    {
        /// <summary>
        /// Trend indicator keys switched by hand, because the refactory chart group cannot switch
        /// them across periods.
        /// </summary>
        HashSet<string> TrendIndicatorKeys { get; set; }
    }
}
