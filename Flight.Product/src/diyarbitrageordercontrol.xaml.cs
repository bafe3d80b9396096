/*
 * Provides a WPF order panel for a user-defined arbitrage combination. The user picks a
 * combination by name or spelling search, enters a spread or a named price type, sets a part count
 * and options, and submits a strategy built from the combination's legs. Assigning the security
 * property drives the rest: it queues a rebind of the view model and strategy text, raises
 * SelectedSecurityChanged, drops the old quote push jobs, and requests and subscribes to quotes
 * for the new combination. Quotes are merged into _dicQuote by code, and GetOrderTypePrice reads
 * that cache to turn a named price type into a number for the button captions and for the
 * submitted spread. Each submit button runs CheckArgs and then CreateStartStrategy, and Dispose
 * removes the subscriptions added during construction.
 */
using Flight.Base;
using Flight.BusinessModule;
using Flight.BusinessModule.DiyArbitrageTrade;
using Flight.Quote;
using Privotec.BusinessModule;
using Privotec.Cbas;
using Privotec.CompositeControl;
using Privotec.Core;
using Privotec.Core.Protocols;
using Privotec.Interface;
using Privotec.Sdk;
using Privotec.UI;
using Privotec.UI.Controls;
using Privotec.UI.StandardWindows;
using Privotec.Util;
using Privotec.Util.PinYin;
using Jalsavan.Sdk;
using Jalsavan.Sdk.DiyArbitrage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using EnumExtension = Privotec.Util.EnumExtension;

namespace Flight.Product
{
    /// <summary>
    /// DiyArbitrageOrderControl.xaml 的交互逻辑
    /// </summary>
    public partial class DiyArbitrageOrderControl : UserControl, ISecuritySettable, IDisposable
    {
        /// <summary>
        /// Backing field for the security property; it is null until a combination is assigned.
        /// </summary>
        private Security _security;
        /// <summary>
        /// Rebuilt on every BindDataAsync, so it is null until the first queued bind has run, which
        /// is why the tip methods check it.
        /// </summary>
        private DiyArbitrageContractVM _diyArbitrageContractVM;
        /// <summary>
        /// Static, so it is shared by every instance: the collapse state toggled in one panel is
        /// applied when any new panel initialises, but panels that already exist are not updated.
        /// </summary>
        private static bool _isCollapsed = false;

        /// <summary>
        /// Raised while text or the security is assigned from code, so _tbName_TextChanged does not
        /// treat that change as search input.
        /// </summary>
        private bool _isBinding = false;
        /// <summary>
        /// Maps the three price types offered in the spread box to their descriptions; GetPriceDiff
        /// checks the box text against these values to recognise a named type.
        /// </summary>
        private Dictionary<OrderType, string> _dicOrderType = new Dictionary<OrderType, string>()
        {
            { OrderType.FIVELEVEL, EnumExtension.GetDescription(OrderType.FIVELEVEL) },
            { OrderType.CPT, EnumExtension.GetDescription(OrderType.CPT) },
            { OrderType.MKT, EnumExtension.GetDescription(OrderType.MKT) },
        };

        /// <summary>
        /// Raised from the security setter with the new value, before the queued rebind has run.
        /// </summary>
        public event Action<Security> SelectedSecurityChanged;

        /// <summary>
        /// The setter acts only when the new value differs from the current one. Assigning the same
        /// combination again does nothing, so neither a rebind nor a quote resubscription happens.
        /// </summary>
        public Security security
        {
            get { return _security; }
            set
            {
                if (_security != value)
                {
                    _security = value;
                    // This only queues work on the dispatcher, so the view model is still the old
                    // one when the event below fires.
                    BindDataAsync();
                    SelectedSecurityChanged?.Invoke(_security);
                    UnSubQuotation();
                    // The returned task is not awaited, so the setter returns before the snapshot
                    // or subscription completes.
                    RequestAndSubArbitrageQuotation();
                }
            }
        }

        /// <summary>
        /// Set only through ChangeAccount; CheckArgs rejects orders while it is null.
        /// </summary>
        public BrokerAccount SelectedAccount { get; private set; }

        public DiyArbitrageOrderControl()
        {
            InitializeComponent();
            InitAsync();
        }

        /// <summary>
        /// Runs synchronously from the constructor. It reads the settings once, gives the spread
        /// box the three named types, its default type and a price callback, tints the buttons, and
        /// shows either the auto or the traditional panel. It then subscribes to settings and
        /// manager events.
        /// </summary>
        private void InitAsync()
        {
            var setting = AppService.ConfigAccessor.Get<DiyArbitrageSettingConfig>();

            _txtPriceDiff.SetOrderTypes(_dicOrderType.Keys.ToList());
            _txtPriceDiff.SetOrderTypePrice(setting.DefaultTriggerOrderType);
            // Lets the spread box resolve a named type to a current price from this control's
            // quote cache.
            _txtPriceDiff.GetOrderTypePrice = GetOrderTypePrice;

            // Cloning gives a modifiable copy, so the 20% opacity tints only this border and
            // leaves the theme brush unchanged.
            var buyBorderBrush = Theme.Brushes["Brush.Red6"].Clone();
            buyBorderBrush.Opacity = 0.2;
            _borderBuy.Background = buyBorderBrush;

            var sellBorderBrush = Theme.Brushes["Brush.Green6"].Clone();
            sellBorderBrush.Opacity = 0.2;
            _borderSell.Background = sellBorderBrush;

            var traditionalBorderBrush = Theme.Brushes["Brush.Blue6"].Clone();
            traditionalBorderBrush.Opacity = 0.2;
            _borderTraditional.Background = traditionalBorderBrush;

            // Exactly one of the auto (two-button) and traditional panels is visible, chosen by
            // the AutoOpenClose setting.
            _dpAuto.Visibility = setting.AutoOpenClose ? Visibility.Visible : Visibility.Collapsed;
            _dpTraditional.Visibility = !setting.AutoOpenClose ? Visibility.Visible : Visibility.Collapsed;
            _scrollLegs.Visibility = _isCollapsed ? Visibility.Collapsed : Visibility.Visible;
            _iconCollapsed.Visibility = _isCollapsed ? Visibility.Collapsed : Visibility.Visible;
            _iconExpand.Visibility = _isCollapsed ? Visibility.Visible : Visibility.Collapsed;

            // RefreshBySetting runs when either of the two listed setting properties changes.
            AppService.ConfigAccessor.SubscribeMany<DiyArbitrageSettingConfig>(RefreshBySetting, a => a.AutoOpenClose, s => s.DefaultTriggerOrderType);
            DiyArbitrageContractManager.DiyArbitrageArgModified += DiyArbitrageContractManager_DiyArbitrageArgModified;
            DiyArbitrageContractManager.DiyArbitrageCodeChanged += DiyArbitrageContractManager_DiyArbitrageCodeChanged;
            Loaded += DiyArbitrageOrderControl_Loaded;
        }

        public void ChangeAccount(BrokerAccount account)
        {
            SelectedAccount = account;
        }

        /// <summary>
        /// Captions are refreshed here because UpdateBtnTips, UpdateBtnPrice and
        /// UpdateTakePartEnable return early while IsLoaded is false, so calls made during an
        /// earlier bind had no effect.
        /// </summary>
        private void DiyArbitrageOrderControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (Security.IsNullOrBad(security))
            {
                return;
            }

            UpdateBtnTips();
            UpdateBtnPrice();
            UpdateTakePartEnable();
        }

        /// <summary>
        /// Lists every combination, unfiltered by the name box.
        /// </summary>
        private async void _iconSearch_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var diyArbitrageSecuritys = await DiyArbitrageContractManager.GetDiyArbitrageSecurityList();
            await FillResult(diyArbitrageSecuritys);

            _elfPopup.IsOpen = true;
            _iconSearch.Focus();
        }

        /// <summary>
        /// The Border's Tag holds the Security set by FillResult; any other sender or tag is
        /// ignored.
        /// </summary>
        private void OnItemMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var border = sender as Border;

            if (border != null)
            {
                var tempSecurity = border.Tag as Security;

                if (tempSecurity != null)
                {
                    OnResultItemClick(tempSecurity);
                }
            }
        }

        private void _tbName_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Deferred through the dispatcher so the selection is applied after the current focus
            // handling finishes.
            Dispatcher.InvokeAsync(() =>
            {
                _tbName.SelectAll();
            });

            // Reports a usage action; the string array gives tags that describe the control and
            // action, and the same pattern recurs in the other handlers.
            CbasControl.SendActionAnywhere(24834, "DiyArbitrageTrade", CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, documentations: new[] { "下单板", "组合名称", "切换" });
        }

        /// <summary>
        /// Leaving the box restores the current combination's name and discards any typed search
        /// text; _isBinding keeps that assignment from starting a search.
        /// </summary>
        private void _tbName_LostFocus(object sender, RoutedEventArgs e)
        {
            _isBinding = true;
            _tbName.Text = _diyArbitrageContractVM?.Name;
            _isBinding = false;
        }

        /// <summary>
        /// Searches only when the user types into the focused box. A combination matches if the
        /// text occurs in its name, case-sensitively, or in the strings returned by GetAllSpell or
        /// GetFirstSpell, ignoring case.
        /// </summary>
        private async void _tbName_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_isBinding || !_tbName.IsFocused)
            {
                return;
            }

            var code = _tbName.Text;

            // Empty text clears and hides the result list and closes the popup instead of listing
            // everything.
            if (string.IsNullOrEmpty(code))
            {
                _listBoxResult.Items.Clear();
                _listBoxResult.Visibility = Visibility.Collapsed;
                _elfPopup.IsOpen = false;
                return;
            }

            var diyArbitrageSecuritys = await DiyArbitrageContractManager.GetDiyArbitrageSecurityList();
            var matchSecurities = new List<Security>();

            // Contracts are fetched one at a time with await. Combinations whose name is empty are
            // skipped, and this loop variable hides the security property.
            foreach (var security in diyArbitrageSecuritys)
            {
                var arbitrageContract = await DiyArbitrageContractManager.GetDiyArbitrageContract(security);

                if (!string.IsNullOrEmpty(arbitrageContract.Name))
                {
                    var allSpell = arbitrageContract.Name.GetAllSpell();
                    var firstSpell = arbitrageContract.Name.GetFirstSpell();
                    if (arbitrageContract.Name.Contains(code) || allSpell.Contains(code, StringComparison.OrdinalIgnoreCase) || firstSpell.Contains(code, StringComparison.OrdinalIgnoreCase))
                    {
                        matchSecurities.Add(security);
                    }
                }
            }

            await FillResult(matchSecurities);

            _elfPopup.IsOpen = true;
        }

        /// <summary>
        /// Keyboard navigation for the result popup. It acts only while the popup is open with
        /// items. Down moves only when an item is already selected, which FillResult ensures by
        /// selecting index 0, and Up stops at the first item. Enter picks the selected item's
        /// tagged Security. e.Handled is set only when a key was used, so other keys still reach
        /// the text box.
        /// </summary>
        private void OnTbExpPreviewKeyDown(HotkeyEnum hotkeyEnum, object o, KeyEventArgs e)
        {
            if (!(o as TextBoxHotKeyControl).IsFocused)
            {
                return;
            }

            if (!_elfPopup.IsOpen || _listBoxResult.Items.Count <= 0)
            {
                return;
            }

            if (e.Key == Key.Down)
            {
                if (_listBoxResult.SelectedIndex != -1)
                {
                    _listBoxResult.SelectedIndex++;
                    e.Handled = true;
                }
            }
            else if (e.Key == Key.Up)
            {
                if (_listBoxResult.SelectedIndex > 0)
                {
                    _listBoxResult.SelectedIndex--;
                    e.Handled = true;
                }
            }
            else if (e.Key == Key.Enter)
            {
                if (_listBoxResult.SelectedItem is ListBoxItem listBoxItem)
                {
                    if (listBoxItem.Content is Border border)
                    {
                        if (border.Tag is Security security)
                        {
                            OnResultItemClick(security);
                            e.Handled = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The part count multiplies the leg volumes shown in the tips and decides whether
        /// splitting is allowed, so both are refreshed.
        /// </summary>
        private void _tbParts_ValueChanged(int value)
        {
            if (!IsLoaded) return;

            UpdateBtnTips();
            UpdateTakePartEnable();
        }

        /// <summary>
        /// Splitting is allowed only for more than one part: "3" enables the box, while "1", "0" or
        /// non-numeric text disables it and also clears the check, so a stale check does not
        /// remain.
        /// </summary>
        private void UpdateTakePartEnable()
        {
            if (!IsLoaded) return;

            if (int.TryParse(_tbParts.Text, out int parts) && parts > 1)
            {
                _cbTakePart.IsEnabled = true;
            }
            else
            {
                _cbTakePart.IsEnabled = false;
                _cbTakePart.IsChecked = false;
            }
        }

        private void NumberTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateBtnTips();
        }

        /// <summary>
        /// Buy and sell resolve named prices from different quote fields, so the traditional price
        /// caption is refreshed along with the tip.
        /// </summary>
        private void _cbOrdersideTraditional_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateBtnTips();
            UpdateBtnPrice();
        }

        private void _cbOffsetTraditional_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateBtnTips();
        }

        /// <summary>
        /// The usage action is reported before the security check, so it is sent even when no
        /// combination is selected.
        /// </summary>
        private void _iconEdit_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            CbasControl.SendActionAnywhere(24834, "DiyArbitrageTrade", CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, documentations: new[] { "下单板", "策略", "修改" });
            if (Security.IsNullOrBad(security))
            {
                return;
            }

            DiyArbitrageEditControl.ShowDiyArbitrageEditWindow(Window.GetWindow(this), DiyArbitrageOperation.Edit, security);
        }

        /// <summary>
        /// Flips the shared static flag and swaps the leg area and icon visibility to match.
        /// </summary>
        private void _iconExpandCollapsed_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_isCollapsed)
            {
                _isCollapsed = false;
                _scrollLegs.Visibility = Visibility.Visible;
                _iconCollapsed.Visibility = Visibility.Visible;
                _iconExpand.Visibility = Visibility.Collapsed;
            }
            else
            {
                _isCollapsed = true;
                _scrollLegs.Visibility = Visibility.Collapsed;
                _iconCollapsed.Visibility = Visibility.Collapsed;
                _iconExpand.Visibility = Visibility.Visible;
            }
        }

        private void _txtPriceDiff_TextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateBtnPrice();
        }

        /// <summary>
        /// Validates first and shows the first error. Otherwise it creates the strategy and shows
        /// any exception as a warning tip. The usage report is sent after the attempt whether it
        /// succeeded, failed or was cancelled at confirmation.
        /// </summary>
        private async void _borderBuy_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var checkArgsResult = await CheckArgs(OrderSide.Buy);

            if (checkArgsResult.IsError)
            {
                MessageTipWindowShow.GlobalTipShow(checkArgsResult.ErrorMsg, "GeometryGroup.Warning");
            }
            else
            {
                try
                {
                    await CreateStartStrategy(DiyArbitrageOffset.Auto, OrderSide.Buy);
                }
                catch (Exception ex)
                {
                    MessageTipWindowShow.GlobalTipShow(ex.Message, "GeometryGroup.Warning");
                }
                DiyArbiTradeHelper.SendCbasWithCompanySuffix(SelectedAccount, CbasBurying.FunctionClick, documentations: new[] { "下单板", "双键买多", "下单" });
            }
        }

        private async void _borderSell_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var checkArgsResult = await CheckArgs(OrderSide.Sell);

            if (checkArgsResult.IsError)
            {
                MessageTipWindowShow.GlobalTipShow(checkArgsResult.ErrorMsg, "GeometryGroup.Warning");
            }
            else
            {
                try
                {
                    await CreateStartStrategy(DiyArbitrageOffset.Auto, OrderSide.Sell);
                }
                catch (Exception ex)
                {
                    MessageTipWindowShow.GlobalTipShow(ex.Message, "GeometryGroup.Warning");
                }
                DiyArbiTradeHelper.SendCbasWithCompanySuffix(SelectedAccount, CbasBurying.FunctionClick, documentations: new[] { "下单板", "双键卖空", "下单" });
            }
        }

        private async void _borderTraditional_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Combo index 0 means Buy; any other index means Sell.
            var orderSide = _cbOrdersideTraditional.SelectedIndex == 0 ? OrderSide.Buy : OrderSide.Sell;
            var checkArgsResult = await CheckArgs(orderSide);

            if (checkArgsResult.IsError)
            {
                MessageTipWindowShow.GlobalTipShow(checkArgsResult.ErrorMsg, "GeometryGroup.Warning");
            }
            else
            {
                // Combo index 0 means Open; any other index means Close, unlike the auto buttons,
                // which always pass Auto.
                var offset = _cbOffsetTraditional.SelectedIndex == 0 ? DiyArbitrageOffset.Open : DiyArbitrageOffset.Close;
                try
                {
                    await CreateStartStrategy(offset, orderSide);
                }
                catch (Exception ex)
                {
                    MessageTipWindowShow.GlobalTipShow(ex.Message, "GeometryGroup.Warning");
                }
                DiyArbiTradeHelper.SendCbasWithCompanySuffix(SelectedAccount, CbasBurying.FunctionClick, documentations: new[] { "下单板", "传统", "下单" });
            }
        }

        /// <summary>
        /// Runs only when the box is being checked and no risk-attach type is configured. It offers
        /// to open the settings window, then sets the check box from the setting object read at the
        /// start of this handler, so it stays checked only if that object's type is no longer None.
        /// </summary>
        private void _cbRiskAttatch_Click(object sender, RoutedEventArgs e)
        {
            var setting = AppService.ConfigAccessor.Get<DiyArbitrageSettingConfig>();

            var checkbox = sender as CheckBox;
            if (checkbox.IsChecked.Value && setting.UnInitiativeRiskAttach.RiskAttachType == UnInitiativeLegRiskAttachType.None)
            {
                var dialogDataContext = new DialogWindowViewModel
                {
                    Title = "请设置风险控制附加策略",
                    ContentText = "尚未设置风险控制附加策略，是否立即设置策略？",
                    LeftButtonText = "立即设置"
                };

                if (new DialogWindow(DialogWindowType.Info, dialogDataContext).ShowDialog() == StandardDialogResult.Right)
                {
                    AppService.GetService<ITradeEntryService>().ShowDiySettingWindow(true);
                }

                checkbox.IsChecked = !(setting.UnInitiativeRiskAttach.RiskAttachType == UnInitiativeLegRiskAttachType.None);
            }
        }

        /// <summary>
        /// When the shown combination's code changes, the panel follows it; assigning through the
        /// setter rebinds it and resubscribes quotes.
        /// </summary>
        private void DiyArbitrageContractManager_DiyArbitrageCodeChanged(Security oldSecurity, Security newSecurity)
        {
            if (oldSecurity == this.security)
            {
                this.security = newSecurity;
            }
        }

        /// <summary>
        /// Edits to the shown combination's arguments trigger a rebind; edits to other combinations
        /// are ignored.
        /// </summary>
        private void DiyArbitrageContractManager_DiyArbitrageArgModified(Security securityArg)
        {
            if (securityArg == this.security)
            {
                BindDataAsync();
            }
        }

        /// <summary>
        /// Clears any text that does not parse as a number when the box gains focus, such as a
        /// named price type, and keeps numeric text for editing.
        /// </summary>
        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            var tb = sender as TextBox;

            if (tb != null)
            {
                if (!double.TryParse(tb.Text, out double val))
                {
                    tb.Text = "";
                }
            }
        }

        private void _tbParts_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            CbasControl.SendActionAnywhere(24834, "DiyArbitrageTrade", CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, documentations: new[] { "下单板", "份数", "修改" });
        }

        private void _txtPriceDiff_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            CbasControl.SendActionAnywhere(24834, "DiyArbitrageTrade", CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, documentations: new[] { "下单板", "价差", "修改" });
        }
        #region private methods
        /// <summary>
        /// Queues the whole rebind on the application dispatcher; the async body runs on the UI
        /// thread. Both option check boxes are hidden first and revealed only by the strategy
        /// settings below. For SimultaneousOrder neither is shown. Take-part appears when the
        /// initiative leg uses FIVELEVEL with StrictFollow or FollowQuotes, and risk attach appears
        /// when the non-initiative leg follows strictly.
        /// </summary>
        private void BindDataAsync()
        {
            Application.Current.Dispatcher.InvokeAsync(async () =>
            {
                _cbTakePart.Visibility = Visibility.Collapsed;
                _cbRiskAttatch.Visibility = Visibility.Collapsed;

                // A fresh view model per bind keeps values from the previous combination from
                // carrying over.
                _diyArbitrageContractVM = new DiyArbitrageContractVM();
                await _diyArbitrageContractVM.LoadData(_security);

                var config = AppService.ConfigAccessor.Get<DiyArbitrageSettingConfig>();
                // Without a configured risk-attach type, the view model's risk-attach flag is
                // forced off whatever the contract says.
                if (config.UnInitiativeRiskAttach.RiskAttachType == UnInitiativeLegRiskAttachType.None)
                {
                    _diyArbitrageContractVM.IsRiskAttach = false;
                }

                if (!Security.IsNullOrBad(_security))
                {
                    var inFixShowList = await DiyArbitrageContractManager.GetInFixShowList(_security);

                    // Rebuilds the expression display from the combination's display list, one
                    // text block per item.
                    _wpExpression.Children.Clear();
                    foreach (var item in inFixShowList)
                    {
                        TextBlock textBlock = new TextBlock()
                        {
                            Text = item,
                            HorizontalAlignment = HorizontalAlignment.Left,
                            VerticalAlignment = VerticalAlignment.Center,
                            Margin = new Thickness(2, 1, 2, 1)
                        };

                        textBlock.SetForegroundKey(BrushKeys.C1);
                        _wpExpression.Children.Add(textBlock);
                    }

                    var strategyStr = string.Empty;
                    if (_diyArbitrageContractVM.SelectedStrategy == ArbitrageTradeStrategy.SimultaneousOrder)
                    {
                        strategyStr = $"{_diyArbitrageContractVM.SelectedStrategy.GetEnumDescription()}；" +
                            $"所有腿委托价：{EnumExtension.GetDescription(_diyArbitrageContractVM.AllOrderType)}";
                    }
                    else
                    {
                        strategyStr = $"{_diyArbitrageContractVM.SelectedStrategy.GetEnumDescription()}；主动腿{_diyArbitrageContractVM.InitiativeFollow.GetEnumDescription()}" +
                            $"、非主动腿{_diyArbitrageContractVM.UnInitiativeFollow.GetEnumDescription()}";

                        if (_diyArbitrageContractVM.InitiativeOrderType == OrderType.FIVELEVEL)
                        {
                            if (_diyArbitrageContractVM.InitiativeFollow == InitiativeFollowType.StrictFollow ||
                                _diyArbitrageContractVM.InitiativeFollow == InitiativeFollowType.FollowQuotes)
                            {
                                _cbTakePart.Visibility = Visibility.Visible;
                            }
                        }

                        if (_diyArbitrageContractVM.UnInitiativeFollow == UnInitiativeFollowType.StrictFollow)
                        {
                            _cbRiskAttatch.Visibility = Visibility.Visible;
                        }
                    }

                    _txtStrategy.Text = strategyStr;
                }

                this.DataContext = _diyArbitrageContractVM;

                _txtPriceDiff.SetOrderTypePrice(config.DefaultTriggerOrderType);
                // One price tick from the code's decimal count: 2 decimals gives 1/10^2 = 0.01,
                // and 0 decimals gives 1.
                _txtPriceDiff.Offset = 1 / Math.Pow(10, CodeDecimalHelper.GetCodeDecimal(_security));

                // Every rebind resets the part count to one.
                _tbParts.Text = "1";
                UpdateBtnPrice();
                UpdateBtnTips();
            });
        }

        /// <summary>
        /// Turns each combination with a non-empty name into a Border tagged with its Security,
        /// wrapped in a ListBoxItem. The first item is selected, and the "no result" text is shown
        /// instead of the list when nothing was added.
        /// </summary>
        private async Task FillResult(List<Security> allNeedShowItems)
        {
            _listBoxResult.Items.Clear();

            foreach (var item in allNeedShowItems)
            {
                var diyArbitrageContract = await DiyArbitrageContractManager.GetDiyArbitrageContract(item);
                if (!string.IsNullOrEmpty(diyArbitrageContract.Name))
                {
                    var textBlock = new TextBlock
                    {
                        Text = diyArbitrageContract.Name,
                        VerticalAlignment = VerticalAlignment.Center,
                    };

                    textBlock.SetBackgroundKey(BrushKeys.Transparent);
                    textBlock.SetFontSizeKey(FontKeys.Small);

                    var border = new Border()
                    {
                        Height = 30,
                        MinWidth = 110,
                        CornerRadius = new CornerRadius(1),
                        Tag = item,
                    };

                    // Passing true registers for events already marked handled, so a click on the
                    // item still reaches OnItemMouseLeftButtonDown.
                    border.AddHandler(PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(OnItemMouseLeftButtonDown), true);

                    border.Child = textBlock;

                    var lbi = new ListBoxItem() { Content = border, BorderThickness = new Thickness(0) };

                    _listBoxResult.Items.Add(lbi);
                }
            }

            // Preselecting the first entry lets Down and Enter work at once in
            // OnTbExpPreviewKeyDown.
            _listBoxResult.SelectedIndex = 0;

            if (_listBoxResult.Items.Count > 0)
            {
                _txtNoResult.Visibility = Visibility.Collapsed;
                _listBoxResult.Visibility = Visibility.Visible;
            }
            else
            {
                _txtNoResult.Visibility = Visibility.Visible;
                _listBoxResult.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Closes the popup and assigns the picked combination with _isBinding raised, so text
        /// changes made during that assignment are not treated as typing.
        /// </summary>
        private void OnResultItemClick(Security securityArg)
        {
            _elfPopup.IsOpen = false;

            _isBinding = true;
            this.security = securityArg;
            _isBinding = false;
        }

        /// <summary>
        /// Numeric text is returned as typed. Text equal to one of the three type descriptions is
        /// resolved through the quote cache for the given side, and anything else gives NaN. For
        /// example, the FIVELEVEL description with Buy yields the cached ask price 1, or NaN before
        /// any quote arrives, which CheckArgs then rejects.
        /// </summary>
        private double GetPriceDiff(OrderSide orderSide)
        {
            var priceDiff = double.NaN;

            var priceDiffStr = _txtPriceDiff.Text;

            if (!double.TryParse(priceDiffStr, out priceDiff))
            {
                priceDiff = double.NaN;

                if (_dicOrderType.Values.ToList().Contains(priceDiffStr))
                {
                    var orderType = priceDiffStr.GetOrderType();
                    priceDiff = GetOrderTypePrice(orderType, orderSide);
                }
            }

            return priceDiff;
        }

        /// <summary>
        /// In auto mode both button tips are rebuilt; in traditional mode only the single tip is
        /// rebuilt, using the side and offset from the combos.
        /// </summary>
        private void UpdateBtnTips()
        {
            if (!IsLoaded) return;
            var setting = AppService.ConfigAccessor.Get<DiyArbitrageSettingConfig>();
            if (setting.AutoOpenClose)
            {
                _txtBuySymbolsTip.Text = GetAutoOpenBtnTip(OrderSide.Buy);
                _txtSellSymbolsTip.Text = GetAutoOpenBtnTip(OrderSide.Sell);
            }
            else
            {
                var offset = _cbOffsetTraditional.SelectedIndex == 0 ? Offset.Open : Offset.Close;
                var orderSide = _cbOrdersideTraditional.SelectedIndex == 0 ? OrderSide.Buy : OrderSide.Sell;
                _txtTraditionalSymbolsTip.Text = GetTraditionalBtnTip(orderSide, offset);
            }
        }

        /// <summary>
        /// Builds one entry per non-calculated leg: side, volume times parts, "手" and the leg's
        /// display text, joined with "、". The sell button flips each leg's side. For example, legs
        /// Buy 1 A and Sell 2 B with 3 parts give, on the sell button, Sell 3手A、Buy 6手B.
        /// Unparseable part text counts as 0.
        /// </summary>
        private string GetAutoOpenBtnTip(OrderSide btnOrderSide)
        {
            var tipStr = new StringBuilder();

            if (_diyArbitrageContractVM?.SendOrderArgList is null)
            {
                return tipStr.ToString();
            }

            var sendOrderArgVMs = _diyArbitrageContractVM.SendOrderArgList.Where(r => !r.IsCalculate).ToList();
            for (int i = 0; i < sendOrderArgVMs.Count; i++)
            {
                var sendOrderArg = sendOrderArgVMs[i];

                var legOrderSide = btnOrderSide == OrderSide.Buy ? sendOrderArg.SelectedOrderSide :
                    (sendOrderArg.SelectedOrderSide == OrderSide.Buy ? OrderSide.Sell : OrderSide.Buy);

                int.TryParse(_tbParts.Text, out int parts);
                tipStr.Append($"{legOrderSide.GetEnumDescription()}{sendOrderArg.Volume * parts}手{sendOrderArg.DisplayStr}");

                if (i != sendOrderArgVMs.Count - 1)
                {
                    tipStr.Append($"、");
                }
            }

            return tipStr.ToString();
        }

        /// <summary>
        /// Same as the auto tip but with the offset description after each leg's side.
        /// </summary>
        private string GetTraditionalBtnTip(OrderSide btnOrderSide, Offset offset)
        {
            if (_diyArbitrageContractVM == null) return string.Empty;

            var tipStr = new StringBuilder();

            var sendOrderArgVMs = _diyArbitrageContractVM.SendOrderArgList.Where(r => !r.IsCalculate).ToList();

            for (int i = 0; i < sendOrderArgVMs.Count; i++)
            {
                var sendOrderArg = sendOrderArgVMs[i];

                var legOrderSide = btnOrderSide == OrderSide.Buy ? sendOrderArg.SelectedOrderSide :
                    (sendOrderArg.SelectedOrderSide == OrderSide.Buy ? OrderSide.Sell : OrderSide.Buy);

                int.TryParse(_tbParts.Text, out int parts);
                tipStr.Append($"{legOrderSide.GetEnumDescription()}{offset.GetEnumDescription()}{sendOrderArg.Volume * parts}手{sendOrderArg.DisplayStr}");

                if (i != sendOrderArgVMs.Count - 1)
                {
                    tipStr.Append($"、");
                }
            }

            return tipStr.ToString();
        }

        /// <summary>
        /// Checks run in order and the first failure is returned with code -1: a valid security, a
        /// resolvable spread, an existing contract, a selected account, a logged-in trade caller,
        /// and a part count above zero. Unparseable part text becomes 0 and is rejected. Success
        /// returns 0 with "ok".
        /// </summary>
        private async Task<ResultInfo> CheckArgs(OrderSide orderSide)
        {
            if (Security.IsNullOrBad(_security))
            {
                return new ResultInfo(-1, "合约不存在或未设置");
            }

            if (double.IsNaN(GetPriceDiff(orderSide)))
            {
                return new ResultInfo(-1, "价差设置错误");
            }

            var contract = await DiyArbitrageContractManager.GetDiyArbitrageContract(_security);
            if (contract == null)
            {
                return new ResultInfo(-1, "套利合约不存在");
            }

            if (SelectedAccount == null)
            {
                return new ResultInfo(-1, "交易账户未设置");
            }

            if (!AppService.GetService<ITradeCallerManagerService>().ExistTradeCallers(SelectedAccount, UseTraderMember.TradeTerminal))
            {
                return new ResultInfo(-1, "交易账户未登录或已退出");
            }

            int.TryParse(_tbParts.Text, out int parts);
            if (parts <= 0)
            {
                return new ResultInfo(-1, "下单份数设置错误");
            }

            return new ResultInfo(0, "ok");
        }

        /// <summary>
        /// Resolves the spread again, because quotes may have moved since CheckArgs ran, and
        /// returns silently if it is NaN. It then builds the strategy legs and header, asks for
        /// confirmation, and starts the strategy. Errors from the manager are shown as a tip, while
        /// exceptions propagate to the button handler.
        /// </summary>
        private async Task CreateStartStrategy(DiyArbitrageOffset offset, OrderSide orderSide)
        {
            var priceDiff = GetPriceDiff(orderSide);
            if (double.IsNaN(priceDiff)) return;

            int.TryParse(_tbParts.Text, out int parts);
            var contract = await DiyArbitrageContractManager.GetDiyArbitrageContract(_security);
            var strategy = new DiyArbiStrategy();
            strategy.Contract = contract;
            // An option counts only while its check box is visible, so options hidden by
            // BindDataAsync are ignored even if they were left checked.
            var isTakePart = _cbTakePart.IsVisible && _cbTakePart.IsEnabled && _cbTakePart.IsChecked.Value;
            var isRiskAttach = _cbRiskAttatch.IsVisible && _cbRiskAttatch.IsChecked.Value;

            strategy.OrderList = new List<DiyArbitrageLegOrderArg>();
            // Descending order on a bool puts initiative legs (true) first in OrderList.
            foreach (var sendOrderArgVM in _diyArbitrageContractVM.SendOrderArgList.OrderByDescending(r => r.IsInitiative))
            {
                if (!sendOrderArgVM.IsCalculate)
                {
                    // Each leg keeps its configured side for Buy and is flipped for Sell.
                    // IsInitiative is decided by comparing the leg's security with the view
                    // model's InitiativeLeg.
                    var order = new DiyArbitrageLegOrderArg
                    {
                        OrderSide = orderSide == OrderSide.Buy ?
                                                        sendOrderArgVM.SelectedOrderSide :
                                                        (sendOrderArgVM.SelectedOrderSide == OrderSide.Buy ? OrderSide.Sell : OrderSide.Buy),
                        Quantity = sendOrderArgVM.Volume,
                        HedgeFlag = sendOrderArgVM.HedgeFlag,
                        OrderCommand = sendOrderArgVM.Command,
                        IsCalculate = sendOrderArgVM.IsCalculate,
                        Offset = offset,
                        IsInitiative = DiyArbitrageContractManager.GetSecurity(_diyArbitrageContractVM.InitiativeLeg) == sendOrderArgVM.Security
                    };

                    // OrderPrice keeps its default when the leg's price text is not numeric.
                    if (double.TryParse(sendOrderArgVM.OrderPrice, out double orderPrice))
                    {
                        order.OrderPrice = orderPrice;
                    }

                    // The leg's futures order code is used as its order code; the initiative leg's
                    // code is also stored on the strategy, and if several legs match, the last one
                    // wins.
                    var code = new Code_F(await sendOrderArgVM.Security.GetFutOrderCode());
                    order.OrderCode = code;

                    strategy.OrderList.Add(order);

                    if (order.IsInitiative)
                    {
                        strategy.InitiativeCode = code;
                    }
                }
            }

            strategy.Offset = offset;
            strategy.OrderSide = orderSide;
            strategy.PriceDiff = priceDiff;
            strategy.Parts = parts;
            strategy.IsTakeParts = isTakePart;
            strategy.IsRiskAttach = isRiskAttach;
            strategy.CreateTime = DateTimeService.ServerTime;
            strategy.BrokerAccount = SelectedAccount;

            // When the user cancels the confirmation, nothing is submitted.
            if (!ShowConfirmDialog(strategy))
            {
                return;
            }

            var result = await DiyArbiStrategyManager.Instance.CreateStartStrategy(strategy);

            if (result.IsError)
            {
                MessageTipWindowShow.GlobalTipShow(result.ErrorMsg, "GeometryGroup.Warning");
            }

            // Reported whenever splitting was requested, whatever the manager returned.
            if (strategy.IsTakeParts)
            {
                DiyArbiTradeHelper.SendCbasWithCompanySuffix(SelectedAccount, CbasBurying.FunctionSelect, documentations: new[] { "下单板", "套利拆单", "勾选" });
            }
        }

        /// <summary>
        /// Returns true without a dialog when confirmation is switched off. Otherwise it shows a
        /// modal confirmation. On confirm it saves OrderConfirm as the inverse of the no-tip box,
        /// so ticking that box turns off future confirmations. Cancelling returns false and leaves
        /// the setting unchanged.
        /// </summary>
        private bool ShowConfirmDialog(DiyArbiStrategy strategy)
        {
            var setting = AppService.ConfigAccessor.Get<DiyArbitrageSettingConfig>();

            if (!setting.OrderConfirm)
            {
                return true;
            }

            var orderConfirmWindow = new BusinessWindow(new OrderConfirmControl(strategy), BottomBarType.LeftButton)
            {
                Title = "套利委托确认",
                LeftButtonText = "确认委托",
                CheckBoxVisibility = Visibility.Visible,
            };

            orderConfirmWindow.Owner = Window.GetWindow(this);
            orderConfirmWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            var dialogResult = orderConfirmWindow.ShowDialog();
            if (dialogResult == StandardDialogResult.Right)
            {
                AppService.ConfigAccessor.SetProperty<DiyArbitrageSettingConfig, bool>(s => s.OrderConfirm, !orderConfirmWindow.CkbNoTip.IsChecked.Value);
            }

            return dialogResult == StandardDialogResult.Right;
        }

        /// <summary>
        /// The changed paths are ignored; both watched settings are reapplied together.
        /// </summary>
        private void RefreshBySetting(System.Collections.Generic.IList<string> changedPath)
        {
            var setting = AppService.ConfigAccessor.Get<DiyArbitrageSettingConfig>();

            _dpAuto.Visibility = setting.AutoOpenClose ? Visibility.Visible : Visibility.Collapsed;
            _dpTraditional.Visibility = !setting.AutoOpenClose ? Visibility.Visible : Visibility.Collapsed;

            UpdateBtnTips();
            _txtPriceDiff.SetOrderTypePrice(setting.DefaultTriggerOrderType);
        }

        /// <summary>
        /// Reads the cached quote for the current code and returns NaN when there is no security or
        /// no quote yet. FIVELEVEL uses the opposite side (buy at ask 1, sell at bid 1), CPT uses
        /// the own side (buy at bid 1, sell at ask 1), LMT uses the upper limit for buy and the
        /// lower limit for sell, and MKT or any other type uses the last price.
        /// </summary>
        private double GetOrderTypePrice(OrderType orderType, OrderSide orderSide)
        {
            double price = double.NaN;
            QuoteInfo quoteInfo;

            if (_security == null || !_dicQuote.TryGetValue(_security.Code.ToString(), out quoteInfo))
            {
                return price;
            }

            switch (orderType)
            {
                case OrderType.FIVELEVEL:
                    price = orderSide == OrderSide.Buy ? quoteInfo.AskPrice1 : quoteInfo.BidPrice1;
                    break;
                case OrderType.CPT:
                    price = orderSide == OrderSide.Buy ? quoteInfo.BidPrice1 : quoteInfo.AskPrice1;
                    break;
                case OrderType.MKT:
                    price = quoteInfo.LastPrice;
                    break;
                case OrderType.LMT:
                    price = orderSide == OrderSide.Buy ? quoteInfo.UpperLimitPx : quoteInfo.LowerLimitPx;
                    break;
                default:
                    price = quoteInfo.LastPrice;
                    break;
            }

            // Rounded to the code's decimals: ask 101.2345 with 2 decimals gives 101.23. A NaN
            // price stays NaN.
            return Math.Round(price, (int)CodeDecimalHelper.GetCodeDecimal(_security));
        }

        /// <summary>
        /// Numeric spread text is copied verbatim to all three captions. A named type is resolved
        /// per side, and "--" is shown where no price is cached. The traditional caption uses the
        /// side chosen in its combo.
        /// </summary>
        private void UpdateBtnPrice()
        {
            if (!IsLoaded) return;
            var priceStr = _txtPriceDiff.Text;
            if (double.TryParse(priceStr, out double price))
            {
                _txtBuyPrice.Text = priceStr;
                _txtSellPrice.Text = priceStr;
                _tbTraditionalPrice.Text = priceStr;
            }
            else
            {
                var orderType = priceStr.GetOrderType();
                var buyPrice = GetOrderTypePrice(orderType, OrderSide.Buy);
                var sellPrice = GetOrderTypePrice(orderType, OrderSide.Sell);

                _txtBuyPrice.Text = double.IsNaN(buyPrice) ? "--" : buyPrice.ToString();
                _txtSellPrice.Text = double.IsNaN(sellPrice) ? "--" : sellPrice.ToString();

                var divideOrder = _cbOrdersideTraditional.SelectedIndex == 0 ? OrderSide.Buy : OrderSide.Sell;
                var divideOrderPrice = divideOrder == OrderSide.Buy ? buyPrice : sellPrice;
                _tbTraditionalPrice.Text = double.IsNaN(divideOrderPrice) ? "--" : divideOrderPrice.ToString();
            }
        }
        #endregion

        #region 行情
        /// <summary>
        /// 请求的行情字段列表
        /// </summary>
        private List<QuoteField> _requestFields = new List<QuoteField>()
        {
            QuoteFields.bid_price_1,
            QuoteFields.ask_price_1,
            QuoteFields.upperlim,
            QuoteFields.lowerlim,
            QuoteFields.latest,
        };

        /// <summary>
        /// 行情推送作业任务描述
        /// </summary>
        private List<DataPushJob> pushJobs = new List<DataPushJob>();

        /// <summary>
        /// Latest merged quote per security code string, written by HandleQuote and read by
        /// GetOrderTypePrice. Entries for previously shown combinations are not removed.
        /// </summary>
        private Dictionary<String, QuoteInfo> _dicQuote = new Dictionary<string, QuoteInfo>();

        /// <summary>
        /// 请求行情并订阅
        /// </summary>
        /// <returns></returns>
        private async Task RequestAndSubArbitrageQuotation()
        {
            // Takes a snapshot first so prices exist before any push arrives. It then stops and
            // empties the old jobs so they stop feeding this handler, and subscribes only the
            // current security.
            await RequestArbitrageQuotation();
            pushJobs?.Stop();
            pushJobs?.Clear();
            var jobCodes = new List<Security>() { _security };
            var jobs = await DataCenterWrap.SubscribeRealtimeV2(jobCodes, _requestFields);
            foreach (var job in jobs)
            {
                job.Pushed += QuotationPushed;
            }
            pushJobs.AddRange(jobs);
        }

        /// <summary>
        /// Returns an empty QuoteInfo for an invalid security or when the reply lacks it. Otherwise
        /// it merges the snapshot through HandleQuote with isPush false, so every field present
        /// overwrites the cache.
        /// </summary>
        private async Task<QuoteInfo> RequestArbitrageQuotation()
        {
            var quoteInfo = new QuoteInfo();

            if (Security.IsNullOrBad(_security))
            {
                return quoteInfo;
            }

            // 请求行情
            var realtimeResponse = await DataCenterWrap.RequestRealtimeV2(_security, _requestFields);
            var realtimeInfo = new RealtimeReplyData(realtimeResponse, _requestFields);
            realtimeResponse.Reset();
            if (realtimeInfo.data.Count == 0 || !realtimeInfo.data.ContainsKey(_security))
            {
                return quoteInfo;
            }

            var dataRow = realtimeInfo.data[_security];
            return HandleQuote(_security, dataRow, false);
        }

        /// <summary>
        /// 推送回调
        /// </summary>
        /// <param name="push_job"></param>
        /// <param name="rsp_v2"></param>
        private void QuotationPushed(DataPushJob push_job, DataResponse rsp_v2)
        {
            // Pushes that do not change the current security are ignored.
            if (!(rsp_v2 as DataResponseV2).AsPushChanged().ContainsKey(_security))
            {
                return;
            }

            var pushdata = new Privotec.Api.Quotes.GenericSubscribePushData(rsp_v2 as DataResponseV2, _requestFields);
            var changed = pushdata.FindDataBySecurity(_security);

            if (changed == null)
            {
                return;
            }

            HandleQuote(_security, changed, true);
        }

        /// <summary>
        /// 处理行情返回的数据
        /// </summary>
        /// <param name="security"></param>
        /// <param name="dic"></param>
        /// <param name="isPush"></param>
        /// <returns></returns>
        private QuoteInfo HandleQuote(Security security, Dictionary<Field, object> dic, bool isPush)
        {
            // Builds a new QuoteInfo field by field, keeping the cached value for any field that
            // is absent or, in a push, marked as not updated. It then replaces the cache entry and
            // queues a caption refresh on this control's dispatcher.
            var newQuoteInfo = new QuoteInfo();
            if (!_dicQuote.TryGetValue(security.Code.ToString(), out QuoteInfo quoteInfo))
            {
                // For the first quote of a code, fallback values come from a default QuoteInfo.
                quoteInfo = new QuoteInfo();
            }
            newQuoteInfo.AskPrice1 = GetQuoteDicValue(dic, QuoteFields.ask_price_1, quoteInfo.AskPrice1, isPush);
            newQuoteInfo.BidPrice1 = GetQuoteDicValue(dic, QuoteFields.bid_price_1, quoteInfo.BidPrice1, isPush);
            newQuoteInfo.UpperLimitPx = GetQuoteDicValue(dic, QuoteFields.upperlim, quoteInfo.UpperLimitPx, isPush);
            newQuoteInfo.LowerLimitPx = GetQuoteDicValue(dic, QuoteFields.lowerlim, quoteInfo.LowerLimitPx, isPush);
            newQuoteInfo.LastPrice = GetQuoteDicValue(dic, QuoteFields.latest, quoteInfo.LastPrice, isPush);

            _dicQuote[security.Code.ToString()] = newQuoteInfo;

            Dispatcher.InvokeAsync(() =>
            {
                UpdateBtnPrice();
            });

            return newQuoteInfo;
        }

        /// <summary>
        /// 获取推送的行情信息
        /// </summary>
        /// <param name="datalist"></param>
        /// <param name="field"></param>
        /// <param name="oldQuote"></param>
        /// <param name="isPush"></param>
        /// <returns></returns>
        private double GetQuoteDicValue(Dictionary<Field, object> datalist, QuoteField field, double oldQuote, bool isPush = false)
        {
            // A missing field keeps the old value. A present field is converted to double, except
            // that a push value flagged by IsPushNoUpdate also keeps the old value. Snapshot
            // values are taken as they are.
            double result = double.NaN;
            if (!datalist.ContainsKey(field))
            {
                result = oldQuote;
            }
            else
            {
                result = datalist[field].ValueAsDouble();

                if (isPush && result.IsPushNoUpdate())
                {
                    result = oldQuote;
                }
            }
            return result;
        }

        /// <summary>
        /// 取消订阅行情
        /// </summary>
        private void UnSubQuotation()
        {
            // Stops the push jobs and empties the list; RequestAndSubArbitrageQuotation fills it
            // again.
            pushJobs?.Stop();
            pushJobs?.Clear();
        }

        /// <summary>
        /// Removes the settings subscription and the manager event handlers added in InitAsync,
        /// which otherwise keep this control referenced, and stops quote pushes.
        /// </summary>
        public void Dispose()
        {
            AppService.ConfigAccessor.UnsubscribeMany(RefreshBySetting);
            DiyArbitrageContractManager.DiyArbitrageArgModified -= DiyArbitrageContractManager_DiyArbitrageArgModified;
            DiyArbitrageContractManager.DiyArbitrageCodeChanged -= DiyArbitrageContractManager_DiyArbitrageCodeChanged;
            UnSubQuotation();
        }
        #endregion
    }
}
