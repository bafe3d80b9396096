/*
 * Builds the general trade-settings panel as a vertical stack of check boxes, a sound-type combo
 * box, two tooltip icons, an optional account button and an AutoOpenClose block, inside a
 * fixed-size scroll viewer. Initial control states are read from TradeSettings through
 * AppService.ConfigAccessor, and user changes are written back and reported through
 * CbasCenter.SendCbas or SendTypeCbas with code 23 for checked, 24 for unchecked and 25 for a
 * sound choice. The constructor subscribes to two settings so their check boxes follow changes
 * made elsewhere. Dispose removes both subscriptions and disposes autoOpenClose, so the owner must
 * call it when the widget is discarded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Flight.Product.Controls;
using Privotec.Interface.Rpc;
using Privotec.UI;
using Jalsavan.Sdk;
using Privotec.UI.Controls;
using Privotec.UI.StandardWindows;
using Flight.Base;
using Flight.Sdk;
using Flight.BusinessModule;
using Privotec.Util;
using Privotec.Sdk;

namespace Flight.Product.SettingPage
{
    public class GeneralSettingWidget : Widget, IDisposable
    {
        /// <summary>
        /// Created with the widget, added as the last child of stackMain, and disposed in Dispose.
        /// </summary>
        AutoOpenClose autoOpenClose = new AutoOpenClose();
        CheckBox cbTradeVoice;
        ComboBox cmbSoundType;

        CheckBox cbWinPos;
        CheckBox cbClickMaxNum;
        CheckBox cbOrder;
        CheckBox cbEnOp;

        CheckBox cbSuccessWindowTip;
        CheckBox cbSwitchTrade;

        CheckBox cbSeprateLis;//持仓列表多空分列

        CheckBox cbLinkCode;

        CheckBox cbMarketEquity;//资金市值权益

        CheckBox cbMergedOrder;//期货，期权，套利合并下单开关

        /// <summary>
        /// Root layout; every setting row is appended here in InitMain, and the order of those Add
        /// calls is the display order.
        /// </summary>
        StackPanel stackMain = new StackPanel
        {
            Orientation = Orientation.Vertical,
            Margin = new Thickness(24, 24, 0, 0)
        };

        private BrokerAccount _account;

        /// <summary>
        /// Stays null unless the merged-order guide flag was true when this widget was built;
        /// CbMergedOrder_Checked relies on that null check.
        /// </summary>
        private Ellipse _mergeModeRedPoint;

        public GeneralSettingWidget(BrokerAccount account)
        {
            _account = account;
            // Copies the application's resource dictionary onto the widget before the key-based
            // font and background calls that follow.
            this.Resources = System.Windows.Application.Current.Resources;
            ControlExtension.SetFontSizeKey(this, FontKeys.Small);

            // Must run before Content is set, because it fills stackMain, which becomes the scroll
            // viewer's content.
            InitMain();

            this.Content = new ScrollViewerNonSpace { Content = stackMain, Width = 470, Height = 530, VerticalAlignment = System.Windows.VerticalAlignment.Top, HorizontalAlignment = System.Windows.HorizontalAlignment.Left };

            // Keeps cbEnOp and cbSwitchTrade in step when these settings change outside this
            // panel; Dispose must undo both subscriptions.
            AppService.ConfigAccessor.Subscribe<TradeSettings, bool>(s => s.Common.DoubleCllickOp, OnDoubleCllickOpChanged);
            AppService.ConfigAccessor.Subscribe<TradeSettings, bool>(s => s.Common.SwitchTradeWarn, OnSwitchTradeWarnChanged);
        }

        //主区域
        private void InitMain()
        {
            UserControlExtension.SetBackgroundKey(this, BrushKeys.F1);
            cbTradeVoice = SettingHelpers.CreateSettingCheckBox("成交声音提示", new Thickness(0, 0, 0, 0), "Basic-SoundNotify",null,null);
            // The lambdas read the cmbSoundType field when the event fires, so it does not matter
            // that the combo box is created a few lines later.
            cbTradeVoice.Checked += (s, e) => { cmbSoundType.IsEnabled = true; };
            cbTradeVoice.Unchecked += (s, e) => { cmbSoundType.IsEnabled = false; };
            cmbSoundType = new ComboBox
            {
                Width = 80,
                Margin = new Thickness(8, 0, 0, 0),
                VerticalAlignment = VerticalAlignment.Center
            };
            cmbSoundType.Items.Add("明亮");
            cmbSoundType.Items.Add("柔和");
            // If the stored string matches neither item, nothing is selected. It is assigned
            // before SelectionChanged is attached, so loading does not write the setting back or
            // send an event.
            cmbSoundType.SelectedItem = AppService.ConfigAccessor.GetProperty<TradeSettings, string>(s => s.Common.SoundType);
            cmbSoundType.SelectionChanged += CmbSoundType_SelectionChanged;
            // Creating the check box does not raise the Checked or Unchecked handlers attached
            // just above, so the enabled state is synced once here.
            cmbSoundType.IsEnabled = cbTradeVoice.IsChecked == true;

            // These check boxes get no handlers in this class; the key passed to
            // SettingHelpers.CreateSettingCheckBox is their only link to a setting.
            cbWinPos = SettingHelpers.CreateSettingCheckBox("下单窗口位置记忆", new Thickness(0, 16, 0, 0), ConfigureKeys.OrderWinPosition);
            cbClickMaxNum = SettingHelpers.CreateSettingCheckBox("点击最大手数填单", new Thickness(0, 16, 0, 0), ConfigureKeys.ClickMaxNum);
            cbOrder = SettingHelpers.CreateSettingCheckBox("盘口点价下单", new Thickness(0, 16, 0, 0), ConfigureKeys.PlaceAnOrder);
            cbEnOp = SettingHelpers.CreateSettingCheckBox("双击持仓和挂单列表的操作确认", new Thickness(0, 16, 0, 0), ConfigureKeys.DoubleCllickOp);

            cbSuccessWindowTip = SettingHelpers.CreateSettingCheckBox("交易弹窗提示(右下角)", new Thickness(0, 16, 0, 0), ConfigureKeys.SuccessWindowTip, "SuccessWindowTip");

            cbSwitchTrade = SettingHelpers.CreateSettingCheckBox("切换期货/标准套利/期权交易弹窗确认", new Thickness(0, 16, 0, 0), ConfigureKeys.SwitchTradeWarn);

            StackPanel stackMergedOrder = new StackPanel { Orientation = Orientation.Horizontal };
            cbMergedOrder = SettingHelpers.CreateSettingCheckBox("期货、期权、套利合并下单", new Thickness(0, 16, 0, 0), "Basic-MergedOrder");
            stackMergedOrder.Children.Add(cbMergedOrder);
            //标识是否显示过指引
            if (AppService.ConfigAccessor.GetProperty<TradeSettings, bool>(s => s.Common.MergedOrderRedPointShow) == true)
            {
                _mergeModeRedPoint = new Ellipse()
                {
                    HorizontalAlignment = HorizontalAlignment.Right,
                    VerticalAlignment = VerticalAlignment.Center,
                    Width = 7,
                    Height = 7,
                    Visibility = Visibility.Visible,
                    Fill = Theme.Brushes[BrushKeys.Red6],
                    Stroke = Theme.Brushes[BrushKeys.Red6],
                };
                stackMergedOrder.Children.Add(_mergeModeRedPoint);
                AppService.ConfigAccessor.SetProperty<TradeSettings, bool>(s => s.Common.MergedOrderRedPointShow, false);
            }
            // Set before the handlers are attached, so loading the saved value does not switch the
            // trade view mode.
            cbMergedOrder.IsChecked = AppService.ConfigAccessor.GetProperty<TradeSettings, bool>(s => s.Common.MergeOrder);
            // Checked and Unchecked share one handler, which branches on IsChecked.
            cbMergedOrder.Checked += CbMergedOrder_Checked;
            cbMergedOrder.Unchecked += CbMergedOrder_Checked;

            StackPanel stackLinkCode = new StackPanel { Orientation = Orientation.Horizontal };
            cbLinkCode = SettingHelpers.CreateSettingCheckBox("行情交易合约联动", new Thickness(0, 16, 0, 0), ConfigureKeys.LinkCode, "IsLinkCode");
            // A question-mark icon whose tooltip appears without delay and explains the option
            // beside it.
            PrivotecIcon linkCodeTip = new PrivotecIcon("GeometryGroup.BlueAsk") { Width = 12, Margin = new Thickness(8, 16, 0, 5), VerticalAlignment = VerticalAlignment.Center };
            string linkTooltip = " 行情交易合约联动指的是交易主界面、键盘下\r\n 单、旋风下单的合约信息与行情中的合约一致，\r\n 切换行情中的合约，则交易界面中的合约也会随\r\n 之切换。";
            linkCodeTip.SetToolTipWithNoDelay(linkTooltip);
            stackLinkCode.Children.Add(cbLinkCode);
            stackLinkCode.Children.Add(linkCodeTip);

            StackPanel stackMarketEquity = new StackPanel { Orientation = Orientation.Horizontal };
            cbMarketEquity = SettingHelpers.CreateSettingCheckBox("资金显示市值权益", new Thickness(0, 16, 0, 0), ConfigureKeys.MarketEquity);
            PrivotecIcon marketEquityTip = new PrivotecIcon("GeometryGroup.BlueAsk") { Width = 12, Margin = new Thickness(8, 16, 0, 5), VerticalAlignment = VerticalAlignment.Center };
            // The tooltip text gives the formulas for market-value equity, dynamic equity and
            // option market value.
            string marketEquityTooltip = " 资金显示市值权益：开启后权益资金将显示市值权益\r\n ，即包含期权市值权益。\r\n\r\n 市值权益 = 动态权益 + 期权市值 \r\n\r\n 动态权益 = 期初权益 + 平仓盯市盈亏 + 持仓盯市盈\r\n 亏 - 手续费 + 出入金 + 权利金收支 \r\n\r\n 期权市值 = 多头期权市值 - 空头期权市值";
            marketEquityTip.SetToolTipWithNoDelay(marketEquityTooltip);
            stackMarketEquity.Children.Add(cbMarketEquity);
            stackMarketEquity.Children.Add(marketEquityTip);


            // Built directly instead of through SettingHelpers, so its setting is read here and
            // written by hand in CbSeprateLis_Checked.
            cbSeprateLis = new CheckBox { Content = "持仓列表多空分列", Margin = new Thickness(0, 16, 0, 0), HorizontalAlignment = HorizontalAlignment.Left };
            cbSeprateLis.IsChecked = AppService.ConfigAccessor.GetProperty<TradeSettings, bool>(s => s.Common.PositionDissection);
            cbSeprateLis.Checked += CbSeprateLis_Checked;
            cbSeprateLis.Unchecked += CbSeprateLis_Checked;

            // Always created and wired, but added to the panel only for accounts where
            // CompanyCollection.IsOnlyMoni returns true.
            Button btnMoniCountSetting = new Button { Content = "模拟账户设置", VerticalContentAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 5, 0, 0) };
            btnMoniCountSetting.Click += BtnMoniCountSetting_Click;

            StackPanel stackSoundType = new StackPanel { Orientation = Orientation.Horizontal };
            stackSoundType.Children.Add(cbTradeVoice);
            stackSoundType.Children.Add(cmbSoundType);
            stackMain.Children.Add(stackSoundType);

            stackMain.Children.Add(cbClickMaxNum);
            stackMain.Children.Add(cbEnOp);
            stackMain.Children.Add(cbSuccessWindowTip);
            stackMain.Children.Add(cbSwitchTrade);
            stackMain.Children.Add(stackMergedOrder);

            stackMain.Children.Add(cbWinPos);
            stackMain.Children.Add(cbOrder);
            stackMain.Children.Add(cbSeprateLis);
            stackMain.Children.Add(stackLinkCode);
            stackMain.Children.Add(stackMarketEquity);

            if (CompanyCollection.IsOnlyMoni(_account))
            {
                stackMain.Children.Add(btnMoniCountSetting);
            }

            stackMain.Children.Add(autoOpenClose);

            // Reloads cbEnOp from the setting each time it becomes visible.
            cbEnOp.IsVisibleChanged += CheckBoxDoubleClick_IsVisibleChanged;
        }

        private void CbMergedOrder_Checked(object sender, RoutedEventArgs e)
        {
            // Any toggle, on or off, sets the IsShowMergeTradeWindow guide value to the string
            // "false".
            FuncGuideConfigManager.instance.SetValue("IsShowMergeTradeWindow", "false");
            //更改功能开关，红点标识需消失
            if (_mergeModeRedPoint != null && _mergeModeRedPoint.Visibility == Visibility.Visible)
            {
                _mergeModeRedPoint.Visibility = Visibility.Hidden;
            }
            // The pattern match also covers a sender that is not a CheckBox, which falls through
            // to the normal-mode branch.
            if ((sender as CheckBox) is CheckBox c && c.IsChecked == true)
            {
                TradeViewContext.Current.SetMergedMode();
                CbasCenter.SendCbas(23, FKeyInput.ETH_Clk, FMouseInput.Clk_Left,"持仓合并显示", "勾选", "设置");
            }
            else
            {
                // Leaving merged mode restores the view for the current product class and then
                // raises the product-class-changed event so listeners refresh for that class.
                TradeViewContext.Current.SetNormalMode(UserManager.Current.ProductClass);
                AppService.GetService<IConsoleEventService>().InvokeProductClassChanged(UserManager.Current.ProductClass);
                CbasCenter.SendCbas(24, FKeyInput.ETH_Clk, FMouseInput.Clk_Left, "持仓合并显示", "不勾选", "设置");
            }
        }

        private void BtnMoniCountSetting_Click(object sender, RoutedEventArgs e)
        {
            // Returns without doing anything unless the event came from a Button.
            if (!(sender is Button))
            {
                return;
            }

            CbasCenter.SendTypeCbas(23, FKeyInput.ETH_Clk, FMouseInput.Clk_Left, FBurying.Common, "交易设置", "通用", "模拟账户设置");

            // The dialog is owned by the window that hosts this widget, and ShowDialog blocks
            // until it is closed.
            var moniAccWgt = new MoniAccountSettingWidget(_account)
            {
                Owner = Window.GetWindow(this)
            };
            moniAccWgt.ShowDialog();
        }

        private void CbSeprateLis_Checked(object sender, RoutedEventArgs e)
        {
            // Both branches write PositionDissection and send the check box's own Content text as
            // the label, with code 23 for checked and 24 for unchecked.
            if ((sender as CheckBox).IsChecked == true)
            {
                AppService.ConfigAccessor.SetProperty<TradeSettings, bool>(s => s.Common.PositionDissection, true);
                CbasCenter.SendCbas(23, FKeyInput.ETH_Clk, FMouseInput.Clk_Left, (sender as CheckBox).Content.ToString(), "勾选", "设置");
            }
            else
            {
                AppService.ConfigAccessor.SetProperty<TradeSettings, bool>(s => s.Common.PositionDissection, false);
                CbasCenter.SendCbas(24, FKeyInput.ETH_Clk, FMouseInput.Clk_Left, (sender as CheckBox).Content.ToString(), "不勾选", "设置");
            }
            // Raised after the setting is written, so handlers of this event read the new value.
            AppService.ConsoleEvent.InvokeOnSetPositionDissection();
        }

        private void CheckBoxDoubleClick_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // While the app is embedding, visibility changes leave the check box unchanged.
            if (AppManager.GetInstance().IsEmbeding)
            {
                return;
            }
            CheckBox cb = sender as CheckBox;
            // The event fires on both show and hide; only showing reloads the saved value.
            if (cb.IsVisible)
            {
                cb.IsChecked = AppService.ConfigAccessor.GetProperty<TradeSettings, bool>(s => s.Common.DoubleCllickOp);
            }
        }

        private void OnDoubleCllickOpChanged()
        {
            // Reads the stored value instead of taking an argument, so it works for any change
            // notification from the subscription.
            cbEnOp.IsChecked = AppService.ConfigAccessor.GetProperty<TradeSettings, bool>(s => s.Common.DoubleCllickOp);
        }

        private void OnSwitchTradeWarnChanged()
        {
            cbSwitchTrade.IsChecked = AppService.ConfigAccessor.GetProperty<TradeSettings, bool>(s => s.Common.SwitchTradeWarn);
        }

        public void Dispose()
        {
            // Uses the same expressions and handlers as the Subscribe calls in the constructor.
            AppService.ConfigAccessor.Unsubscribe<TradeSettings, bool>(s => s.Common.DoubleCllickOp, OnDoubleCllickOpChanged);
            AppService.ConfigAccessor.Unsubscribe<TradeSettings, bool>(s => s.Common.SwitchTradeWarn, OnSwitchTradeWarnChanged);
            autoOpenClose.Dispose();
        }

        private void CmbSoundType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedItem can be null when the selection is cleared, and then nothing is written.
            if (cmbSoundType.SelectedItem != null)
            {
                string soundType = cmbSoundType.SelectedItem.ToString();
                AppService.ConfigAccessor.SetProperty<TradeSettings, string>(s => s.Common.SoundType, soundType);
                CbasCenter.SendCbas(25, FKeyInput.ETH_Clk, FMouseInput.Clk_Left, "成交声音提示", soundType, "设置");
            }
        }
    }
}
