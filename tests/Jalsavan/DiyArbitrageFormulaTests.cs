using System.Linq;
using System.Threading.Tasks;
using Flight.Base;
using Jalsavan.Sdk.DiyArbitrage;
using Privotec.Core;
using Privotec.Util;
using Xunit;

namespace Tests.Jalsavan
{
    /// <summary>
    /// A DIY arbitrage formula typed by the user becomes the prefix request the quote server
    /// computes, and the server's prefix form reads back as the formula; its legs become the
    /// contract's add request under the chosen strategy.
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

        /// <summary>
        /// The server's prefix form of a leg divided by the product of two legs reads back with
        /// the product bracketed.
        /// </summary>
        [Fact]
        public void DivisionByAProductReadsBackBracketed()
        {
            var market = Markets.ShangHaiFutures.OldIdOrNewMarket;

            var loaded = new DiyArbitrageParseInfo($"/,{market}:rb2605:1,*,{market}:hc2605:1,{market}:ss2605:1");

            Assert.Equal(new[] { "rb2605", "/", "(", "hc2605", "*", "ss2605", ")" }, loaded.GetInfixShowList());
        }

        /// <summary>
        /// The contract view model offers both strategies: with an initiative leg (the first leg,
        /// sent with the follow settings) or all legs at once (no initiative leg).
        /// </summary>
        [Fact]
        public async Task LegsBecomeTheContractRequestOfTheChosenStrategy()
        {
            var formula = new DiyArbitrageParseInfo();
            formula.AddItem(Leg("rb2605"));
            formula.AddItem(Op("-"));
            formula.AddItem(Leg("hc2605"));
            var contract = new DiyArbitrageContractVM { SelectedStrategy = ArbitrageTradeStrategy.GeneralTrigger, UnInitiativeFollow = UnInitiativeFollowType.Passive };

            await contract.UpdateData(formula);
            var arg = contract.GetAddArbitrageContractArg(formula, "rb-hc", 0);

            Assert.Equal("rb2605", arg.InitiativeLeg.CodeStr);
            Assert.Equal(new[] { true, false }, arg.SendOrderArgList.Select(leg => leg.IsInitiative));
            Assert.Equal(new[] { OrderSide.Buy, OrderSide.Sell }, arg.SendOrderArgList.Select(leg => leg.OrderSide).ToArray());
            Assert.Equal(UnInitiativeFollowType.FollowConditionally, arg.UnInitiativeFollowType);
            contract.SelectedStrategy = ArbitrageTradeStrategy.Concurrent;
            contract.UpdateInitiativeLeg();
            arg = contract.GetAddArbitrageContractArg(formula, "rb-hc", 0);
            Assert.Null(arg.InitiativeLeg);
            Assert.Equal(OrderType.Auto, arg.AllOrderType);
            Assert.DoesNotContain(arg.SendOrderArgList, leg => leg.IsInitiative);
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
