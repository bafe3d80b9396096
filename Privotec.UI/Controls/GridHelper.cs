using System.Windows;
using System.Windows.Controls;

namespace Privotec.UI.Controls
{
    /// <summary>
    /// Grid attached settings. ShowBorder draws a line round every cell once the grid is loaded,
    /// so rows and columns added after the setting are framed as well.
    /// </summary>
    public static class GridHelper
    {
        public static readonly DependencyProperty ShowBorderProperty = DependencyProperty.RegisterAttached(
            "ShowBorder", typeof(bool), typeof(GridHelper), new PropertyMetadata(false, OnShowBorderChanged));

        public static void SetShowBorder(Grid grid, bool value) => grid.SetValue(ShowBorderProperty, value);

        private static void OnShowBorderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is Grid grid && (bool)e.NewValue)
                grid.Loaded += Grid_Loaded;
        }

        private static void Grid_Loaded(object sender, RoutedEventArgs e)
        {
            var grid = (Grid)sender;
            grid.Loaded -= Grid_Loaded;
            int rows = System.Math.Max(1, grid.RowDefinitions.Count);
            int columns = System.Math.Max(1, grid.ColumnDefinitions.Count);
            for (int row = 0; row < rows; row++)
            {
                for (int column = 0; column < columns; column++)
                {
                    // Left and top lines only on the first column and row, so inner lines are not doubled.
                    var border = new Border
                    {
                        BorderThickness = new Thickness(column == 0 ? 1 : 0, row == 0 ? 1 : 0, 1, 1),
                        IsHitTestVisible = false
                    };
                    border.SetResourceReference(Border.BorderBrushProperty, BrushKeys.L2);
                    Panel.SetZIndex(border, -1);
                    Grid.SetRow(border, row);
                    Grid.SetColumn(border, column);
                    grid.Children.Add(border);
                }
            }
        }
    }
}
