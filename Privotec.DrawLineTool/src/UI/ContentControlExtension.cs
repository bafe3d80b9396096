/*
 * Extension methods that bind a ContentControl's border brush, content, foreground or background
 * to a resource key, looked up in the element's resource scope and refreshed when that entry is
 * replaced.
 */
using System.Windows.Controls;

namespace Privotec.DrawLineTool.UI
{
    internal static class ContentControlExtension
    {
        internal static void SetBorderBrushKey(this ContentControl content_control, string border_brush_key)
        {
            content_control.SetResourceReference(Control.BorderBrushProperty, border_brush_key);
        }

        internal static void SetContentKey(this ContentControl content_control, string content_key)
        {
            // The content comes straight from the resource entry, so that entry supplies whatever
            // object or text the control shows.
            content_control.SetResourceReference(ContentControl.ContentProperty, content_key);
        }

        internal static void SetForegroundKey(this ContentControl content_control, string foreground_key)
        {
            content_control.SetResourceReference(Control.ForegroundProperty, foreground_key);
        }

        internal static void SetBackgroundKey(this ContentControl content_control, string background_key)
        {
            content_control.SetResourceReference(Control.BackgroundProperty, background_key);
        }
    }
}
