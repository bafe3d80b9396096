using System;
using System.IO;
using Flight.Sdk.Business.AccountAnalyze;
using Jalsavan.Sdk;
using Xunit;

namespace FlightSdkTests
{
    /// <summary>
    /// A CTP settlement statement as AccountAnalyzeLuaParse.ParseSettlement handles it: the
    /// analysis script (the server's ParseData/parse.lua, here its stand-in) through LuaWrap, then
    /// CtpParse, which gives no account for a statement without its title. (A whole statement's
    /// rows are checked where the analysis uploads them: AccountSettlementUploadTests.)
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
        public void StatementWithoutItsTitleGivesNoAccount()
        {
            var json = Script("资金状况  币种：人民币\n上日结存 Balance b/f：   100.00\n");

            Assert.Null(new CtpParse("8800002", "qs01", "6675").Parse(json));
        }
    }
}
