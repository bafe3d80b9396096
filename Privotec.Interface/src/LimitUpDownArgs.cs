using Drawing.Abstraction.Interface;

namespace Privotec.Interface
{
    /// <summary>
    /// 涨跌停买卖盘相关参数
    /// </summary>
    public class LimitUpDownArgs : ChartEventArgs
    {
        /// <summary>
        /// 是否设置显示
        /// </summary>
        public bool IsSet { get; set; }
        /// <summary>
        /// 是否需要重新绘制
        /// </summary>
        public bool IsReplot { get; set; }
    }
}
