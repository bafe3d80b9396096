/*
 * Lists the brushes found in the running application's resources, each row a colour swatch beside
 * its key. The list is rebuilt from scratch when the page loads and on each click of the refresh
 * button.
 */
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Privotec.BusinessModule
{
    /// <summary>
    /// The UI tool's debug page: every brush of the running theme by its key, with a swatch, read
    /// again on each click of its button (so a theme switch shows).
    /// </summary>
    internal class PrivotecUIToolPage : UserControl
    {
        private readonly ListBox _brushes = new ListBox();

        public PrivotecUIToolPage()
        {
            var refresh = new Button { Content = "刷新", Margin = new Thickness(10, 5, 10, 5), HorizontalAlignment = HorizontalAlignment.Left };
            refresh.Click += (sender, e) => ListBrushes();
            var panel = new DockPanel();
            // Docked to the top and added before the list, so the list, added last, fills the rest
            // of the panel.
            DockPanel.SetDock(refresh, Dock.Top);
            panel.Children.Add(refresh);
            panel.Children.Add(_brushes);
            Content = panel;
            // Loaded can fire again when the page re-enters the visual tree; ListBrushes clears
            // first, so rows are never doubled.
            Loaded += (sender, e) => ListBrushes();
        }

        private void ListBrushes()
        {
            _brushes.Items.Clear();
            ResourceDictionary resources = Application.Current?.Resources;
            if (resources == null)
                return;
            // Reads the application's own dictionary plus its top-level merged dictionaries only,
            // not dictionaries merged inside those; a key defined in two of them gives two rows.
            var entries = resources.MergedDictionaries.Prepend(resources)
                .SelectMany(dictionary => dictionary.Cast<DictionaryEntry>())
                .Where(entry => entry.Value is Brush)
                .OrderBy(entry => entry.Key.ToString());
            foreach (DictionaryEntry entry in entries)
            {
                var row = new StackPanel { Orientation = Orientation.Horizontal };
                // The swatch uses the dictionary's brush object itself as its Background.
                row.Children.Add(new Border { Width = 40, Height = 16, Background = (Brush)entry.Value, Margin = new Thickness(0, 2, 8, 2) });
                row.Children.Add(new TextBlock { Text = entry.Key.ToString(), VerticalAlignment = VerticalAlignment.Center });
                _brushes.Items.Add(row);
            }
        }
    }
}
