/*
 * Shows the chosen counter's name as text. Clicking the text only raises OnModifyCompany, while
 * the arrow button or SetPopupIsOpen(true) rebuilds the drop-down from HistoryCompany. Each
 * history account is resolved through CompanyCollection to its company and counter object, and one
 * row is built per distinct company/counter pair. A row's remove button takes its own account out
 * of HistoryCompany, reports it, then rebuilds the rows in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Flight.Base;
using Flight.Sdk;

namespace Privotec.CompositeControl.Trade
{
    /// <summary>
    /// The login window's company input: it shows the chosen counter's name. A click asks for the
    /// company picker (OnModifyCompany); its drop-down lists the companies of the history accounts,
    /// and picking one raises Confirm with that company and counter. Removing an entry raises
    /// RemoveAccount with the SettingAccount as sender.
    /// </summary>
    public class CompanyTextBox : UserControl
    {
        private readonly TextBlock text = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Cursor = Cursors.Hand };
        private readonly Button button = new Button { Content = "▾", Width = 24, BorderThickness = new Thickness(0) };
        private readonly Popup popup = new Popup { StaysOpen = false, Placement = PlacementMode.Bottom };
        private readonly StackPanel popupPanel = new StackPanel();
        /// <summary>
        /// Only decides whether the remove buttons show; nothing else reads it.
        /// </summary>
        private readonly bool isMultiAccount;

        /// <param name="isMultiAccount">whether the box serves the multi-account login</param>
        public CompanyTextBox(bool isMultiAccount)
        {
            this.isMultiAccount = isMultiAccount;
            // Lets SetFocus put the focus on the control itself, since its TextBlock takes no
            // focus.
            Focusable = true;
            text.MouseLeftButtonUp += (s, e) => OnModifyCompany?.Invoke(this, EventArgs.Empty);
            button.Click += (s, e) =>
            {
                FillPopup();
                // Opens only if at least one row was built, so an empty or wholly unresolvable
                // history leaves it closed.
                popup.IsOpen = popupPanel.Children.Count > 0;
            };
            popup.PlacementTarget = this;
            popup.Child = new Border { Child = popupPanel, BorderThickness = new Thickness(1), Background = System.Windows.Media.Brushes.White };
            var dock = new DockPanel { LastChildFill = true, Height = 28 };
            // The button is docked right before the text is added, so the text fills the remaining
            // width.
            DockPanel.SetDock(button, Dock.Right);
            dock.Children.Add(button);
            dock.Children.Add(text);
            dock.Children.Add(popup);
            Content = dock;
        }

        public string Text
        {
            get => text.Text;
            set => text.Text = value;
        }

        /// <summary>
        /// The history accounts whose companies the drop-down offers.
        /// </summary>
        public List<SettingAccount> HistoryCompany { get; set; } = new List<SettingAccount>();

        public event EventHandler OnModifyCompany;

        public event Action<ICompany, Counter> Confirm;

        public event EventHandler RemoveAccount;

        public void SetFocus()
        {
            Focus();
        }

        /// <summary>
        /// Opens (with the history companies) or closes the drop-down.
        /// </summary>
        public void SetPopupIsOpen(bool isOpen)
        {
            if (isOpen)
            {
                FillPopup();
            }
            // Closing always takes effect; opening also needs at least one row.
            popup.IsOpen = isOpen && popupPanel.Children.Count > 0;
        }

        private void FillPopup()
        {
            popupPanel.Children.Clear();
            // Keys are "companyId/counterId". Two history accounts with the same company and
            // counter give one row, and the first of them owns its remove button.
            var seen = new HashSet<string>();
            // A null list is read as empty.
            foreach (var account in HistoryCompany ?? new List<SettingAccount>())
            {
                // Accounts whose company or counter is missing from CompanyCollection, or when the
                // collection is null, are skipped.
                var company = CompanyCollection.Companies?.FirstOrDefault(c => c.CompanyID == account.CompanyID);
                var counter = company?.CounterList?.FirstOrDefault(c => c.CounterID == account.CounterID);
                if (counter == null || !seen.Add(account.CompanyID + "/" + account.CounterID))
                {
                    continue;
                }
                var pick = new Button { Content = counter.CounterName, HorizontalContentAlignment = HorizontalAlignment.Left, BorderThickness = new Thickness(0) };
                pick.Click += (s, e) =>
                {
                    popup.IsOpen = false;
                    // The drop-down is closed before Confirm, so handlers start from a closed
                    // popup.
                    Confirm?.Invoke(company, counter);
                };
                // Hidden for the multi-account login, where entries cannot be removed from here.
                var remove = new Button { Content = "×", Width = 20, BorderThickness = new Thickness(0), Visibility = isMultiAccount ? Visibility.Collapsed : Visibility.Visible };
                remove.Click += (s, e) =>
                {
                    // Only the account captured by this row is removed. A second account with the
                    // same pair stays and shows a row again after the rebuild.
                    HistoryCompany.Remove(account);
                    // The sender is the removed SettingAccount, not this control.
                    RemoveAccount?.Invoke(account, EventArgs.Empty);
                    // Refills the open drop-down so the removed row disappears at once.
                    FillPopup();
                };
                var row = new DockPanel();
                // Remove is docked right first, so the pick button fills the rest of the row.
                DockPanel.SetDock(remove, Dock.Right);
                row.Children.Add(remove);
                row.Children.Add(pick);
                popupPanel.Children.Add(row);
            }
        }
    }
}
