/*
 * Binds a Separator's background to a resource key through a dynamic resource reference.
 */
using System.Windows.Controls;

namespace Privotec.DrawLineTool.UI
{
    internal static class SeparatorExtension
    {
        internal static void SetBackgroundKey(this Separator separator, string background_key)
        {
            separator.SetResourceReference(Control.BackgroundProperty, background_key);
        }
    }
}
