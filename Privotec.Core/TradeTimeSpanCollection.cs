namespace Privotec.Core
{
    /// <summary>
    /// A market's trading sessions of one trade day, in ascending order (a night session comes
    /// first, dated on the evening before).
    /// </summary>
    public class TradeTimeSpanCollection : List<TradeTimeSpan>
    {
    }
}
