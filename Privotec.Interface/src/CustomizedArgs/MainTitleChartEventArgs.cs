/*
 * Chart event arguments for one title entry: its text, the key of the brush resource to draw it
 * with, an optional rise flag and its message type.
 */
namespace Privotec.Interface.CustomizedArgs
{
    /// <summary>
    /// 标题信息事件参数
    /// </summary>
    public class MainTitleChartEventArgs : ChartEventArgs
    {
        public string TitleMsg { get; set; }

        public string TitleBrushKey { get; set; }

        public bool? IsRise { get; set; }

        public TitleMsgType TitleMsgType { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="titleMsg">标题字符串</param>
        /// <param name="titleBrushKey">画刷资源Key</param>
        /// <param name="isRise">是否上涨（主图资源用，其他类型传空即可）</param>
        public MainTitleChartEventArgs(string titleMsg, string titleBrushKey, bool? isRise, TitleMsgType type = TitleMsgType.Other)
        {
            TitleMsg = titleMsg;
            TitleBrushKey = titleBrushKey;
            IsRise = isRise;
            // The type parameter defaults to TitleMsgType.Other, so callers that pass only three
            // arguments get Other.
            this.TitleMsgType = type;
        }
    }
}
