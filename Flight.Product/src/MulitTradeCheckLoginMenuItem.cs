using Flight.Base;
using Privotec.UI;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Flight.Product
{
    /// <summary>
    /// A row of a trade group's submenu: a check box that takes the account into the group's
    /// orders, the login state, the name, a main-account mark and, by the group's strategy, the
    /// order multiple or share. The group's "全部账户" row (isAll) checks or clears every account;
    /// an account row's click sets that row to all, none or some (null) of the loaded boxes.
    /// </summary>
    public class MulitTradeCheckLoginMenuItem : MenuItem
    {
        private readonly MulitTradeCheckLoginMenuItem _allItem;
        private readonly TradeLoginStatusControl _loginStatus = new TradeLoginStatusControl { VerticalAlignment = VerticalAlignment.Center, Width = 20 };
        private readonly TextBlock _main = new TextBlock { Text = "主", VerticalAlignment = VerticalAlignment.Center, Width = 20 };
        private readonly TextBlock _multiple = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Width = 60 };
        private readonly TextBlock _share = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Width = 60 };

        /// <summary>Raised when the user clicks the box: the new state and the row's Tag.</summary>
        public event Action<bool?, object> MulitTradeCheckLoginMenuItemChecked;

        public MulitTradeCheckLoginMenuItem(string name, BrokerAccount account, MulitTradeCheckLoginMenuItem allItem, bool isExpandOrder, bool isExpandShare, bool isAll = false)
        {
            Tag = account;
            _allItem = allItem;
            StaysOpenOnClick = true;
            CheckBox = new CheckBox { Tag = account, IsThreeState = false, VerticalAlignment = VerticalAlignment.Center };
            CheckBox.Click += CheckBox_Click;
            var text = new TextBlock { Text = name, ToolTip = name, VerticalAlignment = VerticalAlignment.Center, Width = 150, TextTrimming = TextTrimming.CharacterEllipsis };
            _main.SetResourceReference(TextBlock.ForegroundProperty, BrushKeys.Blue6);
            _multiple.Visibility = isExpandOrder ? Visibility.Visible : Visibility.Collapsed;
            _share.Visibility = isExpandShare ? Visibility.Visible : Visibility.Collapsed;
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(CheckBox);
            panel.Children.Add(_loginStatus);
            panel.Children.Add(text);
            panel.Children.Add(_main);
            panel.Children.Add(_multiple);
            panel.Children.Add(_share);
            Header = panel;
        }

        public CheckBox CheckBox { get; }

        public bool? MultiCheckMenuItemControlIsCheck
        {
            get => CheckBox.IsChecked;
            set => CheckBox.IsChecked = value;
        }

        /// <summary>A <see cref="ConnectStatus"/> value.</summary>
        public int CheckLoginMenuItemIsLogin
        {
            get => _loginStatus.MuiltTradeLoginStatus;
            set => _loginStatus.MuiltTradeLoginStatus = value;
        }

        public Visibility ShowMain
        {
            get => _main.Visibility;
            set => _main.Visibility = value;
        }

        public string MultiOrderMultiple
        {
            get => _multiple.Text;
            set => _multiple.Text = value;
        }

        public string MultiOrderShare
        {
            get => _share.Text;
            set => _share.Text = value;
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            MulitTradeCheckLoginMenuItemChecked?.Invoke(CheckBox.IsChecked, Tag);
            if (_allItem?.Tag is List<CheckBox> boxes && boxes.Count > 0)
            {
                int on = boxes.FindAll(o => o.IsChecked == true).Count;
                _allItem.MultiCheckMenuItemControlIsCheck = on == boxes.Count ? true : on == 0 ? false : (bool?)null;
            }
        }
    }
}
