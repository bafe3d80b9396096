/*
 * Names the grid's four drawing visuals: two column layers, the foreground and the background.
 */
namespace Privotec.Interface
{
    public enum GridVisualNameType
    {
        ActivateColumnDrawingVisual,
        FixedColumnDrawingVisual,
        ForegroundVisual,
        BackgroundVisual
    }
}
