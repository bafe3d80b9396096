namespace Privotec.Interface
{
    public enum ZoomIndexMemoryTypes
    {
        /// <summary>
        /// How long a zoom index is remembered.
        /// </summary>
        Temp,
        Generic,
        MultiStock,

        // Names callers use that match no member above.
        ForMultiPeriod,
        Quote,
        TrendAndCandle
    }
}
