/*
 * Paint grid variants: one base grid and three option grids.
 */
namespace Privotec.Interface
{
    public enum PaintGridType
    {
        SecurityPaintGridBase,
        SecurityPaintGridOptionPage,
        SecurityPaintGridOptionRank,
        SecurityPaintGridOptionWatch
    }
}
