/*
 * Header over the pending-order column, built in code as a Grid with two layers in its single
 * cell. The resting layer reads "挂单" above "(buy|sell)", with the buy count in DataRise and the
 * sell count in DataFall, both filled by SetBuyAndSellText. The hover layer is a border reading
 * "全撤" and starts collapsed. Mouse enter shows it on a Blue4 background, and mouse leave restores
 * the count layer on a Transparent background.
 */
using Privotec.UI;
using Privotec.UI.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Flight.Product
{
    /// <summary>
    /// 挂单header
    /// </summary>
    public class MouseOrderHangHeader : Grid
    {
        /// <summary>
        /// 挂单文本
        /// </summary>
        private StackPanel _stackPanel;

        /// <summary>
        /// 买入文本
        /// </summary>
        private TextBlock _tbBuy;

        /// <summary>
        /// 卖出文本
        /// </summary>
        private TextBlock _tbSell;

        /// <summary>
        /// 全撤背景
        /// </summary>
        private Border _borderHang;

        /// <summary>
        /// 构造函数
        /// </summary>
        public MouseOrderHangHeader()
        {
            // Buy and sell numbers are fields because SetBuyAndSellText rewrites them; both start
            // empty, so the header reads "(|)" until the first call.
            _tbBuy = new TextBlock();
            _tbBuy.SetForegroundKey(BrushKeys.DataRise);
            _tbSell = new TextBlock();
            _tbSell.SetForegroundKey(BrushKeys.DataFall);
            _stackPanel = new StackPanel { VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center };
            // Inner horizontal row, assembled below in the order "(", buy, "|", sell, ")".
            StackPanel stackPanel = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center };
            TextBlock txtleft = new TextBlock()
            {
                Text = "(",
            };
            stackPanel.Children.Add(txtleft);
            stackPanel.Children.Add(_tbBuy);
            stackPanel.Children.Add(new TextBlock
            {
                Text = "|",
            });
            stackPanel.Children.Add(_tbSell);
            TextBlock txtRight = new TextBlock()
            {
                Text = ")",
            };
            stackPanel.Children.Add(txtRight);
            // Title sits above the bracketed row in the vertical outer panel, which forms the
            // resting layer.
            _stackPanel.Children.Add(new TextBlock
            {
                Text = "挂单",
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
            });
            _stackPanel.Children.Add(stackPanel);
            TextBlock txtRevoke = new TextBlock()
            {
                Text = "全撤",
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
            };
            // Collapsed initially, so only the count layer shows before the first mouse enter.
            _borderHang = new Border()
            {
                Child = txtRevoke,
                Visibility = System.Windows.Visibility.Collapsed,
            };
            // Both layers share the grid's single cell and overlap; the mouse handlers decide
            // which one is visible.
            this.Children.Add(_stackPanel);
            this.Children.Add(_borderHang);
            this.Cursor = Cursors.SizeAll;
            this.MouseEnter += MouseOrderHangHeader_MouseEnter;
            this.MouseLeave += MouseOrderHangHeader_MouseLeave;
        }

        /// <summary>
        /// 鼠标离开
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MouseOrderHangHeader_MouseLeave(object sender, MouseEventArgs e)
        {
            // Reverse of the enter handler: the count layer returns, the "全撤" label collapses and
            // the Blue4 hover background is cleared.
            _stackPanel.Visibility = System.Windows.Visibility.Visible;
            _borderHang.Visibility = System.Windows.Visibility.Collapsed;
            this.SetBackgroundKey(BrushKeys.Transparent);
        }

        /// <summary>
        /// 鼠标进入
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MouseOrderHangHeader_MouseEnter(object sender, MouseEventArgs e)
        {
            // While hovered, the counts are collapsed and only the "全撤" label shows, on a Blue4
            // background.
            _stackPanel.Visibility = System.Windows.Visibility.Collapsed;
            _borderHang.Visibility = System.Windows.Visibility.Visible;
            this.SetBackgroundKey(BrushKeys.Blue4);
        }

        /// <summary>
        /// 买卖文本
        /// </summary>
        /// <param name="buy"></param>
        /// <param name="Sell"></param>
        public void SetBuyAndSellText(int buy, int Sell)
        {
            // Example: SetBuyAndSellText(3, 1) shows (3|1), with 3 in the rise colour and 1 in the
            // fall colour.
            _tbBuy.Text = buy.ToString();
            _tbSell.Text = Sell.ToString();
        }
    }
}
