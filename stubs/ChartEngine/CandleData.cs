// Stand-in part of the chart engine: a chart's bars and its axes. The bars are the quote service's
// answer to a kline request (DataCenterWrap.RequestCandleV2) for the chart's security and period;
// the time axis lays them out left to right from the plot area's left edge, one stick and interval
// each, and the price axis (Drawing.Abstraction's NumericAxis, flipped when the chart settings say
// KLineAxisOverTurn) maps the bars' range onto the plot area's height.
using Drawing.Abstraction.Interface;
using Flight.Base;
using Jalsavan.Sdk;
using Privotec.Core;

namespace ChartEngine
{
    public class CandleData : IOuterDataProvider, ICandleOuterDataProvider, IXAxisHandler
    {
        /// <summary>The bars asked for, back from the latest.</summary>
        private const int BarCount = 200;

        private static readonly QuoteField[] BarFields = { QuoteFields.open, QuoteFields.high, QuoteFields.low, QuoteFields.latest };

        private readonly IPlotArea _plotArea;
        private readonly CandleLineDataSet _bars = new CandleLineDataSet();
        private readonly NumericAxis _yAxis = new NumericAxis();
        private SortedDictionary<DateTime, Dictionary<Field, FieldValue>> _cache = new SortedDictionary<DateTime, Dictionary<Field, FieldValue>>();

        public CandleData(IPlotArea plotArea)
        {
            _plotArea = plotArea;
        }

        /// <summary>Asks the quote service for the bars of a security and period and keeps its answer.</summary>
        public async Task LoadAsync(Security security, Period period)
        {
            KlinePeriod = period;
            var responses = await DataCenterWrap.RequestCandleV2(security, period, BarCount, "0", BarFields, new RightArgs());
            var cache = new SortedDictionary<DateTime, Dictionary<Field, FieldValue>>();
            foreach (var record in responses.Where(r => !r.IsBad).SelectMany(r => r.Records))
            {
                if (BarFields.All(f => record[f] != null))
                {
                    cache[record.Time] = BarFields.ToDictionary(f => (Field)f, f => new FieldValue(Convert.ToDouble(record[f])));
                }
            }
            _cache = cache;
            _bars.Clear();
            foreach (var bar in cache)
            {
                _bars.points.Add(new CandlePoint(bar.Key, Price(bar.Value, QuoteFields.high), Price(bar.Value, QuoteFields.low), Price(bar.Value, QuoteFields.open), Price(bar.Value, QuoteFields.latest)));
            }
            double pad = (_bars.highest - _bars.lowest) * 0.05;
            minPrice = _bars.is_empty ? 0 : _bars.lowest - pad;
            maxPrice = _bars.is_empty ? 1 : _bars.highest + pad;
            _yAxis.SetSingleRange(minPrice, maxPrice);
            _yAxis.NeedOverTurn = AppService.ConfigAccessor?.Get<ChartShowConfig>(null)?.KLineAxisOverTurn ?? false;
        }

        private static double Price(Dictionary<Field, FieldValue> bar, QuoteField field) => bar[field].ValueAsDouble();

        public ITrendOuterDataProvider TrendDataCollection { get; set; }

        public ICandleOuterDataProvider CandleDataCollection { get => this; set { } }

        public ITickOuterDataProvider TickDataCollection { get; set; }

        public IIndicatorOuterDataProvider IndicatorCollection { get; set; }

        public IBaseOuterDataProvider CurDataCollection => this;

        public bool IsTrend => false;

        public bool IsCandle => true;

        public bool IsTick => false;

        public IXAxisHandler XAxisDataHandler => this;

        public NumericAxis GetYAxis() => _yAxis;

        public double AddCrossLineToCenter(double MouseX) => FixPointToKLineCenter(MouseX);

        public string ConvertXSliderFormmat(DateTime date) => date.ToString("yyyy-MM-dd HH:mm");

        public bool IsUseCacheMode => false;

        public Dictionary<QuoteField, object> GetComponentExtFieldData() => new Dictionary<QuoteField, object>();

        public CandleLineDataSet GetCandleSeriesData() => _bars;

        public double minPrice { get; set; }

        public double maxPrice { get; set; }

        public Period KlinePeriod { get; set; } = Periods.day;

        public RightArgs GetRightArgs() => new RightArgs();

        /// <summary>The decimals of the bars' prices (at most four).</summary>
        public string GetDigit()
        {
            var digits = _bars.points.SelectMany(p => new[] { p.open, p.high, p.low, p.close })
                .Select(price => Enumerable.Range(0, 5).First(d => d == 4 || Math.Abs(price * Math.Pow(10, d) - Math.Round(price * Math.Pow(10, d))) < 1e-6));
            return digits.DefaultIfEmpty(0).Max().ToString();
        }

        public double FixPointToKLineCenter(double mouseX) => GetMouseXByIndex(GetIndexByMouseX(mouseX));

        public Dictionary<DateTime, Dictionary<Field, FieldValue>> GetPartialCacheData(int MoreCount = 0) => _cache.ToDictionary(b => b.Key, b => b.Value);

        public double GetOpenPriceByDateTime(DateTime dateTime) => _cache.TryGetValue(dateTime, out var bar) ? Price(bar, QuoteFields.open) : double.NaN;

        public SortedDictionary<DateTime, Dictionary<Field, FieldValue>> GetAllCandleCacheData() => _cache;

        public SortedDictionary<DateTime, Dictionary<Field, FieldValue>> GetAllCandleCacheData(int moreCount, out int beginIndex, out int endIndex)
        {
            beginIndex = 0;
            endIndex = _cache.Count - 1;
            return _cache;
        }

        public double stickInterval => _bars.stickInterval;

        public double stickWidth => _bars.stickWidth;

        public double LeftDefaultMargin
        {
            get => _bars.leftDefaultMargin;
            set => _bars.leftDefaultMargin = value;
        }

        public TradeTimeSpanCollection TradeTimeSpans { get; set; }

        public Drawing.Abstraction.Interface.KLineType KLineType { get; set; }

        public int MaxVisiableCount() => (int)(_plotArea.PlotAreaWidth / (stickWidth + stickInterval));

        public int GetXAxisCount() => _bars.points.Count;

        public int GetScalesCount() => _bars.points.Count;

        public double GetMouseXByIndex(int index) => _plotArea.GetPlotArea().Left + LeftDefaultMargin + index * (stickWidth + stickInterval) + stickWidth / 2;

        public int GetIndexByMouseX(double mouseX) => (int)Math.Round((mouseX - _plotArea.GetPlotArea().Left - LeftDefaultMargin - stickWidth / 2) / (stickWidth + stickInterval));

        /// <summary>The time of a bar; an index past either end gives the first or the last bar's.</summary>
        public DateTime GetDatetimeByIndex(int index) => _bars.is_empty ? DateTime.MinValue : _bars.points[Math.Max(0, Math.Min(index, _bars.points.Count - 1))].date_time;

        public int GetIndexByDatetime(DateTime dateTime) => _bars.points.FindIndex(p => p.date_time == dateTime);

        public DateTime GetDatetimeByMouseX(double mouseX) => GetDatetimeByIndex(GetIndexByMouseX(mouseX));

        public double GetMouseXByDatetime(DateTime dateTime) => GetMouseXByIndex(GetIndexByDatetime(dateTime));

        public bool GetMouseYbyYValue(double YValue, out double mouseY)
        {
            var plot = _plotArea.GetPlotArea();
            mouseY = plot.Bottom - _yAxis.ConvertValueToRatio(YValue) * plot.Height;
            return mouseY >= plot.Top && mouseY <= plot.Bottom;
        }

        public double GetYValueByMouseY(double mouseY)
        {
            var plot = _plotArea.GetPlotArea();
            return _yAxis.ConvertRatioToPrice((plot.Bottom - mouseY) / plot.Height);
        }

        public int GetFirstBigerTimeIndex(DateTime dateTime, bool isCanEqual) =>
            _bars.points.FindIndex(p => p.date_time > dateTime || (isCanEqual && p.date_time == dateTime));

        public int GetPreTradeDateIndex(DateTime dateTime) => _bars.points.FindLastIndex(p => p.date_time.Date < dateTime.Date);

        public DateTime GetPreTradeDateTime(DateTime dateTime) => GetDatetimeByIndex(GetPreTradeDateIndex(dateTime));

        public int GetFuturesSameDataEnd(DateTime dateTime) => GetSameDateEnd(dateTime);

        public int GetSameDateEnd(DateTime date_time) => _bars.points.FindLastIndex(p => p.date_time.Date == date_time.Date);
    }
}
