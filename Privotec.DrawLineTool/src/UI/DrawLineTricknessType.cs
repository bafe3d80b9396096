namespace Privotec.DrawLineTool.UI
{
    /// <summary>
    /// 趋势线 的 绘图线粗细的Key类
    /// </summary>
    public class DrawLineTricknessType
    {
        /// <summary>
        /// 线粗类型一
        /// </summary>
        public const int Trickness1 = 0;
        /// <summary>
        /// 线粗类型二
        /// </summary>
        public const int Trickness2 = 1;
        /// <summary>
        /// 线粗类型三
        /// </summary>
        public const int Trickness3 = 2;
        /// <summary>
        /// 线粗类型四
        /// </summary>
        public const int Trickness4 = 3;
    }
}
