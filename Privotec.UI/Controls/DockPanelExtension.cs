using System.Windows;
using System.Windows.Controls;

namespace Privotec.UI.Controls
{
    /// <summary>
    /// Adds a child to a dock panel docked on one side (a child added without a Dock docks Left).
    /// </summary>
    public static class DockPanelExtension
    {
        public static void AddChild(this DockPanel dockPanel, UIElement element, Dock dock)
        {
            DockPanel.SetDock(element, dock);
            dockPanel.Children.Add(element);
        }

        public static void AddChildFLight(this DockPanel dockPanel, UIElement element, Dock dock)
        {
            dockPanel.AddChild(element, dock);
        }
    }
}
