/*
 * Defines add and remove operations and the callback that reports a visual with its operation.
 */
using System.Windows;

namespace GalvoLin.Abstractions
{
    public enum Operations { Add, Remove }

    public delegate void VisualChangedHandler(ModuleDrawingVisual visual, Operations op);
}
