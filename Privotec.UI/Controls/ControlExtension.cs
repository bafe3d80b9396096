/*
 * Stores theme resource keys for a control's foreground, background, border brush and font size in
 * key properties, each registered by ResourceKeyProperty.Register against the control property it
 * stands for.
 */
using System.Windows;
using System.Windows.Controls;

namespace Privotec.UI.Controls
{
    /// <summary>
    /// Theme resource keys set on a control's properties (also as attached properties, for styles),
    /// so the control follows theme changes.
    /// </summary>
    public static class ControlExtension
    {
        public static readonly DependencyProperty ForegroundKeyProperty = ResourceKeyProperty.Register("ForegroundKey", typeof(ControlExtension), Control.ForegroundProperty);

        public static readonly DependencyProperty BackgroundKeyProperty = ResourceKeyProperty.Register("BackgroundKey", typeof(ControlExtension), Control.BackgroundProperty);

        public static readonly DependencyProperty BorderBrushKeyProperty = ResourceKeyProperty.Register("BorderBrushKey", typeof(ControlExtension), Control.BorderBrushProperty);

        /// <summary>
        /// The one key without a ContentControlExtension counterpart, so content controls reach it
        /// only here.
        /// </summary>
        public static readonly DependencyProperty FontSizeKeyProperty = ResourceKeyProperty.Register("FontSizeKey", typeof(ControlExtension), Control.FontSizeProperty);

        /// <summary>
        /// On a ContentControl, plain calls to this and the next two bind to
        /// ContentControlExtension instead; call ControlExtension explicitly to set this class's
        /// property.
        /// </summary>
        public static void SetForegroundKey(this Control control, string foregroundKey)
        {
            control.SetValue(ForegroundKeyProperty, foregroundKey);
        }

        public static void SetBackgroundKey(this Control control, string backgroundKey)
        {
            control.SetValue(BackgroundKeyProperty, backgroundKey);
        }

        public static void SetBorderBrushKey(this Control control, string borderBrushKey)
        {
            control.SetValue(BorderBrushKeyProperty, borderBrushKey);
        }

        public static void SetFontSizeKey(this Control control, string fontSizeKey)
        {
            control.SetValue(FontSizeKeyProperty, fontSizeKey);
        }
    }
}
