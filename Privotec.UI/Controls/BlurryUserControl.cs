/*
 * Layers its content over a rectangle painted with a brush of BlurContainer's visual, stretched to
 * fill the control and blurred. Refresh rebuilds the blur effect and scaling mode from BlurRadius
 * and Magnification; it runs when BlurContainer is set and when the render size changes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Shapes;

namespace Privotec.UI.Controls
{
    /// <summary>
    /// A layer that shows its content over a blurred copy of another element (BlurContainer):
    /// the copy is drawn at Magnification of its size, blurred by BlurRadius and stretched back.
    /// </summary>
    public class BlurryUserControl : UserControl
    {
        /// <summary>
        /// Not hit-testable, so the blurred layer never takes mouse input.
        /// </summary>
        private readonly Rectangle _blurred = new Rectangle { IsHitTestVisible = false };
        private readonly ContentPresenter _presenter = new ContentPresenter();
        private UIElement _blurContainer;

        public BlurryUserControl()
        {
            var root = new Grid();
            root.Children.Add(_blurred);
            root.Children.Add(_presenter);
            // The grid is the real content, and the presenter, added second, draws above the blur.
            base.Content = root;
        }

        public UIElement BlurContainer
        {
            get => _blurContainer;
            set
            {
                _blurContainer = value;
                // A null container clears the fill, so no copy is drawn.
                _blurred.Fill = value == null ? null : new VisualBrush(value) { Stretch = Stretch.Fill };
                Refresh();
            }
        }

        public double Magnification { get; set; } = 1;

        public double BlurRadius { get; set; }

        public new object Content
        {
            get => _presenter.Content;
            set => _presenter.Content = value;
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            Refresh();
        }

        private void Refresh()
        {
            // Example: BlurRadius 10 at Magnification 0.5 gives radius 5.
            _blurred.Effect = new BlurEffect { Radius = BlurRadius * Magnification, RenderingBias = RenderingBias.Performance };
            // Below 1, as at 0.5, the copy scales with low quality; otherwise with high.
            RenderOptions.SetBitmapScalingMode(_blurred, Magnification < 1 ? BitmapScalingMode.LowQuality : BitmapScalingMode.HighQuality);
        }
    }
}
