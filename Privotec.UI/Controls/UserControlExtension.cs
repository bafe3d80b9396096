using System.Windows.Controls;

namespace Privotec.UI.Controls
{
    /// <summary>
    /// Theme brushes of a user control, by key.
    /// </summary>
    public static class UserControlExtension
    {
        public static void SetBackgroundKey(this UserControl userControl, string backgroundKey)
        {
            ControlExtension.SetBackgroundKey(userControl, backgroundKey);
        }
    }
}
