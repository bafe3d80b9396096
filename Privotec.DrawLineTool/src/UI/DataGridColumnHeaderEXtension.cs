/*
 * Binds a column header's background to a resource key; the Control type is written out in full
 * because only the Primitives namespace is imported.
 */
using System.Windows.Controls.Primitives;

namespace Privotec.DrawLineTool.UI
{
    internal static class DataGridColumnHeaderExtension
    {
        internal static void SetBackgroundKey(this DataGridColumnHeader data_grid_column_header, string background_key)
        {
            data_grid_column_header.SetResourceReference(System.Windows.Controls.Control.BackgroundProperty, background_key);
        }
    }
}
