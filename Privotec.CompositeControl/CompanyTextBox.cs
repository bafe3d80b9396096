using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Flight.Base;
using Flight.Sdk;
using Privotec.CompositeControl.Trade;

namespace Privotec.CompositeControl
{
    /// <summary>
    /// The broker field of the login boxes. It shows the chosen counter's name; a click on it (or
    /// typing, when not editable) raises OnModifyCompany for the owner to open its company picker,
    /// and the drop-down lists the companies of the saved accounts, picking one raises Confirm
    /// with that company and counter. Removing a saved entry raises RemoveAccount with the
    /// SettingAccount as sender.
    /// </summary>
    public class CompanyTextBox : UserControl
    {
        private readonly WaterMarkTextBox textBox = new WaterMarkTextBox("请选择期货公司");
        private readonly HistoryAccountPopup popup;
        private List<SettingAccount> historyCompany = new List<SettingAccount>();

        public CompanyTextBox(bool isEditable)
        {
            textBox.TxtMain.IsReadOnly = !isEditable;
            textBox.TxtMain.PreviewMouseLeftButtonUp += (s, e) => OnModifyCompany?.Invoke(this, EventArgs.Empty);
            var button = new Button { Content = "▾", Width = 20, BorderThickness = new Thickness(0), Background = System.Windows.Media.Brushes.Transparent };
            popup = new HistoryAccountPopup(this, CounterName);
            popup.Picked += Pick;
            popup.Removed += a =>
            {
                historyCompany.Remove(a);
                popup.Fill(Distinct(historyCompany));
                RemoveAccount?.Invoke(a, EventArgs.Empty);
            };
            button.Click += (s, e) => SetPopupIsOpen(!popup.IsOpen && popup.HasRows);
            var dock = new DockPanel();
            DockPanel.SetDock(button, Dock.Right);
            dock.Children.Add(button);
            dock.Children.Add(textBox);
            Content = dock;
        }

        public event EventHandler OnModifyCompany;

        public event Action<ICompany, Counter> Confirm;

        public event EventHandler RemoveAccount;

        public string Text
        {
            get => textBox.Text;
            set => textBox.Text = value;
        }

        /// <summary>
        /// The saved accounts whose companies the drop-down offers, one row per company and counter.
        /// </summary>
        public List<SettingAccount> HistoryCompany
        {
            get => historyCompany;
            set
            {
                historyCompany = value ?? new List<SettingAccount>();
                popup.Fill(Distinct(historyCompany));
            }
        }

        public void SetFocus() => textBox.SetFocus();

        public void SetPopupIsOpen(bool isOpen)
        {
            popup.IsOpen = isOpen;
        }

        private static IEnumerable<SettingAccount> Distinct(IEnumerable<SettingAccount> accounts) =>
            accounts.GroupBy(a => (a.CompanyID, a.CounterID)).Select(g => g.First());

        private static (ICompany, Counter) Find(SettingAccount account)
        {
            var company = CompanyCollection.Companies?.FirstOrDefault(c => c.CompanyID == account.CompanyID);
            return (company, company?.CounterList?.FirstOrDefault(c => c.CounterID == account.CounterID));
        }

        private static string CounterName(SettingAccount account)
        {
            var (company, counter) = Find(account);
            return counter?.CounterName ?? company?.CompanyName ?? account.CompanyID;
        }

        private void Pick(SettingAccount account)
        {
            var (company, counter) = Find(account);
            if (company != null && counter != null)
            {
                Confirm?.Invoke(company, counter);
            }
        }
    }
}
