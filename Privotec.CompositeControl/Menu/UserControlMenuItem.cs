using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Privotec.UI;

namespace Privotec.CompositeControl
{
    /// <summary>
    /// An entry of a settings side menu. Choosing it shows its screen in the frame, or, for an
    /// entry with pages, opens its page list and shows the first (or the chosen) page. Each choice
    /// raises ItemSelected with the entry's caption and the page's caption (empty for an entry
    /// without pages); opening the page list raises MenuExpanded.
    /// </summary>
    public class UserControlMenuItem : UserControl
    {
        private readonly ItemMenu item;
        private readonly Frame frame;
        private readonly Border header = new Border { Padding = new Thickness(12, 6, 12, 6), Cursor = Cursors.Hand, Background = Brushes.Transparent };
        private readonly StackPanel pages = new StackPanel { Visibility = Visibility.Collapsed };
        private SubItem selectedPage;

        public UserControlMenuItem(ItemMenu item, Frame frame)
        {
            this.item = item;
            this.frame = frame;
            header.Child = Caption(item.Header, item.RedPointVisible, FontWeights.Bold);
            header.MouseLeftButtonUp += (s, e) => Select();
            foreach (var page in item.SubItems)
            {
                var row = new Border { Padding = new Thickness(24, 4, 12, 4), Cursor = Cursors.Hand, Background = Brushes.Transparent, Tag = page };
                row.Child = Caption(page.Name, page.RedPointVisible, FontWeights.Normal);
                row.MouseLeftButtonUp += (s, e) => SetSelectItem(page.Name);
                pages.Children.Add(row);
            }
            var panel = new StackPanel();
            panel.Children.Add(header);
            panel.Children.Add(pages);
            Content = panel;
        }

        public event Action<UserControlMenuItem, string, string> ItemSelected;

        public event Action<UserControlMenuItem, string> MenuExpanded;

        /// <summary>
        /// Chooses the entry: its own screen, or its first page.
        /// </summary>
        public void Select()
        {
            if (item.SubItems.Count == 0)
            {
                Highlight(header, true);
                frame.Navigate(item.Screen);
                ItemSelected?.Invoke(this, item.Header, string.Empty);
                return;
            }
            Expand();
            SetSelectItem((selectedPage ?? item.SubItems[0]).Name);
        }

        /// <summary>
        /// Opens the page list.
        /// </summary>
        public void Expand()
        {
            if (item.SubItems.Count == 0 || pages.Visibility == Visibility.Visible)
            {
                return;
            }
            pages.Visibility = Visibility.Visible;
            MenuExpanded?.Invoke(this, item.Header);
        }

        /// <summary>
        /// Shows the page with this caption.
        /// </summary>
        public void SetSelectItem(string name)
        {
            var page = item.SubItems.FirstOrDefault(p => p.Name == name);
            if (page == null)
            {
                return;
            }
            selectedPage = page;
            foreach (Border row in pages.Children)
            {
                Highlight(row, row.Tag == page);
            }
            frame.Navigate(page.Screen);
            ItemSelected?.Invoke(this, item.Header, page.Name);
        }

        /// <summary>
        /// Leaves the entry: no highlight, page list closed.
        /// </summary>
        public void Reset()
        {
            Highlight(header, false);
            foreach (Border row in pages.Children)
            {
                Highlight(row, false);
            }
            pages.Visibility = Visibility.Collapsed;
        }

        private static UIElement Caption(string text, bool redPoint, FontWeight weight)
        {
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(new TextBlock { Text = text, FontWeight = weight, VerticalAlignment = VerticalAlignment.Center });
            var dot = new Ellipse { Width = 7, Height = 7, Margin = new Thickness(4, 0, 0, 0), VerticalAlignment = VerticalAlignment.Top, Visibility = redPoint ? Visibility.Visible : Visibility.Collapsed };
            dot.SetResourceReference(Shape.FillProperty, BrushKeys.Red6);
            panel.Children.Add(dot);
            return panel;
        }

        private static void Highlight(Border border, bool on)
        {
            if (on)
            {
                border.SetResourceReference(Border.BackgroundProperty, BrushKeys.F3);
            }
            else
            {
                border.Background = Brushes.Transparent;
            }
        }
    }
}
