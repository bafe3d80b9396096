namespace Privotec.DrawLineTool.UI
{
    /// <summary>
    /// 画趋势线 线型的Key
    /// </summary>
    public class DrawLineType
    {
        /// <summary>
        /// 实线 0
        /// </summary>
        public const int SolidLine = 0;  //实线

        /// <summary>
        /// 虚线1
        /// </summary>
        public const int DottedLine1 = 1; // 虚线

        /// <summary>
        /// 虚线2
        /// </summary>
        public const int DottedLine2 = 2; // 虚线
    }
}
