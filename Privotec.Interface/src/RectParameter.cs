using System.Windows;
using System.Windows.Media;

namespace Privotec.Interface
{
    public class RectParameter
    {
        public Rect rect { get; set; }

        public Brush brush { get; set; }

        public Pen pen { get; set; }

        /// <summary>
        /// Corners are rounded by radiusX and radiusY only when this is set.
        /// </summary>
        public bool UseDrawRoundedRectangle { get; set; }

        public double radiusX { get; set; }

        public double radiusY { get; set; }
    }
}
