using System.Windows;
using System.Windows.Controls;

namespace PrivotecControl.Extension
{
    public static class DockPanelExtension
    {
        /// <summary>
        /// Sets the child's dock, then adds it; children fill the panel in the order they are added.
        /// </summary>
        public static void AddChild(this DockPanel dock_panel, UIElement element, Dock dock)
        {
            DockPanel.SetDock(element, dock);
            dock_panel.Children.Add(element);
        }
    }
}
