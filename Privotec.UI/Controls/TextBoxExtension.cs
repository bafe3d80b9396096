using System.Windows.Controls;

namespace Privotec.UI.Controls
{
    /// <summary>
    /// Theme brushes of a text box, by key (the box follows theme changes).
    /// </summary>
    public static class TextBoxExtension
    {
        public static void SetBackgroundKey(this TextBox textBox, string backgroundKey)
        {
            ControlExtension.SetBackgroundKey(textBox, backgroundKey);
        }
    }
}
