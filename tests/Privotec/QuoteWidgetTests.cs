using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Privotec.BusinessModule;
using Privotec.Core;
using Tests.FuturePro;
using Tests.Jalsavan;
using Xunit;

namespace Tests.Privotec
{
    /// <summary>
    /// What the quote widgets show, in a window process (through AppService's quote handler and
    /// the data process, from the quote stand-in): a list's rows (QuoteRows) and the keyboard elf's
    /// search (KeyboardElfSearch).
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
        /// snapshot, follow a pushed price, and stop following once stopped.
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

                rows.Stop();
                _dataProcess.QuoteServer.FeedTick(Rebar, new Dictionary<QuoteField, object> { [QuoteFields.latest] = 3650.0 });
                await Task.Delay(300);
                Assert.Equal(3655.0, double.Parse(rows.Rows[1].Latest));
            }
            finally
            {
                rows.Stop();
                _dataProcess.QuoteServer.FeedTick(Rebar, new Dictionary<QuoteField, object> { [QuoteFields.latest] = 3650.0 });
            }
        }

        [Fact]
        public async Task The_keyboard_elf_finds_a_security_by_code_or_name_and_a_blank_key_finds_none()
        {
            var byCode = await KeyboardElfSearch.Search(" rb2605 ");
            var byName = await KeyboardElfSearch.Search("螺纹钢");

            Assert.Equal(("UCFS", "rb2605", "螺纹钢2605"), (byCode.Single().market_str, byCode.Single().code, byCode.Single().name));
            Assert.Equal("rb2605", byName.Single().code);
            Assert.Empty(await KeyboardElfSearch.Search("  "));
        }
    }
}
