/*
 * Groups the trend, candle, tick and indicator providers behind one object with a settable slot
 * for each, plus a read-only current collection and three read-only kind flags.
 */
namespace Privotec.Interface.DataProvider
{
    public interface IOuterDataProvider
    {
        ITrendOuterDataProvider TrendDataCollection
        {
            get;
            set;
        }

        ICandleOuterDataProvider CandleDataCollection
        {
            get;
            set;
        }

        ITickOuterDataProvider TickDataCollection
        {
            get;
            set;
        }

        IIndicatorOuterDataProvider IndicatorCollection
        {
            get;
            set;
        }

        /// <summary>
        /// Typed as the base interface, which the trend, candle and tick provider interfaces
        /// extend; IIndicatorOuterDataProvider does not extend it.
        /// </summary>
        IBaseOuterDataProvider CurDataCollection
        {
            get;
        }

        bool IsTrend
        {
            get;
        }

        bool IsCandle
        {
            get;
        }

        bool IsTick
        {
            get;
        }
    }
}
