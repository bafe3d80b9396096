using System.Windows.Controls.Primitives;

namespace Privotec.UI.Controls
{
    /// <summary>
    /// A popup that stays with its window instead of above every window.
    /// </summary>
    public class NonTopmostPopup : Popup
    {
        public static readonly System.Windows.DependencyProperty TopmostProperty = System.Windows.DependencyProperty.Register(
            nameof(Topmost), typeof(bool), typeof(NonTopmostPopup), new System.Windows.PropertyMetadata(false));

        /// <summary>
        /// False keeps the popup in its owner window's z-order.
        /// </summary>
        public bool Topmost
        {
            get => (bool)GetValue(TopmostProperty);
            set => SetValue(TopmostProperty, value);
        }
    }
}
