using System.Windows.Controls;

namespace PrivotecControl.Extension
{
    /// <summary>
    /// Each setter puts a resource reference on the property, so it follows the keyed theme resource.
    /// </summary>
    public static class ControlExtension
    {
        public static void SetFontSizeKey(this Control control, string font_size_key)
        {
            control.SetResourceReference(Control.FontSizeProperty, font_size_key);
        }

        public static void SetBackgroundKey(this Control control, string background_key)
        {
            control.SetResourceReference(Control.BackgroundProperty, background_key);
        }

        public static void SetForegroundKey(this Control control, string foreground_key)
        {
            control.SetResourceReference(Control.ForegroundProperty, foreground_key);
        }
    }
}
