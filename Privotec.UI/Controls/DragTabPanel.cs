using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Privotec.UI.Controls
{
    /// <summary>
    /// The tab header panel of a PrivotecTabControl. ActualRemainForLayout is the width of the
    /// header row left to the headers once the other elements of the row (the left and right
    /// settings) are laid out; ForceMeasure measures the headers again in a given room, as when
    /// a header's own content changed width.
    /// </summary>
    public class DragTabPanel : TabPanel
    {
        public double ActualRemainForLayout
        {
            get
            {
                if (!(System.Windows.Media.VisualTreeHelper.GetParent(this) is Panel row))
                {
                    return ActualWidth;
                }
                double others = 0;
                foreach (UIElement child in row.Children)
                {
                    if (child != this && child is FrameworkElement element)
                    {
                        others += element.ActualWidth;
                    }
                }
                return System.Math.Max(0, row.ActualWidth - others);
            }
        }

        public void ForceMeasure(Size availableSize)
        {
            InvalidateMeasure();
            Measure(availableSize);
        }
    }
}
