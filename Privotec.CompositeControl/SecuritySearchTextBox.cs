/*
 * Lets the user pick a futures contract by typing. Each text change filters the quote contract
 * list into a sorted popup of symbols, and arrow keys with Enter, or a click in that list, pick
 * one. Pick writes the chosen code back into the box with the picking flag raised, so that write
 * does not start a new search, and only then raises CodeChanged. ClearText empties the box the
 * same way.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Flight.Base;
using Jalsavan.Sdk;
using Privotec.CompositeControl.Trade;

namespace Privotec.CompositeControl
{
    /// <summary>
    /// A futures contract picker: typing lists the contracts whose symbol (any case) or name
    /// starts with the text; picking one (click or Enter) sets ContractCode and raises
    /// CodeChanged.
    /// </summary>
    public class SecuritySearchTextBox : UserControl
    {
        /// <summary>
        /// The cap is applied before sorting. With more than 100 matches the list holds the first
        /// 100 in the contract list's own order, sorted among themselves, not the 100 lowest
        /// symbols.
        /// </summary>
        private const int MaxResults = 100;
        private readonly WaterMarkTextBox textBox = new WaterMarkTextBox();
        private readonly CodeResults results = new CodeResults { MaxHeight = 200 };
        private readonly Popup popup;
        /// <summary>
        /// True only while the control writes TxtMain.Text itself, so the TextChanged-driven Search
        /// returns at once instead of reopening the popup.
        /// </summary>
        private bool picking;

        public SecuritySearchTextBox()
        {
            // StaysOpen false closes the popup when a click lands outside it.
            popup = new Popup { Child = new Border { Child = results, BorderThickness = new Thickness(1), BorderBrush = System.Windows.Media.Brushes.Gray }, PlacementTarget = textBox, Placement = PlacementMode.Bottom, StaysOpen = false };
            results.CodeSelected += Pick;
            // Runs on every text change, typed or set by a caller, except while picking.
            TxtMain.TextChanged += (s, e) => Search();
            TxtMain.PreviewKeyDown += OnPreviewKeyDown;
            Content = textBox;
        }

        public event Action<Code_F> CodeChanged;

        public TextBox TxtMain => textBox.TxtMain;

        /// <summary>
        /// The picked contract's code, empty until one is picked.
        /// </summary>
        public string ContractCode { get; set; } = string.Empty;

        public void SetWarterText(string text) => textBox.SetMarkContent(text);

        public void SetIsEnable(bool isEnabled)
        {
            TxtMain.IsEnabled = isEnabled;
            if (!isEnabled) popup.IsOpen = false;
        }

        public void ClearText()
        {
            picking = true;
            TxtMain.Text = string.Empty;
            picking = false;
            ContractCode = string.Empty;
            popup.IsOpen = false;
        }

        private void Search()
        {
            if (picking) return;
            var text = TxtMain.Text.Trim();
            var contracts = QuerySupport.ContractInfosFromQuotes;
            if (text.Length == 0 || contracts == null)
            {
                popup.IsOpen = false;
                return;
            }
            // The symbol is compared lower-cased with the lowered text, the name as typed. For
            // example, "rb" matches symbol "RB2405". A contract with a null name can match on its
            // symbol only.
            var lower = text.ToLower();
            var codes = contracts
                .Where(c => c.ProductClass == ProductClass.Futures && (c.Symbol.ToLower().StartsWith(lower) || (c.ContractName ?? "").StartsWith(text)))
                .Select(c => c.Symbol).Take(MaxResults).ToList();
            codes.Sort();
            results.SetResult(codes, text);
            // With no match the popup closes rather than showing an empty list.
            popup.IsOpen = codes.Count > 0;
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Keys reach the text box untouched unless the popup is open.
            if (!popup.IsOpen) return;
            var list = results.MainListBox;
            // Down stops at the last item and Up at the first. With nothing selected (index -1),
            // Down selects item 0 and Up does nothing.
            if (e.Key == Key.Down && list.SelectedIndex < list.Items.Count - 1) list.SelectedIndex++;
            else if (e.Key == Key.Up && list.SelectedIndex > 0) list.SelectedIndex--;
            else if (e.Key == Key.Enter && list.SelectedItem is ListBoxItem item) Pick(new Code_F((string)item.Tag));
            else return;
            // Only the three handled keys are marked handled, so other keys still edit the text.
            e.Handled = true;
        }

        private void Pick(Code_F code)
        {
            popup.IsOpen = false;
            ContractCode = code.DisplayCode;
            picking = true;
            TxtMain.Text = code.DisplayCode;
            picking = false;
            // Raised last, after ContractCode and the text both hold the new code.
            CodeChanged?.Invoke(code);
        }
    }
}
