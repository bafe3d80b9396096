/*
 * Builds the confirmation window for creating a stop-loss or take-profit order on an existing
 * position, reusing the base stop window's layout and adding a summary line for the contract and
 * position. The constructor stops with a failure tip when no position was passed, and otherwise
 * runs InitView and then LoadData. Confirming validates through the base CheckData, saves the
 * checkbox choice for the product class, and closes with DialogResult true.
 */
using Flight.API;
using Flight.Base;
using Flight.BusinessModule;
using Flight.Product.MultiTrade;
using Flight.Sdk;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Privotec.UI;
using Privotec.UI.Controls;
using System;
using Privotec.CompositeControl;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Jalsavan.Sdk;
using System.Linq.Expressions;
using Privotec.Core.Data;
using Privotec.Core;

namespace Flight.Product
{
    public class ConfirmAddStopWin : ConfirmStopBaseWin
    {
        double _defualtWidth = 390;

        public ConfirmAddStopWin(StopOrderInfo stopOrderInfo, BrokerAccount account, PositionInfo position)
            : base(stopOrderInfo, account, position)
        {
            this.Width = _defualtWidth;

            // Without a position there is nothing to protect, so the window closes before
            // InitView, which reads _position.
            if (_position == null)
            {
                MessageTipWindowShow.GlobalTipShow("创建失败，持仓已不存在", TipIconKeys.Fail);
                this.Close();
                return;
            }

            InitView(account);
            LoadData();
        }

        protected override void InitView(BrokerAccount account)
        {
            base.InitView(account);
            tbTitle.Text = _stopOrderInfo.StopType == StopType.StopLoss ? "创建止损单" : "创建止盈单";
            base.Title = tbTitle.Text;
            // A buy stop order closes a short position and a sell stop closes a long one, so the
            // side shown is the opposite of the order side.
            PosSide orderPosSide = _stopOrderInfo.OrderSide == OrderSide.Buy ? PosSide.Short : PosSide.Long;

            StackPanel sp = new StackPanel() { Orientation = Orientation.Horizontal };
            sp.Margin = new Thickness(20, 0, 0, 0);

            TextBlock txt = new TextBlock() { HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center };
            txt.Text = $"{code.DisplayCode} {code.GetChineseName()}{orderPosSide.GetEnumDescription()}";
            txt.SetForegroundKey(BrushKeys.C1);
            txt.FontWeight = FontWeights.Bold;
            sp.Children.Add(txt);

            TextBlock txt2 = new TextBlock() { Margin = new Thickness(5, 0, 0, 0), HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center };
            txt2.Text = $" 持仓{_position.Position}手，可用{_position.Position - _position.Frozen}手。";
            // The default trigger volume is the position minus its arbitrage part, with a floor of
            // 1: 8 held with 3 in arbitrage gives 5, while 5 held with 5 in arbitrage gives 0,
            // which becomes 1.
            txtTriggerVol.Text = Math.Max(1, _position.Position - _position.PosArbiInfo.ArbitragePosition).ToString();
            txt2.SetForegroundKey(BrushKeys.C1);
            sp.Children.Add(txt2);

            gridContent.AddChild(sp, 0, 0);
            checkBox.Content = "不再提示，默认全部持仓手数";
            btnConfirm.Click += BtnConfirm_Click;

            this.Content = dock;


            var txt1FormatText = Privotec.Interface.ChartHelpers.GetFormattedText(txt.Text, Privotec.UI.Theme.Brushes[BrushKeys.C1], 14);
            var txt2FormatText = Privotec.Interface.ChartHelpers.GetFormattedText(txt2.Text, Privotec.UI.Theme.Brushes[BrushKeys.C1], 14);
            // Both texts are measured at size 14, then txt2's 5-unit left margin and the panel's
            // 20-unit left margin are added. For example, 220 + 5 + 180 + 20 = 425 exceeds 390, so
            // the window becomes 425 wide.
            var allTxtWidth = txt1FormatText.Width + txt2.Margin.Left + txt2FormatText.Width + 20;
            this.Width = allTxtWidth > _defualtWidth ? allTxtWidth : _defualtWidth;
        }

        private void BtnConfirm_Click(object sender, RoutedEventArgs e)
        {
            if (!CheckData())
            {
                return;
            }
            IConfigAccessor isp = AppService.ConfigAccessor;
            // Stores the negation of the checkbox under ShowCreateStopWin for this product class,
            // so ticking the box stores false.
            isp.SetTradeSettingProperty(s => s.ShowCreateStopWin, !checkBox.IsChecked, code.ProductClass);

            DialogResult = true;
            this.Close();
        }
    }
}
