/*
 * Binds one ListBoxItem's background to a resource key through a dynamic resource reference.
 */
using System.Windows.Controls;

namespace Privotec.DrawLineTool.UI
{
    internal static class ListBoxItemExtension
    {
        internal static void SetBackgroundKey(this ListBoxItem list_box_item, string background_key)
        {
            list_box_item.SetResourceReference(Control.BackgroundProperty, background_key);
        }
    }
}
