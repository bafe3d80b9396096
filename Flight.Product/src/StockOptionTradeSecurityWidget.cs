/*
 * Edits three persisted values in StockOptionConfig.TradeSecuritySetting: AutoComfirmSettlement
 * and TipRiskRate, stored as the strings "true" and "false", and RiskRateLimit, stored as the
 * number box text. Initial control states are read once from
 * StockOptionSettingManager.StockOptionConfig, and user changes are written back through
 * AppService.ConfigAccessor.SetProperty. While the widget is loaded it subscribes to TipRiskRate
 * so its checkbox follows changes made elsewhere. The _isNeedConfirmWindow flag tells the uncheck
 * handler whether the change came from the user, who must confirm it in a dialog, or from that
 * subscription.
 */
using System.Linq.Expressions;
using Flight.Base;
using Flight.Product.Controls;
using Flight.Sdk;
using Privotec.CompositeControl;
using Privotec.UI;
using Privotec.UI.Controls;
using Jalsavan.Sdk;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Flight.Product
{
    internal class StockOptionTradeSecurityWidget : Widget
    {
        private DockPanel MainPanel = new DockPanel { Margin = new Thickness(24, 24, 0, 0) };
        private TextBlock txtBottomRight = new TextBlock { Margin = new Thickness(0, 12, 0, 0) };
        private TextBlock txtBottomLeft = new TextBlock { Margin = new Thickness(0, 12, 0, 0) };

        /// <summary>
        /// Threshold input whose IsEnabled is bound to the risk-rate checkbox in
        /// CreateThresgoldCheckBox, so it is disabled while the tip is turned off.
        /// </summary>
        private FlightNumberTextBoxSpin comboBottom = new FlightNumberTextBoxSpin(usePopup: true)
        {
            Margin = new Thickness(6, 10, 4, 0),
            Width = 50,
            Height = 24,
            VerticalAlignment = VerticalAlignment.Top,
            Nullable = false
        };

        private PrivotecIcon iconBasePrice = new PrivotecIcon("GeometryGroup.BlueAsk")
        {
            Width = 12,
            Margin = new Thickness(3, 12, 0, 0),
            VerticalAlignment = VerticalAlignment.Top,
        };

        private CheckBox _cbBottomLeft;
        /// <summary>
        /// True except while OnTipRiskRateChanged is applying a config value to the checkbox.
        /// </summary>
        private bool _isNeedConfirmWindow;

        public StockOptionTradeSecurityWidget()
        {
            base.Resources = Application.Current.Resources;
            this.InitPanel();

            this.Content = MainPanel;

            this.Loaded += OnLoaded;
            this.Unloaded += OnUnloaded;

            _isNeedConfirmWindow = true;
        }
        private void InitPanel()
        {
            base.Resources = Application.Current.Resources;
            this.SetFontSizeKey(FontKeys.Small);
            this.SetBackgroundKey(BrushKeys.F1);

            CheckBox cbAutoComfirm = this.CreateAutoComfirmSettlement();
            this._cbBottomLeft = this.CreateThresgoldCheckBox();

            MainPanel.AddChildFLight(cbAutoComfirm, Dock.Top);
            this.comboBottom.IsShowPopup = false;
            // The stored value is assigned before ValueChanged is hooked, so loading it cannot
            // write it back to the config.
            this.comboBottom.Text = StockOptionSettingManager.StockOptionConfig.TradeSecuritySetting.RiskRateLimit;
            this.comboBottom.ValueChanged += this.Text_box_ValueChanged;
            this.comboBottom.LostFocus += this.ComboBottom_LostFocus;
            this.comboBottom.SetValidateRule(TextBoxContentValidateHelper.GetNotNullableIntValidateRule("阈值"), true);

            this.iconBasePrice.ToolTip = "预期风险度提示是指账户中资金使用比例超过设定阈值时进行弹窗与颜色提示。";

            // 设置提示显示时间
            ToolTipService.SetShowDuration(this.iconBasePrice, int.MaxValue);
            ToolTipService.SetInitialShowDelay(this.iconBasePrice, 0);

            this.txtBottomRight.Text = "%）";
            this.txtBottomLeft.Text = "（提示阈值";
            this.txtBottomRight.SetForegroundKey(BrushKeys.DataUnchanged);
            this.txtBottomLeft.SetForegroundKey(BrushKeys.DataUnchanged);

            // Children are added in display order, so the row reads checkbox, icon, "（提示阈值",
            // number box, "%）".
            MainPanel.AddChildFLight(_cbBottomLeft);
            MainPanel.AddChildFLight(iconBasePrice);
            MainPanel.AddChildFLight(txtBottomLeft);
            MainPanel.AddChildFLight(comboBottom);
            MainPanel.AddChildFLight(txtBottomRight);
        }

        private void ComboBottom_LostFocus(object sender, RoutedEventArgs e)
        {
            // Sent on every focus loss, whether or not the value changed.
            CbasCenter.SendCbas(135, FKeyInput.关键提示弹窗确认, FMouseInput.点击, "预期风险度提示", "阈值设置");
        }

        private CheckBox CreateAutoComfirmSettlement()
        {
            // IsChecked is set in the initializer before the handlers are attached, so the initial
            // state writes nothing; a stored "true" checks it, and any other value, including
            // null, leaves it unchecked.
            CheckBox checkBox = new CheckBox
            {
                Content = "自动确认结算单",
                Margin = new Thickness(0, 0, 0, 0),
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Top,
                IsChecked = StockOptionSettingManager.StockOptionConfig.TradeSecuritySetting.AutoComfirmSettlement == "true"
            };
            checkBox.Unchecked += this.AutoComfirmSettlementCheckBox_Unchecked;
            checkBox.Checked += this.AutoComfirmSettlementCheckBox_Checked;

            return checkBox;
        }

        private void AutoComfirmSettlementCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            AppService.ConfigAccessor.SetProperty((StockOptionConfig s) => s.TradeSecuritySetting.AutoComfirmSettlement, "true");
        }

        private void AutoComfirmSettlementCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            AppService.ConfigAccessor.SetProperty((StockOptionConfig s) => s.TradeSecuritySetting.AutoComfirmSettlement, "false");
        }

        private CheckBox CreateThresgoldCheckBox()
        {
            CheckBox checkBox = new CheckBox()
            {
                Content = "预期风险度提示",
                Margin = new Thickness(0, 12, 0, 0),
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Top,
                IsChecked = StockOptionSettingManager.StockOptionConfig.TradeSecuritySetting.TipRiskRate == "true"
            };
            checkBox.Unchecked += this.CheckBottomLeft_Unchecked;
            checkBox.Checked += this.CheckBox_Checked;

            // One-way from the checkbox IsChecked to the box IsEnabled: unchecking the tip
            // disables the threshold input.
            Binding nciBinding = new Binding
            {
                Path = new PropertyPath(ToggleButton.IsCheckedProperty),
                Source = checkBox,
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
            this.comboBottom.SetBinding(IsEnabledProperty, nciBinding);


            return checkBox;
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            AppService.ConfigAccessor.SetProperty((StockOptionConfig s) => s.TradeSecuritySetting.TipRiskRate, "true");
        }

        private void CheckBottomLeft_Unchecked(object sender, RoutedEventArgs e)
        {
            // The config is set to "false" before the dialog; if the user does not confirm,
            // re-checking the box raises Checked, and CheckBox_Checked writes "true" back.
            AppService.ConfigAccessor.SetProperty((StockOptionConfig s) => s.TradeSecuritySetting.TipRiskRate, "false");

            // hack for config accesser
            if (_isNeedConfirmWindow)
            {
                var window = Window.GetWindow(this);
                var result = DialogWindowShow.OnlyLeftButtonShow("若取消勾选，将不再进行预期风险度提示，请谨慎操作！", window, null, "提示", true);
                // Any result other than OK, including closing the dialog, restores the checkbox.
                if (result != Privotec.UI.StandardWindows.StandardDialogResult.OK)
                {
                    (sender as CheckBox).IsChecked = true;
                    e.Handled = true;
                }
            }
            else
            {
                CbasCenter.SendCbas(135, FKeyInput.关键提示弹窗确认, FMouseInput.点击, "预期风险度提示", "不勾选", "确认");
            }
        }

        /// <summary>
        /// The riskRate argument is ignored; the box text is stored as a string instead.
        /// </summary>
        private void Text_box_ValueChanged(int riskRate)
        {
            AppService.ConfigAccessor.SetProperty((StockOptionConfig s) => s.TradeSecuritySetting.RiskRateLimit, this.comboBottom.Text);
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Subscribed on Loaded and removed on Unloaded, so the callback runs only while the
            // widget is in the visual tree, for example while the page frame shows it.
            AppService.ConfigAccessor.Subscribe((StockOptionConfig s) => s.TradeSecuritySetting.TipRiskRate, OnTipRiskRateChanged);
        }

        private void OnTipRiskRateChanged()
        {
            _isNeedConfirmWindow = false;
            // If this turns the box off, the Unchecked handler runs with the flag false and shows
            // no dialog; if it turns it on, CheckBox_Checked writes "true" again.
            this._cbBottomLeft.IsChecked = StockOptionSettingManager.StockOptionConfig.TradeSecuritySetting.TipRiskRate == "true";
            _isNeedConfirmWindow = true;
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            AppService.ConfigAccessor.Unsubscribe((StockOptionConfig s) => s.TradeSecuritySetting.TipRiskRate, OnTipRiskRateChanged);
        }
    }
}
