using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Privotec.UI.Controls;

namespace Privotec.CompositeControl
{
    /// <summary>
    /// The message box of the login box: a picture (a DrawingGroup resource), the message with
    /// room below it for the owner's extra lines (text_dock_panel), an optional detail line, and a
    /// row for the owner's buttons (button_dock).
    /// </summary>
    public class LoginMessageWindow : PrivotecWindow
    {
        public LoginMessageWindow(string message, string pictureKey, string detail) : base(true, true)
        {
            text_dock_panel = new DockPanel { LastChildFill = false, VerticalAlignment = VerticalAlignment.Center };
            var text = new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap, MaxWidth = 360 };
            DockPanel.SetDock(text, Dock.Top);
            text_dock_panel.Children.Add(text);
            if (!string.IsNullOrEmpty(detail))
            {
                var detailText = new TextBlock { Text = detail, TextWrapping = TextWrapping.Wrap, MaxWidth = 360, Opacity = 0.7 };
                DockPanel.SetDock(detailText, Dock.Top);
                text_dock_panel.Children.Add(detailText);
            }
            var picture = new Image { Width = 48, Height = 48, Margin = new Thickness(0, 0, 16, 0), VerticalAlignment = VerticalAlignment.Top };
            if (!string.IsNullOrEmpty(pictureKey) && TryFindResource(pictureKey) is System.Windows.Media.Drawing drawing)
            {
                picture.Source = new DrawingImage(drawing);
            }
            var body = new DockPanel { Margin = new Thickness(20, 16, 20, 12) };
            DockPanel.SetDock(picture, Dock.Left);
            body.Children.Add(picture);
            body.Children.Add(text_dock_panel);
            button_dock = new DockPanel { Margin = new Thickness(20, 0, 20, 16) };
            var root = new DockPanel();
            DockPanel.SetDock(button_dock, Dock.Bottom);
            root.Children.Add(button_dock);
            root.Children.Add(body);
            Content = root;
        }

        /// <summary>
        /// The message column; the owner adds lines under the message.
        /// </summary>
        public DockPanel text_dock_panel { get; }

        /// <summary>
        /// The button row.
        /// </summary>
        public DockPanel button_dock { get; }
    }
}
