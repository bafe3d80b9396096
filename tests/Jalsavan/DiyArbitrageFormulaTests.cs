using Flight.Base;
using Jalsavan.Sdk.DiyArbitrage;
using Privotec.Core;
using Privotec.Util;
using Xunit;

namespace Tests.Jalsavan
{
    /// <summary>
    /// A DIY arbitrage formula typed by the user becomes the prefix request the quote server
    /// computes, and the server's prefix form reads back as the formula.
    /// </summary>
    public class DiyArbitrageFormulaTests
    {
        private static ExpItemInfo Leg(string code) =>
            new ExpItemInfo { ItemType = ExpItemType.SecurityType, Security = new Security(Markets.ShangHaiFutures, code), Content = code };

        private static ExpItemInfo Op(string op) => new ExpItemInfo { ItemType = ExpItemType.OperatorType, Content = op };

        [Fact]
        public void FormulaBecomesPrefixRequestWithLegRatiosAndReadsBack()
        {
            var formula = new DiyArbitrageParseInfo();
            formula.AddItem(Leg("rb2605"));
            formula.AddItem(Op("-"));
            formula.AddItem(new ExpItemInfo { ItemType = ExpItemType.CoefficientType, Content = "2" });
            formula.AddItem(Op("*"));
            formula.AddItem(Leg("hc2605"));

            var market = Markets.ShangHaiFutures.OldIdOrNewMarket;
            var prefix = formula.GetPrefixRequestArg();

            Assert.Equal($"-,{market}:rb2605:1,*,2,{market}:hc2605:-1", prefix);
            var loaded = new DiyArbitrageParseInfo(prefix);
            Assert.Equal(new[] { "rb2605", "-", "2", "*", "hc2605" }, loaded.GetInfixShowList());
            Assert.Equal(-1, loaded.GetPeibiDic()[new Security(Markets.ShangHaiFutures, "hc2605")]);
        }

        [Fact]
        public void FormulaEndingInAnOperatorGivesNoRequest()
        {
            var formula = new DiyArbitrageParseInfo();
            formula.AddItem(Leg("rb2605"));
            formula.AddItem(Op("-"));

            Assert.Null(formula.GetPrefixRequestArg());
        }
    }
}
