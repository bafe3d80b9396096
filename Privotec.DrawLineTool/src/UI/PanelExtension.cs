/*
 * Binds a panel's background to a resource key, and gives DockPanel a helper that sets a child's
 * dock side and adds the child in one call.
 */
using System.Windows.Controls;

namespace Privotec.DrawLineTool.UI
{
    internal static class PanelExtension
    {
        internal static void SetBackgroundKey(this Panel panel, string background_key)
        {
            panel.SetResourceReference(Panel.BackgroundProperty, background_key);
        }
    }

    internal static class DockPanelExtension
    {
        internal static void AddChild(this DockPanel dock_panel, System.Windows.UIElement element, Dock dock)
        {
            // Dock is an attached property stored on the child, and the DockPanel reads it when it
            // arranges its children.
            DockPanel.SetDock(element, dock);
            dock_panel.Children.Add(element);
        }

        internal static void SetBackgroundKey(this DockPanel dock_panel, string background_key)
        {
            dock_panel.SetResourceReference(Panel.BackgroundProperty, background_key);
        }
    }
}
