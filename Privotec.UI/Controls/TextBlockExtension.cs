using System.Windows.Controls;

namespace Privotec.UI.Controls
{
    /// <summary>
    /// Theme resource keys set on a text block.
    /// </summary>
    public static class TextBlockExtension
    {
        public static void SetForegroundKey(this TextBlock textBlock, string foregroundKey)
        {
            textBlock.SetResourceReference(TextBlock.ForegroundProperty, foregroundKey);
        }

        public static void SetBackgroundKey(this TextBlock textBlock, string backgroundKey)
        {
            textBlock.SetResourceReference(TextBlock.BackgroundProperty, backgroundKey);
        }

        public static void SetFontSizeKey(this TextBlock textBlock, string fontSizeKey)
        {
            textBlock.SetResourceReference(TextBlock.FontSizeProperty, fontSizeKey);
        }
    }
}
