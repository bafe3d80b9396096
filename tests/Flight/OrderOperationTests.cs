using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Ctp.Core;
using Flight.Base;
using Flight.BusinessModule;
using Flight.TradeCenter;
using Flight.TradeCenter.DataCenter;
using Jalsavan.Sdk;
using Privotec.Interface;
using ProductDataTests;
using Xunit;

namespace FlightTests
{
    /// <summary>
    /// An order board's buy as Flight.BusinessModule runs it in the data process: TradeHelper builds the order and
    /// checks its price against the contract's tick, the data process's trade-caller service sends
    /// it through the logged-in Flight TradeCaller, and OrderOperation cancels it, against the
    /// in-memory CTP front of stubs/Ctp. (TradeHelper.CheckRiskRate takes a WPF owner window and
    /// asks through a WPF dialog: it cannot load under Mono.)
    /// </summary>
    public class OrderOperationTests : IClassFixture<DataProcessDomain>
    {
        private const string Address = "tcp://127.0.0.1:41722";

        private readonly DataProcessDomain _domain;

        public OrderOperationTests(DataProcessDomain domain)
        {
            _domain = domain;
        }

        [Fact]
        public void ABuiltOrderIsSentAndCancelledAndACancelOfAnUnknownOrderFails() => _domain.Run(OrderJob);

        [Fact]
        public void TwoKeySellAgainstAHeldLongClosesItBySelling() => _domain.Run(TwoKeyCloseJob);

        /// <summary>
        /// The held long (DCE m2609, 2 lots) reaches the position centre as its counter query gives it
        /// (the centre's own load keys the account by a hidden format, see DataCenterFillTests).
        /// </summary>
        private static async Task TwoKeyCloseJob()
        {
            var account = new BrokerAccount("C1", 1, "8818");
            var caller = await CtpLogin.IntoDataProcess("tcp://127.0.0.1:41727", account, "pw18");
            try
            {
                CtpBroker.Serve("tcp://127.0.0.1:41727").Investors["8818"].Details.Add(new InvestorPositionDetailResponseData { ExchangeID = "DCE", InstrumentID = "m2609", Direction = (sbyte)'0', HedgeFlag = (sbyte)'1', OpenPrice = 3000, Volume = 2, TradeID = "t1" });
                typeof(PositionDataCenter).GetMethod("UpdatePositionInfos", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(DataCenterManger.PositionCenter, new object[] { account, "test", false, await caller.GetPositionInfo(true) });
                VarietyManager.VarietyInfos["m"] = new VarietyInfo { Market = Exchange_F.DCE, PriceStep = 1, TradeUnit = 10, BidUnit = 1 };

                var arg = Assert.Single(await TwoKeyTradeOperate.GetTwoKeySendOrderAgrs(account, new Code_F("m2609"), 1, 3000, TradeButtonType.Sell, false));
                Assert.Equal((OrderSide.Sell, Offset.Close, 1), (arg.OrderSide, arg.Offset, arg.Quantity));
            }
            finally
            {
                AppService.GetService<ITradeCallerManagerService>().RemoveTradeCaller(account, UseTraderMember.All, true);
            }
        }

        private static async Task OrderJob()
        {
            var account = new BrokerAccount("C1", 1, "8817");
            var caller = await CtpLogin.IntoDataProcess(Address, account, "pw17");
            try
            {
                VarietyManager.VarietyInfos["rb"] = new VarietyInfo { Market = Exchange_F.SHFE, PriceStep = 1, TradeUnit = 10, BidUnit = 1 };
                var code = new Code_F("rb2610");
                Assert.False(TradeHelper.IsMatchPriceStep(code, 3000.5));
                Assert.True(TradeHelper.IsMatchPriceStep(code, 3000));
                var arg = Assert.Single(TradeHelper.BuildSendOrderArgs(code, 3000, 2, TradeButtonType.Buy));
                arg.BrokerAccount = account;

                var sent = await AppService.GetService<ITradeCallerService>().SendOrder(arg);
                Assert.True(sent.ErrorNo == 0, sent.ErrorMsg);
                var order = (await caller.GetOrderInfo()).Data.Single(o => o.OrderID == sent.Data);
                Assert.Equal((OrderSide.Buy, Offset.Open, 2, 3000.0), (order.OrderSide, order.Offset, order.Quantity, order.Price));
                order.BrokerAccount = account;

                Assert.Equal(0, (await OrderOperation.CancelOrder(order)).ErrorNo);
                Assert.True(SpinWait.SpinUntil(() => caller.GetOrderInfo().Result.Data.Single(o => o.OrderID == sent.Data).Status == OrderStatus.AllCancelled, 5000), caller.GetOrderInfo().Result.Data.Single(o => o.OrderID == sent.Data).Status.ToString());
                // The broker refuses a cancel of an order it does not hold.
                order.OrderID = "no-such-order";
                Assert.Equal(-1, (await OrderOperation.CancelOrder(order)).ErrorNo);
            }
            finally
            {
                AppService.GetService<ITradeCallerManagerService>().RemoveTradeCaller(account, UseTraderMember.All, true);
            }
        }
    }
}
