using Privotec.Sdk.IntelligenceTrade;

namespace IntelliTradeProcess
{
    /// <summary>
    /// 012's end of the host channel without its WPF application: opens IntelliTradeIPC.Instance
    /// towards the process that started it, answers each LoginAccount and LogoutAccount with
    /// RspNotifyAccount (the message carrying back the request's company and counter), prints
    /// "ready", and ends when its standard input closes.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            var ipc = IntelliTradeIPC.Instance;
            ipc.LoginAccount += arg => ipc.RspNotifyAccount(arg.Id, arg.AccountId, "0", $"login {arg.CompanyId} {arg.CounterId} {arg.Pin}");
            ipc.LogoutAccount += arg => ipc.RspNotifyAccount(arg.Id, arg.AccountId, "0", $"logout {arg.CompanyId} {arg.CounterId}");
            Console.WriteLine("ready");
            Console.ReadLine();
        }
    }
}
