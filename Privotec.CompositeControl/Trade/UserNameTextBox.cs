using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Flight.Base;
using Flight.Sdk;

namespace Privotec.CompositeControl.Trade
{
    /// <summary>
    /// The login window's account input with a drop-down of the accounts used before at the
    /// chosen company and counter. Picking one writes it into the box; its remove button raises
    /// RemoveAccount with the SettingAccount as sender.
    /// </summary>
    public class UserNameTextBox : UserControl
    {
        private readonly Popup popup = new Popup { StaysOpen = false, Placement = PlacementMode.Bottom };
        private readonly StackPanel popupPanel = new StackPanel();
        private List<SettingAccount> shownUsers = new List<SettingAccount>();

        public UserNameTextBox()
        {
            TextBox = new WaterMarkTextBox("请输入资金账号") { MinWidth = 160 };
            TextBox.TxtMain.TextChanged += (s, e) => AccountChanged?.Invoke(this, e);
            button = new Button { Content = "▾", Width = 24, BorderThickness = new Thickness(0) };
            button.Click += (s, e) => popup.IsOpen = shownUsers.Count > 0;
            popup.PlacementTarget = this;
            popup.Child = new Border { Child = popupPanel, BorderThickness = new Thickness(1), Background = System.Windows.Media.Brushes.White };
            var dock = new DockPanel { LastChildFill = true };
            DockPanel.SetDock(button, Dock.Right);
            dock.Children.Add(button);
            dock.Children.Add(TextBox);
            dock.Children.Add(popup);
            Content = dock;
        }

        public WaterMarkTextBox TextBox { get; }

        /// <summary>
        /// The drop-down button.
        /// </summary>
        public Button button { get; }

        /// <summary>
        /// Every account used before, at every company.
        /// </summary>
        public List<SettingAccount> HistoryUsers { get; set; } = new List<SettingAccount>();

        public string Text
        {
            get => TextBox.Text;
            set => TextBox.Text = value;
        }

        public event TextChangedEventHandler AccountChanged;

        public event EventHandler RemoveAccount;

        public new bool Focus()
        {
            return TextBox.TxtMain.Focus();
        }

        /// <summary>
        /// Shows in the drop-down the history accounts of this company and counter.
        /// </summary>
        public void UpdateUserPopup(ICompany company, Counter counter)
        {
            RefrashControl(HistoryUsers?.Where(u => company != null && counter != null
                && u.CompanyID == company.CompanyID && u.CounterID == counter.CounterID).ToList());
        }

        /// <summary>
        /// Shows <paramref name="users"/> in the drop-down (none when null).
        /// </summary>
        public void RefrashControl(List<SettingAccount> users)
        {
            shownUsers = users ?? new List<SettingAccount>();
            popupPanel.Children.Clear();
            foreach (var user in shownUsers)
            {
                var pick = new Button { Content = user.Account, HorizontalContentAlignment = HorizontalAlignment.Left, BorderThickness = new Thickness(0) };
                pick.Click += (s, e) =>
                {
                    Text = user.Account;
                    popup.IsOpen = false;
                };
                var remove = new Button { Content = "×", Width = 20, BorderThickness = new Thickness(0) };
                remove.Click += (s, e) =>
                {
                    shownUsers.Remove(user);
                    HistoryUsers?.Remove(user);
                    RemoveAccount?.Invoke(user, EventArgs.Empty);
                    RefrashControl(shownUsers);
                };
                var row = new DockPanel { MinWidth = ActualWidth };
                DockPanel.SetDock(remove, Dock.Right);
                row.Children.Add(remove);
                row.Children.Add(pick);
                popupPanel.Children.Add(row);
            }
            if (shownUsers.Count == 0)
            {
                popup.IsOpen = false;
            }
        }
    }
}
