namespace Privotec.CompositeControl
{
    /// <summary>
    /// The views a quotation bar button switches to. Names that callers spell otherwise stand for
    /// the same view.
    /// </summary>
    public enum QuotationBarCommand
    {
        QUOTATION,
        TREND,
        CANDLE,
        Tick,
        F10,
        MUTILPERIOD,
        Period,
        Option,
        trend = TREND,
        TrendLine = TREND,
        TimeSharing = TREND,
        分时 = TREND,
        CandleLine = CANDLE,
        DayLine = CANDLE,
        AutoPeriod = CANDLE,
        K线 = CANDLE,
        TickLine = Tick,
        RealTickCommand = Tick,
        Multi_Period = MUTILPERIOD,
        多周期图 = MUTILPERIOD,
    }
}
