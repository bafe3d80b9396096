/*
 * One title bar segment: the message, a brush resource key and a nullable IsRise, so a segment can
 * carry true, false or no direction at all.
 */
using Drawing.Abstraction.Interface;

namespace Privotec.Interface
{
    /// <summary>
    /// 主图标题栏事件参数
    /// </summary>
    public class MainTitleChartEventArgs:ChartEventArgs
    {
        public string TitleMsg { get; set; }
        public string TitleBrushKey { get; set; }
        public bool? IsRise { get; set; }
        public MainTitleChartEventArgs(string titleMsg,string titleBrushKey, bool? isRise)
        {
            this.TitleMsg = titleMsg;
            this.TitleBrushKey = titleBrushKey;
            this.IsRise = isRise;
        }
    }
}
