using System.Diagnostics;
using Jalsavan.Sdk;
using Microsoft.Extensions.DependencyInjection;
using Privotec.Interface.Rpc;
using Privotec.Util.IPC;

namespace JalsavanDataProcess
{
    /// <summary>
    /// Plays the data process for one window process (the pid in args[0]): its services are
    /// registered by interface, and what arrives over the IPC channel is handled as Product.Data's
    /// DataProcessMessageHub does: an RPC call goes to RpcServiceRequestDispatcher and the reply
    /// keeps the request's DataType and RequestID; an event subscription goes to
    /// RpcServiceEventManager. Prints "ready" once it listens; ends when its standard input closes.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var buPid = int.Parse(args[0]);
            var pid = Process.GetCurrentProcess().Id;
            IPCMessageDispatcher.DataAppPID = pid;
            var services = new ServiceCollection();
            services.AddSingleton(typeof(ITradeLockManagerService), typeof(TradeLockService));
            var provider = services.BuildServiceProvider();
            var dispatcher = new RpcServiceRequestDispatcher(provider);
            var events = new RpcServiceEventManager(provider);
            SharedMemoryIPCChannel.CreateReceiver(buPid, pid, async msg =>
            {
                if (msg.Header.DataType == (int)IPCDataType.DynamicCall)
                {
                    var result = await dispatcher.DispatchRequestAsync(msg.Body).ConfigureAwait(false);
                    Reply(msg, ModelConverters.SerializeToBytes(result));
                }
                else if (msg.Header.DataType == (int)IPCDataType.DynamicSubscribe)
                {
                    var request = ModelConverters.ConvertBytesToModel<EventSubscriptionRequest>(msg.Body);
                    if (request.IsSubscribe)
                        events.Subscribe(msg.Header.SrcPID, request.InterfaceName, request.EventName);
                    else
                        events.Unsubscribe(msg.Header.SrcPID, request.InterfaceName, request.EventName);
                    Reply(msg, null);
                }
            });
            SharedMemoryIPCChannel.CreateSender(pid, buPid);
            Console.WriteLine("ready");
            Console.In.ReadToEnd();
            return 0;
        }

        private static void Reply(MsgContent msg, byte[] body)
        {
            SharedMemoryIPCChannel.IPCPost(new IPCDataRequest
            {
                DstID = msg.Header.SrcPID,
                DataType = (IPCDataType)msg.Header.DataType,
                RequestID = msg.Header.RequestID,
                Content = body,
            });
        }
    }
}
