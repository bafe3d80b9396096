namespace Privotec.Interface
{
    /// <summary>
    /// Colour class for chart elements.
    /// </summary>
    public enum ColorType
    {
        /// <summary>
        /// 上涨
        /// </summary>
        Rise,
        /// <summary>
        /// 下跌 绿 非下跌时
        /// </summary>
        Fall,
        /// <summary>
        /// 指标脚本自定义颜色
        /// </summary>
        Diy,
    }
}
