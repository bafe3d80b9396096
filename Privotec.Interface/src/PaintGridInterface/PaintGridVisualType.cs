/*
 * Names the grid's drawing layers, from background to foreground.
 */
namespace Privotec.Interface.PaintGridInterface;

public enum PaintGridVisualType
{
    Background,
    FixedData,
    ActiveData,
    Foreground
}
