/*
 * Shows a dialog that places one covered sell-to-open order for the given account and symbol. Init
 * builds rows for the contract name, a fixed side label, a price-type combo box and a lot count.
 * The combo box is preselected from the stored CoverLockPrice setting. The contract lookup runs on
 * Loaded. On the left button, QuoteManager turns the chosen price type into a numeric price, and a
 * limit order at that price goes out through the trade caller service. The dialog closes only when
 * that call reports no error.
 */
using Flight.Base;
using Flight.Product.Controls;
using Flight.Quote;
using Flight.Sdk;
using Privotec.CompositeControl;
using Privotec.Interface;
using Privotec.UI;
using Privotec.UI.Controls;
using Privotec.UI.StandardWindows;
using Privotec.Util;
using System;
using System.Windows;
using System.Windows.Controls;
using Jalsavan.Sdk;

namespace Flight.Product
{
    /// <summary>
    /// 备兑下单
    /// </summary>
    internal class CoverOrderWindow : DialogWindow
    {

        /// <summary>
        /// Filled in the Loaded handler with the contract name; it stays empty if the lookup has no
        /// CodeModel.
        /// </summary>
        private TextBlock _txtName;

        /// <summary>
        /// 数量
        /// </summary>
        private FlightNumberTextBoxSpin _flightNumber;

        /// <summary>
        /// 报价类型
        /// </summary>
        private ComboBox _comboBox;


        /// <summary>
        /// 证券代码
        /// </summary>
        private string _symbol;

        /// <summary>
        /// Created in the Loaded handler; the order handler reads its InstrumentId and Exchange.
        /// </summary>
        private Code_F _code;

        /// <summary>
        /// 账户
        /// </summary>
        private BrokerAccount _brokerAccount;

        /// <summary>
        /// Dialog that sells to open a covered position in the stock option symbol for the account.
        /// </summary>
        public CoverOrderWindow(BrokerAccount account, string symbol) : base(DialogWindowType.Default)
        {
            // All three controls are created before Init, because Init styles them and places them
            // into the layout.
            _brokerAccount = account;
            _symbol = symbol;
            _txtName = new TextBlock() { VerticalAlignment = VerticalAlignment.Center };
            _comboBox = new ComboBox() { Width = 200, Height = 30, VerticalAlignment = VerticalAlignment.Center };
            _flightNumber = new FlightNumberTextBoxSpin() { IsShowPopup = false, Text = "1", Width = 200, Height = 30, VerticalAlignment = VerticalAlignment.Center };
            Init();
            Loaded += CoverOrderWindow_Loaded;
            this.OnLeftButtonClick += CoverOrderWindow_OnLeftButtonClick;
            this.OnRightButtonClick += CoverOrderWindow_OnRightButtonClick;
        }

        private void CoverOrderWindow_Loaded(object sender, RoutedEventArgs e)
        {
            _code = new Code_F(_symbol);
            // Uses the symbol's own CodeModel; the lock dialog, by contrast, shows the target
            // contract.
            _txtName.Text = _code.CodeModel?.Name;
        }



        private void Init()
        {
            Title = "备兑下单";
            LeftButtonText = "下单";
            RightButtonText = "取消";

            StackPanel RootPanel = new StackPanel() { Orientation = Orientation.Vertical };


            StackPanel name = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(10, 10, 0, 0) };
            TextBlock txtName = new TextBlock() { Text = "合约", Margin = new Thickness(0, 0, 22, 0), VerticalAlignment = VerticalAlignment.Center };
            TextBlockExtension.SetFontSizeKey(txtName, FontKeys.Normal);
            TextBlockExtension.SetForegroundKey(txtName, BrushKeys.C2);

            TextBlockExtension.SetForegroundKey(_txtName, BrushKeys.C2);
            TextBlockExtension.SetFontSizeKey(_txtName, FontKeys.Normal);
            name.Children.Add(txtName);
            name.Children.Add(_txtName);
            RootPanel.Children.Add(name);


            // This row only shows the side as text; the order handler hard-codes the sell side and
            // open offset to match.
            StackPanel BosSering = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(10, 20, 0, 0) };
            TextBlock txtBosSering = new TextBlock() { Text = "买卖", Margin = new Thickness(0, 0, 22, 0), VerticalAlignment = VerticalAlignment.Center };
            TextBlockExtension.SetFontSizeKey(txtBosSering, FontKeys.Normal);
            TextBlockExtension.SetForegroundKey(txtBosSering, BrushKeys.C2);

            TextBlock offset = new TextBlock() { Text = "卖开", Margin = new Thickness(0, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };
            TextBlockExtension.SetForegroundKey(offset, BrushKeys.DataFall);
            TextBlockExtension.SetFontSizeKey(offset, FontKeys.Normal);


            BosSering.Children.Add(txtBosSering);
            BosSering.Children.Add(offset);
            RootPanel.Children.Add(BosSering);

            StackPanel price = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(10, 20, 0, 0) };
            TextBlock txtPrice = new TextBlock() { Text = "价格", Margin = new Thickness(0, 0, 14, 0), VerticalAlignment = VerticalAlignment.Center };
            TextBlockExtension.SetFontSizeKey(txtPrice, FontKeys.Normal);
            TextBlockExtension.SetForegroundKey(txtPrice, BrushKeys.C2);

            // Each item's Tag holds the OrderType that the order handler passes to QuoteManager to
            // fetch a price.
            _comboBox.Items.Add(new ComboBoxItem() { Content = "中间价", Tag = OrderType.MID });
            _comboBox.Items.Add(new ComboBoxItem() { Content = "排队价", Tag = OrderType.LINE });
            _comboBox.Items.Add(new ComboBoxItem() { Content = "对手价", Tag = OrderType.LMT });
            _comboBox.Items.Add(new ComboBoxItem() { Content = "市价", Tag = OrderType.MKT });
            _comboBox.Items.Add(new ComboBoxItem() { Content = "最新价", Tag = OrderType.LAST });
            _comboBox.Items.Add(new ComboBoxItem() { Content = "超价", Tag = OrderType.OVER });
            ControlExtension.SetBackgroundKey(_comboBox, BrushKeys.F2);
            ControlExtension.SetBorderBrushKey(_comboBox, BrushKeys.L2);

            // Maps the saved CoverLockPrice setting to an OrderType for the initial selection.
            OrderType priceOrderType = StockOptionSettingManager.GetPriceOrderType(StockOptionSettingManager.StockOptionConfig.StockOptionBasicSetting.CoverLockPrice);


            foreach (ComboBoxItem comboBoxItem in _comboBox.Items)
            {
                // Tag holds a boxed OrderType, so Equals compares enum values. If no item matches,
                // nothing is selected, and confirming then hits the price-type warning in the
                // order handler.
                if (comboBoxItem.Tag.Equals(priceOrderType))
                {
                    _comboBox.SelectedItem = comboBoxItem;
                    break;
                }
            }
            price.Children.Add(txtPrice);
            price.Children.Add(_comboBox);
            RootPanel.Children.Add(price);

            StackPanel flight = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(10, 20, 0, 0) };
            TextBlock txtFlight = new TextBlock() { Text = "手数", Margin = new Thickness(0, 0, 14, 0), VerticalAlignment = VerticalAlignment.Center };
            TextBlockExtension.SetFontSizeKey(txtFlight, FontKeys.Normal);
            TextBlockExtension.SetForegroundKey(txtFlight, BrushKeys.C2);

            // Unlike the lock dialog, this spin box gets the F2 background and the L2 border,
            // which match the combo box.
            TextBoxExtension.SetBackgroundKey(_flightNumber, BrushKeys.F2);
            ControlExtension.SetBorderBrushKey(_flightNumber, BrushKeys.L2);

            flight.Children.Add(txtFlight);
            flight.Children.Add(_flightNumber);
            RootPanel.Children.Add(flight);

            DiyContentControl.Content = RootPanel;
        }


        #region 点击事件

        /// <summary>
        /// Closes without sending anything.
        /// </summary>
        private void CoverOrderWindow_OnRightButtonClick()
        {
            this.Close();
        }

        private async void CoverOrderWindow_OnLeftButtonClick()
        {
            try
            {
                // The price stays NaN when nothing is selected, and then no order is sent.
                double price = double.NaN;
                // With a selection, the price comes from GetOrderQuote for the tagged type on the
                // sell side. If the quote lookup fails, a warning is shown and nothing is sent.
                if (_comboBox.SelectedItem != null)
                {
                    ComboBoxItem item = _comboBox.SelectedItem as ComboBoxItem;
                    if (item == null)
                    {
                        // Every item added in Init is a ComboBoxItem, so this early return only
                        // happens if another kind of item gets into the list.
                        return;
                    }
                    OrderType type = (OrderType)item.Tag;
                    if (!QuoteManager.Instance.GetOrderQuote(_code.InstrumentId, type, OrderSide.Sell, out price))
                    {
                        MessageTipWindowShow.GlobalTipShow("获取行情价格失败", "GeometryGroup.Warning");
                        return;

                    }

                }

                // Reached with NaN only when the combo box has no selection, since a failed quote
                // lookup has already returned.
                if (double.IsNaN(price))
                {
                    MessageTipWindowShow.GlobalTipShow("请选择价格类型", "GeometryGroup.Warning");
                    return;
                }

                // OrderType is always LMT. The selected type (mid, queue, counterparty and so on)
                // only decides which quoted price fills Price. For example, choosing the
                // latest-price item sends a limit order at the last quoted price.
                // HedgeFlag.Covered together with Sell and Open makes this a covered open.
                SendOrderArg arg = new SendOrderArg()
                {
                    Symbol = this._code.InstrumentId,
                    Exchange = _code.Exchange,
                    OrderSide = OrderSide.Sell,
                    OrderType = OrderType.LMT,
                    Price = price,
                    Quantity = Convert.ToInt32(_flightNumber.Text),
                    Offset = Offset.Open,
                    HedgeFlag = HedgeFlag.Covered,
                    BrokerAccount = _brokerAccount
                };
                // On error the dialog stays open, and this handler shows no message for it.
                var result= await AppService.GetService<ITradeCallerService>().SendOrder(arg);
                if (!result.IsError)
                {
                    this.Close();
                }

            }
            catch (Exception ex)
            {
                // A bad quantity text or a service exception is logged and swallowed, so the
                // dialog stays open.
                APMLogger.AddTradeExceptionAndLocal(ex, "CoverLockWindow.CoverOrderWindow_OnLeftButtonClick");
            }
        }
        #endregion
    }
}
