/*
 * Builds and submits a futures reposition order: it closes a speculative futures position in one
 * contract and opens the same volume in another. The constructor starts Init. Init loads the
 * selected account's speculative futures positions into cbContract, fills the reposition-type
 * combo, restores the saved hedge and instruction selections and sets the input ranges.
 * SetPositionSelect awaits the same task before it selects a position. Contract, hand-count and
 * target-contract changes run UpdateMaxHand, UpdateText and CalcuatedSpread, which keep the
 * available volume, summary lines and suggested spread in step. Clicking the submit border turns
 * the controls into a RepositionOrderInfo through GetRePositionInfoByControl and sends it to
 * IRepositionOrderOpService; many of the other handlers only send CbasCenter events.
 */
using Flight.API;
using Flight.Base;
using Flight.BusinessModule;
using Flight.Quote;
using Flight.Sdk;
using Privotec.CompositeControl;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Privotec.Sdk;
using Privotec.UI;
using Privotec.UI.Controls;
using Privotec.UI.StandardWindows;
using Privotec.Util;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Jalsavan.Sdk;

namespace Flight.Product
{
    public partial class CreateRepositionWindow : TradeWindow
    {
        /// <summary>
        /// Speculative futures positions of the selected account, refilled by BindingContactCombox.
        /// The combo items are built in this list's order, so a list index is also a cbContract
        /// index, and SetPositionSelect relies on that.
        /// </summary>
        private List<PositionInfo> _posList = new List<PositionInfo>();

        /// <summary>
        /// Watermark TextBlock taken from the date picker's template once the window is visible. It
        /// stays null until then, so every use checks for null first.
        /// </summary>
        private TextBlock txtDateWater;
        /// <summary>
        /// Hint popup under the settings icon. It is non-null only while shown, because
        /// ClosePopTips sets it back to null.
        /// </summary>
        private NonTopmostPopup _tipSettingPop;
        /// <summary>
        /// The four reposition types in combo order. Item 0 (FixedTime) is the only one
        /// cbRePosition_SelectionChanged accepts when ActivityManager.IsSupportReposition is false.
        /// </summary>
        private List<RePosition> _rePositions = new List<RePosition>();
        /// <summary>
        /// Type last applied by cbRePosition_SelectionChanged. It is compared with the next
        /// selection to clear the "next main contract" placeholder, and cbContract_SelectionChanged
        /// reads it to decide whether the open instruction follows the held contract.
        /// </summary>
        private RepositionConditionType _currentRepositionConditionType;
        /// <summary>
        /// Available volume of the selected position (Position minus Frozen), set by UpdateMaxHand.
        /// HandTextChanged caps typed hands at this value, and 0 turns the cap off.
        /// </summary>
        private int _maxHand = 0;
        /// <summary>
        /// Task of the Init call started in the constructor. SetPositionSelect awaits it so that
        /// _posList and cbContract are filled before it picks an index.
        /// </summary>
        private Task _initTask;
        /// <summary>
        /// Init is started after InitializeComponent because it uses the named controls. It runs
        /// synchronously up to its first await, and the constructor keeps the task instead of
        /// awaiting it.
        /// </summary>
        public CreateRepositionWindow()
            : base(false)
        {
            // The main window owns this window, so CenterOwner places it over the main window.
            Owner = Application.Current.MainWindow;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            HideCaptionBar();
            InitializeComponent();
            // BindingContactCombox inside Init awaits the position request, so the rest of Init
            // may finish before or after Loaded.
            _initTask = Init();
            Loaded += CreateRepositionWindow_Loaded;
            // Removed again in CreateRepositionWindow_Closed, so the service does not keep calling
            // into a closed window.
            AppService.GetService<ITradeCallerManagerService>().MainTraderChanged += TradeCallerManager_MainTraderChanged;
            Closed += CreateRepositionWindow_Closed;
            securitySearch.CodeChanged += SecuritySearch_CodeChanged;
        }

        /// <summary>
        /// The hand and combo handlers are attached here instead of in the constructor. Selection
        /// changes made before Loaded send no CbasCenter events; if Init finishes after Loaded, its
        /// restored selections do raise them.
        /// </summary>
        private void CreateRepositionWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this.tbHand.TextChanged += HandTextChanged;
            tradingInstructionsBoxClose.SelectionChanged += TradingInstructionsBoxClose_SelectionChanged;
            tradingInstructionsBoxOpen.SelectionChanged += TradingInstructionsBoxOpen_SelectionChanged;
            insureCombox.SelectionChanged += InsureCombox_SelectionChanged;
            // Instruction limits are applied here and again at the end of Init, because Init's
            // saved selections may land after Loaded.
            SetInstruction(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount());
            // gridLock covers the form when the condition service reports no reposition support
            // for the main broker account. TradeCallerManager_MainTraderChanged repeats the same
            // test when the account changes.
            if (AppService.GetService<IConditionSwitchService>().SupportReposition(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount()))
            {
                this.gridLock.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.gridLock.Visibility = Visibility.Visible;
            }
        }

        private void InsureCombox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index 0 is reported with the speculation label and any other index with the hedge
            // label.
            CbasCenter.SendCbas(56, FKeyInput.Mouse, FMouseInput.utc, new string[] { "期货交易", "移仓助手", "设置投机套保", insureCombox.SelectedIndex == 0 ? "投机" : "套保" });
        }

        private void TradingInstructionsBoxOpen_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // GetInstructions turns the index into the label sent with the event.
            CbasCenter.SendCbas(55, FKeyInput.Mouse, FMouseInput.utc, new string[] { "期货交易", "移仓助手", "设置新合约指令", GetInstructions(tradingInstructionsBoxOpen.SelectedIndex) });
        }

        private void TradingInstructionsBoxClose_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The close combo uses the same index-to-label mapping as the open combo.
            CbasCenter.SendCbas(54, FKeyInput.Mouse, FMouseInput.utc, new string[] { "期货交易", "移仓助手", "设置原合约指令", GetInstructions(tradingInstructionsBoxClose.SelectedIndex) });
        }

        /// <summary>
        /// Maps an instruction combo index to its label: 0 gives "GFD", 1 gives "FOK", and any
        /// other value gives "FAK", including -1 when nothing is selected. The same indexes are
        /// toggled by SetFokIsEnable (1) and SetFakIsEnable (2).
        /// </summary>
        private string GetInstructions(int index)
        {
            if (index == 0)
            {
                return "GFD";
            }
            else if (index == 1)
            {
                return "FOK";
            }
            else
            {
                return "FAK";
            }
        }

        /// <summary>
        /// A new target contract changes the summary line, the suggested spread and which open
        /// instructions are allowed, because the GFEX limit depends on the target's exchange.
        /// </summary>
        private void SecuritySearch_CodeChanged(Code_F code)
        {
            UpdateText();
            CalcuatedSpread();
            SetOpenInstruction(code);
            CbasCenter.SendCbas(57, FKeyInput.Mouse, FMouseInput.utc, new string[] { "期货交易", "移仓助手", "设置新合约" });
        }


        private void CreateRepositionWindow_Closed(object sender, EventArgs e)
        {
            // ClosePopTips runs first because closing a visible hint also records it as seen.
            ClosePopTips();
            // Stores the current combo indexes so that SetLastControlStatus restores them the next
            // time the window opens.
            SaveLastControlStatus();
            AppService.GetService<ITradeCallerManagerService>().MainTraderChanged -= TradeCallerManager_MainTraderChanged;
        }

        /// <summary>
        /// The work is queued on the window's dispatcher so that controls are touched on the UI
        /// thread, whichever thread raises the event.
        /// </summary>
        private void TradeCallerManager_MainTraderChanged(BrokerAccount brokerAccount)
        {
            Dispatcher.BeginInvoke(() =>
            {
                if (AppService.GetService<IConditionSwitchService>().SupportReposition(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount()))
                {
                    this.gridLock.Visibility = Visibility.Collapsed;
                }
                else
                {
                    this.gridLock.Visibility = Visibility.Visible;
                }
                // Reloads positions for mainTradeAccountSelectControl.SelectedAccount. Its task is
                // not awaited, so SetInstruction below runs before the new positions arrive.
                BindingContactCombox();
                // Uses the account passed with the event rather than reading the main account
                // again.
                SetInstruction(brokerAccount);
            });
        }

        /// <summary>
        /// For a non-null account that CompanyCollection.IsMoNi accepts, both instruction combos
        /// are set to index 0 and their items 1 and 2 are disabled. For any other account,
        /// including null, those items are enabled again. The GFEX limit is applied separately by
        /// SetOpenInstruction and SetCloseInstruction when a contract is chosen.
        /// </summary>
        private void SetInstruction(BrokerAccount brokerAccount)
        {
            if (brokerAccount != null && CompanyCollection.IsMoNi(brokerAccount))
            {
                tradingInstructionsBoxClose.SelectedIndex = 0;
                tradingInstructionsBoxOpen.SelectedIndex = 0;
                SetFokIsEnable(tradingInstructionsBoxClose, false);
                SetFakIsEnable(tradingInstructionsBoxClose, false);
                SetFokIsEnable(tradingInstructionsBoxOpen, false);
                SetFakIsEnable(tradingInstructionsBoxOpen, false);
            }
            else
            {
                SetFokIsEnable(tradingInstructionsBoxClose, true);
                SetFakIsEnable(tradingInstructionsBoxClose, true);
                SetFokIsEnable(tradingInstructionsBoxOpen, true);
                SetFakIsEnable(tradingInstructionsBoxOpen, true);
            }
        }


        /// <summary>
        /// The red dot on the settings icon is shown while the order service returns at least one
        /// valid order for the selected account. Hidden, unlike Collapsed, keeps its layout space.
        /// </summary>
        private void SetShowRedTipsStatus()
        {
            if (AppService.GetService<IRepositionOrderOpService>().GetValidOrderyBrokerAccount(mainTradeAccountSelectControl.SelectedAccount).Count > 0)
            {
                this.redPoint.Visibility = Visibility.Visible;
            }
            else
            {
                this.redPoint.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// The steps run in order. Positions are awaited first; then insureCombox item 1 is
        /// disabled; then the type list is bound, which selects FixedTime; then the saved indexes
        /// are restored. SetInstruction runs after the restore so that the IsMoNi limit overrides a
        /// restored FOK or FAK.
        /// </summary>
        private async Task Init()
        {
            await BindingContactCombox();
            // Disables insureCombox item 1, so only item 0 can be picked from the list.
            SetGISIsEnable(false);
            BindingRePositionTyeCombox();
            SetLastControlStatus();
            SetInstruction(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount());
            securitySearch.SetWarterText("请选择移仓后合约");
            // The start time defaults to zero hours, minutes and seconds. It is sent only when
            // cbtime is checked.
            this.timeSpanPicker.TimeSpan = new TimeSpan(0, 0, 0);
            this.txtVolumeLimit.SupportNegative = false;
            this.txtVolumeLimit.Text = "1";
            this.txtOrderInterval.Text = "1";
            this.txtOrderInterval.SupportNegative = false;
            // Volume limit and order interval accept 1 to 999999999. The fixed spread also accepts
            // negatives, because the target can trade below the held contract.
            this.txtVolumeLimit.SetMinAndMaxValue(1, 999999999);
            this.txtOrderInterval.SetMinAndMaxValue(1, 999999999);
            this.txtFixedPriceSpread.SetMinAndMaxValue(-999999999, 999999999);
        }

        /// <summary>
        /// Enables or disables insureCombox item 1 and greys it with brush C3 when disabled (C2
        /// when enabled). SetFokIsEnable and SetFakIsEnable style their items the same way.
        /// </summary>
        public void SetGISIsEnable(bool isEnable)
        {
            var item = insureCombox.Items[1] as ComboBoxItem;
            item.IsEnabled = isEnable;
            if (isEnable)
            {
                item.SetForegroundKey(Privotec.UI.BrushKeys.C2);
            }
            else
            {
                item.SetForegroundKey(Privotec.UI.BrushKeys.C3);
            }
        }

        /// <summary>
        /// Limits the start-date picker for the held contract. Dates from today up to the last day
        /// of the month before the contract's last trade month can be picked, and the picker's
        /// selection is cleared.
        /// </summary>
        private void SetTimeSpanRange(string futrueSymbol)
        {
            datePicker.BlackoutDates.Clear();
            // Clearing the date raises datePicker_SelectedDateChanged, which shows the watermark
            // again.
            datePicker.SelectedDate = null;
            // The calendar display starts at the first day of the current month, so the earlier
            // days of this month are shown but blacked out.
            DateTime firstDayOfMonth = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
            // Blacks out every day up to yesterday, so no past start date can be chosen.
            datePicker.BlackoutDates.Add(new System.Windows.Controls.CalendarDateRange(DateTime.MinValue, System.DateTime.Now.AddDays(-1)));
            datePicker.DisplayDateStart = firstDayOfMonth;
            FutureTradeContract contract = QuerySupport.GetFuturesContractExpiredate(futrueSymbol);
            // If the contract is unknown or LastTradeDay does not parse exactly as yyyyMMdd, no
            // upper bound is set and only past days are blocked.
            if (contract != null && DateTime.TryParseExact(contract.LastTradeDay, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var dt))
            {
                // Subtracting the day number gives the last day of the previous month. For
                // example, a last trade day on the 15th minus 15 days lands on the final day of
                // the month before.
                var res = dt.AddDays(-dt.Day);
                // Everything from the first day of the last trade month onward is blacked out,
                // matching the display end set below.
                datePicker.BlackoutDates.Add(new System.Windows.Controls.CalendarDateRange(res.AddDays(1), DateTime.MaxValue));
                datePicker.DisplayDateEnd = res;
            }
        }

        /// <summary>
        /// Sets which instructions the open combo allows. For an IsMoNi main account only index 0
        /// is allowed and the method returns early. Otherwise all items are enabled, and for a GFEX
        /// contract FOK (index 1) is disabled and a selected FOK becomes GFD. A null code leaves
        /// all three enabled.
        /// </summary>
        private void SetOpenInstruction(Code_F code)
        {
            if (AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount() != null && CompanyCollection.IsMoNi(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount()))
            {
                tradingInstructionsBoxOpen.SelectedIndex = 0;
                SetFokIsEnable(tradingInstructionsBoxOpen, false);
                SetFakIsEnable(tradingInstructionsBoxOpen, false);
                return;
            }
            SetFokIsEnable(tradingInstructionsBoxOpen, true);
            SetFakIsEnable(tradingInstructionsBoxOpen, true);
            if (code != null && code.Exchange == Exchange_F.GFEX)
            {
                SetFokIsEnable(tradingInstructionsBoxOpen, false);
                if (tradingInstructionsBoxOpen.SelectedIndex == 1)
                {
                    // Moves off the now-disabled FOK so that a disabled instruction cannot stay
                    // selected.
                    tradingInstructionsBoxOpen.SelectedIndex = 0;
                }
            }
            else
            {
                SetFokIsEnable(tradingInstructionsBoxOpen, true);
            }
        }

        /// <summary>
        /// Same rules as SetOpenInstruction, applied to the close combo for the held contract,
        /// which cbContract_SelectionChanged passes in.
        /// </summary>
        private void SetCloseInstruction(Code_F code)
        {
            if (AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount() != null && CompanyCollection.IsMoNi(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount()))
            {
                tradingInstructionsBoxClose.SelectedIndex = 0;
                SetFokIsEnable(tradingInstructionsBoxClose, false);
                SetFakIsEnable(tradingInstructionsBoxClose, false);
                return;
            }
            SetFokIsEnable(tradingInstructionsBoxClose, true);
            SetFakIsEnable(tradingInstructionsBoxClose, true);
            if (code != null && code.Exchange == Exchange_F.GFEX)
            {
                SetFokIsEnable(tradingInstructionsBoxClose, false);
                if (tradingInstructionsBoxClose.SelectedIndex == 1)
                {
                    tradingInstructionsBoxClose.SelectedIndex = 0;
                }
            }
            else
            {
                SetFokIsEnable(tradingInstructionsBoxClose, true);
            }
        }

        /// <summary>
        /// Item 1 is the FOK entry, matching GetInstructions. If that item is not a ComboBoxItem,
        /// the cast gives null and nothing changes. A disabled item is greyed with brush C3.
        /// </summary>
        public void SetFokIsEnable(ComboBox comboBox, bool isEnable)
        {
            ComboBoxItem item = comboBox.Items[1] as ComboBoxItem;
            if (item != null)
            {
                item.IsEnabled = isEnable;
                if (isEnable)
                {
                    item.SetForegroundKey(BrushKeys.C2);
                }
                else
                {
                    item.SetForegroundKey(BrushKeys.C3);
                }
            }
        }
        /// <summary>
        /// Item 2 is the FAK entry, matching GetInstructions. It follows the same null and colour
        /// rules as SetFokIsEnable.
        /// </summary>
        public void SetFakIsEnable(ComboBox comboBox, bool isEnable)
        {
            ComboBoxItem item = comboBox.Items[2] as ComboBoxItem;
            if (item != null)
            {
                item.IsEnabled = isEnable;
                if (isEnable)
                {
                    item.SetForegroundKey(BrushKeys.C2);
                }
                else
                {
                    item.SetForegroundKey(BrushKeys.C3);
                }
            }
        }

        /// <summary>
        /// Restores the indexes saved by SaveLastControlStatus from the account config whose Id is
        /// "0"; without that config the defaults stay. The stored strings are SelectedIndex values,
        /// so "-1" restores no selection. Convert.ToInt16 gives 0 for a null string and throws on
        /// non-numeric text.
        /// </summary>
        private void SetLastControlStatus()
        {
            AccountConfig config = AppService.ConfigAccessor.Get<TradePersonConfig>().Accounts.Where(r => r.Id == "0").FirstOrDefault();
            if (config == null)
            {
                return;
            }
            string insure = config.RepositionOrderInsure;
            string open = config.RepositionOrderOpenInstructions;
            string close = config.RepositionOrderCloseInstructions;
            insureCombox.SelectedIndex = Convert.ToInt16(insure);
            tradingInstructionsBoxClose.SelectedIndex = Convert.ToInt16(close);
            tradingInstructionsBoxOpen.SelectedIndex = Convert.ToInt16(open);
        }

        /// <summary>
        /// Writes the three indexes as strings into the account config whose Id is "0", then stores
        /// the whole TradePersonConfig. Nothing is saved when that account config is missing.
        /// </summary>
        private void SaveLastControlStatus()
        {
            TradePersonConfig tradePersonConfig = AppService.ConfigAccessor.Get<TradePersonConfig>();
            var config = tradePersonConfig.Accounts.Where(r => r.Id == "0").FirstOrDefault();
            if (config != null)
            {
                config.RepositionOrderInsure = insureCombox.SelectedIndex.ToString();
                config.RepositionOrderOpenInstructions = tradingInstructionsBoxOpen.SelectedIndex.ToString();
                config.RepositionOrderCloseInstructions = tradingInstructionsBoxClose.SelectedIndex.ToString();
                AppService.ConfigAccessor.Set(tradePersonConfig);
            }
        }

        /// <summary>
        /// Fills the type combo. FixedTime never shows the pay marker, and the other three show it
        /// while ActivityManager.IsSupportReposition is false. The list order matters, because
        /// cbRePosition_SelectionChanged treats _rePositions[0] as the free choice.
        /// </summary>
        private void BindingRePositionTyeCombox()
        {
            _rePositions.Add(new RePosition()
            {
                RepositionConditionType = RepositionConditionType.FixedTime,
                RePositionName = RepositionConditionType.FixedTime.GetEnumDescription(),
                IsShowPay = false
            });
            _rePositions.Add(new RePosition()
            {
                RepositionConditionType = RepositionConditionType.StartUpDelay,
                RePositionName = RepositionConditionType.StartUpDelay.GetEnumDescription(),
                IsShowPay = !ActivityManager.IsSupportReposition
            });
            _rePositions.Add(new RePosition()
            {
                RepositionConditionType = RepositionConditionType.FollowMainContract,
                RePositionName = RepositionConditionType.FollowMainContract.GetEnumDescription(),
                IsShowPay = !ActivityManager.IsSupportReposition
            });
            _rePositions.Add(new RePosition()
            {
                RepositionConditionType = RepositionConditionType.FollowMainOther,
                RePositionName = RepositionConditionType.FollowMainOther.GetEnumDescription(),
                IsShowPay = !ActivityManager.IsSupportReposition
            });
            if (_rePositions.Count > 0)
            {
                cbRePosition.ItemsSource = _rePositions;
                // Selecting index 0 makes FixedTime the starting type.
                cbRePosition.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Rebuilds cbContract from the selected account's positions, keeping only futures with the
        /// speculation hedge flag. The ItemsSource is cleared first, so an account without such
        /// positions ends with an empty combo. After a rebuild no item is selected, so the user or
        /// SetPositionSelect must choose one.
        /// </summary>
        private async Task BindingContactCombox()
        {
            cbContract.ItemsSource = null;
            _posList = await AppService.TradeDataCenter.GetAndRequestPositionInfos(mainTradeAccountSelectControl.SelectedAccount);
            // A null reply stays null through the conditional call and leads to the early return
            // below.
            _posList = _posList?.FindAll(o => o.ProductClass == ProductClass.Futures && o.HedgeFlag == HedgeFlag.Speculation);
            List<PositionContract> Contracts = new List<PositionContract>();
            if (_posList == null || _posList.Count == 0)
            {
                return;
            }
            foreach (PositionInfo pos in _posList)
            {
                if (pos.ProductClass == ProductClass.Futures)
                {
                    Code_F code = new Code_F(pos.Symbol);
                    // The contract name is resolved with Code_F.GetChineseName, and the side flags
                    // are copied so the item template can show direction.
                    Contracts.Add(new PositionContract()
                    {
                        CodeName = code.GetChineseName(),
                        Code = pos.Symbol,
                        IsHedge = pos.HedgeFlag == HedgeFlag.Hedge,
                        HedgeFlag = pos.HedgeFlag,
                        PosSide = pos.PosSide,
                        IsLong = pos.PosSide == PosSide.Long,
                        IsShort = pos.PosSide == PosSide.Short,
                    });
                }
            }
            if (Contracts.Count > 0)
            {
                cbContract.ItemsSource = Contracts;
            }
            // Clears the selection, which raises cbContract_SelectionChanged and empties the hand
            // fields.
            cbContract.SelectedIndex = -1;
        }

        /// <summary>
        /// Selects the combo item that matches a position given by the caller, after Init has
        /// loaded the positions. The match uses symbol, hedge flag and side. A position that was
        /// filtered out, such as a hedge position, gives -1 and clears the selection.
        /// </summary>
        public async Task SetPositionSelect(PositionInfo posInfo)
        {
            await _initTask;
            int index = _posList.FindIndex(o => o.Symbol == posInfo.Symbol && o.HedgeFlag == posInfo.HedgeFlag && o.PosSide == posInfo.PosSide);
            cbContract.SelectedIndex = index;
        }

        private void iconClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Opening strategy management also hides the red dot and closes the hint, which marks the
        /// hint as seen.
        /// </summary>
        private void iconSettings_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.redPoint.Visibility = Visibility.Collapsed;
            ClosePopTips();
            AppService.GetService<ITradeEntryService>().ShowStrategyManagementWindow(TabPage.StrategyManagement);
        }

        /// <summary>
        /// The window can be dragged from this panel except when the press starts on an icon, so
        /// the icon clicks still reach their handlers. DragMove works only while the left button is
        /// down, hence the button check.
        /// </summary>
        private void DockPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (Mouse.LeftButton == MouseButtonState.Pressed && !(e.Source is PrivotecIcon))
            {
                DragMove();
            }
        }

        /// <summary>
        /// Validates the form and fills repositionOrderInfo. At the first failing check it shows a
        /// warning and returns false, leaving the object partly filled. The checks run in this
        /// order: held contract, hand count, type, target contract (or the main-contract rule),
        /// volume limit, the fields of each type, and finally two confirmations about order
        /// chasing.
        /// </summary>
        private bool GetRePositionInfoByControl(out RepositionOrderInfo repositionOrderInfo)
        {
            repositionOrderInfo = new RepositionOrderInfo();
            var position = this.cbContract.SelectedItem as PositionContract;
            Code_F goodsNameBasedOriginalDetails = null;
            if (position != null)
            {
                goodsNameBasedOriginalDetails = new Code_F(position.Code);
                repositionOrderInfo.InstrumentIdClose = position.Code;
                repositionOrderInfo.HedgeFlagClose = position.HedgeFlag;
                repositionOrderInfo.ProductClass = goodsNameBasedOriginalDetails.ProductClass;
                repositionOrderInfo.ExchangeClose = goodsNameBasedOriginalDetails.Exchange;
                // Closing a long position sells and closing a short position buys.
                repositionOrderInfo.OrderSide = position.PosSide == PosSide.Long ? OrderSide.Sell : OrderSide.Buy;
                repositionOrderInfo.IsFirstDay = SettingHelpers.GetIsFirstToday(goodsNameBasedOriginalDetails);
                // The chase interval comes from the trade settings for the held contract's product
                // class.
                repositionOrderInfo.OrderChaseInterval = AppService.GetService<IConfigAccessor>().GetTradeSettingProperty<int>(s => s.FollowPriceTriggeringConditions, goodsNameBasedOriginalDetails.ProductClass);
            }
            else
            {
                MessageTipWindowShow.GlobalTipShow("原合约不能为空", strIcon: "GeometryGroup.Warning");
                return false;
            }
            if (!string.IsNullOrEmpty(tbHand.Text))
            {
                // tbHand must hold an integer here. Convert.ToInt32 throws on other text, unlike
                // the TryParse helpers used further down.
                repositionOrderInfo.VolumeTotalOriginal = Convert.ToInt32(tbHand.Text);
            }
            else
            {
                MessageTipWindowShow.GlobalTipShow("移仓手数不能为空", strIcon: "GeometryGroup.Warning");
                return false;
            }
            // The combo indexes are turned into order commands and a hedge flag by
            // SmartTradeControlHelper.
            repositionOrderInfo.OrderCommandClose = SmartTradeControlHelper.GetOrderCommand(this.tradingInstructionsBoxClose.SelectedIndex);
            repositionOrderInfo.OrderCommandOpen = SmartTradeControlHelper.GetOrderCommand(this.tradingInstructionsBoxOpen.SelectedIndex);
            repositionOrderInfo.HedgeFlagOpen = SmartTradeControlHelper.GetHedgeFlag(this.insureCombox.SelectedIndex);
            repositionOrderInfo.OrderType = OrderType.LMT;
            RePosition repostion = cbRePosition.SelectedItem as RePosition;
            if (repostion == null)
            {
                MessageTipWindowShow.GlobalTipShow("移仓类型不能为空", strIcon: "GeometryGroup.Warning");
                return false;
            }


            // A target contract is required for every type except FollowMainContract. For
            // FollowMainContract the search box is ignored and InstrumentIdOpen stays unset.
            if (!string.IsNullOrEmpty(securitySearch.ContractCode) && repostion.RepositionConditionType != RepositionConditionType.FollowMainContract)
            {
                var openCode = new Code_F(securitySearch.ContractCode);
                repositionOrderInfo.InstrumentIdOpen = securitySearch.ContractCode;
                repositionOrderInfo.ExchangeOpen = openCode.Exchange;
                // Exact string comparison, so the target code must differ from the held code as
                // written.
                if (repositionOrderInfo.InstrumentIdOpen == repositionOrderInfo.InstrumentIdClose)
                {
                    MessageTipWindowShow.GlobalTipShow("新合约不可与原合约相同", strIcon: "GeometryGroup.Warning");
                    return false;
                }
                // The dialog is shown only for inactive targets because of the short-circuit. Any
                // answer other than OK aborts.
                if (QuerySupport.IsInactive(openCode.InstrumentId) && DialogWindowShow.Show("新合约为不活跃合约，可能无法完成移仓，确认执行移仓操作？", "移仓风险提示", "确认移仓", "取消") != StandardDialogResult.OK)
                {
                    return false;
                }
            }
            else
            {
                if (repostion.RepositionConditionType != RepositionConditionType.FollowMainContract)
                {
                    MessageTipWindowShow.GlobalTipShow("新合约不能为空", strIcon: "GeometryGroup.Warning");
                    return false;
                }
                else
                {
                    // For FollowMainContract the open exchange is the held contract's exchange,
                    // and the held contract must currently be the main contract.
                    repositionOrderInfo.ExchangeOpen = goodsNameBasedOriginalDetails.Exchange;
                    if (!QuerySupport.IsMainContract(goodsNameBasedOriginalDetails))
                    {
                        MessageTipWindowShow.GlobalTipShow("原合约为非主力合约，不支持跟随主力移仓", strIcon: "GeometryGroup.Warning");
                        return false;
                    }
                }

            }
            // An indeterminate check box leaves SpecifyStarttime unset. Unchecked sends an empty
            // string. Checked sends the picker time as hhmmss; for example, half past nine gives
            // "093000".
            if (cbtime.IsChecked.HasValue)
            {
                repositionOrderInfo.SpecifyStarttime = cbtime.IsChecked.Value ? this.timeSpanPicker.TimeSpan.ToString("hhmmss") : String.Empty;
            }
            // Empty or non-numeric chase fields become 0. The two confirmations at the end depend
            // on that.
            repositionOrderInfo.OrderChasePoints = GetNotNullIntValue(this.tbOrderChasePoints.Text);
            repositionOrderInfo.OrderChaseCountLimit = GetNotNullIntValue(this.tbOrderChaseCountLimit.Text);
            repositionOrderInfo.RepositionConditionType = repostion.RepositionConditionType;
            // Checked before the switch because all four types send a volume limit.
            if (string.IsNullOrEmpty(this.txtVolumeLimit.Text))
            {
                MessageTipWindowShow.GlobalTipShow("单笔手数上限不能为空", strIcon: "GeometryGroup.Warning");
                return false;
            }
            switch (repostion.RepositionConditionType)
            {
                case RepositionConditionType.FixedTime:
                    // FixedTime needs a non-zero order interval. Empty text, "0" and non-numeric
                    // text all parse to 0 and are rejected.
                    repositionOrderInfo.RepositionType = RepositionType.Reissue;
                    repositionOrderInfo.OrderInterval = GetNotNullIntValue(this.txtOrderInterval.Text);
                    if (repositionOrderInfo.OrderInterval == 0)
                    {
                        MessageTipWindowShow.GlobalTipShow("委托间隔不能为空", strIcon: "GeometryGroup.Warning");
                        return false;
                    }
                    repositionOrderInfo.VolumeLimit = GetNotNullIntValue(this.txtVolumeLimit.Text);
                    break;
                case RepositionConditionType.StartUpDelay:
                    repositionOrderInfo.RepositionType = RepositionType.Restrict;
                    // Without a selected date the formatted value is null, so the check fails.
                    if (string.IsNullOrEmpty(this.datePicker.SelectedDate?.ToString("yyyyMMdd")))
                    {
                        MessageTipWindowShow.GlobalTipShow("移仓日期不能为空", strIcon: "GeometryGroup.Warning");
                        return false;
                    }
                    repositionOrderInfo.SpecifyStartDate = this.datePicker.SelectedDate?.ToString("yyyyMMdd");
                    if (string.IsNullOrEmpty(this.txtFixedPriceSpread.Text))
                    {
                        MessageTipWindowShow.GlobalTipShow("固定价差不能为空", strIcon: "GeometryGroup.Warning");
                        return false;
                    }
                    repositionOrderInfo.FixedPriceSpread = GetNotNullDoubleValue(this.txtFixedPriceSpread.Text);
                    repositionOrderInfo.VolumeLimit = GetNotNullIntValue(this.txtVolumeLimit.Text);
                    break;
                case RepositionConditionType.FollowMainContract:
                    repositionOrderInfo.RepositionType = RepositionType.Restrict;
                    if (string.IsNullOrEmpty(this.txtFixedPriceSpread.Text))
                    {
                        MessageTipWindowShow.GlobalTipShow("固定价差不能为空", strIcon: "GeometryGroup.Warning");
                        return false;
                    }
                    repositionOrderInfo.FixedPriceSpread = GetNotNullDoubleValue(this.txtFixedPriceSpread.Text);
                    repositionOrderInfo.VolumeLimit = GetNotNullIntValue(this.txtVolumeLimit.Text);
                    break;
                case RepositionConditionType.FollowMainOther:
                    // FollowMainOther is sent with the FixedTime condition and the Restrict type.
                    // After this line only the combo selection still shows it was FollowMainOther,
                    // and Border_MouseDown reads the rewritten value.
                    repositionOrderInfo.RepositionConditionType = RepositionConditionType.FixedTime;
                    repositionOrderInfo.RepositionType = RepositionType.Restrict;
                    if (string.IsNullOrEmpty(this.txtFixedPriceSpread.Text))
                    {
                        MessageTipWindowShow.GlobalTipShow("固定价差不能为空", strIcon: "GeometryGroup.Warning");
                        return false;
                    }
                    repositionOrderInfo.FixedPriceSpread = GetNotNullDoubleValue(this.txtFixedPriceSpread.Text);
                    repositionOrderInfo.VolumeLimit = GetNotNullIntValue(this.txtVolumeLimit.Text);
                    break;
                default:
                    break;
            }


            // Zero chase points with a non-zero chase count means chasing re-sends at the same
            // price, so the user must confirm.
            if (repositionOrderInfo.OrderChasePoints == 0 && repositionOrderInfo.OrderChaseCountLimit != 0)
            {
                if (DialogWindowShow.Show("追单点数为0，追单时将按照原价去委托，是否继续进行移仓？", "移仓风险提示", "确认移仓", "取消") != StandardDialogResult.OK)
                {
                    return false;
                }
            }

            // A zero chase count with non-zero points means no chasing takes place, so the user
            // must confirm. When both are zero, neither prompt is shown.
            if (repositionOrderInfo.OrderChaseCountLimit == 0 && repositionOrderInfo.OrderChasePoints != 0)
            {
                if (DialogWindowShow.Show("追单次数为0，将不会进行追单，是否继续进行移仓？", "移仓风险提示", "确认移仓", "取消") != StandardDialogResult.OK)
                {
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// Parses with the current culture and returns 0 when parsing fails. For example, "" gives
        /// 0 and "-2.5" gives -2.5.
        /// </summary>
        private double GetNotNullDoubleValue(string text)
        {
            double result = 0;
            if (Double.TryParse(text, out result))
            {
                return result;
            }

            return 0;
        }

        /// <summary>
        /// TryParse sets result to 0 on failure, so both return paths give 0 for bad text. For
        /// example, "12" gives 12 and "1.5" gives 0.
        /// </summary>
        private int GetNotNullIntValue(string text)
        {
            int result = 0;
            if (int.TryParse(text, out result))
            {
                return result;
            }
            return result;
        }

        /// <summary>
        /// UpdateMaxHand runs first so that tbHand already holds the full available volume when
        /// UpdateText builds the summary. The volume limit goes back to 1 and the date label loses
        /// its day count for the new contract.
        /// </summary>
        private void cbContract_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateMaxHand();
            UpdateText();
            CalcuatedSpread();
            this.txtVolumeLimit.Text = "1";
            this.tbDate.Text = "移仓日期";
            var position = this.cbContract.SelectedItem as PositionContract;
            if (position != null)
            {
                // Resets the allowed date range for the held contract's last trade day and clears
                // any chosen date.
                SetTimeSpanRange(position.Code);
                SetCloseInstruction(new Code_F(position.Code));
                if (_currentRepositionConditionType == RepositionConditionType.FollowMainContract)
                {
                    // With FollowMainContract the target shares the held contract's exchange, so
                    // the held code decides the open instructions.
                    SetOpenInstruction(new Code_F(position.Code));
                }
            }
        }

        /// <summary>
        /// Suggests a fixed spread between the target and the held contract. The box is cleared
        /// first, so it stays empty until both contracts are known. Here openCode holds the held
        /// contract and closeCode the search target. The step for the spread box comes from
        /// MathHelper.CalculateGCD of the two contracts' price steps.
        /// </summary>
        private async Task CalcuatedSpread()
        {
            txtFixedPriceSpread.Text = string.Empty;
            Code_F openCode = null;
            Code_F closeCode = null;
            double openPriceChangeOffset = double.NaN;
            double closePriceChangeOffset = double.NaN;
            var position = this.cbContract.SelectedItem as PositionContract;
            if (position == null)
            {
                return;
            }
            openCode = new Code_F(position.Code);
            openPriceChangeOffset = GetSpreadOffset(openCode);
            if (string.IsNullOrEmpty(securitySearch.ContractCode))
            {
                return;
            }
            closeCode = new Code_F(securitySearch.ContractCode);
            closePriceChangeOffset = GetSpreadOffset(closeCode);
            if (openCode != null && closeCode != null && !double.IsNaN(openPriceChangeOffset) && !double.IsNaN(closePriceChangeOffset))
            {
                double priceSteptep = Privotec.Util.MathHelper.CalculateGCD(openPriceChangeOffset, closePriceChangeOffset);
                txtFixedPriceSpread.PriceStep = priceSteptep;
                double oriPrice = double.NaN;
                // oriPrice is the order price for closing the held contract: the sell side for a
                // long position and the buy side for a short one.
                QuoteManager.Instance.GetOrderQuote(openCode.InstrumentId, OrderType.LMT, position.PosSide == PosSide.Long ? OrderSide.Sell : OrderSide.Buy, out oriPrice);
                double opponentPrice = double.NaN;
                QuoteInfo quote = await QuoteManager.Instance.GetRealTimeQuote(closeCode.InstrumentId);
                // For a long position the closing side is Sell, so the target's AskPrice1 is used;
                // for a short position its BidPrice1. For example, a long close price of 3500 and
                // a target ask of 3520 give a raw spread of 20.
                opponentPrice = (position.PosSide == PosSide.Long ? OrderSide.Sell : OrderSide.Buy) == 
                    OrderSide.Buy ? quote.BidPrice1 : quote.AskPrice1;          
                if (!double.IsNaN(oriPrice) && !double.IsNaN(opponentPrice))
                {
                    // The raw spread is snapped to the combined price step by
                    // TradeHelper.GetNearestPrice, using the closing side.
                    txtFixedPriceSpread.Text = Flight.BusinessModule.TradeHelper.GetNearestPrice(opponentPrice - oriPrice, priceSteptep, position.PosSide == PosSide.Long ? OrderSide.Sell : OrderSide.Buy).ToString();
                }
            }
        }

        /// <summary>
        /// Shows the settings hint only while the guide key "IsShowCreateRepositionTips" has no
        /// value. ClosePopTips writes a value, so the hint appears at most until it is closed once.
        /// The popup sits below iconSettings, shifted 17 pixels left.
        /// </summary>
        private void ShowSettingsTipMessage()
        {
            if (string.IsNullOrEmpty(FuncGuideConfigManager.instance.GetValue("IsShowCreateRepositionTips")))
            {
                StackPanel contentStackPanel = new StackPanel() { Orientation = Orientation.Horizontal };
                TextBlock textBlock = new TextBlock() { Text = "查看运行中的策略" };
                var closeIcon = CreateCloseIcon();
                contentStackPanel.Children.Add(textBlock);
                contentStackPanel.Children.Add(closeIcon);
                _tipSettingPop = new NonTopmostPopup
                {
                    Topmost = false,
                    StaysOpen = true,
                    AllowsTransparency = true,
                    PopupAnimation = PopupAnimation.Slide,
                    Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom,
                    HorizontalOffset = -17
                };
                PopupHelper.SetPopupPlacementTarget(_tipSettingPop, this);
                UIElement child = PopUpTipslHelper.GetTipPopupChildTop(contentStackPanel, 300, 20);
                _tipSettingPop.Child = child;
                _tipSettingPop.PlacementTarget = iconSettings;
                _tipSettingPop.IsOpen = true;
            }
        }

        /// <summary>
        /// Builds the small close icon for the hint. Clicking it closes the popup through
        /// ClosePopTips.
        /// </summary>
        private PrivotecIcon CreateCloseIcon()
        {
            PrivotecIcon icon = new PrivotecIcon("GeometryGroup.CloseBtn") { SizePattern = IconSizePattern.Size12 };
            icon.MouseLeftButtonDown += Close_MouseLeftButtonDown;
            icon.Cursor = Cursors.Hand;
            icon.Margin = new Thickness(5, 0, 0, 0);
            return icon;
        }

        private void Close_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ClosePopTips();
        }

        /// <summary>
        /// The flag is written only when a popup is open, so closing a window that never showed the
        /// hint does not mark it as seen. Any non-empty value suppresses the hint afterwards.
        /// </summary>
        private void ClosePopTips()
        {
            if (_tipSettingPop != null)
            {
                FuncGuideConfigManager.instance.SetValue("IsShowCreateRepositionTips", "Ture");
                _tipSettingPop.IsOpen = false;
                _tipSettingPop = null;
            }
        }

        /// <summary>
        /// Returns the tick size for the code's variety from VarietyManager, or 1 for a variety it
        /// does not list.
        /// </summary>
        private double GetSpreadOffset(Code_F code)
        {
            string varietyCode = code.GetVarietyCode();
            if (VarietyManager.VarietyInfos.ContainsKey(varietyCode))
            {
                return VarietyManager.VarietyInfos[varietyCode].PriceStep;
            }
            else
                return 1;
        }

        /// <summary>
        /// Fills tbHand with the whole available volume and shows it as the upper bound. For
        /// example, 10 held with 3 frozen gives 7 and "≤7". If no entry in _posList matches, the
        /// fields stay unchanged.
        /// </summary>
        private void UpdateMaxHand()
        {
            var position = this.cbContract.SelectedItem as PositionContract;
            if (position != null)
            {
                var positionInfo = _posList.Find(o => o.Symbol == position.Code && o.HedgeFlag == position.HedgeFlag && o.PosSide == position.PosSide);
                if (positionInfo != null)
                {
                    _maxHand = positionInfo.Position - positionInfo.Frozen;
                    this.tbHand.Text = _maxHand.ToString();
                    this.tbMaxHand.Text = "≤" + _maxHand.ToString();
                }
            }
            else
            {
                this.tbHand.Text = string.Empty;
                this.tbMaxHand.Text = string.Empty;
            }
        }

        /// <summary>
        /// Applies a newly chosen reposition type: it shows the fields that type needs and sets how
        /// the target contract is entered. Without ActivityManager.IsSupportReposition any choice
        /// other than the first opens the reposition page and resets the selection. That reset
        /// re-enters this handler with the first item, which passes the guard.
        /// </summary>
        private void cbRePosition_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!ActivityManager.IsSupportReposition && this.cbRePosition.SelectedItem != _rePositions[0])
            {
                ShowrRepositionHtml();
                this.cbRePosition.SelectedItem = _rePositions[0];
                return;
            }
            RePosition repostion = cbRePosition.SelectedItem as RePosition;
            // A cleared selection shows a warning and leaves the panels unchanged.
            if (repostion == null)
            {
                MessageTipWindowShow.GlobalTipShow("请选择移仓方式", strIcon: "GeometryGroup.Warning");
                return;
            }
            // Leaving FollowMainContract removes the placeholder text it wrote into the search
            // box.
            if (_currentRepositionConditionType == RepositionConditionType.FollowMainContract)
            {
                securitySearch.TxtMain.Text = string.Empty;
            }
            _currentRepositionConditionType = repostion.RepositionConditionType;
            switch (repostion.RepositionConditionType)
            {
                case RepositionConditionType.FixedTime:
                    securitySearch.SetIsEnable(true);
                    this.spOrderInterval.Visibility = Visibility.Visible;
                    this.spVolumeLimit.Visibility = Visibility.Visible;
                    this.spFixedPriceSpread.Visibility = Visibility.Collapsed;
                    this.spdatePicker.Visibility = Visibility.Collapsed;
                    break;
                case RepositionConditionType.StartUpDelay:
                    securitySearch.SetIsEnable(true);
                    this.spOrderInterval.Visibility = Visibility.Collapsed;
                    this.spFixedPriceSpread.Visibility = Visibility.Visible;
                    this.spVolumeLimit.Visibility = Visibility.Visible;
                    this.spdatePicker.Visibility = Visibility.Visible;
                    break;
                // For FollowMainContract the target is the next main contract, so the search box
                // shows a placeholder, its code is cleared and it is disabled.
                case RepositionConditionType.FollowMainContract:
                    securitySearch.TxtMain.Text = "下个主力合约";
                    securitySearch.ContractCode = string.Empty;
                    securitySearch.SetIsEnable(false);
                    this.spOrderInterval.Visibility = Visibility.Collapsed;
                    this.spVolumeLimit.Visibility = Visibility.Collapsed;
                    this.spFixedPriceSpread.Visibility = Visibility.Visible;
                    this.spVolumeLimit.Visibility = Visibility.Visible;
                    this.spdatePicker.Visibility = Visibility.Collapsed;
                    break;
                case RepositionConditionType.FollowMainOther:
                    securitySearch.SetIsEnable(true);
                    this.spOrderInterval.Visibility = Visibility.Collapsed;
                    this.spVolumeLimit.Visibility = Visibility.Visible;
                    this.spFixedPriceSpread.Visibility = Visibility.Visible;
                    this.spdatePicker.Visibility = Visibility.Collapsed;
                    break;
                default:
                    break;
            }
            UpdateText();
            // With FollowMainContract the open instructions follow the held contract's exchange.
            if (_currentRepositionConditionType == RepositionConditionType.FollowMainContract)
            {
                var position = this.cbContract.SelectedItem as PositionContract;
                if (position != null)
                {
                    SetOpenInstruction(new Code_F(position.Code));
                }
            }
            CbasCenter.SendCbas(53, FKeyInput.Mouse, FMouseInput.utc, new string[] { "期货交易", "移仓助手", "设置移仓方式", repostion.RepositionConditionType.GetEnumDescription() });

        }

        /// <summary>
        /// Guests get a login prompt, and OK sends a switch-account request instead of opening the
        /// page. Other users get the reposition page, whose URL is filled with the user's avatar
        /// URL. An already open WebWindow is restored instead of opening a second one.
        /// </summary>
        public void ShowrRepositionHtml()
        {
            if (NewProtocol.CurrentToken.IsGuest)
            {
                if (DialogWindowShow.Show("游客账户不支持移仓助手，请先登录账户。", "登录账户", "登录", "取消", Application.Current.MainWindow) == StandardDialogResult.OK)
                {
                    ApiController.Instance.SendAsync(MsgType.ReqSwitchAccountWin, string.Empty);
                }
                return;
            }
            var url = string.Format(HttpManager.GetReplaceUrl(UrlType.Reposition), NewProtocol.CurrentToken.Info.UserAvatarUrl);
            WebWindow webWindow = AppManager.GetInstance().GetOpenedWin<WebWindow>();
            if (webWindow == null)
            {
                webWindow = new WebWindow("移仓助手", url, 1300, 900) { Owner = Application.Current.MainWindow };
                webWindow.LimitWindowSize();
                webWindow.Show();
            }
            else
            {
                webWindow.WindowState = WindowState.Normal;
            }
        }

        /// <summary>
        /// Writes the two summary lines. The close line shows sell-close for a long position and
        /// buy-close for a short one, plus the hand count and held code. The open line shows the
        /// opposite direction, in the rise colour for long and the fall colour for short, with
        /// either the target code or the next-main-contract text. Both lines stay empty while their
        /// inputs are missing.
        /// </summary>
        private void UpdateText()
        {
            var position = cbContract.SelectedItem as PositionContract;
            if (position == null)
            {
                this.txtClose.Text = string.Empty;
                this.txtCloseVolumn.Text = string.Empty;
                return;
            }
            this.txtClose.Text = position.PosSide == PosSide.Long ? "卖平" : "买平";
            this.txtCloseVolumn.Text = this.tbHand.Text + "手 " + position.Code;
            RePosition repostion = cbRePosition.SelectedItem as RePosition;
            if (repostion == null)
            {
                this.txtOpen.Text = string.Empty;
                txtOpenVolumn.Text = string.Empty;
                return;
            }
            if (!string.IsNullOrEmpty(securitySearch.ContractCode) && repostion.RepositionConditionType != RepositionConditionType.FollowMainContract)
            {
                this.txtOpen.Text = position.PosSide == PosSide.Long ? "买开" : "卖开";
                this.txtOpen.SetForegroundKey(position.PosSide == PosSide.Long ? BrushKeys.DataRise : BrushKeys.DataFall);
                txtOpenVolumn.Text = this.tbHand.Text + "手 " + securitySearch.ContractCode;
            }
            else if (repostion.RepositionConditionType == RepositionConditionType.FollowMainContract)
            {
                this.txtOpen.Text = position.PosSide == PosSide.Long ? "买开" : "卖开";
                this.txtOpen.SetForegroundKey(position.PosSide == PosSide.Long ? BrushKeys.DataRise : BrushKeys.DataFall);
                txtOpenVolumn.Text = this.tbHand.Text + "手 下一个主力合约";
            }
            else
            {
                this.txtOpen.Text = string.Empty;
                txtOpenVolumn.Text = string.Empty;
            }
        }

        /// <summary>
        /// On success the positions are reloaded, which leaves no contract selected, and the hand
        /// box goes back to "1". The target search is cleared except for FollowMainContract, whose
        /// box holds the placeholder. On failure the service's ErrorMsg is shown.
        /// </summary>
        private async void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            CbasCenter.SendCbas(70, FKeyInput.Mouse, FMouseInput.utc, new string[] { "期货交易", "点击开始移仓" });
            if (GetRePositionInfoByControl(out var repositionOrderInfo))
            {
                ResultInfo<RepositionOrderInfo> resultCode = await AppService.GetService<IRepositionOrderOpService>().CreateRepositionOrderAsync(mainTradeAccountSelectControl.SelectedAccount, repositionOrderInfo);
                if (resultCode.ErrorNo == 0)
                {
                    MessageTipWindowShow.GlobalTipShow("移仓单创建成功", strIcon: "GeometryGroup.Warning");
                    ShowSettingsTipMessage();
                    SetShowRedTipsStatus();
                    await BindingContactCombox();
                    this.tbHand.Text = "1";
                    // This reads the condition type sent with the order, which is FixedTime for
                    // FollowMainOther, so that type also clears the search box.
                    if (repositionOrderInfo.RepositionConditionType != RepositionConditionType.FollowMainContract)
                    {
                        securitySearch.ClearText();
                    }
                }
                else
                {
                    MessageTipWindowShow.GlobalTipShow(resultCode.ErrorMsg, strIcon: "GeometryGroup.Warning");
                }
            }
        }

        /// <summary>
        /// Hides the watermark and labels the date with the whole days left, counted from the
        /// server time and rounded up. For example, at 10:00 the next day is 14 hours away: Days is
        /// 0 and TotalDays is about 0.58, so the count is 1. Today is -10 hours: Days is 0, which
        /// is not below TotalDays, so the label says today.
        /// </summary>
        private void datePicker_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if (txtDateWater != null && txtDateWater.Visibility == Visibility.Visible)
            {
                txtDateWater.Visibility = Visibility.Collapsed;
            }
            if (datePicker.SelectedDate.HasValue)
            {
                int dayCount = 0;
                var ts = datePicker.SelectedDate.Value - DateTimeService.ServerTime;
                if (ts.Days < ts.TotalDays)
                {
                    dayCount = (int)Math.Ceiling(ts.TotalDays);
                }
                else
                    dayCount = ts.Days;
                if (dayCount == 0)
                {
                    tbDate.Text = "移仓日期(今天)";
                }
                else
                {
                    tbDate.Text = "移仓日期(剩" + dayCount.ToString() + "天)";
                }
            }
            else
            {
                // A cleared date shows the watermark again.
                if (txtDateWater != null)
                {
                    txtDateWater.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Checks the window's IsVisible, not the picker's. The work runs at Background priority so
        /// the picker's template is applied before its text box and the "waterMark" element are
        /// looked up. The text box is made read-only so dates can only be picked from the calendar.
        /// </summary>
        private void datePicker_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsVisible)
            {
                this.Dispatcher.BeginInvoke(() =>
                {
                    DatePickerTextBox datePickerTextBox = Privotec.Sdk.Helpers.GetFirstVisualChild<DatePickerTextBox>(this.datePicker);
                    if (datePickerTextBox == null)
                    {
                        return;
                    }
                    txtDateWater = datePickerTextBox.Template.FindName("waterMark", datePickerTextBox) as TextBlock;
                    if (txtDateWater != null)
                    {
                        // The watermark is shown only when no date is selected.
                        if (!datePicker.SelectedDate.HasValue == true)
                        {
                            txtDateWater.Visibility = Visibility.Visible;
                        }
                    }
                    datePickerTextBox.IsReadOnly = true;
                }, DispatcherPriority.Background);
            }

        }
        /// <summary>
        /// Caps a typed hand count at _maxHand with a warning. For example, with a maximum of 7,
        /// typing 9 gives 7. Setting Text re-enters this handler with 7, which passes. Non-numeric
        /// text and a _maxHand of 0 are not capped.
        /// </summary>
        private void HandTextChanged(object sender, TextChangedEventArgs e)
        {
            int hand;
            if (int.TryParse(this.tbHand.Text, out hand) && _maxHand != 0 && hand > _maxHand)
            {
                this.tbHand.Text = _maxHand.ToString();
                MessageTipWindowShow.GlobalTipShow("超出可用持仓手数", strIcon: "GeometryGroup.Warning");
            }
            UpdateText();

            CbasCenter.SendCbas(55, FKeyInput.Mouse, FMouseInput.utc, new string[] { "期货交易", "移仓助手", "设置原合约手数" });
        }

        /// <summary>
        /// Hover colours for the submit border; Border_MouseLeave restores them.
        /// </summary>
        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {
            borRepositon.SetBackgroundKey(BrushKeys.Blue2);

            txtRepositon.SetForegroundKey(BrushKeys.C2);
        }

        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            borRepositon.SetBackgroundKey(BrushKeys.Blue3);
            txtRepositon.SetForegroundKey(BrushKeys.C1);
        }

        private void iconQuestion_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The help page URL gets "white" for the ThemeLight theme and "grey" for any other
            // theme.
            string webUrl = string.Format(HttpManager.GetReplaceUrl(UrlType.RepositHelp), ResourcesManager.Current.ThemeName.Equals("ThemeLight") ? "white" : "grey");
            WebWindow webWindow = AppManager.GetInstance().GetOpenedWin<WebWindow>();
            if (webWindow == null)
            {
                // This help window is owned by the reposition window, unlike the reposition page,
                // which the main window owns.
                webWindow = new WebWindow("移仓助手使用说明", webUrl, 596, 700) { Owner = this };
                webWindow.Show();
            }
            else
            {
                webWindow.WindowState = WindowState.Normal;
            }
        }

        private void cbtime_Click(object sender, RoutedEventArgs e)
        {
            // Reports whether the start-time box is checked.
            CbasCenter.SendCbas(64, FKeyInput.Mouse, FMouseInput.utc, new string[] { "期货交易", "移仓助手", "指定开始时间", cbtime.IsChecked.Value ? "勾选" : "不勾选" });
        }

        private void tbOrderChaseCountLimit_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Reports an edit of the chase count field.
            CbasCenter.SendCbas(65, FKeyInput.Mouse, FMouseInput.utc, new string[] { "期货交易", "移仓助手", "设置追单次数" });
        }

        private void txtVolumeLimit_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Reports an edit of the per-order volume limit field.
            CbasCenter.SendCbas(66, FKeyInput.Mouse, FMouseInput.utc, new string[] { "期货交易", "移仓助手", "设置单笔交易手数上限" });
        }

        private void tbOrderChasePoints_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Reports an edit of the chase points field.
            CbasCenter.SendCbas(67, FKeyInput.Mouse, FMouseInput.utc, new string[] { "期货交易", "移仓助手", "设置追单点数" });
        }

        private void txtFixedPriceSpread_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Reports an edit of the fixed spread field, including the text CalcuatedSpread
            // writes.
            CbasCenter.SendCbas(68, FKeyInput.Mouse, FMouseInput.utc, new string[] { "期货交易", "移仓助手", "设置固定价差" });
        }

        private void timeSpanPicker_LostFocus(object sender, RoutedEventArgs e)
        {
            // Reports the start time when the picker loses focus.
            CbasCenter.SendCbas(69, FKeyInput.Mouse, FMouseInput.utc, new string[] { "期货交易", "移仓助手", "设置开始时间" });
        }

        private void iconMin_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Does the same as iconSettings_MouseDown: hides the red dot, closes the hint and opens
        /// strategy management.
        /// </summary>
        private void iconSettings_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.redPoint.Visibility = Visibility.Collapsed;
            ClosePopTips();
            AppService.GetService<ITradeEntryService>().ShowStrategyManagementWindow(TabPage.StrategyManagement);
        }
    }
}
