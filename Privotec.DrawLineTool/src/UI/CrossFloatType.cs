namespace Privotec.DrawLineTool.UI
{
    /// <summary>
    /// 画趋势线 浮动属性的Key
    /// </summary>
    public class CrossFloatType
    {
        /// <summary>
        /// 默认关联
        /// </summary>
        public const int Default = 0;
        /// <summary>
        ///  浮动
        /// </summary>
        public const int Float = 1;
    }
}
