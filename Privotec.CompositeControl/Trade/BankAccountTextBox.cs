using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Privotec.CompositeControl.Trade
{
    /// <summary>
    /// The bank card field of the transfer boxes: a read-only text box with a menu of the
    /// account's cards. Picking a card sets current_bank and then the text, so TextChanged
    /// handlers read the new card.
    /// </summary>
    public class BankAccountTextBox : UserControl
    {
        private readonly ContextMenu menu = new ContextMenu();

        public BankAccountTextBox()
        {
            TextBox = new TextBox { IsReadOnly = true, VerticalContentAlignment = VerticalAlignment.Center };
            menu.PlacementTarget = TextBox;
            menu.Placement = PlacementMode.Bottom;
            TextBox.PreviewMouseLeftButtonUp += (s, e) => menu.IsOpen = menu.Items.Count > 0;
            Content = TextBox;
        }

        public TextBox TextBox { get; }

        /// <summary>
        /// The chosen card, null until one is picked.
        /// </summary>
        public BankAccountItem current_bank { get; private set; }

        public string Text
        {
            get => TextBox.Text;
            set => TextBox.Text = value ?? string.Empty;
        }

        /// <summary>
        /// Fills the menu with the cards; the first one is chosen.
        /// </summary>
        public void MakeUserMenu(List<BankAccountItem> accounts)
        {
            menu.Items.Clear();
            foreach (var account in accounts)
            {
                var item = new MenuItem { Header = account.ToString() };
                item.Click += (s, e) => Select(account);
                menu.Items.Add(item);
            }
            if (accounts.Count > 0) Select(accounts[0]);
        }

        private void Select(BankAccountItem account)
        {
            current_bank = account;
            Text = account.ToString();
        }
    }
}
