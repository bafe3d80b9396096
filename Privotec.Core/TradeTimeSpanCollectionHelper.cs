using System.Globalization;

namespace Privotec.Core
{
    /// <summary>Builds a market's trade sessions from the session text of the quote server.</summary>
    public static class TradeTimeSpanCollectionHelper
    {
        /// <summary>
        /// The sessions in <paramref name="session"/>: comma-separated times (yyyyMMddHHmm) taken
        /// in pairs of start and stop, moved by <paramref name="arg"/> into the zone they are
        /// shown in. Text that holds no whole pair gives null; a token that is no such time is
        /// skipped.
        /// </summary>
        public static TradeTimeSpanCollection GetTradeTime(Market market, string session, ConvertTimeArg arg)
        {
            if (string.IsNullOrWhiteSpace(session))
                return null;
            var times = new List<DateTime>();
            foreach (string token in session.Split(','))
            {
                if (DateTime.TryParseExact(token.Trim(), "yyyyMMddHHmm", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime time))
                    times.Add(arg == null ? time : arg.Convert(time));
            }

            var spans = new TradeTimeSpanCollection();
            for (int i = 0; i + 1 < times.Count; i += 2)
                spans.Add(new TradeTimeSpan(times[i], times[i + 1]));
            return spans.Count == 0 ? null : spans;
        }
    }
}
