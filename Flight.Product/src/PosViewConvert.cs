using Flight.Base;

namespace Flight.Product
{
    /// <summary>
    /// Reads the side back from a position grid's "多空" cell, which shows the side's description
    /// ("多" or "空").
    /// </summary>
    public static class PosViewConvert
    {
        public static PosSide GetPosSide(string text)
        {
            return text == PosSide.Short.GetEnumDescription() ? PosSide.Short : PosSide.Long;
        }
    }
}
