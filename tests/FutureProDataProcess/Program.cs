using System.Diagnostics;
using System.Text;
using Jalsavan.Sdk;
using Microsoft.Extensions.DependencyInjection;
using Privotec.Core.Protocols;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Privotec.Util.IPC;

namespace FutureProDataProcess
{
    /// <summary>
    /// Plays the data process for one window process (the pid in args[0]), routing what arrives as
    /// 013's DataProcessMessageHub does: RPC calls to RpcServiceRequestDispatcher, event
    /// subscriptions to RpcServiceEventManager, a V2 quote request answered with a packed
    /// DataResponseV2 whose text is the request. Prints "ready"; ends when its standard input closes.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var buPid = int.Parse(args[0]);
            var pid = Process.GetCurrentProcess().Id;
            IPCMessageDispatcher.DataAppPID = pid;
            var services = new ServiceCollection();
            services.AddSingleton(typeof(ITradeCallerManagerService), typeof(TradeCallerManagerService));
            services.AddSingleton(typeof(IConfigService), typeof(ConfigStore));
            var provider = services.BuildServiceProvider();
            var dispatcher = new RpcServiceRequestDispatcher(provider);
            var events = new RpcServiceEventManager(provider);
            SharedMemoryIPCChannel.CreateReceiver(buPid, pid, async msg =>
            {
                switch ((IPCDataType)msg.Header.DataType)
                {
                    case IPCDataType.DynamicCall:
                        var result = await dispatcher.DispatchRequestAsync(msg.Body).ConfigureAwait(false);
                        Reply(msg, ModelConverters.SerializeToBytes(result));
                        break;
                    case IPCDataType.DynamicSubscribe:
                        var request = ModelConverters.ConvertBytesToModel<EventSubscriptionRequest>(msg.Body);
                        if (request.IsSubscribe)
                            events.Subscribe(msg.Header.SrcPID, request.InterfaceName, request.EventName);
                        else
                            events.Unsubscribe(msg.Header.SrcPID, request.InterfaceName, request.EventName);
                        Reply(msg, null);
                        break;
                    case IPCDataType.QuoteRequestV2:
                        var text = Encoding.UTF8.GetString(msg.Body.Array, msg.Body.Offset, msg.Body.Count);
                        Reply(msg, new DataResponseV2 { Text = text }.ExportBinaryPack().FullBytes);
                        break;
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
