/*
 * Builds a fixed-height button whose content is a grid holding two overlaid areas: a docked row
 * with a QR-code trigger, a thin divider and a login label, and a collapsed cancel label.
 * SwitchToCancel and SwitchToNormal swap which area is visible and set Tag to "Cancel" or "Login",
 * so code handling the click can read the current mode from Tag. OkButton and CancelButton are
 * small buttons that take their text, font size and, for OkButton, foreground from resource keys.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Privotec.UI.Controls;
using Privotec.Sdk;

namespace Product.Data.BaseControl
{
    public class LoginButton : Button
    {
        /// <summary>
        /// Also sizes the divider line, which runs from 4 to 26, leaving a 4-unit gap at top and
        /// bottom.
        /// </summary>
        private const double height = 30;
        private DockPanel LoginArea;
        public Label CancelArea;
        public TriggerLabel login;
        public TriggerLabel qrCode;
        /// <summary>
        /// Write-only, and it affects only the login label, not the QR-code trigger or the button
        /// itself.
        /// </summary>
        public bool LoginEnable
        {
            set => login.IsEnabled = value;
        }
        public void SwitchToCancel()
        {
            // Brushes are set by resource key rather than as fixed colours.
            this.SetBackgroundKey("BaseBrush.Transparent");
            this.SetForegroundKey("BaseBrush.Main");
            LoginArea.Visibility = Visibility.Collapsed;
            CancelArea.Visibility = Visibility.Visible;
            Tag = "Cancel";
        }
        public void SwitchToNormal()
        {
            CancelArea.Visibility = Visibility.Collapsed;
            LoginArea.Visibility = Visibility.Visible;
            Tag = "Login";
        }

        public LoginButton()
        {
            LoginArea = new DockPanel();
            CancelArea = new Label
            {
                Visibility = Visibility.Collapsed,
                Content = "取消登录",
                HorizontalContentAlignment = HorizontalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center
            };
            login = new TriggerLabel
            {
                Padding = ThickNessHelper.zero,
                Content = new TextBlock()
                {
                    Text = "登 录",
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    Margin = new Thickness(18, 0, 0, 0)
                } 
            };
            qrCode = new TriggerLabel()
            {
                Width = 37
            };
            // Both areas sit in the same grid cell, so their Visibility alone decides which one
            // shows.
            Grid grid = new Grid();

            grid.Children.Add(LoginArea);
            grid.Children.Add(CancelArea);
            CancelArea.SetForegroundKey ("BaseBrush.Main");
            LoginArea.SetBackgroundKey ("login_button.Static.Background");
            login.SetFontSizeKey("FontSize.Normal");
            Height = height;
            var drawingGroup = new PrivotecIconConst("DrawingGroup.Login.QRCode");
            var svgGrid = new Grid()
            {
                Width = 16,
                Height = 18,
                HorizontalAlignment = HorizontalAlignment.Center
            };
            svgGrid.Children.Add(drawingGroup);
            qrCode.Content = svgGrid;
            // The QR-code trigger and the divider are docked left in that order, and the login
            // label is added last, so it takes the remaining width.
            LoginArea.AddChild(qrCode, Dock.Left);

            // Equal X values give a vertical line.
            Line line = new Line()
            {
                X1 = 0,
                X2 = 0,
                Y1 = 4,
                Y2 = height - 4
            };
            line.SetResourceReference(Line.StrokeProperty, "BaseBrush.Background");
            LoginArea.AddChild(line, Dock.Left);
            LoginArea.AddChild(login);

            Name = "login";
            Content = grid;
        }
    }

    /// <summary>
    /// Text is looked up from contentKey rather than passed as a literal.
    /// </summary>
    public class OkButton : Button
    {
        public OkButton(string contentKey)
        {
            this.SetFontSizeKey("FontSize.Normal");
            this.SetContentKey(contentKey);
            this.SetForegroundKey("BaseBrush.Background");
        }
    }
    public class CancelButton : Button
    {
        public CancelButton(string contentKey)
        {
            this.SetFontSizeKey("FontSize.Normal");
            this.SetContentKey(contentKey);
        }
    }

    /// <summary>
    /// Adds no members; it only gives these labels a distinct type.
    /// </summary>
    public class TriggerLabel : Label
    {
    }
}
