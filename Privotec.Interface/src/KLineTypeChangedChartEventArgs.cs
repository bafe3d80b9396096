using Drawing.Abstraction.Interface;

namespace Privotec.Interface
{
    /// <summary>
    /// K线显示方式改变图表事件参数
    /// </summary>
    public class KLineTypeChangedChartEventArgs: ChartEventArgs
    {
        /// <summary>
        /// K线显示方式
        /// </summary>
        public Drawing.Abstraction.Interface.KLineType KLineType { get; set; }
        
        /// <summary>
        /// Qualified in full because the Privotec.DrawObject.Flags import could otherwise make
        /// KLineType ambiguous.
        /// </summary>
        public KLineTypeChangedChartEventArgs(Drawing.Abstraction.Interface.KLineType kLineType)
        {
            this.KLineType = kLineType;
        }
    }
}
