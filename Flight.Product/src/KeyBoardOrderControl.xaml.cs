/*
 * Hosts a keyboard-ordering panel that shows pending orders, positions, profit, available funds
 * and the maximum lots for the current main instrument and broker account, and turns configured
 * key presses into lot adjustments or orders. InitData loads account and quote state on a
 * background task and then fills the UI through the dispatcher. After that, trade-data, quote,
 * asset and main-code events keep the panel current, each dispatching its UI work. Subscriptions
 * are added through RegisterEvent when the control becomes visible and dropped through RemoveEvent
 * when it is hidden. ExecuteKeyBoardOrder reads the lots box and the searched code, and the shared
 * helpers in KeyBoardControlPublicMethod do the work.
 */
using Privotec.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Jalsavan.Sdk;
using Privotec.Sdk;

using Privotec.Interface;
using Flight.Sdk;
using Flight.BusinessModule;
using Flight.Base;
using Privotec.UI;
using Privotec.Util;
using System.Windows.Threading;
using Privotec.CompositeControl;
using Flight.Product.CustomControls;
using Flight.Quote;
using Flight.API;
using Privotec.Interface.Rpc;
using Flight.Product.Controls;

namespace Flight.Product
{
    /// <summary>
    /// KeyBoardOrderControl.xaml 的交互逻辑
    /// </summary>
    public partial class KeyBoardOrderControl : UserControl, IKeyBoardOrder, IDisposable
    {
        private bool _isShowMoney = true;
        /// <summary>
        /// Current instrument, refreshed from the user's main code on each InitData; most handlers
        /// read its InstrumentId to filter events, so it must be set before they run.
        /// </summary>
        private Code_F _code;
        /// <summary>
        /// Available funds as a whole number: Round to 2 decimals, then the int cast truncates, so
        /// 1234.567 becomes 1234.57 and then 1234.
        /// </summary>
        int _available = 0;
        VarietyInfo _varietyInfo;
        private List<OrderInfo> _orderInfos;
        private List<PositionInfo> _positionInfos;
        private QuoteInfo _quote;
        /// <summary>
        /// Holds the order-changed subscription and click throttling used by the key handlers;
        /// shared with the helper calls that place orders.
        /// </summary>
        private KeyBoardOrderOperate _keyBoardOrderExecute = new KeyBoardOrderOperate();
        /// <summary>
        /// Last traded price, or the first ask price when the last price is NaN; it feeds the
        /// max-lots calculation.
        /// </summary>
        private decimal _lastPrice;
        private BrokerAccount _brokerAccount;
        private FlightSecuritySearch _searchBox;

        public KeyBoardOrderControl()
        {
            this.InitializeComponent();
          
            mainTradeAccountSelectControl.MainTradeOriSourceType = MainTradeOriSourceType.KeyBoardOrder;
            _searchBox = new FlightSecuritySearch(true) { FontSize = 12, Width = 90, Height = 20,VerticalContentAlignment=VerticalAlignment.Center,Margin=new Thickness(4,0,20,0)};
            borFlightSecuritySearch.Child = _searchBox;
            _searchBox.CodeChanged += SearchBox_CodeChanged;
            _searchBox.Text = Flight.Sdk.UserManager.Current.MainCode.DisplayCode;
            KeyOrderSwitch.IsChecked = KeyBoardTradeManager.IsOpenKeyBoradOrder;
            // Starts on the main broker account; TradeCallerManager_MainTraderChanged replaces it
            // later.
            _brokerAccount = Jalsavan.Sdk.AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount();
            // RegisterEvent first removes every handler it adds, so calling it again when the
            // control becomes visible does not double-subscribe.
            RegisterEvent();
            IsVisibleChanged += KeyboardOrderControl_IsVisibleChanged;
            // Subscribed here rather than in RegisterEvent, so it stays active while the control
            // is hidden and is removed only in Dispose(bool).
            Jalsavan.Sdk.AppService.GetService<ITradeCallerManagerService>().MainTraderChanged += TradeCallerManager_MainTraderChanged;
            InitData();
            KeyOrderSwitch.IsChecked = KeyBoardTradeManager.IsOpenKeyBoradOrder;
            tbHand.Nullable = false;
            // A click on the control's background moves keyboard focus to the main grid.
            MouseDown += KeyBoardOrderControl_MouseDown;
        }

        private void OnLotsTypeChanged(int obj)
        {
            SetMaxHand();
        }
        private void OnLotsTypeChanged(bool obj)
        {
            SetMaxHand();
        }

        /// <summary>
        /// Swapping the account makes every later event filter compare against the new account, and
        /// InitData reloads funds, orders and positions for it.
        /// </summary>
        private void TradeCallerManager_MainTraderChanged(BrokerAccount brokerAccount)
        {
            _brokerAccount = brokerAccount;
            InitData();
        }

        private void KeyBoardOrderControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            girdmain.Focus();
        }

        private void RegisterEvent()
        {
            RemoveEvent();

            _keyBoardOrderExecute.AddOrderDataChangedEvent();

            Jalsavan.Sdk.AppService.ConsoleEvent.MainCodeChanged += MainCodeChangedUpdateUI;

            Jalsavan.Sdk.AppService.TradeDataCenter.OrderDataChanged += OrderDataChanged;

            Jalsavan.Sdk.AppService.TradeDataCenter.PositionUpdatedNotify += PositionUpdatedNotify;

            Jalsavan.Sdk.AppService.TradeDataCenter.PositionProfitUpdated += PositionCenter_PositionProfitUpdated;

            QuoteManager.Instance.ReadyDataed += Instance_ReadyDataed;
            Jalsavan.Sdk.AppService.TradeDataCenter.OnAssetInfoChanged += AssestCenter_OnAssetInfoChanged;
            Jalsavan.Sdk.AppService.ConsoleEvent.OnLockCodeEvent += ChangeLockState;
        }

        /// <summary>
        /// Mirrors RegisterEvent one-to-one, including the order-changed hook in
        /// _keyBoardOrderExecute; removing a handler that was never added is a no-op for C# events.
        /// </summary>
        private void RemoveEvent()
        {
            _keyBoardOrderExecute.RemoveOrderDataChangedEvent();

            Jalsavan.Sdk.AppService.ConsoleEvent.MainCodeChanged -= MainCodeChangedUpdateUI;

            Jalsavan.Sdk.AppService.TradeDataCenter.OrderDataChanged -= OrderDataChanged;

            Jalsavan.Sdk.AppService.TradeDataCenter.PositionUpdatedNotify -= PositionUpdatedNotify;

            Jalsavan.Sdk.AppService.TradeDataCenter.PositionProfitUpdated -= PositionCenter_PositionProfitUpdated;

            QuoteManager.Instance.ReadyDataed -= Instance_ReadyDataed;

            Jalsavan.Sdk.AppService.TradeDataCenter.OnAssetInfoChanged -= AssestCenter_OnAssetInfoChanged;

            Jalsavan.Sdk.AppService.ConsoleEvent.OnLockCodeEvent -= ChangeLockState;
        }

        public void ChangeLockState(bool isLock)
        {
            KeyBoardControlPublicMethod.ChangeLockState(isLock, _brokerAccount);
        }

        private void KeyboardOrderControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // On show, this control registers itself with KeyBoardTradeManager, restores the lots
            // box from its stored volume, resubscribes and reloads. On hide, it unregisters and
            // unsubscribes, so a hidden panel stops reacting to trade and quote events.
            if (this.IsVisible)
            {
                KeyOrderSwitch.IsChecked = KeyBoardTradeManager.IsOpenKeyBoradOrder;
                Privotec.Sdk.KeyBoardTradeManager.SetKeyBoardOrderUserControl(this);
                tbHand.Text = Privotec.Sdk.KeyBoardTradeManager.Volumn.ToString();
                RegisterEvent();
                InitData();
            }
            else
            {
                Privotec.Sdk.KeyBoardTradeManager.RemoveKeyBoardOrderUserControl();
                RemoveEvent();
            }
        }
        private void OrderDataChanged(Flight.Base.BrokerAccount brokerAccount, Flight.Base.OrderInfo orderInfo)
        {
            // The account check and the reload both run inside the dispatcher callback. The
            // pending-order count is re-read from TradeDataCenter for the current instrument and
            // not taken from the event's single order.
            Dispatcher.InvokeAsync(() =>
            {
                if (brokerAccount != _brokerAccount)
                    return;

                _orderInfos = Jalsavan.Sdk.AppService.TradeDataCenter.GetOrderInfos(_brokerAccount).FindAll(o => o.Symbol == _code.InstrumentId && o.IsOpen());
                var orderNum = _orderInfos?.Count;
                this.tbOrder.Text = orderNum != null ? $"挂单={orderNum}" : $"挂单={0}";
            });
        }
        private void PositionCenter_PositionProfitUpdated(string symbol, List<PositionInfo> positionInfos)
        {
            if (symbol != _code.InstrumentId)
            {
                return;
            }

            // The list is filtered on the event thread to this account's speculation positions
            // before being passed to the UI thread.
            var sss = positionInfos.FindAll(x => x.BrokerAccount == _brokerAccount && x.HedgeFlag == HedgeFlag.Speculation);

            Dispatcher.InvokeAsync(() =>
            {
                KeyBoardControlPublicMethod.RefreshPositionProfit(tbProfitAndLoss, sss);
            });

        }

        private void Instance_ReadyDataed(string symbol, QuoteInfo quoteInfo)
        {
            // Quotes for other instruments are ignored. Max lots is recomputed only when the
            // derived price actually changes, which avoids a UI round trip on every tick with the
            // same price.
            if (_code.InstrumentId != symbol)
                return;
            _quote = quoteInfo;
            var newLastPrice = double.IsNaN(quoteInfo.LastPrice) ? quoteInfo.AskPrice1.ToDecimal() : quoteInfo.LastPrice.ToDecimal();
            if (_lastPrice != newLastPrice)
            {
                _lastPrice = newLastPrice;
                Dispatcher.InvokeAsync(() =>
                   {
                       SetMaxHand();
                   });
            }
        }
        private void SearchBox_CodeChanged(Code_F code)
        {
            // Only a code that differs from the current main code is pushed to the application.
            if (code != Flight.Sdk.UserManager.Current.MainCode)
            {
                var args = new Flight.Sdk.MainCodeArgs() { newCode = code};
                Flight.Sdk.UserManager.Current.SetApplicationCode(args);
            }
        }
        private async void MainCodeChangedUpdateUI(Privotec.Interface.MainCodeChangedArg mainCodeArgs)
        {
            var code = new Code_F(mainCodeArgs.Symbol);
            // Nothing happens when the code is unchanged. Otherwise InitData must finish first so
            // that _code and the account data are current before the lots box is set from the new
            // position information.
            if (_code != code)
            {
                _searchBox.Text = code.DisplayCode;
                await InitData();
                tbHand.Text = await KeyBoardControlPublicMethod.GetVolumeBoxByPosition(_code, _brokerAccount, mainCodeArgs.newPositionInfo);
            }
        }
        
        private void AssestCenter_OnAssetInfoChanged(BrokerAccount account, AssetInfo assetInfo)
        {
            // Updates for other accounts are ignored. The funds text respects the hide toggle, and
            // max lots is recomputed because it depends on the available funds.
            if (account != _brokerAccount)
                return;

            _available = (int)Math.Round(assetInfo.Available, 2);

            Dispatcher.InvokeAsync(() =>
            {
                tbMoney.Text = _isShowMoney ? $"(可用资金: {_available})" : "(可用资金: *****)";
                SetMaxHand();
            });
        }

        private void PositionUpdatedNotify(BrokerAccount brokerAccount, List<PositionInfo> positionInfos)
        {
            if (brokerAccount != _brokerAccount)
                return;

            // The snapshot is re-read from TradeDataCenter and not taken from the event argument.
            // It keeps only the current instrument's speculation positions, and UpdatePosition
            // depends on it.
            _positionInfos = Jalsavan.Sdk.AppService.TradeDataCenter.GetPositionInfos(_brokerAccount).FindAll(o => o.Symbol == _code.InstrumentId && o.HedgeFlag == HedgeFlag.Speculation);
            Dispatcher.InvokeAsync(() =>
           {
               UpdatePosition();

           });
        }
        /// <summary>
        /// Expects _positionInfos to be non-null; PositionUpdatedNotify assigns it just before
        /// dispatching here. A missing side is passed as null.
        /// </summary>
        private void UpdatePosition()
        {
            var longPositionInfo = _positionInfos.Find(o => o.PosSide == PosSide.Long && o.HedgeFlag == HedgeFlag.Speculation);
            var shortPositionInfo = _positionInfos.Find(o => o.PosSide == PosSide.Short && o.HedgeFlag == HedgeFlag.Speculation);
            SetPositionInfo(longPositionInfo, shortPositionInfo);
        }
        private void SetPositionInfo(PositionInfo longPositionInfo, PositionInfo shortPositionInfo)
        {
            tbPosition.Text = KeyBoardControlPublicMethod.GetShowText(longPositionInfo, shortPositionInfo);
            KeyBoardControlPublicMethod.RefreshPositionProfit(tbProfitAndLoss, _positionInfos);
        }
        /// <summary>
        /// Both values come from helpers given the same code, price and account: one is shown as an
        /// upper bound, and the other caps what the lots box accepts.
        /// </summary>
        private async Task SetMaxHand()
        {
            var maxHand = await KeyBoardControlPublicMethod.GetMaxHand(_code, _lastPrice, _brokerAccount);
            tbMaxHand.Text = $"≤{maxHand.ToString()}";
            tbHand.MaxLots = await KeyBoardControlPublicMethod.GetMaxLotsHand(_code, _lastPrice, _brokerAccount);
        }
        private async Task InitData()
        {
            // Data is fetched off the UI thread into the shared fields; the UI is updated only
            // after this task completes.
            await Task.Run(() =>
               {
                   _code = Flight.Sdk.UserManager.Current.MainCode;
                   var assetInfo = Jalsavan.Sdk.AppService.TradeDataCenter.GetAssetInfo(_brokerAccount);
                   _available = (int)Math.Round(assetInfo.Available, 2);

                   // A variety with no entry leaves _varietyInfo at its default value and does not
                   // throw.
                   VarietyManager.VarietyInfos.TryGetValue(_code.GetVarietyCode(), out _varietyInfo);
                   if (QuoteManager.Instance.GetQuoteInfo(_code.InstrumentId, out _quote))
                   {
                       _lastPrice = double.IsNaN(_quote.LastPrice) ? _quote.AskPrice1.ToDecimal() : _quote.LastPrice.ToDecimal();
                   }
                   // Without an account, the order and position lists keep their previous values,
                   // and the null-conditional calls below handle their first-load null.
                   if (_brokerAccount != null)
                   {
                       _orderInfos = Jalsavan.Sdk.AppService.TradeDataCenter.GetOrderInfos(_brokerAccount).FindAll(o => o.Symbol == _code.InstrumentId && o.IsOpen());
                       // At load every hedge flag is kept; the Find calls below pick the
                       // speculation entries for display.
                       _positionInfos = Jalsavan.Sdk.AppService.TradeDataCenter.GetPositionInfos(_brokerAccount).FindAll(o => o.Symbol == _code.InstrumentId);
                   }
               });

            // The UI update is queued to the application dispatcher, so it can still be pending
            // when the awaiting caller resumes.
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                var longPositionInfo = _positionInfos?.Find(o => o.PosSide == PosSide.Long && o.HedgeFlag == HedgeFlag.Speculation);
                var shortPositionInfo = _positionInfos?.Find(o => o.PosSide == PosSide.Short && o.HedgeFlag == HedgeFlag.Speculation);
                SetPositionInfo(longPositionInfo, shortPositionInfo);

                var orderNum = _orderInfos?.FindAll(o => o.IsOpen())?.Count;
                if (orderNum != null)
                {
                    this.tbOrder.Text = $"挂单={orderNum}";
                }
                // When funds are hidden, the masked text already in the box is left as it is.
                if (_isShowMoney)
                {
                    tbMoney.Text = $"(可用资金: {_available})";
                }

                SetMaxHand();
                tbHand.CurrentCode = _code;
                _autoStopMarkControl.UpdateStatus(_brokerAccount, _code);
            });
        }

        private void iconNotSee_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Toggles the funds display. The icon, tooltip and text all change together, and the
            // same _isShowMoney flag controls later asset updates.
            _isShowMoney = !_isShowMoney;
            var icon = sender as PrivotecIcon;
            if (_isShowMoney)
            {
                icon.ToolTip = "显示资金";
                icon.IconGeometry = Theme.Geometries["GeometryGroup.Drawline.Tool.Hide"];
                tbMoney.Text = $"(可用资金: {_available})";
            }
            else
            {
                icon.ToolTip = "隐藏资金";
                icon.IconGeometry = Theme.Geometries["GeometryGroup.Drawline.Tool.Visible"];
                tbMoney.Text = "(可用资金: *****)";
            }
        }
        private void KeyOrderSwitch_Click(object sender, RoutedEventArgs e)
        {
            // Writes the switch state to the shared KeyBoardTradeManager flag that governs
            // keyboard ordering, then reports the new state for the current account.
            KeyBoardTradeManager.IsOpenKeyBoradOrder = (sender as CheckBox).IsChecked.Value;
            if (KeyBoardTradeManager.IsOpenKeyBoradOrder)
            {
                MessageTip.SetSuccess("键盘下单已开启", Flight.Base.CompanyCollection.GetBrokerAccountName(_brokerAccount));
            }
            else 
            {
                MessageTip.SetSuccess("键盘下单已关闭", Flight.Base.CompanyCollection.GetBrokerAccountName(_brokerAccount));
            }
        }

        private void iconClose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marks the click as handled so it does not also reach the control's own MouseDown
            // focus handler. The parent widget is then hidden, and the keyboard-ordering flag is
            // set to true.
            e.Handled = true;
            (this.Parent as KeyBoardOrderWidget).Visibility = Visibility.Collapsed;
            KeyBoardTradeManager.IsOpenKeyBoradOrder = true;
        }

        private void iconEmed_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var model = Jalsavan.Sdk.AppService.ConfigAccessor.Get<TradePersonConfig>();
            // Only the account configuration whose Id is "0" gets the embed flag, and the whole
            // TradePersonConfig is saved back. When there is no such entry, nothing is saved, but
            // the widget is still hidden.
            var config = model.Accounts.Where(r => r.Id == "0").FirstOrDefault();
            if (config != null)
            {
                config.KeyBoardEmed = true;
                Jalsavan.Sdk.AppService.ConfigAccessor.Set<TradePersonConfig>(model);
            }
         
            (this.Parent as KeyBoardOrderWidget).Visibility = Visibility.Collapsed;
            // The separate keyboard order window opens only when the lots box holds a positive
            // integer; "0" or "abc" hide the widget without opening it.
            if (!int.TryParse(tbHand.Text, out var hand) || hand <= 0)
            {
                return;
            }
            CustomHelper.OpenKeyBoardOrderWindow(hand, false);
        }

        private void iconSettings_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Jalsavan.Sdk.AppService.GetService<IWindowManageService>().ShowTradeSettingWindow(_brokerAccount, SettingType.KeyboardOrdering);
        }

        #region Key event
        /// <summary>
        /// Key presses are ignored while an input control has focus. A press rejected by LimitClick
        /// is marked handled and dropped. The searched code must pass IsTextBadCode, which also
        /// supplies the code used for orders. Each config type is then checked in turn with
        /// independent ifs, and every match sets e.Handled.
        /// </summary>
        public void ExecuteKeyBoardOrder(KeyboardConfig config, KeyEventArgs e)
        {
            if (KeyBoardControlPublicMethod.IsInputControl())
            {
                return;
            }

            if (_keyBoardOrderExecute.LimitClick(e.Timestamp, 100))
            {
                e.Handled = true;
                return;
            }

            if (!KeyBoardControlPublicMethod.IsTextBadCode(_searchBox, out Code_F code))
            {
                return;
            }

            // The three lot-editing configs change only the lots box and place no order.
            if (config is HandPlusOrReduce)
            {
                KeyBoardControlPublicMethod.ExecuteHandPlusOrReduce(tbHand, config as HandPlusOrReduce, _brokerAccount);
                e.Handled = true;
            }
            if (config is SpecifiedQuantity)
            {                
                KeyBoardControlPublicMethod.ExecuteSpecifiedQuantity(tbHand, config as SpecifiedQuantity, _brokerAccount);
                e.Handled = true;
            }
            if (config is PlusOrReduceMultiple)
            {
                KeyBoardControlPublicMethod.ExecutePlusOrReduceMultiple(tbHand, config as PlusOrReduceMultiple, _brokerAccount);
                e.Handled = true;
            }
            // The buy and sell limit branches can show a tip, depending on the user's settings,
            // before placing the order with the lots box, the order operator, the resolved code
            // and the current account.
            if (config is Purchaselimit)
            {
                if (KeyBoardTradeManager.KeyBoardOrderKeys.IsShowKeyboardTips)
                {
                    Privotec.CompositeControl.MessageTip.SetSuccess("限价买入 - 键盘下单",Flight.Base.CompanyCollection.GetBrokerAccountName(_brokerAccount));
                }
                KeyBoardControlPublicMethod.ExecutePurchaselimit(tbHand, _keyBoardOrderExecute, config as Purchaselimit, code, _brokerAccount);
                e.Handled = true;
            }
            if (config is SellLimit)
            {
                if (KeyBoardTradeManager.KeyBoardOrderKeys.IsShowKeyboardTips)
                {
                    Privotec.CompositeControl.MessageTip.SetSuccess("限价卖出 - 键盘下单",Flight.Base.CompanyCollection.GetBrokerAccountName(_brokerAccount));
                }
                KeyBoardControlPublicMethod.ExecuteSellLimit(tbHand, _keyBoardOrderExecute, config as SellLimit, code, _brokerAccount);
                e.Handled = true;
            }
            if (config is OtherTradeBoardKey)
            {
                KeyBoardControlPublicMethod.ExecuteOtherTradeBoardKey(_keyBoardOrderExecute, config as OtherTradeBoardKey, code, _brokerAccount);
                e.Handled = true; 
            }
        }
        #endregion

        #region IDisposable Support
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Undoes the constructor's MainTraderChanged subscription; the other event handlers
            // are removed through RemoveEvent when the control is hidden.
            Jalsavan.Sdk.AppService.GetService<ITradeCallerManagerService>().MainTraderChanged -= TradeCallerManager_MainTraderChanged;
            _searchBox?.Dispose();
            mainTradeAccountSelectControl?.Dispose();           
        }
        #endregion
    }
}
