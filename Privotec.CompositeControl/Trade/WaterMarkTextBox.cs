using System.Windows;
using System.Windows.Controls;

namespace Privotec.CompositeControl.Trade
{
    /// <summary>
    /// A text box that shows a grey hint while it is empty. The hint given to the constructor is a
    /// resource key when the resources hold a string under it, else the text itself.
    /// </summary>
    public class WaterMarkTextBox : UserControl
    {
        private readonly TextBlock waterMark;

        public WaterMarkTextBox(string waterMarkKey = null)
        {
            TxtMain = new TextBoxHotKeyControl { VerticalContentAlignment = VerticalAlignment.Center, BorderThickness = new Thickness(0) };
            waterMark = new TextBlock
            {
                IsHitTestVisible = false,
                Opacity = 0.5,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(4, 0, 0, 0),
            };
            if (waterMarkKey != null)
            {
                waterMark.Text = TryFindResource(waterMarkKey) as string ?? waterMarkKey;
            }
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
            TxtMain.CaretIndex = TxtMain.Text.Length;
        }

        private void UpdateWaterMark()
        {
            waterMark.Visibility = TxtMain.Text.Length == 0 ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
