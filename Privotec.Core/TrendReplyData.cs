namespace Privotec.Core
{
    /// <summary>A security's intraday trend, as the trend data providers hand it on.</summary>
    public class TrendReplyData
    {
    }
}
