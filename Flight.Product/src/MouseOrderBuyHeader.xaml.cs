/*
 * Header over the buy column of the mouse order grid, built in code as a Grid with two layers in
 * its single cell. The resting layer stacks "买入" above a parenthesised number in the DataRise
 * colour, which callers fill through SetBuyNumber. The hover layer is a border reading "平买仓" and
 * starts collapsed. Mouse enter and leave swap which layer is visible and switch the background
 * between Red4 and Transparent, so the handlers keep exactly one layer shown.
 */
using Privotec.UI;
using Privotec.UI.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Flight.Product
{
    /// <summary>
    /// 鼠标下单界面订单多空仓
    /// </summary>
    public class MouseOrderBuyHeader : Grid
    {
        #region 字段

        /// <summary>
        /// 买入数值
        /// </summary>
        private TextBlock _txtBuyOrSellNumber;

        /// <summary>
        /// 平买仓背景
        /// </summary>
        private Border _borderBuy;

        /// <summary>
        /// 买入窗口
        /// </summary>
        private StackPanel _stackPanelBuy;

        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        public MouseOrderBuyHeader()
        {
            // With no row or column definitions, both layers added below share the grid's single
            // cell and overlap, centred inside the header.
            this.VerticalAlignment = VerticalAlignment.Center;
            this.HorizontalAlignment = HorizontalAlignment.Center;
            _stackPanelBuy = new StackPanel { VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center };
            TextBlock txtBuy = new TextBlock()
            {
                Text = "买入",
            };
            StackPanel stackPanel = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
            };
            TextBlock textBlocleft = new TextBlock()
            {
                Text = "(",
            };

            // The only inner text block kept as a field, because SetBuyNumber rewrites it later;
            // it stays empty until that call, so the header reads "()" under "买入".
            _txtBuyOrSellNumber = new TextBlock()
            {
            };
            _txtBuyOrSellNumber.SetForegroundKey(BrushKeys.DataRise);


            TextBlock textBlockRight = new TextBlock()
            {
                Text = ")",
            };
            _stackPanelBuy.Children.Add(txtBuy);
            stackPanel.Children.Add(textBlocleft);
            stackPanel.Children.Add(_txtBuyOrSellNumber);
            stackPanel.Children.Add(textBlockRight);
            _stackPanelBuy.Children.Add(stackPanel);

            TextBlock txtClose = new TextBlock()
            {
                Text = "平买仓",
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
            };
            // Collapsed at start, so only the resting layer shows until the first mouse enter.
            _borderBuy = new Border()
            {
                Child = txtClose,
                Visibility = System.Windows.Visibility.Collapsed,
            };
            // Both layers sit in the same cell; visibility, not position, decides which one is
            // seen.
            this.Children.Add(_stackPanelBuy);
            this.Children.Add(_borderBuy);
            this.Cursor = Cursors.SizeAll;
            this.MouseEnter += MouseOrderBuyHeader_MouseEnter;
            this.MouseLeave += MouseOrderBuyHeader_MouseLeave;
        }

        /// <summary>
        /// 设置买入数值
        /// </summary>
        /// <param name="number"></param>
        public void SetBuyNumber(int number)
        {
            // Writes only the digits; the brackets are separate text blocks, so 5 shows as (5) in
            // the rise colour between plain brackets.
            _txtBuyOrSellNumber.Text = number.ToString();
        }

        /// <summary>
        /// 鼠标离开买入
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MouseOrderBuyHeader_MouseLeave(object sender, MouseEventArgs e)
        {
            // Reverse of the enter handler: the count layer comes back, the close label is
            // collapsed and the Red4 hover background is cleared to Transparent.
            _stackPanelBuy.Visibility = System.Windows.Visibility.Visible;
            _borderBuy.Visibility = System.Windows.Visibility.Collapsed;
            this.SetBackgroundKey(BrushKeys.Transparent);
        }

        /// <summary>
        /// 鼠标进入买入
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MouseOrderBuyHeader_MouseEnter(object sender, MouseEventArgs e)
        {
            // The count layer is collapsed and the "平买仓" label shown on a Red4 background while
            // the mouse stays over the header.
            _stackPanelBuy.Visibility = System.Windows.Visibility.Collapsed;
            _borderBuy.Visibility = System.Windows.Visibility.Visible;
            this.SetBackgroundKey(BrushKeys.Red4);
        }
    }
}
