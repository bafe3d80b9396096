using System.Windows.Controls;

namespace Privotec.UI.Controls
{
    /// <summary>
    /// Theme resource keys set on a control's properties, so the control follows theme changes.
    /// </summary>
    public static class ControlExtension
    {
        public static void SetForegroundKey(this Control control, string foregroundKey)
        {
            control.SetResourceReference(Control.ForegroundProperty, foregroundKey);
        }

        public static void SetBackgroundKey(this Control control, string backgroundKey)
        {
            control.SetResourceReference(Control.BackgroundProperty, backgroundKey);
        }

        public static void SetBorderBrushKey(this Control control, string borderBrushKey)
        {
            control.SetResourceReference(Control.BorderBrushProperty, borderBrushKey);
        }

        public static void SetFontSizeKey(this Control control, string fontSizeKey)
        {
            control.SetResourceReference(Control.FontSizeProperty, fontSizeKey);
        }
    }
}
