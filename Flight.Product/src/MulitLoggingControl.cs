/*
 * Lays out one horizontal status row: a login status indicator with its multi-login status set to
 * 1, followed by a fixed, left-aligned text label in the smaller font size, vertically centred
 * beside it.
 */
using Flight.Base;
using Privotec.UI;
using Privotec.UI.Controls;
using System.Windows;
using System.Windows.Controls;


namespace Flight.Product
{
    public class MulitLoggingControl : StackPanel
    {
        TradeLoginStatusControl _loginStatusControl = new TradeLoginStatusControl { Margin = new Thickness(0, 5, 0, 0) };
        TextBlock _textBlock = new TextBlock() { Text = "正在重新登录", Margin = new Thickness(4, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Left };
        public MulitLoggingControl()
        {
            _loginStatusControl.MuiltTradeLoginStatus = 1;
            _textBlock.SetFontSizeKey(FontKeys.Smaller);
            Orientation = Orientation.Horizontal;
            Children.Add(_loginStatusControl);
            Children.Add(_textBlock);
        }
    }
}
