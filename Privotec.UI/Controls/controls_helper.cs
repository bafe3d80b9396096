using System.Windows;
using System.Windows.Controls;

namespace Privotec.UI.Controls
{
    public static class controls_helper
    {
        /// <summary>
        /// Makes <paramref name="grid"/> a table of <paramref name="rows"/> by
        /// <paramref name="columns"/> cells, of equal share when <paramref name="isStar"/>, else
        /// each sized to its content.
        /// </summary>
        public static void set_grid_column_row(this Grid grid, int rows, int columns, bool isStar)
        {
            GridLength length = isStar ? new GridLength(1, GridUnitType.Star) : GridLength.Auto;
            grid.RowDefinitions.Clear();
            grid.ColumnDefinitions.Clear();
            for (int i = 0; i < rows; i++)
                grid.RowDefinitions.Add(new RowDefinition { Height = length });
            for (int i = 0; i < columns; i++)
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = length });
        }
    }
}
