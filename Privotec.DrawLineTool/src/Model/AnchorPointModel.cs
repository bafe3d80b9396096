using System.Windows;

namespace Privotec.DrawLineTool.Model
{
    /// <summary>
    /// 锚点模型
    /// </summary>
    public class AnchorPointModel
    {
        /// <summary>
        /// 坐标
        /// </summary>
        public Point Point { get; set; }
        /// <summary>
        /// 是否为关键点
        /// </summary>
        public bool IsKeyPoint { get; set; } = true;
    }
}
