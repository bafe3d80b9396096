using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Privotec.UI.Controls
{
    /// <summary>
    /// A borderless button with a transparent background, for text or icons on a panel. A red point
    /// at its top right corner (RedPointVisibility) marks something new behind it.
    /// </summary>
    public class FlightTransparentButton : Button
    {
        public static readonly DependencyProperty RedPointVisibilityProperty = DependencyProperty.Register(
            nameof(RedPointVisibility), typeof(Visibility), typeof(FlightTransparentButton),
            new FrameworkPropertyMetadata(Visibility.Collapsed, FrameworkPropertyMetadataOptions.AffectsRender));

        public Visibility RedPointVisibility
        {
            get => (Visibility)GetValue(RedPointVisibilityProperty);
            set => SetValue(RedPointVisibilityProperty, value);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            if (RedPointVisibility == Visibility.Visible)
            {
                drawingContext.DrawEllipse(Theme.Brushes[BrushKeys.Red6] ?? System.Windows.Media.Brushes.Red, null, new Point(ActualWidth - 3, 3), 3, 3);
            }
        }

        public FlightTransparentButton()
        {
            BorderThickness = new System.Windows.Thickness(0);
            SetResourceReference(BackgroundProperty, BrushKeys.Transparent);
            SetResourceReference(ForegroundProperty, BrushKeys.C1);
        }
    }
}
