using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Ctp.Core;
using Flight.API;
using Flight.Base;
using Jalsavan.Sdk;
using Privotec.Core.Auth.V1;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Privotec.PC.Product.FuturePro;
using Product.Base;
using Tests.Jalsavan;
using Xunit;

namespace ProductDataTests
{
    /// <summary>
    /// A broker login as the data process runs it (DpTradeLoginServiceHandler, as AppService
    /// resolves it, through LoginTrader into Flight's TradeCaller), against the CTP stand-in at the
    /// address of the web stand-in's company list (C1, CTP counter 1): logged in, contracts
    /// loaded, the caller kept by the login service; a wrong password is refused. LoginTrader's
    /// last step (the condition gateway, then the caller handed to TradeCallerManager) reads
    /// CondiAdressSelectWindow's settings, a WPF window Mono cannot load, so the test hands the
    /// caller on as that step does; an order then goes through the data process's trade-caller
    /// service (DpTradeCallerHandler) and its report comes back to the service's listeners. The
    /// login's futures state, set as LoginWindow sets it, reaches FlightCacheHelper, and
    /// FutureOrderHelper then answers a trade click without a second login, and the quote window's
    /// F6 (QuoteTradeMessageCenter, through TradeEntryServiceHandler) asks the trade module for the
    /// transfer window.
    /// </summary>
    public class TradeLoginServiceTests : IClassFixture<DataProcessDomain>
    {
        private readonly DataProcessDomain _domain;

        public TradeLoginServiceTests(DataProcessDomain domain)
        {
            _domain = domain;
        }

        [Fact]
        public void ABrokerLoginKeepsItsCallerAndAnOrderGoesThroughIt() => _domain.Run(LoginJob);

        private static async Task LoginJob()
        {
            NewProtocol.CurrentToken = new AuthTokenV1 { Info = new AuthSessionInfo("userid=u013&account=tl013", 0, "", "tl013", "") };
            var broker = CtpBroker.Serve("tcp://127.0.0.1:41205");
            broker.AddInvestor("9999", "81301", "pw13", 1000000);
            broker.AddInvestor("9999", "81302", "pw14", 1000000);
            using (new WebStandIn())
            {
                var login = AppService.GetService<ITradeLoginService>();
                var inited = new TaskCompletionSource<ResultInfo<BrokerAccount>>();
                login.Inited += info => inited.TrySetResult(info);
                var account81301 = new BrokerAccount("C1", 1, "81301") { Password = "pw13" };

                var result = await login.BeginLoginWithRetry(account81301, UseTraderMember.MainTrade);
                Assert.True(result.ErrorNo == 0, result.ErrorMsg);
                Assert.Same(inited.Task, await Task.WhenAny(inited.Task, Task.Delay(15000)));
                Assert.Equal(0, inited.Task.Result.ErrorNo);
                var caller = login.GetTradeCaller(account81301);
                Assert.True(caller.IsValid);

                var refused = await login.BeginLoginWithRetry(new BrokerAccount("C1", 1, "81302") { Password = "wrong" }, UseTraderMember.MainTrade);
                Assert.NotEqual(0, refused.ErrorNo);

                Assert.Equal(0, AppService.GetService<ITradeCallerManagerService>().AddTradeCaller(caller).ErrorNo);
                var trade = AppService.GetService<ITradeCallerService>();
                var orders = new BlockingCollection<OrderInfo>();
                trade.OnOrderChanged += (account, order) => orders.Add(order);
                var sent = await trade.SendOrder(new SendOrderArg { BrokerAccount = account81301, Symbol = "rb2610", Exchange = Exchange_F.SHFE, OrderSide = OrderSide.Buy, Offset = Offset.Open, Price = 3000, Quantity = 1, OrderType = OrderType.LMT });
                Assert.True(sent.ErrorNo == 0, sent.ErrorMsg);
                Assert.True(orders.TryTake(out var reported, 5000));
                Assert.Equal("rb2610", reported.Symbol);

                // LoginWindow's last step: the main account and the futures state with the trade
                // main window open; the next trade click then tells the host, not a second login
                Assert.Equal(FlightState.NoLogin, FlightCacheHelper.FuturesLoginState);
                AppService.GetService<ITradeCallerManagerService>().SetMainAccount(account81301, false);
                AppService.GetService<IFlightCacheService>().SetFlightState(FlightState.LoginAndTradeMain);
                var host = new BlockingCollection<(MsgType, string)>();
                ApiController.Instance.Init(new[] { "LoginType=1" });
                DelegateReceiveGolbal toHost = (type, msg) => host.Add((type, msg));
                ApiController.Instance.OnApiControllerReceiveMsg += toHost;
                try
                {
                    AppService.GetService<IFutureOrderHelperService>().ShowFuturewMainWindow(StartType.Default);
                    Assert.True(host.TryTake(out var told, 5000));
                    Assert.Equal((MsgType.LoginNotifyMsg, ((int)LoginNotifyType.AlreadyHaveMainTrade).ToString()), told);

                    QuoteTradeMessageCenter.Instance.HandleFuturesTradeShortCutFromQuote(HotkeyEnum.F6);
                    Assert.True(host.TryTake(out var asked, 5000));
                    Assert.Equal((MsgType.ShowWindow, ((int)WindowType.TranferAccount).ToString()), asked);
                }
                finally
                {
                    ApiController.Instance.OnApiControllerReceiveMsg -= toHost;
                }
            }
        }
    }
}
