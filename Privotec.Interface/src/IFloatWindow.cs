/*
 * Holds a parent grid, a crosshair mask canvas and a layout window for a floating window.
 */
using System.Windows;
using System.Windows.Controls;

namespace Privotec.Interface
{
    public interface IFloatWindow
    {
        Grid ParentGrid { get; set; }

        Canvas CrossLineMaskCanvas { get; set; }

        Window LayoutWindow { get; set; }
    }
}
