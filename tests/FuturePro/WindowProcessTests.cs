/*
 * Checks a window process's start handshake and its AppService calls against the data process
 * shared through FutureProDataProcessFixture. The start test runs StartBuInstance on a worker,
 * waits for it to signal the parent event, then releases it through the child event. The other
 * tests call trade-caller and config handlers in this process and expect values and change notices
 * to come back from the data process.
 */
using System.Collections.Concurrent;
using Flight.Base;
using Jalsavan.Sdk;
using Privotec.Core;
using Privotec.Core.Protocols;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Privotec.Util.IPC;
using Product.FuturePro;
using Tests.Jalsavan;
using Xunit;

namespace Tests.FuturePro
{
    /// <summary>
    /// The window process's handlers as AppService registers them by name, answering from a data
    /// process over the IPC channel (the run's one window-process data process).
    /// </summary>
    [Collection(AppServiceStart.Name)]
    public class WindowProcessTests
    {
        private readonly FutureProDataProcessFixture _dataProcess;

        public WindowProcessTests(FutureProDataProcessFixture dataProcess)
        {
            _dataProcess = dataProcess;
        }

        [Fact]
        public async Task WindowProcessSignalsItsParentAndGoesOnOnceReleased()
        {
            // Fresh GUID names keep these named events from clashing with any other handle of the
            // same name.
            var parentEventName = Guid.NewGuid().ToString("D");
            var childEventName = Guid.NewGuid().ToString("D");
            using var parentEvent = new EventWaitHandle(false, EventResetMode.ManualReset, parentEventName);
            // The start waits on the child event after signalling the parent, so it must run off
            // this thread or the release below could never happen.
            var start = Task.Run(() => FutureProProduct.StartBuInstance(new[] { FutureProProduct.BuArgument, $"DataAppProcessId={_dataProcess.Pid}", $"ParentEventName={parentEventName}", $"ChildEventName={childEventName}", "IsMainBu=False", "WindowId=w2" }));

            Assert.True(parentEvent.WaitOne(5000));
            // Still running here shows the start waits for the release instead of returning after
            // signalling.
            Assert.False(start.IsCompleted);
            // OpenExisting throws if no such event exists, so this also checks that the start
            // created it.
            using (var childEvent = EventWaitHandle.OpenExisting(childEventName))
            {
                childEvent.Set();
            }

            Assert.True(await start);
            Assert.Equal("w2", IPCMessageDispatcher.CurrentWindowId);
            Assert.Equal(_dataProcess.Pid, IPCMessageDispatcher.DataAppPID);
        }

        [Fact]
        public void StartWithoutADataProcessIsRefused()
        {
            // With no DataAppProcessId the start is expected to refuse and return false.
            Assert.False(FutureProProduct.StartBuInstance(new[] { FutureProProduct.BuArgument, "WindowId=w3" }));
        }

        [Fact]
        public void MainAccountIsSetAndReadInTheDataProcessAndItsNoticeComesBack()
        {
            var manager = new BpTradeCallerManagerHandler();
            var notices = new BlockingCollection<BrokerAccount>();
            manager.MainTraderChanged += notices.Add;
            Thread.Sleep(300); // the subscription is sent without waiting for its answer
            var account = new BrokerAccount { CompanyID = "9999", CounterID = 1, AccountID = "fp-001" };

            manager.SetMainAccount(account);

            Assert.Equal(account, manager.GetMainBrokerAccount());
            Assert.True(manager.ExistTradeCallers(account));
            // The notice travels back through the event subscription and may arrive after
            // SetMainAccount returns, hence the wait.
            Assert.True(notices.TryTake(out var notice, 5000));
            Assert.Equal("fp-001", notice.AccountID);
        }

        [Fact]
        public void ConfigValueSetInTheDataProcessIsReadAndItsChangeSeen()
        {
            var store = DataProcessConfig();
            // This write goes through a direct proxy to the data process's store, not through this
            // process's ConfigCacheManager.
            store.SetConfigJson(nameof(TradeSettings), "{\"Futures\":{\"LotsType\":3}}");
            var config = new ConfigCacheManager();
            var changed = new ManualResetEventSlim();
            // The notice of the write above may still be on its way: only the one that brings 5 counts.
            config.Subscribe<TradeSettings, int>(s => s.Futures.LotsType, () =>
            {
                if (config.GetProperty<TradeSettings, int>(s => s.Futures.LotsType) == 5)
                    changed.Set();
            });
            // Gives the subscription time to reach the data process before the write below.
            Thread.Sleep(300);

            Assert.Equal(3, config.GetProperty<TradeSettings, int>(s => s.Futures.LotsType));
            store.SetPropertyJson(nameof(TradeSettings), "Futures.LotsType", "5");

            Assert.True(changed.Wait(5000));
            Assert.Equal(5, config.GetProperty<TradeSettings, int>(s => s.Futures.LotsType));
        }

        /// <summary>
        /// A proxy straight to the data process's IConfigService with ProtoBuf payloads and a 3000
        /// timeout.
        /// </summary>
        private static IConfigService DataProcessConfig() =>
            ServiceProxy<IConfigService>.Create(typeof(IConfigService).AssemblyQualifiedName, IPCDataType.ProtoBuf, 3000);
    }
}
