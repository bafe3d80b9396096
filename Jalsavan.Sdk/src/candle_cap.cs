using Privotec.Api.Quotes;

namespace Jalsavan.Sdk
{
    /// <summary>
    /// The candles' reference price, as Product.IntelligenceTrade's start names it: "pre_settle" measures rise and fall
    /// against the previous settlement, "pre_close" against the previous close. Setting it sets the
    /// mode the quote screens read (Privotec.Api.Quotes.RiseType), as the data process does from
    /// the same setting.
    /// </summary>
    public static class candle_cap
    {
        private static string _showRiseType = "pre_settle";

        public static string show_rise_type
        {
            get => _showRiseType;
            set
            {
                _showRiseType = value;
                RiseType.ShowRiseType = value == "pre_close" ? RiseType.RiseFallModeType.Closing : RiseType.RiseFallModeType.Settlement;
            }
        }
    }
}
