/*
 * Paint grid visual layers, declared from Background through FixedData and ActiveData to
 * Foreground.
 */
namespace Privotec.Interface
{
    public enum PaintGridVisualType
    {
        Background,
        FixedData,
        ActiveData,
        Foreground
    }
}
