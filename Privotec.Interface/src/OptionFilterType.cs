/*
 * Option list filters, plus a delegate that reports a horizontal scroll position as a double.
 */
namespace Privotec.Interface
{
    public enum OptionFilterType
    {
        All,
        Number,
        CJLQ5,
        CCLQ5,
        ZFQ5,
        DFQ5,
        YHBDLQ5
    }

    public delegate void OptionHorScrollMoved(double value);

}
