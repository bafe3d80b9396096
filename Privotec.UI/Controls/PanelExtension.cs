using System.Windows;
using System.Windows.Controls;

namespace Privotec.UI.Controls
{
    /// <summary>
    /// Building panels in code: a themed background, children added in one call.
    /// </summary>
    public static class PanelExtension
    {
        /// <summary>
        /// Register is passed Panel.BackgroundProperty as the property this key feeds.
        /// </summary>
        public static readonly DependencyProperty BackgroundKeyProperty = ResourceKeyProperty.Register("BackgroundKey", typeof(PanelExtension), Panel.BackgroundProperty);

        /// <summary>
        /// Returns the same panel, so the call chains onto a constructor.
        /// </summary>
        public static T SetBackgroundKey<T>(this T panel, string backgroundKey) where T : Panel
        {
            panel.SetValue(BackgroundKeyProperty, backgroundKey);
            return panel;
        }

        public static void AddChild(this Panel panel, UIElement element)
        {
            panel.Children.Add(element);
        }

        /// <summary>
        /// Adds exactly as AddChild does.
        /// </summary>
        public static void AddChildFLight(this Panel panel, UIElement element)
        {
            panel.Children.Add(element);
        }
    }
}
