/*
 * Watermark input that places a hint Label and a KeyBoardInputTextBox in the same single grid
 * cell, with the text box added last. While the text is empty, the box is drawn at half opacity
 * and the hint shows through. Any text makes the box opaque and hides the hint. Text forwards to
 * the inner box, so setting it from code runs the same TextChanged switch.
 */
using Privotec.UI;
using Privotec.UI.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Flight.Product
{
    /// <summary>
    /// 水印TextBox
    /// </summary>
    public class KeyBoardWaterMarkTextBox : UserControl
    {
        Grid _root;
        ColumnDefinition _column;
        RowDefinition _row;
        public KeyBoardInputTextBox KeyBoardInputTextBox;
        public Label _tbAssist;
        /// <summary>
        /// Opacity of the text box while empty, set to 0.5 in the constructor.
        /// </summary>
        double _opacity;

        public string Text
        {
            get
            {
                return this.KeyBoardInputTextBox.Text;
            }
            set
            {
                this.KeyBoardInputTextBox.Text = value;
            }
        }

        public void SetFocus()
        {
            this.KeyBoardInputTextBox.Focus();
        }
        public KeyBoardWaterMarkTextBox()
        {
            _root = new Grid();
            _column = new ColumnDefinition();
            _row = new RowDefinition();
            this.KeyBoardInputTextBox = new KeyBoardInputTextBox() { VerticalContentAlignment = VerticalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
            _tbAssist = new Label { VerticalAlignment = VerticalAlignment.Center, VerticalContentAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 0, 0) };
            _opacity = 0.5;

            this.KeyBoardInputTextBox.SetBorderBrushKey(BrushKeys.L2);

            _root.ColumnDefinitions.Add(_column);
            _root.RowDefinitions.Add(_row);
            _root.AddElement(_tbAssist, 0, 0, 1, 1);
            _tbAssist.SetFontSizeKey(FontKeys.Small);
            _tbAssist.HorizontalAlignment = HorizontalAlignment.Left;
            // The hint neither takes input nor receives hits, so clicks in the shared cell reach
            // the text box.
            _tbAssist.IsEnabled = false;
            _tbAssist.IsHitTestVisible = false;
            _root.AddElement(this.KeyBoardInputTextBox, 0, 0, 1, 1);
            // The box starts empty and TextChanged has not fired yet, so the empty-state opacity
            // is set here.
            this.KeyBoardInputTextBox.Opacity = _opacity;
            _tbAssist.IsHitTestVisible = false;
            _tbAssist.SetForegroundKey(BrushKeys.C2);
            this.KeyBoardInputTextBox.TextChanged += KeyBoardInputTextBox_TextChanged;
            this.Content = _root;
        }

        private void KeyBoardInputTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // For example, clearing "F5" to "" drops the box to 0.5 opacity and shows the hint
            // again. Hidden rather than Collapsed keeps the label's layout space.
            if (string.IsNullOrEmpty(this.KeyBoardInputTextBox.Text))
            {
                this.KeyBoardInputTextBox.Opacity = _opacity;
                _tbAssist.Visibility = Visibility.Visible;
            }
            else
            {
                this.KeyBoardInputTextBox.Opacity = 1;
                _tbAssist.Visibility = Visibility.Hidden;
            }

        }
        /// <summary>
        /// Sets the hint shown while the box is empty, such as "请输入键值".
        /// </summary>
        public void SetMarkContent(string value)
        {
            _tbAssist.Content = value;
        }


    }
}
