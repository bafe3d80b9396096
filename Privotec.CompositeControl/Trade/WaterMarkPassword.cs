/*
 * Lays a half-transparent hint over a PasswordBox in one grid cell and shows it only while the
 * password is empty. The hint is rechecked on every password change and after the Password setter.
 */
using System.Windows;
using System.Windows.Controls;

namespace Privotec.CompositeControl.Trade
{
    /// <summary>
    /// A password box that shows a grey hint while it is empty.
    /// </summary>
    public class WaterMarkPassword : UserControl
    {
        private readonly TextBlock waterMark;

        /// <summary>
        /// The hint starts visible, matching the empty box.
        /// </summary>
        public WaterMarkPassword(string waterMarkText)
        {
            tb_main = new PasswordBox { VerticalContentAlignment = VerticalAlignment.Center };
            waterMark = new TextBlock
            {
                Text = waterMarkText,
                IsHitTestVisible = false,
                Opacity = 0.5,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(4, 0, 0, 0),
            };
            tb_main.PasswordChanged += (s, e) => UpdateWaterMark();
            var grid = new System.Windows.Controls.Grid();
            grid.Children.Add(tb_main);
            // Added after the box, so the hint is drawn on top of it.
            grid.Children.Add(waterMark);
            Content = grid;
        }

        /// <summary>
        /// The password box itself.
        /// </summary>
        public PasswordBox tb_main { get; }

        public string Password
        {
            get => tb_main.Password;
            set
            {
                // Null is stored as an empty password; the hint is rechecked below as well as
                // through PasswordChanged.
                tb_main.Password = value ?? string.Empty;
                UpdateWaterMark();
            }
        }

        public int MaxLength
        {
            get => tb_main.MaxLength;
            set => tb_main.MaxLength = value;
        }

        /// <summary>
        /// The height of the password box.
        /// </summary>
        public double MainHeight
        {
            get => tb_main.Height;
            set => tb_main.Height = value;
        }

        private void UpdateWaterMark()
        {
            // Only the length counts, so a single space already hides the hint.
            waterMark.Visibility = tb_main.Password.Length == 0 ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
