/*
 * Gates edits of a numeric spin box behind a confirmation tip. Gaining focus records the text. On
 * focus loss, a changed text is either accepted at once or, when ConfirmWhenTextChanged is set,
 * the box is disabled and a popup tip shows the new value. The tip's answer then either restores
 * the recorded text or accepts it and raises TextChangeConfirmed.
 */
using Privotec.CompositeControl;
using Privotec.UI;
using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Privotec.UI.Controls;

namespace Flight.Product.Controls
{
    public class FlightDoubleOnlyConfirmTextBox : FlightDoubleOnlyTextBoxSpin
    {
        /// <summary>
        /// Last accepted text: the baseline that focus loss compares against and the value put back
        /// when the tip rejects a change.
        /// </summary>
        private string _lastText;
        private Popup _confirmPopup;
        private PriceModifyConfirmTip _priceConfirmTip;

        /// <summary>
        /// 通过内容发生变化确认
        /// </summary>
        public bool ConfirmWhenTextChanged { get; set; }

        public event Action<string> TextChangeConfirmed;

        public FlightDoubleOnlyConfirmTextBox()
        {
            _lastText = "";

            // StaysOpen keeps the tip visible until it reports an answer, instead of closing it on
            // an outside click.
            _confirmPopup = new Popup
            {
                AllowsTransparency = true,
                StaysOpen = true,
                Focusable = true,
            };
            this.Loaded += DoubleOnlyConfirmTextBox_Loaded;
            this.LostKeyboardFocus += NumberConfirmTextBox_LostFocus;
            this.GotKeyboardFocus += NumberConfirmTextBox_GotFocus;
        }

        private void NumberConfirmTextBox_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            _lastText = this.Text;
        }

        private void DoubleOnlyConfirmTextBox_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // The tip, its handler and the popup placement are only set up here at Loaded, so a
            // confirmation can only be shown after this has run.
            _priceConfirmTip = new PriceModifyConfirmTip(this, "");
            _priceConfirmTip.ModifyConfirmed += PiceConfirmTip_ModifyConfirmed;
            _confirmPopup.Child = _priceConfirmTip;
            _confirmPopup.PlacementTarget = this;
            _confirmPopup.Placement = PlacementMode.Bottom;
        }

        private void PiceConfirmTip_ModifyConfirmed(bool modify)
        {
            _confirmPopup.IsOpen = false;
            IsEnabled = true;
            if (!modify)
            {
                this.Text = _lastText;
            }
            else
            {
                //确认了上一次的Text
                this._lastText = this.Text;
                TextChangeConfirmed?.Invoke(this.Text);
            }
        }

        private void NumberConfirmTextBox_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            if (_lastText == this.Text)
                return;

            if (!ConfirmWhenTextChanged)
            {
                _lastText = this.Text;
                return;
            }

            // The box stays disabled while the tip is open and is re-enabled in
            // PiceConfirmTip_ModifyConfirmed, so the value cannot change again before an answer.
            IsEnabled = false;
            _priceConfirmTip.SetPrice(this.Text);
            _confirmPopup.IsOpen = true;
        }
    }
}
