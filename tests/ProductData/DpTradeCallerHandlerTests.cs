using FlightTests;
using System;
using System.Threading.Tasks;
using Ctp.Core;
using Flight.Base;
using Flight.TradeCenter;
using Jalsavan.Sdk;
using Privotec.Interface;
using Xunit;

namespace ProductDataTests
{
    /// <summary>
    /// The data process's trade-caller service, as AppService resolves it in the data process,
    /// relaying what a registered Flight TradeCaller hears from the CTP stand-in (its connection) to
    /// the service's listeners. Orders and their reports through the service are in
    /// TradeLoginServiceTests.
    /// </summary>
    public class DpTradeCallerHandlerTests : IClassFixture<DataProcessDomain>
    {
        private const string Address = "tcp://127.0.0.1:41327";

        private readonly DataProcessDomain _domain;

        public DpTradeCallerHandlerTests(DataProcessDomain domain)
        {
            _domain = domain;
        }

        [Fact]
        public void ARegisteredCallersConnectionReachesTheServiceListeners() => _domain.Run(ConnectionJob);

        private static async Task ConnectionJob()
        {
            CtpBroker.Serve(Address).AddInvestor("9999", "8802", "pw2", 1000000);
            var service = AppService.GetService<ITradeCallerService>();
            var connected = new TaskCompletionSource<BrokerAccount>();
            service.OnConnected += (account, address) => connected.TrySetResult(account);

            var account8802 = new BrokerAccount("C1", 1, "8802");
            var caller = CtpLogin.Caller(Address, account8802, "pw2");
            service.Register(caller);
            Assert.Equal(0, (await caller.Init()).ErrorNo);
            Assert.Same(connected.Task, await Task.WhenAny(connected.Task, Task.Delay(5000)));
            Assert.Equal(account8802, connected.Task.Result);

            service.UnRegister(caller);
            caller.Dispose();
        }

        [Fact]
        public void ARemovedMainCallerLeavesNoMainAccount() => _domain.Run(RemovedMainJob);

        /// <summary>
        /// The data process's trade-caller manager: the main account goes with its caller, and
        /// naming an account with no caller main leaves none.
        /// </summary>
        private static Task RemovedMainJob()
        {
            var manager = AppService.GetService<ITradeCallerManagerService>();
            var account8804 = new BrokerAccount("C1", 1, "8804");
            Assert.Equal(0, manager.AddTradeCaller(CtpLogin.Caller(Address, account8804, "pw4")).ErrorNo);
            manager.SetMainAccount(account8804);
            Assert.Equal(account8804, manager.GetMainBrokerAccount());

            Assert.True(manager.RemoveTradeCaller(account8804, UseTraderMember.All, true));
            Assert.Null(manager.GetMainBrokerAccount());
            manager.SetMainAccount(account8804);
            Assert.Null(manager.GetMainBrokerAccount());
            return Task.CompletedTask;
        }
    }
}
