using Privotec.UI;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Privotec.Sdk
{
    /// <summary>
    /// Builds the child of a tip popup: the content in a themed box of the given size, with a small
    /// arrow pointing at the target. GetTipPopupChild is for a popup above its target (arrow below
    /// the box), GetTipPopupChildTop for one below it (arrow above the box).
    /// </summary>
    public static class PopUpTipslHelper
    {
        private const double ArrowSize = 5;

        public static UIElement GetTipPopupChild(this UIElement content, double width, double height)
        {
            return MakeTip(content, width, height, false);
        }

        public static UIElement GetTipPopupChildTop(UIElement content, double width, double height = 0)
        {
            return MakeTip(content, width, height, true);
        }

        private static UIElement MakeTip(UIElement content, double width, double height, bool arrowOnTop)
        {
            var box = new Border { Child = content, MinWidth = width, MinHeight = height, BorderThickness = new Thickness(1), Padding = new Thickness(6, 2, 6, 2) };
            box.SetResourceReference(Border.BackgroundProperty, BrushKeys.F0);
            box.SetResourceReference(Border.BorderBrushProperty, BrushKeys.L2);
            box.SetResourceReference(TextBlock.ForegroundProperty, BrushKeys.C1);
            // The arrow's tip points away from the box: up when it sits on top, down below.
            var arrow = new Polygon
            {
                Points = arrowOnTop
                    ? new PointCollection { new Point(0, ArrowSize), new Point(ArrowSize, 0), new Point(ArrowSize * 2, ArrowSize) }
                    : new PointCollection { new Point(0, 0), new Point(ArrowSize, ArrowSize), new Point(ArrowSize * 2, 0) },
                HorizontalAlignment = HorizontalAlignment.Center
            };
            arrow.SetResourceReference(Shape.FillProperty, BrushKeys.L2);
            var panel = new StackPanel();
            if (arrowOnTop)
            {
                panel.Children.Add(arrow);
                panel.Children.Add(box);
            }
            else
            {
                panel.Children.Add(box);
                panel.Children.Add(arrow);
            }
            return panel;
        }
    }
}
