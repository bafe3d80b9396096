/*
 * Binds a GridSplitter's background to a resource key, so the splitter follows changes to that
 * resource.
 */
using System.Windows.Controls;

namespace Privotec.DrawLineTool.UI
{
    internal static class GridSplitterExtension
    {
        internal static void SetBackgroundKey(this GridSplitter grid_splitter, string background_key)
        {
            grid_splitter.SetResourceReference(Control.BackgroundProperty, background_key);
        }
    }
}
