using System.Windows;
using System.Windows.Controls;

namespace Privotec.CompositeControl.Trade
{
    /// <summary>
<<<<<<< HEAD
    /// A text box that shows a grey hint while it is empty. The hint is given by the constructor
    /// or by SetMarkContent.
=======
    /// A text box that shows a grey hint while it is empty. The hint given to the constructor is a
    /// resource key when the resources hold a string under it, else the text itself.
>>>>>>> cc
    /// </summary>
    public class WaterMarkTextBox : UserControl
    {
        private readonly TextBlock waterMark;

<<<<<<< HEAD
        public WaterMarkTextBox(string waterMarkText = null)
=======
        public WaterMarkTextBox(string waterMarkKey = null)
>>>>>>> cc
        {
            TxtMain = new TextBoxHotKeyControl { VerticalContentAlignment = VerticalAlignment.Center, BorderThickness = new Thickness(0) };
            waterMark = new TextBlock
            {
<<<<<<< HEAD
                Text = waterMarkText,
=======
>>>>>>> cc
                IsHitTestVisible = false,
                Opacity = 0.5,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(4, 0, 0, 0),
            };
<<<<<<< HEAD
=======
            if (waterMarkKey != null)
            {
                waterMark.Text = TryFindResource(waterMarkKey) as string ?? waterMarkKey;
            }
>>>>>>> cc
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
<<<<<<< HEAD
=======
            TxtMain.CaretIndex = TxtMain.Text.Length;
>>>>>>> cc
        }

        private void UpdateWaterMark()
        {
<<<<<<< HEAD
            waterMark.Visibility = string.IsNullOrEmpty(TxtMain.Text) ? Visibility.Visible : Visibility.Collapsed;
=======
            waterMark.Visibility = TxtMain.Text.Length == 0 ? Visibility.Visible : Visibility.Collapsed;
>>>>>>> cc
        }
    }
}
