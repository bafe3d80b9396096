using System.Windows.Input;

namespace Privotec.CompositeControl
{
    /// <summary>
    /// Key tests of the input boxes.
    /// </summary>
    public static class KeyExtension
    {
        /// <summary>
        /// True for the number pad's digit keys.
        /// </summary>
        public static bool IsNumPad(this Key key) => key >= Key.NumPad0 && key <= Key.NumPad9;
    }
}
