/*
 * Builds a fixed panel with an order-confirmation checkbox and its hint line, plus a second
 * checkbox followed by three lines of rules. The constructor creates the controls with their
 * margins, InitGrid adds them to the panel with their texts and gray brush keys, and the panel
 * becomes the content. Nothing here reads or stores a setting.
 */
using System.Windows;
using System.Windows.Controls;
using Flight.Base;
using Flight.BusinessModule;
using Flight.Product.Controls;
using Flight.Sdk;
using Privotec.UI;
using Privotec.UI.Controls;

namespace Flight.Product
{
    public class ThunderChurningWidget : Widget
    {
        private DockPanel MainPanel;
        private CheckBox checkTop;
        private TextBlock txtTop;
        private CheckBox checkBottom;
        private TextBlock txtBottomOne;
        private TextBlock txtBottomTwo;
        private TextBlock txtBottomThree;

        public ThunderChurningWidget()
        {
            // With LastChildFill false, the final rule line keeps its natural size instead of
            // taking over the space left in the panel.
            MainPanel = new DockPanel
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                LastChildFill = false,
                VerticalAlignment = VerticalAlignment.Stretch
            };
            checkTop = new CheckBox() { Content = "委托确认", Margin = new Thickness(10, 20, 0, 0)};
            txtTop = new TextBlock() { Margin = new Thickness(35, 6, 0, 0) };
            checkBottom = new CheckBox() { Content = "按禁止双向持仓的原则，自动分配开仓/平仓", Margin = new Thickness(10, 15, 0, 0) };
            txtBottomOne = new TextBlock() { Margin = new Thickness(35, 6, 0, 0) };
            // Of the text lines, only this one wraps, so a narrow panel breaks this rule across
            // lines.
            txtBottomTwo = new TextBlock() { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(35, 6, 0, 0) };
            txtBottomThree = new TextBlock() { Margin = new Thickness(35, 6, 0, 0) };
            InitGrid();
            // Applied after InitGrid, so the second checkbox is visible but cannot be changed by
            // the user.
            checkBottom.IsEnabled = false;
            Content = MainPanel;
        }

        private void InitGrid()
        {
            // Controls are added top checkbox first, then its hint, then the second checkbox and
            // its rule lines.
            MainPanel.AddChildFLight(checkTop);
            txtTop.Text = "勾选后下单直接发出委托，无需二次确认";
            MainPanel.AddChildFLight(txtTop);
            txtTop.SetForegroundKey(BrushKeys.DataUnchanged);
            MainPanel.AddChildFLight(checkBottom);
            // The \r\n gives the heading and rule one separate lines within a single TextBlock.
            txtBottomOne.Text = "启用说明：\r\n1、没有持仓的情况，自动执行开仓操作";
            txtBottomTwo.Text = "2、有多头持仓的情况，点击买入按钮自动执行加仓，点卖出按钮自动执行平仓";
            txtBottomThree.Text = "3、重新下单，自动撤掉原有挂单";
            MainPanel.AddChildFLight(txtBottomOne);
            MainPanel.AddChildFLight(txtBottomTwo);
            MainPanel.AddChildFLight(txtBottomThree);
            txtBottomOne.SetForegroundKey(BrushKeys.DataUnchanged);
            txtBottomTwo.SetForegroundKey(BrushKeys.DataUnchanged);
            txtBottomThree.SetForegroundKey(BrushKeys.DataUnchanged);
        }
    }
}
