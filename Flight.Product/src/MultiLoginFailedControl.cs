/*
 * Shows a horizontal failed-login row: a login status indicator, a fixed text label and a restart
 * button. The button is left out when the API controller reports product type WJZSE. It only
 * forwards its click to the ReStartLogin delegate.
 */
using Flight.API;
using Flight.Base;
using Privotec.UI;
using Privotec.UI.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Flight.Product
{
    /// <summary>
    /// 登录失败
    /// </summary>
    public class MultiLoginFailedControl : StackPanel
    {
        /// <summary>
        /// A public delegate field that the owner assigns. With nothing assigned, clicking the
        /// restart button does nothing.
        /// </summary>
        public System.Action ReStartLogin;
        TradeLoginStatusControl _loginStatusControl;
        TextBlock _textBlock;

        Button _btnRestart;
        public MultiLoginFailedControl()
        {
            _loginStatusControl = new TradeLoginStatusControl { Margin = new Thickness(0, 5, 0, 0) };
            _textBlock = new TextBlock() { Text = "登录失败", Margin = new Thickness(4, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Left };
            _btnRestart = new Button() { Content = "重新登录", Margin = new Thickness(4, 0, 0, 1), Width = 60, Height = 18, VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center };
            _btnRestart.SetBackgroundKey(BrushKeys.Blue4);
            _btnRestart.SetForegroundKey(BrushKeys.C1);
            _btnRestart.SetFontSizeKey(FontKeys.Smaller);
            _btnRestart.SetValue(Button.StyleProperty, ResourcesManager.Current.TradeResources["BtnDefault"]);
            _textBlock.SetFontSizeKey(FontKeys.Smaller);
            Orientation = Orientation.Horizontal;
            Children.Add(_loginStatusControl);
            Children.Add(_textBlock);
            // For WJZSE the button is neither added nor wired, so ReStartLogin is never invoked
            // from this control.
            if (ApiController.Instance.ProductType != ProductType.WJZSE)
            {
                Children.Add(_btnRestart);
                _btnRestart.Click += BtnRestart_Click;
            }

        }

        private void BtnRestart_Click(object sender, RoutedEventArgs e)
        {
            ReStartLogin?.Invoke();
        }
    }
}
