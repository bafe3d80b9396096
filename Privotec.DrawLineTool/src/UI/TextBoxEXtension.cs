/*
 * Extension methods that bind a TextBox's text, background or foreground to resource keys through
 * dynamic references.
 */
using System.Windows;
using System.Windows.Controls;

namespace Privotec.DrawLineTool.UI
{
    internal static class TextBoxExtension
    {

        internal static void SetTextKey(this TextBox text_box, string resource_key)
        {
            // The text comes from the keyed resource and is refreshed when that resource entry is
            // replaced.
            text_box.SetResourceReference(TextBox.TextProperty, resource_key);
        }

        internal static void SetBackgroundKey(this TextBox text_box, string background_key)
        {
            text_box.SetResourceReference(TextBox.BackgroundProperty, background_key);
        }

        internal static void SetForegroundKey(this TextBox text_box, string foreground_key)
        {
            text_box.SetResourceReference(TextBox.ForegroundProperty, foreground_key);
        }
    }
}
