using System.Windows.Controls;

namespace PrivotecControl.Extension
{
    public static class PanelExtension
    {
        public static void SetBackgroundKey(this Panel panel, string background_key)
        {
            // A resource reference follows the key, so the background changes when the theme's
            // brush changes.
            panel.SetResourceReference(Panel.BackgroundProperty, background_key);
        }
    }
}
