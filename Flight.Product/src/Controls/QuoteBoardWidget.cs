/*
 * Shows a quote board for the user's main contract: a header with the contract name, and a button
 * that switches between a one-level and a five-level board placed in the same grid cell. The
 * chosen level is read lazily from the main broker account's config and written back when it
 * changes. Setting QuoteCurrentCode drops the previous quote subscription, subscribes to the new
 * code and clears both boards. Pushed quotes for that instrument are queued onto the UI thread and
 * drawn into the board in use. App-wide console events are subscribed in the constructor and
 * removed in Dispose, while ReadyDataed is attached and detached as the widget's visibility
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Jalsavan.Sdk;
using Flight.Quote;
using Privotec.Util;
using Privotec.UI.Controls;
using Privotec.UI;
using Flight.Sdk;
using Privotec.Interface;
using Privotec.Sdk;
using Flight.Base;

namespace Flight.Product.Controls
{
    class QuoteBoardWidget : Widget, IDisposable
    {
        /// <summary>
        /// 协议号
        /// </summary>
        int marketRequestID;

        /// <summary>
        /// Held as a delegate so Dispatcher.BeginInvoke can take it together with the quote as its
        /// argument.
        /// </summary>
        private Action<QuoteInfo> UpdateAction;

        /// <summary>
        /// Starts as Code_F.BadValue, so the first valid code assigned to QuoteCurrentCode counts
        /// as a change and triggers a subscription.
        /// </summary>
        Code_F _code;

        /// <summary>
        /// Null means the level has not yet been read from config; the getter fills it once and
        /// caches it.
        /// </summary>
        MarketGear? _marketGear=null;
        MarketGear MarketGear
        {
            // On first read, five is chosen only when a main broker account exists and its
            // AccountConfig entry has MarketGear equal to "five"; any other case gives one. The
            // result is cached, so later config edits made elsewhere are not picked up.
            get
            {
                if (_marketGear == null)
                {
                    bool isFive = false;
                    var account = AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount();
                    if (account != null)
                    {
                        var acc = AppService.ConfigAccessor.Get<TradePersonConfig>()
                       .Accounts.Where(r => r.Id == AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount().AccountID).FirstOrDefault();
                        if (acc != null)
                        {
                            isFive = acc.MarketGear == "five";
                        }
                    }
                    _marketGear = isFive ? MarketGear.five : MarketGear.one;
                }
                return _marketGear.Value;
            }
            // Returns early when the value is unchanged, so the config is not rewritten. It stores
            // value.ToString(); for example, MarketGear.five becomes "five", which is the string
            // the getter compares against. An AccountConfig entry is created when the account has
            // none. Without a main broker account, the choice is kept only in memory.
            set
            {
                if (_marketGear == value)
                    return;
                _marketGear = value;
                var account = AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount();
                if (account != null)
                {
                    var config = AppService.ConfigAccessor.Get<TradePersonConfig>();
                    var acc = config.Accounts.Where(r => r.Id == AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount().AccountID).FirstOrDefault();
                    if (acc == null)
                    {
                        acc = new AccountConfig() { Id = AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount().AccountID };
                        config.Accounts.Add(acc);
                    }
                    acc.MarketGear = value.ToString();
                    AppService.ConfigAccessor.Set(config);
                }

            }
        }

        CodeHQBoard HqBoardOne;
        CodeHQBoard HqBoardFive;
        private Grid MainGrid;
        private DockPanel headPanel;
        TextBlock lblTitle;
        FlightTransparentButton btnLayout;

        public QuoteBoardWidget()
        {
            // Both boards are built up front, with the five-level one hidden. The Loaded handler
            // later sets the real visibility from MarketGear. Hidden keeps the element in layout,
            // unlike Collapsed.
            HqBoardOne = new CodeHQBoard(MarketGear.one)
            {
                VerticalAlignment = System.Windows.VerticalAlignment.Stretch
            };
            HqBoardFive = new CodeHQBoard(MarketGear.five)
            {
                VerticalAlignment = System.Windows.VerticalAlignment.Stretch,
                Visibility = Visibility.Hidden
            };

            MainGrid = new Grid();
            headPanel = new DockPanel { LastChildFill = false };
            headPanel.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
            headPanel.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            lblTitle = new TextBlock
            {
                Padding = new Thickness(7, 0, 0, 0),
                HorizontalAlignment = HorizontalAlignment.Center,
                FontSize = 13,
                VerticalAlignment = VerticalAlignment.Center,
                MaxWidth = 180,
                TextTrimming = TextTrimming.CharacterEllipsis
            };
            btnLayout = new FlightTransparentButton
            {
                Margin = new Thickness(0, 0, 2, 0),
                Padding = new Thickness(0, 0, 3, 0),
            };
            _code = Code_F.BadValue;

            // The default title is kept when the main code is bad or its variety is not in
            // VarietyInfos.
            string title = "盘口信息";
            Code_F mainCode = UserManager.Current.MainCode;
            if (!mainCode.IsBad && VarietyManager.VarietyInfos.ContainsKey(mainCode.GetVarietyCode()))
            {
                title = string.Format("盘口信息[{0}]", mainCode.GetChineseName());
            }
            #region -- 结构，DataContext --
            base.Content = this.MainGrid;

            // The header row is fixed at 24 pixels, and the board row takes the remaining height.
            MainGrid.AddRows(new GridLength(24, GridUnitType.Pixel), new GridLength(1, GridUnitType.Star));

            // Only the bottom edge is drawn, which separates the header from the board.
            var border = new Border { BorderThickness = new Thickness(0, 0, 0, 1) };
            border.SetBorderBrushKey(BrushKeys.L1);
            border.Child = headPanel;

            this.headPanel.SetBackgroundKey(BrushKeys.F1);
            this.lblTitle.Text = title;
            this.lblTitle.SetForegroundKey(BrushKeys.C1);
            this.headPanel.AddChildFLight(this.lblTitle, Dock.Left);


            PrivotecIcon imgLayout = new PrivotecIcon("GeometryGroup.BordChange") { Width = 16 };
            btnLayout.Content = imgLayout;
            btnLayout.Click += BtnLayout_Click;
            this.headPanel.AddChildFLight(this.btnLayout, Dock.Right);


            MainGrid.AddChildFLight(border, 0, 0, 1, 1);
            // Both boards get the same placement arguments, so they overlap, and only their
            // Visibility decides which one shows.
            MainGrid.AddChildFLight(HqBoardOne, 0, 1, 1, 1);
            MainGrid.AddChildFLight(HqBoardFive, 0, 1, 1, 1);

            //切换合约
            AppService.ConsoleEvent.MainCodeChanged += MainCodeChanged;
            AppService.ConsoleEvent.ChangeHotKeyExplain += UpdateHotKeytoText;
            #endregion

            #region -- 事件订阅与退订 --
            // Quote pushes through ReadyDataed are only handled while the widget is visible; see
            // OnModuleVisibleChanged.
            this.IsVisibleChanged += OnModuleVisibleChanged;
            //窗口Loaded的时候初始化
            this.Loaded += QuoteBoardWidget_Loaded;

            // Set after the boards exist, because queued updates call into HqBoardOne or
            // HqBoardFive.
            UpdateAction = OnUpdateQuoteByUI;
            #endregion

            AppService.ConsoleEvent.TradeShortCut += SwitchLayoutForShortCuts;
        }

        /// <summary>
        /// Stock options and their underlyings are ignored entirely, so the title stays unchanged.
        /// Any other code updates the title, and then QuoteCurrentCode, which does nothing if the
        /// code is the same.
        /// </summary>
        private void MainCodeChanged(MainCodeChangedArg mainCodeArgs)
        {
            Code_F mainCode = new Code_F(mainCodeArgs.Symbol);
            if (mainCode.IsStockOption() || mainCode.IsStockOptionSubject())
            {
                return;
            }
            lblTitle.Text = $"盘口信息[{mainCode.GetChineseName()}]";
            QuoteCurrentCode = mainCode;
        }
        /// <summary>
        /// 当快捷键发生改变时
        /// </summary>
        /// <param name="hotkeyEnum"></param>
        private void UpdateHotKeytoText(HotkeyEnum hotkeyEnum)
        {
            if (hotkeyEnum == HotkeyEnum.ChangeSimpleAndDetailMarket)//切换盘口
            {
                UpdateToolTipWhenHotKeyChange();
            }
        }
        /// <summary>
        /// Looks up the enabled global hotkey for switching the board. SingleOrDefault throws if
        /// more than one enabled entry has that enum. The tooltip offers the layout that is not
        /// currently shown. The key text is appended only when one is bound, that is, when it is
        /// not empty and not "无".
        /// </summary>
        private void UpdateToolTipWhenHotKeyChange()
        {
            var obj = HotKeyManager.HotKeyGlobalValueList.Where(a => a.GlobalEnable).SingleOrDefault(a => a.GlobalHotkeyEnum == HotkeyEnum.ChangeSimpleAndDetailMarket)?.GlobalHotKeyValue;
            if (string.IsNullOrEmpty(obj) || obj == "无")
            {
                if (MarketGear == MarketGear.five)
                    btnLayout.ToolTip = "切换普通盘口";
                else
                    btnLayout.ToolTip = "切换五档盘口";
            }
            else
            {
                if (MarketGear == MarketGear.five)
                    btnLayout.ToolTip = "切换普通盘口" + obj;
                else
                    btnLayout.ToolTip = "切换五档盘口" + obj;
            }
        }
        /// <summary>
        /// Only the board in use is updated, so the hidden one goes stale. BtnLayout_Click
        /// therefore repaints from the cached quote after a switch.
        /// </summary>
        private void OnUpdateQuoteByUI(QuoteInfo data)
        {
            if (MarketGear == MarketGear.one)
            {
                HqBoardOne.UpdateBoard(data);
            }
            else
            {
                HqBoardFive.UpdateBoard(data);
            }
        }
        /// <summary>
        /// On show, it attaches ReadyDataed, re-applies the main code, and paints the cached quote
        /// or clears the board if none is cached. On hide, only the ReadyDataed handler is removed;
        /// the QuoteRequestSub subscription stays in place until the code changes or Dispose runs.
        /// </summary>
        private void OnModuleVisibleChanged(object obj, DependencyPropertyChangedEventArgs e)
        {
            if ((Boolean)e.NewValue)
            {
                //当盘口的显示状态改变且Visible==true，绑定DepthMarket数据变化事件
                QuoteManager.Instance.ReadyDataed += OnDepthMarketEventHandler;
                // 订阅数据
                if (!UserManager.Current.MainCode.IsBad)
                {
                    QuoteCurrentCode = UserManager.Current.MainCode;
                    if (QuoteManager.Instance.GetQuoteInfo(UserManager.Current.MainCode.InstrumentId, out var quoteInfo))
                    {
                        OnUpdateQuoteByUI(quoteInfo);
                    }
                    else
                    {
                        ResetBoard();
                    }
                }
            }
            else
            {
                //当盘口的显示状态改变且Visible==false，退订DepthMarket数据变化事件
                QuoteManager.Instance.ReadyDataed -= OnDepthMarketEventHandler;
            }
        }
        /// <summary>
        /// 当窗口Loaded的时候初始化QuoteCurrentCode
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void QuoteBoardWidget_Loaded(object sender, RoutedEventArgs e)
        {
            // A bad main code leaves QuoteCurrentCode as it is. Reading MarketGear here also loads
            // it from config for the first time.
            if (!UserManager.Current.MainCode.IsBad)
            {
                QuoteCurrentCode = UserManager.Current.MainCode;
            }
            if (MarketGear == MarketGear.five)
            {
                this.HqBoardOne.Visibility = Visibility.Hidden;
                this.HqBoardFive.Visibility = Visibility.Visible;
            }
            else
            {
                this.HqBoardOne.Visibility = Visibility.Visible;
                this.HqBoardFive.Visibility = Visibility.Hidden;
            }
            UpdateToolTipWhenHotKeyChange();
        }

        /// <summary>
        /// Acts only while the widget is visible. It reuses the click handler and passes a null
        /// sender.
        /// </summary>
        private void SwitchLayoutForShortCuts(HotkeyEnum cutType)
        {
            if (this.IsVisible && cutType == HotkeyEnum.ChangeSimpleAndDetailMarket)
            {
                this.BtnLayout_Click(null, null);
            }
        }

        /// <summary>
        /// Flips MarketGear, which also persists it, and swaps which board is visible. It then
        /// refreshes the tooltip and repaints the newly shown board.
        /// </summary>
        private void BtnLayout_Click(object sender, RoutedEventArgs e)
        {
            if (MarketGear == MarketGear.one)
            {
                MarketGear = MarketGear.five;
                HqBoardOne.Visibility = Visibility.Hidden;
                HqBoardFive.Visibility = Visibility.Visible;

                CbasCenter.SendCbas(7, sender == null ? FKeyInput.Klick : FKeyInput.Hotkey, FMouseInput.Unknown, new string[] { "切换五档盘口", "盘口" });

            }
            else
            {
                MarketGear = MarketGear.one;
                HqBoardOne.Visibility = Visibility.Visible;
                HqBoardFive.Visibility = Visibility.Hidden;
                CbasCenter.SendCbas(8, sender == null ? FKeyInput.Klick : FKeyInput.Hotkey, FMouseInput.Unknown, new string[] { "切换普通盘口", "盘口" });
            }

            UpdateToolTipWhenHotKeyChange();
            // Repaints from the cached quote, because the newly visible board received no updates
            // while it was hidden.
            if (QuoteManager.Instance.GetQuoteInfo(UserManager.Current.MainCode.InstrumentId, out var quoteInfo))
            {
                OnUpdateQuoteByUI(quoteInfo);
            }
            else
            {
                ResetBoard();
            }
        }
        /// <summary>
        /// 实时行情主推数据响应处理
        /// </summary>
        /// <param name="InstrumentID">合约代码</param>
        /// <param name="dic">行情数据</param>
        private void OnDepthMarketEventHandler(string InstrumentID, QuoteInfo dic)
        {
            // Handles both ReadyDataed and the QuoteRequestSub callback. Quotes for the extra
            // codes subscribed in RequestData, such as a combination's target contract, are
            // dropped here because their InstrumentId differs. BeginInvoke queues the board update
            // on the widget's dispatcher so it runs on the UI thread.
            if (InstrumentID != QuoteCurrentCode.InstrumentId) return;
            this.Dispatcher.BeginInvoke(UpdateAction, dic);
        }

        public Code_F QuoteCurrentCode
        {
            get { return _code; }
            set
            {
                // Assigning an equal code does nothing, so repeated visibility and Loaded calls do
                // not resubscribe.
                if (!_code.Equals(value))
                {
                    if (!value.IsBad)
                    {
                        // A new stock option or underlying is ignored and the current code kept. A
                        // bad code still passes.
                        if (value.IsStockOption() || value.IsStockOptionSubject())
                        {
                            return;
                        }
                        // An unknown variety is only logged. The boards keep their previous
                        // PriceFormat, while the code is still stored and subscribed.
                        string varietyCode = value.GetVarietyCode();
                        if (VarietyManager.VarietyInfos.ContainsKey(varietyCode))
                        {
                            VarietyInfo variety = VarietyManager.VarietyInfos[varietyCode];
                            HqBoardOne.PriceFormat = MathHelper.GetFormatString(variety.PriceStep);
                            HqBoardFive.PriceFormat = MathHelper.GetFormatString(variety.PriceStep);
                        }
                        else
                        {
                            LogHelper.Trade.LogError("Variety Not Found：" + value.InstrumentId);
                        }
                    }
                    // A bad code is stored too. Subscribe then drops the old request and clears
                    // the boards without making a new one.
                    _code = value;
                    Subscribe(_code);
                }
            }
        }

        /// <summary>
        /// The old request is dropped before the new one is made. Both boards are cleared, the
        /// hidden one as well, so prices from the previous code do not show.
        /// </summary>
        void Subscribe(Code_F code)
        {
            UnSubQuote();

            RequestData(code);
            //清空

            this.HqBoardOne.ResetBoard();
            this.HqBoardFive.ResetBoard();
        }

        void UnSubQuote()
        {
            if (marketRequestID > 0)
            {
                QuoteManager.Instance.QuoteRequestUnSub(marketRequestID);
            }
        }

        void RequestData(Code_F code)
        {
            if (code.IsBad)
                return;

            // The id comes from QuoteManager.Instance.InstanceID and is kept so that UnSubQuote
            // can pass it back later.
            marketRequestID = QuoteManager.Instance.InstanceID;

            var codes = new List<Code_F>() { code };
            // Extra codes are subscribed alongside the main one. For a combination, that is its
            // target contract. For a TAS code, it is the code rebuilt from DisplayCode with every
            // "TAS" removed, so a display code ending in TAS yields the same code without that
            // suffix.
            if (code.ProductClass == ProductClass.Combination)
            {
                codes.Add(code.TargetContract);
            }
            if (code.IsTAS())
            {
                codes.Add((Code_F)code.DisplayCode.Replace("TAS", ""));
            }
            QuoteManager.Instance.QuoteRequestSub(marketRequestID, codes, OnDepthMarketEventHandler);
          
        }

        /// <summary>
        /// Clears only the board in use, matching OnUpdateQuoteByUI.
        /// </summary>
        void ResetBoard()
        {
            //重置五档显示
            if (MarketGear == MarketGear.one)
            {
                this.HqBoardOne.ResetBoard();
            }
            else
            {
                this.HqBoardFive.ResetBoard();
            }
        }

        #region IDisposable 成员

        public void Dispose()
        {
            // Also unsubscribes the quote request and the hotkey and contract events. Without
            // this, the static events would keep the widget alive.
            UnSubQuote();
            QuoteManager.Instance.ReadyDataed -= OnDepthMarketEventHandler;
            AppService.ConsoleEvent.ChangeHotKeyExplain -= UpdateHotKeytoText;
            AppService.ConsoleEvent.MainCodeChanged -= MainCodeChanged;
            AppService.ConsoleEvent.TradeShortCut -= SwitchLayoutForShortCuts;
        }

        #endregion
    }
}
