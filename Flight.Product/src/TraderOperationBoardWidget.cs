/*
 * Hosts the three-key order board under a 24-pixel header of mode radio buttons (futures, standard
 * arbitrage, options) and keeps the selected mode, the shared UserManager.Current.ProductClass and
 * the main code in step. User clicks, main-account changes, main-code changes, view-mode changes
 * and active-product-class changes all funnel into SetProductClass, which checks the matching
 * button, stores the mode, unlocks the main code and broadcasts the change. The arbitrage button
 * is shown only when the main account's counter type supports arbitrage, and button widths split
 * the widget's width among two or three buttons. Dispose removes the four external event
 * subscriptions made in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Flight.Base;
using Flight.Product.Controls;
using Flight.Quote;
using Flight.Sdk;
using Flight.Sdk.Business;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Privotec.UI;
using Privotec.UI.Controls;
using Jalsavan.Sdk;
using Privotec.Util;
using Flight.BusinessModule;
using Privotec.CompositeControl;
using Privotec.UI.StandardWindows;

namespace Flight.Product
{
    /// <summary>
    /// 三键下单窗口，按工作模式切换期货、套利、期权下单
    /// </summary>
    public class TraderOperationBoardWidget : Widget, IDisposable
    {
        /// <summary>
        /// Each button's Tag holds its ProductClass, which OnProductClassChanged reads back when it
        /// is clicked.
        /// </summary>
        private RadioButton btnFuture = null;
        private RadioButton btnOption = null;
        private RadioButton btnArbitrage = null;

        /// <summary>
        /// Supplies the default future, option and arbitrage codes used whenever a mode switch has
        /// no better code.
        /// </summary>
        public TraderOperationBoard ThreeKeyBoard;
        Grid MainGrid = new Grid();
        DockPanel headPanel = new DockPanel() { LastChildFill = false, VerticalAlignment = VerticalAlignment.Stretch, HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch };
        TextBlock lblTitle = new TextBlock()
        {
            Padding = new Thickness(7, 0, 0, 0),
            HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
            FontSize = 13,
            VerticalAlignment = VerticalAlignment.Center
        };
        /// <summary>
        /// Collapsed in recap mode, together with the header row, so the board fills the widget.
        /// </summary>
        private StackPanel _radioButtonPanel = null;
        private Border _headerBorder = null;

        public TraderOperationBoardWidget()
        {
            // Futures is the starting mode, but GetRadioButtonBar below can overwrite it when a
            // logged-in account's default class matches one of the buttons.
            UserManager.Current.ProductClass = ProductClass.Futures;
            this.SetForegroundKey(BrushKeys.DataUnchanged);
            this.Content = MainGrid;
            // Row 0 is the fixed header for the radio buttons and row 1 takes the rest for the
            // board.
            MainGrid.AddRows(new GridLength[] { new GridLength(24, GridUnitType.Pixel), new GridLength(1, GridUnitType.Star) });

            _headerBorder = new Border() { BorderThickness = new Thickness(0, 0, 0, 1) };

            _headerBorder.SetBorderBrushKey(BrushKeys.L2);
            headPanel.SetBackgroundKey(BrushKeys.F1);

            lblTitle.Text = "三键下单";
            lblTitle.SetForegroundKey(BrushKeys.T1);

            headPanel.AddChildFLight(lblTitle, Dock.Left);
            _headerBorder.Child = GetRadioButtonBar();
            MainGrid.AddChildFLight(_headerBorder, 0, 0, 1, 1);

            this.Loaded += TraderOperationBoardWidget_Loaded;
            AppService.GetService<IConsoleEventService>().MainCodeChanged += Instance_MainCodeChanged;
            AppService.GetService<ITradeCallerManagerService>().MainTraderChanged +=
                TradeCallerManager_MainTraderChanged;

            ThreeKeyBoard = new TraderOperationBoard();
            MainGrid.AddChildFLight(ThreeKeyBoard, 0, 1, 1, 1);

            TradeViewContext.Current.ViewModeChanged += OnViewModeChanged;
            TradeViewContext.Current.ActiveProductClassChanged += Current_ActiveProductClassChanged;
        }

        private void Current_ActiveProductClassChanged(ActiveProductClassChangedEventArgs args)
        {
            if (args.ProductClass == ProductClass.All) return;

            // 根据 ShouldTriggerLinkage 决定是否联动行情
            if (!args.ShouldTriggerLinkage) return;

            // 仅在合并模式下自动切换持仓的键盘标的
            if (!TradeViewContext.Current.IsMergedMode) return;

            // If the main account holds a position of the new class its symbol is used; otherwise
            // a per-class default code is used.
            Code_F newCode = GetFirstPositionCode(args.ProductClass);
            MainCodeArgs mainCodeArgs = new MainCodeArgs { newCode = newCode };
            UserManager.Current.SetApplicationCode(mainCodeArgs);

        }

        private Jalsavan.Sdk.Code_F GetFirstPositionCode(ProductClass productClass)
        {
            var trader = AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount();
            if (trader != null)
            {
                var posList = AppService.GetService<ITradeDataCenterService>().GetPositionInfos(trader);
                var position = TradeViewContext.Current.GetFirstPositionOfType(productClass, posList);
                // 有持仓 → 返回持仓合约
                if (position != null && !string.IsNullOrWhiteSpace(position.Symbol))
                {
                    return new Jalsavan.Sdk.Code_F(position.Symbol);
                }
            }
                // 无持仓或未登录 → 使用各品种默认合约
            if (productClass == ProductClass.Options)
            {
                return ThreeKeyBoard.DefaultOptionCode ?? ThreeKeyBoard.DefaultFutureCode;
            }
            if (productClass == ProductClass.Combination)
            {
                return ThreeKeyBoard.DefaultArbitrageode ?? ThreeKeyBoard.DefaultFutureCode;
            }

            return ThreeKeyBoard.DefaultFutureCode;
        }

        /// <summary>
        /// 监听视图模式变更 — 盘中/盘后模式切换
        /// </summary>
        private void OnViewModeChanged(TradeViewMode mode)
        {
            // Queued asynchronously, so the layout change runs after the current dispatcher work,
            // including when called directly from Loaded.
            this.Dispatcher.InvokeAsync(() =>
            {
                if (mode == TradeViewMode.RecapMode)
                {
                    _radioButtonPanel.Visibility = Visibility.Collapsed;
                    // 折叠整个 Header Border + RadioButton 区域，让键盘填满
                    MainGrid.RowDefinitions[0].Height = new GridLength(0, GridUnitType.Pixel);
                }
                else
                {
                    _radioButtonPanel.Visibility = Visibility.Visible;
                    MainGrid.RowDefinitions[0].Height = new GridLength(24, GridUnitType.Pixel);
                    // Leaving recap mode re-checks arbitrage support before reselecting the stored
                    // mode, so a mode the account lost is already reset to Futures.
                    RefreshRadioButtonBar();

                    // ★ 从非 RecapMode 切回时，按当前 ProductClass 切换键盘
                    SetProductClass(UserManager.Current.ProductClass);
                }
            });
        }

        private void TraderOperationBoardWidget_Loaded(object sender, RoutedEventArgs e)
        {
            // Widths depend on ActualWidth, which is only meaningful once the widget has been laid
            // out.
            RefreshButtonWidth();

            // 初始化视图合并可见性（窗口已挂载此时，订阅已完成）
            // Loaded 可能在页面隐藏/重建后再次触发，按当前模式重新应用一次
            OnViewModeChanged(TradeViewContext.Current.ViewMode);
        }

        private void RefreshButtonWidth()
        {
            var trader = AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount();
            if (trader == null) return;

            // 至少也要两个，最多3个
            int count = 2;
            List<CounterType> list = new List<CounterType>() {trader.GetCounterType()};
            var supportArbitrage = TradeHelper.SupportArbitrage(list);
            count += supportArbitrage ? 1 : 0;
            double newWidth = ActualWidth/count;

            // All three buttons get the same width even when the arbitrage button is collapsed.
            btnFuture.Width = btnArbitrage.Width = btnOption.Width = newWidth;
        }

        /// <summary>
        /// 主交易账户变化
        /// </summary>
        /// <param name="account"></param>
        void TradeCallerManager_MainTraderChanged(BrokerAccount account)
        {
            RefreshRadioButtonBar();
        }

        private void RefreshRadioButtonBar()
        {
            var trader = AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount();
            if (trader == null) return;

            List<CounterType> list = new List<CounterType>() { trader.GetCounterType() };
            var supportArbitrage = TradeHelper.SupportArbitrage(list);
            // With no main account this method returns early, leaving the current visibility and
            // mode untouched.
            btnArbitrage.Visibility = supportArbitrage ? Visibility.Visible : Visibility.Collapsed;
            RefreshButtonWidth();
            // 交易账户变化，若套利模式不支持则将工作模式设为期货模式
            if (UserManager.Current.ProductClass == ProductClass.Combination)
            {
                if (!supportArbitrage)
                {
                    btnFuture.IsChecked = true;
                    SetProductClass(ProductClass.Futures);
                    Code_F newCode = ThreeKeyBoard.DefaultFutureCode;
                    MainCodeArgs args = new MainCodeArgs { newCode = newCode };
                    UserManager.Current.SetApplicationCode(args);
                }
            }
        }

        private UIElement GetRadioButtonBar()
        {
            _radioButtonPanel = new StackPanel()
            {
                Orientation = Orientation.Horizontal
            };

            btnFuture = GetRadioButton("期货下单", ProductClass.Futures);
            btnArbitrage = GetRadioButton("标准套利下单", ProductClass.Combination);
            btnOption = GetRadioButton("期权下单", ProductClass.Options);

            _radioButtonPanel.Children.Add(btnFuture);
            _radioButtonPanel.Children.Add(btnArbitrage);
            _radioButtonPanel.Children.Add(btnOption);
            // Visibility is only set when an account exists; otherwise the arbitrage button keeps
            // its default visibility until a later refresh.
            var trader = AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount();
            if (trader != null)
            {
                btnArbitrage.Visibility = TradeHelper.SupportArbitrage(new List<CounterType>() { trader.GetCounterType() })
                    ? Visibility.Visible
                    : Visibility.Collapsed;
            }

            return _radioButtonPanel;
        }

        /// <summary>
        /// 切换工作模式：选中按键、解除主代码锁定、保存设置并广播事件
        /// </summary>
        private void SetProductClass(ProductClass productClass, ProductClassChangeSource source = ProductClassChangeSource.TabSwitch)
        {
            // The button is checked first, so a class other than the three board modes still
            // checks the futures button but then returns without changing any stored state.
            if (productClass == ProductClass.Options)
            {
                btnOption.IsChecked = true;
            }
            else if (productClass == ProductClass.Combination)
            {
                btnArbitrage.IsChecked = true;
            }
            else
            {
                btnFuture.IsChecked = true;
            }

            if (productClass != ProductClass.Futures && productClass != ProductClass.Options &&
                productClass != ProductClass.Combination) return;

            UserManager.Current.ProductClass = productClass;
            // A locked main code is released, with the unlock event raised before the flag is
            // cleared.
            if (UserManager.Current.IsMainCodeLocked)
            {
                AppService.ConsoleEvent.InvokeOnLockCodeEvent(false);
                UserManager.Current.IsMainCodeLocked = false;
            }
            // Saves the mode in the basic settings, then raises the console event and updates the
            // view context, whose ActiveProductClassChanged may in turn move the main code.
            ConfigureKeys.SetBasicSettingssProduct(productClass);
            AppService.ConsoleEvent.InvokeProductClassChanged(productClass);
            // Callers that want a new main code must set it themselves; this method does not.
            TradeViewContext.Current.UpdateActiveProductClass(productClass, source);
        }

        /// <summary>
        /// 主合约变化
        /// </summary>
        private void Instance_MainCodeChanged(MainCodeChangedArg mainCodeArgs)
        {
            // 合约变化，若模式失效则将工作模式设为合约默认模式
            var trader = AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount();
            if (trader == null) return;

            // The default class is derived from the account's counter type and the new symbol.
            ProductClass defaultPClass = TradeHelper.GetDefaultProductClass(trader.GetCounterType(), new Jalsavan.Sdk.Code_F(mainCodeArgs.Symbol));
            // Spot and Options defaults never force a switch, so moving to an option symbol keeps
            // the current mode; for example, Combination with a new code whose default is Futures
            // switches to Futures.
            if (defaultPClass == ProductClass.Spot || defaultPClass == ProductClass.Options) return;
            if (defaultPClass != UserManager.Current.ProductClass)
            {
                // Invoke blocks until SetProductClass has run on the widget's UI thread.
                Dispatcher.Invoke(() => { SetProductClass(defaultPClass); });
            }
        }

        /// <summary>
        /// 获取一个RadioButton
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        private RadioButton GetRadioButton(string content, ProductClass productClass)
        {
            var bt = new RadioButton();
            bt.BorderThickness = new Thickness(0, 0, 1, 0);
            bt.SetBorderBrushKey(BrushKeys.L2);
            bt.Style = System.Windows.Application.Current.Resources["ProductClassButtonStyle"] as Style;
            bt.Content = content;
            bt.Tag = productClass;

            var trader = AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount();
            // Only the button matching the account's default class starts checked and sets the
            // shared mode; with no account none is checked here.
            if (trader != null && TradeHelper.GetDefaultProductClass(trader.GetCounterType()) == productClass)
            {
                bt.IsChecked = true;
                UserManager.Current.ProductClass = productClass;
            }

            // Handled on the preview mouse-up so that marking the event handled on a cancelled
            // confirmation stops the click from checking the button.
            bt.PreviewMouseLeftButtonUp += OnProductClassChanged;

            return bt;
        }

        /// <summary>
        /// 工作模式变化时，切换按键闪烁
        /// </summary>
        private void OnProductClassChanged(object sender, RoutedEventArgs e)
        {
            RadioButton radioButton = sender as RadioButton;
            // Clicking the already selected mode does nothing.
            if(radioButton.IsChecked!=null && radioButton.IsChecked.Value) return;
            ProductClass productClass = (ProductClass) radioButton.Tag;

            // When the switch warning is enabled, a confirmation dialog must return Ok before
            // anything changes.
            if (AppService.ConfigAccessor.GetProperty<TradeSettings, bool>(s => s.Common.SwitchTradeWarn))
            {
                bool notTip;
                var result = DialogWindowShow.NoTipShow("确认切换到" + productClass.GetEnumDescription() + "下单？",
                    out notTip, "切换交易类型", "确认", "取消");
                if (result != StandardDialogResult.Ok)
                {
                    e.Handled = true;
                    return;
                }

                // Ticking the dialog's no-tip option stores false and turns the warning off for
                // later switches.
                AppService.ConfigAccessor.SetProperty<TradeSettings, bool>(s => s.Common.SwitchTradeWarn, !notTip);
            }

            radioButton.IsChecked = true;
            // MenuForce marks this as a user-forced switch, unlike the TabSwitch default used
            // elsewhere.
            SetProductClass(productClass, ProductClassChangeSource.MenuForce);
            // Unlike GetFirstPositionCode, no fallback to the future default is applied here, so a
            // null option or arbitrage default is passed on as is.
            Code_F newCode;
            if (productClass == ProductClass.Options)
            {
                newCode = ThreeKeyBoard.DefaultOptionCode;
            }
            else if (productClass == ProductClass.Combination)
            {
                newCode = ThreeKeyBoard.DefaultArbitrageode;
            }
            else
            {
                newCode = ThreeKeyBoard.DefaultFutureCode;
            }
            MainCodeArgs args = new MainCodeArgs { newCode = newCode };
            UserManager.Current.SetApplicationCode(args);
            // Passes the switch description and the board title to CbasCenter.SendCbas with
            // shortcut-key and normal-mouse input flags.
            CbasCenter.SendCbas(112, FKeyInput.ShortCut, FMouseInput.Normal,
                new string[] { "切换至" + productClass.GetEnumDescription() + "下单", "三键下单" });
        }

        /// <summary>
        /// Unsubscribes the same four handlers the constructor added; the Loaded handler is not
        /// removed.
        /// </summary>
        public void Dispose()
        {
            AppService.GetService<ITradeCallerManagerService>().MainTraderChanged -=
                TradeCallerManager_MainTraderChanged;
            AppService.GetService<IConsoleEventService>().MainCodeChanged -= Instance_MainCodeChanged;
            TradeViewContext.Current.ViewModeChanged -= OnViewModeChanged;
            TradeViewContext.Current.ActiveProductClassChanged -= Current_ActiveProductClassChanged;
        }
    }
}
