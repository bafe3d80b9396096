/*
 * Lets the user open a futures position with a stop order attached, set by ticks, by trigger
 * prices or by a trailing distance, and refreshes the quote line, holdings, lot ceiling and
 * expected loss/profit as quotes and inputs change. The constructor builds the layout first, then
 * wires handlers, then seeds data, and later steps rely on that order. Quote pushes and input
 * edits lead to GetRealOpenOrderPrice, which turns the order price box into a number or NaN, and
 * every price-dependent step skips its work on NaN. UpdateExpected rebuilds the preview and feeds
 * figures to whichever of the two lazily built popups is open. Each popup is shared by a loss box
 * and a profit box, and its PlacementTarget decides which box it writes back to. Submit narrows
 * the combo's stop type by which boxes hold numbers and sends the result with the parsed inputs.
 */
using Flight.API;
using Flight.Base;
using Flight.Product.Controls;
using Flight.Quote;
using Flight.Sdk;
using Privotec.Api.Quotes;
using Privotec.CompositeControl;
using Privotec.Core;
using Privotec.Interface;
using Privotec.Sdk;
using Privotec.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Flight.BusinessModule;
using Flight.TradeCenter;
using Privotec.UI;
using Privotec.UI.Controls;
using Jalsavan.Sdk;
using Privotec.CompositeControl.Contorls;
using Extension = Flight.Base.Extension;

namespace Flight.Product
{
    /// <summary>
    /// Dialog that opens a futures position and attaches a stop order set by ticks, by trigger
    /// prices or by a trailing distance. Quote, holdings, maximum lots and expected loss/profit are
    /// refreshed from quote pushes and from input changes.
    /// </summary>
    public class StopLossOpenWindow : TradeWindow, IDisposable
    {
        #region 控件
        // window layout
        private Grid _gridWindow = new Grid();
        /// <summary>
        /// InitMain collapses the maximize and minimize buttons of this group, so they are not
        /// shown.
        /// </summary>
        private FlightSystemButtonGroup _systemBtns = new FlightSystemButtonGroup
        {
            HorizontalAlignment = HorizontalAlignment.Right,
            VerticalAlignment = VerticalAlignment.Top
        };
        /// <summary>
        /// Created in InitMain. Its CodeChanged event drives contract switching, and the validate
        /// rules build a contract from its text at validation time.
        /// </summary>
        private FlightSecuritySearch _searchBox;
        /// <summary>
        /// The last, upper and lower price blocks have a hand cursor because clicking them copies
        /// the shown price into the order price box or the focused trigger box. The rise-rate block
        /// has no click handler.
        /// </summary>
        private TextBlock _txtLastPx = new TextBlock { Width = 60, VerticalAlignment = VerticalAlignment.Center, Cursor = Cursors.Hand };
        private TextBlock _txtUpDownRate = new TextBlock { Width = 70, VerticalAlignment = VerticalAlignment.Center };
        private TextBlock _txtUpperPx = new TextBlock { Width = 60, VerticalAlignment = VerticalAlignment.Center, Cursor = Cursors.Hand };
        private TextBlock _txtLowerPx = new TextBlock { Width = 60, VerticalAlignment = VerticalAlignment.Center, Cursor = Cursors.Hand };
        /// <summary>
        /// Filled with Run inlines by UpdatePosDetail and cleared at the start of every call.
        /// </summary>
        private TextBlock _tbPosDetail = new TextBlock { Margin = new Thickness(0, 10, 0, 0) };

        /// <summary>
        /// Holds either a number or a price-type label. GetRealOpenOrderPrice turns either one into
        /// a usable price.
        /// </summary>
        private FlightDoubleTextBoxSpin _txtOrderPrice;
        /// <summary>
        /// Parsed as an int by submit and by UpdateExpected. RestoreDefaultVolumn resets it at
        /// start and on every contract switch.
        /// </summary>
        private FlightNumberTextBoxSpin _txtOrderVolumn = new FlightNumberTextBoxSpin
        {
            OnlyShowNumPopup = true,
            Width = 100,
            Height = 24,
            Margin = new Thickness(20, 0, 0, 0)
        };
        /// <summary>
        /// Shows the resolved price under the order price box, and only while that box holds a
        /// label rather than a number.
        /// </summary>
        private TextBlock _txtPrice = new TextBlock
        {
            HorizontalAlignment = HorizontalAlignment.Center,
            Margin = new Thickness(0, 5, 15, 0),
            Visibility = Visibility.Collapsed
        };
        /// <summary>
        /// Shows the lot ceiling as "≤n". Clicking it copies n into the volume box.
        /// </summary>
        private TextBlock _txtLimit = new TextBlock
        {
            HorizontalAlignment = HorizontalAlignment.Center,
            Opacity = 0.38
        };
        /// <summary>
        /// The checked state of this radio is the only source CurrentOrderSide reads. The sell
        /// radio is not consulted.
        /// </summary>
        private BuySellRadioButton _rbBuy = new BuySellRadioButton
        {
            Content = "买入",
            IsBuy = true,
            IsChecked = true,
            Width = 72,
            Height = 24,
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center
        };
        private BuySellRadioButton _rbSell = new BuySellRadioButton
        {
            Content = "卖出",
            IsBuy = false,
            Width = 72,
            Height = 24,
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center
        };
        /// <summary>
        /// Its items are enum description strings. Both InitStopLossProfitInputs and
        /// CondiOrderData.GetStopType work from the selected item's text.
        /// </summary>
        private ComboBox _comboLossProfitType = new ComboBox
        {
            Height = 24,
            Width = 142,
            VerticalContentAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Left
        };
        /// <summary>
        /// OnSubmit decides whether to close after sending by reading the TradeSettings flag, not
        /// this checkbox's IsChecked.
        /// </summary>
        public CheckBox _cbCloseWindowWhenInsertOrder;
        /// <summary>
        /// IsDefault is false, so in WPF Enter does not click this button. Sending goes through
        /// OnSubmit only.
        /// </summary>
        private OkButton _btnSubimt = new OkButton
        {
            IsDefault = false,
            Content = "开仓",
            Width = 70,
            Height = 28,
            Margin = new Thickness(0, 0, 8, 0),
            VerticalAlignment = VerticalAlignment.Top,
            HorizontalAlignment = HorizontalAlignment.Right
        };
        private Button _btnCancel = new DialogButton
        {
            Content = "取消",
            Width = 70,
            Height = 28,
            VerticalAlignment = VerticalAlignment.Top,
            HorizontalAlignment = HorizontalAlignment.Right
        };
        /// <summary>
        /// Built in InitMain with the usage notes as its tooltip. A click opens a help window.
        /// </summary>
        private FlightTransparentButton _questionButton;

        /// <summary>
        /// The two tick labels and boxes are in _listLossProfit and are visible only in tick mode.
        /// </summary>
        private TextBlock _tbStopLossPoint = new TextBlock { Text = "止损跳点：", Margin = new Thickness(18, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center }; // 止损跳点：
        private TextBlock _tbStopProfitPoint = new TextBlock { Text = "止盈跳点：", Margin = new Thickness(18, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center }; // 止盈跳点：
        /// <summary>
        /// An empty tick box means that side is not set. GetCurrentStopOrderType and submit both
        /// treat unparsable text that way, and the watermark marks it.
        /// </summary>
        private FlightNumberTextBoxSpin _txtStopLossPoint = new FlightNumberTextBoxSpin(999999, 0, true)
        {
            IsShowPopup = false,
            Width = 70,
            Height = 24,
            Margin = new Thickness(5, 0, 0, 0),
            VerticalAlignment = VerticalAlignment.Center,
            WaterMark = "未开启"
        };
        private FlightNumberTextBoxSpin _txtStopProfitPoint = new FlightNumberTextBoxSpin(999999, 0, true)
        {
            IsShowPopup = false,
            Width = 70,
            Height = 24,
            Margin = new Thickness(5, 0, 0, 0),
            VerticalAlignment = VerticalAlignment.Center,
            WaterMark = "未开启"
        };
        /// <summary>
        /// The trigger-price labels and boxes are visible only in price mode. The boxes themselves
        /// are created in InitMain.
        /// </summary>
        private TextBlock _tbLossTrigger = new TextBlock { Text = "止损触发价：", Margin = new Thickness(18, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };  // 止损触发价：
        private TextBlock _tbProfitTrigger = new TextBlock { Text = "止盈触发价：", Margin = new Thickness(18, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center }; // 止盈触发价：
        private FlightDoubleOnlyTextBoxSpin _txtStopLossTriggerPrice;
        private FlightDoubleOnlyTextBoxSpin _txtStopProfitTriggerPrice;
        /// <summary>
        /// Holds the trailing checkbox, its tip icon and the distance box. It is added to
        /// _listLossProfit only when condition orders are supported.
        /// </summary>
        private StackPanel _stackDynamicTrack;
        private CheckBox _cbDynamicTrack;
        private FlightDoubleOnlyTextBoxSpin _txtTrackUnit;
        /// <summary>
        /// Written only by UpdateExpected, with one line per side joined by a carriage return.
        /// </summary>
        private TextBlock _tbExpected = new TextBlock
        {
            Opacity = 0.38,
            VerticalAlignment = VerticalAlignment.Bottom
        };
        #endregion

        #region 业务依赖字段
        /// <summary>
        /// Stays 0 until a contract switch without a cached quote subscribes, and then holds
        /// QuoteManager's InstanceID as the request ID.
        /// </summary>
        private int _quoteSubRequestID;
        /// <summary>
        /// 期权合约合法性校验依赖行情数据, 为了保证在初始化和切换合约时，校验规则能得到正确的结果, 在最新价到断时判断是否需要更新灰字行情以及价格框数据
        /// </summary>
        private bool _isNeedRefreshPriceInputs;
        /// <summary>
        /// Each UpdateExpected call takes the next value. After awaiting the margin, a call whose
        /// value is no longer the latest drops its result, so only the newest call writes the
        /// preview.
        /// </summary>
        private int _expectedVersion;
        /// <summary>
        /// Every element the stop-type combo shows or hides. SetPriceInputsVisibility shows the
        /// ones passed in and collapses the rest of this list.
        /// </summary>
        List<UIElement> _listLossProfit = new List<UIElement>();
        /// <summary>
        /// Backing field for CurrentCode. The constructor writes it directly, and later switches go
        /// through the property.
        /// </summary>
        Code_F _currentCode;
        /// <summary>
        /// Setting the same contract is a no-op. A real change marks the price inputs for refresh
        /// on the next quote push, because they may have no quote data yet.
        /// </summary>
        private Code_F CurrentCode
        {
            get => _currentCode;
            set
            {
                // 如果合约一致则不将CurrentCode进行重赋值
                if (_currentCode.Equals(value))
                    return;
                _isNeedRefreshPriceInputs = true;
                _currentCode = value;
            }
        }
        /// <summary>
        /// Null when the variety is unknown; callers that read PriceStep directly assume a known
        /// variety.
        /// </summary>
        private VarietyInfo CurrentVariety
        {
            get
            {
                // The variety code is the key into VarietyManager.VarietyInfos, and an unknown key
                // gives null.
                var varCode = CurrentCode.GetVarietyCode();
                if (!VarietyManager.VarietyInfos.ContainsKey(varCode))
                    return null;
                return VarietyManager.VarietyInfos[varCode];
            }
        }
        /// <summary>
        /// The side comes from the buy radio button, and the setter ignores its value. It reruns
        /// everything that depends on the side: order price, base price and validation, stop inputs
        /// and the lot limit.
        /// </summary>
        private OrderSide CurrentOrderSide
        {
            // A null IsChecked counts as Sell, as does false.
            get => _rbBuy.IsChecked.HasValue && _rbBuy.IsChecked.Value ? OrderSide.Buy : OrderSide.Sell;
            set
            {
                // Both radios call the setter on Checked, and by then the buy radio already shows
                // the new side, so the getter used below agrees with the value passed in.
                UpdateOrderPriceTextBox();
                UpdateActualOpenPrice();
                // 买卖方向将直接影响价差和卖仓对手|超价的换算, 需在此处主动刷新监听他们的控件（买卖方向CodeF/开仓手数/报价类型等， 需要同步修改FlightDoubleTextBoxSpin）
                // 发现将其抽离出 FlightDoubleTextBoxSpin 并不好, 这样的话基类每个订阅者都需要去识别 CurrentOrderSide/Volumn/CurrentCode这些属性去判断是否要刷新价差联动逻辑
                InitStopLossProfitInputs();
                // The price box also tracks the side for its own base-price conversion, so it is
                // told after the stop inputs are refreshed.
                _txtOrderPrice.BasePriceOrderSide = CurrentOrderSide;

                // Fire and forget; the Task result is not observed.
                UpdateLimit();
            }
        }

        /// <summary>
        /// Tick-mode popup and its input control. Both are built on first show and stay null until
        /// then.
        /// </summary>
        private NonTopmostPopup _stopPointPopup;
        private PriceOtherInputControl _stopPointOtherInputControl;
        /// <summary>
        /// Price-mode popup and its input control, with the same lazy lifetime as the tick-mode
        /// pair.
        /// </summary>
        private NonTopmostPopup _stopPricePopup;
        private PriceOtherInputControl _stopPriceOtherInputControl;
        /// <summary>
        /// The trading account used for margin, holdings, asset and contract queries and for the
        /// order itself.
        /// </summary>
        public BrokerAccount Account { set; get; }
        #endregion

        #region Construct
        /// <summary>
        /// Toggles the dialog. When it is already open it is closed; otherwise a new one is shown
        /// once condition orders are supported and the stop-order agreement step passes.
        /// </summary>
        public static async void ShowStopLossOpenWindow(BrokerAccount account)
        {
            // Without condition-order support for the account nothing happens, neither an open nor
            // a close.
            if (!AppService.GetService<IConditionSwitchService>().SupportCondiOrder(account))
                return;

            // The stop-order agreement step must succeed before the window is toggled.
            var result = await StopOrderSign.Process(2, account);
            if (result.IsError)
            {
                // Error code -10 is left without a tip. The other errors are shown.
                if (result.ErrorNo != -10)
                    MessageTipWindowShow.GlobalTipShow(result.ErrorMsg, TipIconKeys.Fail);

                return;
            }
            // At most one instance is kept open. Calling again while it is open closes it.
            var stopLossOpenWin = AppManager.GetInstance().GetOpenedWin<StopLossOpenWindow>();
            if (stopLossOpenWin == null)
            {
                stopLossOpenWin = new StopLossOpenWindow(account);
                stopLossOpenWin.Show();
            }
            else
            {
                stopLossOpenWin.Close();
            }
        }

        /// <summary>
        /// Construction order matters: layout, then fonts that need the created controls, then
        /// handlers, then data, then content and window events.
        /// </summary>
        public StopLossOpenWindow(BrokerAccount account):base(false)
        {

            // Written to the field, not the property; the property setter reads the field first
            // and would also flag a refresh.
            _currentCode = UserManager.Current.MainCode;
            Account = account;

            // The caption bar is hidden because InitMain builds its own title row with the system
            // buttons and the help button.
            HideCaptionBar();
            this.SetBackgroundKey(BrushKeys.F1);
            this.SetForegroundKey(BrushKeys.DataUnchanged);
            this.SetFontSizeKey(FontKeys.Normal);
            // InitMain must run before BindEvents and InitData, since those use controls created
            // there, such as _searchBox, _txtOrderPrice and the trigger boxes.
            this.InitMain();
            // These font and brush keys are applied after InitMain because _searchBox is created
            // there.
            _searchBox.SetFontSizeKey(FontKeys.Small);
            _comboLossProfitType.SetFontSizeKey(FontKeys.Small);
            _tbPosDetail.SetResourceReference(Control.FontSizeProperty, FontKeys.Smaller);
            _txtLimit.SetResourceReference(Control.FontSizeProperty, FontKeys.Smaller);
            _txtPrice.SetResourceReference(Control.FontSizeProperty, FontKeys.Smaller);

            _tbExpected.SetResourceReference(Control.FontSizeProperty, FontKeys.Small);
            _tbExpected.SetForegroundKey(BrushKeys.C1);
            _txtLimit.SetForegroundKey(BrushKeys.C1);

            SetShowInTaskbar(false);
            // Fixed size, centred on screen. The grid rows in InitMain are sized in pixels to fit
            // it.
            Width = 698;
            Height = 377;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            // InitData sets the combo item after the handlers are attached, so
            // OnLossProfitTypeChanged runs once here and writes the setting back.
            this.BindEvents();
            this.InitData();

            // The content is set only after InitData, so the controls already hold their seeded
            // values when they appear.
            Content = _gridWindow;
            this.EnableDragging();
            // There are two Closing handlers: this one drops the quote subscription, and
            // Window_Closing detaches the ReadyDataed handler.
            Closing += StopLossOpenWindow_Closing;

            // 处理一些弹窗淡出的问题
            PreviewMouseDown += StopLossOpenWindow_PreviewMouseDown;
            // Preview events tunnel from the window down to the target, so the window handler runs
            // before these four box handlers on the same click.
            _txtStopLossPoint.PreviewMouseDown += TxtStopLossPoint_PreviewMouseDown;
            _txtStopProfitPoint.PreviewMouseDown += TxtStopProfitPoint_PreviewMouseDown;
            _txtStopLossTriggerPrice.PreviewMouseDown += TxtStopLossTriggerPrice_PreviewMouseDown;
            _txtStopProfitTriggerPrice.PreviewMouseDown += TxtStopProfitTriggerPrice_PreviewMouseDown;

            // Shows the first-use tip for stop-order trading under this key.
            UseTradeTipWindow.ShowTipWindow("FirstUseStopOrderTrade");
            // Deactivating the window closes both popups. They are built with StaysOpen, so they
            // would otherwise stay up over other windows.
            Deactivated += StopLossOpenWindow_Deactivated;
            // Reports the window opening with the contract's product class description and the
            // window title.
            CbasCenter.SendCbas(InfoIDs.A2_TRADE_WINDOW, FKeyInput.None, FMouseInput.None, CurrentCode.ProductClass.GetEnumDescription(), "止损开仓");

            // 修正开仓后开仓弹窗置底的问题
            Owner = Application.Current.MainWindow;
        }

        /// <summary>
        /// The StopType argument has no effect when hiding. The hide branch closes the popup
        /// whatever box it sits on.
        /// </summary>
        private void StopLossOpenWindow_Deactivated(object sender, EventArgs e)
        {
            SetStopPointPopUp(false, StopType.StopLoss);
            SetStopPricePopUp(false, StopType.StopLoss);
        }

        private void StopLossOpenWindow_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A click inside any up/down text box leaves the popups alone, so that box's own
            // handler decides. A click anywhere else closes both.
            if (Privotec.Sdk.Helpers.FindVisualParent<FlightTextBoxWithUpDown>(e.OriginalSource as UIElement) != null)
                return;

            SetStopPointPopUp(false, StopType.StopLoss);
            SetStopPricePopUp(false, StopType.StopLoss);
        }
        #region Event
        private void TxtStopProfitTriggerPrice_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // One popup instance serves both the loss and the profit box. Closing it first lets it
            // reopen on the profit box with fresh placement.
            if(IsStopLossPrice())
                SetStopPricePopUp(false, StopType.StopLoss);

            SetStopPricePopUp(true, StopType.StopProfit);
            // UpdateExpected runs after showing so the newly opened popup gets the current side,
            // open price, margin and volume. The returned task is not awaited.
            UpdateExpected();
            // Reports which box was clicked, here the profit trigger price.
            CbasCenter.SendCbas(InfoIDs.A2_TRADE_WINDOW, FKeyInput.None, FMouseInput.None, CurrentCode.ProductClass.GetEnumDescription(), "止损开仓", "止盈触发价");
        }

        private void TxtStopLossTriggerPrice_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // This closes only when the popup sits on the other box, so a click on the same box
            // keeps it open.
            if (IsStopProfitPrice())
                SetStopPricePopUp(false, StopType.StopLoss);

            SetStopPricePopUp(true, StopType.StopLoss);
            UpdateExpected();
            CbasCenter.SendCbas(InfoIDs.A2_TRADE_WINDOW, FKeyInput.None, FMouseInput.None, CurrentCode.ProductClass.GetEnumDescription(), "止损开仓", "止损触发价");
        }

        private void TxtStopProfitPoint_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Same close-then-reopen pattern for the shared tick popup. Clicking the profit box
            // while the popup sits on the loss box closes it, and it then reopens beside the
            // profit box.
            if (IsStopLossPoint())
                SetStopPointPopUp(false, StopType.StopLoss);
            SetStopPointPopUp(true, StopType.StopProfit);
            // Refreshing here feeds the tick popup the gap and money for the box it now sits on.
            UpdateExpected();
            CbasCenter.SendCbas(InfoIDs.A2_TRADE_WINDOW, FKeyInput.None, FMouseInput.None, CurrentCode.ProductClass.GetEnumDescription(), "止损开仓", "止盈跳点");
        }

        private void TxtStopLossPoint_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (IsStopProfitPoint())
                SetStopPointPopUp(false, StopType.StopLoss);
            // Re-targeting happens even when the popup is already on this box, and then it simply
            // stays open.
            SetStopPointPopUp(true, StopType.StopLoss);
            UpdateExpected();
            CbasCenter.SendCbas(InfoIDs.A2_TRADE_WINDOW, FKeyInput.None, FMouseInput.None, CurrentCode.ProductClass.GetEnumDescription(), "止损开仓", "止损跳点");
        }

        /// <summary>
        /// The popup is built lazily on first show, with the stop type of that first call. Later
        /// calls only move its PlacementTarget, so the control's own StopType stays at the first
        /// value.
        /// </summary>
        private void SetStopPointPopUp(bool isShow, StopType stopType = StopType.StopLoss)
        {
            if (isShow)
            {
                if (_stopPointPopup == null)
                {
                    // 构建“止损跳点”价差输入框
                    _stopPointOtherInputControl = new PriceOtherInputControl(CurrentCode);
                    // Its TriggerPriceChanged writes ticks back into whichever tick box the popup
                    // sits on.
                    _stopPointOtherInputControl.TriggerPriceChanged += StopPointOtherInputControl_TriggerPriceChanged;
                    _stopPointOtherInputControl.SendCbasString += StopPointOtherInputControl_SendCbasString;
                    _stopPointOtherInputControl.Account = Account;
                    // Set once here, so the control keeps the stop type of the first box that
                    // opened it.
                    _stopPointOtherInputControl.StopType = stopType;
                    _stopPointOtherInputControl.SetConditionStyle(StopOrderType.StopPoint);
                    var popBorder1 = new Border
                    {
                        BorderThickness = new Thickness(1)
                    };
                    popBorder1.SetBorderBrushKey(BrushKeys.T3);
                    popBorder1.Child = _stopPointOtherInputControl;

                    // StaysOpen is true, so WPF does not close it on an outside click. The
                    // window's mouse-down and deactivate handlers close it instead.
                    _stopPointPopup = new NonTopmostPopup
                    {
                        StaysOpen = true,
                        AllowsTransparency = true,
                        Placement = PlacementMode.Right,
                        Child = popBorder1,
                        HorizontalOffset = 1,
                        VerticalOffset = 1
                    };
                    // The popup is anchored to the window so it follows it; the placement target
                    // below then picks the box it sits beside.
                    _stopPointPopup.SetPopupPlacementTarget(Window.GetWindow(this));
                }

                // Only the placement target changes between the loss and profit boxes. The IsStop…
                // helpers read this to decide which box is active.
                if (stopType == StopType.StopLoss)
                    _stopPointPopup.PlacementTarget = _txtStopLossPoint;
                else
                    _stopPointPopup.PlacementTarget = _txtStopProfitPoint;

                // An open popup is left as it is, so repeated clicks do not re-focus the window.
                if (!_stopPointPopup.IsOpen)
                {
                    // A popup is not opened without a numeric order price; a label such as the
                    // opponent price keeps it closed.
                    if (!double.TryParse(_txtOrderPrice.Text, out double price))
                    {
                        _stopPointPopup.IsOpen = false;
                        return;
                    }

                    // Focus moves to the window first, so the textbox loses keyboard focus before
                    // the popup opens.
                    Focus();
                    _stopPointPopup.IsOpen = true;
                }
            }
            else
            {
                // Hiding a popup that was never built or is already closed does nothing.
                if (_stopPointPopup != null && _stopPointPopup.IsOpen)
                    _stopPointPopup.IsOpen = false;
            }
        }

        /// <summary>
        /// Same lazy build and reuse pattern as the tick popup, for the trigger-price boxes.
        /// </summary>
        private void SetStopPricePopUp(bool isShow, StopType stopType = StopType.StopLoss)
        {
            if (isShow)
            {
                if (_stopPricePopup == null)
                {
                    // 构建“止损触发价”价差输入框
                    _stopPriceOtherInputControl = new PriceOtherInputControl(CurrentCode);
                    // Its TriggerPriceChanged writes a price back into the trigger box the popup
                    // sits on.
                    _stopPriceOtherInputControl.TriggerPriceChanged += PriceOtherInputControl_TriggerPriceChanged;
                    _stopPriceOtherInputControl.SendCbasString += StopPriceOtherInputControl_SendCbasString;
                    _stopPriceOtherInputControl.Account = Account;
                    _stopPriceOtherInputControl.StopType = stopType;
                    _stopPriceOtherInputControl.SetConditionStyle(StopOrderType.ProfitOnly);
                    var popBorder1 = new Border
                    {
                        BorderThickness = new Thickness(1)
                    };
                    popBorder1.SetBorderBrushKey(BrushKeys.T3);
                    popBorder1.Child = _stopPriceOtherInputControl;
                    _stopPricePopup = new NonTopmostPopup
                    {
                        StaysOpen = true,
                        AllowsTransparency = true,
                        Placement = PlacementMode.Right,
                        Child = popBorder1,
                        HorizontalOffset = 1,
                        VerticalOffset = 1
                    };
                    // Anchored to the window like the tick popup, so it follows the window and
                    // sits beside the chosen box.
                    _stopPricePopup.SetPopupPlacementTarget(Window.GetWindow(this));
                }

                if (stopType == StopType.StopLoss)
                    _stopPricePopup.PlacementTarget = _txtStopLossTriggerPrice;
                else
                    _stopPricePopup.PlacementTarget = _txtStopProfitTriggerPrice;

                // The same numeric order-price check as the tick popup applies before opening.
                if (!_stopPricePopup.IsOpen)
                {
                    if (!double.TryParse(_txtOrderPrice.Text, out double price))
                    {
                        _stopPricePopup.IsOpen = false;
                        return;
                    }

                    Focus();
                    _stopPricePopup.IsOpen = true;
                }
            }
            else
            {
                if (_stopPricePopup != null && _stopPricePopup.IsOpen)
                    _stopPricePopup.IsOpen = false;
            }
        }

        /// <summary>
        /// Reports a popup action labelled by the box the popup sits on. Any placement other than
        /// the profit box is reported as the loss box.
        /// </summary>
        private void StopPriceOtherInputControl_SendCbasString(PriceOtherInputControl priceOtherInputControl, string action)
        {
            if (_stopPricePopup == null)
                return;

            if (_stopPricePopup != null && _stopPricePopup.PlacementTarget == _txtStopProfitTriggerPrice)
            {
                CbasCenter.SendCbas(InfoIDs.A2_TRADE_WINDOW, FKeyInput.None, FMouseInput.None, CurrentCode.ProductClass.GetEnumDescription(), "止损开仓", "止盈触发价", action);
            }
            else
            {
                CbasCenter.SendCbas(InfoIDs.A2_TRADE_WINDOW, FKeyInput.None, FMouseInput.None, CurrentCode.ProductClass.GetEnumDescription(), "止损开仓", "止损触发价", action);

            }
        }
        /// <summary>
        /// Tick-mode counterpart. Only the loss tick box gives the loss label, and any other
        /// placement is reported as the profit tick box.
        /// </summary>
        private void StopPointOtherInputControl_SendCbasString(PriceOtherInputControl priceOtherInputControl, string action)
        {
            if (_stopPointPopup == null)
                return;

            if (_stopPointPopup.PlacementTarget == _txtStopLossPoint)
            {
                CbasCenter.SendCbas(InfoIDs.A2_TRADE_WINDOW, FKeyInput.None, FMouseInput.None, CurrentCode.ProductClass.GetEnumDescription(), "止损开仓", "止损跳点", action);
            }
            else
            {
                CbasCenter.SendCbas(InfoIDs.A2_TRADE_WINDOW, FKeyInput.None, FMouseInput.None, CurrentCode.ProductClass.GetEnumDescription(), "止损开仓", "止盈跳点", action);
            }
        }

        /// <summary>
        /// The popup writes back into whichever box it is attached to. With no popup,
        /// IsStopProfitPrice is false, so the loss box is written.
        /// </summary>
        private void PriceOtherInputControl_TriggerPriceChanged(bool isNull, long point, double price, double priceDiff)
        {
            // isNull clears the box, which counts as not set. After load, the text change runs
            // UpdateExpected again through the TextChanged handler.
            if (IsStopProfitPrice())
                _txtStopProfitTriggerPrice.Text = isNull ? String.Empty : price.ToString();
            else
                _txtStopLossTriggerPrice.Text = isNull ? String.Empty : price.ToString();
        }

        private void StopPointOtherInputControl_TriggerPriceChanged(bool isNull, long point, double price, double priceDiff)
        {
            // Points go back as whole ticks. An isNull callback empties the box so that side drops
            // out of the narrowed stop type.
            if (IsStopProfitPoint())
                _txtStopProfitPoint.Text = isNull ? String.Empty : point.ToString();
            else
                _txtStopLossPoint.Text = isNull ? String.Empty : point.ToString();
        }

        /// <summary>
        /// Unsubscribe happens only for an ID set by a contract switch; 0 means no subscription was
        /// made here.
        /// </summary>
        private void StopLossOpenWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // A positive ID is the one stored by SearchBox_CodeChanged, and it is released when
            // the window closes.
            if (_quoteSubRequestID > 0)
            {
                QuoteManager.Instance.QuoteRequestUnSub(_quoteSubRequestID);
            }
        }

        private void InitMain()
        {
            // Outer grid: a 30-pixel title row and a star row for the body.
            _gridWindow.AddRows(new GridLength(30, GridUnitType.Pixel), new GridLength(1, GridUnitType.Star));
            var gridTitle = new Grid { Margin = new Thickness(20, 15, 20, 15) };

            // Body rows, top to bottom: contract line, order line, stop line, expected line, tip
            // line and button row.
            gridTitle.AddRows(new GridLength(45, GridUnitType.Pixel), new GridLength(63, GridUnitType.Pixel), new GridLength(59, GridUnitType.Pixel), new GridLength(58, GridUnitType.Pixel)
                , new GridLength(35, GridUnitType.Pixel), new GridLength());
            var dockHead = new DockPanel
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                LastChildFill = false
            };
            dockHead.SetBackgroundKey(BrushKeys.F3);

            var labelTitle = new Label
            {
                Content = "止损开仓",
                Margin = new Thickness(9, 0, 0, 0),
                VerticalAlignment = VerticalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center
            };
            labelTitle.SetForegroundKey(BrushKeys.C1);

            // 问号说明
            var questionTip = "1.止损条件在委托成交后会自动转化为损盈单，\n损盈单在云端运行，软件关闭后仍然有效。\n2.限价止损/止盈单设定的基准价格根据\"交易设置-\n期货/期权交易-止盈止损\"中基准价的设置确定。\n3.动态止损设定的基准价格为最新价。";
            var questionImage = new PrivotecIcon("GeometryGroup.Question")
            { Width = 13, Height = 13, HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Center };
            _questionButton = new FlightTransparentButton { Content = questionImage, ToolTip = questionTip, Visibility = Visibility.Visible, Width = 20, HorizontalAlignment = HorizontalAlignment.Right };
            _questionButton.Click += QuestionButton_Click;
            // The title docks left and the system buttons dock right. The help button fills the
            // remaining space but aligns right, so it sits just left of the system buttons.
            dockHead.AddChildFLight(labelTitle, Dock.Left);
            dockHead.AddChildFLight(_systemBtns, Dock.Right);
            dockHead.AddChildFLight(_questionButton);
            _systemBtns.MaximizeButton.Visibility = Visibility.Collapsed;
            _systemBtns.MinimizeButton.Visibility = Visibility.Collapsed;

            var gridCode = new DockPanel { LastChildFill = false };
            // Created with the main code's product class. Later contract switches update
            // CurrentCode but do not rebuild this box.
            _searchBox = new FlightSecuritySearch(false, UserManager.Current.MainCode.ProductClass, FlightControllType.FutureOption)
            {
                Width = 130,
                Height = 24,
                VerticalAlignment = VerticalAlignment.Top,
                VerticalContentAlignment = VerticalAlignment.Center,
                Margin = new Thickness(0, 0, 20, 0),
                EqualType = MainCodeEqualType.Single
            };
            // Seeded with the main code's display text, the same contract that _currentCode starts
            // as.
            _searchBox.Text = UserManager.Current.MainCode.DisplayCode;
            var stackInit = new StackPanel { Orientation = Orientation.Horizontal };
            stackInit.SetResourceReference(Control.ForegroundProperty, BrushKeys.C1);

            var txtTitleLastPx = new TextBlock { Text = "最新价：", VerticalAlignment = VerticalAlignment.Center };
            var txtTitleUpDown = new TextBlock { Text = "涨跌幅：", VerticalAlignment = VerticalAlignment.Center };
            var txtTitleUp = new TextBlock { Text = "涨停：", VerticalAlignment = VerticalAlignment.Center };
            _txtUpperPx.SetForegroundKey(BrushKeys.DataRise);
            var txtTitleDown = new TextBlock { Text = "跌停：", VerticalAlignment = VerticalAlignment.Center };
            _txtLowerPx.SetForegroundKey(BrushKeys.DataFall);
            stackInit.Children.Add(txtTitleLastPx);
            stackInit.Children.Add(_txtLastPx);
            stackInit.Children.Add(txtTitleUpDown);
            stackInit.Children.Add(_txtUpDownRate);
            stackInit.Children.Add(txtTitleUp);
            stackInit.Children.Add(_txtUpperPx);
            stackInit.Children.Add(txtTitleDown);
            stackInit.Children.Add(_txtLowerPx);

            var stackRight = new StackPanel { Orientation = Orientation.Vertical };
            stackRight.Children.Add(stackInit);
            stackRight.Children.Add(_tbPosDetail);

            gridCode.AddChildFLight(_searchBox);
            gridCode.AddChildFLight(stackRight);

            // Four columns: label, side radios, price and volume. Row 1 holds the resolved price
            // hint under the price and the lot ceiling under the volume.
            var gridPrice = new Grid { Margin = new Thickness(0, 15, 0, 0) };
            gridPrice.AddColumns(new GridLength(76, GridUnitType.Pixel), new GridLength(144, GridUnitType.Pixel), new GridLength(140, GridUnitType.Pixel), new GridLength());
            gridPrice.AddRows(new GridLength(1, GridUnitType.Star), new GridLength(1, GridUnitType.Star));

            var txtOrder = new TextBlock { Text = "开仓操作：", VerticalAlignment = VerticalAlignment.Center };
            var txtOder2 = new TextBlock { Text = "元", Margin = new Thickness(4, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };
            var txtOder3 = new TextBlock { Text = "手", Margin = new Thickness(4, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };
            var stackrb = new StackPanel { Orientation = Orientation.Horizontal };
            stackrb.Children.Add(_rbBuy);
            stackrb.Children.Add(_rbSell);
            var stackPrice = new StackPanel { Orientation = Orientation.Horizontal };

            // Built with the main code's product class. SearchBox_CodeChanged later pushes the
            // current contract into it.
            _txtOrderPrice = new FlightDoubleTextBoxSpin(UserManager.Current.MainCode.ProductClass, true)
            {
                Width = 100,
                Height = 24,
                Margin = new Thickness(20, 0, 0, 0),
                IsIgnoreSpace = false,
            };
            stackPrice.Children.Add(_txtOrderPrice);
            stackPrice.Children.Add(txtOder2);

            var stackVolume = new StackPanel { Orientation = Orientation.Horizontal };
            stackVolume.Children.Add(_txtOrderVolumn);
            stackVolume.Children.Add(txtOder3);

            // AddChildFLight takes column then row here, matching the four-column, two-row layout
            // above.
            gridPrice.AddChildFLight(txtOrder, 0, 0);
            gridPrice.AddChildFLight(stackrb, 1, 0);
            gridPrice.AddChildFLight(stackPrice, 2, 0);
            gridPrice.AddChildFLight(stackVolume, 3, 0);
            gridPrice.AddChildFLight(_txtPrice, 2, 1);
            gridPrice.AddChildFLight(GetLimitControl(_txtLimit), 3, 1);

            var gridLoss = new Grid
            {
                Margin = new Thickness(0, 15, 0, 20),
                VerticalAlignment = VerticalAlignment.Top
            };
            // Three columns: label, combo and the stop inputs for the selected mode.
            gridLoss.AddColumns(new GridLength(76, GridUnitType.Pixel), new GridLength(142, GridUnitType.Pixel), new GridLength());

            var txtLossProfit = new TextBlock { Text = "止损止盈：", VerticalAlignment = VerticalAlignment.Center };

            // The range is effectively unbounded; with SupportNegative off, the validate rule
            // below is what enforces the limits.
            _txtStopLossTriggerPrice = new FlightDoubleOnlyTextBoxSpin(CurrentCode.InstrumentId, -9.99999999999999E+11, 9.99999999999999E+11)
            {
                Width = 100,
                Height = 24,
                WaterMark = "未开启",
                SupportNegative = false
            };
            _txtStopProfitTriggerPrice = new FlightDoubleOnlyTextBoxSpin(CurrentCode.InstrumentId, -9.99999999999999E+11, 9.99999999999999E+11)
            {
                Width = 100,
                Height = 24,
                WaterMark = "未开启",
                SupportNegative = false
            };

            var stackLoss = new StackPanel { Orientation = Orientation.Horizontal };
            stackLoss.Children.Add(_tbStopLossPoint);
            stackLoss.Children.Add(_txtStopLossPoint);
            stackLoss.Children.Add(_tbStopProfitPoint);
            stackLoss.Children.Add(_txtStopProfitPoint);
            stackLoss.Children.Add(_tbLossTrigger);
            stackLoss.Children.Add(_txtStopLossTriggerPrice);
            stackLoss.Children.Add(_tbProfitTrigger);
            stackLoss.Children.Add(_txtStopProfitTriggerPrice);


            gridLoss.AddChildFLight(txtLossProfit, 0, 0);
            gridLoss.AddChildFLight(_comboLossProfitType, 1, 0);
            gridLoss.AddChildFLight(stackLoss, 2, 0);

            // Shares body row 2 with gridLoss. The left margin places it past the label and combo,
            // where it overlays the space the tick and price inputs use.
            _stackDynamicTrack = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(270, 0, 0, 0),
                Visibility = Visibility.Collapsed
            };
            _cbDynamicTrack = new CheckBox()
            {
                Content = "动态追踪，回撤价差",
                Margin = new Thickness(0, 0, 4, 0),
                VerticalAlignment = VerticalAlignment.Center,
            };
            _cbDynamicTrack.SetFontSizeKey(FontKeys.Small);

            // Starts at "0" and disabled. OnDynamicTrackChecked enables it, and InitDynamicTrack
            // replaces the text when trailing mode is chosen.
            _txtTrackUnit = new FlightDoubleOnlyTextBoxSpin(CurrentCode.InstrumentId, -9.99999999999999E+11, 9.99999999999999E+11)
            {
                Width = 100,
                Height = 24,
                Text = "0",
                IsEnabled = false,
                SupportNegative = false,
                WaterMark = "未开启"
            };
            var tip = new PrivotecIcon("GeometryGroup.BlueAsk")
            {
                Width = 12,
                Margin = new Thickness(2, 0, 2, 0),
                VerticalAlignment = VerticalAlignment.Center,
                ToolTip = "多头动态追踪的触发价=最高价-回撤价差\r\n空头动态追踪的触发价=最低价+回撤价差"
            };
            // The rule builds the contract from the search box text at validation time, not from
            // CurrentCode.
            _txtTrackUnit.SetValidateRule(TextBoxContentValidateHelper.GetPriceDiffValidateRule("回撤价差",
                () => { return new Code_F(_searchBox.Text); }), true);
            _stackDynamicTrack.Children.Add(_cbDynamicTrack);
            _stackDynamicTrack.Children.Add(tip);
            _stackDynamicTrack.Children.Add(_txtTrackUnit);

            // All tick and price elements go into the toggled list. Which ones show is decided by
            // InitStopLossProfitInputs.
            _listLossProfit.Add(_tbStopLossPoint);
            _listLossProfit.Add(_txtStopLossPoint);
            _listLossProfit.Add(_tbStopProfitPoint);
            _listLossProfit.Add(_txtStopProfitPoint);
            _listLossProfit.Add(_tbLossTrigger);
            _listLossProfit.Add(_txtStopLossTriggerPrice);
            _listLossProfit.Add(_tbProfitTrigger);
            _listLossProfit.Add(_txtStopProfitTriggerPrice);

            var gridExpected = new DockPanel { LastChildFill = false, Margin = new Thickness(0, 0, 0, 20) };
            // The order-price tooltip is read once from the main code's product class settings and
            // is not rebuilt on a contract switch.
            var txtFinalPoint = AppService.ConfigAccessor.GetTradeSettingProperty<string>(s => s.StopOrderPriceType, UserManager.Current.MainCode.ProductClass);
            var txtFinalProfit = AppService.ConfigAccessor.GetTradeSettingProperty<string>(s => s.StopProfitPriceType, UserManager.Current.MainCode.ProductClass);
            var textTipExpre = "止损委托价：" + txtFinalPoint + "\r\n止盈委托价：" + txtFinalProfit;
            var tbTipFinalPrice = new TextBlock
            {
                Text = textTipExpre,
                Opacity = 0.38,
                VerticalAlignment = VerticalAlignment.Bottom,
            };
            tbTipFinalPrice.SetResourceReference(Control.FontSizeProperty, FontKeys.Small);
            tbTipFinalPrice.SetForegroundKey(BrushKeys.C1);
            gridExpected.AddChildFLight(tbTipFinalPrice, Dock.Right);
            gridExpected.AddChildFLight(_tbExpected);

            var txtTip = new TextBlock();
            txtTip.SetResourceReference(Control.FontSizeProperty, FontKeys.Smaller);
            txtTip.SetForegroundKey(BrushKeys.C6);
            // The tip line ends with a risk-book link built by TradeRiskTipControls, whose Tag
            // names the section.
            txtTip.Inlines.Add("提示：开仓自动止损止盈在开仓委托成交后会自动生成止损止盈单，且止损止盈单都在云端运行，软件关闭后仍然有效。详");
            txtTip.Inlines.Add(new LineBreak());
            txtTip.Inlines.Add("见：");
            var tbkScreenTradeTip = TradeRiskTipControls.MakeTbkRiskBook();
            tbkScreenTradeTip.Tag = "止盈止损单";
            txtTip.Inlines.Add(tbkScreenTradeTip);
            txtTip.Inlines.Add("。");

            // The setting checkbox is created against the "Stop-CloseWindowWhenInsertOrder" key.
            _cbCloseWindowWhenInsertOrder = SettingHelpers.CreateSettingCheckBox(
                "下单后关闭窗口", new Thickness(0), "Stop-CloseWindowWhenInsertOrder");
            _cbCloseWindowWhenInsertOrder.VerticalAlignment = VerticalAlignment.Center;
            _cbCloseWindowWhenInsertOrder.SetFontSizeKey(FontKeys.Small);

            // In a DockPanel the first right-docked child sits rightmost, so Cancel ends up right
            // of the submit button.
            var gridButton = new DockPanel { LastChildFill = false, Margin = new Thickness(0, 20, 0, 0) };
            gridButton.AddChildFLight(_cbCloseWindowWhenInsertOrder);
            gridButton.AddChildFLight(_btnCancel, Dock.Right);
            gridButton.AddChildFLight(_btnSubimt, Dock.Right);

            gridTitle.AddChildFLight(gridCode, 0, 0);
            gridTitle.AddChildFLight(gridPrice, 0, 1);
            gridTitle.AddChildFLight(gridLoss, 0, 2);
            // The trailing panel is placed in the same row as the stop inputs, on top of gridLoss.
            gridTitle.AddChildFLight(_stackDynamicTrack, 0, 2);
            gridTitle.AddChildFLight(gridExpected, 0, 3);
            gridTitle.AddChildFLight(txtTip, 0, 4);
            gridTitle.AddChildFLight(gridButton, 0, 5);

            _gridWindow.AddChildFLight(dockHead, 0, 0);
            _gridWindow.AddChildFLight(gridTitle, 0, 1);

            // The trailing panel joins the toggled list only when condition orders are supported.
            // Otherwise it stays collapsed and SetPriceInputsVisibility never shows it.
            if (AppService.GetService<IConditionSwitchService>().SupportCondiOrder(Account))
            {
                 _listLossProfit.Add(_stackDynamicTrack);
                _stackDynamicTrack.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Wraps the lot-ceiling text in a border that lights up while the mouse is over it,
        /// showing that it can be clicked.
        /// </summary>
        private Border GetLimitControl(TextBlock tbLimit)
        {
            Border bd = new Border
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                CornerRadius = new CornerRadius(2),
                Margin = new Thickness(0, 7, 15, 0)
            };
            bd.MouseEnter += new MouseEventHandler((sender, e) =>
            {
                (sender as Border).SetBackgroundKey(BrushKeys.F4);
            });
            bd.MouseLeave += new MouseEventHandler((sender, e) =>
            {
                (sender as Border).SetBackgroundKey(BrushKeys.Transparent);
            });
            bd.Child = tbLimit;
            return bd;
        }

        /// <summary>
        /// Seeds volume and the stop strategy. An unknown saved strategy falls back to price-based
        /// stops. The price inputs are filled now only when a quote is cached; otherwise the first
        /// quote push fills them.
        /// </summary>
        private void InitData()
        {
            // The volume is seeded first so the later expected and limit work reads a value.
            RestoreDefaultVolumn();
            var currentStopLossProfit = AppService.ConfigAccessor.GetProperty<TradeSettings, string>(s => s.Common.StopLossWindowDefaultStopStrategy);
            List<string> listLossProfitStr = new List<string>
            {
                StopOrderType.StopPoint.GetEnumDescription(),
                StopOrderType.ProfitStop.GetEnumDescription(),
                StopOrderType.DynamicStop.GetEnumDescription(),
            };
            _comboLossProfitType.ItemsSource = listLossProfitStr;
            // A saved value that is not in the list, including an empty one, falls back to the
            // price-based description.
            if (!listLossProfitStr.Contains(currentStopLossProfit))
                currentStopLossProfit = StopOrderType.ProfitStop.GetEnumDescription();
            // Setting the selection fires OnLossProfitTypeChanged, which saves the value back,
            // shows the matching inputs and presets them. Its UpdateExpected call returns at once
            // because the window is not loaded yet.
            _comboLossProfitType.SelectedItem = currentStopLossProfit;
            // With a cached quote, the default price label is written first so the quote, hint and
            // stop presets that follow can resolve it.
            if (QuoteManager.Instance.GetQuoteInfo(CurrentCode.InstrumentId, out var quote))
            {
                this.UpdateOrderPriceTextBox();
                this.UpdateQuoteUI(quote);
                this.UpdatePosDetail(quote);
                this.UpdateActualOpenPrice();
                this.InitStopLossProfitInputs();
            }
        }




        /// <summary>
        /// Handlers are attached before the combo selection is set in InitData, so they run on that
        /// first set.
        /// </summary>
        private void BindEvents()
        {
            _searchBox.CodeChanged += SearchBox_CodeChanged;
            // Each order price edit re-resolves the hint, re-validates the triggers, recomputes
            // the lot ceiling and redraws the order line.
            _txtOrderPrice.TextChanged += TxtInsertOrderPrice_TextChanged;
            _txtOrderPrice.GotKeyboardFocus += TxtOrderPrice_GotKeyboardFocus;
            _txtOrderPrice.LostKeyboardFocus += TxtOrderPrice_LostKeyboardFocus;
            _btnCancel.Click += (sender, e) => Close();
            _btnSubimt.Click += OnSubmit;
            // Changing the strategy saves it as the default and re-shows and re-presets the
            // inputs.
            _comboLossProfitType.SelectionChanged += OnLossProfitTypeChanged;
            // Both radios route to the CurrentOrderSide setter, which ignores the value and reads
            // _rbBuy.
            _rbBuy.Checked += OnRadioBuyChecked;
            _rbSell.Checked += OnRadioSellChecked;

            // The up/down handlers only seed an empty box with a starting value before the spin
            // applies.
            _txtStopLossPoint.UpDownClick += OnStopPointUpDown;
            _txtStopProfitPoint.UpDownClick += OnStopPointUpDown;
            _txtStopLossTriggerPrice.UpDownClick += OnPriceInputsUpDownClick;
            _txtStopProfitTriggerPrice.UpDownClick += OnPriceInputsUpDownClick;
            _txtTrackUnit.UpDownClick += OnTrackUnitUpDown;
            // The three quote blocks share one click handler, which copies the clicked price.
            _txtLastPx.MouseLeftButtonDown += OnQuoteMouseLeftButtonDown;
            _txtUpperPx.MouseLeftButtonDown += OnQuoteMouseLeftButtonDown;
            _txtLowerPx.MouseLeftButtonDown += OnQuoteMouseLeftButtonDown;
            _txtLimit.MouseLeftButtonDown += OnLimitMouseLeftButtonDown;
            _cbDynamicTrack.Checked += OnDynamicTrackChecked;
            _cbDynamicTrack.Unchecked += OnDynamicTrackUnChecked;

            // Only Esc is acted on. HotKeyHandle ignores all other keys.
            PreviewKeyDownAction += HotKeyHandle;
            // The second Closing handler. The constructor adds the one that drops the quote
            // subscription.
            Closing += Window_Closing;
            Loaded += OnWindowLoaded;
            Closed += StopLossOpenWindow_Closed;
            // A global push event, detached in Window_Closing, so a closed window no longer
            // receives quotes.
            QuoteManager.Instance.ReadyDataed += QuoteManger_ReadyDataed;

            // The two rules differ only by the name passed in. Each reads the side and open price
            // when it runs, not when it is set.
            _txtStopLossTriggerPrice.SetValidateRule(GetStopTriggerPriceValidateRule("止损"), true);
            _txtStopProfitTriggerPrice.SetValidateRule(GetStopTriggerPriceValidateRule("止盈"), true);

            // 设置开仓跳点的活动检查
            _txtStopLossPoint.SetValidateRule(TextBoxContentValidateHelper.OnNullablePointValidateRule, true);
            _txtStopProfitPoint.SetValidateRule(TextBoxContentValidateHelper.OnNullablePointValidateRule, true);

        }

        #region Window Events

        /// <summary>
        /// Expected-figure handlers attach only after load, so text set during init does not
        /// trigger margin queries. One explicit update runs first.
        /// </summary>
        private void OnWindowLoaded(object sd, RoutedEventArgs arg)
        {
            // One update runs first, since edits made before load did not refresh the preview.
            UpdateExpected();
            _txtOrderPrice.TextChanged += OnArgumentsChangedUpdateExpected;
            _txtOrderVolumn.TextChanged += OnArgumentsChangedUpdateExpected;

            _txtStopLossPoint.TextChanged += OnArgumentsChangedUpdateExpected;
            _txtStopProfitPoint.TextChanged += OnArgumentsChangedUpdateExpected;
            _txtStopLossTriggerPrice.TextChanged += OnArgumentsChangedUpdateExpected;
            _txtStopProfitTriggerPrice.TextChanged += OnArgumentsChangedUpdateExpected;

            // The owner is set here as well as at the end of the constructor.
            Owner = Application.Current.MainWindow;
        }

        /// <summary>
        /// Validates price, volume, trailing distance and contract support, then asks for
        /// confirmation before sending. An unparsable trigger or tick box becomes 0, and the
        /// narrowed stop type tells the server which side is set.
        /// </summary>
        private async void OnSubmit(object sender, RoutedEventArgs e)
        {
            // NaN here covers an empty box and a label with no quote behind it.
            var openPrice = GetRealOpenOrderPrice();
            //数据验证
            if (double.IsNaN(openPrice))
            {
                MessageTipWindowShow.GlobalTipShow("请输入正确的开仓价格", TipIconKeys.Fail);
                return;
            }
            if (!int.TryParse(_txtOrderVolumn.Text, out int txtOrderVolumn))
            {
                MessageTipWindowShow.GlobalTipShow("请输入正确的开仓手数", TipIconKeys.Fail);
                return;
            }

            // dynamicTrack is 0 when trailing is off and is passed along as is.
            if (IsDynamicTrackWorked(out var dynamicTrack) && dynamicTrack <= 0)
            {
                MessageTipWindowShow.GlobalTipShow("动态追踪回撤价差必须大于0", TipIconKeys.Fail);
                return;
            }

            // Support is checked per contract, after the window-level support check made when the
            // dialog opened.
            if (!AppService.GetService<IConditionSwitchService>().SupportCreate(Account, CurrentCode.InstrumentId))
            {
                MessageTipWindowShow.GlobalTipShow("该合约暂不支持创建止损开仓", TipIconKeys.Fail);
                return;
            }

            // With both sides empty this is Unknown and goes to the confirm step as such.
            var currentStopOrderType = GetCurrentStopOrderType();
            var triggerPriceLoss = Double.TryParse(_txtStopLossTriggerPrice.Text, out double outputLoss) ? outputLoss : 0;
            var triggerPriceProfit = Double.TryParse(_txtStopProfitTriggerPrice.Text, out double outputProfit) ? outputProfit : 0;
            var pointLoss = int.TryParse(_txtStopLossPoint.Text, out int outputPointLoss) ? outputPointLoss : 0;
            var pointProfit = int.TryParse(_txtStopProfitPoint.Text, out int outputPointProfit) ? outputPointProfit : 0;
            // A false result ends submit with no message.
            if (!StopLossOpenOperate.ConfirmBeforeSubmit(Account, CurrentCode, txtOrderVolumn, CurrentOrderSide, currentStopOrderType, openPrice, triggerPriceLoss, triggerPriceProfit, pointLoss, pointProfit, dynamicTrack, this))
            {
                return;
            }

            // 开仓弹窗自动止损
            IsDynamicTrackWorked(out var txtTrackPriceUnit);
            StopOpenArg stopOpenArg = new StopOpenArg
            {
                Symbol = CurrentCode.InstrumentId,
                OrderSide = CurrentOrderSide,
                OpenPrice = openPrice,
                OpenVolume = txtOrderVolumn,
                StopOrderType = currentStopOrderType,
                LossTriggerPrice = triggerPriceLoss,
                ProfitTriggerPrice = triggerPriceProfit,
                LossPoint = pointLoss,
                ProfitPoint = pointProfit,
                DynamicTrack = txtTrackPriceUnit
            };

            // Sending is awaited, so the window stays responsive and the result is handled after
            // the reply.
            ResultInfo result = await StopLossOpenOperate.StopLossProfitInsertOrder(null, Account, stopOpenArg, this);

            if (result.IsError)
            {
                // The failure tip is shown only while the trade main window exists.
                if (AppManager.GetInstance().TradeMainWindow != null)
                {
                    MessageTipWindowShow.GlobalTipShow(result.ErrorMsg, TipIconKeys.Fail);
                }
            }
            else if (AppService.ConfigAccessor.GetProperty<TradeSettings, bool>(s => s.Common.StopCloseWindowWhenInsertOrder))
                Close();
        }

        /// <summary>
        /// Quote pushes arrive off the UI thread, so UI work is marshalled. Pushes for other
        /// contracts are ignored.
        /// </summary>
        private void QuoteManger_ReadyDataed(string symbol, QuoteInfo quoteInfo)
        {
            // Pushes for other contracts and pushes while the code is bad are dropped before any
            // UI work.
            if (CurrentCode == null || CurrentCode.IsBad || symbol != CurrentCode.InstrumentId) return;

            // InvokeAsync queues the work on the UI thread and does not block the thread that
            // pushes quotes.
            Dispatcher.InvokeAsync(() =>
            {
                // The first push after a contract change fills the default price and stop inputs,
                // which need a quote.
                if (_isNeedRefreshPriceInputs)
                {
                    // 行情未加载则在这里触发一次价格输入框初始化
                    _isNeedRefreshPriceInputs = false;
                    this.UpdateOrderPriceTextBox();
                    this.InitStopLossProfitInputs();
                }

                // 刷新行情页面
                this.UpdateQuoteUI(quoteInfo);
                this.UpdatePosDetail(quoteInfo);
                // The hint and trigger validation are refreshed on every push, since a label price
                // moves with the quote.
                this.UpdateActualOpenPrice();
                // Runs without awaiting, so the lot ceiling fills in after the margin query
                // returns.
                this.UpdateLimit();

                // 价格变动时也需要刷新期望
                if (!string.IsNullOrEmpty(_txtOrderPrice.Text) && !double.TryParse(_txtOrderPrice.Text, out var openPrice))
                    UpdateExpected();
            });
        }

        /// <summary>
        /// A non-numeric price hides both popups, since their gap math needs a number.
        /// </summary>
        private void TxtInsertOrderPrice_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The hint and trigger validation come first, because UpdateLimit and the popups
            // depend on the resolved price.
            UpdateActualOpenPrice();
            UpdateLimit();
            // The order line is redrawn with the new text for the current contract.
            OrderLineHelper.StartOrderLineDrawing(OrderLineHelper.GetCurrentSearchSecurity(CurrentCode), _txtOrderPrice.Text);
            // 合约价格有效性判断,在新的类型直接可以接收相反的类型， 需要判断价格是否为空
            if (!double.TryParse(_txtOrderPrice.Text, out double price))
            {
                SetStopPointPopUp(false, StopType.StopLoss);
                SetStopPricePopUp(false, StopType.StopLoss);
            }
        }


        /// <summary>
        /// Losing focus stops the order line drawing that focus started.
        /// </summary>
        private void TxtOrderPrice_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            OrderLineHelper.StopOrderLineDrawing();
        }


        private void TxtOrderPrice_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Drawing is switched on before it starts, so a later StopOrderLineDrawing can turn it
            // off again.
            OrderLineHelper.CanDrawOrderLine = true;
            OrderLineHelper.StartOrderLineDrawing(OrderLineHelper.GetCurrentSearchSecurity(CurrentCode), _txtOrderPrice.Text);
        }

        /// <summary>
        /// Ignores bad codes. Pushes the new contract into every price-aware control, then either
        /// uses the cached quote or subscribes to one. The main code needs no subscription here.
        /// </summary>
        private void SearchBox_CodeChanged(Code_F code)
        {
            if (code == null || code.IsBad)
                return;

            // Assigning an equal contract is a no-op. A real change marks the price inputs for
            // refresh on the next push.
            CurrentCode = code;
            // The popups get the new contract only if they have been built. A popup built later
            // takes CurrentCode when it is created.
            if (_stopPriceOtherInputControl != null)
                _stopPriceOtherInputControl.CurrentCode = CurrentCode;
            if (_stopPointOtherInputControl != null)
                _stopPointOtherInputControl.CurrentCode = CurrentCode;
            _txtOrderPrice.CurrentCode = CurrentCode;
            // The price boxes get the new variety code so their steps and checks follow the new
            // contract.
            _txtStopLossTriggerPrice.VarietyCode = code.GetVarietyCode();
            _txtStopProfitTriggerPrice.VarietyCode = code.GetVarietyCode();
            _txtTrackUnit.VarietyCode = code.GetVarietyCode();
            // A cached quote lets everything be filled now. Otherwise the first push fills it,
            // since the setter has flagged a refresh.
            if (QuoteManager.Instance.GetQuoteInfo(CurrentCode.InstrumentId, out var quote))
            {
                this.UpdateOrderPriceTextBox();
                this.UpdateQuoteUI(quote);
                this.UpdatePosDetail(quote);
                this.UpdateActualOpenPrice();
                this.InitStopLossProfitInputs();
            }
            else
            {
                // 切换合约时主动订阅报价
                QuoteManager.Instance.QuoteRequestUnSub(_quoteSubRequestID);
                // Reference comparison: only the very MainCode instance skips subscribing.
                if (code != UserManager.Current.MainCode)
                {
                    // QuoteManager's InstanceID is used as the request ID, and Closing releases
                    // it.
                    _quoteSubRequestID = QuoteManager.Instance.InstanceID;
                    // The subscription calls the same handler as the global push event, so
                    // filtering by symbol applies there too.
                    QuoteManager.Instance.QuoteRequestSub(_quoteSubRequestID, new List<Code_F> { code }, QuoteManger_ReadyDataed);
                }
            }

            // Volume and lot ceiling are reset on every valid switch, whether a quote was cached
            // or not.
            RestoreDefaultVolumn();
            UpdateLimit();
        }

        private void OnLossProfitTypeChanged(object sender, SelectionChangedEventArgs e)
        {
            // The chosen strategy is saved as the default for the next time the dialog opens.
            AppService.ConfigAccessor.SetProperty<TradeSettings, string>(s => s.Common.StopLossWindowDefaultStopStrategy
                , _comboLossProfitType.SelectedItem.ToString());
            // The inputs of the new mode are shown and preset before the preview is rebuilt from
            // them.
            InitStopLossProfitInputs();
            UpdateExpected();
        }
        private void OnRadioSellChecked(object sender, RoutedEventArgs e)
        {
            // The value passed is not used. The setter reruns all side-dependent work from the
            // radio state.
            CurrentOrderSide = OrderSide.Sell;
        }

        private void OnRadioBuyChecked(object sender, RoutedEventArgs e)
        {
            CurrentOrderSide = OrderSide.Buy;
        }
        #endregion
        #region 控件Event
        /// <summary>
        /// 单机时让空值变1， 但是不修改text,否则会触发初始化
        /// </summary>
        private void OnStopPointUpDown(FlightTextBoxWithUpDown txt, bool isUp)
        {
            // An empty box gets 1 so the spin step has a base.
            if (string.IsNullOrEmpty(txt.Text))
                txt.Text = "1";
        }
        private void OnPriceInputsUpDownClick(FlightTextBoxWithUpDown txt, bool isUp)
        {
            // When the box is empty, the spin starts from the current open price instead of 0.
            if (double.TryParse(txt.Text, out _))
                return;
            // With no resolvable open price the box stays empty and the spin has nothing to start
            // from.
            var openPrice = GetRealOpenOrderPrice();
            if (double.IsNaN(openPrice))
                return;
            txt.Text = openPrice.ToString();
        }

        private void OnTrackUnitUpDown(FlightTextBoxWithUpDown txt, bool _)
        {
            // An empty distance box starts from one price step. An unknown variety leaves it
            // empty.
            if (string.IsNullOrEmpty(txt.Text) && VarietyManager.VarietyInfos.TryGetValue(CurrentCode.GetVarietyCode(), out var vi))
            {
                txt.Text = (vi.PriceStep * 1).ToString();
            }
        }

        private void OnQuoteMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var textBlock = sender as TextBlock;
            if (textBlock == null) return;

            // "--" for a missing quote does not parse, so clicking it does nothing.
            if (!double.TryParse(textBlock.Text, out double price)) return;

            // In price mode a clicked quote fills the focused trigger box; otherwise it fills the
            // order price.
            if (Flight.Base.CondiOrderData.GetStopType(_comboLossProfitType.SelectedItem.ToString())
                == StopOrderType.ProfitStop)
            {
                // Clicking a TextBlock does not move focus, so a trigger box focused before the
                // click still reports IsFocused here.
                if (_txtStopLossTriggerPrice.IsFocused)
                {
                    _txtStopLossTriggerPrice.Text = price.ToString();
                    return;
                }
                if (_txtStopProfitTriggerPrice.IsFocused)
                {
                    _txtStopProfitTriggerPrice.Text = price.ToString();
                    return;
                }
            }

            // Writing the order price fires its TextChanged chain: hint, validation, lot ceiling,
            // order line and preview.
            _txtOrderPrice.Text = price.ToString();
        }

        private void OnLimitMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var textBlock = sender as TextBlock;
            if (textBlock == null) return;

            // Strips the "≤" prefix that UpdateLimit writes.
            if (!int.TryParse(textBlock.Text.Replace("≤", ""), out int volumn)) return;

            _txtOrderVolumn.Text = volumn.ToString();
        }

        /// <summary>
        /// 这里通过两个输入变量触发更新
        /// </summary>
        private void OnArgumentsChangedUpdateExpected(object sender, TextChangedEventArgs e)
        {
            UpdateExpected();
        }

        #endregion

        /// <summary>
        /// 只对 Esc 进行处理
        /// </summary>
        private void HotKeyHandle(HotkeyEnum hotkeyEnum, object sender, KeyEventArgs e)
        {
            switch (hotkeyEnum)
            {
                case HotkeyEnum.EscExtension:
                    // A hidden window does not take the key, so Esc is not marked handled for
                    // other windows.
                    if (!IsVisible)
                        break;
                    Close();
                    // Marking the key handled stops further handling of this Esc press.
                    e.Handled = true;
                    break;
            }
        }
        private void OnDynamicTrackUnChecked(object sender, RoutedEventArgs e)
        {
            // Disabling the box does not clear it. IsDynamicTrackWorked reads the checkbox, so the
            // distance is ignored while unchecked.
            _txtTrackUnit.IsEnabled = false;
            UpdateExpected();
        }

        private void OnDynamicTrackChecked(object sender, RoutedEventArgs e)
        {
            _txtTrackUnit.IsEnabled = true;
            UpdateExpected();
            // The rule runs right away on the current text, so an invalid seeded distance is
            // flagged as soon as trailing is switched on.
            this._txtTrackUnit.InvokeValidateRule();
            this._txtTrackUnit.Focus();
        }

        #endregion

        #region Validate
        /// <summary>
        /// A failed lookup, a missing variety or an unpriced order all pass validation. A parsed
        /// price must fit the price step and lie on the right side of the open price for the side:
        /// long stop below and profit above, short the reverse. An equal price fails.
        /// </summary>
        private Func<string, ResultInfo> GetStopTriggerPriceValidateRule(string name)
        {
            // Empty or non-numeric text skips every check and passes, which leaves that side not
            // set.
            return text =>
            {
                if (double.TryParse(text, out double textPrice)) // 会通过InvokeValidateRule()来检查, 如果是一个空值是不会触发校验的
                {
                    // The contract comes from the search box text, trimmed, not from CurrentCode.
                    var currentCode = new Code_F(_searchBox.Text.Trim());
                    if (!VarietyManager.VarietyInfos.TryGetValue(currentCode.GetVarietyCode(), out var varietyInfo))
                    {
                        return new ResultInfo(0, "ok");
                    }

                    // 限价止损单的委托单不满足最小变动价位
                    if (!TradeHelper.IsMatchPriceStep(currentCode, textPrice))
                    {
                        return new ResultInfo(-1, $"需是最小变动价位{varietyInfo.PriceStep}的整数倍");
                    }

                    // 获取委托价格
                    var price = GetRealOpenOrderPrice();

                    // 无法校验价差的情况
                    if (double.IsNaN(price))
                    {
                        return new ResultInfo(0, "ok");
                    }

                    // 价差 = 合约开仓价 - 所设置的止损止盈价格
                    var priceMarign = price - textPrice;

                    // Example for a long with open 3500: profit 3510 gives a gap of -10 and
                    // passes, profit 3500 gives 0 and fails, and loss 3490 gives 10 and passes.
                    if (CurrentOrderSide == OrderSide.Buy)
                    {
                        if (priceMarign >= 0 && name == "止盈")
                        {
                            return new ResultInfo(-1, "【多仓】止盈价需 > 开仓价");
                        }
                        if (priceMarign <= 0 && name == "止损")
                        {
                            return new ResultInfo(-1, "【多仓】止损价需 < 开仓价");
                        }
                    }
                    else
                    {
                        if (priceMarign <= 0 && name == "止盈")
                        {
                            return new ResultInfo(-1, "【空仓】止盈价需 < 开仓价");
                        }
                        if (priceMarign >= 0 && name == "止损")
                        {
                            return new ResultInfo(-1, "【空仓】止损价需 > 开仓价");
                        }
                    }
                }

                return new ResultInfo(0, "ok");
            };
        }

        #endregion

        #region UI Method

        private void UpdateQuoteUI(QuoteInfo quote)
        {
            // Prices are rounded to 3 places, and NaN shows "--".
            _txtLastPx.Text = double.IsNaN(quote.LastPrice) ? "--" : Math.Round(quote.LastPrice, 3).ToString();
            // The last price takes its colour from the rise percent. A NaN percent gives the
            // neutral brush, because NaN is neither above nor below 0.
            _txtLastPx.Foreground = GetBrush(quote.RisePercent);
            _txtUpDownRate.Foreground = GetBrush(quote.RisePercent);
            _txtUpDownRate.Text = double.IsNaN(quote.RisePercent) ? "--" : quote.RisePercent.FormatPercent("0.00");
            _txtUpperPx.Text = double.IsNaN(quote.UpperLimitPx) ? "--" : Math.Round(quote.UpperLimitPx, 3).ToString();
            _txtLowerPx.Text = double.IsNaN(quote.LowerLimitPx) ? "--" : Math.Round(quote.LowerLimitPx, 3).ToString();
        }

        /// <summary>
        /// Also called with no quote, in which case it only clears the line.
        /// </summary>
        private void UpdatePosDetail(QuoteInfo quoteInfo = null)
        {
            _tbPosDetail.Inlines.Clear();

            if (quoteInfo == null || Double.IsNaN(quoteInfo.LastPrice))
                return;

            // Only the first holding per side for the current contract is shown.
            var positions = AppService.TradeDataCenter.GetPositionInfos(Account);
            PositionInfo buyPosInfo = positions?.Find(a => a.Symbol == CurrentCode.InstrumentId && a.PosSide == PosSide.Buy);
            PositionInfo sellPosInfo = positions?.Find(a => a.Symbol == CurrentCode.InstrumentId && a.PosSide == PosSide.Sell);
            if (buyPosInfo == null && sellPosInfo == null)
                return;

            const string pos = "持仓：";
            _tbPosDetail.Inlines.Add(new Run() { Text = pos });
            // Side initial, available lots over total lots, average open price, then the profit
            // run.
            var posFormat = "{0}头，{1}/{2}手，{3}，";
            string varietyCode = CurrentCode.GetVarietyCode();
            // When the variety is unknown, the "holdings" label is left with no figures.
            if (!VarietyManager.VarietyInfos.ContainsKey(varietyCode)) return;
            // The profit is rounded to the number of decimals of the variety's price step.
            int priceDigital = MathHelper.GetFormat(VarietyManager.VarietyInfos[varietyCode].PriceStep);
            if (buyPosInfo != null)
            {
                var openPrice = Math.Round(buyPosInfo.OpenAvgPrice, 3);
                // Profit leaves out TasPosition lots. Example: last 3510, open 3500, 5 lots held
                // with 1 TAS, coefficient 10, gives 400.
                var profit = Math.Round((quoteInfo.LastPrice - openPrice) * (buyPosInfo.Position - buyPosInfo.TasPosition) * VarietyManager.GetTradeCoefficient(CurrentCode), priceDigital);

                _tbPosDetail.Inlines.Add(new Run()
                {
                    Text = String.Format(posFormat, buyPosInfo.PosSide.GetEnumDescription().First()
                    , buyPosInfo.Position - buyPosInfo.Frozen, buyPosInfo.Position, openPrice)
                });
                _tbPosDetail.Inlines.Add(AddProfitRun(profit));
            }

            if (sellPosInfo != null)
            {
                var openPrice = Math.Round(sellPosInfo.OpenAvgPrice, 3);
                // Short profit is open minus last. Example: open 3500, last 3490, 2 lots without
                // TAS, coefficient 10 gives 200.
                var profit = Math.Round((openPrice - quoteInfo.LastPrice) * (sellPosInfo.Position - sellPosInfo.TasPosition) * VarietyManager.GetTradeCoefficient(CurrentCode), priceDigital);
                _tbPosDetail.Inlines.Add(new Run() { Text = String.Format(posFormat, sellPosInfo.PosSide.GetEnumDescription().First(), 
                    sellPosInfo.Position - sellPosInfo.Frozen, sellPosInfo.Position, openPrice) });
                _tbPosDetail.Inlines.Add(AddProfitRun(profit));
            }
        }

        private void UpdateOrderPriceTextBox()
        {
            // The default price label comes from the trade settings for the contract's product
            // class.
            var price = AppService.ConfigAccessor.GetTradeSettingProperty<string>(s => s.DefaultOrderPrice, CurrentCode.ProductClass);
            // The short setting name is mapped to the label the price box understands.
            price = price.Equals("对价") ? "对手价" : price;
            // Writing the text fires the order price TextChanged chain.
            _txtOrderPrice.Text = price.ToString();
        }

        /// <summary>
        /// 实际开仓价 & 基准价
        /// </summary>
        private void UpdateActualOpenPrice()
        {
            // The hint is refreshed first, and then only the trigger boxes that count for the
            // narrowed stop type are validated. Example: in price mode with only the loss box
            // filled, the type is LossOnly, so only the loss box is checked.
            UpdateShowPriceText();
            var stopOrderType = GetCurrentStopOrderType();
            if (stopOrderType == StopOrderType.ProfitStop || stopOrderType == StopOrderType.LossOnly)
                _txtStopLossTriggerPrice.InvokeValidateRule();
            if (stopOrderType == StopOrderType.ProfitStop || stopOrderType == StopOrderType.ProfitOnly)
                _txtStopProfitTriggerPrice.InvokeValidateRule();
        }


        /// <summary>
        /// 更新实际委托价格
        /// </summary>
        private void UpdateShowPriceText()
        {
            var code = CurrentCode;

            // Without a cached quote the hint is left as it was.
            if (!QuoteManager.Instance.GetQuoteInfo(code.InstrumentId, out var quote))
                return;

            // A numeric price needs no resolved-price hint; only labels show the resolved figure.
            if (double.TryParse(_txtOrderPrice.Text, out double price))
            {
                _txtPrice.Text = _txtOrderPrice.Text;
                _txtPrice.Visibility = Visibility.Collapsed;
                return;
            }
            else if (string.IsNullOrEmpty(_txtOrderPrice.Text))
            {
                _txtPrice.Text = null;
                _txtPrice.Visibility = Visibility.Collapsed;
                return;
            }

            _txtPrice.Visibility = Visibility.Visible;
            // A label that resolves to NaN still shows the hint, as "--".
            var priceNum = GetRealOpenOrderPrice();
            _txtPrice.Text = double.IsNaN(priceNum) ? "--" : priceNum.ToString();

            Double riseValue;
            // The colour base follows the global rise mode: pre-settlement, opening price or,
            // otherwise, previous close. Example: resolved 3505 against previous close 3500 gives
            // +5 and the rise brush.
            if (RiseType.ShowRiseType == RiseType.RiseFallModeType.RiseFallModeType_PreSettlement)
            {
                riseValue = priceNum - quote.PreSettlementPx;
            }
            else if (RiseType.ShowRiseType == RiseType.RiseFallModeType.RiseFallModeType_OpenCompare)
            {
                riseValue = priceNum - quote.OpenPrice;
            }
            else
            {
                riseValue = priceNum - quote.PreClosePx;
            }

            _txtPrice.Foreground = GetBrush(riseValue);

            // The price box gets the order type of the current label for its base-price
            // conversion.
            var orderType = TradeHelper.GetOrderType(_txtOrderPrice.Text);
            _txtOrderPrice.BasePriceOrderType = orderType;            
        }


        /// <summary>
        /// Lot ceiling is available funds divided by one-lot margin for the side, truncated.
        /// Example: 10000 available and 3000 per lot gives ≤3. Negative funds show 0, and no
        /// contract info or no price clears it.
        /// </summary>
        private async Task UpdateLimit()
        {
            // The contract is read once, so both awaited queries and the final text use the same
            // contract.
            var code = CurrentCode;
            var varietyCode = code.GetVarietyCode();
            if (!VarietyManager.VarietyInfos.ContainsKey(varietyCode))
            {
                // An unknown variety or missing asset info returns without touching the text, so
                // an older ceiling stays shown.
                return;
            }

            var assetInfo = AppService.TradeDataCenter.GetAssetInfo(Account);
            if (assetInfo == null)
            {
                return;
            }

            var contractInfoResult = await AppService.GetService<ITradeCallerService>().GetContractInfo(new GetContractArg
            {
                Symbol = code.InstrumentId,
                BrokerAccount = Account
            });

            if (contractInfoResult.IsError)
            {
                _txtLimit.Text = "";
                return;
            }

            // The price is resolved after the contract query returns, so a label uses the latest
            // quote.
            double price = GetRealOpenOrderPrice();
            if (double.IsNaN(price))
            {
                _txtLimit.Text = "";
                return;
            }
            //委托价格对应保证金
            var marginResult = await (Account.GetMargin(code.InstrumentId, price, 1, HedgeFlag.Speculation));
            _txtLimit.Text = String.Format("≤{0}",
                assetInfo.Available < 0 ? 0 ://出现可用小于0的情况计为0
                (int)(assetInfo.Available.Divide(CurrentOrderSide == OrderSide.Buy ?
                marginResult.MarginLong : marginResult.MarginShort, 0)));
        }

        /// <summary>
        /// 设置"开仓操作" - "开仓手数"中的默认值, 每次行情变动时, 都需要刷新一次默认开仓手数
        /// </summary>
        private void RestoreDefaultVolumn()
        {
            // Example: a variety with a saved default of 5 gives "5". An unknown variety or an
            // empty setting gives "1".
            string defaultLots = string.Empty;

            if (VarietyManager.VarietyInfos.TryGetValue(CurrentCode.GetVarietyCode(), out var varietyInfo))
            { defaultLots = SettingManager.Instance.GetLotsByVariety(varietyInfo.Type, CurrentCode.ProductClass); }
            _txtOrderVolumn.Text = defaultLots.Length > 0 ? defaultLots : "1";
        }

        /// <summary>
        /// The switch goes by the combo text, which must match the enum descriptions. Failures are
        /// logged, not thrown.
        /// </summary>
        private void InitStopLossProfitInputs()
        {
            try
            {
                // Combo text that matches no case leaves visibility and values unchanged.
                switch (_comboLossProfitType.SelectedItem.ToString())
                {
                    case "指定价格止损止盈":
                        // Price mode shows the trigger labels and boxes and fills them from the
                        // variety's preset ticks.
                        this.SetPriceInputsVisibility(_tbLossTrigger, _txtStopLossTriggerPrice, _tbProfitTrigger, _txtStopProfitTriggerPrice);
                        this.InitPriceInputs();
                        break;
                    case "限价止损止盈":
                        // Tick mode shows the tick labels and boxes and fills them with the preset
                        // tick counts.
                        this.SetPriceInputsVisibility(_tbStopLossPoint, _tbStopProfitPoint, _txtStopLossPoint, _txtStopProfitPoint);
                        this.InitPointInputs();
                        break;
                    case "动态追踪":
                        // Trailing mode shows only the trailing panel, and only if it was added to
                        // the toggled list.
                        this.SetPriceInputsVisibility(_stackDynamicTrack);
                        this.InitDynamicTrack();
                        break;
                }
            }
            catch (Exception e)
            {
                APMLogger.AddTradeExceptionAndLocal(e, nameof(StopLossOpenWindow) + "." + nameof(InitStopLossProfitInputs), e.ToString());
            }
        }

        private void InitPriceInputs()
        {
            // The preset tick counts are per variety. A count of 0 leaves that side empty.
            StopLossOpenOperate.TryGetVarietyStopPoint(this.CurrentCode, out int lossPoint, out int profitPoint);
            // An unpriced order leaves the box empty even when a preset exists, since there is
            // nothing to offset from.
            if (lossPoint > 0 && !double.IsNaN(GetRealOpenOrderPrice()))
            {
                var currentPrice = GetRealOpenOrderPrice();
                // Example: open 3500, step 1, 10 loss ticks: a long gives 3490, a short 3510.
                _txtStopLossTriggerPrice.Text = CurrentOrderSide == OrderSide.Buy
                    ? (currentPrice - (CurrentVariety.PriceStep * lossPoint)).ToString()
                    : (currentPrice + (CurrentVariety.PriceStep * lossPoint)).ToString();
            }
            else
            {
                _txtStopLossTriggerPrice.Text = "";
            }


            // Example: open 3500, step 1, 20 profit ticks gives 3520 for a long and 3480 for a
            // short.
            if (profitPoint > 0 && !double.IsNaN(GetRealOpenOrderPrice()))
            {
                var currentPrice = GetRealOpenOrderPrice();
                _txtStopProfitTriggerPrice.Text = CurrentOrderSide == OrderSide.Buy
                    ? (currentPrice + (CurrentVariety.PriceStep * profitPoint)).ToString()
                    : (currentPrice - (CurrentVariety.PriceStep * profitPoint)).ToString();
            }
            else
            {
                _txtStopProfitTriggerPrice.Text = ("");
            }
        }

        /// <summary>
        /// Zero or missing variety presets leave the boxes empty, which counts as not set.
        /// </summary>
        private void InitPointInputs()
        {
            StopLossOpenOperate.TryGetVarietyStopPoint(this.CurrentCode, out int lossPoint, out int profitPoint);
            _txtStopLossPoint.Text = lossPoint > 0 ? lossPoint.ToString() : "";
            _txtStopProfitPoint.Text = profitPoint > 0 ? profitPoint.ToString() : "";
        }

        private void InitDynamicTrack()
        {
            // An unknown variety returns without clearing the box, so its previous text stays.
            if (!VarietyManager.VarietyInfos.TryGetValue(CurrentCode.GetVarietyCode(), out var vi))
                return;
            if (StopLossOpenOperate.TryGetVarietyStopPoint(this.CurrentCode, out int lossPoint, out _) && lossPoint > 0)
            {
                // The distance is the loss preset in ticks times the step. Example: step 0.2 and
                // 10 ticks gives 2.
                _txtTrackUnit.Text = (vi.PriceStep * lossPoint).ToString();
            }
            else
            {
                _txtTrackUnit.Text = "";
            }
        }

        /// <summary>
        /// 根据提供的控件参数, 设置控件集的显示和隐藏
        /// </summary>
        /// <param name="args"> 需要显示的控件数组 </param>
        private void SetPriceInputsVisibility(params UIElement[] args)
        {
            // Matching is by reference. Elements outside the list keep their visibility, and null
            // entries are skipped.
            foreach (var ctr in _listLossProfit)
            {
                if (ctr == null) continue;
                var result = false;
                foreach (var ctr2 in args)
                {
                    if (ctr == ctr2)
                    {
                        result = true; break;
                    }
                }
                ctr.Visibility = result ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        #endregion

        #region Events

        /// <summary>
        /// Each click opens a new help window showing the stop-order usage notes.
        /// </summary>
        private void QuestionButton_Click(object sender, RoutedEventArgs e)
        {
            const string url = "https://help.example/special/stop-loss-description.shtml?devicetype=pc";
            var window = new CefBrowserWindow(url, "Product.StopLossDescription");
            window.EnableEscapeQuit();
            window.SetTitleContent("止盈止损使用说明");
            window.Show();
        }

        #endregion

        #region Update期望

        /// <summary>
        /// Rebuilds the expected loss/profit line and feeds the open price, side, margin and volume
        /// to whichever popup is open. It returns early before load, on bad volume, on an unpriced
        /// order or on an Unknown stop type, leaving the text cleared.
        /// </summary>
        private async Task UpdateExpected()
        {
            // The version is taken before the load check, so even calls that return early bump it.
            var expectedVersion = ++_expectedVersion;
            // Handlers fire during construction before Loaded; margin queries and text updates
            // wait until the window is shown.
            if (!this.IsLoaded)
                return;
            if (!int.TryParse(_txtOrderVolumn.Text, out var vol))
                return;
            // The FX templates have no percentage slot. The extra argument passed to them is
            // simply not shown.
            var templateLoss = CurrentCode.ProductClass == ProductClass.FX
                ? "止损价差{0}，预期亏损{1}元"
                : "止损价差{0}，预期亏损{1}元，百分比{2}";
            var templateProfit = CurrentCode.ProductClass == ProductClass.FX
                ? "止盈价差{0}，预期盈利{1}元"
                : "止盈价差{0}，预期盈利{1}元，百分比{2}";
            var errorTipLoss = "止损触发价格不合理"; // 止损：多仓需触发价低于开仓价，空仓反之
            var errorTipProfit = "止盈触发价格不合理";
            var mktOpenPriceTip = "市价的损盈视具体成交价而定";
            var unSetting = "{0}未设置";
            // The line is cleared before the await, so a stale figure is not shown while the
            // margin query is pending.
            _tbExpected.Text = "";
            // The open price is resolved before the await. The later popup figures and gaps all
            // use this value.
            var openOrderPrice = GetRealOpenOrderPrice();
            if (double.IsNaN(openOrderPrice))
                return;

            //获取保证金
            var code = CurrentCode.InstrumentId;
            // Margin is asked for the whole volume, and the popup gets marginPre as that
            // whole-volume figure. Percentages below divide by this figure as returned.
            var margin = await Account.GetMargin(code, openOrderPrice, vol, HedgeFlag.Speculation);
            // Example: call A takes version 5 and call B takes 6 while A waits. When A resumes, 5
            // differs from 6, so A returns and only B writes.
            if (expectedVersion != _expectedVersion)
                return;
            // The side picks which whole-volume margin figure is used for the percentages and for
            // the popup.
            var marginPre = CurrentOrderSide == OrderSide.Buy ? margin.MarginLong : margin.MarginShort;

            var condType = Flight.Base.CondiOrderData.GetStopType(_comboLossProfitType.SelectedItem.ToString());
            if (condType == StopOrderType.Unknown)
                return;

            // A ticked trailing box with a distance ≤ 0 replaces the whole preview with this
            // error, matching the check on submit.
            if (IsDynamicTrackWorked(out var dynamicTrack) && dynamicTrack <= 0)
            {
                _tbExpected.Text = "回撤价差必须大于0";
                return;
            }

            if (condType == StopOrderType.ProfitStop)
            {
                // 指定价格止损
                if (this._stopPriceOtherInputControl != null)
                {
                    // The price popup gets the context for its own gap math only if it has been
                    // built.
                    this._stopPriceOtherInputControl.OpenOrderSide = CurrentOrderSide;
                    this._stopPriceOtherInputControl.OpenPrice = Convert.ToDouble(openOrderPrice);
                    this._stopPriceOtherInputControl.CurrentMargin = marginPre;
                    this._stopPriceOtherInputControl.Volume = vol;
                }
                // The label in the price box decides whether the order is market-style.
                var orderType = TradeHelper.GetOrderType(_txtOrderPrice.Text);
                if (!Double.TryParse(_txtStopLossTriggerPrice.Text, out var txtStopLossTriggerPrice))
                {
                    // The popup shows its empty state only when it sits on the loss box.
                    if (IsStopLossPrice())
                        _stopPriceOtherInputControl?.SetNullValue(false, false, StopType.StopLoss);
                    templateLoss = String.Format(unSetting, StopType.StopLoss.GetEnumDescription());
                }
                else
                {
                    // With a market-style open price the fill is unknown, so a price-based gap is
                    // not shown.
                    if (orderType == OrderType.MKT)
                    {
                        templateLoss = mktOpenPriceTip;
                    }
                    else
                    {
                        // Gap is trigger minus open, rounded to 2 places. Example: trigger 3480,
                        // open 3500, coefficient 10, 2 lots gives a gap of -20 and a money figure
                        // of -400; shown for a long as gap 20, loss 400.
                        var priceGap = Math.Round(Extension.ToDecimal(txtStopLossTriggerPrice) - Extension.ToDecimal(openOrderPrice), 2);
                        var priceMargin = priceGap * (decimal)VarietyManager.GetTradeCoefficient(CurrentCode) * vol;
                        var priceMarginRate = string.Empty;

                        if (this.CurrentOrderSide == OrderSide.Buy)
                        {
                            // For a long the loss trigger must sit below the open price, so a gap
                            // ≥ 0 shows the error text rather than a figure.
                            var isErr = priceGap >= 0; // 给出提示再计算
                            // For a long the loss money is negative, so the percentage comes out
                            // negative. It is computed before the error check and is discarded
                            // when the check fails.
                            priceMarginRate = priceMargin.Divide(Extension.ToDecimal(marginPre), decimal.Zero).FormatPercent("0.00");
                            templateLoss = isErr ? errorTipLoss : String.Format(templateLoss, Math.Round(-priceGap, 2), Math.Round(-priceMargin, 2), priceMarginRate);
                        }
                        else
                        {
                            // For a short the signs flip: the loss trigger must sit above the open
                            // price.
                            var isErr = priceGap <= 0;
                            priceMarginRate = (-priceMargin).Divide(Extension.ToDecimal(marginPre), decimal.Zero).FormatPercent("0.00");
                            // Example for a short: trigger 3520, open 3500, coefficient 10, 2 lots
                            // gives gap 20 and loss 400, with the percentage taken from -400.
                            templateLoss = isErr ? errorTipLoss : String.Format(templateLoss, Math.Round(priceGap, 2), Math.Round(priceMargin, 2), priceMarginRate);
                        }
                        // The popup gets the raw signed gap and money, not the sign-flipped values
                        // used in the text.
                        if (IsStopLossPrice())
                            _stopPriceOtherInputControl?.SetValue(priceGap, (double)priceMargin, false, false, StopType.StopLoss);
                    }
                }
                // The loss line goes first, so the profit line is appended below it.
                _tbExpected.Text = AppendTextWithReturn(templateLoss, _tbExpected.Text);
                if (!Double.TryParse(_txtStopProfitTriggerPrice.Text, out var txtStopProfitTriggerPrice))
                {
                    if (IsStopProfitPrice())
                        _stopPriceOtherInputControl?.SetNullValue(true, true, StopType.StopProfit);
                    templateProfit = String.Format(unSetting, StopType.StopProfit.GetEnumDescription());
                }
                else
                {
                    if (orderType == OrderType.MKT)
                    {
                        // The market-price tip is shown once, so it is left out here when the loss
                        // line already shows it.
                        templateProfit = templateLoss == mktOpenPriceTip ? "" : mktOpenPriceTip;
                    }
                    else
                    {
                        // Example for a long: trigger 3530, open 3500, coefficient 10, 2 lots
                        // gives gap 30 and profit 600.
                        var priceGap = Math.Round(Extension.ToDecimal(txtStopProfitTriggerPrice) - Extension.ToDecimal(openOrderPrice), 2);
                        var priceMargin = priceGap * (decimal)VarietyManager.GetTradeCoefficient(CurrentCode) * vol;
                        var priceMarginRate = String.Empty;

                        if (this.CurrentOrderSide == OrderSide.Buy)
                        {
                            // For a long the profit trigger must sit above the open price; a gap ≤
                            // 0 is an error.
                            var isErr = priceGap <= 0;
                            priceMarginRate = priceMargin.Divide(Extension.ToDecimal(marginPre), decimal.Zero).FormatPercent("0.00");
                            templateProfit = isErr ? errorTipProfit : String.Format(templateProfit, Math.Round(priceGap, 2), Math.Round(priceMargin, 2), priceMarginRate);
                        }
                        else
                        {
                            var isErr = priceGap >= 0;
                            priceMarginRate = (-priceMargin).Divide(Extension.ToDecimal(marginPre), decimal.Zero).FormatPercent("0.00");
                            // For a short the profit trigger lies below the open price, so the gap
                            // and money are negated for display.
                            templateProfit = isErr ? errorTipProfit : String.Format(templateProfit, Math.Round(-priceGap, 2), Math.Round(-priceMargin, 2), priceMarginRate);
                        }
                        if (IsStopProfitPrice())
                            _stopPriceOtherInputControl?.SetValue(priceGap, (double)priceMargin, true, true, StopType.StopProfit);
                    }
                }

                // With a market-style price and the tip already on the loss line, an empty profit
                // line is appended.
                _tbExpected.Text = AppendTextWithReturn(templateProfit, _tbExpected.Text);
            }
            // Tick mode is a separate check, but only one branch runs because condType holds one
            // value.
            if (condType == StopOrderType.StopPoint)
            {
                if (this._stopPointOtherInputControl != null)
                {
                    this._stopPointOtherInputControl.OpenOrderSide = CurrentOrderSide;
                    this._stopPointOtherInputControl.OpenPrice = Convert.ToDouble(openOrderPrice);
                    this._stopPointOtherInputControl.CurrentMargin = marginPre;
                    this._stopPointOtherInputControl.Volume = vol;
                }

                if (int.TryParse(_txtStopLossPoint.Text, out var lossPoint))
                {
                    // In tick mode the gap is ticks times the price step, always positive.
                    // Example: 5 ticks at step 0.2 gives 1.0; with coefficient 10 and 3 lots the
                    // money is 30. Zero ticks shows "not set" instead.
                    var priceGap = lossPoint * Extension.ToDecimal(CurrentVariety.PriceStep);
                    var priceMargin = priceGap * (decimal)VarietyManager.GetTradeCoefficient(CurrentCode) * vol;
                    // The loss percentage is built from the negated money, so it comes out
                    // negative while the loss figure itself stays positive.
                    var priceMarginRate = (-priceMargin).Divide(Extension.ToDecimal(marginPre), decimal.Zero).FormatPercent("0.00");
                    templateLoss = priceGap > 0
                        ? String.Format(templateLoss, priceGap, priceMargin, priceMarginRate)
                        : String.Format(unSetting, StopType.StopLoss.GetEnumDescription());
                    // A loss tick that does not parse adds no line at all, unlike price mode,
                    // which shows "not set".
                    _tbExpected.Text = AppendTextWithReturn(templateLoss, _tbExpected.Text);

                    //优化体验， 此处先更新价格文本框， 让价差改变时计算出来的价格被覆盖， 避免一直出现价差不对的场景 

                    if (IsStopLossPoint())
                        _stopPointOtherInputControl?.SetValue(priceGap, (double)priceMargin, false, false, StopType.StopLoss);
                }
                else if (IsStopLossPoint())
                {
                    _stopPointOtherInputControl?.SetNullValue(false, posIsProfit: false, StopType.StopLoss);
                }

                if (int.TryParse(_txtStopProfitPoint.Text, out var profitPoint))
                {
                    var priceGap = profitPoint * Extension.ToDecimal(CurrentVariety.PriceStep);
                    var priceMargin = priceGap * (decimal)VarietyManager.GetTradeCoefficient(CurrentCode) * vol;
                    // The profit percentage keeps the positive sign of the money.
                    var priceMarginRate = priceMargin.Divide(Extension.ToDecimal(marginPre), decimal.Zero).FormatPercent("0.00");
                    // Zero profit ticks give a zero gap and show "not set".
                    templateProfit = priceGap > 0
                        ? String.Format(templateProfit, priceGap, priceMargin, priceMarginRate)
                        : String.Format(unSetting, StopType.StopProfit.GetEnumDescription());
                    _tbExpected.Text = AppendTextWithReturn(templateProfit, _tbExpected.Text);

                    //优化体验， 此处先更新价格文本框， 让价差改变时计算出来的价格被覆盖， 避免一直出现价差不对的场景 

                    if (IsStopProfitPoint())
                        _stopPointOtherInputControl?.SetValue(priceGap, (double)priceMargin, true, true, StopType.StopProfit);
                }
                else if (IsStopProfitPoint())
                {
                    _stopPointOtherInputControl?.SetNullValue(true, true, StopType.StopProfit);
                }
            }

        }

        /// <summary>
        /// Each of these tells which box a shared popup is attached to, from its placement target.
        /// They are false until the popup is first built.
        /// </summary>
        private bool IsStopLossPrice() => _stopPricePopup != null && _stopPricePopup.PlacementTarget == _txtStopLossTriggerPrice;
        private bool IsStopProfitPrice() => _stopPricePopup != null && _stopPricePopup.PlacementTarget == _txtStopProfitTriggerPrice;
        private bool IsStopLossPoint() => _stopPointPopup != null && _stopPointPopup.PlacementTarget == _txtStopLossPoint;
        private bool IsStopProfitPoint() => _stopPointPopup != null && _stopPointPopup.PlacementTarget == _txtStopProfitPoint;


        #endregion

        #region BusinessLogic
        /// <summary>
        /// Resolves the order price box to a number. A numeric text is returned as is, an empty box
        /// gives NaN, and a price-type label is resolved from quotes. NaN is also returned when the
        /// label lookup yields nothing. Callers treat NaN as "cannot price" and skip work.
        /// </summary>
        private double GetRealOpenOrderPrice()
        {
            var code = CurrentCode;
            // Starts at 0. A label lookup that finds nothing may leave it that way, which the
            // check below turns into NaN.
            double price = 0;
            if (double.TryParse(_txtOrderPrice.Text, out double zhPrice))
            {
                return zhPrice;
            }

            if (string.IsNullOrEmpty(_txtOrderPrice.Text))
            {
                // An empty box returns NaN, so callers that test IsNaN skip pricing.
                return double.NaN;
            }

            // "超价" is resolved by TradeHelper against the opposite book side.
            if (_txtOrderPrice.Text.Equals("超价"))
            {
                // For the over-price label, a buy is priced against the sell side of the book and
                // a sell against the buy side.
                var posSide = this.CurrentOrderSide == OrderSide.Buy ? PosSide.Sell : PosSide.Buy;
                price = TradeHelper.GetOverPrice(code, posSide);
            }
            else
            {
                // Any other label is mapped to an order type and quoted for the current side.
                var orderType = TradeHelper.GetOrderType(_txtOrderPrice.Text);
                QuoteManager.Instance.GetOrderQuote(code.InstrumentId, orderType, this.CurrentOrderSide, out price);
            }

            // A missing quote (NaN, or 0 when none is cached) is handed back as NaN so callers
            // can skip pricing.
            if (double.IsNaN(price) || price == 0)
                return double.NaN;

            return price;
        }
        /// <summary>
        /// Narrows the combo's stop type by which inputs hold a number. Both empty gives Unknown,
        /// one empty gives the matching one-sided type, and both filled keeps the combo type.
        /// Submit sends this narrowed value, so an empty side is never sent as 0.
        /// </summary>
        private StopOrderType GetCurrentStopOrderType()
        {
            var condType = Flight.Base.CondiOrderData.GetStopType(_comboLossProfitType.SelectedItem.ToString());
            switch (condType)
            {
                case StopOrderType.StopPoint:
                    // The first branch already handled "both empty", so each later branch means
                    // exactly one side is missing.
                    if (!int.TryParse(_txtStopLossPoint.Text, out _) &&
                        !int.TryParse(_txtStopProfitPoint.Text, out _)) // 都没有
                    {
                        condType = StopOrderType.Unknown;
                    }
                    else if (!int.TryParse(_txtStopLossPoint.Text, out _))
                    {
                        condType = StopOrderType.StopPointProfitOnly;
                    }
                    else if (!int.TryParse(_txtStopProfitPoint.Text, out _))
                    {
                        condType = StopOrderType.StopPointLossOnly;
                    }
                    break;

                case StopOrderType.ProfitStop:
                    // Price mode narrows the same way: an empty loss box gives ProfitOnly and an
                    // empty profit box gives LossOnly.
                    if (!double.TryParse(_txtStopLossTriggerPrice.Text, out _) &&
                        !double.TryParse(_txtStopProfitTriggerPrice.Text, out _)) // 都没有
                    {
                        condType = StopOrderType.Unknown;
                    }
                    else if (!double.TryParse(_txtStopLossTriggerPrice.Text, out _))
                    {
                        condType = StopOrderType.ProfitOnly;
                    }
                    else if (!double.TryParse(_txtStopProfitTriggerPrice.Text, out _))
                    {
                        condType = StopOrderType.LossOnly;
                    }
                    break;
                case StopOrderType.DynamicStop:
                    // An unticked box or an unparsable distance gives Unknown. A parsed 0 still
                    // gives DynamicStop, and submit then rejects it through IsDynamicTrackWorked.
                    if (_cbDynamicTrack.IsChecked != true || !double.TryParse(_txtTrackUnit.Text, out _))
                    {
                        condType = StopOrderType.Unknown;
                    }
                    else
                    {
                        condType = StopOrderType.DynamicStop;
                    }
                    break;
            }
            // Combo types outside the three cases are returned unchanged.
            return condType;
        }

        /// <summary>
        /// 判断动态止损功能是否被激活
        /// </summary>
        private bool IsDynamicTrackWorked(out double trackPriceUnit)
        {
            var isActive = false;
            trackPriceUnit = 0;
            var condType = Flight.Base.CondiOrderData.GetStopType(_comboLossProfitType.SelectedItem.ToString());
            // IsChecked is nullable; .Value throws on an indeterminate state, so the checkbox must
            // stay two-state.
            if (condType != StopOrderType.DynamicStop || !_cbDynamicTrack.IsChecked.Value)
            { }
            else
            {
                isActive = true;
                // A failed parse leaves the distance at 0, so a ticked box with bad text counts as
                // active with 0, which submit and the preview reject.
                double.TryParse(_txtTrackUnit.Text, out trackPriceUnit);
            }

            return isActive;
        }


        /// <summary>
        /// Example: "" and "a" give "a", and "a" followed by "b" gives "a\rb".
        /// </summary>
        private string AppendTextWithReturn(string append, string self)
        {
            self = string.IsNullOrEmpty(self) ? append : self + "\r" + append;
            return self;
        }

        #endregion

        #region 其它

        /// <summary>
        /// Content is dropped when a caption bar exists.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (CaptionBar != null)
                Content = null;
            // Detaching here stops pushes reaching a closing window through the global event.
            QuoteManager.Instance.ReadyDataed -= QuoteManger_ReadyDataed;
        }

        private void StopLossOpenWindow_Closed(object sender, EventArgs e)
        {
            // Closing the window also ends any order line drawing and detaches the order price
            // handlers added in BindEvents.
            OrderLineHelper.StopOrderLineDrawing();
            _txtOrderPrice.TextChanged -= TxtInsertOrderPrice_TextChanged;
            _txtOrderPrice.GotKeyboardFocus -= TxtOrderPrice_GotKeyboardFocus;
            _txtOrderPrice.LostKeyboardFocus -= TxtOrderPrice_LostKeyboardFocus;
        }

        /// <summary>
        /// Zero and NaN both get the neutral C1 brush, because neither comparison holds for them.
        /// </summary>
        private Brush GetBrush(double price)
        {
            if (price > 0)
            {
                return Theme.Brushes[BrushKeys.DataRise];
            }

            if (price < 0)
            {
                return Theme.Brushes[BrushKeys.DataFall];
            }
            return Theme.Brushes[BrushKeys.C1];
        }
        private Run AddProfitRun(double profit)
        {
            var runProfit = new Run();
            runProfit.Foreground = GetBrush(profit);
            // Rounded to 3 places. The trailing spaces separate it from the next holdings run.
            runProfit.Text = Math.Round(profit, 3).ToString() + "      ";

            return runProfit;
        }

        public void Dispose()
        {
            // Only these two controls are disposed here.
            _searchBox.Dispose();
            _txtOrderPrice.Dispose();
        }

        #endregion
        #endregion
    }
}
