/*
 * Header that shows a buy count and a sell count as "(buy|sell)", with the buy number in the rise
 * color and the sell number in the fall color. Only the two number TextBlocks are kept in fields,
 * because the brackets and the separator never change.
 */
using Privotec.UI;
using Privotec.UI.Controls;
using System.Windows.Controls;
using System.Windows;

namespace Flight.Product
{
    /// <summary>
    /// 一键买卖开始设置按键控件按钮类
    /// </summary>
    public class OrderHeaderControl:UserControl
    {
        private StackPanel _stackPanel;

        private TextBlock _tbBuy;
        private TextBlock _tbSell;

        public OrderHeaderControl()
        {
            _tbBuy = new TextBlock();
            _tbBuy.SetForegroundKey(BrushKeys.DataRise);
            _tbSell = new TextBlock();
            _tbSell.SetForegroundKey(BrushKeys.DataFall);
            _stackPanel = new StackPanel() { Orientation = Orientation.Horizontal };
            _stackPanel.Children.Add(new TextBlock() { Text = "(" });
            _stackPanel.Children.Add(_tbBuy);
            _stackPanel.Children.Add(new TextBlock() { Text = "|" });
            _stackPanel.Children.Add(_tbSell);
            _stackPanel.Children.Add(new TextBlock() { Text = ")" });

            this.Content = _stackPanel;
        }

        /// <summary>
        /// 设置买入和卖出Text的信息
        /// </summary>
        /// <param name="buy"></param>
        /// <param name="Sell"></param>
        public void SetBuyAndSellText(int buy, int Sell)
        {
            // For example, buy 3 and sell 5 display as (3|5); both numbers are shown as plain
            // integers without padding.
            this._tbBuy.Text = buy.ToString();
            this._tbSell.Text = Sell.ToString();
        }
    }
}
