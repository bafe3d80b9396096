/*
 * A base dialog for confirming stop-loss and take-profit orders. It lays out a caption bar, a
 * content grid holding the trigger sentence, and a row of confirm and cancel buttons. The trigger
 * price and volume spin boxes write every change back into the shared order object. Inline
 * validation rules and CheckData compare that input against the order's variety, the held position
 * and the latest quote. Derived windows must call InitView before anything that touches the spin
 * boxes or checkbox, and call LoadData to subscribe to quotes. Closing the window cancels that
 * subscription by its stored request ID.
 */
using Flight.Base;
using Flight.BusinessModule;
using Flight.Product.Controls;
using Flight.Quote;
using Privotec.CompositeControl;
using Privotec.UI;
using Privotec.UI.Controls;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Jalsavan.Sdk;

namespace Flight.Product
{
    /// <summary>
    /// 确认止盈止损单窗口基类
    /// </summary>
    public class ConfirmStopBaseWin : TradeWindow
    {
        /// <summary>
        /// The order being confirmed. The spin-box handlers write its TriggerPx and Volume in
        /// place, so after confirming it holds the edited values.
        /// </summary>
        protected StopOrderInfo _stopOrderInfo;
        protected PositionInfo _position;
        protected int marketRequestID;
        /// <summary>
        /// Replaced in the constructor with a code built from the order's symbol.
        /// </summary>
        protected Code_F code = Code_F.BadValue;
        /// <summary>
        /// This stays null when the variety lookup in the constructor finds no entry. The price
        /// rule then falls back to the raw average open price.
        /// </summary>
        protected VarietyInfo CurrentVariety;
        protected FlightDoubleOnlyTextBoxSpin txtTriggerPrice;
        protected FlightNumberTextBoxSpin txtTriggerVol;
        protected FlightSystemButton btnClose = new FlightSystemButton { ButtonType = FlightSystemButtonType.Close };
        protected CheckBox checkBox;
        protected ConfirmButton btnConfirm = new ConfirmButton { IsDefault = false, Content = "确定", Width = 60, Height = 26, VerticalAlignment = System.Windows.VerticalAlignment.Center, HorizontalAlignment = System.Windows.HorizontalAlignment.Center };

        protected DockPanel dock = new DockPanel
        {
            LastChildFill = true,
        };

        protected Grid gridContent = new Grid();

        protected TextBlock tbTitle = new TextBlock
        {
            Margin = new System.Windows.Thickness(8, 0, 0, 0),
            HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
            VerticalAlignment = System.Windows.VerticalAlignment.Center,
        };
        /// <summary>
        /// The base never adds children to this panel. It only places the panel in row 0 of the
        /// content grid.
        /// </summary>
        protected StackPanel dockPanel1 = new StackPanel()
        {
            Orientation = System.Windows.Controls.Orientation.Horizontal,
            Margin = new System.Windows.Thickness(20, 0, 0, 0),
        };
        /// <summary>
        /// The window is not shown here. A derived constructor must still build the view and load
        /// data.
        /// </summary>
        public ConfirmStopBaseWin(StopOrderInfo stopOrderInfo, BrokerAccount account, PositionInfo position) : base(false)
        {
            this._stopOrderInfo = stopOrderInfo;
            this.code = new Code_F(this._stopOrderInfo.Symbol);
            VarietyManager.VarietyInfos.TryGetValue(code.GetVarietyCode(), out CurrentVariety);
            this._position = position;
            this.HideCaptionBar();
            this.Owner = Application.Current.MainWindow;
            this.Height = 180;
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            this.EnableDragging();
            // The Closed handler unsubscribes quotes using marketRequestID, which LoadData sets.
            this.Closed += this.ConfirmAddStopWin_Closed;
        }

        /// <summary>
        /// The event argument is ignored and the text is parsed again. If parsing fails, TryParse
        /// yields 0, which is then stored as the trigger price.
        /// </summary>
        protected void TxtTriggerPrice_ValueChanged(double obj)
        {
            double.TryParse(this.txtTriggerPrice.Text, out double triggerPrice);
            this._stopOrderInfo.TriggerPx = triggerPrice;
        }

        protected void TxtTriggerVol_ValueChanged(int obj)
        {
            // The argument is ignored as above. A text that fails to parse stores 0 as the volume.
            Int32.TryParse(this.txtTriggerVol.Text, out int volume);
            _stopOrderInfo.Volume = volume;
        }
        /// <summary>
        /// The checks run in a fixed order, and the first failure shows a global tip and stops. The
        /// order is: price format, volume format, zero volume, known variety, price-step multiple,
        /// then whether the order would trigger at once.
        /// </summary>
        protected bool CheckData()
        {
            //check 价格
            if (!this.txtTriggerPrice.Text.ValidAsDouble(out double triggerPrice))
            {
                MessageTipWindowShow.GlobalTipShow("触发价格错误", TipIconKeys.Fail);
                return false;
            }
            // check 手数
            if (!Int32.TryParse(this.txtTriggerVol.Text, out int volume))
            {
                MessageTipWindowShow.GlobalTipShow("手数输入错误", TipIconKeys.Fail);
                return false;
            }

            if (volume == 0)
            {
                MessageTipWindowShow.GlobalTipShow("手数不可为0", TipIconKeys.Fail);
                return false;
            }

            if (!VarietyManager.VarietyInfos.TryGetValue(code.GetVarietyCode(), out VarietyInfo variety))
            {
                MessageTipWindowShow.GlobalTipShow($"{_stopOrderInfo.Symbol}合约不支持止盈止损", TipIconKeys.Fail);
                return false;
            }

            // The remainder is taken in decimal so that exact multiples pass. For example, 3.3
            // with step 0.1 gives a remainder of 0, whereas the double remainder is not 0.
            if ((decimal)triggerPrice % (decimal)variety.PriceStep != 0)
            {
                MessageTipWindowShow.GlobalTipShow($"触发价应为最小变动价位的整数倍", TipIconKeys.Fail);
                return false;
            }

            // This checks _stopOrderInfo.TriggerPx as kept in sync by the price handler, not the
            // triggerPrice parsed just above.
            if (CanTriggerNow())
            {
                MessageTipWindowShow.GlobalTipShow($"价格已满足触发条件，请重新设置", TipIconKeys.Fail);
                return false;
            }

            return true;
        }
        protected void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void ConfirmAddStopWin_Closed(object sender, System.EventArgs e)
        {
            QuoteManager.Instance.QuoteRequestUnSub(this.marketRequestID);
        }

        /// <summary>
        /// The window is built as a DockPanel with a 28-high caption on top, a 40-high action bar
        /// at the bottom and the content grid filling the rest. The content grid has four equal
        /// rows: row 0 is left to derived classes, row 1 holds the trigger sentence, row 2 is empty
        /// and row 3 holds the checkbox.
        /// </summary>
        protected virtual void InitView(BrokerAccount account)
        {
            this.SetFontSizeKey(FontKeys.Small);
            this.dock.SetBackgroundKey(BrushKeys.F1);
            Grid gridCaption = new Grid { Height = 28 };
            gridCaption.SetBackgroundKey(BrushKeys.F3);
            Grid gridAction = new Grid { Height = 40 };
            this.gridContent.SetResourceReference(Control.ForegroundProperty, BrushKeys.C1);
            this.dock.AddChildFLight(gridCaption, Dock.Top);
            this.dock.AddChildFLight(gridAction, Dock.Bottom);
            this.dock.Children.Add(this.gridContent);
            tbTitle.SetForegroundKey(BrushKeys.C1);
            gridCaption.Children.Add(tbTitle);
            this.btnClose.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            this.btnClose.Click += this.BtnClose_Click;
            gridCaption.Children.Add(this.btnClose);
            var img = new Privotec.UI.Controls.PrivotecIcon("GeometryGroup.Question")
            {
                Width = 13,
                Height = 13,
                Margin = new Thickness(0, 2, 32, 0),
                HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                VerticalAlignment = System.Windows.VerticalAlignment.Center
            };
            var tips = "画线止盈止损生成的委托单属于云损盈单：\n";
            tips += "1.损盈单不保证成交，50%的概率成交在对价，可能存在1个或多个点差。\n";
            tips += "2.损盈单触发后，如果持仓数量不足，交易柜台会拒绝相应交易请求。\n";
            tips += "3.损盈单在云端运行，不受软件开启或关闭影响，同时会自动确认结算单。";
            img.ToolTip = tips;
            gridCaption.Children.Add(img);

            this.gridContent.AddRows(new GridLength(1, GridUnitType.Star),
                new GridLength(1, GridUnitType.Star),
                new GridLength(1, GridUnitType.Star),
                new GridLength(1, GridUnitType.Star));
            gridContent.AddChild(this.dockPanel1, 0, 0);

            var dockPanel = new StackPanel()
            {
                Orientation = System.Windows.Controls.Orientation.Horizontal,
                Margin = new System.Windows.Thickness(20, 0, 20, 0),
            };
            TextBlock tb = new TextBlock()
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
            }.SetForegroundKey(BrushKeys.C1);
            // A stop-loss that sells, closing a long, or a take-profit that buys, closing a short,
            // fires when the price falls. All other combinations fire when the price rises.
            if ((this._stopOrderInfo.StopType == StopType.StopLoss && this._stopOrderInfo.OrderSide == OrderSide.Sell)
                || (this._stopOrderInfo.StopType == StopType.TakeProfit && this._stopOrderInfo.OrderSide == OrderSide.Buy))
            {
                tb.Text = $"当价格下穿";
            }
            else
            {
                tb.Text = $"当价格上穿";
            }
            dockPanel.Children.Add(tb);

            this.txtTriggerPrice = new FlightDoubleOnlyTextBoxSpin
            {
                Width = 80,
                Height = 24,
                Margin = new System.Windows.Thickness(5, 0, 5, 0),
                SupportNegative = false,
            };
            this.txtTriggerPrice.VarietyCode = this.code.GetVarietyCode();
            this.txtTriggerPrice.Text = this._stopOrderInfo.TriggerPx.ToString();
            this.txtTriggerPrice.ValueChanged += this.TxtTriggerPrice_ValueChanged;
            // The rule below runs as the user types. CheckData repeats the hard checks on confirm.
            this.txtTriggerPrice.SetValidateRule(this.OnTriggerPriceValidateRule, true);
            dockPanel.Children.Add(this.txtTriggerPrice);
            TextBlock tb1 = new TextBlock()
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                VerticalAlignment = System.Windows.VerticalAlignment.Center
            };
            tb1.Text = "时，以 ";
            tb1.SetForegroundKey(BrushKeys.C1);
            dockPanel.Children.Add(tb1);

            TextBlock tb2 = new TextBlock()
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                VerticalAlignment = System.Windows.VerticalAlignment.Center
            };
            OrderType type = _stopOrderInfo.OrderType;
            if ((int)_stopOrderInfo.SlidePriceType != -1)
                // 只要设置了滑点，就变为市价
                type = OrderType.MKT;
            tb2.Text = type.GetEnumDescription();
            tb2.SetForegroundKey(BrushKeys.C1);
            tb2.FontWeight = FontWeights.Bold;
            dockPanel.Children.Add(tb2);
            var tb3 = new TextBlock()
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                VerticalAlignment = System.Windows.VerticalAlignment.Center
            };
            tb3.Text = " " + _stopOrderInfo.StopType.GetEnumDescription() + " ";
            tb3.SetForegroundKey(BrushKeys.C1);
            dockPanel.Children.Add(tb3);

            this.txtTriggerVol = new FlightNumberTextBoxSpin
            {
                IsShowPopup = false,
                Width = 55,
                Height = 24
            };
            // The rule is attached before the initial text is set, so the starting volume is
            // checked as well.
            this.txtTriggerVol.SetValidateRule(OnTriggerVolumeValidateRule, true);
            this.txtTriggerVol.Text = _stopOrderInfo.Volume.ToString();
            this.txtTriggerVol.ValueChanged += this.TxtTriggerVol_ValueChanged;
            dockPanel.Children.Add(txtTriggerVol);
            TextBlock tb4 = new TextBlock()
            {
                Margin = new System.Windows.Thickness(5, 0, 0, 0),
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                VerticalAlignment = System.Windows.VerticalAlignment.Center
            };
            tb4.Text = "手。";
            tb4.SetForegroundKey(BrushKeys.C1);
            dockPanel.Children.Add(tb4);
            // AddChild takes the column first and then the row, so this is column 0, row 1.
            this.gridContent.AddChild(dockPanel, 0, 1);

            this.checkBox = new CheckBox
            {
                Margin = new System.Windows.Thickness(20, 0, 20, 0),
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
            };
            this.checkBox.SetFontSizeKey(FontKeys.Smaller);
            this.checkBox.SetForegroundKey(BrushKeys.Gray9);
            this.gridContent.AddChild(this.checkBox, 0, 3);
            // Of the four equal columns, confirm goes in column 2 and cancel in column 3, which
            // keeps both buttons in the right half.
            gridAction.AddColumns(new GridLength(1, GridUnitType.Star),
                new GridLength(1, GridUnitType.Star),
                new GridLength(1, GridUnitType.Star),
                new GridLength(1, GridUnitType.Star));
            CancelButton btnCancel = new CancelButton { IsDefault = false, Content = "取消", Width = 60, Height = 26, VerticalAlignment = System.Windows.VerticalAlignment.Center, HorizontalAlignment = System.Windows.HorizontalAlignment.Center };
            // Cancel and the caption's close button share one handler, which closes the window
            // with a false dialog result.
            btnCancel.Click += this.BtnClose_Click;
            gridAction.AddChild(this.btnConfirm, 2, 0);
            gridAction.AddChild(btnCancel, 3, 0);
            this.Content = this.dock;

        }

        protected void LoadData()
        {
            // The ID is kept so the Closed handler can cancel exactly this subscription.
            this.marketRequestID = QuoteManager.Instance.InstanceID;
            List<Code_F> codes = new List<Code_F> { code };
            // Options also subscribe to the target contract, and TAS codes also subscribe to the
            // same code with "TAS" removed.
            if (code.ProductClass == ProductClass.Options)
            {
                codes.Add(code.TargetContract);
            }
            if (code.IsTAS())
            {
                codes.Add((Code_F)code.DisplayCode.Replace("TAS", ""));
            }
            QuoteManager.Instance.QuoteRequestSub(marketRequestID, codes, null);
        }

        /// <summary>
        /// The rule returns -1 with a message to reject the value and 0 with "ok" to accept it.
        /// Text that cannot be parsed is accepted here and left for CheckData to reject. A missing
        /// quote, a NaN last price or a null position also accepts the value, because there is
        /// nothing to compare it against.
        /// </summary>
        protected ResultInfo OnTriggerPriceValidateRule(string arg)
        {
            if (string.IsNullOrEmpty(arg))
            {
                return new ResultInfo(-1, "请输入价格");
            }
            if (!double.TryParse(arg, out double value))
            {
                return new ResultInfo(0, "ok");
            }
            // CurrentVariety is read unchecked only in this message, which is reached only after the
            // step check fails.
            if (!TradeHelper.IsMatchPriceStep(this.code, value))
            {
                return new ResultInfo(-1, $"需是最小变动价位{CurrentVariety.PriceStep}的整数倍");
            }
            if (!QuoteManager.Instance.GetQuoteInfo(this._stopOrderInfo.Symbol, out QuoteInfo info))
            {
                return new ResultInfo(0, "ok");
            }

            if (double.IsNaN(info.LastPrice))
            {
                return new ResultInfo(0, "ok");
            }
            if (this._position == null)
            {
                return new ResultInfo(0, "ok");
            }
            // 先计算持仓成本的最近价格
            decimal nearestPrice = CurrentVariety == null ? Convert.ToDecimal(_position.OpenAvgPrice) : TradeHelper.GetNearestPrice(_position.OpenAvgPrice, CurrentVariety.PriceStep, _stopOrderInfo.OrderSide);
            // 有最新价使用最新价，无最新价使用昨收价
            var price = double.IsNaN(info.LastPrice) ? info.PreClosePx : info.LastPrice;

            // A positive diff means the trigger lies below the latest price. For example, with a
            // last price of 100 and a trigger of 98, diff is 2.
            var diff = price - value;

            string positionText = _position.PosSide == PosSide.Long ? nearestPrice < Convert.ToDecimal(price) ? "浮盈" : "浮亏" : nearestPrice > Convert.ToDecimal(price) ? "浮盈" : "浮亏";

            // This rule follows the position's side, whereas CanTriggerNow works from the order
            // side. A long stop-loss needs diff > 0, and a long take-profit needs diff < 0; shorts
            // are the reverse. For example, a long position with a last price of 100 and a
            // stop-loss at 100 gives diff 0 and is rejected.
            if (this._position.PosSide == PosSide.Long)
            {
                // 持仓方向 多
                if (diff <= 0 && this._stopOrderInfo.StopType == StopType.StopLoss)
                {
                    return new ResultInfo(-1, $"【{positionText}多仓】{this._stopOrderInfo.StopType.GetEnumDescription()}价需 < 最新价");
                }
                if (diff >= 0 && this._stopOrderInfo.StopType == StopType.TakeProfit)
                {
                    return new ResultInfo(-1, $"【{positionText}多仓】{this._stopOrderInfo.StopType.GetEnumDescription()}价需 > 最新价");
                }
            }
            else
            {
                // 持仓方向 空
                if (diff >= 0 && this._stopOrderInfo.StopType == StopType.StopLoss)
                {
                    return new ResultInfo(-1, $"【{positionText}空仓】{this._stopOrderInfo.StopType.GetEnumDescription()}价需 > 最新价");
                }
                if (diff <= 0 && this._stopOrderInfo.StopType == StopType.TakeProfit)
                {
                    return new ResultInfo(-1, $"【{positionText}空仓】{this._stopOrderInfo.StopType.GetEnumDescription()}价需 < 最新价");
                }
            }

            return new ResultInfo(0, "ok");
        }

        /// <summary>
        /// The volume must parse and must not be 0. When a position is known, the volume must not
        /// exceed it. For example, with 3 lots held, entering 5 is rejected, while 3 passes.
        /// </summary>
        protected ResultInfo OnTriggerVolumeValidateRule(string arg)
        {
            if (!Int32.TryParse(arg, out int value))
            {
                return new ResultInfo(-1, "请输入手数");
            }
            if (value == 0)
            {
                return new ResultInfo(-1, "手数不可为0");
            }
            if (this._position == null)
            {
                return new ResultInfo(0, "ok");
            }
            if (this._position.Position < value)
            {
                return new ResultInfo(-1, $"手数需 <= 持仓手数{this._position.Position}");
            }
            return new ResultInfo(0, "ok");
        }

        /// <summary>
        /// Returns true when the entered trigger is already on the firing side of the latest price.
        /// Without a quote, or with a NaN last price, it returns false, so confirming is not
        /// blocked.
        /// </summary>
        private bool CanTriggerNow()
        {
            if (!QuoteManager.Instance.GetQuoteInfo(this._stopOrderInfo.Symbol, out QuoteInfo info))
            {
                return false;
            }
            if (double.IsNaN(info.LastPrice))
            {
                return false;
            }
            // A sell order closes a long and a buy order closes a short.
            PosSide side = this._stopOrderInfo.OrderSide == OrderSide.Sell ? PosSide.Long : PosSide.Short;
            // For example, a long stop-loss with a last price of 100 fires at once for any trigger
            // at or above 100. A long take-profit fires at once for any trigger at or below 100.
            if (this._stopOrderInfo.StopType == StopType.StopLoss)
            {
                if (side == PosSide.Long && this._stopOrderInfo.TriggerPx >= info.LastPrice)
                {
                    return true;
                }
                if (side == PosSide.Short && this._stopOrderInfo.TriggerPx <= info.LastPrice)
                {
                    return true;
                }
            }
            else if (this._stopOrderInfo.StopType == StopType.TakeProfit)
            {
                if (side == PosSide.Long && this._stopOrderInfo.TriggerPx <= info.LastPrice)
                {
                    return true;
                }
                if (side == PosSide.Short && this._stopOrderInfo.TriggerPx >= info.LastPrice)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
