/*
 * Shows a square grid of small cells that works as a row-by-column picker. Hovering a cell
 * highlights the block from the top-left corner to that cell, and clicking raises layoutchanged so
 * a subscriber can read the chosen size from layout. The layout setter repaints the cells and the
 * size caption, and both the hover handler and the constructor go through it. A second caption
 * shows a fixed hint and, on diagonal cells 2 to 5, the hotkey set for that group size.
 */
using Flight.Base;
using Privotec.CompositeControl;
using Privotec.Sdk;
using Privotec.UI;
using Privotec.UI.Controls;
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;

namespace Privotec.BusinessModule
{
    public class layoutSelector : UserControl
    {
        /// <summary>
        /// Side length of the cell grid; the layout setter needs it to map a child's index back to
        /// its row and column.
        /// </summary>
        private int _total_row_count = 4;
        private Grid grid = new Grid() { Margin = new System.Windows.Thickness(7d, 3d, 7d, 3d) };
        /// <summary>
        /// Starts at 2×2, but no cell is painted until the constructor assigns layout through the
        /// setter.
        /// </summary>
        private layoutInfo _layout = new layoutInfo(2,2);

        private readonly Label tip = new Label() { BorderThickness = new System.Windows.Thickness(0d, 1d, 0d, 0d), Margin = new System.Windows.Thickness(0d, 3d, 0d, 0d), HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center };
        private readonly Label Manutip = new Label() { BorderThickness = new System.Windows.Thickness(0d, 1d, 0d, 0d), Margin = new System.Windows.Thickness(0d, 3d, 0d, 0d), HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center };
        /// <summary>
        /// The first line stays fixed; the hover handler rewrites the second line with hotkey text
        /// or leaves it empty.
        /// </summary>
        private readonly TextBlock txtBlock = new TextBlock() { Text = "提示:拖动可选择行列" + '\n', Width = 120, TextWrapping = System.Windows.TextWrapping.Wrap };

        public layoutSelector(bool? isVisible = true, int total_row_count = 4)
        {
            var border = new Border() { BorderThickness = new System.Windows.Thickness(1d) }.SetBorderBrushKey(BrushKeys.L2);
            var dockpanel = new DockPanel().SetBackgroundKey(BrushKeys.F2);
            grid.set_grid_column_row(total_row_count, total_row_count, true);
            
            border.Child = dockpanel;
            // Must be stored before layout is assigned below, because the setter divides child
            // indices by it.
            _total_row_count = total_row_count;
            for (int i = 0; i < total_row_count * total_row_count; i++)
            {
                var label = new Label() { Width = 20, Height = 20, Margin = new System.Windows.Thickness(3d, 3d, 3d, 3d) };
                label.Tag = i;
                // Cells are added in row-major order, so index i maps to row i / n and column i %
                // n; with n = 4, i = 6 gives row 1, column 2.
                var row = i / total_row_count;
                var col = i % total_row_count;
                Grid.SetColumn(label, col);
                Grid.SetRow(label, row);
                grid.Children.Add(label);

                //悬停
                label.MouseEnter += (sender, e) =>
                {
                    Label s = sender as Label;
                    // Grid positions are zero-based; adding one turns them into the row and column
                    // counts to select.
                    int _col = Grid.GetColumn(s) + 1;
                    int _row = Grid.GetRow(s) + 1;
                    // The top-left cell returns before touching layout, so hovering it cannot
                    // select 1×1 and the previous block stays highlighted.
                    if (_col == 1 && _row == 1)
                    {
                        return;
                    }
                    if (_row == 2 && _col == 2)
                    {
                        // Only enabled global hotkeys are searched; SingleOrDefault throws if more
                        // than one enabled entry has this group value, and a missing entry gives
                        // null.
                        var h = HotKeyManager.HotKeyGlobalValueList.Where(a => a.GlobalEnable).SingleOrDefault(a => a.GlobalHotkeyEnum == HotkeyEnum.GroupMultipleOf4)?.GlobalHotKeyValue;
                        // A null value, or one equal to the compared literal, leaves the second
                        // hint line empty; otherwise the hotkey text gets a suffix.
                        h = h == "无" || h == null ? string.Empty : h + "可快速调用";
                        txtBlock.Text = "提示:拖动可选择行列" + '\n' + h;
                    }
                    else if (_row == 3 && _col == 3)
                    {
                        var h = HotKeyManager.HotKeyGlobalValueList.Where(a => a.GlobalEnable).SingleOrDefault(a => a.GlobalHotkeyEnum == HotkeyEnum.GroupMultipleOf9)?.GlobalHotKeyValue;
                        h = h == "无" || h == null ? string.Empty : h + "可快速调用";
                        txtBlock.Text = "提示:拖动可选择行列" + '\n' + h;
                    }
                    else if (_row == 4 && _col == 4)
                    {
                        var h = HotKeyManager.HotKeyGlobalValueList.Where(a => a.GlobalEnable).SingleOrDefault(a => a.GlobalHotkeyEnum == HotkeyEnum.GroupMultipleOf16)?.GlobalHotKeyValue;
                        h = h == "无" || h == null ? string.Empty : h + "可快速调用";
                        txtBlock.Text = "提示:拖动可选择行列" + '\n' + h;
                    }
                    else if (_row == 5 && _col == 5)
                    {
                        var h = HotKeyManager.HotKeyGlobalValueList.Where(a => a.GlobalEnable).SingleOrDefault(a => a.GlobalHotkeyEnum == HotkeyEnum.GroupMultipleOf25)?.GlobalHotKeyValue;
                        h = h == "无" || h == null ? string.Empty : h + "可快速调用";
                        txtBlock.Text = "提示:拖动可选择行列" + '\n' + h;
                    }
                    else
                    {
                        // Off-diagonal cells, and diagonal cells past 5, reset the hint to its
                        // first line only.
                        txtBlock.Text = "提示:拖动可选择行列" + '\n';
                    }
                    // Assigning through the property repaints as the mouse moves, so by the time
                    // of a click layout already holds the hovered size.
                    layout = new layoutInfo(_row, _col);
                };

                label.MouseDown += (sender, e) =>
                {
                    // The sender is the clicked label; the size itself is read from layout, which
                    // the preceding MouseEnter set.
                    layoutchanged?.Invoke(sender, e);
                };
            }
            dockpanel.Children.Add(grid);
            DockPanel.SetDock(grid, Dock.Top);

            tip.SetBorderBrushKey(BrushKeys.L2);
            dockpanel.Children.Add(tip);
            tip.SetFontSizeKey(FontKeys.Smaller);
            DockPanel.SetDock(tip, Dock.Top);

            Manutip.Content = txtBlock;

            dockpanel.Children.Add(Manutip);
            // Only an explicit false hides the hint; null, like true, leaves it visible.
            if (isVisible == false)
            {
                Manutip.Visibility = System.Windows.Visibility.Collapsed;
            }
            Manutip.SetBorderBrushKey(BrushKeys.L2);
            Manutip.SetFontSizeKey(FontKeys.Smaller);
            DockPanel.SetDock(Manutip, Dock.Top);

            // Runs the setter so the cells and caption start painted for 2×2.
            layout = new layoutInfo(2,2);

            this.Content = border;
        }
        public layoutInfo layout
        {
            get { return _layout; }
            set
            {
                _layout = value;
                int i = 0;
                // Children keep insertion order, so the running index i matches each cell's index
                // from the constructor; a child that is not a Label would make l null.
                foreach (var c in grid.Children)
                {
                    var _row = i / _total_row_count;
                    var _col = i % _total_row_count;
                    var l = c as Label;
                    // Cells inside the first row-by-col block get the highlight brush: with layout
                    // 2×3 and n = 4, child 5 (row 1, column 1) is highlighted while child 3 (row
                    // 0, column 3) is not.
                    if (_row < _layout.row && _col < _layout.col)
                    {
                        l.SetBackgroundKey(BrushKeys.C4);
                    }
                    else
                    {
                        l.SetBackgroundKey(BrushKeys.F3);
                    }
                    i++;
                }

                tip.Content = String.Format("显示{0}行*{1}列", value.row, value.col);
            }
        }
        /// <summary>
        /// Raised on mouse down over any cell; handlers get the label as sender and read layout for
        /// the chosen size.
        /// </summary>
        public event EventHandler layoutchanged;


        #region 舍弃
        /// <summary>
        /// Takes the same steps as the per-label MouseEnter handler: it derives a 1-based size from
        /// the cell, refreshes the hotkey hint and assigns layout.
        /// </summary>
        void hl(object sender, MouseEventArgs e)
        {
            Label label = sender as Label;
            int _col = Grid.GetColumn(label) + 1;
            int _row = Grid.GetRow(label) + 1;
            if(_col==1 && _row == 1)
            {
                return;
            }
            if(_row == 2 && _col==2)
            {
                var h = HotKeyManager.HotKeyGlobalValueList.Where(a => a.GlobalEnable).SingleOrDefault(a => a.GlobalHotkeyEnum == HotkeyEnum.GroupMultipleOf4)?.GlobalHotKeyValue;
                h = h == "无" || h == null ? string.Empty : h + "可快速调用";
                txtBlock.Text = "提示:拖动可选择行列" + '\n' + h;
            }
            else if(_row == 3 && _col==3)
            {
                var h = HotKeyManager.HotKeyGlobalValueList.Where(a => a.GlobalEnable).SingleOrDefault(a => a.GlobalHotkeyEnum == HotkeyEnum.GroupMultipleOf9)?.GlobalHotKeyValue;
                h = h == "无" || h == null ? string.Empty : h + "可快速调用";
                txtBlock.Text = "提示:拖动可选择行列"+'\n'+ h;
            }
            else if(_row==4 && _col==4)
            {
                var h = HotKeyManager.HotKeyGlobalValueList.Where(a => a.GlobalEnable).SingleOrDefault(a => a.GlobalHotkeyEnum == HotkeyEnum.GroupMultipleOf16)?.GlobalHotKeyValue;
                h = h == "无" || h == null ? string.Empty : h + "可快速调用";
                txtBlock.Text = "提示:拖动可选择行列" + '\n' + h;
            }
            else if(_row==5 && _col==5)
            {
                var h = HotKeyManager.HotKeyGlobalValueList.Where(a => a.GlobalEnable).SingleOrDefault(a => a.GlobalHotkeyEnum == HotkeyEnum.GroupMultipleOf25)?.GlobalHotKeyValue;
                h = h == "无" || h == null ? string.Empty : h + "可快速调用";
                txtBlock.Text = "提示:拖动可选择行列" + '\n' + h;
            }
            else
            {
                txtBlock.Text = "提示:拖动可选择行列" + '\n';
            }
            layout = new layoutInfo(_row, _col);
        }


        /// <summary>
        /// Forwards a mouse button press to layoutchanged, like the per-label MouseDown handler.
        /// </summary>
        void hm(object sender, MouseButtonEventArgs e)
        {
            layoutchanged?.Invoke(sender, e);
        }
        #endregion
    }
}
