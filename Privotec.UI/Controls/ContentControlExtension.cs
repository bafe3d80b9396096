/*
 * Stores theme resource keys on content controls in key properties, each registered by
 * ResourceKeyProperty.Register against the control property it stands for: foreground, background,
 * border brush and content. The Set methods only write the key with SetValue, unlike
 * BorderExtension, which sets resource references directly.
 */
using System.Windows;
using System.Windows.Controls;

namespace Privotec.UI.Controls
{
    /// <summary>
    /// Theme resource keys set on a content control (button, label, window...), also as attached
    /// properties for styles.
    /// </summary>
    public static class ContentControlExtension
    {
        /// <summary>
        /// The same names as in ControlExtension, but a different owner type, so both registrations
        /// exist side by side.
        /// </summary>
        public static readonly DependencyProperty ForegroundKeyProperty = ResourceKeyProperty.Register("ForegroundKey", typeof(ContentControlExtension), Control.ForegroundProperty);

        public static readonly DependencyProperty BackgroundKeyProperty = ResourceKeyProperty.Register("BackgroundKey", typeof(ContentControlExtension), Control.BackgroundProperty);

        public static readonly DependencyProperty BorderBrushKeyProperty = ResourceKeyProperty.Register("BorderBrushKey", typeof(ContentControlExtension), Control.BorderBrushProperty);

        /// <summary>
        /// The content is the (string) resource of this key.
        /// </summary>
        public static readonly DependencyProperty ContentKeyProperty = ResourceKeyProperty.Register("ContentKey", typeof(ContentControlExtension), ContentControl.ContentProperty);

        /// <summary>
        /// For a Button or other ContentControl this overload beats ControlExtension's Control one,
        /// its parameter being the closer match, so the key lands on this class's property.
        /// </summary>
        public static void SetForegroundKey(this ContentControl contentControl, string foregroundKey)
        {
            contentControl.SetValue(ForegroundKeyProperty, foregroundKey);
        }

        public static void SetBackgroundKey(this ContentControl contentControl, string backgroundKey)
        {
            contentControl.SetValue(BackgroundKeyProperty, backgroundKey);
        }

        public static void SetBorderBrushKey(this ContentControl contentControl, string borderBrushKey)
        {
            contentControl.SetValue(BorderBrushKeyProperty, borderBrushKey);
        }

        public static void SetContentKey(this ContentControl contentControl, string contentKey)
        {
            contentControl.SetValue(ContentKeyProperty, contentKey);
        }
    }
}
