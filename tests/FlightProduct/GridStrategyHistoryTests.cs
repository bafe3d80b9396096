/*
 * Feeds HistoryQuote a reply of four ticks around a 30-minute window. Only the two ticks lying
 * exactly on the window's ends are kept, start then end. Price and volume are read from each
 * record's latest and latest_transaction_volume fields. A null reply, or a reply wrapping null,
 * adds nothing.
 */
using System;
using System.Collections.Generic;
using Flight.Product.CustomControls.Strategy;
using Privotec.Core;
using Privotec.Core.Protocols;
using Xunit;

namespace Tests.FlightProduct
{
    /// <summary>
    /// The grid strategy's back-test ticks (HistoryQuote): a quote server's trade history is kept
    /// only inside the strategy's time window, ends included, with price and volume read per tick.
    /// </summary>
    public class GridStrategyHistoryTests
    {
        /// <summary>
        /// Each record carries only the two fields the history reads, keyed by the quote field
        /// constants.
        /// </summary>
        private static DataRecord Tick(DateTime time, double price, double volume) => new DataRecord
        {
            Time = time,
            Values = new Dictionary<Field, object> { [QuoteFields.latest] = price, [QuoteFields.latest_transaction_volume] = volume },
        };

        [Fact]
        public void KeepsOnlyTheTicksInsideTheWindowEndsIncluded()
        {
            var start = new DateTime(2026, 12, 11, 9, 0, 0);
            var end = start.AddMinutes(30);
            var history = new HistoryQuote(start, end);
            // One tick lies a second outside each end, so both bounds are checked as inclusive.
            // start and end stay; start minus 1 s and end plus 1 s are dropped.
            var reply = new DataResponseV2
            {
                Records = new List<DataRecord>
                {
                    Tick(end.AddSeconds(1), 3503, 4),
                    Tick(start, 3500, 2),
                    Tick(start.AddSeconds(-1), 3499, 9),
                    Tick(end, 3502, 5),
                },
            };

            history.HandleHistoryData(new TradeHistoryReplyData(reply));

            Assert.Equal(new[] { start, end }, history.HistoryQuoteList.ConvertAll(t => t.DateTime));
            Assert.Equal(3500, history.HistoryQuoteList[0].LastPrice);
            Assert.Equal(5, history.HistoryQuoteList[1].LastVolume);
        }

        [Fact]
        public void ABadReplyAddsNothing()
        {
            // With the widest possible window no tick could be filtered out. An empty list
            // therefore shows that both bad replies were skipped.
            var history = new HistoryQuote(DateTime.MinValue, DateTime.MaxValue);
            history.HandleHistoryData(null);
            history.HandleHistoryData(new TradeHistoryReplyData(null));
            Assert.Empty(history.HistoryQuoteList);
        }
    }
}
