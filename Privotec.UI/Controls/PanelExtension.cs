using System.Windows;
using System.Windows.Controls;

namespace Privotec.UI.Controls
{
    /// <summary>
    /// Building panels in code: a themed background, children added in one call.
    /// </summary>
    public static class PanelExtension
    {
        public static readonly DependencyProperty BackgroundKeyProperty = ResourceKeyProperty.Register("BackgroundKey", typeof(PanelExtension), Panel.BackgroundProperty);

        public static void SetBackgroundKey(this Panel panel, string backgroundKey)
        {
            panel.SetValue(BackgroundKeyProperty, backgroundKey);
        }

        public static void AddChild(this Panel panel, UIElement element)
        {
            panel.Children.Add(element);
        }

        public static void AddChildFLight(this Panel panel, UIElement element)
        {
            panel.Children.Add(element);
        }
    }
}
