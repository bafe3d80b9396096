using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Ctp.Core;
using Flight.Base;
using Flight.TradeCenter;
using FlightTests;
using Flight.Sdk.Business.AccountAnalyze;
using Jalsavan.Sdk;
using Newtonsoft.Json.Linq;
using Privotec.Core.Auth.V1;
using Privotec.DrawLineTool.Manager;
using Privotec.Util;
using Tests.Jalsavan;
using Xunit;

namespace FlightSdkTests
{
    /// <summary>
    /// The real-account analysis as Flight.Product's back-office panel runs it (statements from a folder through
    /// DebugArg): the statements are parsed by the installed script, uploaded compressed and
    /// encrypted to the analysis stand-in, then its calculation status is polled (one 8 s wait).
    /// </summary>
    [Collection("Jalsavan web")]
    public class AccountSettlementUploadTests
    {
        /// <summary>
        /// Root for both the test data shipped beside the assembly (ParseData, FlightSdk) and the
        /// users folder the analysis reads.
        /// </summary>
        private static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// qsid becomes the counter's OutCompanyID, which the upload reports back as qsid (checked
        /// as qs11); the database fact passes its own pair instead.
        /// </summary>
        private static BrokerAccount CtpAccount(string accountId, string qsid = "qs11", string wtid = "6675")
        {
            // A single CTP counter with CounterID 1, the same 1 given to the BrokerAccount
            // returned below.
            var counter = new Counter { CounterID = 1, CounterName = "CTP", CounterType = CounterType.CTP, OutCompanyID = qsid, OutCounterID = wtid };
            // The company ID is derived from the account, e.g. "w011-8800011", so each account
            // gets its own company entry.
            var company = new Company { CompanyID = "w011-" + accountId, CounterList = new List<Counter> { counter } };
            // Copies the current companies and appends this one, so earlier entries are kept and a
            // null collection starts empty; calling again with the same account appends a second
            // entry with the same ID.
            CompanyCollection.Companies = new List<ICompany>(CompanyCollection.Companies ?? new List<ICompany>()) { company };
            // Replaces the current session token with one for user u011 and this account.
            NewProtocol.CurrentToken = new AuthTokenV1 { Info = new AuthSessionInfo("userid=u011&account=" + accountId, 0, "", accountId, "") };
            // The script the analysis downloads, as installed under users/LuaScript.
            Directory.CreateDirectory(Path.Combine(Dir, "users", "LuaScript", "ParseData"));
            // Overwrite is on so a run does not fail when the script is already installed from an
            // earlier test.
            File.Copy(Path.Combine(Dir, "ParseData", "parse.lua"), Path.Combine(Dir, "users", "LuaScript", "ParseData", "parse.lua"), true);
            // The analysis settings, where Mono reads users\AccountAnalyzeConfig.xml (as users/).
            File.WriteAllText(Path.Combine(Dir, "users", "AccountAnalyzeConfig.xml"), "<AccountAnalyzeConfig><LuaVersion>-1</LuaVersion><Agreement>false</Agreement><MAXREQUESTCOUNT>300</MAXREQUESTCOUNT></AccountAnalyzeConfig>");
            // Refers to the company entry just added and its counter 1.
            return new BrokerAccount(company.CompanyID, 1, accountId);
        }

        /// <summary>Runs the analysis over a folder holding one statement text; true on success, false on error.</summary>
        private static async Task<bool> Analyze(BrokerAccount account, string statement)
        {
            // A fresh folder per call keeps each run's statement apart from any other; the folder
            // is left in place afterwards.
            string folder = Path.Combine(Path.GetTempPath(), "w011-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // The file name matches the single day DebugArg asks for below (11 December 2026 as
            // Begin and End).
            File.WriteAllText(Path.Combine(folder, "20261211.txt"), statement);
            // Completed by whichever event fires first; TrySetResult ignores any later one.
            var done = new TaskCompletionSource<bool>();
            using (var handler = new AccountSettlementHandler(account))
            {
                handler.MockArg = new DebugArg { SettlementDir = folder, BeginDate = new DateTime(2026, 12, 11), EndDate = new DateTime(2026, 12, 11) };
                handler.RequestSettlementSuccess += () => done.TrySetResult(true);
                // The isNewUser flag is not looked at; any error counts as a failed analysis.
                handler.RequestSettlementError += isNewUser => done.TrySetResult(false);
                // The outcome arrives through the events, so the wait below is what decides the
                // result.
                await handler.StartAnalyzeAsync(false);
                // If neither event fires within 60 s, Assert.Same fails rather than the test
                // hanging.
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
                // The start date comes from the one statement day, 20261211.
                Assert.Equal("20261211", (string)upload["startdate"]);
                Assert.Equal("qs11", (string)upload["qsid"]);
                Assert.Equal("张三", (string)upload["name"]);
                Assert.Equal("20261211", (string)upload["mtm_list"][0]["startdate"]);
                // Each statement section is keyed by its SettlementType's description and its rows
                // by numeric field keys; one value per section is compared with the statement
                // file.
                Assert.Equal("1000000.00", (string)upload[SettlementType.Asset.GetDescription()][0]["1002"]);
                Assert.Equal("rb2610", (string)upload[SettlementType.TradeDetail.GetDescription()][0]["1102"]);
                Assert.Equal("-250.00", (string)upload[SettlementType.PositionDetail.GetDescription()][0]["1413"]);
            }
        }

        /// <summary>
        /// As the trading window's ShowSettlement: the CTP stand-in's statement of a day, parsed in
        /// release mode (the analysis switch asked at its fixed host, whose backup in the shipped
        /// workspace\DNSTest.xml is the web stand-in's HTTPS front) and stored in Settlement.db; an
        /// earlier day's opening trade kept at the broker, closed today, and one filled today give a
        /// statement each, the earlier one holding the lots closed since.
        /// </summary>
        [Fact]
        public async Task EachDaysStatementIsParsedIntoTheDatabaseWithItsTrades()
        {
            const string address = "tcp://127.0.0.1:41355";
            // The validation callback is process-wide, so the previous one is kept to be restored
            // in finally.
            var validation = ServicePointManager.ServerCertificateValidationCallback;
            using (var web = new WebStandIn())
            {
                var https = web.Server.Https("futures-api.example", 9703);
                ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => certificate.GetCertHashString() == https.Certificate.GetCertHashString();
                try
                {
                    // The company and counter of the stand-in's list (companies.json).
                    var account = CtpAccount("8800035", "9999", "1");
                    // Clears what an earlier run stored under this account's key, so the
                    // Assert.Single queries below see only this run's statements.
                    await AccountAnalyzeDbManager.Instance.DeleteAllAsync(AccountAnalyzeDbManager.Instance.GetAccountKey("8800035", "9999", "1"));
                    var broker = CtpBroker.Serve(address);
                    var investor = broker.AddInvestor("9999", "8800035", "pw", 1000000);
                    // Days are taken from the broker's trading day, not the clock, so yesterday
                    // here is the trading day minus one.
                    var today = DateTime.ParseExact(broker.TradingDay, "yyyyMMdd", null);
                    // A trade dated yesterday and its matching position detail (both trade id d1,
                    // 2 lots at 3000) give the broker an open position that today's buy-to-close
                    // of 2 lots closes.
                    investor.Trades.Add(new RtnTradeResponseData { TradeID = "d1", ExchangeID = "DCE", InstrumentID = "m2609", Direction = (sbyte)'1', OffsetFlag = (sbyte)'0', HedgeFlag = (sbyte)'1', Price = 3000, Volume = 2, TradingDay = today.AddDays(-1).ToString("yyyyMMdd") });
                    investor.Details.Add(new InvestorPositionDetailResponseData { ExchangeID = "DCE", InstrumentID = "m2609", Direction = (sbyte)'1', HedgeFlag = (sbyte)'1', OpenPrice = 3000, Volume = 2, OpenDate = today.AddDays(-1).ToString("yyyyMMdd"), TradeID = "d1" });
                    var caller = CtpLogin.Caller(address, account, "pw");
                    Assert.Equal(0, (await caller.Init()).ErrorNo);
                    Assert.Equal(0, (await caller.SendOrder(new SendOrderArg { Symbol = "m2609", Exchange = Exchange_F.DCE, OrderSide = OrderSide.Buy, Offset = Offset.Close, Price = 3000, Quantity = 2, OrderType = OrderType.LMT })).ErrorNo);
                    Assert.Equal(0, (await caller.SendOrder(new SendOrderArg { Symbol = "rb2610", Exchange = Exchange_F.SHFE, OrderSide = OrderSide.Buy, Offset = Offset.Open, Price = 3500, Quantity = 1, OrderType = OrderType.LMT })).ErrorNo);
                    // Three trades means yesterday's seeded one plus both of today's orders
                    // filled.
                    Assert.True(SpinWait.SpinUntil(() => investor.Trades.Count == 3, 5000));

                    // Yesterday's statement must hold the m2609 trade, today's the rb2610 one.
                    foreach (var (day, instrument) in new[] { (today.AddDays(-1), "m2609"), (today, "rb2610") })
                    {
                        // TradingDay is the day as an integer yyyyMMdd, e.g. 20261211.
                        var statement = await caller.GetSettlementInfo(new GetSettlementInfoArg { TradingDay = Convert.ToInt32(day.ToString("yyyyMMdd")), BrokerAccount = account });
                        using (var parse = new AccountAnalyzeLuaParse())
                            Assert.NotNull(await parse.ParseSettlement(account, statement.Data, day, true));

                        var trades = AccountAnalyzeDbManager.Instance.Query(SettlementType.TradeDetail, "8800035-9999-1", day.ToString("yyyyMMdd"), day.ToString("yyyyMMdd"));
                        // Exactly one stored record per day; its Content is a JSON array and only
                        // its last row is checked.
                        var row = (JObject)JArray.Parse(Assert.Single(trades).Content).Last();
                        Assert.Equal(instrument, (string)row["1102"]);
                        Assert.Equal(day.ToString("yyyyMMdd"), (string)row["1101"]);
                        var positions = AccountAnalyzeDbManager.Instance.Query(SettlementType.PositionDetail, "8800035-9999-1", day.ToString("yyyyMMdd"), day.ToString("yyyyMMdd"));
                        // Each day must hold exactly one position row, for that day's instrument.
                        Assert.Equal(instrument, (string)((JObject)JArray.Parse(Assert.Single(positions).Content).Single())["1402"]);
                    }
                }
                finally
                {
                    ServicePointManager.ServerCertificateValidationCallback = validation;
                    DnsTestManager.Instance.DnsMainIp.TryRemove("futures-api.example", out _);
                }
            }
        }

        /// <summary>The analysis authorization of a user's account: none before the agreement is signed, then from the day it was.</summary>
        [Fact]
        public async Task TheAuthorizationIsAnsweredOnceSigned()
        {
            using (new WebStandIn())
            {
                // Before signing, the agreement flag is 0.
                Assert.Equal(0, (await AccountAnalyzeWebHelper.GetUserAuth("u011", "8800036", "qs11", "6675")).agreement);
                // Taken before signing; the check below also accepts today's date read afterwards,
                // so a run crossing midnight still passes.
                var signedOn = DateTime.Today.ToString("yyyyMMdd");
                await AccountAnalyzeWebHelper.AccountAnalyzeSign("u011", "8800036", "qs11", "6675");

                var auth = await AccountAnalyzeWebHelper.GetUserAuth("u011", "8800036", "qs11", "6675");
                Assert.Equal(1, auth.agreement);
                Assert.Contains(auth.starttime, new[] { signedOn, DateTime.Today.ToString("yyyyMMdd") });
            }
        }

        [Fact]
        public async Task NoParsedStatementEndsInErrorWithoutUpload()
        {
            using (var web = new WebStandIn())
            {
                var account = CtpAccount("8800012");

                Assert.False(await Analyze(account, "not a settlement statement"));

                // Upload returns null when no upload was received for the account.
                Assert.Null(web.Server.AccountAnalysis.Upload("8800012"));
            }
        }
    }
}
