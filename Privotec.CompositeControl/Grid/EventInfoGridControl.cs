using System.Data;
using System.Windows.Controls;

namespace Privotec.CompositeControl.Grid
{
    /// <summary>
    /// A read-only grid of event registration rows: one column per table column, sortable.
    /// </summary>
    public class EventInfoGridControl : UserControl
    {
        private readonly DataGrid dataGrid = new DataGrid
        {
            IsReadOnly = true,
            AutoGenerateColumns = true,
            CanUserSortColumns = true,
            CanUserAddRows = false,
        };

        public EventInfoGridControl()
        {
            Content = dataGrid;
        }

        /// <summary>
        /// Shows the rows of the table.
        /// </summary>
        public void InitDataGrid(DataTable table)
        {
            dataGrid.ItemsSource = table.DefaultView;
        }
    }
}
