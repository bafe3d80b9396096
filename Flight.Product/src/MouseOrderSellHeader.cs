/*
 * A centered grid that stacks two layers in one cell. The first is the sell caption with the count
 * in brackets, coloured as falling data; the second is the close caption, collapsed at start.
 * Hover switches which layer is visible and gives the grid a Green4 background, and leaving
 * switches back and sets it to Transparent. The count shows whatever SetSellNumber last wrote and
 * stays empty until the first call.
 */
using Privotec.UI;
using Privotec.UI.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Flight.Product
{
    /// <summary>
    /// 鼠标下单界面订单空仓: the sell column's header, "卖出(n)" with the short position, and
    /// "平卖仓" while the pointer is over it (the sell side of MouseOrderBuyHeader).
    /// </summary>
    public class MouseOrderSellHeader : Grid
    {
        private readonly TextBlock _txtSellNumber = new TextBlock();
        private readonly StackPanel _stackPanelSell = new StackPanel { VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center };
        /// <summary>
        /// Collapsed rather than Hidden, so until hover it takes no room while both layers share
        /// the grid's single cell.
        /// </summary>
        private readonly Border _borderSell = new Border { Child = new TextBlock { Text = "平卖仓", VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center }, Visibility = Visibility.Collapsed };

        public MouseOrderSellHeader()
        {
            VerticalAlignment = VerticalAlignment.Center;
            HorizontalAlignment = HorizontalAlignment.Center;
            _txtSellNumber.SetForegroundKey(BrushKeys.DataFall);
            var number = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Center };
            number.Children.Add(new TextBlock { Text = "(" });
            number.Children.Add(_txtSellNumber);
            number.Children.Add(new TextBlock { Text = ")" });
            _stackPanelSell.Children.Add(new TextBlock { Text = "卖出" });
            _stackPanelSell.Children.Add(number);
            Children.Add(_stackPanelSell);
            Children.Add(_borderSell);
            Cursor = Cursors.SizeAll;
            MouseEnter += (sender, e) => ShowClose(true);
            MouseLeave += (sender, e) => ShowClose(false);
        }

        /// <summary>
        /// 设置卖出数值
        /// </summary>
        public void SetSellNumber(int number)
        {
            _txtSellNumber.Text = number.ToString();
        }

        private void ShowClose(bool show)
        {
            // The two layers are always set opposite each other, so exactly one of them is visible
            // at any time.
            _stackPanelSell.Visibility = show ? Visibility.Collapsed : Visibility.Visible;
            _borderSell.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            this.SetBackgroundKey(show ? BrushKeys.Green4 : BrushKeys.Transparent);
        }
    }
}
