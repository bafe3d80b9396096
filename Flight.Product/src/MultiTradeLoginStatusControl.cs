/*
 * Shows a trade account's login state as an icon followed by a coloured label. LoginStatus is the
 * single input. It is forwarded by binding to the embedded TradeLoginStatusControl, which picks
 * the icon, while the change callback here rewrites the label text and colour.
 */
using Privotec.UI.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Animation;
using Privotec.UI;
using Jalsavan.Sdk;
using Privotec.Interface;
using Privotec.UI.StandardWindows;
using Flight.BusinessModule;
using Flight.Product.MultiTrade;
using Flight.API;
using Flight.Sdk;
using Privotec.Sdk.ModuleModel;
using Privotec.CompositeControl;
namespace Flight.Product
{
    public class MultiTradeLoginStatusControl : StackPanel
    {
        private TextBlock _txtLogin = new TextBlock()
        {
            Margin = new Thickness(4, 0, 0, 2)
        };

        private TradeLoginStatusControl _loginStatusControl = new TradeLoginStatusControl()
        {
            Height = 12,
            Width =12,
        };

        public MultiTradeLoginStatusControl()
        {
            Margin = new Thickness(8, 0, 0, 0);
            Orientation = Orientation.Horizontal;
            // The constructor sets the not-logged-in text itself because the -1 default raises no
            // change callback.
            _txtLogin.Text = "未登录";
            _txtLogin.SetForegroundKey(BrushKeys.Red6);
            this.Children.Add(_loginStatusControl);
            this.Children.Add(_txtLogin);

            _loginStatusControl.Margin = new Thickness(0, 3, 0, 0);
            // Binding the icon to this control's own LoginStatus keeps the icon and the label
            // driven by one value.
            _loginStatusControl.SetBinding(TradeLoginStatusControl.MuiltTradeLoginStatusProperty, new Binding
            {
                Source = this,
                Path = new PropertyPath(LoginStatusProperty)
            });
        }

        /// <summary>
        /// 登录状态
        /// </summary>
        public int LoginStatus
        {
            get { return (int)GetValue(LoginStatusProperty); }
            set { SetValue(LoginStatusProperty, value); }
        }

        /// <summary>
        /// The default of -1 matches none of the ConnectStatus values, so until it is set the
        /// control shows the not-logged-in state.
        /// </summary>
        public static readonly DependencyProperty LoginStatusProperty =
    DependencyProperty.Register("LoginStatus", typeof(int), typeof(MultiTradeLoginStatusControl),
    new PropertyMetadata(-1,new PropertyChangedCallback(OnLoginStatusChanged)));

        private static void OnLoginStatusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is MultiTradeLoginStatusControl control)
            {
                control.UpdateLoginStatus();
            }
        }

        /// <summary>
        /// Maps LoginSuccess (2) to green 已登录 and Connect (1) to 登录中 in C2. Every other value,
        /// including 0 and -1, maps to red 未登录.
        /// </summary>
        private void UpdateLoginStatus()
        {
            if (LoginStatus == ConnectStatus.LoginSuccess)
            {
                _txtLogin.Text = "已登录";
                _txtLogin.SetForegroundKey(BrushKeys.Green6);
            }
            else if (LoginStatus == ConnectStatus.Connect)
            {
                _txtLogin.Text = "登录中";
                _txtLogin.SetForegroundKey(BrushKeys.C2);
            }
            else
            {
                _txtLogin.Text = "未登录";
                _txtLogin.SetForegroundKey(BrushKeys.Red6);
            }
        }
    }
}
