/*
 * Window setting keys; WindowWidth and WindowHeight are aliases of Width and Height.
 */
namespace Jalsavan.Sdk
{
    public enum DiyArbitrageWinConfigType
    {
        Width,
        Height,
        ColumnWidthStar,
        WindowWidth = Width, WindowHeight = Height, // Flight.Product's trade control
    }
}
