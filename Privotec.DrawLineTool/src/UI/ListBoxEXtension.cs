/*
 * Binds a ListBox's background to a resource key through a dynamic resource reference.
 */
using System.Windows.Controls;

namespace Privotec.DrawLineTool.UI
{
    internal static class ListBoxExtension
    {
        internal static void SetBackgroundKey(this ListBox list_box, string background_key)
        {
            list_box.SetResourceReference(Control.BackgroundProperty, background_key);
        }
    }
}
