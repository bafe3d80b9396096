/*
 * Supports diy widgets. A delegate fetches container info (container and page hash codes and a
 * group name). Further interfaces hold menu items, a security grid's width, watch list types and
 * grid type, and a diy flag.
 */
using System.Windows;

namespace Privotec.Interface
{
    public delegate IDiyContainerGettable GetDiyWidgetDelegate();

    public interface IDiyContainerGettable
    {
        int DiyContainerHashCode { get; }
        int DiyPageHashCode { get; }
        string Group { get; }
    }

    public interface IDiyMenuItemSettable
    {
        System.Collections.Generic.List<DiyMenuItem> MenuItems { get; set; }
    }

    public interface IDiySecurityGridListType
    {
        double TransformWidth { get; set; }

        System.Collections.Generic.List<WatchListType> WatchListTypes { get; set; }

        DiySecurityGridListType SecurityGridListType { get; set; }
    }

    public interface IDiyWidget
    {
        bool IsDiyWidget { get; set; }
    }
}
