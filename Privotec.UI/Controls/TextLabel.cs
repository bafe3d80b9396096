using System.Windows.Controls;

namespace Privotec.UI.Controls
{
    /// <summary>
    /// A label for a line of text (a time, a count) in the theme's text colour.
    /// </summary>
    public class TextLabel : Label
    {
        public TextLabel()
        {
            SetResourceReference(ForegroundProperty, BrushKeys.C2);
        }

        public string Text
        {
            get { return Content as string; }
            set { Content = value; }
        }
    }
}
