using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Privotec.Sdk
{
    /// <summary>
    /// A page layout cell: a grid that is split into child cells (columns for Dock.Left/Right,
    /// rows for Dock.Top/Bottom) with a splitter between each two, or that holds one element.
    /// Splitting into two sizes gives three definitions: first cell, splitter, second cell.
    /// </summary>
    public class FuturesLayout : Grid
    {
        private const double SplitterSize = 2;

        /// <summary>
        /// Splits this cell into one child per size, in order; Dock.Right and Dock.Bottom put the
        /// first size at the far side.
        /// </summary>
        public List<FuturesLayout> DivideToChilds(Dock dock, params GridLength[] sizes)
        {
            Children.Clear();
            ColumnDefinitions.Clear();
            RowDefinitions.Clear();
            var horizontal = dock == Dock.Left || dock == Dock.Right;
            var ordered = new List<GridLength>(sizes);
            if (dock == Dock.Right || dock == Dock.Bottom)
            {
                ordered.Reverse();
            }
            var cells = new List<FuturesLayout>();
            for (int i = 0; i < ordered.Count; i++)
            {
                if (i > 0)
                {
                    var splitter = new GridSplitter { ResizeBehavior = GridResizeBehavior.PreviousAndNext, HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch };
                    Place(splitter, horizontal, new GridLength(SplitterSize));
                }
                var cell = new FuturesLayout();
                Place(cell, horizontal, ordered[i]);
                cells.Add(cell);
            }
            if (dock == Dock.Right || dock == Dock.Bottom)
            {
                cells.Reverse();
            }
            return cells;
        }

        /// <summary>
        /// Splits this cell into two children of equal size.
        /// </summary>
        public List<FuturesLayout> DivideToChildsAverage(Dock dock) => DivideToChilds(dock, new GridLength(1, GridUnitType.Star), new GridLength(1, GridUnitType.Star));

        /// <summary>
        /// Makes element the only content of this cell.
        /// </summary>
        public void SetContent(UIElement element)
        {
            Children.Clear();
            ColumnDefinitions.Clear();
            RowDefinitions.Clear();
            if (element != null)
            {
                Children.Add(element);
            }
        }

        private void Place(UIElement element, bool horizontal, GridLength size)
        {
            if (horizontal)
            {
                ColumnDefinitions.Add(new ColumnDefinition { Width = size });
                SetColumn(element, ColumnDefinitions.Count - 1);
            }
            else
            {
                RowDefinitions.Add(new RowDefinition { Height = size });
                SetRow(element, RowDefinitions.Count - 1);
            }
            Children.Add(element);
        }
    }
}
