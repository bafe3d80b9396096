using System.Windows;
using System.Windows.Media;

namespace Privotec.Interface
{
    /// <summary>
    /// A text to draw and its top-left corner.
    /// </summary>
    public class FormattedTextPoint
    {
        public FormattedText formattedText { get; set; }

        public Point drawPoint { get; set; }
    }
}
