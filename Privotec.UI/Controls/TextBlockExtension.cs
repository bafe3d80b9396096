using System.Windows.Controls;

namespace Privotec.UI.Controls
{
    /// <summary>
    /// Theme resource keys set on a text block.
    /// </summary>
    public static class TextBlockExtension
    {
        public static T SetForegroundKey<T>(this T textBlock, string foregroundKey) where T : TextBlock
        {
            // A resource reference rather than a one-time lookup, so the foreground follows the
            // key when the theme dictionary changes. Returns the block for chaining.
            textBlock.SetResourceReference(TextBlock.ForegroundProperty, foregroundKey);
            return textBlock;
        }

        public static T SetBackgroundKey<T>(this T textBlock, string backgroundKey) where T : TextBlock
        {
            textBlock.SetResourceReference(TextBlock.BackgroundProperty, backgroundKey);
            return textBlock;
        }

        /// <summary>
        /// Returns nothing, so unlike the setters above it cannot sit inside a chain.
        /// </summary>
        public static void SetFontSizeKey(this TextBlock textBlock, string fontSizeKey)
        {
            textBlock.SetResourceReference(TextBlock.FontSizeProperty, fontSizeKey);
        }
    }
}
