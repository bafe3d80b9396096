/*
 * Extension methods that bind a Run's foreground, font size or text to resource keys, so inline
 * text and its styling follow changes to those resources.
 */
using System.Windows.Documents;

namespace Privotec.DrawLineTool.UI
{
    internal static class RunExtension
    {

        internal static void SetForegroundKey(this Run run, string foreground_key)
        {
            run.SetResourceReference(TextElement.ForegroundProperty, foreground_key);
        }

        internal static void SetFontSizeKey(this Run run, string font_size_key)
        {
            run.SetResourceReference(TextElement.FontSizeProperty, font_size_key);
        }

        internal static void SetTextKey(this Run run, string text_key)
        {
            // The text comes straight from the resource entry; replacing that entry updates the
            // run's text.
            run.SetResourceReference(Run.TextProperty, text_key);
        }
    }
}
