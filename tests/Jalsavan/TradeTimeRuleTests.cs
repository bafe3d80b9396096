/*
 * Checks TradeTimeServer against a built variety with sessions 9:00-10:15, 10:30-11:30 and
 * 13:30-15:00, plus 21:00-23:00 when night trading is on, and against the exchanges' fixed daily
 * breaks.
 */
using Flight.Base;
using Jalsavan.Sdk;
using Xunit;

namespace Tests.Jalsavan
{
    /// <summary>
    /// The trading-session rules position pricing and the strategy pages rest on: a variety's
    /// sessions with their grace periods, the close, and the exchanges' daily breaks.
    /// </summary>
    public class TradeTimeRuleTests
    {
        /// <summary>
        /// A fixed date keeps the checks independent of the day the tests run.
        /// </summary>
        private static readonly DateTime Day = new DateTime(2026, 12, 14);

        private static TimeSpan T(int h, int m, int s = 0) => new TimeSpan(h, m, s);

        private static VarietyInfo Variety(bool night)
        {
            var spans = new List<TradeTimeSpan>();
            if (night) spans.Add(new TradeTimeSpan { StartTime = T(21, 0), EndTime = T(23, 0), IsNight = true });
            spans.Add(new TradeTimeSpan { StartTime = T(9, 0), EndTime = T(10, 15) });
            spans.Add(new TradeTimeSpan { StartTime = T(10, 30), EndTime = T(11, 30) });
            spans.Add(new TradeTimeSpan { StartTime = T(13, 30), EndTime = T(15, 0) });
            return new VarietyInfo { Market = Exchange_F.SHFE, Type = "rb", IsNightTrading = night, TradeTimeList = spans };
        }

        [Fact]
        public void SessionsOpenEarlyAtTheFirstStartAndCloseWithGrace()
        {
            var rebar = Variety(true);
            // Trading counts from shortly before the first session: 20:56 is in and 20:54 out, so
            // the early opening lies between four and six minutes before 21:00.
            Assert.True(TradeTimeServer.IsTradingTime(rebar, Day + T(20, 56)));
            Assert.False(TradeTimeServer.IsTradingTime(rebar, Day + T(20, 54)));
            // Eight seconds past the 15:00 end still counts as trading; the 10:15-10:30 gap does
            // not.
            Assert.True(TradeTimeServer.IsTradingTime(rebar, Day + T(15, 0, 8)));
            Assert.False(TradeTimeServer.IsTradingTime(rebar, Day + T(10, 20)));

            Assert.True(TradeTimeServer.IsClosedTime(rebar, Day + T(16, 0)));
            // Within the close's grace, and shortly before the night session, the variety is not
            // closed; without a night session it is closed both late evening and ten minutes
            // before the morning open.
            Assert.False(TradeTimeServer.IsClosedTime(rebar, Day + T(15, 0, 5)));
            Assert.False(TradeTimeServer.IsClosedTime(rebar, Day + T(20, 58)));
            var dayOnly = Variety(false);
            Assert.True(TradeTimeServer.IsClosedTime(dayOnly, Day + T(22, 0)));
            Assert.True(TradeTimeServer.IsClosedTime(dayOnly, Day + T(8, 50)));
        }

        [Fact]
        public void ExchangeBreaksPauseTradingByTheNamesCallersUse()
        {
            Assert.True(TradeTimeServer.IsNoTrading(Exchange_F.CZCE, Day + T(10, 20)));
            Assert.True(TradeTimeServer.IsNoTrading(Exchange_F.SHFE, Day + T(13, 0)));
            Assert.False(TradeTimeServer.IsNoTrading(Exchange_F.SHFE, Day + T(14, 0)));
            // CBOT's break covers noon but not 10:20, the time that falls in CZCE's break.
            Assert.True(TradeTimeServer.IsNoTrading(Exchange_F.CBOT, Day + T(12, 0)));
            Assert.False(TradeTimeServer.IsNoTrading(Exchange_F.CBOT, Day + T(10, 20)));
        }
    }
}
