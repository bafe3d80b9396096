using System.Windows;
using System.Windows.Controls;

namespace Privotec.UI.Controls
{
    /// <summary>
    /// Building grids in code: rows and columns of the given heights and widths, children placed in
    /// a cell (spanning rows and columns) in one call.
    /// </summary>
    public static class GridExtension
    {
        public static Grid SetBackgroundKey(this Grid grid, string backgroundKey)
        {
            return PanelExtension.SetBackgroundKey(grid, backgroundKey);
        }

        public static Grid AddRows(this Grid grid, params GridLength[] heights)
        {
            foreach (var height in heights)
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = height });
            }
            return grid;
        }

        public static void AddRow(this Grid grid, GridLength height)
        {
            grid.RowDefinitions.Add(new RowDefinition { Height = height });
        }

        public static void AddColumn(this Grid grid, GridLength width)
        {
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = width });
        }

        public static Grid AddColumns(this Grid grid, params GridLength[] widths)
        {
            foreach (var width in widths)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = width });
            }
            return grid;
        }

        public static void AddChild(this Grid grid, UIElement element, int row, int column = 0, int rowSpan = 1, int columnSpan = 1)
        {
            Grid.SetRow(element, row);
            Grid.SetColumn(element, column);
            Grid.SetRowSpan(element, rowSpan);
            Grid.SetColumnSpan(element, columnSpan);
            grid.Children.Add(element);
        }

        /// <summary>Places a child of the grid in the given column and row.</summary>
        public static void SetChildColumnRow(this Grid grid, UIElement element, int column, int row)
        {
            Grid.SetColumn(element, column);
            Grid.SetRow(element, row);
        }

        public static void SetChildColumnRowSpan(this Grid grid, UIElement element, int columnSpan, int rowSpan)
        {
            Grid.SetColumnSpan(element, columnSpan);
            Grid.SetRowSpan(element, rowSpan);
        }

        public static void AddElement(this Grid grid, UIElement element, int row, int column = 0, int rowSpan = 1, int columnSpan = 1)
        {
            grid.AddChild(element, row, column, rowSpan, columnSpan);
        }

        /// <summary>
        /// Column first, as the trade screens place their cells (AddChild takes the row first).
        /// </summary>
        public static void AddChildFLight(this Grid grid, UIElement element, int column = 0, int row = 0, int columnSpan = 1, int rowSpan = 1)
        {
            grid.AddChild(element, row, column, rowSpan, columnSpan);
        }
    }
}
