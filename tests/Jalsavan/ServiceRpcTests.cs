/*
 * Drives proxies against a real data process from the class fixture: a call and the event it
 * raises, a service the data process does not register, and sync and async calls that time out
 * once the dispatcher points at a pid with no data process.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using Jalsavan.Sdk;
using Privotec.Interface.Rpc;
using Privotec.Util.IPC;
using Xunit;

namespace Tests.Jalsavan
{
    /// <summary>
    /// A window process calls the data process's services through the proxies AppService
    /// registers for it: ServiceProxy over the IPC channel to RpcServiceRequestDispatcher.
    /// </summary>
    public class ServiceRpcTests : IClassFixture<DataProcessFixture>
    {
        private readonly DataProcessFixture _dataProcess;

        public ServiceRpcTests(DataProcessFixture dataProcess)
        {
            _dataProcess = dataProcess;
        }

        /// <summary>
        /// Each proxy is made by the interface's assembly-qualified name with ProtoBuf payloads;
        /// the timeout is in milliseconds.
        /// </summary>
        private static T Proxy<T>(int timeout = 3000) where T : class =>
            ServiceProxy<T>.Create(typeof(T).AssemblyQualifiedName, IPCDataType.ProtoBuf, timeout);

        [Fact]
        public void CallReachesTheDataProcessServiceAndItsEventComesBack()
        {
            var notices = new BlockingCollection<EventNotification>();
            // Event notifications from the data process arrive on a receiver keyed by its pid and
            // this one, and are queued for the assertions.
            SharedMemoryIPCChannel.CreateReceiver(_dataProcess.Pid, Process.GetCurrentProcess().Id, msg =>
            {
                if (msg.Header.DataType == (int)IPCDataType.EventNotification)
                    notices.Add(ModelConverters.ConvertBytesToModel<EventNotification>(msg.Body));
                return Task.CompletedTask;
            });
            var tradeLock = Proxy<ITradeLockManagerService>();
            // Adding a handler is what sends the subscription for LockTrade.
            tradeLock.LockTrade += () => { };
            Thread.Sleep(300); // the subscription is sent without waiting for its answer

            // In TradeLockService this sets IsLock and raises LockTrade, so FirstLoginVerification
            // then answers false.
            tradeLock.TradeLockStatusChange(true);

            Assert.True(tradeLock.IsLock);
            Assert.False(tradeLock.FirstLoginVerification());
            Assert.True(notices.TryTake(out var notice, 5000));
            Assert.Equal(nameof(ITradeLockManagerService.LockTrade), notice.EventName);
            Assert.Equal(typeof(ITradeLockManagerService).AssemblyQualifiedName, notice.InterfaceName);
        }

        [Fact]
        public void ServiceTheDataProcessDoesNotHoldIsRefusedAndTheChannelGoesOn()
        {
            var ads = Proxy<IAdOperationService>();

            // IAdOperationService is not registered in the data process, so the call answers null.
            Assert.Null(ads.GetLoginBoxImageUrl());
        }

        [Fact]
        public void CallToAProcessThatIsGoneTimesOutWithTheDefault()
        {
            // Locks the trade in the live data process first, so the false read below comes from
            // the timeout's default, not from the real state.
            Proxy<ITradeLockManagerService>().TradeLockStatusChange(true);
            var saved = IPCMessageDispatcher.DataAppPID;
            IPCMessageDispatcher.DataAppPID = int.MaxValue;
            try
            {
                var tradeLock = Proxy<ITradeLockManagerService>(200);
                Assert.False(tradeLock.IsLock);
            }
            finally
            {
                // Restored so the other tests keep reaching the fixture's process.
                IPCMessageDispatcher.DataAppPID = saved;
            }
        }

        [Fact]
        public async Task AsyncCallToAProcessThatIsGoneTimesOutWithTheTimeoutResult()
        {
            var saved = IPCMessageDispatcher.DataAppPID;
            IPCMessageDispatcher.DataAppPID = int.MaxValue;
            try
            {
                var cancel = Proxy<ICancelOrderManagerService>(200);
                var result = await cancel.CancelAsync(new Flight.Base.OrderInfo());
                // A timed-out async call yields a result with ErrorNo -1 instead of throwing.
                Assert.Equal(-1, result.ErrorNo);
            }
            finally
            {
                IPCMessageDispatcher.DataAppPID = saved;
            }
        }
    }
}
