/*
 * Mouse hit targets in a grid, with explicit values 0 to 3.
 */
namespace Privotec.Interface
{
    public enum MouseSelectedType
    {
        None = 0,
        ColumnHeader = 1,
        ColumnSplitter = 2,
        Row = 3
    }
}
