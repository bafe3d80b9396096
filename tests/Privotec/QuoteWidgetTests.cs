using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Flight.Quote;
using Jalsavan.Sdk;
using Privotec.BusinessModule;
using Privotec.Core;
using Privotec.Interface;
using Tests.FuturePro;
using Tests.Jalsavan;
using Xunit;

namespace Tests.Privotec
{
    /// <summary>
    /// What the quote widgets show, in a window process (through AppService's quote handler and
    /// the data process, from the quote stand-in): a list's rows (QuoteRows), the keyboard elf's
    /// search (KeyboardElfSearch) and the trade history's deals (LastDealDataFeed).
    /// </summary>
    [Collection(AppServiceStart.Name)]
    public class QuoteWidgetTests
    {
        private static readonly Security Rebar = new Security("UCFS", "rb2605");
        private static readonly Security Soymeal = new Security("UCFD", "m2605");

        private readonly FutureProDataProcessFixture _dataProcess;

        public QuoteWidgetTests(FutureProDataProcessFixture dataProcess)
        {
            _dataProcess = dataProcess;
        }

        /// <summary>
        /// The rows keep the order given (over two markets), take names and prices from the
        /// snapshot and follow a pushed price.
        /// </summary>
        [Fact]
        public async Task A_lists_rows_come_from_the_snapshot_and_follow_the_pushes()
        {
            var rows = new QuoteRows(new[] { QuoteFields.latest });
            var changed = new SemaphoreSlim(0);
            rows.Changed += () => changed.Release();

            await rows.Load(new[] { Soymeal, Rebar });

            Assert.Equal(new[] { "m2605", "rb2605" }, rows.Rows.Select(r => r.Code));
            Assert.Equal(new[] { "豆粕2605", "螺纹钢2605" }, rows.Rows.Select(r => r.Name));
            Assert.Equal(3650.0, double.Parse(rows.Rows[1].Latest));
            try
            {
                bool pushed = false;
                for (int i = 0; i < 50 && !pushed; i++)
                {
                    _dataProcess.QuoteServer.FeedTick(Rebar, new Dictionary<QuoteField, object> { [QuoteFields.latest] = 3655.0 });
                    pushed = await changed.WaitAsync(100) && double.Parse(rows.Rows[1].Latest) == 3655.0;
                }
                Assert.True(pushed);
                Assert.Equal(2986.0, double.Parse(rows.Rows[0].Latest));
            }
            finally
            {
                rows.Stop();
                _dataProcess.QuoteServer.FeedTick(Rebar, new Dictionary<QuoteField, object> { [QuoteFields.latest] = 3650.0 });
            }
        }

        [Fact]
        public async Task The_keyboard_elf_finds_a_security_by_code_and_a_blank_key_finds_none()
        {
            var byCode = await KeyboardElfSearch.Search(" rb2605 ");

            Assert.Equal(("UCFS", "rb2605", "螺纹钢2605"), (byCode.Single().market_str, byCode.Single().code, byCode.Single().name));
            Assert.Empty(await KeyboardElfSearch.Search("  "));
        }

        /// <summary>
        /// The trade history as TradeHistoryWidget loads it ends with the price last fed, then the
        /// deal feed brings each fed price with its volume.
        /// </summary>
        [Fact]
        public async Task The_trade_history_shows_the_latest_deals_then_the_pushed_ones()
        {
            var feed = new LastDealDataFeed { security = Rebar };
            var pushed = new SemaphoreSlim(0);
            TradeHistoryRowData deal = null;
            feed.TradeHistoryRowDataChange += row => { deal = row; pushed.Release(); };
            try
            {
                _dataProcess.QuoteServer.FeedTick(Rebar, new Dictionary<QuoteField, object> { [QuoteFields.latest] = 3651.0 });
                var history = new TradeHistoryReplyData(await DataCenterWrap.RequestTradeHistoryV2(Rebar, DateTime.MinValue, 200, LastDealDataFeed.Fields));
                Assert.Equal(3651.0, LastDealDataFeed.ToRow(history.data.Last()).Latest);

                feed.StartSubLastDealData();
                bool arrived = false;
                for (int i = 0; i < 50 && !arrived; i++)
                {
                    _dataProcess.QuoteServer.FeedTick(Rebar, new Dictionary<QuoteField, object> { [QuoteFields.latest] = 3652.0, [QuoteFields.latest_transaction_volume] = 7.0 });
                    arrived = await pushed.WaitAsync(100);
                }
                Assert.True(arrived);
                Assert.Equal((3652.0, 7.0), (deal.Latest, deal.LatestTransactionVolume));
            }
            finally
            {
                feed.StopSubLastDealData();
                _dataProcess.QuoteServer.FeedTick(Rebar, new Dictionary<QuoteField, object> { [QuoteFields.latest] = 3650.0 });
            }
        }
    }
}
