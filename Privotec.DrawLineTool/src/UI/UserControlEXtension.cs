/*
 * Binds a UserControl's background to a resource key through a dynamic resource reference.
 */
using System.Windows.Controls;

namespace Privotec.DrawLineTool.UI
{
    internal static class UserControlExtension
    {
        internal static void SetBackgroundKey(this UserControl user_control, string background_key)
        {
            user_control.SetResourceReference(Control.BackgroundProperty, background_key);
        }
    }
}
