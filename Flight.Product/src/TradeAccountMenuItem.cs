/*
 * A menu entry for one saved account, showing a login light, the account name and a close icon,
 * with the SettingAccount kept in Tag on the item, the text and the icon. Pressing the close icon
 * raises CloseEvent with that account instead of choosing the item. IsConnect reads and sets the
 * light.
 */
using Flight.Sdk;
using Privotec.UI;
using Privotec.UI.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Flight.Product
{
    public class TradeAccountMenuItem : MenuItem
    {
        /// <summary>
        /// True only while the light shows Connected. Setting it to false shows None.
        /// </summary>
        public bool IsConnect
        {
            get { return _tradeLoginStatusControl.MuiltTradeLoginStatus == LoginStatus.Connected;
            }
            set {
                _tradeLoginStatusControl.MuiltTradeLoginStatus = value ? LoginStatus.Connected : LoginStatus.None;
            }
        }

        /// <summary>
        /// Carries the SettingAccount taken from the close icon's Tag.
        /// </summary>
        public event Action<SettingAccount> CloseEvent;

        /// <summary>
        /// The field initializer creates this before the constructor body runs, so IsConnect works
        /// at any time. The negative left margin pulls the light toward the item's edge.
        /// </summary>
        TradeLoginStatusControl _tradeLoginStatusControl = new TradeLoginStatusControl()
        {
            Margin = new Thickness(-8, 0, 0, 0),
            VerticalAlignment = System.Windows.VerticalAlignment.Center,
            Width = 20,
        };

        public TradeAccountMenuItem(string name, SettingAccount settingAccount, bool isLogin)
        {
            Tag = settingAccount;

            var stackPanel = new StackPanel()
            {
                Orientation = System.Windows.Controls.Orientation.Horizontal,
            };
            _tradeLoginStatusControl.MuiltTradeLoginStatus = isLogin ? LoginStatus.Connected : LoginStatus.None;

            // The text has a fixed width of 170, so long names are cut off and the tooltip shows
            // them in full.
            var text = new TextBlock()
            {
                Width = 170,
                Height=20,
                Text = name,
                ToolTip = name,
                Tag = settingAccount,
                VerticalAlignment = System.Windows.VerticalAlignment.Center
            };
            var privotecClose = new PrivotecIcon("GeometryGroup.CloseBtn", BrushKeys.C2, BrushKeys.C2)
            {
                Cursor = Cursors.Hand,
                Margin = new Thickness(0, 0, 8, 0),
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                SizePattern = IconSizePattern.Auto,
                Tag = settingAccount
            };
            privotecClose.PreviewMouseLeftButtonDown += PrivotecClose_PreviewMouseLeftButtonDown;
            privotecClose.MouseEnter += PrivotecClose_MouseEnter;
            privotecClose.MouseLeave += PrivotecClose_MouseLeave;
            stackPanel.Children.Add(_tradeLoginStatusControl);
            stackPanel.Children.Add(text);
            stackPanel.Children.Add(privotecClose);
            Header = stackPanel;
        }

        private void PrivotecClose_MouseLeave(object sender, MouseEventArgs e)
        {
            var closeIcon = sender as PrivotecIcon;
            if (closeIcon != null)
            {
                closeIcon.HoverFillResourceKey = BrushKeys.C1;
            }
        }

        /// <summary>
        /// Hovering sets the icon's hover fill to Red6, and leaving sets it back to C1.
        /// </summary>
        private void PrivotecClose_MouseEnter(object sender, MouseEventArgs e)
        {
            var closeIcon = sender as PrivotecIcon;
            if (closeIcon != null)
            {
                closeIcon.HoverFillResourceKey = BrushKeys.Red6;
            }
        }

        /// <summary>
        /// Runs on the preview pass and marks the press handled, so the menu item's normal mouse
        /// handlers do not act on it as a pick. A tag that is not a SettingAccount is ignored and
        /// the press goes on as usual.
        /// </summary>
        private void PrivotecClose_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            object tag = (sender as PrivotecIcon)?.Tag;
            if (tag == null || !(tag is SettingAccount))
                return;

            CloseEvent?.Invoke(tag as SettingAccount);
            e.Handled = true;
        }
    }
}
