using System.Diagnostics;
using System.IO;
using Jalsavan.Sdk;
using Privotec.Core;
using Xunit;

namespace Tests.Jalsavan
{
    /// <summary>
    /// The code table in data\code\code.db (SQLite): downloaded whole the first time, then kept up
    /// to date by the changes the quote server's code-update push announces.
    /// </summary>
    [Collection("Jalsavan web")]
    public class CodeDbTests : IDisposable
    {
        private readonly WebStandIn _web = new WebStandIn();

        public void Dispose() => _web.Dispose();

        /// <summary>
        /// Polls every 50 ms for up to five seconds until the code's presence matches the wanted
        /// state, and returns the last lookup, null when absent, so a timeout shows up as a failed
        /// assertion rather than an exception.
        /// </summary>
        private static Flight.Base.CodeModel WaitFor(string code, bool present)
        {
            var watch = Stopwatch.StartNew();
            Flight.Base.CodeModel model;
            while (((model = CodeDBManager.GetCodeModel(code)) != null) != present && watch.ElapsedMilliseconds < 5000)
                Thread.Sleep(50);
            return model;
        }

        [Fact]
        public async Task TableDownloadsWholeThenFollowsPushedChanges()
        {
            var codeDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "code");
            // Removing the folder makes DownloadCodeFile start from no table at all.
            if (Directory.Exists(codeDir)) Directory.Delete(codeDir, true);

            await CodeDBManager.DownloadCodeFile();

            var rebar = CodeDBManager.GetCodeModel("rb2605");
            Assert.Equal("螺纹钢2605", rebar.Name);
            Assert.Equal("UCFS", rebar.MarketCode);
            Assert.Null(CodeDBManager.GetCodeModel("rb2610"));
            Assert.Empty(await CodeDBManager.GetCodeModelByKeyAsync("rb2610"));
            Assert.NotNull(CodeDBManager.GetCodeModel("cu2602"));

            _web.Server.AddCode("rb2610|螺纹钢2610|LWG2610|1|UCFS|rb2610|20261015|rb|10|rb2610|rb|||0|rb2610");
            _web.Server.DeleteCode("cu2602", "1");
            // The push carries the current time in ticks; both changes are picked up after it
            // asynchronously, hence the polling below.
            ConsoleEvents.InvokeCodeUpdatePushEvent("{\"Time\":\"" + DateTime.Now.Ticks + "\"}");

            Assert.Equal("螺纹钢2610", WaitFor("rb2610", true)?.Name);
            Assert.Equal("螺纹钢2610", Assert.Single(await CodeDBManager.GetCodeModelByKeyAsync("rb2610")).Name);
            Assert.Null(WaitFor("cu2602", false));
        }
    }
}
