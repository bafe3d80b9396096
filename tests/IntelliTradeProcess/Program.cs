using System.Diagnostics;
using System.IO;
using System.Reflection;
using Ctp.Core;
using Flight.Base;
using Jalsavan.Sdk;
using Privotec.Core.Auth.V1;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Privotec.Util;
using Privotec.Util.IPC;

namespace IntelliTradeProcess
{
    /// <summary>
    /// Product.IntelligenceTrade's end of the host channel without its WPF application: its own data process, as
    /// IntelligenceTradeFutures.exe sets it, with Product.IntelligenceTrade's IntelliTradeInterop registered on
    /// IntelliTradeIPC.Instance towards the process that started it (as IntelligenceApplication's
    /// constructor does). Its company list comes from a web stand-in of its own; the list's CTP front
    /// is served here with one investor (8001, password 111111). Prints "ready"; ends when its
    /// standard input closes.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            IPCMessageDispatcher.DataAppPID = Process.GetCurrentProcess().Id;
            NewProtocol.CurrentToken = new AuthTokenV1 { Info = new AuthSessionInfo("userid=u012&account=it012", 0, "", "it012", "") };
            CtpBroker.Serve("tcp://127.0.0.1:41205").AddInvestor("9999", "8001", "111111", 1000000);
            using (var web = new WebServer.WebServer())
            {
                var replace = JsonHelper.ReadJsonFileData<List<ReplaceConfig>>(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "workspace", "HttpReplaceConfig.json"), out _);
                replace.ForEach(r => r.NewUrlString = r.NewUrlString.Replace("127.0.0.1:9702", "127.0.0.1:" + web.Port));
                HttpManager.HttpReplaceConfig = replace;
                HandOnInitialisedCallers(AppService.GetService<ITradeLoginService>());
                var interop = Activator.CreateInstance(Type.GetType("Product.IntelligenceTrade.IntelliTradeInterop, Product.IntelligenceTrade", true), true);
                interop.GetType().GetMethod("Register").Invoke(interop, null);
                Console.WriteLine("ready");
                Console.In.ReadToEnd();
            }
        }

        /// <summary>
        /// Under Mono a login's last step stops in LoginTrader.InitCondition, which reads the WPF
        /// condition-address window: an initialised caller is handed to the trade caller manager and
        /// the login service's LoginSucceed raised, as that step does, once the service holds it.
        /// </summary>
        private static void HandOnInitialisedCallers(ITradeLoginService login)
        {
            login.Inited += inited => Task.Run(async () =>
            {
                ITradeCaller caller = null;
                for (int i = 0; i < 100 && !inited.IsError && (caller = login.GetTradeCaller(inited.Data)) == null; i++)
                    await Task.Delay(50);
                if (caller == null || AppService.GetService<ITradeCallerManagerService>().AddTradeCaller(caller).IsError)
                    return;
                var succeed = (Action<BrokerAccount>)login.GetType().GetField("LoginSucceed", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(login);
                succeed?.Invoke(inited.Data);
            });
        }
    }
}
