/*
 * Names the grid region a mouse selection hits, or None.
 */
namespace Privotec.Interface.PaintGridInterface;

public enum MouseSelectedType
{
    None,
    ColumnHeader,
    ColumnSplitter,
    Row
}
