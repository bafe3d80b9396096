using System.Windows.Controls;

namespace Privotec.UI.Controls
{
    /// <summary>
    /// An expander of the settings lists, coloured from the theme.
    /// </summary>
    public class RedPointExpander : Expander
    {
        public RedPointExpander()
        {
            SetResourceReference(ForegroundProperty, BrushKeys.C1);
        }
    }
}
