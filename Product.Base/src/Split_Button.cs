using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Privotec.UI;

namespace Product.Base
{
    /// <summary>
    /// A button in two parts: its title (a click acts) and a drop-down arrow beside it (opens a
    /// chooser). The chart group's multi-period button is one; is_selected marks the mode as on.
    /// </summary>
    public class Split_Button : DockPanel
    {
        public TextBlock title { get; }
        public Button DropDownButton { get; }
        public bool is_selected { get; set; }

        /// <param name="text">the title shown</param>
        /// <param name="languageKey">the language key of the title (the title follows the language where the dictionary holds the key)</param>
        public Split_Button(string text, string languageKey)
        {
            title = new TextBlock { Text = text, VerticalAlignment = VerticalAlignment.Center, Background = Brushes.Transparent };
            if (!string.IsNullOrEmpty(languageKey) && Application.Current?.TryFindResource(languageKey) is string)
            {
                title.SetResourceReference(TextBlock.TextProperty, languageKey);
            }
            DropDownButton = new Button { Content = "▾", Padding = new Thickness(2, 0, 2, 0), BorderThickness = new Thickness(0), Background = Brushes.Transparent, VerticalAlignment = VerticalAlignment.Center };
            DropDownButton.SetResourceReference(Control.ForegroundProperty, BrushKeys.C2);
            SetDock(DropDownButton, Dock.Right);
            Children.Add(DropDownButton);
            Children.Add(title);
        }
    }
}
