/*
 * Draws a trading-volume bar for one price level and shows a hover popup with the counts behind
 * it. Two bars sit side by side: short in the fall colour, then long in the rise colour. Their
 * combined width is the long plus short total scaled against MaxNumber, where MaxNumber fills 60
 * units. Changes to any of the three numbers, or to the show flag, recompute the widths through
 * SetRect. The flag also toggles visibility. The popup is built once, after Loaded, at Background
 * priority. Until it exists, hovering does nothing. Its text is refreshed on each mouse enter
 * rather than when a number changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Privotec.UI;
using Privotec.UI.Controls;
using Popup = System.Windows.Controls.Primitives.Popup;
using PlacementMode = System.Windows.Controls.Primitives.PlacementMode;

namespace Flight.Product
{
    /// <summary>
    /// 鼠标报价持仓量控件
    /// </summary>
    public class MouseOrderVolumnPriceCell : DockPanel
    {
        /// <summary>
        /// 鼠标报价是否显示持仓量
        /// </summary>
        public bool MouseOrderVolumnPriceCellIsShow
        {
            get => (bool)GetValue(MouseOrderVolumnPriceCellIsShowProperty);
            set => SetValue(MouseOrderVolumnPriceCellIsShowProperty, value);
        }

        /// <summary>
        /// WPF runs the callback only when the value changes, so a cell left at the default false
        /// never has SetIsShow applied and keeps its initial Visibility.
        /// </summary>
        public static readonly DependencyProperty MouseOrderVolumnPriceCellIsShowProperty =
                DependencyProperty.Register(nameof(MouseOrderVolumnPriceCellIsShow),
                        typeof(bool), typeof(MouseOrderVolumnPriceCell),
                        new PropertyMetadata(false, MouseOrderVolumnPriceCellIsShowChangedCallback));

        /// <summary>
        /// Changes visibility and recomputes bar widths from the current numbers.
        /// </summary>
        public static void MouseOrderVolumnPriceCellIsShowChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((d as MouseOrderVolumnPriceCell))?.SetIsShow();
            ((d as MouseOrderVolumnPriceCell))?.SetRect();
        }

        public int MaxNumber
        {
            get => (int)GetValue(MaxNumberProperty);
            set => SetValue(MaxNumberProperty, value);
        }

        /// <summary>
        /// The total that makes the bars exactly 60 units wide. MaxNumber, LongNumber and
        /// ShortNumber share one callback, so any of them triggers a full recompute.
        /// </summary>
        public static readonly DependencyProperty MaxNumberProperty =
                DependencyProperty.Register(nameof(MaxNumber),
                        typeof(int), typeof(MouseOrderVolumnPriceCell),
                        new PropertyMetadata(0, MouseOrderVolumnPriceCellNumberChangedCallback));

        public int LongNumber
        {
            get => (int)GetValue(LongNumberProperty);
            set => SetValue(LongNumberProperty, value);
        }

        public static readonly DependencyProperty LongNumberProperty =
                DependencyProperty.Register(nameof(LongNumber),
                        typeof(int), typeof(MouseOrderVolumnPriceCell),
                        new PropertyMetadata(0, MouseOrderVolumnPriceCellNumberChangedCallback));

        public int ShortNumber
        {
            get => (int)GetValue(ShortNumberProperty);
            set => SetValue(ShortNumberProperty, value);
        }

        public static readonly DependencyProperty ShortNumberProperty =
                DependencyProperty.Register(nameof(ShortNumber),
                        typeof(int), typeof(MouseOrderVolumnPriceCell),
                        new PropertyMetadata(0, MouseOrderVolumnPriceCellNumberChangedCallback));

        /// <summary>
        /// Both widths depend on all three numbers, so any single change recalculates both bars.
        /// </summary>
        public static void MouseOrderVolumnPriceCellNumberChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((d as MouseOrderVolumnPriceCell))?.SetRect();
        }

        private Border _longRect; //多头(买)成交量持仓量矩形条
        private Border _shortRect; //空头(卖)成交量持仓量矩形条
        private Popup _privotecPopUp;
        /// <summary>
        /// These text blocks exist from construction but only appear once CreatePopup has placed
        /// them in the popup. MouseEnter fills in their text.
        /// </summary>
        private TextBlock _tbAll = new TextBlock();
        private TextBlock _tbLong = new TextBlock(); //多头(买)成交量的文本
        private TextBlock _tbShort = new TextBlock(); //空头(卖)成交量的文本
        /// <summary>
        /// The width both bars share when long plus short equals MaxNumber. A larger total makes
        /// them wider than this.
        /// </summary>
        private const double _rectwidth = 60; //最大显示宽度

        public MouseOrderVolumnPriceCell()
        {
            StackPanel panel = new StackPanel()
            {
                Margin = new Thickness(5, 0, 0, 0),
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Left
            };
            _longRect = new Border()
            {
                Height = 13,
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Left
            };
            _longRect.SetBackgroundKey(BrushKeys.DataRise);
            _shortRect = new Border()
            {
                Height = 13,
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Left
            };
            _shortRect.SetBackgroundKey(BrushKeys.DataFall);
            // Adding the short bar first puts it to the left of the long bar in the horizontal
            // panel.
            panel.Children.Add(_shortRect);
            panel.Children.Add(_longRect);
            this.SetBackgroundKey(BrushKeys.F1);
            this.AddChild(panel, Dock.Right);
            this.Loaded += MouseOrderVolumnPriceCell_Loaded;
            this.MouseEnter += MouseOrderVolumnPriceCell_MouseEnter;
            this.MouseLeave += MouseOrderVolumnPriceCell_MouseLeave;
        }

        private void MouseOrderVolumnPriceCell_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again if the cell re-enters the visual tree. CreatePopup's null
            // check keeps a single popup in that case.
            Dispatcher.BeginInvoke(DispatcherPriority.Background,
                                   (Action)(()  =>
                                                {
                                                    CreatePopup();
                                                }));
        }

        private void MouseOrderVolumnPriceCell_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving closes the popup only when the cell is showing and the popup has been built.
            if (!MouseOrderVolumnPriceCellIsShow || _privotecPopUp is null) return;

            _privotecPopUp.IsOpen = false;
        }

        private void MouseOrderVolumnPriceCell_MouseEnter(object sender, MouseEventArgs e)
        {
            if (!MouseOrderVolumnPriceCellIsShow || _privotecPopUp is null) return;

            // The counts are read only here. If the numbers change while the mouse stays inside,
            // the open popup keeps the old values until the next enter. For example, long 30 and
            // short 20 show a total of 50手.
            _tbLong.Text = this.LongNumber.ToString() + "手";
            _tbShort.Text = this.ShortNumber.ToString() + "手";
            _tbAll.Text = (this.LongNumber + this.ShortNumber).ToString() + "手";
            _privotecPopUp.IsOpen = true;
        }

        public void SetIsShow()
        {
            // Hidden, unlike Collapsed, keeps the cell's layout space, so neighbouring cells do
            // not shift when it is toggled.
            this.Visibility = MouseOrderVolumnPriceCellIsShow
                    ? Visibility.Visible
                    : Visibility.Hidden;
        }

        private void SetRect()
        {
            // While hidden, the widths are left alone. Switching the flag on runs SetRect from the
            // callback, so the bars catch up then.
            if (!MouseOrderVolumnPriceCellIsShow) return;

            int allNumber = this.ShortNumber + this.LongNumber;
            // A zero total clears both bars; with a zero MaxNumber the widths stay as they were,
            // which also avoids dividing by zero.
            if (allNumber > 0 && this.MaxNumber > 0)
            {
                // Example: MaxNumber 200, long 30, short 20 gives allNumber 50 and tempWith 60 ×
                // 0.25 = 15. The long bar is then 15 × 0.6 = 9 and the short bar is 6.
                var tempWith = _rectwidth * (allNumber / (double)this.MaxNumber);
                _longRect.Width = tempWith * (this.LongNumber / (double)allNumber);
                _shortRect.Width = tempWith * (this.ShortNumber / (double)allNumber);
            }
            else if (allNumber == 0)
            {
                // A zero total clears both bars, whatever MaxNumber is.
                _longRect.Width = 0;
                _shortRect.Width = 0;
            }
        }

        private void CreatePopup()
        {
            // Guards against building a second popup when Loaded fires more than once.
            if (_privotecPopUp is not null) return;
            _privotecPopUp = new Popup();
            var border = new Border() { BorderThickness = new Thickness(1) };
            border.SetBorderBrushKey(BrushKeys.L3);
            border.SetBackgroundKey(BrushKeys.F1);
            Grid grid = new Grid()
            {
                Opacity = 0.9,
                Margin = new Thickness(7, 5, 7, 3)
            };
            grid.RowDefinitions.Add(new RowDefinition());
            grid.RowDefinitions.Add(new RowDefinition());
            grid.RowDefinitions.Add(new RowDefinition());
            StackPanel panelAll = new StackPanel() { Orientation = Orientation.Horizontal };
            StackPanel panelLong = new StackPanel() { Orientation = Orientation.Horizontal };
            StackPanel panelShort = new StackPanel() { Orientation = Orientation.Horizontal };
            // The three rows, top to bottom, are total, long and short, matching the rows set by
            // Grid.SetRow below.
            TextBlock tbTitleAll = new TextBlock() { Text = "总成交量: " };
            TextBlock tbTitleLong = new TextBlock() { Text = "多头成交量: " };
            TextBlock tbTitleShort = new TextBlock() { Text = "空头成交量: " };
            panelAll.Children.Add(tbTitleAll);
            panelAll.Children.Add(_tbAll);
            panelLong.Children.Add(tbTitleLong);
            // The long and short figures use the same rise and fall colours as their bars.
            _tbLong.SetForegroundKey(BrushKeys.DataRise);
            panelLong.Children.Add(_tbLong);
            panelShort.Children.Add(tbTitleShort);
            _tbShort.SetForegroundKey(BrushKeys.DataFall);
            panelShort.Children.Add(_tbShort);
            Grid.SetRow(panelAll, 0);
            Grid.SetColumn(panelAll, 0);
            Grid.SetRow(panelLong, 1);
            Grid.SetColumn(panelLong, 0);
            Grid.SetRow(panelShort, 2);
            Grid.SetColumn(panelShort, 0);
            grid.Children.Add(panelAll);
            grid.Children.Add(panelLong);
            grid.Children.Add(panelShort);
            border.Child = grid;
            _privotecPopUp.Child = border;
            // Lets the 0.9 grid opacity and the bordered background render with transparency,
            // instead of on an opaque popup window.
            _privotecPopUp.AllowsTransparency = true;
            // The popup opens to the right of this cell at a fixed 150 width, and its height
            // follows its content.
            _privotecPopUp.Placement = PlacementMode.Right;
            _privotecPopUp.PlacementTarget = this;
            _privotecPopUp.Width = 150;
        }
    }
}
