/*
 * Exposes a WPF DockPanel that the implementing control owns.
 */
using System.Windows.Controls;

namespace Privotec.Sdk
{
    public interface ISecurityHeaderDockPanel
    {
        DockPanel HeaderBottomPanel { get; }
    }
}
