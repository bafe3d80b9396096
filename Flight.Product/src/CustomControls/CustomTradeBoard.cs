/*
 * Hosts the custom trade board. It owns the shared controls, the current contract, the quote,
 * position and setting subscriptions, the context menu, and the order path used by both order
 * modes. The first assignment of boardType runs InitMain, which creates controls in a fixed order
 * and binds events. The first Loaded event picks the form from the width and calls RefreshUI,
 * which resolves the contract, subscribes and calls ChangeForm; ChangeForm delegates to the
 * three-key or traditional layout methods and then sizes the middle panel. Orders go from
 * CommonTradeHandle either to a stop-loss open or to TradeHandleByNormal, which confirms, checks
 * positions and sends through a trade group, a smart trade or a single account.
 */
using Flight.API;
using Flight.Base;
using Flight.BusinessModule;
using Flight.Product.Controls;
using Flight.Quote;
using Flight.Sdk;
using Privotec.CompositeControl;
using Privotec.Core;
using Privotec.Interface;
using Privotec.Sdk.ModuleModel;
using Privotec.UI;
using Privotec.UI.Controls;
using Privotec.UI.StandardWindows;
using Privotec.Util;
using Jalsavan.Sdk;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using static Flight.Product.CustomControls.CustomTradeBoard;

namespace Flight.Product.CustomControls
{
    /// <summary>
    /// 自定义合约界面
    /// </summary>
    public partial class CustomTradeBoard : TradeCustomControl, ISecuritySettable, IDiyMenuItemSettable, IThreeKeyBoardCustomBoardSettable, IDiyConfig, IHotKeyboardGlobal
    {
        #region Property

        /// <summary>
        /// Set true by the first Loaded event, so later Loaded events return without initialising
        /// again.
        /// </summary>
        private bool _isFirstLoad;
        /// <summary>
        /// A single subscription ID, taken from QuoteManager.Instance in the constructor, is used
        /// for every quote subscribe and unsubscribe of this board. One call can therefore drop the
        /// previous contract's quotes.
        /// </summary>
        private int _quoteSubId;
        /// <summary>
        /// These two flags choose what fills the middle area. The menu handlers leave at most one
        /// of them true, and both false means no middle panel. GetOtherConfig and SetOtherConfig
        /// save and restore them.
        /// </summary>
        private bool _isSmartTradeSettingItemChecked;
        private bool _isStopSettingItemChecked;

        /// <summary>
        /// 当前套保情况的枚举体
        /// </summary>
        public HedgeFlag CurrentHedgeFlag => ckInsure.IsChecked == null ? HedgeFlag.Speculation : ((bool)ckInsure.IsChecked ? HedgeFlag.Hedge: HedgeFlag.Speculation);

        /// <summary>
        /// 按键事件
        /// </summary>
        public Action<HotkeyEnum, object, KeyEventArgs> PreviewKeyDownAction { get; set; }

        /// <summary>
        /// 按键点击
        /// </summary>
        public Action<HotkeyEnum, object, KeyEventArgs> KeyDownAction { get; set; }

        private TradeBoardType _boardType;

        /// <summary>
        /// 下单板块样式类型（默认为无，是私有字段，无对外属性）
        /// </summary>
        public TradeBoardType boardType
        {
            get
            {
                return _boardType;
            }
            set
            {
                // InitMain runs only while the stored type is still None, so the first assignment
                // builds the controls and later ones only change the type. ChangeTradeBoardType
                // writes _boardType directly and never comes through here.
                if (_boardType == TradeBoardType.None)
                {
                    InitMain();
                }
                _boardType = value;
            }
        }

        private List<DiyMenuItem> _menuItems;

        /// <summary>
        /// 菜单项
        /// </summary>
        public List<DiyMenuItem> MenuItems
        {
            get
            {
                // The list is rebuilt on every read, so the menu shows the current flags, mode and
                // login state.
                InitMenuItems();
                return _menuItems;
            }
            set => throw new NotImplementedException("不允许set MenuItems");
        }

        /// <summary>
        /// Null until first assigned, so the first assignment always counts as a change and raises
        /// LayOutModeChanged, even for false. Reads treat null as horizontal.
        /// </summary>
        private bool? _isVerticalForm = null;

        /// <summary>
        /// 界面版式变化事件（参数为是否竖版）
        /// </summary>
        public event Action<bool> LayOutModeChanged;

        /// <summary>
        /// 界面版式是否是竖版（否则为横版）
        /// </summary>
        public bool IsVerticalForm
        {
            get => _isVerticalForm ?? false;
            set
            {
                if (_isVerticalForm != value)
                {
                    _isVerticalForm = value;
                    // Each three-key button subscribes through GetTradeButton, so the buttons
                    // follow the form before the layout is rebuilt.
                    LayOutModeChanged?.Invoke(value);
                }
            }
        }

        private Security _security;
        /// <summary>
        /// 证券
        /// </summary>
        public Security security
        {
            get
            {
                return _security;
            }
            set
            {
                // Assigning the same instance again starts no new lookup.
                if (_security == value)
                    return;
                _security = value;
                // Not awaited. CurrentCode is updated later, once the lookup completes, and only
                // if it returned a usable code and the security has not changed since.
                SetCurrentCodeAsync(_security);

            }
        }

        /// <summary>
        /// Resolves the security to a Code_F. A bad result, or one for a security replaced
        /// meanwhile, leaves CurrentCode unchanged, so the last good contract stays selected.
        /// </summary>
        private async Task SetCurrentCodeAsync(Security security)
        {
            Jalsavan.Sdk.Code_F resultCode = await UpdateUnSupportCover(security);
            if (resultCode.IsBad || security != _security)
                return;
            CurrentCode = resultCode;
        }

        /// <summary>
        /// Starts as BadValue, so code-dependent methods such as UpdateInputVolume,
        /// UpdatePriceSelectTip and CommonTradeHandle return early until a real contract arrives.
        /// InitMain also creates inputPrice and the child controls with this starting value.
        /// </summary>
        private Jalsavan.Sdk.Code_F _currentCode = Jalsavan.Sdk.Code_F.BadValue;
        /// <summary>
        /// 当前合约
        /// </summary>
        public Jalsavan.Sdk.Code_F CurrentCode
        {
            get => _currentCode;
            set
            {
                // Equal codes stop here. Re-resolving an unchanged security, as
                // AccountControl_SelectorChanged does, then neither refreshes children nor
                // resubscribes quotes.
                if (_currentCode == value)
                {
                    return;
                }
                _currentCode = value;
                // CodeChangedUpdate passes the new code to the child controls and refreshes inputs
                // and buttons; SubQuote then replaces the quote subscription.
                CodeChangedUpdate();
                SubQuote(value);
            }
        }

        private double _actualOrderPrice;
        /// <summary>
        /// 实际下单价格
        /// </summary>
        public double ActualOrderPrice
        {
            get => _actualOrderPrice;
            set
            {
                // With no trade caller, meaning no trader logged in, the new price is dropped
                // rather than stored. After login it is recomputed on the next quote tick or price
                // edit.
                if (Jalsavan.Sdk.AppService.GetService<ITradeCallerManagerService>().GetTradeCallersCount() == 0)
                {
                    return;
                }
                // Equal prices stop here, so an unchanged tick does not refresh both button sets.
                if (_actualOrderPrice == value)
                {
                    return;
                }
                _actualOrderPrice = value;
                // The price goes to the contract-info and stop controls. Then the buttons of both
                // order modes are refreshed, whichever mode is active.
                unitContractInfo.OpenPrice = _actualOrderPrice;
                unitLossProfit.OpenPrice = _actualOrderPrice;
                UpdateTraditionalTradeButtonShowMark();
                UpdateTradeButtonShowPrice();
            }
        }
        #endregion

        #region Method

        #region Const
        /// <summary>
        /// Container height set by ChangeForm and DoMiddleControlSetting for the vertical form when
        /// no middle panel is shown.
        /// </summary>
        private const double VerticalDefaultHeight = 259;
        /// <summary>
        /// Width applied together with VerticalDefaultHeight when the middle panel is switched off
        /// in horizontal form.
        /// </summary>
        private const double VerticalDefaultWidth = 266;
        /// <summary>
        /// Vertical container height while a middle panel is shown.
        /// </summary>
        private const double VerticalTotalHeight = 528;

        /// <summary>
        /// Container height that ChangeForm sets for the horizontal form.
        /// </summary>
        private const double HorizontalTotalHeight = 265;

        /// <summary>
        /// Width threshold between forms. Below 662 the board is always vertical; at 662 or more it
        /// is horizontal only when a middle panel is shown.
        /// </summary>
        private const double FormChangeWidth = 662;

        private const double StopShowHiddenWidth = 408;

        /// <summary>
        /// Cap on each input column (price, volume, stop inputs). Doubled, it also caps the
        /// vertical traditional trade column.
        /// </summary>
        private const double _maxInputWidth = 320;
        #endregion

        #region UI

        /// <summary>
        /// Root grid of the board. Each layout method rebuilds its rows and columns, and
        /// ShowOrHiddenStopInputs reads them by index.
        /// </summary>
        protected Grid gridMain;

        protected Grid gridPriceVolume;
        /// <summary>
        /// Holds gridStop, the smart-trade control or nothing, and is the only element in the
        /// middle row or column.
        /// </summary>
        protected Border borderMiddle;

        /// <summary>
        /// Filled by CreateVerticalGridStop, CreateHorizontalGridStop or the vertical traditional
        /// layout, and emptied by RemoveAllGridChildren on every form change.
        /// </summary>
        protected Grid gridStop;

        protected Grid gridTradeBtn;
        protected Grid gridContractCondition;

        protected StackPanel stackPrice;
        protected StackPanel stackVolumn;

        /// <summary>
        /// Created on first use by GetSmartTradeControl and null until then, which
        /// TradeHandleByNormal and AccountControl_SelectorChanged allow for.
        /// </summary>
        protected SmartTradeControl smartTradeControl;

        protected FlightDoubleTextBoxSpin inputPrice;
        protected FlightNumberTextBoxSpin inputVolume;
        protected PrivotecIcon iconVol;

        protected StopLossProfitControl unitLossProfit;
        protected ContractInfoControl unitContractInfo;

        /// <summary>
        /// One dynamic-track panel per form. Each layout empties the panel it does not use so the
        /// shared track controls can move into the other.
        /// </summary>
        protected DockPanel dpHorizontalDynamicTrack;
        protected DockPanel dpVerticalDynamicTrack;

        /// <summary>
        /// Holds the one-line contract info of the horizontal form inside borderHorizontalBottom;
        /// the vertical layouts empty it.
        /// </summary>
        protected DockPanel dpVerticalConditionEntry;
        protected Border borderHorizontalBottom;

        /// <summary>
        /// The hedge check box. CurrentHedgeFlag treats an unchecked or null state as speculation.
        /// </summary>
        protected CheckBox ckInsure;
        public CustomTradeBoard()
        {
            // Creates only the containers that every layout reuses. Controls that depend on
            // accounts or the contract are made later by InitMain, when boardType is first set.
            gridMain = new Grid();
            gridPriceVolume = new Grid();
            borderMiddle = new Border();
            gridStop = new Grid();
            gridTradeBtn = new Grid();
            gridContractCondition = new Grid();
            dpHorizontalDynamicTrack = new DockPanel() { LastChildFill = false };
            dpVerticalDynamicTrack = new DockPanel() { LastChildFill = false };
            dpVerticalConditionEntry = new DockPanel() { LastChildFill = false };
            borderHorizontalBottom = new Border() { BorderThickness = new Thickness(0, 1, 0, 0) };
            ckInsure = new CheckBox
            {
                Content = "套保",
                VerticalContentAlignment = VerticalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Left,
                Margin = new Thickness(8, 0, 0, 6),
                Focusable = true
            };

            _menuItems = new List<DiyMenuItem>();
            // The stop panel is the default middle content until SetOtherConfig or a menu click
            // changes it.
            _isStopSettingItemChecked = true;
            ckInsure.Click += CkInsure_Click;
            ControlExtension.SetFontSizeKey(ckInsure, FontKeys.Smaller);
            ContentControlExtension.SetForegroundKey(ckInsure, BrushKeys.C1);
            // This ID is later used both to subscribe and to unsubscribe quotes.
            _quoteSubId = QuoteManager.Instance.InstanceID;
            Privotec.UI.Controls.BorderExtension.SetBackgroundKey(this, Privotec.UI.BrushKeys.F1);// 自定义合约外侧层稍微浅色
            SetResourceReference(Control.ForegroundProperty, BrushKeys.DataUnchanged);
            SetResourceReference(Control.FontSizeProperty, FontKeys.Normal);
        }


        #endregion
        private void CkInsure_Click(object sender, RoutedEventArgs e)
        {
            // When the click turns hedging on, a risk dialog appears unless the entry with Id "0"
            // already has IsShowHedgeTips set. A StandardDialogResult.Cancel result keeps hedging
            // on and, if the no-tip box was ticked, saves IsShowHedgeTips. Any other result
            // unchecks the box and returns before the stop panel or contract info change.
            if (CurrentHedgeFlag == HedgeFlag.Hedge)
            {
                TradePersonConfig tradePersonConfig = AppService.ConfigAccessor.Get<TradePersonConfig>();
                // The prompt flag is read from the account entry whose Id is "0"; if there is no
                // such entry, the dialog is skipped.
                AccountConfig account = tradePersonConfig.Accounts.Where((AccountConfig r) => r.Id == "0").FirstOrDefault();
                if (account != null && !account.IsShowHedgeTips)
                {
                    bool noTip;
                    if (DialogWindowShow.NoTipShow("套保交易功能目前为Beta版，有较低可能性存在未知风险，是否确认继续使用？", out noTip, "提示", "已确认风险", "取消") == StandardDialogResult.Cancel)
                    {
                        if (noTip)
                        {
                            account.IsShowHedgeTips = true;
                            AppService.ConfigAccessor.Set<TradePersonConfig>(tradePersonConfig);
                        }
                    }
                    else
                    {
                        ckInsure.IsChecked = false;
                        return;
                    }
                }

                // 埋点：【用户交易自定义页面左下角“套保“按钮】，预期点击预期一次
                CbasCenter.SendCbas(6146, FKeyInput.NoKey, FMouseInput.LeftClick, new string[] { "自定义页面", "切换套保" });
            }
            else
            {
                // 埋点：【用户下单面板下，在“套保”处往左拖动】，预期拖动就报一次
                CbasCenter.SendCbas(6147, FKeyInput.NoKey, FMouseInput.LeftClick, new string[] { "自定义页面", "切换投机" });
            }
            // Hedging disables the whole stop panel; CommonTradeHandle also routes only
            // speculative opens to stop-loss orders.
            gridStop.IsEnabled = CurrentHedgeFlag == HedgeFlag.Speculation;
            unitContractInfo.HedgeFlag = CurrentHedgeFlag;
            unitContractInfo?.RefreshData();
        }
        #region Initialize
        /// <summary>
        /// Creation order matters. _accountControl comes first because MakeLossProfitPanel and
        /// MakeContractInfoEntry read its accounts. MakePriceVolumnControl creates the inputs and
        /// radio groups and MakeTradeButtonPanel the buttons, and BindEvents hooks all of them, so
        /// it must follow both.
        /// </summary>
        private void InitMain()
        {
            _accountControl = new MultiAccountsControl();
            _accountControl.SelectorChanged += AccountControl_SelectorChanged;
            MakePriceVolumnControl();
            MakeLossProfitPanel();
            MakeTradeButtonPanel();
            MakeContractInfoEntry();
            BindEvents();
            Grid gridTemp1 = new Grid();
            gridTemp1.Children.Add(gridMain);
            // The unsupported-trade panel is stacked over gridMain in the same cell, and
            // SetLockAndUnloginMantle wraps both before the result becomes the board's Child.
            gridTemp1.Children.Add(GetUnSupportTradePanel());
            Grid grid = SetLockAndUnloginMantle(gridTemp1);
            Child = grid;

        }


        private void AccountControl_SelectorChanged(MultiAccountsControl accountsControl)
        {
            // A selected trade group marks smart trading as unsupported in the panel, and a plain
            // account selection clears that mark.
            if (accountsControl.SelectedGroup != null)
            {
                smartTradeControl?.IsShowUnSupport(true);
            }
            else
            {
                smartTradeControl?.IsShowUnSupport(false);
            }
            UpdateTradeButtonPosition();
            unitContractInfo.Accounts = accountsControl.GetSelectedAccounts();
            unitLossProfit.Account = accountsControl.GetSelectedAccounts().FirstOrDefault();
            SetInsure();
            // Re-resolves the code for the new accounts without awaiting. CurrentCode changes only
            // if the lookup gives a different usable code.
            SetCurrentCodeAsync(security);
        }

        /// <summary>
        /// 根据当前账户设置套保可用性
        /// </summary>
        private void SetInsure()
        {
            // Hedging needs a selected account whose counter type is not one of the three listed.
            // Otherwise the box is disabled and unchecked. gridStop then follows the resulting
            // flag, as in CkInsure_Click.
            if (_accountControl.SelectedAccount != null)
            {
                CounterType counterType = CompanyCollection.GetCounter(_accountControl.SelectedAccount).CounterType;
                if (counterType == CounterType.Money || counterType == CounterType.Base || counterType == CounterType.HuaTai)
                {
                    ckInsure.IsEnabled = false;
                    if (ckInsure.IsChecked.Value)
                    {
                        ckInsure.IsChecked = false;
                    }
                }
                else
                {
                    ckInsure.IsEnabled = true;
                }
            }
            else
            {
                ckInsure.IsEnabled = false;
                ckInsure.IsChecked = false;
            }
            gridStop.IsEnabled = CurrentHedgeFlag == HedgeFlag.Speculation;
        }

        /// <summary>
        /// Fills defaults after login. UpdateInputVolume is async and not awaited, so the account's
        /// default volume may arrive after this returns.
        /// </summary>
        private void InitData()
        {
            UpdateInputPrice(); // 价格
            UpdateInputVolume(); // 手数
            UpdateTradeButtonPosition();
        }

        /// <summary>
        /// After logout the volume falls back to "1" without asking any account.
        /// </summary>
        private void ResetData()
        {
            UpdateInputPrice(); // 价格
            inputVolume.Text = "1";
        }

        private void BindEvents()
        {
            // Clicking the refresh icon next to the volume label reloads the default volume.
            iconVol.MouseDown += delegate (object sender, MouseButtonEventArgs e)
            {
                UpdateInputVolume();
            };

            inputPrice.GotKeyboardFocus += InputPrice_GotFocus;
            inputPrice.LostKeyboardFocus += InputPrice_LostFocus;
            // Together with BindTraditionalEvents, inputPrice ends up with three TextChanged
            // handlers: order-line marking, the ActualOrderPrice recompute, and OnMarkBtnChecked.
            inputPrice.TextChanged += InputPrice_TextChanged;
            inputPrice.TextChanged += OnOpenpriceChanged;
            Loaded += OnThreeKeyBoardLoaded;
            SizeChanged += OnSizeChanged;
            PreviewKeyDownAction += PreviewKeyDownHandler;
            BindThreeKeyEvents();
            BindTraditionalEvents();
            SubscribeTradeSettingsChanged();
        }

        //订阅交易设置变化事件
        private void SubscribeTradeSettingsChanged()
        {
            // Each setting is watched for both stock and futures. Loss and profit global points
            // and the point set share the auto-stop handler, which refreshes the stop inputs.
            // Every entry here needs a matching entry in UnsubscribeTradeSettingsChanged, which
            // Dispose calls.
            AppService.ConfigAccessor.SubscribeTradeSettingProperty(s => s.DefaultOrderPrice, ProductClass.Stock, OnDefaultOrderPriceChanged);
            AppService.ConfigAccessor.SubscribeTradeSettingProperty(s => s.DefaultOrderPrice, ProductClass.Futures, OnDefaultOrderPriceChanged);
            AppService.ConfigAccessor.Subscribe<TradeSettings, List<VarietyPointRecord>>(s => s.Common.OverPriceSet, OnOverPriceSetChanged);
            AppService.ConfigAccessor.SubscribeTradeSettingProperty(s => s.OverPriceBasicPrice, ProductClass.Stock, OnBasicPriceChanged);
            AppService.ConfigAccessor.SubscribeTradeSettingProperty(s => s.OverPriceBasicPrice, ProductClass.Futures, OnBasicPriceChanged);
            AppService.ConfigAccessor.SubscribeTradeSettingProperty(s => s.MoneyPercentEnabled, ProductClass.Stock, OnDefaultLotsChanged);
            AppService.ConfigAccessor.SubscribeTradeSettingProperty(s => s.MoneyPercent, ProductClass.Stock, OnDefaultLotsChanged);
            AppService.ConfigAccessor.SubscribeTradeSettingProperty(s => s.GlobalPointsLots, ProductClass.Stock, OnDefaultLotsChanged);
            AppService.ConfigAccessor.SubscribeTradeSettingProperty(s => s.MoneyPercentEnabled, ProductClass.Futures, OnDefaultLotsChanged);
            AppService.ConfigAccessor.SubscribeTradeSettingProperty(s => s.MoneyPercent, ProductClass.Futures, OnDefaultLotsChanged);
            AppService.ConfigAccessor.SubscribeTradeSettingProperty(s => s.GlobalPointsLots, ProductClass.Futures, OnDefaultLotsChanged);
            AppService.ConfigAccessor.Subscribe<TradeSettings, List<VarietyPointRecord>>(s => s.Common.DefaultLotsPointSet, OnDefaultLotsChanged);
            AppService.ConfigAccessor.SubscribeTradeSettingProperty(s => s.StopValidCount, ProductClass.Stock, OnStopValidCountChanged);
            AppService.ConfigAccessor.SubscribeTradeSettingProperty(s => s.StopValidCount, ProductClass.Futures, OnStopValidCountChanged);
            AppService.ConfigAccessor.SubscribeTradeSettingProperty(s => s.StopAutoWhenOpen, ProductClass.Stock, OnStopAutoWhenOpenChanged);
            AppService.ConfigAccessor.SubscribeTradeSettingProperty(s => s.StopAutoWhenOpen, ProductClass.Futures, OnStopAutoWhenOpenChanged);
            AppService.ConfigAccessor.SubscribeTradeSettingProperty(s => s.StopDefaultStrategy, ProductClass.Stock, OnAutoStopDefaultStrategyChanged);
            AppService.ConfigAccessor.SubscribeTradeSettingProperty(s => s.StopDefaultStrategy, ProductClass.Futures, OnAutoStopDefaultStrategyChanged);
            AppService.ConfigAccessor.SubscribeTradeSettingProperty(s => s.LossGlobalPoint, ProductClass.Futures, OnStopAutoWhenOpenChanged);
            AppService.ConfigAccessor.SubscribeTradeSettingProperty(s => s.LossGlobalPoint, ProductClass.Stock, OnStopAutoWhenOpenChanged);
            AppService.ConfigAccessor.SubscribeTradeSettingProperty(s => s.ProfitGlobalPoint, ProductClass.Futures, OnStopAutoWhenOpenChanged);
            AppService.ConfigAccessor.SubscribeTradeSettingProperty(s => s.ProfitGlobalPoint, ProductClass.Stock, OnStopAutoWhenOpenChanged);
            AppService.ConfigAccessor.Subscribe((TradeSettings a) => a.Common.StopLossProfitPointSet, OnStopAutoWhenOpenChanged);
        }

        private void UnsubscribeTradeSettingsChanged()
        {
            // Mirrors SubscribeTradeSettingsChanged entry for entry; a handler added there without
            // its pair here stays registered after Dispose.
            AppService.ConfigAccessor.UnsubscribeTradeSettingProperty(s => s.DefaultOrderPrice, ProductClass.Stock, OnDefaultOrderPriceChanged);
            AppService.ConfigAccessor.UnsubscribeTradeSettingProperty(s => s.DefaultOrderPrice, ProductClass.Futures, OnDefaultOrderPriceChanged);
            AppService.ConfigAccessor.Unsubscribe<TradeSettings, List<VarietyPointRecord>>(s => s.Common.OverPriceSet, OnOverPriceSetChanged);
            AppService.ConfigAccessor.UnsubscribeTradeSettingProperty(s => s.OverPriceBasicPrice, ProductClass.Stock, OnBasicPriceChanged);
            AppService.ConfigAccessor.UnsubscribeTradeSettingProperty(s => s.OverPriceBasicPrice, ProductClass.Futures, OnBasicPriceChanged);
            AppService.ConfigAccessor.UnsubscribeTradeSettingProperty(s => s.MoneyPercentEnabled, ProductClass.Stock, OnDefaultLotsChanged);
            AppService.ConfigAccessor.UnsubscribeTradeSettingProperty(s => s.MoneyPercent, ProductClass.Stock, OnDefaultLotsChanged);
            AppService.ConfigAccessor.UnsubscribeTradeSettingProperty(s => s.GlobalPointsLots, ProductClass.Stock, OnDefaultLotsChanged);
            AppService.ConfigAccessor.UnsubscribeTradeSettingProperty(s => s.MoneyPercentEnabled, ProductClass.Futures, OnDefaultLotsChanged);
            AppService.ConfigAccessor.UnsubscribeTradeSettingProperty(s => s.MoneyPercent, ProductClass.Futures, OnDefaultLotsChanged);
            AppService.ConfigAccessor.UnsubscribeTradeSettingProperty(s => s.GlobalPointsLots, ProductClass.Futures, OnDefaultLotsChanged);
            AppService.ConfigAccessor.Unsubscribe<TradeSettings, List<VarietyPointRecord>>(s => s.Common.DefaultLotsPointSet, OnDefaultLotsChanged);
            AppService.ConfigAccessor.UnsubscribeTradeSettingProperty(s => s.StopValidCount, ProductClass.Stock, OnStopValidCountChanged);
            AppService.ConfigAccessor.UnsubscribeTradeSettingProperty(s => s.StopValidCount, ProductClass.Futures, OnStopValidCountChanged);
            AppService.ConfigAccessor.UnsubscribeTradeSettingProperty(s => s.StopAutoWhenOpen, ProductClass.Stock, OnStopAutoWhenOpenChanged);
            AppService.ConfigAccessor.UnsubscribeTradeSettingProperty(s => s.StopAutoWhenOpen, ProductClass.Futures, OnStopAutoWhenOpenChanged);
            AppService.ConfigAccessor.UnsubscribeTradeSettingProperty(s => s.StopDefaultStrategy, ProductClass.Stock, OnAutoStopDefaultStrategyChanged);
            AppService.ConfigAccessor.UnsubscribeTradeSettingProperty(s => s.StopDefaultStrategy, ProductClass.Futures, OnAutoStopDefaultStrategyChanged);
            AppService.ConfigAccessor.UnsubscribeTradeSettingProperty(s => s.LossGlobalPoint, ProductClass.Futures, OnStopAutoWhenOpenChanged);
            AppService.ConfigAccessor.UnsubscribeTradeSettingProperty(s => s.LossGlobalPoint, ProductClass.Stock, OnStopAutoWhenOpenChanged);
            AppService.ConfigAccessor.UnsubscribeTradeSettingProperty(s => s.ProfitGlobalPoint, ProductClass.Futures, OnStopAutoWhenOpenChanged);
            AppService.ConfigAccessor.UnsubscribeTradeSettingProperty(s => s.ProfitGlobalPoint, ProductClass.Stock, OnStopAutoWhenOpenChanged);
            AppService.ConfigAccessor.Unsubscribe((TradeSettings a) => a.Common.StopLossProfitPointSet, OnStopAutoWhenOpenChanged);
        }
        private void OnDefaultOrderPriceChanged()
        {
            UpdateInputPrice();
        }
        private void OnOverPriceSetChanged()
        {
            // Over-price settings change what the "超价" text resolves to, so the actual order price
            // is recomputed.
            ActualOrderPrice = GetRealOpenOrderPrice();
        }
        private void OnBasicPriceChanged()
        {
            ActualOrderPrice = GetRealOpenOrderPrice();
        }
        private void OnStopValidCountChanged()
        {
            unitLossProfit?.UpdateValid();
        }
        private void OnStopAutoWhenOpenChanged()
        {
            unitLossProfit?.UpdateStopInputValue();
        }
        private void OnDefaultLotsChanged()
        {
            UpdateInputVolume();
        }
        private void OnAutoStopDefaultStrategyChanged()
        {
            unitLossProfit?.UpdateStopInputValue();
        }

        public async override void RefreshUI(bool traderLogined)
        {
            // RefreshUI is an async void override, so its callers cannot wait for it. On login the
            // code lookup is awaited before the layout is built; on logout the layout is built at
            // once.
            if (traderLogined)
            {
                QuoteManager.Instance.ReadyDataed += QuoteManger_ReadyDataed;
                AppService.TradeDataCenter.PositionUpdatedNotify += OnPositionUpdated;
                // The code is resolved first. SubQuote afterwards covers the case where
                // CurrentCode did not change and its setter therefore did not subscribe.
                await SetCurrentCodeAsync(security);
                SubQuote(CurrentCode);
                InitData();
            }
            else
            {
                if (QuoteManager.Instance != null)
                {
                    QuoteManager.Instance.ReadyDataed -= QuoteManger_ReadyDataed;
                    // Drops this board's quote subscription on logout.
                    QuoteManager.Instance.QuoteRequestUnSub(_quoteSubId);
                }
                AppService.TradeDataCenter.PositionUpdatedNotify -= OnPositionUpdated;
                ResetData();
            }
            // The layout is rebuilt without resizing the container, both after login and after
            // logout.
            ChangeForm();
            UpdateContractInfo();
            // A further lookup that is not awaited; its result is not used here.
            UpdateUnSupportCover(security);
        }

        private void OnThreeKeyBoardLoaded(object sender, RoutedEventArgs e)
        {
            // Only the first Loaded event initialises the board.
            if (_isFirstLoad)
            {
                return;
            }
            // Example: an actual width of 500 gives vertical and 700 gives horizontal, although
            // ChangeForm still chooses vertical when no middle panel is shown.
            IsVerticalForm = ActualWidth < FormChangeWidth ? true : false;
            RefreshUI(AppService.GetService<ITradeCallerManagerService>().GetTradeCallersCount() > 0);
            _isFirstLoad = true;
            // Not awaited, so the hedge box may be hidden after the rest of the load has finished.
            SetHedgeIsShow();
            SetInsure();
        }


        /// <summary>
        /// Hides and unchecks the hedge box when the operation config has IsAvailable other than 1;
        /// a null config leaves the box as it is.
        /// </summary>
        private async Task SetHedgeIsShow()
        {
            OperationConfig config = await OperationManager.Getinstance().GetOperationConfig(FutureOperationType.IsShowHedge);
            if (config != null && config.IsAvailable != 1)
            {
                ckInsure.IsChecked = false;
                ckInsure.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Undoes the quote, position and setting subscriptions and stops order-line drawing. Only
        /// the focus and order-line TextChanged handlers are removed from inputPrice.
        /// </summary>
        protected override void Dispose(bool isDisposing)
        {
            base.Dispose(isDisposing);
            if (QuoteManager.Instance != null)
            {
                QuoteManager.Instance.ReadyDataed -= QuoteManger_ReadyDataed;
                QuoteManager.Instance.QuoteRequestUnSub(_quoteSubId);
            }
            AppService.TradeDataCenter.PositionUpdatedNotify -= OnPositionUpdated;
            UnsubscribeTradeSettingsChanged();
            if (inputPrice != null)
            {
                OrderLineHelper.StopOrderLineDrawing();
                inputPrice.GotKeyboardFocus -= InputPrice_GotFocus;
                inputPrice.LostKeyboardFocus -= InputPrice_LostFocus;
                inputPrice.TextChanged -= InputPrice_TextChanged;
            }
        }

        /// <summary>
        /// The order line is drawn only while the price box has keyboard focus, and each edit
        /// redraws it with the new text.
        /// </summary>
        private void InputPrice_GotFocus(object sender, RoutedEventArgs e)
        {
            // 访问订单线
            OrderLineHelper.CanDrawOrderLine = true;
            OrderLineHelper.StartOrderLineDrawing(security, inputPrice.Text);
        }
        private void InputPrice_LostFocus(object sender, RoutedEventArgs e)
        {
            // 取消订单线
            OrderLineHelper.StopOrderLineDrawing();
        }
        private void InputPrice_TextChanged(object sender, TextChangedEventArgs e)
        {
            // 标记订单线
            OrderLineHelper.StartOrderLineDrawing(security, inputPrice.Text);
        }

        /// <summary>
        /// This handler also receives updates for the extra codes that SubQuote adds, such as the
        /// target contract or the TAS underlying, and only updates for the instrument itself pass
        /// the symbol check. The recompute is queued on the dispatcher so ActualOrderPrice and the
        /// controls it touches are set on the UI thread.
        /// </summary>
        private void QuoteManger_ReadyDataed(string symbol, Quote.QuoteInfo quoteInfo)
        {
            if (CurrentCode == null || CurrentCode.IsBad)
            {
                return;
            }
            if (symbol != CurrentCode.InstrumentId)
            {
                return;
            }
            Dispatcher.InvokeAsync(() =>
            {
                ActualOrderPrice = GetRealOpenOrderPrice(); // 获取实际的下单价格
            });
        }
        private void OnOpenpriceChanged(object sender, TextChangedEventArgs e)
        {
            ActualOrderPrice = GetRealOpenOrderPrice(); // 获取实际的下单价格
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // A rebuild runs only when the width is on the wrong side of 662 for the current form,
            // for example vertical at 700 or horizontal at 500. ChangeForm keeps the vertical form
            // when no middle panel is shown, so a wide board without one meets this condition
            // again on each size change and is rebuilt each time.
            if (ActualWidth >= FormChangeWidth && IsVerticalForm || ActualWidth < FormChangeWidth && !IsVerticalForm)
            {
                // gridStop gets the vertical stop cap as a fixed height before the rebuild, and
                // the container is resized only once the board is loaded.
                gridStop.Height = _verticalStopRowMaxHeight;
                ChangeForm(IsLoaded);
            }
        }

        /// <summary>
        /// Tab moves focus between the price and volume boxes and is marked handled, so focus stays
        /// within that pair; elsewhere Tab behaves normally.
        /// </summary>
        public void PreviewKeyDownHandler(HotkeyEnum hotkeyEnum, object obj, KeyEventArgs e)
        {
            if (e.Key == Key.Tab)
            {
                if (inputPrice.IsFocused || inputVolume.IsFocused)
                {
                    if (inputPrice.IsFocused)
                    {
                        inputVolume.Focus();
                    }
                    else
                    {
                        inputPrice.Focus();
                    }
                    e.Handled = true;
                }
            }
        }

        private void ChangeForm(bool isNeedResize = false)
        {
            // The horizontal form needs both a width of at least 662 and a middle panel. Example:
            // a width of 800 with no panel still gives the vertical form.
            bool isMiddleControlShow = _isStopSettingItemChecked || _isSmartTradeSettingItemChecked;

            //Bug8502  自定义页面边框显示不正常，宽度过大
            if (ActualWidth >= FormChangeWidth && isMiddleControlShow)
            {
                // IsVerticalForm is set before the layout methods run, because
                // GetSmartTradeControl and UpdateTraditionalTradeButtonShowMark read it. The
                // layout is then built before UpdateStopInputs, since ShowOrHiddenStopInputs reads
                // the rows or columns the rebuild creates.
                IsVerticalForm = false;
                if (_boardType == TradeBoardType.ThreeKey)
                {
                    ChangeFormToHorizontalThreeKey();
                }
                else
                {
                    ChangeFormToHorizontalTraditional();
                }
                UpdateTraditionalTradeButtonShowMark();
                UpdateStopInputs();
                if (isNeedResize)
                {
                    // A width argument of 0 is passed with the height here and in the vertical
                    // branch.
                    CustomHelper.SetContainerSize(this, 0, HorizontalTotalHeight);
                }
            }
            else
            {
                IsVerticalForm = true;
                if (_boardType == TradeBoardType.ThreeKey)
                {
                    ChangeFormToVerticalThreeKey();
                }
                else
                {
                    ChangeFormToVerticalTraditional();
                }
                UpdateTraditionalTradeButtonShowMark();
                UpdateStopInputs();
                if (isNeedResize)
                {
                    // In vertical form the height is 528 with a middle panel and 259 without one.
                    var height = VerticalTotalHeight;
                    if (!isMiddleControlShow)
                    {
                        height = VerticalDefaultHeight;
                    }
                    CustomHelper.SetContainerSize(this, 0, height);
                }
            }
        }

        #endregion

        #region MakeControls

        /// <summary>
        /// inputPrice is built with the product class of CurrentCode as it is during InitMain;
        /// CodeChangedUpdate passes the real code later. inputVolume receives GetMaxLots as its
        /// callback for the maximum lots.
        /// </summary>
        private void MakePriceVolumnControl()
        {
            inputPrice = new Controls.FlightDoubleTextBoxSpin(CurrentCode.ProductClass)
            {
                Height = 24,
                IsIgnoreSpace = false,
                MinWidth = 90,
                CornerRadius = new CornerRadius(2)
            };
            inputPrice.SetResourceReference(Control.FontSizeProperty, FontKeys.Small);
            inputVolume = new Controls.FlightNumberTextBoxSpin(GetMaxLots)
            {
                Height = 24,
                IsIgnoreSpace = false,
                MinWidth = 90,
                CornerRadius = new CornerRadius(2)
            };
            inputVolume.SetResourceReference(Control.FontSizeProperty, FontKeys.Small);
            var tbPrice = new TextBlock
            {
                Text = "价格",
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Left,
                Margin = new Thickness(0, 0, 0, 6),
                Focusable = true
            };
            tbPrice.SetResourceReference(Control.FontSizeProperty, FontKeys.Smaller);
            var tbVolume = new TextBlock
            {
                Text = "手数",
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Left,
                Margin = new Thickness(0, 0, 0, 6)
            };
            tbVolume.SetResourceReference(Control.FontSizeProperty, FontKeys.Smaller);
            iconVol = new PrivotecIcon("GeometryGroup.TradeRefresh")
            {
                Width = 12,
                Margin = new Thickness(6, 0, 0, 6),
                VerticalAlignment = VerticalAlignment.Center
            };
            DockPanel dpVolume = new DockPanel()
            {
                LastChildFill = false
            };
            dpVolume.AddChildFLight(tbVolume);
            dpVolume.AddChildFLight(iconVol);


            stackPrice = new StackPanel()
            {
                Orientation = Orientation.Vertical,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Center
            };
            StackPanel stackPriceChild = new StackPanel() { Orientation = Orientation.Horizontal };
            stackPriceChild.Children.Add(tbPrice);
            // The hedge check box sits on the price label line, so it moves wherever stackPrice is
            // placed.
            stackPriceChild.Children.Add(ckInsure);
            stackPrice.Children.Add(stackPriceChild);
            stackPrice.Children.Add(inputPrice);
            stackVolumn = new StackPanel()
            {
                Orientation = Orientation.Vertical,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Center
            };
            stackVolumn.Children.Add(dpVolume);
            stackVolumn.Children.Add(inputVolume);
            // The traditional radio groups are created here as well, so they exist before
            // BindTraditionalEvents runs.
            InitTraditionalPriceVolume();
        }

        private void MakeLossProfitPanel()
        {
            // Built with CurrentCode as it is during InitMain and with the first selected account,
            // if any. CodeChangedUpdate and AccountControl_SelectorChanged update both later.
            unitLossProfit = new StopLossProfitControl(CurrentCode, _accountControl?.GetSelectedAccounts()?.FirstOrDefault());
        }

        private void MakeTradeButtonPanel()
        {
            InitThreeKeyTradeButton();
            InitTraditionalTradeButton();
        }

        private void MakeContractInfoEntry()
        {
            double height = 0;
            // The contract-info control is created with a height argument of 0; its accounts are
            // set right after.
            unitContractInfo = new ContractInfoControl(CurrentCode, height);
            unitContractInfo.Accounts = _accountControl?.GetSelectedAccounts();

        }

        /// <summary>
        /// The middle area is shown whenever either helper flag is set, and hidden, with its stop
        /// data cleared, when neither is.
        /// </summary>
        private void UpdateStopInputs()
        {
            bool isMiddleControlShow = _isStopSettingItemChecked || _isSmartTradeSettingItemChecked;
            if (!isMiddleControlShow)
            {
                ShowOrHiddenStopInputs(false);
                return;
            }
            ShowOrHiddenStopInputs(true);
        }

        /// <summary>
        /// Horizontal form only: row 7 of gridStop is set to 16 star, the same value
        /// CreateHorizontalGridStop builds. This requires gridStop to have eight rows, and every
        /// method that fills it creates eight.
        /// </summary>
        private void UpdateDynamicTrackShow()
        {
            if (!IsVerticalForm)
            {
                if (gridStop.RowDefinitions.Count > 0)
                {
                    gridStop.RowDefinitions[7].Height = new GridLength(16, GridUnitType.Star);
                }
            }
        }

        #endregion

        #region HandleEvents

        /// <summary>
        /// Logged in, the contract info is refreshed; logged out, it is cleared.
        /// </summary>
        private void UpdateContractInfo()
        {
            if (AppService.GetService<ITradeCallerManagerService>().GetTradeCallersCount() > 0)
            {
                unitContractInfo?.RefreshData();
            }
            else
            {
                unitContractInfo.ClearData();
            }
        }

        /// <summary>
        /// Children first receive the hedge flag and the code, then inputs are refilled and both
        /// button sets refreshed. UpdateCloseBtn runs last, so its close-mode text is what the
        /// close buttons end up showing.
        /// </summary>
        private void CodeChangedUpdate()
        {
            unitContractInfo.HedgeFlag = CurrentHedgeFlag;
            unitContractInfo.CurrentCode = CurrentCode;
            unitLossProfit.CurrentCode = CurrentCode;
            inputPrice.CurrentCode = CurrentCode;
            inputVolume.CurrentCode = CurrentCode;

            UpdateInputPrice();
            UpdateInputVolume();
            UpdatePriceSelectTip();
            UpdateTradeButtonPosition();
            UpdateTraditionalTradeButtonShowMark();
            UpdateTradeButtonShowPrice();
            UpdateCloseBtn();
        }

        private void SubQuote(Jalsavan.Sdk.Code_F code)
        {
            // The previous subscription is dropped first, so a bad code leaves the board with no
            // quotes at all.
            QuoteManager.Instance.QuoteRequestUnSub(_quoteSubId);
            if (code.IsBad)
            {
                return;
            }
            List<Jalsavan.Sdk.Code_F> codes = new List<Jalsavan.Sdk.Code_F>() { code }; // 合约请求
            // Futures also subscribe their target contract, and TAS codes also subscribe the code
            // formed by removing "TAS" from the display code. Every subscribed code reports to
            // QuoteManger_ReadyDataed.
            if (code.ProductClass == ProductClass.Futures)
            {
                codes.Add(code.TargetContract); // 添加子合约
            }
            if (code.IsTAS())
            {
                codes.Add(code.DisplayCode.Replace("TAS", "")); // 添加标的合约的请求
            }
            // 订阅行情
            QuoteManager.Instance.QuoteRequestSub(_quoteSubId, codes, QuoteManger_ReadyDataed);
        }

        private void UpdateInputPrice()
        {
            // The stored setting "对价" is shown as "对手价"; any other stored value is used as it is.
            string price = AppService.ConfigAccessor.GetTradeSettingProperty(c => c.DefaultOrderPrice, CurrentCode.ProductClass);
            inputPrice.Text = price.Equals("对价") ? "对手价" : price;
            // Negative prices are allowed only for combination contracts.
            inputPrice.SupportNegative = CurrentCode.ProductClass == ProductClass.Combination;
        }

        /// <summary>
        /// Asks TradeHelper for the default volume of the code and selected account. The finally
        /// block runs on every exit, including the early return for a bad code: any text that is
        /// not an integer, an empty box for example, becomes "1".
        /// </summary>
        private async Task UpdateInputVolume()
        {
            try
            {
                if (CurrentCode.IsBad)
                {
                    return;
                }
                if (_accountControl?.SelectedAccount != null)
                {
                    int volume = await TradeHelper.GetDefaultVolume(CurrentCode, _accountControl.SelectedAccount);
                    inputVolume.Text = volume.ToString();
                }
            }
            finally
            {
                // The parsed value is not used; only the success of the parse matters.
                if (!int.TryParse(inputVolume.Text, out var volume))
                {
                    inputVolume.Text = "1";
                }
            }
        }

        private void UpdatePriceSelectTip()
        {
            if (CurrentCode.IsBad)
            {
                return;
            }
            inputPrice.UpdatePriceSelectTipOrderType(CurrentCode.ProductClass);
        }


        /// <summary>
        /// 通用的交易操作 price accountid   
        /// </summary>
        /// <param name="orderSide"></param>
        /// <returns></returns>
        protected async Task<ResultInfo> CommonTradeHandle(OrderSide orderSide, Offset offset, string actionName = null)
        {
            // Checks run in order: usable code, volume, known variety, no trade group with a
            // combination contract, at least one account. The first failure returns code -1 with
            // its message, and nothing is sent.
            if (CurrentCode.IsBad)
            {
                return new ResultInfo(-1, "请输入支持的合约！");
            }
            // Example: " 3 " trims to 3 and passes, while "0" or "abc" is rejected.
            if (!int.TryParse(inputVolume.Text.Trim(), out var volume) || volume < 1)
            {
                return new ResultInfo(-1, "请输入正确的手数！");
            }
            if (!VarietyManager.VarietyInfos.TryGetValue(CurrentCode.GetVarietyCode(), out var varietyInfo))
            {
                return new ResultInfo(-1, "请输入支持的品种！");
            }
            if (_accountControl?.SelectedGroup != null && CurrentCode.ProductClass == ProductClass.Combination)
            {
                return new ResultInfo(-1, "交易组下单不支持套利合约");
            }
            // If the account control is missing, ?. yields null and the first condition catches
            // it.
            if (_accountControl?.GetSelectedAccounts() == null || _accountControl?.GetSelectedAccounts().Count < 1)
                return new ResultInfo(-1, "交易账号为空");

            // 埋点：【自定义合约页手动和条件单下单】，预期下单或创建每个成功一次埋点
            CbasCenter.SendCbas(6148, FKeyInput.NoKey, FMouseInput.LeftClick, new string[] { "自定义下单", CurrentHedgeFlag == HedgeFlag.Hedge ? "套保" : "投机", offset == Offset.Open ? "开仓" : "平仓" });

            // For quote-based price texts the price depends on the side, so it is computed for
            // this order's side.
            double price = GetRealOpenOrderPrice(orderSide);
            // A speculative open with active stop arguments becomes a stop-loss open. The outputs
            // map as lossPoint = initialHandPoint, profitPoint = initialRetPoint and
            // trackPriceUnit = openDiffPrice. This path skips the price-step check below.
            if (CurrentHedgeFlag == HedgeFlag.Speculation && offset == Offset.Open && unitLossProfit.GetStopArguments(out int initialHandPoint, out double openDiffPrice, out int initialRetPoint, out StopOrderType stopOrderType))
            {
                if (_accountControl?.SelectedAccount != null && !AppService.GetService<IConditionSwitchService>().SupportCreate(_accountControl.SelectedAccount, CurrentCode.InstrumentId))
                {
                    return new ResultInfo(-1, "该合约暂不支持创建止损开仓");
                }
                return await TradeHandleByCondition(orderSide, offset, price, volume, stopOrderType, initialHandPoint, initialRetPoint, openDiffPrice);
            }
            // Decimal arithmetic keeps the remainder exact. Example: a price of 3501.5 with a step
            // of 1 leaves 0.5 and is rejected, while 3501 passes.
            if (price.ToDecimal() % (decimal)varietyInfo.PriceStep != 0)
            {
                return new ResultInfo(-1, "价格输入有误：不符合最小变动价位！");
            }
            return await TradeHandleByNormal(orderSide, offset, price, volume, actionName, CurrentHedgeFlag);
        }

        /// <summary>
        /// 确认操作
        /// </summary>
        private bool ConfirmOrderAction(OrderSide orderSide, Offset offset, double price, int volume, string actionName = null, TradeGroup tradeGroup = null, HedgeFlag hedgeFlag = HedgeFlag.Speculation)
        {
            // Default action text: a close reads 平空 for a buy and 平多 for a sell, an open reads 买多
            // or 卖空. Example: Sell with Close gives 平多.
            if (string.IsNullOrEmpty(actionName))
            {
                if (offset != Offset.Open)
                {
                    actionName = orderSide == OrderSide.Buy ? "平空" : "平多";
                }
                else
                {
                    actionName = orderSide == OrderSide.Buy ? "买多" : "卖空";
                }
            }
            string offsetInfo = offset != Offset.Open ? "平仓" : "开仓";
            string orderVolInfo = $"{volume}手";
            // For a trade group, the volume is labelled as a total for the Master, Similar and And
            // strategies, and as the main account's volume for any other strategy.
            if (tradeGroup != null)
            {
                if (tradeGroup.OrderStrategy == TradeGroupStrategy.Master || tradeGroup.OrderStrategy == TradeGroupStrategy.Similar || tradeGroup.OrderStrategy == TradeGroupStrategy.And)
                {
                    orderVolInfo += "(总手数)";
                }
                else
                {
                    orderVolInfo += "(主账号)";
                }
            }
            List<string> infos = new List<string>() { CurrentCode.ToString(), price.ToString(), actionName, offsetInfo, orderVolInfo, hedgeFlag.GetEnumDescription() };
            // Returns true only when the dialog confirms the order.
            if (!DialogWindowShow.QuestionAction(CurrentCode.ProductClass, actionName, infos, null, TradeType.Order, this.GetOwnerWindow()))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// For smart trades the smart manager shows its own confirmation, and a cancel there stops
        /// the order. Afterwards the close-today exchange rule and an existing position are checked.
        /// Several accounts go to the trade-group order path, one account is checked against
        /// available volume.
        /// </summary>
        private async Task<ResultInfo> TradeHandleByNormal(OrderSide orderSide, Offset offset, double price, int volume, string actionName = null, HedgeFlag hedgeFlag = HedgeFlag.Speculation)
        {
            #region 确认操作
            // 这里做智能交易
            if (smartTradeControl != null && smartTradeControl.IsOpen)
            {
                // 智能交易里面做
                // This ConfirmOrderAction returns true when the user cancels.
                if (SmartTradeManager.ConfirmOrderAction(CurrentCode.ProductClass, smartTradeControl.TradeConfig.SmartTradeType, orderSide, CurrentCode.ToString(), offset, volume, actionName, this.GetOwnerWindow()))
                {
                    return new ResultInfo(0, "下单操作被取消");
                }
            }
            else if (!ConfirmOrderAction(orderSide, offset, price, volume, actionName, _accountControl.SelectedGroup, hedgeFlag))
            {
                return new ResultInfo(0, "下单操作被取消");
            }

            //查询交易所是否支持平今
            if (offset == Offset.CloseToday && CurrentCode.Exchange != Exchange_F.INE && CurrentCode.Exchange != Exchange_F.SHFE)
            {
                // Close-today is accepted only for the two exchanges checked above. The check runs
                // after confirmation, so the user confirms first and then sees this error.
                return new ResultInfo(-1, "当前交易所合约不支持平今！");
            }
            #endregion

            // A buy closes a short position and a sell closes a long one, so the lookup targets
            // the opposite side with the same hedge flag. For opens the result is only passed on.
            PosSide posSide = orderSide == OrderSide.Buy ? PosSide.SHORT : PosSide.LONG;
            PositionInfo position = AppService.TradeDataCenter.GetPositionInfos(_accountControl.GetSelectedAccounts()).Find(a => a.Symbol == CurrentCode.InstrumentId && a.PosSide == posSide && a.HedgeFlag == hedgeFlag);
            // Closing requires that position; on every later close path position is therefore not
            // null.
            if (offset != Offset.Open && position is null)
            {
                return new ResultInfo(-1, "该合约未建仓，无法进行平仓操作！");
            }
            TradeButtonType tradeBtnType = GetTradeBtnType(orderSide, offset);
            // With more than one selected account, the order goes to the trade-group sender, and
            // the single-account checks below do not run.
            if ((_accountControl.GetSelectedAccounts()?.Count ?? 0) > 1) // 交易组
            {
                return TradeGroupOrderOperate.TradeGroupSendOrder(_accountControl.SelectedGroup, CurrentCode, orderSide, price, volume, tradeBtnType, this, hedgeFlag);
            }
            else
            {
                if (offset != Offset.Open)
                {
                    // Example: closing 5 lots today when TodayEnablePosition is 3 fails here.
                    if (offset == Offset.CloseToday && volume > position?.TodayEnablePosition)
                    {
                        return new ResultInfo(-1, "今仓可用仓位不足！");
                    }
                    // Available lots are held minus frozen: Position 5 with Frozen 2 gives 3.
                    // Asking to close 4 then enters the shortfall branch.
                    int availableSize = position.Position - position.Frozen;
                    if (availableSize <= 0)
                        return new ResultInfo(-1, "可用仓位不足！");
                    if (availableSize < volume)
                    {
                        bool noTip = false;
                        // With CloseAvailableConfirm on, a dialog asks about using the available
                        // amount. A result other than StandardDialogResult.Cancel ends here with
                        // code 0 and no order, and Cancel continues. With the setting off, no
                        // dialog appears.
                        if (AppService.ConfigAccessor.GetTradeSettingProperty(s => s.CloseAvailableConfirm, CurrentCode.ProductClass))
                        {
                            if (DialogWindowShow.NoTipShow($"可用持仓手数：{availableSize}" + "\r\n确认按照可用手数发出委托？", out noTip, "平仓手数确认", "确认委托", "取消", this.GetOwnerWindow()) != StandardDialogResult.Cancel)
                            {
                                return new ResultInfo(0, "不使用实际可用手数开仓");
                            }
                        }
                        // The no-tip choice turns the setting off for this product class. Either
                        // way the volume is cut to the available amount, 3 in the example above.
                        if (noTip)
                        {
                            SettingManager.Instance.SetValue(ConfigureKeys.CloseAvailableConfirm, "false", CurrentCode.ProductClass);
                        }
                        volume = availableSize;
                    }
                }

                // 这里做智能交易
                if (smartTradeControl != null && smartTradeControl.IsOpen)
                {
                    // 智能交易里面做
                    BaseSmartTradeConfig config = smartTradeControl.TradeConfig.GetConfig();
                    // The smart-trade config takes the first selected account, contract, price,
                    // offset, hedge flag and volume; for a close, the side comes from the position
                    // found above.
                    config.BrokerAccount = _accountControl.GetSelectedAccounts()[0];
                    config.Symbol = CurrentCode.InstrumentId;
                    config.Exchange = CurrentCode.Exchange;
                    config.Price = price;
                    config.Offset = offset;
                    config.HedgeFlag = hedgeFlag;
                    if (tradeBtnType == TradeButtonType.Close)
                    {
                        config.OrderSide = position.PosSide == PosSide.LONG ? OrderSide.Sell : OrderSide.Buy;
                    }
                    else if (tradeBtnType == TradeButtonType.Sell)
                    {
                        config.OrderSide = OrderSide.Sell;
                    }
                    else if (tradeBtnType == TradeButtonType.Buy)
                    {
                        config.OrderSide = OrderSide.Buy;
                    }
                    config.TotalVolume = volume;
                    string error = null;
                    ISmartTrade trade = SmartTradeManager.GetInstance().CreateSmartTrade(smartTradeControl.TradeConfig.SmartTradeType, config, out error);
                    // A created strategy is started in place of a direct order.
                    if (trade != null)
                    {
                        trade.Start();
                        return new ResultInfo(0, "开启策略下单");
                    }
                    // If creation fails, ShowConfigErrorWindow decides: false ends with code 0 and
                    // no order, and true falls through to a direct single-account order.
                    if (!SmartTradeManager.GetInstance().ShowConfigErrorWindow(smartTradeControl.TradeConfig.SmartTradeType, error))
                    {
                        return new ResultInfo(0, "ok");
                    }
                }
                // 单账号下单
                BrokerAccount brokerAccount = _accountControl.GetSelectedAccount();
                // Both order modes send a direct single-account order through this three-key
                // routine, and any error text is passed on with code -1.
                ResultInfo resultInfo = await TradeOperate.ThreeKeyTradeHandle(CurrentCode, price, volume, tradeBtnType, position, Window.GetWindow(this), brokerAccount, hedgeFlag);
                if (resultInfo.IsError)
                {
                    return new ResultInfo(-1, resultInfo.ErrorMsg);
                }
                return new ResultInfo(0, "ok");
            }
        }

        private async Task<ResultInfo> TradeHandleByCondition(OrderSide orderSide, Offset offset, double openPrice, int volume, StopOrderType stopOrderType, int lossPoint, int profitPoint, double trackPriceUnit)
        {
            // Only opens may carry stop-loss and take-profit orders.
            if (offset != Offset.Open)
            {
                return new ResultInfo(-1, "平仓不支持附加止损止盈！");
            }
            // With dynamic tracking on, the retrace difference must be positive and must fit the
            // contract's price step.
            if (unitLossProfit.IsDynamicTrackEnable())
            {
                if (trackPriceUnit <= 0)
                {
                    return new ResultInfo(-1, "动态追踪回撤价差必须大于0！");
                }

                if (!TradeHelper.IsMatchPriceStep(CurrentCode, trackPriceUnit))
                {
                    return new ResultInfo(-1, "动态追踪回撤价差不符合最小变动价位");
                }
            }
            var window = Window.GetWindow(this);
            // The confirmation receives 0 for its two extra price arguments; declining returns
            // code 0.
            if (!StopLossOpenOperate.ConfirmBeforeSubmit(_accountControl.GetSelectedAccounts().FirstOrDefault(), CurrentCode, volume, orderSide, stopOrderType,
                                                        openPrice, 0, 0, lossPoint, profitPoint, trackPriceUnit, window))
            {
                return new ResultInfo(0, "止损开仓操作被取消！");
            }
            StopOpenArg arg = new StopOpenArg
            {
                Symbol = CurrentCode.InstrumentId,
                OrderSide = orderSide,
                OpenPrice = openPrice,
                OpenVolume = volume,

                // 设置止盈触发单
                StopOrderType = stopOrderType,
                LossPoint = lossPoint,
                ProfitPoint = profitPoint,
                DynamicTrack = trackPriceUnit
            };
            return await StopLossOpenOperate.StopLossProfitInsertOrder(_accountControl.SelectedGroup, _accountControl.SelectedAccount, arg, window);
        }

        private TradeButtonType GetTradeBtnType(OrderSide orderSide, Offset offset)
        {
            // Maps side and offset to the button type that TradeOperate expects: any non-open
            // offset gives Close, otherwise Buy or Sell by side. Example: Sell with CloseToday
            // gives Close.
            TradeButtonType tradeBtnType = TradeButtonType.Buy;
            if (offset != Offset.Open)
            {
                tradeBtnType = TradeButtonType.Close;
            }
            else
            {
                tradeBtnType = orderSide == OrderSide.Buy ? TradeButtonType.Buy : TradeButtonType.Sell;
            }
            return tradeBtnType;
        }
        #endregion

        #region 菜单配置
        private void InitMenuItems()
        {
            // The list is cleared first, so it holds only the entries built in this call; when
            // there is no trade caller it stays empty.
            _menuItems.Clear();
            if (AppService.GetService<ITradeCallerManagerService>().GetTradeCallersCount() == 0)
                return;
            if (ApiController.Instance.ProductType == ProductType.Common)
            {
                // The trade-settings entry is offered only for ProductType.Common.
                DiyMenuItem tradeSetting = new DiyMenuItem("交易设置", false, CustomHelper.DoTradeSetting(_accountControl.SelectedAccount));
                _menuItems.Add(tradeSetting);
            }
            _menuItems.Add(CustomHelper.CreateMultiAccountMenuItem());
            DiyMenuItem modeItem = new DiyMenuItem("下单模式");
            // The mode entry shows the current mode, and the checked state of each child follows
            // _boardType.
            modeItem.GestureText = _boardType == TradeBoardType.ThreeKey ? "三键下单" : "传统下单";
            DiyMenuItem threeKeyBoard = new DiyMenuItem("三键下单", _boardType == TradeBoardType.ThreeKey, DoChangeTradeBoardTypeThreeKey);
            DiyMenuItem tranditionalBoard = new DiyMenuItem("传统下单", _boardType != TradeBoardType.ThreeKey, DoChangeTradeBoardTypeTraditon);
            modeItem.ChildMenuItems = new List<DiyMenuItem> { threeKeyBoard, tranditionalBoard };
            _menuItems.Add(modeItem);
            DiyMenuItem supportItem = new DiyMenuItem("辅助交易");
            _menuItems.Add(supportItem);

            // The gesture text names the active helper; if both flags are set, the stop panel is
            // the one named.
            if (!_isSmartTradeSettingItemChecked && !_isStopSettingItemChecked)
            {
                supportItem.GestureText = "无";
            }
            else
            {
                supportItem.GestureText = _isStopSettingItemChecked ? "止损止盈" : "智能交易";
            }
            supportItem.ChildMenuItems = new List<DiyMenuItem>();
            supportItem.ChildMenuItems.Add(new DiyMenuItem("无", !_isSmartTradeSettingItemChecked && !_isStopSettingItemChecked, NullTradeCheck));
            // The stop entry is offered only when the first selected account supports condition
            // orders; "无" and smart trade are always offered.
            if (AppService.GetService<IConditionSwitchService>().SupportCondiOrder(_accountControl?.GetSelectedAccounts().FirstOrDefault()))
            {
                supportItem.ChildMenuItems.Add(new DiyMenuItem("止损止盈", _isStopSettingItemChecked, StopSettingClick));
            }
            supportItem.ChildMenuItems.Add(new DiyMenuItem("智能交易", _isSmartTradeSettingItemChecked, SmartSettingClick));
        }

        private void NullTradeCheck()
        {
            // Both flags are cleared and the middle border is emptied before
            // DoMiddleControlSetting hides it and shrinks the container.
            _isSmartTradeSettingItemChecked = false;
            _isStopSettingItemChecked = false;
            borderMiddle.Child = null;
            DoMiddleControlSetting();

        }
        private void SmartSettingClick()
        {
            // Toggles smart trade and always turns the stop flag off. When smart is toggled off,
            // the smart control is still placed in borderMiddle, and DoMiddleControlSetting then
            // collapses the border because both flags are false.
            _isSmartTradeSettingItemChecked = !_isSmartTradeSettingItemChecked;
            _isStopSettingItemChecked = false;
            borderMiddle.Child = GetSmartTradeControl();
            DoMiddleControlSetting();
            // 埋点：【交易-跳转下单面板的辅助交易-智能交易】 点击报一次
            CbasCenter.SendCbas(6145, FKeyInput.NoKey, FMouseInput.None, new string[] { "自定义", _boardType == TradeBoardType.ThreeKey ? "三键下单" : "传统下单", "辅助交易", "智能交易" });

        }

        private SmartTradeControl GetSmartTradeControl()
        {
            // The control is created on first use and reused afterwards. Every call applies the
            // style for the current form: the vertical style in horizontal form and the horizontal
            // style in vertical form, matching the layout methods.
            if (smartTradeControl == null)
            {
                smartTradeControl = new SmartTradeControl(SmartControlOriSource.TradeCustom);
                if (!IsVerticalForm)
                {
                    smartTradeControl.SetVerticalStyle();
                }
                else
                {
                    smartTradeControl.SetHorizontalStyle();
                }
                // A new control starts with the unsupported state that matches the current
                // selection, as AccountControl_SelectorChanged sets it later.
                if (_accountControl.SelectedGroup != null)
                {
                    smartTradeControl?.IsShowUnSupport(true);
                }
                else
                {
                    smartTradeControl?.IsShowUnSupport(false);
                }
                return smartTradeControl;
            }
            if (!IsVerticalForm)
            {
                smartTradeControl.SetVerticalStyle();
            }
            else
            {
                smartTradeControl.SetHorizontalStyle();
            }
            return smartTradeControl;
        }

        private void StopSettingClick()
        {
            // Toggles the stop panel, turns smart off and fills gridStop for the current form; the
            // fill methods do nothing if gridStop already has rows. gridStop is placed even when
            // toggled off, and DoMiddleControlSetting then hides it.
            _isStopSettingItemChecked = !_isStopSettingItemChecked;
            _isSmartTradeSettingItemChecked = false;
            if (IsVerticalForm)
            {
                CreateVerticalGridStop();
            }
            else
            {
                CreateHorizontalGridStop();
            }
            borderMiddle.Child = gridStop;
            DoMiddleControlSetting();
        }

        private void DoMiddleControlSetting()
        {
            bool isMiddleControlShow = _isStopSettingItemChecked || _isSmartTradeSettingItemChecked;
            // This branch ignores the flags: it shows the area and sets the container to the
            // 528-pixel vertical height, even in horizontal form.
            if (!borderMiddle.IsVisible)
            {
                // 进入自定义合约界面的时候，如果在之前的自定义合约界面已经显示了智能交易/止损止盈选项，那么需要显示出来
                ShowOrHiddenStopInputs(true);
                CustomHelper.SetContainerSize(this, 0, VerticalTotalHeight);
                return;
            }
            if (isMiddleControlShow)
            {
                ShowOrHiddenStopInputs(true);
            }
            else
            {
                // Hiding shrinks the container: width 266 and height 259 in horizontal form,
                // height 259 only in vertical form.
                ShowOrHiddenStopInputs(false);
                if (!IsVerticalForm)
                {
                    CustomHelper.SetContainerSize(this, VerticalDefaultWidth, VerticalDefaultHeight);
                }
                else
                {
                    CustomHelper.SetContainerSize(this, 0, VerticalDefaultHeight);
                }
            }
        }

        private void DoChangeTradeBoardTypeThreeKey()
        {
            ChangeTradeBoardType();
        }

        private void DoChangeTradeBoardTypeTraditon()
        {
            ChangeTradeBoardType();
        }

        /// <summary>
        /// 切换三键下单/传统下单
        /// </summary>
        private void ChangeTradeBoardType()
        {
            // Both menu handlers call this same toggle, so every call flips the mode whichever
            // entry was chosen. The field is written directly, which skips the InitMain call in
            // the boardType setter, and the board's Name is rebuilt from the mode label and the
            // widget key.
            _boardType = _boardType == TradeBoardType.ThreeKey ? TradeBoardType.Traditional : TradeBoardType.ThreeKey;
            ChangeForm();
            if (_boardType == TradeBoardType.ThreeKey)
            {
                Name = "三键下单_" + TradeWidgetKeys.ThreeKeyBoard + "_True_True";
                return;
            }
            if (_boardType == TradeBoardType.Traditional)
            {
                Name = "传统下单_" + TradeWidgetKeys.TraditionalBoard + "_True_True";
            }
        }
        #endregion

        #region 布局辅助
        /// <summary>
        /// Each call returns a new small-font label, because one TextBlock can occupy only one
        /// cell.
        /// </summary>
        protected TextBlock GetStopMarkTextBlock(string text, HorizontalAlignment horizontalAlignment = HorizontalAlignment.Left)
        {
            TextBlock textBlock = new TextBlock
            {
                HorizontalAlignment = horizontalAlignment,
                VerticalAlignment = VerticalAlignment.Center,
                Text = text
            };
            textBlock.SetResourceReference(Control.FontSizeProperty, FontKeys.Smaller);
            return textBlock;
        }

        /// <summary>
        /// Empties the five layout grids, definitions included. borderMiddle, the dock panels and
        /// the smart control keep their contents; the layout methods detach those themselves.
        /// </summary>
        protected void RemoveAllGridChildren()
        {
            List<Grid> grids = new List<Grid>();
            grids.Add(gridMain);
            grids.Add(gridPriceVolume);
            grids.Add(gridStop);
            grids.Add(gridTradeBtn);
            grids.Add(gridContractCondition);
            foreach (Grid grid in grids)
            {
                RemoveChildrenFromGrid(grid);
            }
        }

        /// <summary>
        /// A null grid is skipped. Clearing Children frees each child to be placed in another
        /// panel.
        /// </summary>
        protected void RemoveChildrenFromGrid(Grid grid)
        {
            if (grid == null)
            {
                return;
            }
            grid.RowDefinitions.Clear();
            grid.ColumnDefinitions.Clear();
            grid.Children.Clear();
        }

        /// <summary>
        /// 显示或隐藏中间的止损止盈/智能交易区域
        /// </summary>
        private void ShowOrHiddenStopInputs(bool isShow)
        {
            // Requires the current layout to exist already: the vertical form reads gridMain rows
            // 1 and 2, the horizontal form columns 1 and 2, and those exist only after a
            // ChangeFormTo call.
            if (isShow)
            {
                borderMiddle.Visibility = Visibility.Visible;
                if (IsVerticalForm)
                {
                    if (_isSmartTradeSettingItemChecked)
                    {
                        // In vertical form the middle row is capped at 325 pixels for smart trade
                        // or 225 for the stop panel, and the divider row above it keeps 1 pixel.
                        gridMain.RowDefinitions[2].MaxHeight = _verticalSmartRowMaxHeight;
                    }
                    else
                    {
                        gridMain.RowDefinitions[2].MaxHeight = _verticalStopRowMaxHeight;
                    }
                    gridMain.RowDefinitions[1].MaxHeight = 1;
                }
                else
                {
                    if (_isSmartTradeSettingItemChecked)
                    {
                        gridMain.ColumnDefinitions[2].MaxWidth = _horizontalSmartColumnMaxWidth;
                    }
                    else
                    {
                        gridMain.ColumnDefinitions[2].MaxWidth = _horizontalStopColumnMaxWidth;
                    }
                    gridMain.ColumnDefinitions[1].MaxWidth = 1;
                }
            }
            else
            {
                // Hiding collapses the border and sets the caps of the middle row or column and
                // its divider to 0, so no gap remains.
                borderMiddle.Visibility = Visibility.Collapsed;
                if (IsVerticalForm)
                {
                    gridMain.RowDefinitions[2].MaxHeight = 0;
                    gridMain.RowDefinitions[1].MaxHeight = 0;
                }
                else
                {
                    gridMain.ColumnDefinitions[2].MaxWidth = 0;
                    gridMain.ColumnDefinitions[1].MaxWidth = 0;
                }
            }
            // Hiding the area also clears the stop control's data.
            if (!isShow && unitLossProfit != null)
            {
                unitLossProfit.ClearData();
            }
            // When the stop panel is shown, UpdateDynamicTrackShow resets row 7 of gridStop for
            // the horizontal form.
            if (isShow && _isStopSettingItemChecked)
            {
                UpdateDynamicTrackShow();
            }
        }

        /// <summary>
        /// 获取实际的下单价格
        /// </summary>
        protected double GetRealOpenOrderPrice(OrderSide orderSide = OrderSide.Buy)
        {
            // A number in the text wins, so "3500" gives 3500. "超价" uses the over-price against
            // the opposite side, so a buy is priced against SHORT. Any other text becomes an order
            // type priced from the quote for this side. Without a QuoteManager instance the price
            // stays 0.
            Jalsavan.Sdk.Code_F code = CurrentCode;
            if (double.TryParse(inputPrice.Text, out double inputValue))
            {
                return inputValue;
            }
            double price = 0;
            if (inputPrice.Text.Equals("超价"))
            {
                PosSide posSide = orderSide == OrderSide.Buy ? PosSide.SHORT : PosSide.LONG;
                price = TradeHelper.GetOverPrice(code, posSide);
            }
            else
            {
                OrderType orderType = TradeHelper.GetOrderType(inputPrice.Text);
                QuoteManager.Instance?.GetOrderQuote(code.InstrumentId, orderType, orderSide, out price);
            }
            return price;
        }

        /// <summary>
        /// 获取最大可开手数
        /// </summary>
        private async Task<int> GetMaxLots()
        {
            // The result starts at 1 and is returned unchanged when no quote exists for the
            // instrument. The margin for one speculative lot at the last price is fetched before
            // the asset info.
            int maxLots = 1;
            if (!QuoteManager.Instance.GetQuoteInfo(CurrentCode.InstrumentId, out Quote.QuoteInfo quoteInfo))
            {
                return maxLots;
            }
            MarginInfo margin = await TradeCallerExtension.GetMargin(_accountControl.GetSelectedAccount(), CurrentCode, quoteInfo.LastPrice, 1, HedgeFlag.Speculation);
            AssetInfo asset = AppService.TradeDataCenter.GetAssetInfo(_accountControl.GetSelectedAccount());
            if (asset == null)
            {
                return maxLots;
            }
            // Funds come from the available amount when LotsType is 0; otherwise the MarketEquity
            // setting picks the floored market value or the floored current balance.
            double funds = 0;
            if (AppService.ConfigAccessor.GetTradeSettingProperty(s => s.LotsType, CurrentCode.ProductClass) == 0)
            {
                funds = asset.Available;
            }
            else if (AppService.ConfigAccessor.GetProperty<TradeSettings, bool>(s => s.Common.MarketEquity))
            {
                funds = Math.Floor(asset.MarketValue);
            }
            else
            {
                funds = Math.Floor(asset.CurrentBalance);
            }
            // Negative funds give 0 lots. Otherwise the funds are divided by the long margin
            // through Divide with 0 as its second argument, and the result is truncated by the int
            // cast.
            maxLots = funds < 0 ? 0 : (int)Convert.ToDouble(funds).Divide(margin.MarginLong, 0);
            return maxLots;
        }
        #endregion

        #region 配置
        public override string GetOtherConfig()
        {
            // Saved as two booleans joined by a comma, stop flag first, for example "True,False".
            return _isStopSettingItemChecked.ToString() + "," + _isSmartTradeSettingItemChecked.ToString();

        }
        public override void SetOtherConfig(string config)
        {
            // Example: "False,True" selects smart trade. A single value sets only the stop flag
            // and leaves smart as it was, and an unparsable value becomes false because
            // bool.TryParse writes false on failure. Both flags can end up true; the layouts then
            // show gridStop.
            var configList = config.Split(',');
            bool.TryParse(configList[0], out _isStopSettingItemChecked);
            if (configList.Count() > 1)
            {
                bool.TryParse(configList[1], out _isSmartTradeSettingItemChecked);
            }
        }
        #endregion
        #endregion
    }
}
