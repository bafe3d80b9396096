/*
 * Extension methods that tie a Control's font size, border brush, background or foreground to a
 * resource key. For a ContentControl, C# picks the same-named methods in ContentControlExtension
 * instead, because they are the more specific overload.
 */
using System.Windows.Controls;

namespace Privotec.DrawLineTool.UI
{
    internal static class ControlExtension
    {

        internal static void SetFontSizeKey(this Control control, string font_size_key)
        {
            control.SetResourceReference(Control.FontSizeProperty, font_size_key);
        }

        internal static void SetBorderBrushKey(this Control control, string border_brush_key)
        {
            control.SetResourceReference(Control.BorderBrushProperty, border_brush_key);
        }

        internal static void SetBackgroundKey(this Control control, string background_key)
        {
            control.SetResourceReference(Control.BackgroundProperty, background_key);
        }

        internal static void SetForegroundKey(this Control control, string foreground_key)
        {
            control.SetResourceReference(Control.ForegroundProperty, foreground_key);
        }
    }
}
