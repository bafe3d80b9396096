using System.Windows.Media;

namespace Privotec.UI
{
    /// <summary>
    /// Pens drawn with a theme brush.
    /// </summary>
    public class SourcePen
    {
        internal static SourcePen Current { get; } = new SourcePen();

        public Pen MakePen(string brushkey, double thickness = 1, DashStyle dashStyle = null)
        {
            // A missing brush key gives a transparent pen instead of null.
            var pen = new Pen(Theme.Brushes[brushkey] ?? System.Windows.Media.Brushes.Transparent, thickness);
            if (dashStyle != null)
            {
                pen.DashStyle = dashStyle;
            }
            // Frozen, so the pen cannot change afterwards and may be shared across threads.
            pen.Freeze();
            return pen;
        }
    }
}
