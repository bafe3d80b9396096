/*
 * Holds the settings for drawing one arrow: its direction, head and body sizes, tip position and
 * fill brush, which defaults to the theme's DataRise brush.
 */
using System.Windows;
using System.Windows.Media;
using Privotec.UI;

namespace Privotec.Interface
{
    public class ArrowHeadParameter
    {
        // 箭头朝向
        public ArrowDirection arrowDirection;
        public double arrowWidth = 4;
        public double arrowHeight = 4;
        public Point arrowPoint;//箭头位置
        public double bodyWidth = 2;
        public double bodyHeight = 6;
        public Brush arrowBrush { get; set; } = Theme.Brushes[BrushKeys.DataRise];


    }
}
