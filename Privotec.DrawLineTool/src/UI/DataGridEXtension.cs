/*
 * Binds a DataGrid's background to a resource key through a dynamic resource reference.
 */
using System.Windows.Controls;

namespace Privotec.DrawLineTool.UI
{
    internal static class DataGridExtension
    {
        internal static void SetBackgroundKey(this DataGrid data_grid, string background_key)
        {
            data_grid.SetResourceReference(Control.BackgroundProperty, background_key);
        }
    }
}
