using System.Windows;

namespace Privotec.Sdk.ModuleModel
{
    public static class LayoutWindowExtension
    {
        /// <summary>
        /// The layout window the element is shown in; the primary window when it is in none.
        /// </summary>
        public static LayoutWindow GetOwnerWindow(this DependencyObject element)
        {
            return (element == null ? null : Window.GetWindow(element) as LayoutWindow) ?? LayoutWindowManager.PrimaryWindow;
        }
    }
}
