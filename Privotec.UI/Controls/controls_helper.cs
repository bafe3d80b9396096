using System.Windows;
using System.Windows.Controls;

namespace Privotec.UI.Controls
{
    /// <summary>
    /// Grid helpers of the chart layouts: splitting a grid into rows and columns.
    /// </summary>
    public static class controls_helper
    {
        /// <summary>
        /// Replaces the grid's rows and columns by <paramref name="rows"/> by <paramref name="columns"/>,
        /// of equal (star) size, or sized to their content when <paramref name="equalSize"/> is false.
        /// </summary>
        public static void set_grid_column_row(this Grid grid, int rows, int columns, bool equalSize)
        {
            var length = equalSize ? new GridLength(1, GridUnitType.Star) : GridLength.Auto;
            grid.RowDefinitions.Clear();
            grid.ColumnDefinitions.Clear();
            for (int i = 0; i < rows; i++) grid.RowDefinitions.Add(new RowDefinition { Height = length });
            for (int i = 0; i < columns; i++) grid.ColumnDefinitions.Add(new ColumnDefinition { Width = length });
        }
    }
}
