using Privotec.UI;
using System.Windows;
using System.Windows.Controls;

namespace Flight.Product
{
    /// <summary>
    /// A row of the multi-account menu for a trade group or an account: the login state (when
    /// shown), the name, and an arrow when the row opens a submenu. Tag carries the TradeGroup or
    /// BrokerAccount.
    /// </summary>
    public class MulitTradeLoginMenuItem : MenuItem
    {
        private readonly TradeLoginStatusControl _loginStatus = new TradeLoginStatusControl
        {
            Margin = new Thickness(-8, 0, 0, 0),
            VerticalAlignment = VerticalAlignment.Center,
            Width = 20,
        };
        private readonly TextBlock _header = new TextBlock { VerticalAlignment = VerticalAlignment.Center, TextTrimming = TextTrimming.CharacterEllipsis };
        private readonly TextBlock _rightArrow = new TextBlock { Text = ">", Visibility = Visibility.Collapsed, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(8, 0, 0, 0) };

        public MulitTradeLoginMenuItem(string header, object tag, bool showLoginStatus)
        {
            Tag = tag;
            _loginStatus.Visibility = showLoginStatus ? Visibility.Visible : Visibility.Collapsed;
            _header.ToolTip = header;
            TradeLoginHeader = header;
            var panel = new DockPanel();
            DockPanel.SetDock(_rightArrow, Dock.Right);
            panel.Children.Add(_rightArrow);
            panel.Children.Add(_loginStatus);
            panel.Children.Add(_header);
            _rightArrow.SetResourceReference(TextBlock.ForegroundProperty, BrushKeys.C2);
            Header = panel;
        }

        /// <summary>The row's text: the group or account name (a group with some accounts off gets "( 部分 )").</summary>
        public string TradeLoginHeader
        {
            get => _header.Text;
            set => _header.Text = value;
        }

        /// <summary>A <see cref="ConnectStatus"/> value.</summary>
        public int IsLogin
        {
            get => _loginStatus.MuiltTradeLoginStatus;
            set => _loginStatus.MuiltTradeLoginStatus = value;
        }

        public Visibility RightArrow
        {
            get => _rightArrow.Visibility;
            set => _rightArrow.Visibility = value;
        }
    }
}
