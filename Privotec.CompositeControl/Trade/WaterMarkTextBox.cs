using System.Windows;
using System.Windows.Controls;

namespace Privotec.CompositeControl.Trade
{
    /// <summary>
    /// A text box that shows a grey hint while it is empty. The hint is given by the constructor
    /// or by SetMarkContent.
    /// </summary>
    public class WaterMarkTextBox : UserControl
    {
        private readonly TextBlock waterMark;

        public WaterMarkTextBox(string waterMarkText = null)
        {
            TxtMain = new TextBoxHotKeyControl { VerticalContentAlignment = VerticalAlignment.Center, BorderThickness = new Thickness(0) };
            waterMark = new TextBlock
            {
                Text = waterMarkText,
                IsHitTestVisible = false,
                Opacity = 0.5,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(4, 0, 0, 0),
            };
            TxtMain.TextChanged += (s, e) => UpdateWaterMark();
            var grid = new System.Windows.Controls.Grid();
            grid.Children.Add(TxtMain);
            grid.Children.Add(waterMark);
            Content = grid;
        }

        /// <summary>
        /// The text box itself.
        /// </summary>
        public TextBoxHotKeyControl TxtMain { get; }

        public string Text
        {
            get => TxtMain.Text;
            set => TxtMain.Text = value ?? string.Empty;
        }

        public int MaxLength
        {
            get => TxtMain.MaxLength;
            set => TxtMain.MaxLength = value;
        }

        public void SetMarkContent(string text)
        {
            waterMark.Text = text;
        }

        public void SetFocus()
        {
            TxtMain.Focus();
        }

        private void UpdateWaterMark()
        {
            waterMark.Visibility = string.IsNullOrEmpty(TxtMain.Text) ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
