/*
 * Shows a modal dialog that keeps trading locked until the user's password is verified. After
 * InitializeComponent, the constructor builds the read-only account box, the bordered password box
 * and a "wrong password" popup in code and adds them to panels declared in XAML. Clicking OK
 * hashes the password, authenticates asynchronously and sets DialogResult true on success. On
 * failure it shows a red border and the popup instead. Editing the password clears that error
 * state and enables OK only while the password is non-empty. The forgot-password link opens an
 * embedded browser in a child modal window.
 */
using Flight.Product.MultiTrade;
using Flight.Sdk;
using Privotec.CompositeControl;
using Privotec.CompositeControl.Trade;
using Privotec.CompositeControl.WebIntegration;
using Privotec.Core;
using Privotec.Core.Auth.V1;
using Privotec.Interface.Rpc;
using Privotec.Sdk;
using Privotec.UI;
using Privotec.UI.Controls;
using System;
using System.Net.Http.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Jalsavan.Sdk;

namespace Flight.Product.MultiTrade
{
    public partial class TradeLockWindow : TradeWindow
    {
        public TextBox waterMarkTextBoxAccout;
        Border _border;
        WaterMarkPassword _waterMarkPassword;
        Popup _loggingPop;

        public TradeLockWindow()
            : base(false)
        {
            HideMaxAndMinBtn();
            InitializeComponent();
            // The prompt asks for both account and password on the first multi-account login.
            // Otherwise it says trading is locked and asks only for the password.
            if (Jalsavan.Sdk.AppService.GetService<ITradeLockManagerService>().IsFirstLoginMulitAccout)
            {
                txtTip.Text = "请输入通行证账号密码";
            }
            else
            {
                txtTip.Text = "交易已锁定，请输入密码解锁";
            }

            Owner = Application.Current.MainWindow;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            SetTitleContent("交易安全");
            textForgetPassword.SetForegroundKey(BrushKeys.Blue6);
            textForgetPassword.Style = System.Windows.Application.Current.Resources["LinkTextBlock"] as Style;
            ResizeMode = ResizeMode.NoResize;

            // The account box is read-only and is pre-filled below only when NewProtocol.UserName
            // is non-blank.
            waterMarkTextBoxAccout = new TextBox()
            {
                Width = 133,
                Height = 24,
                Margin = new Thickness(8, 0, 0, 0),
                IsReadOnly = true,
            };
            _waterMarkPassword = new WaterMarkPassword("请输入密码")
            {
                Width = 133,
                Height = 25,
                VerticalAlignment = VerticalAlignment.Center,
                Password = "",
                MaxLength=50
            };
            // Every password edit resets the error styling; see Tb_main_PasswordChanged.
            _waterMarkPassword.tb_main.PasswordChanged += Tb_main_PasswordChanged;
            _border = new Border()
            {
                BorderThickness = new Thickness(1),
                Margin = new Thickness(8, 0, 0, 0)
            };
            waterMarkTextBoxAccout.SetBorderBrushKey(BrushKeys.L2);
            _waterMarkPassword.tb_main.SetBorderBrushKey(BrushKeys.L2);

            panelAccount.Children.Add(waterMarkTextBoxAccout);
            _border.Child = _waterMarkPassword;
            panelPassword.Children.Add(_border);

            // With StaysOpen false, the popup closes on a click outside it. It is anchored below
            // the password box.
            _loggingPop = new Popup()
            {
                AllowsTransparency = true,
                PopupAnimation = PopupAnimation.Slide,
                Placement = PlacementMode.Bottom,
                StaysOpen = false,
                HorizontalOffset = 0
            };
            UIElement uiElement = PopUpTipslHelper.GetTipPopupChildTop(new TextBlock() { Text = "密码错误" }, 144, 20);
            _loggingPop.Child = uiElement;
            _loggingPop.PlacementTarget = _waterMarkPassword;
            if (!string.IsNullOrWhiteSpace(Jalsavan.Sdk.NewProtocol.UserName))
            {
                waterMarkTextBoxAccout.Text = Jalsavan.Sdk.NewProtocol.UserName;
            }
            _waterMarkPassword.tb_main.Focus();
        }

        #region 账户密码验证
        //账户密码验证
        private async Task<bool> VeruficationAccountAsync()
        {
            // The account box text and the stored user record history feed into the hash. However,
            // authentication is sent for NewProtocol.UserName, not the box text.
            var pwd = PwdExtension.ConvertInPutPasswordToMd5Encry(_waterMarkPassword.Password, waterMarkTextBoxAccout.Text, Jalsavan.Sdk.NewProtocol.UserRecordHistory);
            AuthTokenV1? authToken = await AuthCenter.AuthAsync.Invoke(Jalsavan.Sdk.NewProtocol.UserName, pwd);
            // A missing token, or any one of its three parts reporting IsBad, counts as a failed
            // login.
            if (authToken == null || authToken.AuthPublicKey.IsBad || authToken.Info.IsBad || authToken.AuthPassport.IsBad)
            {
                return false;
            }
            return true;
        }
        #endregion

        private void ShowErrorMessage()
        {
            _border.SetBorderBrushKey(BrushKeys.Red6);
            // Zeroing the inner box border leaves only the red outer border visible.
            _waterMarkPassword.tb_main.BorderThickness = new Thickness(0, 0, 0, 0);
            _loggingPop.IsOpen = true;
        }

        private void Tb_main_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // Restores the inner border that ShowErrorMessage removed, then clears the red outline
            // and the popup.
            _waterMarkPassword.tb_main.BorderThickness = new Thickness(1, 1, 1, 1);
            if (string.IsNullOrEmpty(_waterMarkPassword.Password))
            {
                btnOK.IsEnabled = false;
            }
            else
            {
                btnOK.IsEnabled = true;
            }
            _border.SetBorderBrushKey(BrushKeys.Transparent);
            _loggingPop.IsOpen = false;
        }

        private async void ButtonEnsure_Click(object sender, RoutedEventArgs e)
        {
            // OK stays disabled while verification is awaited so it cannot be submitted twice. It
            // is re-enabled only on failure, since success closes the dialog.
            btnOK.IsEnabled = false;

            bool result =await VeruficationAccountAsync();
            if(result)
            {
                // Reports the unlock event before closing.
                CbasCenter.SendCbas(4372, FKeyInput.MultiTradeUnPwd, FMouseInput.Null, "期货交易", "多账户交易", "解锁");
                // Setting DialogResult on a dialog shown with ShowDialog closes it and returns
                // true to the caller.
                this.DialogResult = true;
            }
            else
            {
                btnOK.IsEnabled = true;
                ShowErrorMessage();
            }
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            // Returns false to the caller, which leaves trading locked as far as this dialog is
            // concerned.
            this.DialogResult = false;
        }

        private void TextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            string url = "https://account.example/lostpass/index/";

            openWebWindow(url, "忘记密码", 800, 700);
        }

        /// <summary>
        /// Creates a sized child window owned by this dialog and hosts a browser at the given URL.
        /// ShowDialog blocks until the user closes it, and Close then runs on the already-closed
        /// window.
        /// </summary>
        public void openWebWindow(string url, string title, int width, int height)
        {
            PrivotecWindow jumpToDuiHuanWindow = new PrivotecWindow(false, false);
            jumpToDuiHuanWindow.Owner = GetWindow(this);

            jumpToDuiHuanWindow.Width = width;
            jumpToDuiHuanWindow.Height = height;

            jumpToDuiHuanWindow.SetTitleContent(title);
            jumpToDuiHuanWindow.Title = title;
            CefWPFBrowser cefWPFBrowser = new CefWPFBrowser();
            cefWPFBrowser.Url = url;
            jumpToDuiHuanWindow.Content = cefWPFBrowser;

            jumpToDuiHuanWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            jumpToDuiHuanWindow.ShowDialog();
            jumpToDuiHuanWindow.Close();
        }
    }
}
