/*
 * Builds a three-key order board for stock options and hosts a stock board in the same Grid cell,
 * showing only one at a time according to the stock-option product class. The option board's code
 * box, price box and buy/sell buttons share state. The code box drives the main code; a main-code
 * change refills the code box and resubscribes quotes; each quote push or price edit recomputes
 * the prices shown on the buttons. A button press reads the shown price, asks for confirmation and
 * sends through the main broker account. Dispose detaches the console and quote events and the
 * quote subscription.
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
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Flight.Product
{
    /// <summary>
    /// 股票期权三键下单: the stock-option main account's order board (code, volume, price, open or
    /// close, buy and sell) and, for the linked stock account, the stock board
    /// (StockTraderOperationBoard). The board shown follows the stock-option product class; each
    /// product keeps the last code it traded, which the board widget restores on a switch.
    /// </summary>
    public class StockOptionTraderOperationBoard : Widget, IDisposable
    {
        /// <summary>
        /// Quote subscription ID for the current option code; 0 means none. Subscribe drops the old
        /// subscription before taking a new one.
        /// </summary>
        private int marketRequestID;
        private readonly Grid _gridOption = new Grid();
        private readonly StockTraderOperationBoard _stockBoard;
        private FlightSecuritySearch _searchBox;
        private FlightDoubleTextBoxSpin _inputPrice;
        /// <summary>
        /// Volume is bounded to 1 to 1000000 and starts at 1.
        /// </summary>
        private readonly FlightNumberTextBoxSpin _inputVolume = new FlightNumberTextBoxSpin
        {
            IsShowPopup = false,
            Text = "1",
            MinValue = 1,
            MaxValue = 1000000,
            Height = 30,
            IsIgnoreSpace = false,
            Width = 172,
            StepValue = 1
        };
        /// <summary>
        /// Both radio buttons share a parent panel, so WPF makes them exclusive; 开仓 is the default.
        /// </summary>
        private readonly RadioButton _rbOpen = new RadioButton { Content = "开仓", IsChecked = true, Margin = new Thickness(0, 0, 16, 0) };
        private readonly RadioButton _rbClose = new RadioButton { Content = "平仓" };
        private StockTradeButton _btnBuy;
        private StockTradeButton _btnSell;
        private readonly TextBlock _txtContractInfo = new TextBlock { HorizontalAlignment = HorizontalAlignment.Left, Margin = new Thickness(15, 8, 0, 0) };

        /// <summary>The option contract last shown on the option board.</summary>
        public Code_F DefaultStockOptionCode { get; private set; }

        /// <summary>The underlying stock last shown on the stock board.</summary>
        public Code_F DefaultStockCode { get; private set; }

        public StockOptionTraderOperationBoard()
        {
            // The defaults must exist before InitOptionBoard reads DefaultStockOptionCode and
            // before the stock board is built with DefaultStockCode.
            InitDefaultCodes();
            InitOptionBoard();
            _stockBoard = new StockTraderOperationBoard(DefaultStockCode);
            var grid = new Grid();
            grid.Children.Add(_gridOption);
            grid.Children.Add(_stockBoard);
            Content = grid;
            // Shows the board that matches the current product class at start; later changes
            // arrive through the class-change event.
            ShowProductClass(StockOptionUserManager.Current.ProductClass);

            // Attached after InitOptionBoard, which is what creates _inputPrice.
            _inputPrice.TextChanged += (s, e) => UpdateButtonPrice();
            AppService.GetService<IConsoleEventService>().MainCodeChanged += Instance_MainCodeChanged;
            AppService.GetService<IConsoleEventService>().StockOptionProductClassChanged += Instance_StockOptionProductClassChanged;
            QuoteManager.Instance.ReadyDataed += Instance_ReadyDataed;
        }

        /// <summary>
        /// The main code when it is a stock option (else the first listed option contract), and
        /// the main code when it is an option underlying.
        /// </summary>
        private void InitDefaultCodes()
        {
            var mainCode = StockOptionUserManager.Current.MainCode;
            if (!mainCode.IsBad && mainCode.IsStockOption())
            {
                DefaultStockOptionCode = mainCode;
            }
            else
            {
                var contracts = QuerySupport.GetContracts(QuerySupport.InitDataType.StockOptionContractInfos);
                // If no option contract is listed, the main code is kept even when it is bad.
                // DefaultStockCode stays null unless the main code is an option underlying.
                DefaultStockOptionCode = contracts != null && contracts.Count > 0 ? new Code_F(contracts[0].Symbol) : mainCode;
            }
            DefaultStockCode = !mainCode.IsBad && mainCode.IsStockOptionSubject() ? mainCode : null;
        }

        private void InitOptionBoard()
        {
            // Three rows: 180 for the input fields, 80 for the buttons, and auto height for the
            // contract line.
            _gridOption.AddRows(new GridLength(180), new GridLength(80), GridLength.Auto);
            var stack = new StackPanel { Orientation = Orientation.Vertical, Margin = new Thickness(15, 15, 0, 0) };

            _searchBox = new FlightSecuritySearch(true, ProductClass.StockOption, FlightControllType.StockOption)
            {
                Text = DefaultStockOptionCode?.DisplayCode ?? "",
                Height = 30,
                Width = 172,
                IsAllMatch = true
            };
            _searchBox.CodeChanged += SearchBox_CodeChanged;
            stack.Children.Add(CreateRow("代码", _searchBox));
            stack.Children.Add(CreateRow("数量", _inputVolume));

            // The price box offers limit, counterpart and market types. Its default text 对手价 is a
            // named price that UpdateButtonPrice resolves from the quote.
            var orderTypes = new List<OrderType> { OrderType.LMT, OrderType.CPT, OrderType.MKT };
            _inputPrice = new FlightDoubleTextBoxSpin(ProductClass.StockOption, orderTypes)
            {
                Text = "对手价",
                Height = 30,
                IsIgnoreSpace = false,
                Width = 172,
            };
            stack.Children.Add(CreateRow("价格", _inputPrice));

            var offsetPanel = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(58, 12, 0, 0) };
            offsetPanel.Children.Add(_rbOpen);
            offsetPanel.Children.Add(_rbClose);
            stack.Children.Add(offsetPanel);
            _gridOption.AddChildFLight(stack, 0, 0);

            var buttons = new StackPanel { Orientation = Orientation.Horizontal, Height = 80, Margin = new Thickness(15, 0, 0, 0) };
            _btnBuy = new StockTradeButton(TradeButtonType.Buy) { Width = 140, Height = 40, Margin = new Thickness(0, 0, 12, 0), IsVerticalForm = true };
            _btnSell = new StockTradeButton(TradeButtonType.Sell) { Width = 140, Height = 40, Margin = new Thickness(0, 0, 12, 0), IsVerticalForm = true };
            _btnBuy.MouseLeftButtonDown += TradeButton_MouseLeftButtonDown;
            _btnSell.MouseLeftButtonDown += TradeButton_MouseLeftButtonDown;
            buttons.Children.Add(_btnBuy);
            buttons.Children.Add(_btnSell);
            _gridOption.AddChildFLight(buttons, 0, 1);
            _gridOption.AddChildFLight(_txtContractInfo, 0, 2);
            // Quotes are subscribed only for a usable code, so a bad fallback code leaves
            // marketRequestID at 0.
            if (DefaultStockOptionCode != null && !DefaultStockOptionCode.IsBad)
                Subscribe(DefaultStockOptionCode);
        }

        private static DockPanel CreateRow(string title, UIElement input)
        {
            // With LastChildFill off, the input docks right at its own width inside the 230-wide
            // row.
            var row = new DockPanel { Width = 230, LastChildFill = false, HorizontalAlignment = HorizontalAlignment.Left, Margin = new Thickness(0, 12, 0, 0) };
            row.AddChild(new TextBlock { Text = title, VerticalAlignment = VerticalAlignment.Center }, Dock.Left);
            row.AddChild(input, Dock.Right);
            return row;
        }

        private void ShowProductClass(ProductClass productClass)
        {
            bool isStock = productClass == ProductClass.Stock;
            _stockBoard.Visibility = isStock ? Visibility.Visible : Visibility.Collapsed;
            _gridOption.Visibility = isStock ? Visibility.Collapsed : Visibility.Visible;
        }

        private void Instance_StockOptionProductClassChanged(ProductClass productClass)
        {
            // Posted to the UI thread because the visibility change touches both boards.
            Dispatcher.InvokeAsync(() => ShowProductClass(productClass));
        }

        /// <summary>
        /// An option code is shown on the option board and becomes its default; an underlying
        /// becomes the stock board's default (the stock board shows it itself).
        /// </summary>
        private void Instance_MainCodeChanged(MainCodeChangedArg mainCodeArgs)
        {
            var code = new Code_F(mainCodeArgs?.Symbol);
            if (code.IsBad)
                return;
            // An underlying only becomes the stock default; nothing on the option board changes.
            if (code.IsStockOptionSubject())
            {
                DefaultStockCode = code;
                return;
            }
            if (!code.IsStockOption())
                return;
            DefaultStockOptionCode = code;
            // The default is set at once, while the box, price type, subscription and button
            // prices are updated on the UI thread.
            Dispatcher.InvokeAsync(() =>
            {
                _searchBox.SetText(code);
                _inputPrice.CurrentCode = code;
                Subscribe(code);
                UpdateButtonPrice();
            });
        }

        private void SearchBox_CodeChanged(Code_F code)
        {
            // Non-option codes typed in the box are ignored. The main code is set only when it
            // differs, so the current code is not set again.
            if (!code.IsStockOption())
                return;
            _inputPrice.CurrentCode = code;
            if (code != StockOptionUserManager.Current.MainCode)
                StockOptionUserManager.Current.SetApplicationCode(new MainCodeArgs { newCode = code });
        }

        private void Instance_ReadyDataed(string symbol, QuoteInfo quoteInfo)
        {
            // Every quote push is posted to the UI thread. Only a push whose symbol equals the
            // code box text refreshes the buttons and contract line.
            Dispatcher.BeginInvoke(() =>
            {
                if (symbol != _searchBox.Text)
                    return;
                UpdateButtonPrice();
                var code = new Code_F(symbol);
                // A missing quote or a NaN last price shows "--".
                var last = QuoteManager.Instance.GetQuoteInfo(code.InstrumentId, out QuoteInfo q) && !double.IsNaN(q.LastPrice) ? q.LastPrice.ToString() : "--";
                _txtContractInfo.Text = $"{code.GetChineseName()} 最新价 {last} {code.Exchange.GetDescription()}";
            });
        }

        private void Subscribe(Code_F code)
        {
            if (marketRequestID > 0)
                QuoteManager.Instance.QuoteRequestUnSub(marketRequestID);
            marketRequestID = QuoteManager.Instance.InstanceID;
            QuoteManager.Instance.QuoteRequestSub(marketRequestID, new List<Code_F> { code }, null);
        }

        /// <summary>
        /// A number typed in the price box is the price of both buttons; a named price (对手价,
        /// 排队价, 市价) is looked up per side in the quote.
        /// </summary>
        private void UpdateButtonPrice()
        {
            // Example: text "3.25" puts 3.25 on both buttons. "对手价" fails the parse, and
            // GetOrderQuote then gives separate buy and sell prices. A bad code, an unknown type
            // or no quote keeps the previous prices.
            if (double.TryParse(_inputPrice.Text, out double price))
            {
                _btnBuy.ShowPrice = price;
                _btnSell.ShowPrice = price;
                return;
            }
            var code = new Code_F(_searchBox.Text);
            var orderType = TradeHelper.GetOrderType(_inputPrice.Text);
            if (code.IsBad || orderType == OrderType.None || !QuoteManager.Instance.GetQuoteInfo(code.InstrumentId, out QuoteInfo _))
                return;
            QuoteManager.Instance.GetOrderQuote(code.InstrumentId, orderType, OrderSide.Buy, out double buyPrice);
            _btnBuy.ShowPrice = buyPrice;
            QuoteManager.Instance.GetOrderQuote(code.InstrumentId, orderType, OrderSide.Sell, out double sellPrice);
            _btnSell.ShowPrice = sellPrice;
        }

        /// <summary>
        /// Checks the code, volume and price, asks for confirmation, then sends the order through
        /// the stock-option main account.
        /// </summary>
        private async void TradeButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var btn = (StockTradeButton)sender;
                var code = new Code_F(_searchBox.Text.Trim());
                // A bad code or non-positive volume returns silently; only a volume the box flags
                // as warning shows a tip.
                if (code.IsBad || !int.TryParse(_inputVolume.Text.Trim(), out int vol) || vol <= 0)
                    return;
                if (_inputVolume.IsWarning)
                {
                    MessageTipWindowShow.GlobalTipShow("请输入正确的数量！", TipIconKeys.Fail);
                    return;
                }
                // The price comes from the button rather than the box, so a named price sends the
                // quote last computed by UpdateButtonPrice.
                double price = btn.ShowPrice;
                // NaN and negative prices are rejected; zero passes.
                if (string.IsNullOrEmpty(_inputPrice.Text) || double.IsNaN(price) || price < 0)
                {
                    MessageTipWindowShow.GlobalTipShow("请输入正确的价格！", TipIconKeys.Fail);
                    return;
                }
                var offset = _rbClose.IsChecked == true ? Offset.Close : Offset.Open;
                var actionName = btn.ButtonAction + (offset == Offset.Close ? "平仓" : "开仓");
                // The confirmation shows code, price, action, volume in 张 and the speculation
                // hedge flag.
                var args = new List<string> { code.ToString(), price.ToString(), actionName, vol + "张", HedgeFlag.Speculation.GetDescription() };
                if (!DialogWindowShow.QuestionAction(code.ProductClass, actionName, args, null, TradeType.ThreeKey))
                    return;
                var sendOrderArg = new SendOrderArg
                {
                    Exchange = code.Exchange,
                    Symbol = code.InstrumentId,
                    Price = price,
                    OrderType = OrderType.None,
                    Offset = offset,
                    OrderSide = btn.ButtonType == TradeButtonType.Buy ? OrderSide.Buy : OrderSide.Sell,
                    Quantity = vol
                };
                // Orders always go through the main broker account, never the account chosen
                // elsewhere.
                var account = AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount();
                var sendRes = await StopLossOpenOperate.SendOrderAutoStop(account, sendOrderArg);
                if (sendRes.IsError)
                    MessageTip.SetError("委托失败", sendRes.ErrorMsg, account);
                // Reported after every confirmed send, whether it failed or not.
                CbasCenter.SendCbas(17, FKeyInput.Keyboard, FMouseInput.Default, actionName, $"期权{actionName}", "下单");
            }
            catch (Exception ex)
            {
                // Any exception, including one from the awaited send, is logged here because an
                // async void handler has no caller to catch it.
                APMLogger.AddTradeExceptionAndLocal(ex, "StockOptionTraderOperationBoard.TradeButton_MouseLeftButtonDown", "");
            }
        }

        public void Dispose()
        {
            AppService.GetService<IConsoleEventService>().MainCodeChanged -= Instance_MainCodeChanged;
            AppService.GetService<IConsoleEventService>().StockOptionProductClassChanged -= Instance_StockOptionProductClassChanged;
            QuoteManager.Instance.ReadyDataed -= Instance_ReadyDataed;
            if (marketRequestID > 0)
                QuoteManager.Instance.QuoteRequestUnSub(marketRequestID);
            // The hosted stock board is disposed together with this board.
            _stockBoard.Dispose();
        }
    }
}
