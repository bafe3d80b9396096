using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Jalsavan.Sdk;
using Privotec.UI;

namespace Privotec.CompositeControl
{
    /// <summary>
    /// The result list of a code search: one row per code with the typed part highlighted; a
    /// click on a row raises CodeSelected with its code (kept in the row's Tag).
    /// </summary>
    public class CodeResults : UserControl
    {
        public CodeResults()
        {
            MainListBox = new ListBox { BorderThickness = new Thickness(0) };
            ScrollViewer.SetHorizontalScrollBarVisibility(MainListBox, ScrollBarVisibility.Disabled);
            Content = MainListBox;
        }

        public ListBox MainListBox { get; }

        public event Action<Code_F> CodeSelected;

        public virtual void SetResult(List<string> codes, string key)
        {
            foreach (ListBoxItem item in MainListBox.Items)
            {
                item.PreviewMouseDown -= ListItem_MouseDown;
            }
            MainListBox.Items.Clear();
            foreach (var code in codes)
            {
                var item = new ListBoxItem { Content = MakeResultTextBlock(code, key), Tag = code };
                item.PreviewMouseDown += ListItem_MouseDown;
                MainListBox.Items.Add(item);
            }
            if (MainListBox.Items.Count > 0)
            {
                MainListBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// The code as text, its first match of key (any case) in the highlight colour.
        /// </summary>
        protected TextBlock MakeResultTextBlock(string code, string key)
        {
            var tb = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
            var at = string.IsNullOrEmpty(key) ? -1 : code.IndexOf(key, StringComparison.OrdinalIgnoreCase);
            if (at < 0)
            {
                tb.Text = code;
                return tb;
            }
            tb.Inlines.Add(new Run(code.Substring(0, at)));
            var hit = new Run(code.Substring(at, key.Length));
            hit.SetResourceReference(TextElement.ForegroundProperty, BrushKeys.L4);
            tb.Inlines.Add(hit);
            tb.Inlines.Add(new Run(code.Substring(at + key.Length)));
            return tb;
        }

        protected void ListItem_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is ListBoxItem item && item.Tag is string code)
            {
                MainListBox.SelectedItem = item;
                CodeSelected?.Invoke(new Code_F(code));
            }
        }
    }
}
