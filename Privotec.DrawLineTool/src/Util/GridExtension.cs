/*
 * Sets an element's row and column attached properties, then adds it to the grid's children only
 * if it is not already among them.
 */
using System.Windows;
using System.Windows.Controls;

namespace Privotec.DrawLineTool.Util
{
    /// <summary>
    /// Places an element in a grid cell.
    /// </summary>
    internal static class GridExtension
    {
        public static void AddChild(Grid grid, UIElement element, int row, int column)
        {
            Grid.SetRow(element, row);
            Grid.SetColumn(element, column);
            // An element already in the grid just moves cells, because adding it a second time
            // would throw.
            if (!grid.Children.Contains(element))
            {
                grid.Children.Add(element);
            }
        }
    }
}
