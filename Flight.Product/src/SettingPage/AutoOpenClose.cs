/*
 * A WPF settings panel that lets the user choose between three-key ordering, which allows two-way
 * positions, and two-key ordering with automatic open and close, plus a checkbox that cancels
 * existing same-direction pending orders when a new order is placed. The constructor reads both
 * saved settings, checks the matching radio button and builds the layout. Each radio's Checked
 * handler writes the setting, raises TradeTypeChanged with fromSelf set to true and calls
 * CbasCenter.SendCbas. Changes from elsewhere arrive through OnTradeTypeChanged, which checks the
 * matching radio so that its handler does the same work. Dispose must be called to detach from the
 * app-wide event.
 */
using Flight.Base;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Jalsavan.Sdk;
using Privotec.UI.Controls;
using Flight.Sdk;

namespace Flight.Product.SettingPage
{
    public class AutoOpenClose : UserControl, IDisposable
    {
        #region[字段]

        private Grid gridMain = new();
        /// <summary>
        /// Both radios share a GroupName, so checking one unchecks the other, and only their
        /// Checked events need handling.
        /// </summary>
        private RadioButton threeKey = new RadioButton
        {
            GroupName = "AutoOpenClose",
            Content = "三键下单，可双向持仓",
            Margin = new Thickness(5, 0, 0, 5),
            VerticalContentAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Left,
        };

        private RadioButton twoKey = new RadioButton
        {
            GroupName = "AutoOpenClose",
            Content = "两键下单，自动开平仓",
            Margin = new Thickness(5, 0, 0, 5),
            VerticalContentAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Left,
        };

        /// <summary>
        /// Enabled only while two-key mode is selected, because the auto-cancel option applies only
        /// to that mode.
        /// </summary>
        private CheckBox _autoCancelOrderCkb = new CheckBox { Content = "有挂单时再次下单，自动撤销现有同向挂单", VerticalContentAlignment = VerticalAlignment.Center, };
        private DockPanel dpTwoKey = new DockPanel { HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center, };

        private DockPanel _dpAutoOrder = new DockPanel { HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(27, 3, 0, 0) };

        #endregion

        public AutoOpenClose()
        {
            // A true value means two-key mode with automatic open and close, and false means
            // three-key mode.
            bool isAutoOpenClose = AppService.ConfigAccessor.GetProperty((TradeSettings s) => s.Common.AutoOpenClose);
            if (isAutoOpenClose)
            {
                twoKey.IsChecked = true;
            }
            else
            {
                threeKey.IsChecked = true;
            }

            // The saved AutoCancelOrder value is loaded even when the box is disabled, so
            // switching back to two-key mode shows the stored choice.
            _autoCancelOrderCkb.IsEnabled = isAutoOpenClose;
            _autoCancelOrderCkb.IsChecked = AppService.ConfigAccessor.GetProperty((TradeSettings s) => s.Common.AutoCancelOrder);

            // The Checked handlers are attached inside InitMain, after IsChecked has been set
            // above, so the initial selection does not write config, raise TradeTypeChanged or
            // call SendCbas.
            this.InitMain();
            this.Content = this.gridMain;
            // Subscribing to a shared AppService event keeps this control referenced until Dispose
            // removes the handler.
            AppService.ConsoleEvent.TradeTypeChanged += OnTradeTypeChanged;
        }

        private void InitMain()
        {
            // Three rows: a fixed 45-pixel title row, then two auto-sized rows that take the radio
            // stack and the auto-cancel row.
            this.gridMain.AddRows(new GridLength(45, GridUnitType.Pixel), new GridLength(1, GridUnitType.Auto), new GridLength(1, GridUnitType.Auto));
            var titleTextBlock = new TextBlock
            {
                Text = "下单持仓方式：",
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
            };
            titleTextBlock.SetForegroundKey(Privotec.UI.BrushKeys.DataUnchanged);

            var stackPanel = new StackPanel { Orientation = Orientation.Vertical };
            this.threeKey.Checked += this.OnThreekeyChecked;

            this.twoKey.Checked += this.OnTwokeyChecked;

            // One handler serves both Checked and Unchecked because it reads the box's current
            // state instead of relying on which event fired.
            this._autoCancelOrderCkb.Checked += this.AutoCancelOrderCheckedChanged;
            this._autoCancelOrderCkb.Unchecked += this.AutoCancelOrderCheckedChanged;

            PrivotecIcon warningIcon = new PrivotecIcon("GeometryGroup.BlueAsk") { Width = 12, Margin = new Thickness(8, 0, 0, 5), VerticalAlignment = VerticalAlignment.Center };
            PrivotecIcon warningIcon2 = new PrivotecIcon("GeometryGroup.BlueAsk") { Width = 12, Margin = new Thickness(8, 0, 0, 5), VerticalAlignment = VerticalAlignment.Center };
            // The two-key help icon gets a built illustration with sample buy and sell buttons,
            // while the auto-cancel icon below gets plain text.
            warningIcon.SetToolTipWithNoDelay(MakeTwoKeyAskContent());

            dpTwoKey.AddChildFLight(twoKey);
            dpTwoKey.AddChildFLight(warningIcon);
            _dpAutoOrder.AddChildFLight(_autoCancelOrderCkb);
            _dpAutoOrder.AddChildFLight(warningIcon2);

            // The tooltip text describes the cancel order: buys cancel the highest price first and
            // sells cancel the lowest price first, with ties going to the earliest order in both
            // cases.
            string tipStr = "买入方向的撤单顺序为优先对价格高的进行撤单，\n" +
                "价格相同时，对最早委托的进行撤单；\n" +
                "卖出方向的撤单顺序为优先对价格低的进行撤单，\n" +
                "价格相同时，对最早委托的进行撤单。";

            warningIcon2.SetToolTipWithNoDelay(tipStr);

            stackPanel.Children.Add(this.threeKey);
            stackPanel.Children.Add(this.dpTwoKey);

            this.gridMain.AddChildFLight(titleTextBlock, 0, 0, 1, 1);
            this.gridMain.AddChildFLight(stackPanel, 0, 1, 1, 1);
            this.gridMain.AddChildFLight(_dpAutoOrder, 0, 2, 1, 1);
        }

        /// <summary>
        /// Events raised by this control's own handlers carry fromSelf = true and are ignored here,
        /// so a local switch is not processed a second time. Trade types other than ThreeKey and
        /// TwoKey1 are also ignored.
        /// </summary>
        private void OnTradeTypeChanged(TradeType tradeType, bool fromSelf)
        {
            if (fromSelf)
            {
                return;
            }

            if (tradeType == TradeType.ThreeKey)
            {
                // A null or false IsChecked falls through to the assignment. Setting it to true
                // fires Checked, which runs OnThreekeyChecked, so an external change is also saved
                // and broadcast again with fromSelf = true.
                if (this.threeKey.IsChecked.HasValue)
                {
                    if (this.threeKey.IsChecked.Value)
                    {
                        return;
                    }
                }
                this.threeKey.IsChecked = true;
                return;
            }

            if (tradeType == TradeType.TwoKey1)
            {
                // Same check as the three-key branch. An already-checked button returns early and
                // skips the assignment.
                if(this.twoKey.IsChecked.HasValue)
                {
                    if(this.twoKey.IsChecked.Value)
                    {
                        return;
                    }
                }
                this.twoKey.IsChecked = true;
            }
        }

        private void OnThreekeyChecked(object sender, RoutedEventArgs e)
        {
            // Three-key mode only disables the auto-cancel box. Its stored AutoCancelOrder value
            // is left unchanged.
            this._autoCancelOrderCkb.IsEnabled = false;
            AppService.ConfigAccessor.SetProperty((TradeSettings s) => s.Common.AutoOpenClose, false);
            // Passing true as fromSelf makes this control's own OnTradeTypeChanged skip the event
            // it raises here.
            AppService.ConsoleEvent.InvokeTradeTypeChanged(TradeType.ThreeKey, true);
            CbasCenter.SendCbas(97, FKeyInput.UserInput, FMouseInput.None, "下单方式切换为三键下单");
        }

        private void OnTwokeyChecked(object sender, RoutedEventArgs e)
        {
            this._autoCancelOrderCkb.IsEnabled = true;
            AppService.ConfigAccessor.SetProperty((TradeSettings s) => s.Common.AutoOpenClose, true);
            AppService.ConsoleEvent.InvokeTradeTypeChanged(TradeType.TwoKey1, true);
            CbasCenter.SendCbas(97, FKeyInput.UserInput, FMouseInput.None, "下单方式切换为两键下单");
        }

        /// <summary>
        /// 设置   有挂单时再次下单，自动撤销挂单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AutoCancelOrderCheckedChanged(object sender, RoutedEventArgs e)
        {
            // Comparing with true maps a null (indeterminate) state to false before the value is
            // saved.
            var cbasType = this._autoCancelOrderCkb.IsChecked == true;
            AppService.ConfigAccessor.SetProperty((TradeSettings s) => s.Common.AutoCancelOrder, cbasType);
            // The extra strings record the mode, the option and whether it was checked or
            // unchecked.
            CbasCenter.SendCbas(97, FKeyInput.UserInput, FMouseInput.None, "两键下单", "自动撤单", cbasType ? "勾选" : "取消勾选");
        }

        /// <summary>
        /// Builds the two-key tooltip: a fixed 346 by 181 panel with sample buy and sell buttons
        /// above the explanation and rule lines.
        /// </summary>
        private UIElement MakeTwoKeyAskContent()
        {
            var contentBorder = new Border();
            contentBorder.SetBackgroundKey(Privotec.UI.BrushKeys.F1);
            var content = new DockPanel { Margin = new Thickness(16, 12, 0, 0), Width = 346, Height = 181 };

            DockPanel dockPanel = new DockPanel { LastChildFill = false };

            var buyButton = MakeTradeButton(TradeButtonType.Buy);
            buyButton.Height = 60;
            buyButton.Width = 100;

            var sellButton = MakeTradeButton(TradeButtonType.Sell);
            sellButton.Height = 60;
            sellButton.Width = 100;
            sellButton.Margin = new Thickness(20, 0, 0, 0);
            dockPanel.AddChildFLight(buyButton);
            dockPanel.AddChildFLight(sellButton);

            var visibleTextBlock = new TextBlock
            {
                Text = "两键下单，禁止双向持仓，自动分配开仓/平仓",
                Margin = new Thickness(0, 13, 0, 0),
            };
            visibleTextBlock.SetResourceReference(Control.FontSizeProperty, Privotec.UI.FontKeys.Normal);
            visibleTextBlock.SetForegroundKey(Privotec.UI.BrushKeys.C1);


            var ruleTextBlock = new TextBlock { Text = "1.有多头持仓时，点击卖出按钮自动平仓，点击买入按钮自动开仓", Margin = new Thickness(0, 9, 0, 5) };
            var ruleTextBlock2 = new TextBlock { Text = "2.有空头持仓时，点击卖出按钮自动开仓，点击买入按钮自动平仓", Margin = new Thickness(0, 0, 0, 5) };
            var ruleTextBlock3 = new TextBlock { Text = "3.以上规则同样适用于键盘下单、旋风下单等功能中的自动开平仓" };
            var modelTextBlock = new TextBlock { Text = "模式", Margin = new Thickness(10, 0, 0, 5) };

            ruleTextBlock.SetForegroundKey(Privotec.UI.BrushKeys.C2);
            ruleTextBlock2.SetForegroundKey(Privotec.UI.BrushKeys.C2);
            ruleTextBlock3.SetForegroundKey(Privotec.UI.BrushKeys.C2);
            modelTextBlock.SetForegroundKey(Privotec.UI.BrushKeys.C2);

            // Every child docks to the top in the order added, so they stack vertically. The last
            // one, "模式", fills the remaining space because LastChildFill defaults to true on this
            // panel.
            content.AddChildFLight(dockPanel, Dock.Top);
            content.AddChildFLight(visibleTextBlock, Dock.Top);
            content.AddChildFLight(ruleTextBlock, Dock.Top);
            content.AddChildFLight(ruleTextBlock2, Dock.Top);
            content.AddChildFLight(ruleTextBlock3, Dock.Top);
            content.AddChildFLight(modelTextBlock, Dock.Top);

            contentBorder.Child = content;

            return contentBorder;
        }
        /// <summary>
        /// Builds a mock trade button inside a rounded border. Buy uses red brushes with the "买入"
        /// label, and Sell uses green brushes with "卖出". Any other value gets neither branch,
        /// leaving the text empty and the brushes unset.
        /// </summary>
        private Border MakeTradeButton(TradeButtonType tradeButtonType)
        {
            var border = new Border { BorderThickness = new Thickness(1) };
            border.CornerRadius = new(2);

            var stackPanel = new StackPanel { Orientation = Orientation.Vertical };

            border.Child = stackPanel;

            var topBorder = new Label
            {
                Content = "*****",
                Height = 30,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center
            };
            stackPanel.Children.Add(topBorder);

            // A Label one pixel high whose background is set below, so it draws as a divider line
            // between the top text and the caption.
            var middleBorder = new Label { Height = 1, Margin = new Thickness(5, 0, 5, 0) };
            stackPanel.Children.Add(middleBorder);

            var buttonTextBlock = new TextBlock
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                FontWeight = FontWeights.Bold,
                FontSize = 16,
            };
            buttonTextBlock.SetResourceReference(Control.ForegroundProperty, Privotec.UI.BrushKeys.C1);
            stackPanel.Children.Add(buttonTextBlock);

            if (tradeButtonType == TradeButtonType.Buy)
            {
                border.SetBorderBrushKey(Privotec.UI.BrushKeys.Red4);
                topBorder.SetForegroundKey(Privotec.UI.BrushKeys.DataRise);
                middleBorder.SetBackgroundKey(Privotec.UI.BrushKeys.Red4);
                buttonTextBlock.Text = "买入";
                // The fill is the border's red brush at 0.2 opacity, giving a faint tint behind
                // the button content.
                border.Background = Privotec.UI.Theme.SolidColorBrushes.MakeOpacityBrush(Privotec.UI.BrushKeys.Red4, 0.2);
            }
            else if (tradeButtonType == TradeButtonType.Sell)
            {
                border.SetBorderBrushKey(Privotec.UI.BrushKeys.Green4);
                topBorder.SetForegroundKey(Privotec.UI.BrushKeys.DataFall);
                middleBorder.SetBackgroundKey(Privotec.UI.BrushKeys.Green4);
                buttonTextBlock.Text = "卖出";
                // Sell mirrors the buy branch with the green brush at the same 0.2 opacity.
                border.Background = Privotec.UI.Theme.SolidColorBrushes.MakeOpacityBrush(Privotec.UI.BrushKeys.Green4, 0.2);
            }
            return border;
        }

        /// <summary>
        /// Removes the only subscription to an external event. The radio and checkbox handlers are
        /// on this control's own children and need no removal.
        /// </summary>
        public void Dispose()
        {
            AppService.ConsoleEvent.TradeTypeChanged -= OnTradeTypeChanged;
        }
    }
}
