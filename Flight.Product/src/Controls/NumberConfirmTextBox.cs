/*
 * Turns the spin text box into one whose committed value changes only after the user confirms it.
 * When focus leaves with edited text and ConfirmWhenTextChanged is set, a PriceModifyConfirmTip
 * popup opens under the box and input stays locked until the tip answers. _lastText holds the last
 * committed text: confirming stores the new text and raises TextChangeConfirmed, while cancelling
 * restores it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Flight.Product.Controls
{
    public class NumberConfirmTextBox : FlightNumberTextBoxSpin
    {
        PriceModifyConfirmTip _priceConfirmTip;
        public bool ConfirmWhenTextChanged { get; set; }
        public event Action<string> TextChangeConfirmed;
        /// <summary>
        /// Last committed text. It starts empty, so any text present at the first focus loss counts
        /// as a change.
        /// </summary>
        string _lastText = "";
        Popup _confirmPopup = new Popup() { AllowsTransparency = true, StaysOpen = true };
        public NumberConfirmTextBox()
        {

            Loaded += NumberConfirmTextBox_Loaded;
            LostKeyboardFocus += NumberConfirmTextBox_LostFocus;
        }

        /// <summary>
        /// The tip hooks this box's SizeChanged and IsVisibleChanged, so resizing or hiding the box
        /// cancels a pending confirmation.
        /// </summary>
        void NumberConfirmTextBox_Loaded(object sender, RoutedEventArgs e)
        {
            _priceConfirmTip = new PriceModifyConfirmTip(this);
            _priceConfirmTip.ModifyConfirmed += PiceConfirmTip_ModifyConfirmed;
            _confirmPopup.Child = _priceConfirmTip;
            _confirmPopup.PlacementTarget = this;
            _confirmPopup.Placement = PlacementMode.Bottom;
        }

        void PiceConfirmTip_ModifyConfirmed(bool modify)
        {
            _confirmPopup.IsOpen = false;
            IsReadOnly = false;
            this.IsEnableUp = true;
            this.IsEnableDown = true;
            // On false the previous text is put back and no event fires. On true the text becomes
            // committed and listeners are notified.
            if (!modify)
                Text = _lastText;
            else
            {
                _lastText = Text;
                TextChangeConfirmed?.Invoke(Text);
            }
        }

        void NumberConfirmTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (_lastText == Text)
                return;

            // With confirmation off, the new text is committed silently and TextChangeConfirmed is
            // not raised.
            if (!ConfirmWhenTextChanged)
            {
                _lastText = Text;
                return;
            }
            _priceConfirmTip.SetPrice(Text);
            _confirmPopup.IsOpen = true;
            // Locks typing and spinning while the popup waits, so the text being confirmed cannot
            // change underneath it.
            IsReadOnly = true;
            this.IsEnableUp = false;
            this.IsEnableDown = false;
        }
    }
}
