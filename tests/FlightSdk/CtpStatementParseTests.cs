using System;
using System.IO;
using Flight.Sdk.Business.AccountAnalyze;
using Jalsavan.Sdk;
using Newtonsoft.Json.Linq;
using Xunit;

namespace FlightSdkTests
{
    /// <summary>
    /// A CTP settlement statement as AccountAnalyzeLuaParse.ParseSettlement handles it: the
    /// analysis script (the server's ParseData/parse.lua, here its stand-in) through LuaWrap, then
    /// CtpParse into the account and capital-code rows kept in Settlement.db.
    /// </summary>
    public class CtpStatementParseTests
    {
        private static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory;

        private static string Script(string statement)
        {
            using (var lua = new LuaWrap(Path.Combine(Dir, "ParseData", "parse.lua")))
            {
                return lua.CallFunction("parseWithText", statement, 1, "6675")[0].ToString();
            }
        }

        [Fact]
        public void StatementBecomesAccountAndCapitalRows()
        {
            var json = Script(File.ReadAllText(Path.Combine(Dir, "FlightSdk", "CtpStatement.txt")));

            var account = new CtpParse("8800001", "qs01", "6675").Parse(json);

            Assert.Equal("张三", account.AccountName);
            Assert.Equal("20261211", account.Date);
            Assert.Equal("人民币", account.Currency);
            var key = AccountAnalyzeDbManager.Instance.GetAccountKey("8800001", "qs01", "6675");
            var asset = (JObject)JArray.Parse(AccountAnalyzeDbManager.Instance.Query(SettlementType.Asset, key, "20261211", "20261211")[0].Content)[0];
            Assert.Equal("1000000.00", (string)asset["1002"]);
            Assert.Equal("999746.20", (string)asset["1014"]);
            Assert.Equal("20261211", (string)asset["1001"]);
            var trade = (JObject)JArray.Parse(AccountAnalyzeDbManager.Instance.Query(SettlementType.TradeDetail, key, "20261211", "20261211")[0].Content)[0];
            Assert.Equal("rb2610", (string)trade["1102"]);
            Assert.Equal("买", (string)trade["1105"]);
            var position = (JObject)JArray.Parse(AccountAnalyzeDbManager.Instance.Query(SettlementType.PositionDetail, key, "20261211", "20261211")[0].Content)[0];
            Assert.Equal("-250.00", (string)position["1413"]);
        }

        [Fact]
        public void StatementWithoutItsTitleGivesNoAccount()
        {
            var json = Script("资金状况  币种：人民币\n上日结存 Balance b/f：   100.00\n");

            Assert.Null(new CtpParse("8800002", "qs01", "6675").Parse(json));
        }
    }
}
