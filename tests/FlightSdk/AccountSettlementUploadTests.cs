using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Flight.Base;
using Flight.Sdk.Business.AccountAnalyze;
using Jalsavan.Sdk;
using Newtonsoft.Json.Linq;
using Privotec.Core.Auth.V1;
using Privotec.Util;
using Tests.Jalsavan;
using Xunit;

namespace FlightSdkTests
{
    /// <summary>
    /// The real-account analysis as 017's back-office panel runs it (statements from a folder through
    /// DebugArg): the statements are parsed by the installed script, uploaded compressed and
    /// encrypted to the analysis stand-in, then its calculation status is polled (one 8 s wait).
    /// </summary>
    [Collection("Jalsavan web")]
    public class AccountSettlementUploadTests
    {
        private static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory;

        private static BrokerAccount CtpAccount(string accountId)
        {
            var counter = new Counter { CounterID = 1, CounterName = "CTP", CounterType = CounterType.CTP, OutCompanyID = "qs11", OutCounterID = "6675" };
            var company = new Company { CompanyID = "w011-" + accountId, CounterList = new List<Counter> { counter } };
            CompanyCollection.Companies = new List<ICompany>(CompanyCollection.Companies ?? new List<ICompany>()) { company };
            NewProtocol.CurrentToken = new AuthTokenV1 { Info = new AuthSessionInfo("userid=u011&account=" + accountId, 0, "", accountId, "") };
            // The script the analysis downloads, as installed under users/LuaScript.
            Directory.CreateDirectory(Path.Combine(Dir, "users", "LuaScript", "ParseData"));
            File.Copy(Path.Combine(Dir, "ParseData", "parse.lua"), Path.Combine(Dir, "users", "LuaScript", "ParseData", "parse.lua"), true);
            // The analysis settings, where Mono reads users\AccountAnalyzeConfig.xml (as users/).
            File.WriteAllText(Path.Combine(Dir, "users", "AccountAnalyzeConfig.xml"), "<AccountAnalyzeConfig><LuaVersion>-1</LuaVersion><Agreement>false</Agreement><MAXREQUESTCOUNT>300</MAXREQUESTCOUNT></AccountAnalyzeConfig>");
            return new BrokerAccount(company.CompanyID, 1, accountId);
        }

        /// <summary>Runs the analysis over a folder holding one statement text; true on success, false on error.</summary>
        private static async Task<bool> Analyze(BrokerAccount account, string statement)
        {
            string folder = Path.Combine(Path.GetTempPath(), "w011-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "20261211.txt"), statement);
            var done = new TaskCompletionSource<bool>();
            using (var handler = new AccountSettlementHandler(account))
            {
                handler.MockArg = new DebugArg { SettlementDir = folder, BeginDate = new DateTime(2026, 12, 11), EndDate = new DateTime(2026, 12, 11) };
                handler.RequestSettlementSuccess += () => done.TrySetResult(true);
                handler.RequestSettlementError += isNewUser => done.TrySetResult(false);
                await handler.StartAnalyzeAsync(false);
                Assert.Same(done.Task, await Task.WhenAny(done.Task, Task.Delay(60000)));
                return done.Task.Result;
            }
        }

        [Fact]
        public async Task StatementsAreUploadedAndTheCalculationPolled()
        {
            using (var web = new WebStandIn())
            {
                var account = CtpAccount("8800011");

                Assert.True(await Analyze(account, File.ReadAllText(Path.Combine(Dir, "FlightSdk", "CtpStatement.txt"))));

                JObject upload = web.Server.AccountAnalysis.Upload("8800011");
                Assert.Equal("20261211", (string)upload["startdate"]);
                Assert.Equal("qs11", (string)upload["qsid"]);
                Assert.Equal("张三", (string)upload["name"]);
                Assert.Equal("20261211", (string)upload["mtm_list"][0]["startdate"]);
                Assert.Equal("1000000.00", (string)upload[SettlementType.Asset.GetDescription()][0]["1002"]);
                Assert.Equal("rb2610", (string)upload[SettlementType.TradeDetail.GetDescription()][0]["1102"]);
                Assert.Equal("-250.00", (string)upload[SettlementType.PositionDetail.GetDescription()][0]["1413"]);
            }
        }

        [Fact]
        public async Task NoParsedStatementEndsInErrorWithoutUpload()
        {
            using (var web = new WebStandIn())
            {
                var account = CtpAccount("8800012");

                Assert.False(await Analyze(account, "not a settlement statement"));

                Assert.Null(web.Server.AccountAnalysis.Upload("8800012"));
            }
        }
    }
}
