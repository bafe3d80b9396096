/*
 * Builds a page of two buttons and a result label. Each button opens a modal trade window holding
 * a MotifyPwdDetailWidget for the stored account, flagged for either the trading or the fund
 * password. The label reports the change only when that dialog returns true.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Flight.Base;
using Flight.Product.Controls;
using Privotec.CompositeControl;
using Privotec.UI.Controls;

namespace Flight.Product
{
    /// <summary>
    /// The password page of the settlement and password window: the trading password and the fund
    /// account password of the account, each changed in its own dialog (MotifyPwdDetailWidget),
    /// with the outcome shown on the page.
    /// </summary>
    public class MotifyPwdWidget : Widget
    {
        private readonly BrokerAccount _account;
        private readonly Label _lblResult = new Label { HorizontalAlignment = HorizontalAlignment.Center };

        public MotifyPwdWidget(BrokerAccount account)
        {
            _account = account;
            var panel = new StackPanel { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
            panel.Children.Add(CreateButton("修改交易密码", true));
            panel.Children.Add(CreateButton("修改资金密码", false));
            panel.Children.Add(_lblResult);
            Content = panel;
        }

        private Button CreateButton(string text, bool isTradePassword)
        {
            var button = new Button { Content = text, Width = 160, Height = 32, Margin = new Thickness(0, 10, 0, 10) };
            button.Click += (s, e) =>
            {
                // This is the class's own helper, not Window.ShowDialog, and it is true only when
                // the dialog closed with a true result.
                bool? changed = ShowDialog(text, isTradePassword);
                // The message drops the button text's first two characters, so 修改交易密码 becomes
                // 交易密码已修改; any other outcome clears it.
                _lblResult.Content = changed == true ? text.Substring(2) + "已修改" : string.Empty;
            };
            return button;
        }

        private bool? ShowDialog(string title, bool isTradePassword)
        {
            var win = new TradeWindow(false)
            {
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Height = 226,
                Width = 356,
                Owner = Window.GetWindow(this),
                Title = title,
            };
            // The detail widget is handed its host window along with the account.
            win.Content = new MotifyPwdDetailWidget(win, _account)
            {
                VerticalAlignment = VerticalAlignment.Stretch,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                IsTradePassword = isTradePassword,
            };
            // The title content is set once the window has loaded, in addition to Title above.
            win.Loaded += (s, e) => win.SetTitleContent(title);
            // Blocks until the dialog closes; the owner is the page's window, so the dialog
            // centres over it.
            return win.ShowDialog();
        }
    }
}
