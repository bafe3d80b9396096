using System.Windows;
using System.Windows.Controls;

namespace Privotec.UI.Controls
{
    /// <summary>
    /// The title bar of a PrivotecWindow: the logo, the title text (or content set in its place),
    /// and the window's system buttons docked right.
    /// </summary>
    public class CaptionBar : ContentControl
    {
        private readonly ContentPresenter titleContent = new ContentPresenter { VerticalAlignment = VerticalAlignment.Center };

        public CaptionBar()
        {
            Title = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(8, 0, 0, 0) };
            titleContent.Content = Title;
            ButtonDock = new DockPanel { LastChildFill = false };
            DockPanel.SetDock(ButtonDock, Dock.Right);
            SystemButtons = new SystemButtonGroup();
            DockPanel.SetDock(SystemButtons, Dock.Right);
            ButtonDock.Children.Add(SystemButtons);
            logo_image_box = new PrivotecIcon("GeometryGroup.Login.Logo") { Margin = new Thickness(8, 0, 0, 0), Visibility = Visibility.Collapsed };
            DockPanel.SetDock(logo_image_box, Dock.Left);
            var bar = new DockPanel { Height = 32 };
            bar.Children.Add(ButtonDock);
            bar.Children.Add(logo_image_box);
            bar.Children.Add(titleContent);
            Content = bar;
            BorderThickness = new Thickness(0, 0, 0, 1);
            SetResourceReference(BackgroundProperty, BrushKeys.F2);
            SetResourceReference(BorderBrushProperty, BrushKeys.L1);
            SetResourceReference(ForegroundProperty, BrushKeys.C1);
        }

        /// <summary>
        /// The title text.
        /// </summary>
        public TextBlock Title { get; }

        /// <summary>
        /// Holds the system buttons, docked right.
        /// </summary>
        public DockPanel ButtonDock { get; }

        public SystemButtonGroup SystemButtons { get; }

        /// <summary>
        /// The product logo at the left end (shown by the primary window).
        /// </summary>
        public PrivotecIcon logo_image_box { get; }

        /// <summary>
        /// Shows <paramref name="content"/> in place of the title (a string shows as the title text).
        /// </summary>
        public void SetContent(object content)
        {
            if (content is string text)
            {
                Title.Text = text;
                titleContent.Content = Title;
            }
            else
            {
                titleContent.Content = content;
            }
        }
    }
}
