using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Flight.Base;
using Privotec.Core;
using Privotec.Util;
using Privotec.Util.IPC;

namespace Privotec.Sdk.IntelligenceTrade
{
    /// <summary>
    /// The channel between this application and the intelligent-trade host that started it, over
    /// the client's IPC channel (IPCDataType.IntelliTrade). A message's body is its name, a line
    /// break and its argument as JSON (a security as "code|market"). The host's requests are raised
    /// as events on the synchronization context current where Instance is first used (the
    /// application's dispatcher, which IntelligenceApplication installs first; on the channel's
    /// thread where there is none); the answers and notices go to the host without waiting.
    /// </summary>
    public class IntelliTradeIPC
    {
        /// <summary>
        /// Built on the first read of Instance. The parent process id is looked up then, and
        /// _context below is taken on that same thread.
        /// </summary>
        private static readonly Lazy<IntelliTradeIPC> _instance = new Lazy<IntelliTradeIPC>(() => new IntelliTradeIPC(ParentProcessId()));

        /// <summary>
        /// A field initializer runs inside the constructor, so this is the context of the thread
        /// that first reads Instance. Null there means Raise calls handlers on the channel's own
        /// thread.
        /// </summary>
        private readonly SynchronizationContext _context = SynchronizationContext.Current;

        public static IntelliTradeIPC Instance => _instance.Value;

        /// <summary>The host's process id: the process that started this one.</summary>
        public int HostPid { get; }

        public event Action<LoginArg> LoginAccount;
        public event Action<LogOutArg> LogoutAccount;
        public event Action<LogOutArg> DeleteAccount;
        public event Action<WindowCreateArg> HandleCreateWindow;
        public event Action<WindowUpdateArg> HandleWindowUpdate;
        public event Action<Security> LinkCode;

        private IntelliTradeIPC(int hostPid)
        {
            HostPid = hostPid;
            int self = Process.GetCurrentProcess().Id;
            SharedMemoryIPCChannel.CreateReceiver(hostPid, self, OnReceive);
            SharedMemoryIPCChannel.CreateSender(self, hostPid);
        }

        public void RspNotifyAccount(string id, string accountId, string code, string msg) => Send(nameof(RspNotifyAccount), new { Id = id, AccountId = accountId, Code = code, Msg = msg });

        public void RspCreateWindow(string id, long winHwnd) => Send(nameof(RspCreateWindow), new { Id = id, WinHwnd = winHwnd });

        /// <summary>An account changed here (logged out or removed) without the host asking.</summary>
        public void NotifyAccount(BrokerAccount account) => Send(nameof(NotifyAccount), new { account.CompanyID, account.CounterID, account.AccountID });

        public void OnRtnLoginQuoteAccount(string account, string status, string msg) => Send(nameof(OnRtnLoginQuoteAccount), new { Account = account, Status = status, Msg = msg });

        /// <summary>The security chosen here, for the host's linked windows.</summary>
        public void SetCode(Security security) => Send(nameof(SetCode), security.Code + "|" + security.Market);

        private void Send(string name, object arg)
        {
            var body = Encoding.UTF8.GetBytes(name + "\n" + JsonParser.Instanse.Serialize(arg));
            SharedMemoryIPCChannel.IPCPost(new IPCDataRequest
            {
                DstID = HostPid,
                DataType = IPCDataType.IntelliTrade,
                RequestID = Interlocked.Increment(ref IPCMessageDispatcher.RequestID),
                Content = body,
            });
        }

        private Task OnReceive(MsgContent msg)
        {
            // Other data types arriving on the same receiver are ignored.
            if (msg.Header.DataType != (int)IPCDataType.IntelliTrade)
            {
                return Task.CompletedTask;
            }
            var text = Encoding.UTF8.GetString(msg.Body.Array, msg.Body.Offset, msg.Body.Count);
            // Only the first line break splits the body, so the JSON may hold more of them. A body
            // with none is a bare name with empty JSON.
            var split = text.IndexOf('\n');
            var name = split < 0 ? text : text.Substring(0, split);
            var json = split < 0 ? string.Empty : text.Substring(split + 1);
            // Two host names differ from the event names: CreateWindow raises HandleCreateWindow,
            // and UpdateWindow raises HandleWindowUpdate.
            switch (name)
            {
                case "LoginAccount": Raise(LoginAccount, JsonParser.Instanse.DeserializeToStr<LoginArg>(json)); break;
                case "LogoutAccount": Raise(LogoutAccount, JsonParser.Instanse.DeserializeToStr<LogOutArg>(json)); break;
                case "DeleteAccount": Raise(DeleteAccount, JsonParser.Instanse.DeserializeToStr<LogOutArg>(json)); break;
                case "CreateWindow": Raise(HandleCreateWindow, JsonParser.Instanse.DeserializeToStr<WindowCreateArg>(json)); break;
                case "UpdateWindow": Raise(HandleWindowUpdate, JsonParser.Instanse.DeserializeToStr<WindowUpdateArg>(json)); break;
                case "LinkCode":
                    var parts = JsonParser.Instanse.DeserializeToStr<string>(json)?.Split('|');
                    // The text is "code|market". Any text that does not give exactly two parts is
                    // dropped without a log.
                    if (parts != null && parts.Length == 2)
                    {
                        Raise(LinkCode, new Security(parts[1], parts[0]));
                    }
                    break;
                default:
                    LogHelper.Quote.LogError("IntelliTradeIPC: unknown message " + name);
                    break;
            }
            return Task.CompletedTask;
        }

        private void Raise<T>(Action<T> handler, T arg) where T : class
        {
            // A message with no subscriber, or one whose argument deserializes to null, is
            // dropped.
            if (handler == null || arg == null)
            {
                return;
            }
            if (_context != null)
            {
                // Post returns at once, and the handler runs later on the context. The delegate is
                // the one read on arrival, so later subscribers miss this message.
                _context.Post(_ => handler(arg), null);
            }
            else
            {
                handler(arg);
            }
        }

        private static int ParentProcessId()
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                // /proc/self/stat: "pid (name) state ppid ..."
                var stat = File.ReadAllText("/proc/self/stat");
                // "1234 (my app) S 987 ..." → after the last ") " comes "S 987 ...", and [1] gives
                // 987. The last ')' is used because the name may hold spaces or parentheses.
                return int.Parse(stat.Substring(stat.LastIndexOf(')') + 2).Split(' ')[1]);
            }
            var info = new ProcessBasicInformation();
            NtQueryInformationProcess(Process.GetCurrentProcess().Handle, 0, ref info, Marshal.SizeOf(info), out _);
            return info.InheritedFromUniqueProcessId.ToInt32();
        }

        /// <summary>
        /// The field order and the pointer-sized fields must follow the native layout, or the
        /// parent id is read from the wrong offset.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct ProcessBasicInformation
        {
            public IntPtr ExitStatus;
            public IntPtr PebBaseAddress;
            public IntPtr AffinityMask;
            public IntPtr BasePriority;
            public IntPtr UniqueProcessId;
            public IntPtr InheritedFromUniqueProcessId;
        }

        [DllImport("ntdll.dll")]
        private static extern int NtQueryInformationProcess(IntPtr processHandle, int processInformationClass, ref ProcessBasicInformation processInformation, int processInformationLength, out int returnLength);
    }
}
