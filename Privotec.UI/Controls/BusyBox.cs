/*
 * Spins its content one full turn per second while it is visible.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Privotec.UI.Controls
{
    /// <summary>
    /// Shows its content (a waiting icon) turning round while it is visible.
    /// </summary>
    public class BusyBox : ContentControl
    {
        private readonly RotateTransform rotation = new RotateTransform();

        public BusyBox()
        {
            // Relative point, so it turns round its own centre.
            RenderTransformOrigin = new Point(0.5, 0.5);
            RenderTransform = rotation;
            IsVisibleChanged += (s, e) =>
            {
                // When hidden, the animation is null, which removes the running one and returns
                // the angle to its base value.
                var turning = (bool)e.NewValue ? new DoubleAnimation(0, 360, new Duration(System.TimeSpan.FromSeconds(1))) { RepeatBehavior = RepeatBehavior.Forever } : null;
                rotation.BeginAnimation(RotateTransform.AngleProperty, turning);
            };
        }
    }
}
