/*
 * Declares axis placement values, the modes for drawing a guide line from a point, and a
 * configurable cross pen.
 */
using System.Windows;
using System.Windows.Media;

namespace GalvoLin.Abstractions
{
    /// <summary>
    /// The values are distinct powers of two, so bitwise combinations of them stay distinguishable.
    /// </summary>
    public enum AxisPosition { Left = 1, Bottom = 2, Right = 4, Top = 8 }//方向如果进两个图要开新轴，那么尺寸和位置要设定下。

    public enum DrawPointLineType { PointToAxisX, ParallelAxisXCrossPoint, PointToAxisY, ParallelAxisYCrossPoint }

    public interface IAxisVisualConfiguare
    {
        public Pen CrossPen { get; set; }
    }
}
