namespace Privotec.Core
{
    /// <summary>A security's candles, as the candle data providers cache them.</summary>
    public class CandleReplyDataV2
    {
    }
}
