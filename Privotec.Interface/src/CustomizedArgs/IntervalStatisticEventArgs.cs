using System.Windows;

namespace Privotec.Interface.CustomizedArgs
{
    /// <summary>
    /// 区间统计事件参数
    /// </summary>
    public class IntervalStatisticEventArgs : ChartEventArgs
    {
        /// <summary>
        /// 起始点坐标
        /// </summary>
        public Point StartPoint { get; set; }

        /// <summary>
        /// 结束点坐标
        /// </summary>
        public Point EndPoint { get; set; }

        /// <summary>
        /// 证券名称
        /// </summary>
        public string SecurityName { get; set; }

        /// <summary>
        /// Tells handlers whether the candle X axis changed, in which case the stored start and end
        /// points may no longer match the bars.
        /// </summary>
        public bool CandleXAxisChanged { get; set; }
    }
}
