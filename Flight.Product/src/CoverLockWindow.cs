/*
 * Shows a dialog that locks or unlocks a quantity of a stock-option symbol's target contract for
 * covered use, depending on the flag given to the constructor. The constructor stores the flag and
 * symbol, builds the layout in Init, and wires the load and button events. The contract lookup
 * waits until the window has loaded. The left button sends one CoverLock request for the main
 * stock-option broker account and closes the dialog only when the call reports no error. The right
 * button just closes the dialog.
 */
using Flight.Base;
using Flight.Product.Controls;
using Flight.Sdk;
using Privotec.CompositeControl;
using Privotec.Core;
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
    /// 备兑锁定
    /// </summary>
    internal class CoverLockWindow : DialogWindow
    {
        /// <summary>
        /// 证券代码
        /// </summary>
        private string _symbol;

        /// <summary>
        /// Value label next to the fixed caption; it stays empty until the Loaded handler fills it
        /// with the target contract's name and code.
        /// </summary>
        private TextBlock _txtName = new TextBlock();

        /// <summary>
        /// Created in the Loaded handler from _symbol; the left-button handler reads the trade code
        /// of its target contract.
        /// </summary>
        private Code_F _code;

        /// <summary>
        /// 数量
        /// </summary>
        private FlightNumberTextBoxSpin _flightNumber = new FlightNumberTextBoxSpin() { IsShowPopup = false, Text = "1", Width = 200, Height = 30, VerticalAlignment = VerticalAlignment.Center };
        /// <summary>
        /// 是否锁定
        /// </summary>
        private bool _isLock = true;
        /// <summary>
        /// The flag and symbol are stored before Init runs, because Init reads _isLock to choose
        /// the title and button texts.
        /// </summary>
        public CoverLockWindow(bool isLock, string symbol) : base(DialogWindowType.Default)
        {
            _isLock = isLock;
            _symbol = symbol;
            Init();
            Loaded += CoverLockWindow_Loaded;
            this.OnLeftButtonClick += CoverLockWindow_OnLeftButtonClick;
            this.OnRightButtonClick += CoverLockWindow_OnRightButtonClick;
        }

        private void CoverLockWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The Code_F lookup runs when the window loads, not when it is constructed.
            _code = new Code_F(_symbol);
            // Name and code are joined by two spaces; if TargetContract or its CodeModel is null,
            // both parts come out empty and the label shows only the two spaces.
            _txtName.Text = _code.TargetContract?.CodeModel?.Name + "  " + _code.TargetContract?.CodeModel?.Code;
        }

        private void Init()
        {

            // The flag picks the title and the confirm-button text; the cancel text is the same in
            // both modes.
            if (_isLock)
            {
                Title = "备兑锁定";
                LeftButtonText = "锁定";
                RightButtonText = "取消";

            }
            else
            {
                Title = "备兑解锁";
                LeftButtonText = "解锁";
                RightButtonText = "取消";
            }

            StackPanel RootPanel = new StackPanel() { Orientation = Orientation.Vertical };

            StackPanel name = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(8, 10, 0, 0) };
            TextBlock txtName = new TextBlock() { Text = "标的", Margin = new Thickness(0, 0, 10, 0) };
            TextBlockExtension.SetFontSizeKey(txtName, FontKeys.Normal);
            TextBlockExtension.SetForegroundKey(txtName, BrushKeys.C2);
            // The value text uses brush C1, while its caption above uses C2.
            TextBlockExtension.SetForegroundKey(_txtName, BrushKeys.C1);
            TextBlockExtension.SetFontSizeKey(_txtName, FontKeys.Normal);
            name.Children.Add(txtName);
            name.Children.Add(_txtName);
            RootPanel.Children.Add(name);

            StackPanel flight = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(8, 20, 0, 0) };
            TextBlock txtFlight = new TextBlock() { Text = "数量", Margin = new Thickness(0, 0, 10, 0), VerticalAlignment = VerticalAlignment.Center };
            TextBlockExtension.SetFontSizeKey(txtFlight, FontKeys.Normal);
            TextBlockExtension.SetForegroundKey(txtFlight, BrushKeys.C2);


            flight.Children.Add(txtFlight);
            // Only the background is set here; the spin box keeps its default border.
            TextBoxExtension.SetBackgroundKey(_flightNumber, BrushKeys.Transparent);
            flight.Children.Add(_flightNumber);
            RootPanel.Children.Add(flight);

            DiyContentControl.Content = RootPanel;
        }



        #region 点击事件

        /// <summary>
        /// Closes without sending anything.
        /// </summary>
        private void CoverLockWindow_OnRightButtonClick()
        {
            this.Close();
        }

        private async void CoverLockWindow_OnLeftButtonClick()
        {

            try
            {

                // The exchange is fixed to SH. The account comes from the stock-option trade
                // caller manager rather than from a constructor argument. Text in the spin box
                // that is not an integer makes Convert.ToInt32 throw, which lands in the catch
                // below.
                CoverLockOrderArg arg = new CoverLockOrderArg()
                {

                    Symbol = _code.TargetContract.CodeModel.TradeCode,
                    Exchange = Exchange_F.SH,
                    Volume = Convert.ToInt32(_flightNumber.Text),
                    BrokerAccount = AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount()
                };
                ResultInfo result;
                if (_isLock)
                {
                    // LockType 1 marks a lock request here; the unlock branch below sends 0
                    // through the same CoverLock call.
                    arg.LockType = 1;
                    result = await AppService.GetService<ITradeCallerService>().CoverLock(arg);

                    // On error the message tip gets the operation name, the service's error text
                    // and the main account, and the dialog stays open; on success it closes.
                    if (result.IsError)
                    {
                        MessageTip.SetError("锁定", result.ErrorMsg, AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount());
                    }
                    else
                    {
                        this.Close();
                    }
                }
                else
                {
                    arg.LockType = 0;
                    result = await AppService.GetService<ITradeCallerService>().CoverLock(arg);

                    if (result.IsError)
                    {
                        MessageTip.SetError("解锁", result.ErrorMsg, AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount());
                    }
                    else
                    {
                        this.Close();
                    }
                }


            }
            catch (Exception ex)
            {
                // Any exception is logged with this handler's name and then swallowed, so no tip
                // appears and the dialog stays open.
                APMLogger.AddTradeExceptionAndLocal(ex, "CoverLockWindow.CoverLockWindow_OnLeftButtonClick");
            }
        }
        #endregion
    }
}
