/*
 * Fill rebuilds the popup's rows from a list of SettingAccount entries, and the caption delegate
 * given at construction supplies each row's text. Each row's click handlers capture their own
 * entry, so Picked and Removed report the entry that was clicked. The popup opens under its target
 * and closes on an outside click because StaysOpen is false. The owner can read HasRows after Fill
 * to see whether there is anything to show.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Flight.Sdk;

namespace Privotec.CompositeControl
{
    /// <summary>
    /// The drop-down of saved login entries under a login field: a row per entry with a remove
    /// button. Picking a row raises Picked; the remove button raises Removed.
    /// </summary>
    internal class HistoryAccountPopup : Popup
    {
        private readonly StackPanel rows = new StackPanel();
        private readonly Func<SettingAccount, string> caption;

        public HistoryAccountPopup(UIElement target, Func<SettingAccount, string> caption)
        {
            this.caption = caption;
            PlacementTarget = target;
            Placement = PlacementMode.Bottom;
            StaysOpen = false;
            Child = new Border { Child = rows, BorderThickness = new Thickness(1), Background = System.Windows.Media.Brushes.White, BorderBrush = System.Windows.Media.Brushes.Gray };
        }

        public event Action<SettingAccount> Picked;

        public event Action<SettingAccount> Removed;

        public void Fill(IEnumerable<SettingAccount> accounts)
        {
            // Clearing first makes each Fill replace the earlier rows instead of adding to them,
            // and a null list leaves the popup empty with HasRows false.
            rows.Children.Clear();
            if (accounts == null) return;
            foreach (var account in accounts)
            {
                var remove = new TextBlock { Text = "×", Cursor = Cursors.Hand, Margin = new Thickness(6, 0, 4, 0) };
                remove.MouseLeftButtonUp += (s, e) =>
                {
                    // Marking the click handled keeps it from bubbling to the row, so removing an
                    // entry does not also pick it and close the popup.
                    e.Handled = true;
                    Removed?.Invoke(account);
                };
                // The transparent background makes the whole row, not only its text, respond to
                // the click.
                var row = new DockPanel { Background = System.Windows.Media.Brushes.Transparent, Cursor = Cursors.Hand };
                // The remove mark is docked right and added before the caption, so the caption, as
                // the last child, fills the remaining width.
                DockPanel.SetDock(remove, Dock.Right);
                row.Children.Add(remove);
                row.Children.Add(new TextBlock { Text = caption(account), Margin = new Thickness(4, 2, 4, 2) });
                row.MouseLeftButtonUp += (s, e) =>
                {
                    IsOpen = false;
                    Picked?.Invoke(account);
                };
                rows.Children.Add(row);
            }
        }

        public bool HasRows => rows.Children.Count > 0;
    }
}
