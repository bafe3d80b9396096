using System.Collections.Concurrent;
using System.Diagnostics;
using System.Xml.Linq;
using System.Text;
using System.IO;
using Ctp.Core;
using Privotec.Util;
using Jalsavan.Sdk;
using Microsoft.Extensions.DependencyInjection;
using Privotec.Core;
using Privotec.Core.Auth.V1;
using Privotec.Core.Protocols;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Privotec.Util.IPC;

namespace FutureProDataProcess
{
    /// <summary>
    /// Plays the data process for one window process (the pid in args[0]), routing what arrives as
    /// Product.Data's DataProcessMessageHub does: RPC calls to RpcServiceRequestDispatcher, event
    /// subscriptions to RpcServiceEventManager, V2 quote requests and subscriptions to the data
    /// centre, logged in (demo) at the quote stand-in whose port is args[1], pushes sent back
    /// behind their 36-byte job id. Prints "ready"; ends when its standard input closes.
    /// Its trade services are Product.Data's own (DataProcessServices); their company list comes from a web
    /// stand-in of its own, and the list's CTP front is served here with its investors (TradeInvestors).
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// The investors the CTP front of the web stand-in's company list knows, with their password:
        /// C1's CTP counter (1) and its stock-option counter (3, which trades through the CTP adapter) share it.
        /// </summary>
        public static readonly string[] TradeInvestors = { "7301", "7302", "8801" };

        public const string TradePassword = "111111", CtpFront = "tcp://127.0.0.1:41205";

        public static int Main(string[] args)
        {
            var buPid = int.Parse(args[0]);
            var config = XElement.Load(DataCenter.ConfigFilePath);
            foreach (var port in config.Descendants().Attributes("port"))
                port.Value = args[1];
            DataCenter.Current.ConfigXml = config;
            NewProtocol.CurrentToken = AuthCenter.AuthAsync("demo", "demo123").GetAwaiter().GetResult();
            DataCenter.Current.UserToken = NewProtocol.CurrentToken;
            if (!DataCenter.Current.TryStartAsync().GetAwaiter().GetResult())
                return 1;
            var web = new WebServer.WebServer();
            var replace = JsonHelper.ReadJsonFileData<List<ReplaceConfig>>(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "workspace", "HttpReplaceConfig.json"), out _);
            replace.ForEach(r => r.NewUrlString = r.NewUrlString.Replace("127.0.0.1:9702", "127.0.0.1:" + web.Port));
            HttpManager.HttpReplaceConfig = replace;
            foreach (var investor in TradeInvestors)
                CtpBroker.Serve(CtpFront).AddInvestor("9999", investor, TradePassword, 1000000);
            var jobs = new ConcurrentDictionary<string, DataPushJob>();
            var pid = Process.GetCurrentProcess().Id;
            IPCMessageDispatcher.DataAppPID = pid;
            var services = new ServiceCollection();
            services.AddSingleton(typeof(ITradeCallerManagerService), typeof(TradeCallerManagerService));
            services.AddSingleton(typeof(IConfigService), typeof(ConfigStore));
            services.AddSingleton(typeof(ITradeLoginService), typeof(TradeLoginService));
            services.AddSingleton(typeof(IFutureOrderHelperService), typeof(FutureOrderHelperService));
            var provider = new DataProcessServices(services.BuildServiceProvider());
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
                        var response = await DataCenter.Current.RequestDataV2Async(Text(msg)).ConfigureAwait(false);
                        Reply(msg, response.ExportBinaryPack().FullBytes);
                        break;
                    case IPCDataType.QuoteSubscribeV2:
                        var job = DataCenter.Current.SubscribeDataV2Async(Text(msg));
                        var jobId = job.IsBad ? string.Empty : job.ID;
                        if (!job.IsBad)
                        {
                            jobs[jobId] = job;
                            var idBytes = new byte[36];
                            Encoding.UTF8.GetBytes(jobId, 0, jobId.Length, idBytes, 0);
                            job.Pushed += (pushJob, push) => SharedMemoryIPCChannel.IPCPost(new IPCDataRequest
                            {
                                DstID = buPid,
                                DataType = IPCDataType.QuoteSubscribe,
                                Content = idBytes.Concat(push.ExportBinaryPack().FullBytes).ToArray(),
                            });
                        }
                        Reply(msg, Encoding.UTF8.GetBytes(jobId));
                        break;
                    case IPCDataType.QuoteUnSubscribe:
                        if (jobs.TryRemove(Text(msg), out var stopped))
                        {
                            stopped.Stop();
                            Reply(msg, null);
                        }
                        break;
                }
            });
            SharedMemoryIPCChannel.CreateSender(pid, buPid);
            Console.WriteLine("ready");
            Console.In.ReadToEnd();
            return 0;
        }

        private static string Text(MsgContent msg) => Encoding.UTF8.GetString(msg.Body.Array, msg.Body.Offset, msg.Body.Count);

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
