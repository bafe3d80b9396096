using System.Windows.Controls;

namespace ICSharpCode.AvalonEdit.Editing
{
    /// <summary>
    /// Stand-in for AvalonEdit's editing area: the control that holds the caret and takes the
    /// keyboard while a text editor is focused.
    /// </summary>
    public class TextArea : Control
    {
        public TextArea()
        {
            Focusable = true;
        }
    }
}
