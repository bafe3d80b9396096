using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Privotec.UI;
using Privotec.UI.Controls;

namespace Privotec.CompositeControl
{
    /// <summary>
    /// One entry of a settings window's left menu, built from an ItemMenu: clicking its caption
    /// selects it and shows its page in the window's frame; an entry with sub-entries expands to
    /// list them, and picking one shows that sub-entry's page. Each selection is reported with the
    /// entry's caption and the sub-entry's caption (empty for an entry without sub-entries).
    /// </summary>
    public class UserControlMenuItem : UserControl
    {
        private readonly ItemMenu _menu;
        private readonly Frame _frame;
        private readonly Border _header;
        private readonly StackPanel _subPanel = new StackPanel { Visibility = Visibility.Collapsed };
        private TextBlock _selectedSub;

        public UserControlMenuItem(ItemMenu menu, Frame frame)
        {
            _menu = menu;
            _frame = frame;
            var caption = new DockPanel();
            if (menu.RedPointVisible)
                caption.AddChildFLight(RedPoint(), Dock.Right);
            caption.AddChildFLight(new TextBlock { Text = menu.Header, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(16, 0, 0, 0) });
            _header = new Border { Height = 32, Child = caption, Cursor = Cursors.Hand };
            _header.SetBackgroundKey(BrushKeys.Transparent);
            _header.MouseLeftButtonUp += (s, e) => { Select(); if (_menu.SubItems != null) Expand(); };

            foreach (var sub in menu.SubItems ?? Enumerable.Empty<SubItem>())
            {
                var subCaption = new DockPanel { Height = 28, Cursor = Cursors.Hand };
                if (sub.RedPointVisible)
                    subCaption.AddChildFLight(RedPoint(), Dock.Right);
                var text = new TextBlock { Text = sub.Name, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(32, 0, 0, 0), Tag = sub };
                subCaption.AddChildFLight(text);
                subCaption.MouseLeftButtonUp += (s, e) => SelectSub(text);
                _subPanel.Children.Add(subCaption);
            }

            var panel = new StackPanel();
            panel.Children.Add(_header);
            panel.Children.Add(_subPanel);
            Content = panel;
        }

        /// <summary>Raised with the entry's caption and the sub-entry's caption when one is shown.</summary>
        public event Action<UserControlMenuItem, string, string> ItemSelected;

        /// <summary>Raised with the entry's caption when its sub-entries are unfolded.</summary>
        public event Action<UserControlMenuItem, string> MenuExpanded;

        public bool IsExpanded => _subPanel.Visibility == Visibility.Visible;

        /// <summary>
        /// Marks the entry selected and shows its page; an entry with sub-entries shows the one
        /// picked last, else its first.
        /// </summary>
        public void Select()
        {
            _header.SetBackgroundKey(BrushKeys.F2);
            if (_menu.SubItems == null)
            {
                _frame.Content = _menu.Screen;
                ItemSelected?.Invoke(this, _menu.Header, string.Empty);
                return;
            }
            var sub = _selectedSub ?? _subPanel.Children.OfType<DockPanel>().Select(p => p.Children.OfType<TextBlock>().First()).FirstOrDefault();
            if (sub != null)
                SelectSub(sub);
        }

        public void Expand()
        {
            if (_menu.SubItems == null || IsExpanded)
                return;
            _subPanel.Visibility = Visibility.Visible;
            MenuExpanded?.Invoke(this, _menu.Header);
        }

        /// <summary>Shows the sub-entry with the caption <paramref name="name"/>, if there is one.</summary>
        public void SetSelectItem(string name)
        {
            var sub = _subPanel.Children.OfType<DockPanel>().Select(p => p.Children.OfType<TextBlock>().First()).FirstOrDefault(t => t.Text == name);
            if (sub != null)
                SelectSub(sub);
        }

        /// <summary>Clears the selection and folds the sub-entries.</summary>
        public void Reset()
        {
            _header.SetBackgroundKey(BrushKeys.Transparent);
            _subPanel.Visibility = Visibility.Collapsed;
            if (_selectedSub != null)
                _selectedSub.SetForegroundKey(BrushKeys.C1);
        }

        private void SelectSub(TextBlock text)
        {
            if (_selectedSub != null)
                _selectedSub.SetForegroundKey(BrushKeys.C1);
            _selectedSub = text;
            text.SetForegroundKey(BrushKeys.Blue6);
            _header.SetBackgroundKey(BrushKeys.F2);
            var sub = (SubItem)text.Tag;
            _frame.Content = sub.Screen;
            ItemSelected?.Invoke(this, _menu.Header, sub.Name);
        }

        private static Ellipse RedPoint()
        {
            var point = new Ellipse { Width = 6, Height = 6, Margin = new Thickness(0, 0, 12, 0) };
            point.Fill = Brushes.Red;
            return point;
        }
    }
}
