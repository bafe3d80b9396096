/*
 * Binds a ScrollViewer's background to a resource key through a dynamic resource reference.
 */
using System.Windows.Controls;

namespace Privotec.DrawLineTool.UI
{
    internal static class ScrollViewerExtension
    {
        internal static void SetBackgroundKey(this ScrollViewer scroll_viewer, string background_key)
        {
            scroll_viewer.SetResourceReference(Control.BackgroundProperty, background_key);
        }
    }
}
