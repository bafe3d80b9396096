/*
 * Extension methods that bind a TextBlock's font size, text, background or foreground to resource
 * keys through dynamic references.
 */
using System.Windows;
using System.Windows.Controls;

namespace Privotec.DrawLineTool.UI
{
    internal static class TextBlockExtension
    {
        internal static void SetFontSizeKey(this TextBlock text_block, string font_size_key)
        {
            // A null or empty key falls back to FontKeys.Normal. The other methods here pass their
            // key through unchecked, so only font size gets a default.
            if (string.IsNullOrEmpty(font_size_key))
            {
                text_block.SetResourceReference(TextBlock.FontSizeProperty, FontKeys.Normal);
            }
            else
            {
                text_block.SetResourceReference(TextBlock.FontSizeProperty, font_size_key);
            }
        }

        internal static void SetTextKey(this TextBlock text_block, string resource_key)
        {
            // The text follows the resource entry and changes whenever that entry is replaced.
            text_block.SetResourceReference(TextBlock.TextProperty, resource_key);
        }

        internal static void SetBackgroundKey(this TextBlock text_block, string background_key)
        {
            text_block.SetResourceReference(TextBlock.BackgroundProperty, background_key);
        }

        internal static void SetForegroundKey(this TextBlock text_block, string foreground_key)
        {
            text_block.SetResourceReference(TextBlock.ForegroundProperty, foreground_key);
        }
    }
}
