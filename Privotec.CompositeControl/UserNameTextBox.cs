using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Flight.Base;
using Flight.Sdk;
using Privotec.CompositeControl.Trade;

namespace Privotec.CompositeControl
{
    /// <summary>
    /// The account field of the login boxes: a hinted text box with a drop-down button listing the
    /// accounts saved for the chosen company and counter. Removing a saved account raises
    /// RemoveAccount with the SettingAccount as sender.
    /// </summary>
    public class UserNameTextBox : UserControl
    {
        private readonly HistoryAccountPopup popup;

        public UserNameTextBox()
        {
            TextBox = new WaterMarkTextBox("请输入账号");
            TextBox.TxtMain.TextChanged += (s, e) => AccountChanged?.Invoke(this, e);
            button = new Button { Content = "▾", Width = 20, BorderThickness = new Thickness(0), Background = System.Windows.Media.Brushes.Transparent };
            popup = new HistoryAccountPopup(this, a => a.Account);
            popup.Picked += a => Text = a.Account;
            popup.Removed += a =>
            {
                HistoryUsers?.Remove(a);
                shown.Remove(a);
                popup.Fill(shown);
                RemoveAccount?.Invoke(a, EventArgs.Empty);
            };
            button.Click += (s, e) => SetPopupIsOpen(!popup.IsOpen && popup.HasRows);
            var dock = new DockPanel();
            DockPanel.SetDock(button, Dock.Right);
            dock.Children.Add(button);
            dock.Children.Add(TextBox);
            Content = dock;
        }

        private List<SettingAccount> shown = new List<SettingAccount>();

        public WaterMarkTextBox TextBox { get; }

        /// <summary>
        /// The drop-down button of the saved accounts.
        /// </summary>
        public Button button { get; }

        /// <summary>
        /// The saved accounts of every company.
        /// </summary>
        public List<SettingAccount> HistoryUsers { get; set; } = new List<SettingAccount>();

        public event TextChangedEventHandler AccountChanged;

        public event EventHandler RemoveAccount;

        public string Text
        {
            get => TextBox.Text;
            set => TextBox.Text = value;
        }

        public new bool Focus()
        {
            TextBox.SetFocus();
            return TextBox.TxtMain.IsKeyboardFocused;
        }

        public void SetPopupIsOpen(bool isOpen)
        {
            popup.IsOpen = isOpen;
        }

        /// <summary>
        /// Shows the given accounts in the drop-down (none when null).
        /// </summary>
        public void RefrashControl(List<SettingAccount> accounts)
        {
            shown = accounts == null ? new List<SettingAccount>() : new List<SettingAccount>(accounts);
            popup.Fill(shown);
        }

        /// <summary>
        /// Shows the saved accounts of the chosen company and counter.
        /// </summary>
        public void UpdateUserPopup(ICompany company, Counter counter)
        {
            RefrashControl(company == null || counter == null || HistoryUsers == null
                ? null
                : HistoryUsers.Where(a => a.CompanyID == company.CompanyID && a.CounterID == counter.CounterID).ToList());
        }
    }
}
