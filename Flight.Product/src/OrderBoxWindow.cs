/*
 * Shows a small borderless, topmost order box placed near a screen point for one contract at a
 * given price, from which the user opens long or short, adds to a position or closes it by lot
 * count. The constructor and UpdateBox both set the code, price and previous settlement, keep the
 * window inside the combined screen width, and refresh the price colour, default lots and button
 * set. SetBtnVisibility picks which of four trade buttons show from the main account's positions
 * in that symbol and stores the matching PositionInfo on each. TradeOperationHandle reads that
 * button state, validates contract and account, confirms through QuesionAction, checks the risk
 * rate and sends the orders.
 */
using Flight.Base;
using Flight.BusinessModule;
using Flight.Product.Controls;
using Flight.Quote;
using Flight.Sdk;
using Flight.Sdk.Business;
using Privotec.CompositeControl;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Privotec.UI;
using Privotec.UI.Controls;
using Privotec.UI.StandardWindows;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Jalsavan.Sdk;

namespace Flight.Product
{
    /// <summary>
    /// Price-click order window; _code, _price and _preSettle are the shared state that every
    /// handler below reads, and UpdateBox replaces them while the window stays open.
    /// </summary>
    public class OrderBoxWindow : TradeWindow
    {
        /// <summary>
        /// Horizontal offset subtracted from the anchor x, so the box opens 85 units left of the
        /// point it was called for.
        /// </summary>
        private static readonly double LEFTMARGIN = 85;
        /// <summary>
        /// Vertical offset added to the anchor y, so the box opens 20 units below the point.
        /// </summary>
        private static readonly double TOPMAARGIN = 20;

        private Border border;
        private Grid MainGrid;

        private DockPanel topPanel;
        private FlightSystemButton closeButton;

        private DockPanel midPanel;
        private Label lblCode;
        private Label lblPrice;

        private DockPanel bottomPanel;
        private FlightNumberTextBoxSpin inputVolume;
        private Label lblUnit;
        /// <summary>
        /// The four trade buttons share one MouseDown handler; their BtnType, Direction and
        /// PositionInfo, set in SetBtnVisibility, decide what TradeOperationHandle does.
        /// </summary>
        private TradeButtonEx btnLong;
        private TradeButtonEx btnShort;
        private TradeButtonEx btnClose;
        private TradeButtonEx btnClose2;

        private MainTradeAccountSelectControl _mainTradeAccountSelectControl;

        /// <summary>
        /// Current contract; rebuilt from text by UpdateBox, and checked through IsBad before
        /// volume defaults, stop marks and orders.
        /// </summary>
        private Code_F _code;
        /// <summary>
        /// Kept as text and parsed at each use; an empty string for TAS codes parses to nothing, so
        /// orders go out at 0 and the price is shown blank.
        /// </summary>
        private string _price = "0";
        private string _preSettle = "0";

        public OrderBoxWindow(double left, double top, string code, string price, string preSettle) : base(false)
        {
            border = new Border() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch };
            MainGrid = new Grid { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch };
            topPanel = new DockPanel { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Center, LastChildFill = false };
            closeButton = new FlightSystemButton { ButtonType = FlightSystemButtonType.Close, VerticalAlignment = VerticalAlignment.Center, };
            midPanel = new DockPanel { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Center, LastChildFill = false };
            lblCode = new Label { HorizontalContentAlignment = HorizontalAlignment.Left, HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center };
            lblPrice = new Label { HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center };
            bottomPanel = new DockPanel { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Center, LastChildFill = false };
            inputVolume = new FlightNumberTextBoxSpin() { Text = "1", Width = 65, Height = 24 };
            lblUnit = new Label() { HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center };
            btnLong = new TradeButtonEx(TradeButtonType.Buy) { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
            btnShort = new TradeButtonEx(TradeButtonType.Sell) { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
            btnClose = new TradeButtonEx(TradeButtonType.Clear) { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
            btnClose2 = new TradeButtonEx(TradeButtonType.Clear) { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };

            _mainTradeAccountSelectControl = new MainTradeAccountSelectControl(MainTradeOriSourceType.HitPriceOrder) { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(8, 0, 0, 0) };

            this.HideCaptionBar();

            // _code, _price and _preSettle must be set before InitView, which reads them to fill
            // the labels and button state.
            _code = new Code_F(code);
            _price = _code.IsTAS() ? "" : price;
            _preSettle = preSettle;

            // Window size and position are set before Content and InitView; the right-edge clamp
            // below needs Width already at 250.
            Top = top + TOPMAARGIN;
            Width = 250;
            Height = 105;
            Left = left - LEFTMARGIN;

            // Converts pixel screen widths into WPF units: at 144 DPI the scale is 1.5, so two
            // 1920-pixel screens give 3840 / 1.5 = 2560. With Left 2400 and Width 250 the box
            // would end at 2650, so Left becomes 2310.
            float scale = Graphics.FromHwnd(IntPtr.Zero).DpiX / 96;
            float maxWidth = System.Windows.Forms.Screen.AllScreens.Sum(dr => dr.WorkingArea.Width) / scale;
            if (Left + Width > maxWidth)
            {
                Left = maxWidth - Width;
            }

            Content = border;
            InitView();

            // Data-center and console events are attached on Loaded, while MainTraderChanged is
            // attached here; OrderBoxWindow_Closing detaches all four, and each must stay paired
            // or the services would keep calling a closed window.
            Loaded += OrderBoxWindow_Loaded;
            Closing += OrderBoxWindow_Closing;
            AppService.GetService<ITradeCallerManagerService>().MainTraderChanged += TradeCallerManager_MainTraderChanged;
            EnableDragging();
            // Runs the asset handler once at startup so the spin box's MaxLots reflects the
            // current main account before any asset event arrives.
            InvokeAssetInfoChanged(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount());
            Owner = System.Windows.Application.Current.MainWindow;
            Topmost = true;
            SetShowInTaskbar(true);
            Title = "点价下单";
            UpdateButtonCode(_code);
        }

        /// <summary>
        /// When the main trading account switches, the stop marks on the buy and sell buttons are
        /// recomputed for the same contract; an invalid code is left as is.
        /// </summary>
        private void TradeCallerManager_MainTraderChanged(BrokerAccount brokerAccount)
        {
            if (_code.IsBad)
            {
                return;
            }
            UpdateButtonCode(_code);
        }

        /// <summary>
        /// Fetches the account's current asset snapshot and feeds it through the same path the
        /// data-center event uses.
        /// </summary>
        private void InvokeAssetInfoChanged(BrokerAccount mainBrokerAccount)
        {
            var info = AppService.TradeDataCenter.GetAssetInfo(mainBrokerAccount);
            OnAssetInfoChanged(mainBrokerAccount, info);
        }

        /// <summary>
        /// Caps the lot input by what the available funds can margin. Events for accounts other
        /// than the main one, or with no asset info, are ignored. If the price does not parse (for
        /// example the blank TAS price) the cap is left unchanged.
        /// </summary>
        private async void OnAssetInfoChanged(BrokerAccount account, AssetInfo info)
        {
            if (info == null || account != AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount())
            {
                return;
            }

            double price;
            if (double.TryParse(_price, out price))
            {
                // Margin is queried for one speculative lot at the window's price, so the cap is
                // available funds divided by a single lot's long margin.
                var MarginInfo = await account.GetMargin(_code, price, 1, HedgeFlag.Speculation);
                // A zero per-lot margin would make the division meaningless, so a fixed cap of 100
                // lots is used instead.
                if (MarginInfo.MarginLong == 0)
                {
                    this.inputVolume.MaxLots = 100;
                    return;
                }
                var available = info.Available;
                // Example: 10000 available and a long margin of 2500 per lot gives a cap of 4
                // lots.
                var MaxLots = (int)available.Divide(MarginInfo.MarginLong, 0);
                this.inputVolume.MaxLots = MaxLots;
            }
        }

        /// <summary>
        /// Subscribes to position, asset and main-code changes only once the window is loaded; each
        /// one is removed again in OrderBoxWindow_Closing.
        /// </summary>
        private void OrderBoxWindow_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            AppService.TradeDataCenter.PositionUpdatedNotify += SetBtnVisibilityBeginInvoke;
            AppService.TradeDataCenter.OnAssetInfoChanged += OnAssetInfoChanged;
            AppService.ConsoleEvent.MainCodeChanged += SetDefaultVolume;
        }

        /// <summary>
        /// Detaches every handler attached in the constructor and on Loaded, then disposes the
        /// account selector created with the window.
        /// </summary>
        private void OrderBoxWindow_Closing(object? sender, System.ComponentModel.CancelEventArgs e)
        {
            AppService.GetService<ITradeCallerManagerService>().MainTraderChanged -= TradeCallerManager_MainTraderChanged;
            AppService.GetService<ITradeDataCenterService>().PositionUpdatedNotify -= SetBtnVisibilityBeginInvoke;
            AppService.GetService<ITradeDataCenterService>().OnAssetInfoChanged -= OnAssetInfoChanged;
            AppService.GetService<IConsoleEventService>().MainCodeChanged -= SetDefaultVolume;
            _mainTradeAccountSelectControl.Dispose();
        }

        private void CloseButton_Click(object sender, System.Windows.RoutedEventArgs e) => this.Close();

        /// <summary>
        /// Handles a press on any of the four trade buttons. It validates the input, builds either
        /// closing orders from a live position or a single open order, asks for confirmation,
        /// checks the risk rate and sends each order. A failed order shows its error and the loop
        /// goes on to the rest.
        /// </summary>
        private async void TradeOperationHandle(object obj, System.Windows.Input.MouseButtonEventArgs e)
        {
            TradeButtonEx button = obj as TradeButtonEx;

            double price = 0.00f;
            // A price that does not parse leaves 0, which is then sent as the limit price.
            double.TryParse(_price, out price);

            int volume = 0;
            // Volume comes from the text box; non-numeric, zero or negative input returns silently
            // with no tip.
            if (!int.TryParse(inputVolume.Text.Trim(), out volume) || volume <= 0)
            {
                return;
            }

            VarietyInfo varietyInfo = null;
            VarietyManager.VarietyInfos.TryGetValue(_code.GetVarietyCode(), out varietyInfo);
            // Contracts with no known variety, and stock options or their underlying, are refused
            // with a failure tip; varietyInfo is needed later for PriceStep.
            if (varietyInfo == null || _code.IsStockOption() || _code.IsStockOptionSubject())
            {
                MessageTipWindowShow.GlobalTipShow("当前合约不支持点价下单", TipIconKeys.Fail);
                return;
            }

            if (_code.IsBad)
            {
                return;
            }

            var account = AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount();
            if (account == null)
            {
                return;
            }

            // Combination (arbitrage) contracts are only allowed when the main account's counter
            // type supports arbitrage.
            if (_code.ProductClass == ProductClass.Combination)
            {
                var isSupValid = TradeHelper.SupportArbitrage(new List<CounterType> { account.GetCounterType() });
                if (!isSupValid)
                {
                    MessageTipWindowShow.GlobalTipShow("套利合约不支持点价下单", TipIconKeys.Fail);
                    return;
                }
            }

            List<SendOrderArg> orderArgs = new List<SendOrderArg>();
            SendOrderArg orderArg = new SendOrderArg()
            {
                Exchange = _code.Exchange,
                Symbol = _code.InstrumentId,
                Price = price,
                OrderType = OrderType.LMT,
            };

            // The button's stored PositionInfo supplies the side (long or short) for a close; the
            // position itself is re-read below so the quantities are current.
            PositionInfo info = button.PositionInfo;

            if (button.BtnType == TradeButtonType.Clear)
            {
                // Positions come from the stock-option account for stock-option products and from
                // the main futures account otherwise.
                var positionsTotal = _code.ProductClass == ProductClass.StockOption ? Jalsavan.Sdk.AppService.GetService<ITradeDataCenterService>().GetPositionInfos(AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount()) : Jalsavan.Sdk.AppService.GetService<ITradeDataCenterService>().GetPositionInfos(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount());

                // Matches on symbol and on the side saved on the button, so the close button for
                // the long side closes the long position.
                info = positionsTotal == null || positionsTotal.Count == 0 ? null : positionsTotal.Find(x => x.Symbol == _code.InstrumentId && x.PosSide == info.PosSide);
                if (info == null)
                {
                    MessageTipWindowShow.GlobalTipShow("该合约未建仓，无法进行平仓操作！", TipIconKeys.Fail);
                    return;
                }

                // Closable lots are held minus frozen. Example: 5 held with 2 frozen leaves 3; a
                // request for 5 is then cut to 3.
                var available = info.Position - info.Frozen;
                if (available <= 0)
                {
                    MessageTipWindowShow.GlobalTipShow("可用仓位不足", TipIconKeys.Fail);
                    return;
                }

                // When fewer lots are closable than requested, the user may be asked to accept the
                // smaller amount; if that confirmation is turned off, the volume is reduced
                // without asking.
                if (available < volume)
                {
                    var confirmMessage = $"可用持仓手数：{available}" + "\r\n确认按照可用手数发出委托？";
                    bool noTip = false;
                    if (info.ProductClass == ProductClass.StockOption)
                    {
                        if (StockOptionSettingManager.StockOptionConfig.StockOptionBasicSetting.CloseAvailableConfirm)
                        {
                            var result = DialogWindowShow.NoTipShow(confirmMessage, out noTip, "平仓手数确认", "确认委托", "取消");
                            if (result != StandardDialogResult.OK)
                            {
                                return;
                            }
                        }
                    }
                    else
                    {
                        if (SettingManager.Instance.GetValue(ConfigureKeys.CloseAvailableConfirm, info.ProductClass) == "true")
                        {
                            var result = DialogWindowShow.NoTipShow(confirmMessage, out noTip, "平仓手数确认", "确认委托", "取消");
                            if (result != StandardDialogResult.OK)
                            {
                                return;
                            }
                        }
                    }

                    // Ticking the dialog's don't-ask-again option switches this confirmation off
                    // in the matching settings store for later closes.
                    if (noTip)
                    {
                        if (info.ProductClass == ProductClass.StockOption)
                        {
                            AppService.ConfigAccessor.SetProperty<StockOptionConfig, bool>(s => s.StockOptionBasicSetting.CloseAvailableConfirm, false);
                        }
                        else
                        {
                            SettingManager.Instance.SetValue(ConfigureKeys.CloseAvailableConfirm, "false", info.ProductClass);
                        }
                    }
                    volume = available;
                }

                string actionKey = button.ButtonAction;
                // A second, general order confirmation is shown with code, price, action, close
                // and lots; declining it cancels the close.
                if (!QuesionAction(_mainTradeAccountSelectControl.SelectedAccount, this, actionKey, new List<string> { _code.ToString(), price.ToString(), actionKey, "平仓", volume.ToString() + "手" }, _code.ProductClass))
                {
                    return;
                }

                // The actual closing orders are built from the position, so one press may produce
                // more than one order.
                orderArgs = TradeHelper.CloseOrderArgs(info, volume, price);
            }
            else
            {
                List<string> messages = new List<string>() { _code.ToString(), price.ToString(), button.ButtonAction, "开仓", volume.ToString() + "手" };
                // When automatic stop is on for this account and code, spreads given in ticks are
                // turned into price distances for the confirmation text: 3 ticks at a PriceStep of
                // 0.5 show as 1.5.
                if (StopLossOpenOperate.GetAutoStopSwitch(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount(), _code, out int lostSpread, out int profitSpread))
                {
                    if (lostSpread > 0)
                    {
                        var spreadMsg = $"止损价差 " + (lostSpread * varietyInfo.PriceStep).ToString();
                        messages.Add(spreadMsg);
                    }
                    if (profitSpread > 0)
                    {
                        var spreadMsg = $"止盈价差 " + (profitSpread * varietyInfo.PriceStep).ToString();
                        messages.Add(spreadMsg);
                    }
                }

                // The sell and buy branches differ only in OrderSide; both open a new position
                // with one limit order at the window's price.
                if (button.BtnType == TradeButtonType.Sell)
                {
                    if (!QuesionAction(_mainTradeAccountSelectControl.SelectedAccount, this, button.ButtonAction, messages, _code.ProductClass))
                    {
                        return;
                    }

                    orderArg.Offset = Offset.Open;
                    orderArg.Quantity = volume;
                    orderArg.OrderSide = OrderSide.Sell;

                    orderArgs.Add(orderArg);
                }
                else if (button.BtnType == TradeButtonType.Buy)
                {
                    if (!QuesionAction(_mainTradeAccountSelectControl.SelectedAccount, this, button.ButtonAction, messages, _code.ProductClass))
                    {
                        return;
                    }

                    orderArg.Offset = Offset.Open;
                    orderArg.Quantity = volume;
                    orderArg.OrderSide = OrderSide.Buy;

                    orderArgs.Add(orderArg);
                }
            }

            // The risk-rate check runs on the whole order list before anything is sent; if it
            // fails, no order goes out.
            if (!(await TradeHelper.CheckRiskRate(orderArgs, AppService.GetService<Privotec.Interface.ITradeCallerManagerService>().GetMainBrokerAccount(), this)))
            {
                return;
            }

            foreach (var arg in orderArgs)
            {
                // Each order goes through the auto-stop sender, which takes the main account and
                // the order argument.
                var result = await StopLossOpenOperate.SendOrderAutoStop(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount(), arg);
                if (result.IsError == true)
                {
                    MessageTipWindowShow.GlobalTipShow(result.ErrorMsg, TipIconKeys.Fail);
                }
            }

            // The usage record is sent only for open orders, not for closes.
            if (button.BtnType != TradeButtonType.Clear)
            {
                CbasCenter.SendCbas(17, FKeyInput.K_Price, FMouseInput.Mouse_None, new[] { button.ButtonAction, UserManager.Current.ProductClass.GetEnumDescription(), StopLossOpenOperate.GetAutoStopCbasContent(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount(), _code), "盘口下单" });
            }
        }

        /// <summary>
        /// Builds the three-row layout: a 20-unit top bar with the account selector and close
        /// button, a 30-unit row with code and price, and a 50-unit row with the lot input and
        /// trade buttons. It then sets the default lots and button state.
        /// </summary>
        private void InitView()
        {
            border.SetBorderBrushKey(BrushKeys.L1);
            border.BorderThickness = new Thickness(1);
            border.CornerRadius = new CornerRadius(2);
            border.Child = MainGrid;

            MainGrid.SetBackgroundKey(BrushKeys.F1);
            MainGrid.AddRows(new GridLength(20, GridUnitType.Pixel), new GridLength(30, GridUnitType.Pixel), new GridLength(50, GridUnitType.Pixel));

            closeButton.Click += CloseButton_Click;
            topPanel.Height = 25;
            topPanel.AddChildFLight(closeButton, Dock.Right);
            topPanel.AddChildFLight(_mainTradeAccountSelectControl, Dock.Left);
            topPanel.SetBackgroundKey(BrushKeys.F3);
            MainGrid.AddChildFLight(topPanel, 0, 0, 1, 1);

            lblCode.Content = _code.DisplayCode;
            lblCode.FontSize = 15;
            lblCode.FontWeight = FontWeights.Bold;
            lblPrice.Content = _price;
            lblPrice.Margin = new Thickness(15, 0, 0, 0);
            SetPriceForeground();
            midPanel.AddChildFLight(lblCode, Dock.Left);
            midPanel.AddChildFLight(lblPrice, Dock.Left);
            midPanel.Height = 30;
            midPanel.Margin = new Thickness(15, 0, 0, 0);
            MainGrid.AddChildFLight(midPanel, 0, 1, 1, 1);

            inputVolume.CurrentCode = _code;
            inputVolume.OnlyShowNumPopup = true;
            lblUnit.Content = "手";
            btnLong.Width = 60;
            btnShort.Width = 60;
            btnClose.Width = 60;
            btnClose2.Width = 60;
            btnLong.Margin = new Thickness(10, 0, 0, 0);
            btnShort.Margin = new Thickness(10, 0, 0, 0);
            btnClose.Margin = new Thickness(10, 0, 0, 0);
            btnClose2.Margin = new Thickness(10, 0, 0, 0);
            // All four buttons route to TradeOperationHandle, which tells them apart by BtnType
            // and PositionInfo.
            btnLong.MouseDown += TradeOperationHandle;
            btnShort.MouseDown += TradeOperationHandle;
            btnClose.MouseDown += TradeOperationHandle;
            btnClose2.MouseDown += TradeOperationHandle;

            bottomPanel.AddChildFLight(inputVolume, Dock.Left);
            bottomPanel.AddChildFLight(lblUnit, Dock.Left);
            bottomPanel.AddChildFLight(btnLong, Dock.Left);
            bottomPanel.AddChildFLight(btnShort, Dock.Left);
            bottomPanel.AddChildFLight(btnClose, Dock.Left);
            bottomPanel.AddChildFLight(btnClose2, Dock.Left);
            bottomPanel.Height = 28;
            bottomPanel.Margin = new Thickness(15, 0, 0, 0);
            MainGrid.AddChildFLight(bottomPanel, 0, 2, 1, 1);

            // Passing null is allowed because SetDefaultVolume only reads the current code, not
            // the event argument.
            SetDefaultVolume(null);
            SetBtnVisibility();
        }

        /// <summary>
        /// Position notifications for accounts other than the main one are dropped; the rest are
        /// queued onto the window's dispatcher so the buttons are changed on the UI thread.
        /// </summary>
        private void SetBtnVisibilityBeginInvoke(BrokerAccount account, List<PositionInfo> positionInfos)
        {
            if (account != AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount())
            {
                return;
            }
            Dispatcher.BeginInvoke(SetBtnVisibility);
        }

        /// <summary>
        /// First hides all buttons and clears their positions, then shows a set based on the main
        /// account's positions in this symbol: none shows buy and sell; short only shows add-short
        /// and one close; long only shows add-long and one close; both show two closes, long then
        /// short.
        /// </summary>
        private void SetBtnVisibility()
        {
            btnLong.Visibility = Visibility.Collapsed;
            btnShort.Visibility = Visibility.Collapsed;
            btnClose.Visibility = Visibility.Collapsed;
            btnClose2.Visibility = Visibility.Collapsed;
            btnLong.PositionInfo = null;
            btnShort.PositionInfo = null;
            btnClose.PositionInfo = null;
            btnClose2.PositionInfo = null;

            List<PositionInfo> positionInfos = new List<PositionInfo>();
            positionInfos = Jalsavan.Sdk.AppService.GetService<ITradeDataCenterService>().GetPositionInfos(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount());

            // Only this symbol's positions matter; an empty or missing list leads to the open-only
            // layout.
            var positions = positionInfos == null || positionInfos.Count == 0 ? null : positionInfos.FindAll(x => x.Symbol == _code.InstrumentId);
            if (positions == null || positions.Count == 0)
            {
                btnLong.Visibility = Visibility.Visible;
                btnShort.Visibility = Visibility.Visible;
                btnClose.Visibility = Visibility.Collapsed;
                btnClose2.Visibility = Visibility.Collapsed;
                btnLong.PositionInfo = null;
                btnShort.PositionInfo = null;

                btnLong.Text = "买多";
                btnShort.Text = "卖空";
                btnLong.SetForegroundKey(BrushKeys.Red4);
                btnShort.SetForegroundKey(BrushKeys.Green4);
            }
            else
            {
                // Find takes the first position of each side, so at most one long and one short
                // are attached to the buttons.
                var posShort = positions.Find(s => s.PosSide == PosSide.Short);
                var posLong = positions.Find(s => s.PosSide == PosSide.Long);

                if (posShort != null && posLong == null)
                {
                    btnLong.Visibility = Visibility.Collapsed;
                    btnShort.Visibility = Visibility.Visible;
                    btnClose.Visibility = Visibility.Visible;
                    btnClose2.Visibility = Visibility.Collapsed;
                    btnShort.Direction = DirectionType.Short;
                    btnShort.PositionInfo = posShort;
                    btnClose.Direction = DirectionType.Short;
                    btnClose.PositionInfo = posShort;

                    btnShort.Text = "加空";
                    btnClose.Text = "平仓";

                    btnShort.SetForegroundKey(BrushKeys.Green4);
                    btnClose.SetForegroundKey(BrushKeys.Red4);
                }
                else if (posLong != null && posShort == null)
                {
                    btnLong.Visibility = Visibility.Visible;
                    btnShort.Visibility = Visibility.Collapsed;
                    btnClose.Visibility = Visibility.Visible;
                    btnClose2.Visibility = Visibility.Collapsed;
                    btnLong.Direction = DirectionType.Long;
                    btnLong.PositionInfo = posLong;
                    btnClose.Direction = DirectionType.Long;
                    btnClose.PositionInfo = posLong;

                    btnLong.Text = "加多";
                    btnClose.Text = "平仓";

                    btnLong.SetForegroundKey(BrushKeys.Red4);
                    btnClose.SetForegroundKey(BrushKeys.Green4);
                }
                else if (posShort != null && posLong != null)
                {
                    btnLong.Visibility = Visibility.Collapsed;
                    btnShort.Visibility = Visibility.Collapsed;
                    btnClose.Visibility = Visibility.Visible;
                    btnClose2.Visibility = Visibility.Visible;
                    btnClose.Direction = DirectionType.Long;
                    btnClose.PositionInfo = posLong;
                    btnClose2.Direction = DirectionType.Short;
                    btnClose2.PositionInfo = posShort;

                    btnClose.Text = "平多";
                    btnClose2.Text = "平空";

                    btnClose.SetForegroundKey(BrushKeys.Green4);
                    btnClose2.SetForegroundKey(BrushKeys.Red4);
                }
            }
        }

        /// <summary>
        /// Colours the price against the previous settlement: 3500 against 3480 rises, 3460 falls,
        /// and equal values use the neutral colour. Values that do not parse count as 0, so a blank
        /// TAS price against a positive settlement shows as falling.
        /// </summary>
        private void SetPriceForeground()
        {
            double curVal = 0;
            double preVal = 0;
            string foregroundKey = BrushKeys.C1;

            double.TryParse(_price, out curVal);
            double.TryParse(_preSettle, out preVal);
            if (curVal != preVal)
            {
                foregroundKey = curVal > preVal ? BrushKeys.DataRise : BrushKeys.DataFall;
            }
            lblPrice.SetForegroundKey(foregroundKey);
        }

        /// <summary>
        /// Returns true with no dialog when order confirmation is switched off: stock-option
        /// accounts read the stock-option setting, other accounts read the per-product setting.
        /// Otherwise it shows a modal dialog and returns true only for an OK result.
        /// </summary>
        private bool QuesionAction(BrokerAccount account, TradeWindow parentWin, string action, List<string> messages, ProductClass productClass)
        {
            if (account.IsStockOptionAccount())
            {
                if (!StockOptionSettingManager.StockOptionConfig.StockOptionBasicSetting.OrderConfirm)
                {
                    return true;
                }
            }
            else if (SettingManager.Instance.GetValue(ConfigureKeys.OrderConfirm, productClass) == "false")
            {
                return true;
            }

            var win = new DialogWindow(DialogWindowType.Ok,
                                                                new Privotec.UI.StandardWindows.DialogWindowViewModel
                                                                {
                                                                    Title = "委托确认",
                                                                    CheckBoxVisibility = Visibility.Visible
                                                                });

            TradeActionControl Tip_control = new TradeActionControl(action, messages);
            win.Owner = parentWin;
            win.DiyContentControl.Content = Tip_control;
            // If the don't-ask-again box is ticked when the left button is clicked, confirmation
            // is switched off in the store that matches the account type; the key for other
            // accounts comes from the action control.
            win.BtnLeft.Click += (sender, e) =>
            {
                if (win.CkbNoTip.IsChecked == true)
                {
                    if (account.IsStockOptionAccount())
                    {
                        AppService.ConfigAccessor.SetProperty<StockOptionConfig, bool>(s => s.StockOptionBasicSetting.OrderConfirm, false);

                    }
                    else
                    {
                        SettingManager.Instance.SetValue(Tip_control.ConfigureKey, "false", productClass);
                    }
                }
            };


            // ShowDialog blocks until the dialog closes, so DialogResult below holds the user's
            // choice.
            win.ShowDialog();

            if (win.DialogResult != StandardDialogResult.OK)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// One-shot Loaded handler for a tip window: it sets the title and hides the maximize and
        /// minimize buttons when there is a caption bar, then detaches itself so it runs once.
        /// </summary>
        private void WindowActionLoaded(object obj, EventArgs e)
        {
            TradeWindow Win_tip = obj as TradeWindow;
            if (Win_tip.CaptionBar != null)
            {
                Win_tip.SetTitleContent("操作确认");
                Win_tip.Title = "操作确认";
                Win_tip.MaximizeButton.Visibility = Visibility.Collapsed;
                Win_tip.MinimizeButton.Visibility = Visibility.Collapsed;
            }
            Win_tip.Loaded -= WindowActionLoaded;
        }

        /// <summary>
        /// On close, clears the tip window's content when it has a caption bar, then detaches
        /// itself.
        /// </summary>
        private void WindowTipClosed(object obj, EventArgs e)
        {
            TradeWindow Win_tip = obj as TradeWindow;
            if (Win_tip.CaptionBar != null)
            {
                Win_tip.Content = null;
            }

            Win_tip.Closed -= WindowTipClosed;
        }

        /// <summary>
        /// Repositions and reloads the open box from a comma-separated message of exactly five
        /// fields: x, y, code, price and previous settlement. Any other field count is ignored. For
        /// x 800 and y 300 the box moves to Left 715 and Top 320, clamped to the screen width as in
        /// the constructor.
        /// </summary>
        public void UpdateBox(string msg)
        {
            if (string.IsNullOrWhiteSpace(msg) == false)
            {
                string[] result = msg.Split(',');
                if (result.Length == 5)
                {
                    double x = 0f;
                    double y = 0f;

                    double.TryParse(result[0], out x);
                    double.TryParse(result[1], out y);

                    Left = x - LEFTMARGIN;
                    var scale = Graphics.FromHwnd(IntPtr.Zero).DpiX / 96;
                    var maxWidth = System.Windows.Forms.Screen.AllScreens.Sum(dr => dr.WorkingArea.Width) / scale;
                    if (Left + Width > maxWidth)
                    {
                        Left = maxWidth - Width;
                    }

                    Top = y + TOPMAARGIN;

                    _code = new Code_F(result[2]);
                    _price = _code.IsTAS() ? "" : result[3];
                    _preSettle = result[4];
                    // Unlike InitView, the code label here also shows the variety's display name
                    // after the code.
                    lblCode.Content = _code.DisplayCode + " " + _code.GetVarietyChineseName();
                    lblPrice.Content = _price;
                    SetPriceForeground();

                    // After a code change, the lot default, button set and stop marks must all be
                    // refreshed, because each depends on _code.
                    SetDefaultVolume(null);
                    SetBtnVisibility();
                    UpdateButtonCode(_code);
                }
            }
        }

        /// <summary>
        /// Sets the lot box to the per-variety default from the stock-option or general settings,
        /// or to 1 when the code is invalid or no default is stored. The argument only matches the
        /// MainCodeChanged event and is not read.
        /// </summary>
        private void SetDefaultVolume(MainCodeChangedArg? mainCodeArgs)
        {
            if (_code.IsBad)
            {
                inputVolume.Text = "1";
                return;
            }

            string lot = string.Empty;
            if (_code.IsStockOption())
            {
                lot = StockOptionSettingManager.GetLotsByVariety(_code.GetVarietyCode());
            }
            else
            {
                lot = SettingManager.Instance.GetLotsByVariety(_code.GetVarietyCode(), _code.ProductClass);
            }

            if (lot.Length > 0)
            {
                inputVolume.Text = lot;
            }
            else
            {
                inputVolume.Text = "1";
            }
        }

        /// <summary>
        /// Refreshes the stop marks on the buy and sell buttons for the main account and the given
        /// code; with no main account it does nothing.
        /// </summary>
        private void UpdateButtonCode(Code_F code)
        {
            if (Jalsavan.Sdk.AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount() == null)
            {
                return;
            }
            btnLong.UpdateStopMark(Jalsavan.Sdk.AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount(), code);
            btnShort.UpdateStopMark(Jalsavan.Sdk.AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount(), code);
        }
    }
}
