/*
 * Builds a WPF order panel for stock option trading, with a code search box, a volume spinner, a
 * price box, buy and sell buttons with limit text under each, and a contract info line. Main-code
 * change events subscribe quotes for the new code, fill the search box and refresh prices and
 * limits. Quote-ready and position-update events refresh the same controls, keyed on the search
 * box text as the current symbol. A button click checks the inputs, asks for confirmation and
 * sends the order to the stock account derived from the main broker account. The constructor
 * attaches service, quote and config handlers, and Dispose removes them, so Dispose must run when
 * the panel is discarded.
 */
using Flight.Base;
using Flight.BusinessModule;
using Flight.Product.Controls;
using Flight.Quote;
using Flight.Sdk;
using Privotec.CompositeControl;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Privotec.UI;
using Privotec.UI.Controls;
using Privotec.Util;
using Jalsavan.Sdk;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Flight.Product
{
    /// <summary>
    /// 股票期权操作面板
    /// </summary>
    public class StockTraderOperationBoard : Widget, IDisposable
    {
        /// <summary>
        /// Id of the live quote subscription. 0 means none, so UnSubQuote skips it. RequestData
        /// sets it and UnSubQuote cancels it.
        /// </summary>
        private int marketRequestID = 0;
        /// <summary>
        /// 输入价格
        /// </summary>
        private FlightDoubleTextBoxSpin _inputPrice;
        /// <summary>
        /// 输入手数
        /// </summary>
        private FlightNumberTextBoxSpin _inputVolume = new FlightNumberTextBoxSpin()
        {
            IsShowPopup = false,
            Text = "100",
            MinValue = 1,
            MaxValue = 1000000000,
            Height = 30,
            IsIgnoreSpace = false,
            Width = 172,
            StepValue = 100
        };
        /// <summary>
        /// 默认期权合约
        /// </summary>
        private Code_F _defaultStockCode;
        /// <summary>
        /// 当前期权合约
        /// </summary>        
        public Code_F DefaultStockCode { get; private set; }
        /// <summary>
        /// 搜索
        /// </summary>
        private FlightSecuritySearch _searchBox;

        /// <summary>
        /// 买入
        /// </summary>
        private StockTradeButton _btnBuy;
        /// <summary>
        /// Shows "≤n", the most volume buyable at the buy button's price, as computed in
        /// UpdateMaxLimit. Clicking it can copy n into the volume box.
        /// </summary>
        private TextBlock _txtBuy = new TextBlock()
        {
            HorizontalAlignment = HorizontalAlignment.Right,
            Margin = new Thickness(0, 4, 0, 0)
        };
        /// <summary>
        /// 卖出
        /// </summary>
        private StockTradeButton _btnSell;
        /// <summary>
        /// Shows "≤n", the position minus the frozen amount for the current symbol. It is set from
        /// position updates and main-code changes.
        /// </summary>
        private TextBlock _txtSell = new TextBlock()
        {
            HorizontalAlignment = HorizontalAlignment.Right,
            Margin = new Thickness(0, 4, 0, 0)
        };

        /// <summary>
        /// Root layout with three rows: the 150-high input block, the 80-high button row and an
        /// auto-height contract info line.
        /// </summary>
        private Grid _gridMian = new Grid();
        /// <summary>
        /// 代码
        /// </summary>
        private PrivotecIcon _iconVariety = new PrivotecIcon("DrawingGroup.TradeSearch")
        {
            Width = 16,
            Margin = new Thickness(4),
        };
        /// <summary>
        /// Holds the contract name, the lot of 100, the last price times 100 and the exchange, or
        /// "--" for the price when no quote is available.
        /// </summary>
        private TextBlock _txtContractInfo = new TextBlock()
        {
            HorizontalAlignment = HorizontalAlignment.Left,
            Margin = new Thickness(15, 0, 0, 0)
        };
        /// <summary>
        /// 股票期权操作面板
        /// </summary>
        /// <param name="defaultStockOptionCode"></param>
        public StockTraderOperationBoard(Code_F defaultStockOptionCode)
        {
            // Fallback code shown when the panel becomes visible and the main code is bad or is a
            // stock option.
            _defaultStockCode = defaultStockOptionCode;
            // Must run before the TextChanged handler is attached, because _inputPrice is created
            // inside InitControl and is null until then.
            InitControl();
            _inputPrice.TextChanged += _inputPrice_TextChanged;
            // Each of these service, quote and config subscriptions is undone in Dispose.
            AppService.GetService<IConsoleEventService>().MainCodeChanged += Instance_MainCodeChanged;
            QuoteManager.Instance.ReadyDataed += Instance_ReadyDataed;
            AppService.GetService<ITradeDataCenterService>().PositionUpdatedNotify += PositionCenter_PositionUpdatedNotify;
            IsVisibleChanged += StockTraderOperationBoard_IsVisibleChanged;
            // A change to either DefaultOrderPrice path triggers UpdateInputPrice.
            AppService.ConfigAccessor.SubscribeMany<StockOptionConfig>(OnDefaultOrderPriceChanged, s => s.StockSettingConfig.DefaultOrderPrice,
                s => s.StockOptionBasicSetting.DefaultOrderPrice);
            AppService.ConfigAccessor.Subscribe<StockOptionConfig, int>(t => t.StockSettingConfig.DefaultOrderVolumn, OnDefaultOrderVolumnChanged);
        }

        /// <summary>
        /// The changed-path list is ignored. The price text is always rebuilt from the current
        /// config.
        /// </summary>
        private void OnDefaultOrderPriceChanged(IList<string> obj)
        {
            UpdateInputPrice();
        }

        private void OnDefaultOrderVolumnChanged()
        {
            // Keeps the volume box in step with the configured default volume whenever that
            // setting changes.
            _inputVolume.Text = StockOptionSettingManager.StockOptionConfig.StockSettingConfig.DefaultOrderVolumn.ToString();
        }

        /// <summary>
        /// Stays true until the first time the panel becomes visible.
        /// </summary>
        private bool isfrirstShow = true;
        private void StockTraderOperationBoard_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Runs only when the panel turns visible. The first show always sets the search text.
            // Later shows keep the current text when the main code is bad or a stock option.
            // Example: a second show with a bad main code returns, but a first show with a bad
            // main code displays _defaultStockCode.
            if ((bool)e.NewValue)
            {
                Code_F showCode = StockOptionUserManager.Current.MainCode;
                if (!isfrirstShow)
                {
                    if (StockOptionUserManager.Current.MainCode.IsBad || StockOptionUserManager.Current.MainCode.IsStockOption())
                    { return; }
                }
                //显示最初的标的为默认标的，否则显示客户端标的，或置空
                showCode = (StockOptionUserManager.Current.MainCode.IsBad || StockOptionUserManager.Current.MainCode.IsStockOption()) ? _defaultStockCode : (Code_F)StockOptionUserManager.Current.MainCode.DisplayCode;
                isfrirstShow = false;
                // The display form of the chosen code is written into the search box, which the
                // refresh methods read as the current symbol.
                _searchBox.SetText((Code_F)showCode.DisplayCode);
            }
        }
        /// <summary>
        /// Position updates for any account other than the stock account of the main broker account
        /// are ignored.
        /// </summary>
        private void PositionCenter_PositionUpdatedNotify(BrokerAccount account, List<PositionInfo> positionInfos)
        {
            // The work is queued on the UI dispatcher because it reads and writes controls.
            Dispatcher.BeginInvoke(() =>
            {
                if (account != AppService.GetService<IStockOptionTradeCallerManagerService>().GetStockBrokerAccount(AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount()))
                {
                    return;
                }
                // Matches positions on symbol equal to the search box text. A null list gives
                // null, and the sell text is then left unchanged.
                var positions = positionInfos?.FindAll(x => x.Symbol == _searchBox.Text);
                PositionInfo position = null;
                if (positions != null && positions.Count > 0)
                {
                    position = positions.First();
                    // Sellable volume is Position minus Frozen. Example: 500 held and 200 frozen
                    // show "≤300".
                    _txtSell.Text = string.Format("≤{0}", position.Position - position.Frozen);
                }
            });
        }

        /// <summary>
        /// Quote-ready handler. It refreshes only when the symbol is the one in the search box, and
        /// the work is queued on the UI thread.
        /// </summary>
        private void Instance_ReadyDataed(string symbol, QuoteInfo quoteInfo)
        {
            Dispatcher.BeginInvoke(() =>
            {
                Code_F code = new Code_F(symbol);
                if (symbol == _searchBox.Text)
                {
                    UpdateButtonPrice();
                    UpdateMaxLimit();
                    QuoteInfo q;
                    // A missing quote or a NaN last price shows "--" instead of a price.
                    if (!QuoteManager.Instance.GetQuoteInfo(code.InstrumentId, out q) || double.IsNaN(q.LastPrice))
                    {
                        _txtContractInfo.Text = $"{code.GetChineseName()} 每手100份 {"--"}元 {code.Exchange.GetDescription()}";
                    }
                    else
                    {
                        // Lot value is the last price times 100, rounded to 3 decimals. Example:
                        // 0.1234 shows as 12.34元.
                        _txtContractInfo.Text = $"{code.GetChineseName()} 每手100份 {Math.Round(q.LastPrice * 100, 3).ToString()}元 {code.Exchange.GetDescription()}";
                    }
                }
            });
        }
        private void Instance_MainCodeChanged(MainCodeChangedArg mainCodeArgs)
        {
            Code_F code = new Code_F(mainCodeArgs.Symbol);
            // Codes failing IsStockOptionSubject return here and leave the panel untouched.
            if (!code.IsStockOptionSubject())
            {
                return; //非期权直接走原路环境代码模式
            }
            // Cancels the previous quote subscription and subscribes to this code.
            Subscribe(code);
            // Uses the position carried by the event. When there is none, it looks up the stock
            // account's position whose symbol equals the code's InstrumentId.
            PositionInfo newPosition = mainCodeArgs.newPositionInfo ?? AppService.GetService<ITradeDataCenterService>().GetPositionInfos(AppService.GetService<IStockOptionTradeCallerManagerService>()
                  .GetStockBrokerAccount(AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount())).Find(a => a.Symbol == code.InstrumentId);
            _searchBox.SetText(code);
            UpdateInputPrice();
            UpdateButtonPrice(mainCodeArgs.newPositionInfo);
            UpdateMaxLimit();
            // With no position found, the sell limit shows "≤0".
            _txtSell.Text = newPosition != null ? string.Format("≤{0}", newPosition.Position - newPosition.Frozen) : "≤0";
            QuoteInfo q;
            if (!QuoteManager.Instance.GetQuoteInfo(code.InstrumentId, out q) || double.IsNaN(q.LastPrice))
            {
                _txtContractInfo.Text = $"{code.GetChineseName()} 每手100份 {"--"}元 {code.Exchange.GetDescription()}";
            }
            else
            {
                // The volume is reset to the configured default only when a quote with a last
                // price exists.
                _inputVolume.Text = StockOptionSettingManager.StockOptionConfig.StockSettingConfig.DefaultOrderVolumn.ToString();
                _txtContractInfo.Text = $"{code.GetChineseName()} 每手100份 {Math.Round(q.LastPrice * 100, 3).ToString()}元 {code.Exchange.GetDescription()}";
            }
        }
        /// <summary>
        /// 输入框的更新
        /// </summary>
        private void UpdateInputPrice()
        {
            // Maps the configured default price setting to an order type description. "对价" is
            // shown as "对手价" in the price box.
            var orderPrice = StockOptionSettingManager.GetPriceOrderType(
                StockOptionSettingManager.StockOptionConfig.StockSettingConfig.DefaultOrderPrice).GetDescription();
            // A non-numeric value here leads _inputPrice_TextChanged to derive button prices from
            // quotes through UpdateButtonPrice.
            _inputPrice.Text = orderPrice.Equals("对价") ? "对手价" : orderPrice;
        }

        private void UnSubQuote()
        {
            //退订上一个行情
            if (marketRequestID > 0)
            {
                // Releases the previous subscription through the id kept in marketRequestID.
                QuoteManager.Instance.QuoteRequestUnSub(marketRequestID);
            }
        }

        /// <summary>
        /// 订阅
        /// </summary>
        /// <param name="code"></param>
        private void Subscribe(Code_F code)
        {
            // The old subscription is cancelled first because RequestData overwrites
            // marketRequestID with the new id.
            UnSubQuote();
            RequestData(code);
        }
        private void RequestData(Code_F code)
        {
            // A bad code returns without subscribing.
            if (code.IsBad)
                return;
            // The id comes from QuoteManager.Instance.InstanceID and is stored so a later
            // UnSubQuote can cancel it.
            marketRequestID = QuoteManager.Instance.InstanceID;
            List<Code_F> list = new List<Code_F>() { code };
            QuoteManager.Instance.QuoteRequestSub(marketRequestID, list, null);
        }
        /// <summary>
        /// 计算报单价格
        /// </summary>
        private void UpdateButtonPrice(PositionInfo position = null)
        {
            // The current symbol is taken from the search box text.
            Code_F code = new Code_F(_searchBox.Text);
            try
            {
                // 行情没有
                QuoteInfo quote;
                if (!QuoteManager.Instance.GetQuoteInfo(code.InstrumentId, out quote))
                {
                    // With no quote yet, the button prices keep their previous values.
                    return;
                }
                // 交易
                var OrderType = TradeHelper.GetOrderType(_inputPrice.Text);
                if (OrderType != OrderType.None)
                {
                    double openLongPrice;
                    // QuoteManager gives a buy-side and a sell-side price for the order type, and
                    // each goes to its button.
                    QuoteManager.Instance.GetOrderQuote(code.InstrumentId, OrderType, OrderSide.Buy, out openLongPrice);
                    _btnBuy.ShowPrice = openLongPrice;
                    double openShortPrice;
                    QuoteManager.Instance.GetOrderQuote(code.InstrumentId, OrderType, OrderSide.Sell, out openShortPrice);
                    _btnSell.ShowPrice = openShortPrice;
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so a failed refresh leaves the old prices
                // shown.
                APMLogger.AddTradeExceptionAndLocal(ex, "StockTraderOperationBoard.UpdateButtonPrice", "");
            }
        }

        /// <summary>
        /// 更新买卖价格显示
        /// </summary>
        private void _inputPrice_TextChanged(object sender, TextChangedEventArgs e)
        {
            double showPrice;
            // Numeric text is a limit price and sets both buttons alike, e.g. "1.25" sets both to
            // 1.25. Other text such as "对手价" falls back to quote-derived prices. Either way the
            // buy limit is recomputed.
            if (double.TryParse(_inputPrice.Text, out showPrice))
            {
                _btnBuy.ShowPrice = showPrice;
                _btnSell.ShowPrice = showPrice;
                UpdateMaxLimit();
            }
            else
            {
                UpdateButtonPrice();
                UpdateMaxLimit();
            }
        }

        /// <summary>
        /// 初始化控件
        /// </summary>
        private void InitControl()
        {
            // Three rows: 150 for inputs, 80 for buttons and auto for the contract info line.
            _gridMian.AddRows(new GridLength(150), new GridLength(80), GridLength.Auto);

            var stack = new StackPanel
            {
                Orientation = Orientation.Vertical,
                Margin = new Thickness(15, 15, 0, 0)
            };
            var dockPanelRow1 = new DockPanel
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Left,
                Width = 230,
                LastChildFill = false,
                Margin = new Thickness(0, 12, 0, 0)
            };
            // "代码" label with a search icon. Clicking the icon lists every stock option contract
            // in the search popup.
            var dockPanelText = CreateTextPanel("代码");
            dockPanelText.Children.Add(_iconVariety);
            _iconVariety.MouseLeftButtonUp += _iconVariety_MouseLeftButtonUp;
            _searchBox = new FlightSecuritySearch(true, ProductClass.StockOption, FlightControllType.Stock)
            {
                Text = "",
                Height = 30,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Center,
                Width = 172,
                IsAllMatch = true
            };
            // Code changes in the search box feed back into the application main code through
            // _searchBox_CodeChanged.
            _searchBox.CodeChanged += _searchBox_CodeChanged;
            dockPanelRow1.AddChild(dockPanelText, Dock.Left);
            dockPanelRow1.AddChild(_searchBox, Dock.Right);
            stack.Children.Add(dockPanelRow1);

            // "数量" label with a refresh icon that resets the volume to 100.
            var dockPanelVol = CreateTextPanel("数量");
            var iconVol = new PrivotecIcon("DrawingGroup.TradeRefresh")
            {
                Width = 12,
                Margin = new Thickness(4)
            };
            dockPanelVol.Children.Add(iconVol);
            iconVol.MouseDown += IconVol_MouseDown;
            var dockPanelRow2 = new DockPanel
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Left,
                Width = 230,
                LastChildFill = false,
                Margin = new Thickness(0, 12, 0, 0)
            };
            dockPanelRow2.AddChild(dockPanelVol, Dock.Left);
            dockPanelRow2.AddChild(_inputVolume, Dock.Right);
            stack.Children.Add(dockPanelRow2);
            // The configured default volume replaces the "100" set in the field initializer.
            _inputVolume.Text = StockOptionSettingManager.StockOptionConfig.StockSettingConfig.DefaultOrderVolumn.ToString();

            var dockPanel = CreateTextPanel("价格");
            dockPanel.Height = 24;
            // The price box offers LMT, CPT and MKT as named order types.
            List<OrderType> listStr = new List<OrderType>() { OrderType.LMT, OrderType.CPT, OrderType.MKT };
            _inputPrice = new FlightDoubleTextBoxSpin(ProductClass.StockOption, listStr)
            {
                Text = "",
                Height = 30,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                IsIgnoreSpace = false,
                Width = 172,
            };
            var dockPanelRow3 = new DockPanel
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Left,
                Width = 230,
                LastChildFill = false,
                Margin = new Thickness(0, 12, 0, 0)
            };
            dockPanelRow3.AddChild(dockPanel, Dock.Left);
            dockPanelRow3.AddChild(_inputPrice, Dock.Right);
            stack.Children.Add(dockPanelRow3);

            // The input block goes into the first row. The button row and info line use rows 1 and
            // 2 below.
            _gridMian.AddChildFLight(stack, 0, 0);


            var stackLeft = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Height = 80,
                Margin = new Thickness(15, 0, 0, 0),
            };
            // The Openning button later sends Buy and the CLOSE_LONG button sends Sell. Both share
            // one click handler that reads the sender.
            _btnBuy = GetTradeButton(TradeButtonType.Openning);
            _btnSell = GetTradeButton(TradeButtonType.CLOSE_LONG);
            _btnBuy.MouseLeftButtonDown += TradeBtton_MouseLeftButtonDown;
            _btnSell.MouseLeftButtonDown += TradeBtton_MouseLeftButtonDown;
            // Both limit texts share a handler that copies their number into the volume box.
            _txtBuy.MouseLeftButtonDown += TxtLimit_MouseLeftButtonDown;
            _txtSell.MouseLeftButtonDown += TxtLimit_MouseLeftButtonDown;
            _txtSell.SetForegroundKey(BrushKeys.C2);
            _txtBuy.SetForegroundKey(BrushKeys.C2);
            stackLeft.Children.Add(GetBtnPanel(_btnBuy, _txtBuy));
            stackLeft.Children.Add(GetBtnPanel(_btnSell, _txtSell));
            _gridMian.AddChildFLight(stackLeft, 0, 1);
            _gridMian.AddChildFLight(_txtContractInfo, 0, 2);
            base.Content = _gridMian;
        }

        private void IconVol_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Resets the volume to a fixed 100, not to the configured default.
            _inputVolume.Text = "100";
        }
        private void TxtLimit_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TextBlock txt = sender as TextBlock;
            if (txt == null)
                return;
            // Does nothing unless the ClickMaxNum general setting is on.
            if (!StockOptionSettingManager.StockOptionConfig.GeneralSetting.ClickMaxNum)
                return;
            // Strips "≤" and rounds down to a multiple of 100. Example: "≤1234" fills 1200, and
            // "≤50" fills 0. Empty or non-numeric text is skipped.
            string str = txt.Text.Replace("≤", "");
            decimal a;
            if (str.Length > 0 && decimal.TryParse(str, out a))
            {
                _inputVolume.Text = (Math.Floor(a/100) * 100).ToString();
                LogHelper.Trade.LogInfo("手动点击使用最大手数");
                // Logs the action and sends CBAS event 4096.
                CbasCenter.SendCbas(4096, FKeyInput.Keyboard, FMouseInput.Default, "最大手数", "填充");
            }
        }

        /// <summary>
        /// Order flow: it checks volume, code, warning state and price, asks for confirmation, then
        /// sends the order and reports any error.
        /// </summary>
        private async void TradeBtton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                StockTradeButton btn = sender as StockTradeButton;
                string symbol = _searchBox.Text.Trim();
                string strVol = _inputVolume.Text.Trim();
                double showPrice = btn.ShowPrice;
                int vol;
                // A non-integer or non-positive volume returns with no message.
                if (!(int.TryParse(strVol, out vol) && vol > 0))
                {
                    return;
                }
                // 合约有效性
                Code_F code = new Code_F(symbol);
                if (code.IsBad)
                {
                    return;
                }
                // The spinner's warning state blocks the order with a tip.
                if (_inputVolume.IsWarning)
                {
                    MessageTipWindowShow.GlobalTipShow("请输入正确的数量！", TipIconKeys.Fail);
                    return;
                }
                // 价格
                if (string.IsNullOrEmpty(_inputPrice.Text) || double.IsNaN(showPrice) || showPrice < 0)
                {
                    // Reached for empty price text, a NaN button price or a negative one. A price
                    // of zero passes.
                    MessageTipWindowShow.GlobalTipShow("请输入正确的价格！", TipIconKeys.Fail);
                    return;
                }
                string actionName = btn.ButtonAction;
                List<string> args = new List<string>()
                        {
                            code.ToString(),
                            showPrice.ToString(),
                            actionName,
                            vol+"份",
                            HedgeFlag.Speculation.GetDescription()
                        };

                // Shows a confirmation with the code, price, action, volume in 份 and the
                // speculation hedge flag. A false result cancels the order.
                bool isSend = DialogWindowShow.QuestionAction(code.ProductClass, actionName, args, null, TradeType.StockTrade);

                if (!isSend)
                {
                    return;
                }              
                // 报单
                SendOrderArg sendOrderArg = new SendOrderArg
                {
                    Exchange = code.Exchange,
                    Symbol = code.InstrumentId,
                    Price = showPrice,
                    OrderType = OrderType.None,                    
                    Offset = Offset.Open,
                    Quantity = vol
                };
                if (btn.ButtonType == TradeButtonType.Openning)
                {                    
                    sendOrderArg.OrderSide = OrderSide.Buy;
                }
                else if (btn.ButtonType == TradeButtonType.CLOSE_LONG)
                {
                    sendOrderArg.OrderSide = OrderSide.Sell;
                }


                // Sent through StopLossOpenOperate.SendOrderAutoStop to the stock account derived
                // from the main broker account.
                var sendRes = await StopLossOpenOperate.SendOrderAutoStop(AppService.GetService<IStockOptionTradeCallerManagerService>().GetStockBrokerAccount(AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount()), sendOrderArg);
                if (sendRes.IsError)
                {
                    // A failed result shows an error tip for that account.
                    MessageTip.SetError("委托失败", sendRes.ErrorMsg, AppService.GetService<IStockOptionTradeCallerManagerService>().GetStockBrokerAccount(AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount()));
                }
                //CBAS
                CbasCenter.SendCbas(17, FKeyInput.Keyboard, FMouseInput.Default, actionName,
                    $"证券{actionName}", "下单");
            }
            catch (Exception ex)
            {
                // Any exception, including a sender that is not a StockTradeButton, is logged and
                // swallowed.
                APMLogger.AddTradeExceptionAndLocal(ex, "StockTraderOperationBoard.TradeBtton_MouseLeftButtonDown", "");
            }


        }
        /// <summary>
        /// 获得买入/仓数
        /// </summary>

        private UIElement GetLimitVolumeControl(TextBlock tbLimit)
        {
            // Wraps a limit text in a border that highlights with F4 on hover and goes transparent
            // on leave.
            var border = new Border()
            {
                Margin = new Thickness(0, 7, 0, 0),
                CornerRadius = new CornerRadius(2),
                HorizontalAlignment = HorizontalAlignment.Right
            };
            border.MouseEnter += (sender, e) => border.SetBackgroundKey(BrushKeys.F4);
            border.MouseLeave += (sender, e) => border.SetBackgroundKey(BrushKeys.Transparent);
            border.Child = tbLimit;
            return border;
        }
        /// <summary>
        /// 更新控件显示的可开/可平
        /// </summary>

        private void UpdateMaxLimit()
        {
           

            // Recomputes the buy limit for the symbol in the search box from the stock account's
            // available funds.
            var _showCode = new Code_F(_searchBox.Text);

            var account = AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount(); ;
            var curAccount = AppService.GetService<IStockOptionTradeCallerManagerService>().GetStockBrokerAccount(account);
            var assetInfo = AppService.GetService<ITradeDataCenterService>().GetAssetInfo(curAccount);

            // When the symbol is not among the option contracts, both limit texts are cleared.
            var contractinfo = QuerySupport.GetContracts(QuerySupport.InitDataType.OptionsStock)?.Find(r => r.Symbol == _showCode.InstrumentId);
            if (contractinfo == null)
            {
                _txtSell.Text = "";
                _txtBuy.Text = "";
                return;
            }
            // A missing or non-positive buy price shows "≤0" and avoids dividing by it.
            if (_btnBuy.ShowPrice <= 0)
            {
                _txtBuy.Text = string.Format("≤{0}", 0);
                return;
            }
            // Floor of available funds divided by the buy price. Example: 10000 available at price
            // 3 gives "≤3333". The sell text is left to the position handlers.
            double cantrade = Math.Floor(assetInfo.Available / _btnBuy.ShowPrice);
            _txtBuy.Text = string.Format("≤{0}", cantrade);
        }

        private StockTradeButton GetTradeButton(TradeButtonType tradeButtonType)
        {
            // Vertical-form trade button with a fixed 140 by 40 size and 12 of right spacing.
            return new StockTradeButton(tradeButtonType)
            {
                Width = 140,
                Height = 40,
                Margin = new Thickness(0, 0, 12, 0),
                IsVerticalForm = true
            };
        }
        /// <summary>
        /// 仓数
        /// </summary>
        private StackPanel GetBtnPanel(StockTradeButton btn, TextBlock txt)
        {
            // Stacks a trade button above its hover-highlighted limit text.
            var sc2 = new StackPanel() { Orientation = Orientation.Vertical, };
            sc2.Children.Add(btn);
            sc2.Children.Add(GetLimitVolumeControl(txt));
            return sc2;
        }

        private void _iconVariety_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Fills the search popup with every stock option contract symbol, and does nothing
            // when the list is null or empty.
            var propSearch =QuerySupport.GetContracts(QuerySupport.InitDataType.OptionsStock);
            if (propSearch != null && propSearch.Count > 0)
            {
                _searchBox.SetPopResult(propSearch.Select(p=>p.Symbol).ToList());
            }
        }

        private DockPanel CreateTextPanel(string title)
        {
            // Label panel with no fill, so icons can be appended after the title.
            var dock = new DockPanel() { LastChildFill = false };
            dock.Children.Add(new TextBlock() { Text = title, VerticalAlignment = VerticalAlignment.Center });
            return dock;
        }
        private void _searchBox_CodeChanged(Code_F code)
        {
            // Codes failing IsStockOptionSubject are ignored.
            if (!code.IsStockOptionSubject())
            {
                return;
            }
            // Gives the price box the current code.
            _inputPrice.CurrentCode = code;

            // Pushes the code to StockOptionUserManager only when it differs from the current main
            // code, so an unchanged code is not set again.
            if (code != StockOptionUserManager.Current.MainCode)
            {
                var currentSymbolEvent = new MainCodeArgs { newCode = code };
                StockOptionUserManager.Current.SetApplicationCode(currentSymbolEvent);
            }
        }

        /// <summary>
        /// Removes the service, quote and config subscriptions made in the constructor.
        /// </summary>
        public void Dispose()
        {
            AppService.GetService<IConsoleEventService>().MainCodeChanged -= Instance_MainCodeChanged;
            QuoteManager.Instance.ReadyDataed -= Instance_ReadyDataed;
            AppService.GetService<ITradeDataCenterService>().PositionUpdatedNotify -= PositionCenter_PositionUpdatedNotify;
            AppService.ConfigAccessor.UnsubscribeMany(OnDefaultOrderPriceChanged);
            AppService.ConfigAccessor.Unsubscribe<StockOptionConfig, int>(t => t.StockSettingConfig.DefaultOrderVolumn, OnDefaultOrderVolumnChanged);
        }
    }
}
