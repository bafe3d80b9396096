using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Flight.Product.Controls
{
    /// <summary>
    /// An order button of the side tool bar that can carry the automatic stop-loss/take-profit
    /// mark: while MarkVisibility is Visible, a small corner mark is drawn at its top right (the
    /// tool bar shows it when the account and main contract have the automatic stop switched on).
    /// </summary>
    public class StopMarkButton : Button
    {
        public static readonly DependencyProperty MarkVisibilityProperty = DependencyProperty.Register(
            nameof(MarkVisibility), typeof(Visibility), typeof(StopMarkButton),
            new FrameworkPropertyMetadata(Visibility.Collapsed, FrameworkPropertyMetadataOptions.AffectsRender));

        public Visibility MarkVisibility
        {
            get => (Visibility)GetValue(MarkVisibilityProperty);
            set => SetValue(MarkVisibilityProperty, value);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            if (MarkVisibility != Visibility.Visible || ActualWidth < 8 || ActualHeight < 8)
            {
                return;
            }
            var size = 6d;
            var mark = new StreamGeometry();
            using (var ctx = mark.Open())
            {
                ctx.BeginFigure(new Point(ActualWidth - size, 0), true, true);
                ctx.LineTo(new Point(ActualWidth, 0), false, false);
                ctx.LineTo(new Point(ActualWidth, size), false, false);
            }
            mark.Freeze();
            drawingContext.DrawGeometry(Foreground, null, mark);
        }
    }
}
