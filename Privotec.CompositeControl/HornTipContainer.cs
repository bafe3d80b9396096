using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Privotec.UI;

namespace Privotec.CompositeControl
{
    /// <summary>
    /// A guide bubble: the content in a rounded box of the given width, with a small horn on its
    /// top edge pointing at what it explains; hornMargin places the horn along that edge.
    /// </summary>
    public class HornTipContainer : System.Windows.Controls.Grid
    {
        public HornTipContainer(UIElement content, double width, Thickness hornMargin)
        {
            Width = width;
            HorizontalAlignment = HorizontalAlignment.Left;
            VerticalAlignment = VerticalAlignment.Top;
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            var horn = new Polygon
            {
                Points = new PointCollection { new Point(0, 6), new Point(6, 0), new Point(12, 6) },
                Margin = hornMargin,
                HorizontalAlignment = HorizontalAlignment.Left,
            };
            horn.SetResourceReference(Shape.FillProperty, BrushKeys.F3);
            var box = new Border
            {
                CornerRadius = new CornerRadius(4),
                Padding = new Thickness(8, 4, 8, 4),
                Child = content,
            };
            box.SetResourceReference(Border.BackgroundProperty, BrushKeys.F3);
            SetRow(horn, 0);
            SetRow(box, 1);
            Children.Add(horn);
            Children.Add(box);
        }
    }
}
