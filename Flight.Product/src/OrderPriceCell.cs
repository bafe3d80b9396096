/*
 * Provides a numeric spin box for editing an order price, with a small confirm/close popup shown
 * while the box has keyboard focus. OrderPrice is the outside value and is copied into Text. The
 * user's edit in Text is checked by OnPriceValidateRule against the price step and the quote's
 * limit prices. A valid price goes to an IModifyPrice ancestor, either by pressing Enter or by
 * clicking the check mark. Losing focus or clicking close hides the popup, puts OrderPrice back
 * into Text and hands focus to that ancestor.
 */
using Flight.Base;
using Flight.BusinessModule;
using Flight.Quote;
using Jalsavan.Sdk;
using Privotec.CompositeControl;
using Privotec.Sdk;
using Privotec.UI;
using Privotec.UI.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Flight.Product
{
    public class OrderPriceCell : FlightDoubleOnlyTextBoxSpin
    {
        /// <summary>
        /// The default is an empty string. Each change is copied into Text by SetOrderPrice, but
        /// only when it parses as a double.
        /// </summary>
        public static readonly DependencyProperty OrderPriceProperty = DependencyProperty.Register("OrderPrice",
            typeof(string), typeof(OrderPriceCell), new PropertyMetadata("", OrderPriceChanged));
        public new string OrderPrice
        {
            get { return (string)GetValue(OrderPriceProperty); }
            set { SetValue(OrderPriceProperty, value); }
        }

        /// <summary>
        /// Instrument code used for the quote lookup, for Code_F parsing and for the stock-option
        /// decimal lookup in GetOffset.
        /// </summary>
        public static readonly DependencyProperty OrderPriceCellCodeProperty = DependencyProperty.Register("OrderPriceCellCode",
            typeof(string), typeof(OrderPriceCell), new PropertyMetadata(""));

        public new string OrderPriceCellCode
        {
            get { return (string)GetValue(OrderPriceCellCodeProperty); }
            set { SetValue(OrderPriceCellCodeProperty, value); }
        }

        private static void OrderPriceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is OrderPriceCell node)
            {
                node.SetOrderPrice();
            }
        }

        /// <summary>
        /// Confirm icon, created once per control and placed in the popup grid the first time the
        /// popup opens.
        /// </summary>
        private PrivotecIcon _privotecIconcheckMark = new PrivotecIcon("GeometryGroup.CheckMark",BrushKeys.Green6, BrushKeys.Green6)
        {
            SizePattern = IconSizePattern.Size2,
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Center,
            Cursor = Cursors.Hand
        };

        /// <summary>
        /// Close icon, shown in the second column of the popup.
        /// </summary>
        private PrivotecIcon _privotecIconClose = new PrivotecIcon("GeometryGroup.CloseBtn", BrushKeys.Red6, BrushKeys.Red6)
        {
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Center,
            Cursor = Cursors.Hand
        };

        public OrderPriceCell()
        {
            Loaded += OrderPriceCell_Loaded;
            GotKeyboardFocus += OrderPriceCell_GotKeyboardFocus;
            LostKeyboardFocus += OrderPriceCell_LostKeyboardFocus;
            _privotecIconcheckMark.MouseDown += _privotecIconcheckMark_MouseDown;
            _privotecIconClose.MouseDown += _privotecIconClose_MouseDown;
            KeyDown += OrderPriceCell_KeyDown;
            // Registers validation at construction; Loaded registers it again with an extra true
            // argument.
            SetValidateRule(OnPriceValidateRule);
        }

        /// <summary>
        /// Enter submits only when no validation warning is shown and Text parses. Unlike the check
        /// mark, it leaves the popup open. Before Loaded finds an ancestor, _modifyPrice is null
        /// and nothing is sent.
        /// </summary>
        private void OrderPriceCell_KeyDown(object sender, KeyEventArgs e)
        {
            if(e.Key == Key.Enter&&IsWarning==false&&double.TryParse(Text, out var res))
            {
                _modifyPrice?.FastModifyPrice(res);
            }
        }
        /// <summary>
        /// 获取变动价位
        /// </summary>
        /// <returns></returns>
        public override double GetOffset()
        {
            // Falls back to 0.01 when no source gives a step. A variety known to VarietyManager
            // (keyed by the base class's VarietyCode) uses its PriceStep. A stock-option subject
            // uses 10 to the minus number of decimals, so 3 decimals gives 0.001, and 0 decimals
            // keeps 0.01.
            double offset = 0.01;
            if (VarietyManager.VarietyInfos.ContainsKey(VarietyCode))
            {
                offset = VarietyManager.VarietyInfos[VarietyCode].PriceStep;
            }
            else
            {
                Code_F code_F = new Code_F(OrderPriceCellCode);
                if (code_F.IsStockOptionSubject())
                {
                    uint decimalPoint = Jalsavan.Sdk.CodeDecimalHelper.GetCodeDecimal(
                            QuerySupport.ConvertSymbolToSecurity(code_F.InstrumentId));
                    if (decimalPoint != 0)
                    {
                        offset = 1/Math.Pow(10, decimalPoint); 
                    }
                }
            }

            return offset;
        }

        /// <summary>
        /// Both stay 0 when no quote is found. A 0 upper limit turns the upper check off, and a 0
        /// lower limit only rejects negative prices.
        /// </summary>
        private double _lowlimitprice = 0;  //跌停价
        private double _hightlimitprice = 0;    //涨停价
        /// <summary>
        /// 验证价格单元格
        /// </summary>
        /// <param name="text">输入的文本</param>
        /// <returns>通用验证结果</returns>
        private ResultInfo OnPriceValidateRule(string text)
        {
            // The limits are reloaded on every validation so they follow the latest quote; a
            // missing quote resets both to 0.
            QuoteInfo? quoteInfo = null;
            if (QuoteManager.Instance.GetQuoteInfo(OrderPriceCellCode, out quoteInfo))
            {
                _lowlimitprice = quoteInfo.LowerLimitPx;
                _hightlimitprice = quoteInfo.UpperLimitPx;
            }
            else
            {
                _lowlimitprice = 0;
                _hightlimitprice = 0;
            }
            Code_F code_F = new Code_F(OrderPriceCellCode);
            // Empty input is an error (-1), which stops an empty price from being confirmed.
            if (string.IsNullOrEmpty(text))
            {
                return new ResultInfo(-1, "请输入价格");
            }

            if (double.TryParse(text, out var price))
            {
                // An unparseable code or an unknown variety accepts any number and skips the step
                // and limit checks.
                if (code_F.IsBad)
                {
                    return new ResultInfo(0, "ok");
                }
                if (VarietyManager.VarietyInfos.TryGetValue(VarietyCode, out var varietyInfo) == false)
                {
                    return new ResultInfo(0, "ok");
                }
                // The step check goes through TradeHelper with the code, while the message quotes
                // the variety's PriceStep.
                if (TradeHelper.IsMatchPriceStep(code_F, price) == false)
                {
                    return new ResultInfo(-1, $"需是最小变动价位{varietyInfo.PriceStep}的整数倍");
                }
                // With limits of 3500 and 3800, both 3499 and 3801 fail; with no quote, any price
                // of 0 or more passes.
                if (price < _lowlimitprice || (_hightlimitprice > 0 && price > _hightlimitprice))
                {
                    return new ResultInfo(-1, $"价格需在 {_lowlimitprice} ~ {_hightlimitprice} 之间");
                }
            }

            return new ResultInfo(0, "ok");
        }

        private void SetOrderPrice()
        {
            // Detaching OnTextBoxTextChanged while Text is written keeps this copy from the
            // outside value out of the base class's text-change handling; it is attached again
            // afterwards.
            TextChanged -= OnTextBoxTextChanged;
            if (double.TryParse(OrderPrice, out var val))
            {
                Text = OrderPrice;
            }
            TextChanged += OnTextBoxTextChanged;
        }

        private void _privotecIconClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            SetPopUp(false);
        }

        private void OrderPriceCell_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            SetPopUp(false);
        }

        private void OrderPriceCell_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            SetPopUp(true);
        }

        /// <summary>
        /// The popup is created on first focus, and its grid width is set to ActualWidth - 2 each
        /// time it opens. Closing throws away unconfirmed edits by restoring OrderPrice into Text,
        /// then returns focus to the ancestor.
        /// </summary>
        private void SetPopUp(bool isShow)
        {
            if (isShow)
            {
                if (_popup == null)
                {
                    CreatPopUp();
                }
                _grid.Width = ActualWidth - 2;
                _popup.IsOpen = true;
            }
            else
            {
                if (_popup != null && _popup.IsOpen)
                {
                    _popup.IsOpen = false;
                }
                if (double.TryParse(OrderPrice, out var val))
                {
                    Text = OrderPrice;
                }
                _modifyPrice?.SetFocus();
            }
        }

        /// <summary>
        /// Uses the same gate as Enter (no warning, parseable text), but also closes the popup
        /// after submitting.
        /// </summary>
        private void _privotecIconcheckMark_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (IsWarning == false)
            {
                if (double.TryParse(Text, out var val))
                {
                    _modifyPrice?.FastModifyPrice(val);
                    SetPopUp(false);
                }
            }
        }
        /// <summary>
        /// Assigned only in CreatPopUp; SetPopUp creates the popup before it sets this width.
        /// </summary>
        Grid _grid;
        IModifyPrice _modifyPrice;

        private void OrderPriceCell_Loaded(object sender, RoutedEventArgs e)
        {
            // Found on Loaded because the visual parents are not there during construction.
            _modifyPrice = Privotec.Sdk.Helpers.FindVisualParent<IModifyPrice>(this);

            QuoteInfo? quoteInfo = null;

            // Sets the limits early; unlike validation, a missing quote here leaves the earlier
            // values in place.
            if (QuoteManager.Instance.GetQuoteInfo(OrderPriceCellCode, out quoteInfo))
            {
                _lowlimitprice = quoteInfo.LowerLimitPx;
                _hightlimitprice = quoteInfo.UpperLimitPx;
            }

            SetValidateRule(OnPriceValidateRule, true);
        }
        NonTopmostPopup? _popup = null;
        /// <summary>
        /// Builds a 22-high grid with two equal columns, check mark on the left and close on the
        /// right. It is hosted in a popup placed below the box and shifted 1 pixel right. StaysOpen
        /// is true, so only SetPopUp closes it. Finally the popup is registered with PopupHelper
        /// together with the window that holds this control.
        /// </summary>
        private void CreatPopUp()
        {
            this._grid = new Grid()
            {
                Height = 22
            };

            _grid.SetBackgroundKey(BrushKeys.Blue3);

            _grid.AddColumns(new GridLength(1, GridUnitType.Star), new GridLength(1, GridUnitType.Star));
            _grid.AddChildFLight(_privotecIconcheckMark, 0, 0);
            _grid.AddChildFLight(_privotecIconClose, 1, 0);

            _popup = new NonTopmostPopup()
            {
                StaysOpen = true,
                Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom,
                PlacementTarget = this,
                Child = _grid,
                HorizontalOffset = 1
            };
            PopupHelper.SetPopupPlacementTarget(_popup, Window.GetWindow(this));
        }
    }
}
