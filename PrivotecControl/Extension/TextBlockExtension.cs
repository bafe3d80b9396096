using System.Windows.Controls;

namespace PrivotecControl.Extension
{
    public static class TextBlockExtension
    {
        public static void SetForegroundKey(this TextBlock text_block, string foreground_key)
        {
            // A resource reference follows the key, so the foreground changes when the theme's
            // brush changes.
            text_block.SetResourceReference(TextBlock.ForegroundProperty, foreground_key);
        }
    }
}
