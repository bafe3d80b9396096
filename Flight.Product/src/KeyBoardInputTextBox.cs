/*
 * Text box used to capture a key, carrying an IsConflict flag and a TipMessage. CloseOrOpenTips
 * raises or hides a popup anchored above the box that shows the message, and losing keyboard focus
 * always closes it. Both values are dependency properties, so styles and bindings can read them.
 */
using Privotec.Sdk;
using Privotec.UI;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Flight.Product
{
    public class KeyBoardInputTextBox : TextBox
    {

        public static readonly DependencyProperty IsConflictProperty = DependencyProperty.Register("IsConflict", typeof(bool), typeof(KeyBoardInputTextBox), new PropertyMetadata(false));
        public bool IsConflict
        {
            get { return (bool)GetValue(IsConflictProperty); }
            set { SetValue(IsConflictProperty, value); }
        }
        public static readonly DependencyProperty TipMessageProperty = DependencyProperty.Register("TipMessage", typeof(string), typeof(KeyBoardInputTextBox), new PropertyMetadata(string.Empty));
        public string TipMessage
        {
            get { return (string)GetValue(TipMessageProperty); }
            set { SetValue(TipMessageProperty, value); }
        }
        TextBlock tbTip;
        /// <summary>
        /// With StaysOpen false, the popup also closes when the user clicks outside it.
        /// </summary>
        Popup _popupTip = new Popup()
        {
            AllowsTransparency = true,
            PopupAnimation = PopupAnimation.Slide,
            Placement = PlacementMode.Top,
            StaysOpen = false
        };
        public KeyBoardInputTextBox()
        {
            Focusable = true;
            TextAlignment = TextAlignment.Center;
            // The style is registered as this box's local implicit TextBox style and then applied
            // by resource reference, so the box takes it instead of the default TextBox style.
            var style = ResourcesManager.Current.TradeResources["KeyBoardInputTextBoxStyle"] as Style;
            Resources.Add(typeof(TextBox), style);
            SetResourceReference(FrameworkElement.StyleProperty, typeof(TextBox));
            tbTip = new TextBlock
            {
                FontSize = 12,
            };
            // The tip text block is wrapped in a panel built by PopUpTipslHelper with arguments
            // 160 and 20.
            var panel = PopUpTipslHelper.GetTipPopupChild(tbTip, 160, 20);
            InputMethod.SetIsInputMethodEnabled(this, false);
            _popupTip.Child = panel;
            _popupTip.PlacementTarget = this;
            this.LostKeyboardFocus += KeyBoardInputTextBox_LostKeyboardFocus;
        }
        private void KeyBoardInputTextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            CloseOrOpenTips(false);
        }
        /// <summary>
        /// IsConflict follows isShow on every call. The tip text is copied only when a closed popup
        /// opens, so a TipMessage changed while the popup is open appears only after it closes and
        /// reopens.
        /// </summary>
        public void CloseOrOpenTips(bool isShow)
        {
            IsConflict = isShow;
            if (isShow)
            {
                if (_popupTip.IsOpen == false)
                {
                    tbTip.Text = TipMessage;
                    _popupTip.IsOpen = true;
                }
            }
            else
            {
                _popupTip.IsOpen = false;
            }
        }
    }
}
