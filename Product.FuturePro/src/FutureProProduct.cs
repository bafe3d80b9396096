using System.Diagnostics;
using Jalsavan.Sdk;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Privotec.Util;
using Privotec.Util.IPC;

namespace Product.FuturePro
{
    /// <summary>
    /// The product the terminal's processes name (FutureProDataApplication.ProductTypeName) and
    /// the start of a window process: happ.exe is run by the data process
    /// (DataProcessMessageHub.TryLaunchBuApp) as
    /// <c>happ.exe --bu DataAppProcessId=.. ParentEventName=.. ChildEventName=.. IsMainBu=.. WindowId=..</c>.
    /// </summary>
    public class FutureProProduct
    {
        /// <summary>The argument that makes happ.exe a window process.</summary>
        public const string BuArgument = "--bu";

        /// <summary>How long the data process gets to release this process (it waits 5000 ms for the parent event).</summary>
        private const int WaitChildEventMs = 10000;

        /// <summary>True when happ.exe was started as a window process.</summary>
        public static bool IsBuStart(string[] args) => args != null && args.Contains(BuArgument);

        /// <summary>
        /// Parses "Name=value" arguments; the ones without '=' (such as --bu) are skipped.
        /// </summary>
        public static Dictionary<string, string> ParseArgs(string[] args)
        {
            var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var arg in args ?? Array.Empty<string>())
            {
                var index = arg.IndexOf('=');
                if (index > 0)
                {
                    values[arg.Substring(0, index)] = arg.Substring(index + 1);
                }
            }
            return values;
        }

        /// <summary>
        /// Starts a window process: takes the data process id and window id, opens the channel
        /// both ways (receiving service events and quote pushes), then does the handshake the data
        /// process waits for: the child event is made, the parent event is set, and the data
        /// process sets the child event once it has opened its side. The service registry
        /// (AppService) builds on its first use, after this, once DataAppPID is known. Returns false when the
        /// arguments name no data process or the data process does not release this one in time.
        /// Named events reach another process on Windows only; where a named event cannot be
        /// opened (Mono), the channel's port file that the receiver publishes is what tells the
        /// data process this one is up, and the handshake is skipped.
        /// </summary>
        public static bool StartBuInstance(string[] args)
        {
            var values = ParseArgs(args);
            if (!values.TryGetValue("DataAppProcessId", out var dataPidText) || !int.TryParse(dataPidText, out var dataPid))
            {
                LogHelper.Quote.LogError("[FutureProProduct] no DataAppProcessId in " + string.Join(" ", args ?? Array.Empty<string>()));
                return false;
            }
            var currentPid = Process.GetCurrentProcess().Id;
            values.TryGetValue("WindowId", out var windowId);
            bool.TryParse(values.TryGetValue("IsMainBu", out var isMain) ? isMain : null, out var isMainBu);

            IPCMessageDispatcher.DataAppPID = dataPid;
            IPCMessageDispatcher.CurrentProcessRole = "happ";
            IPCMessageDispatcher.CurrentWindowId = windowId;
            if (isMainBu)
            {
                IPCMessageDispatcher.MainBuAppPID = currentPid;
            }

            SharedMemoryIPCChannel.CreateReceiver(dataPid, currentPid, OnDataProcessMessage);
            SharedMemoryIPCChannel.CreateSender(currentPid, dataPid);

            values.TryGetValue("ParentEventName", out var parentEventName);
            values.TryGetValue("ChildEventName", out var childEventName);
            if (!string.IsNullOrEmpty(parentEventName) && !string.IsNullOrEmpty(childEventName))
            {
                using var childEvent = new EventWaitHandle(false, EventResetMode.ManualReset, childEventName);
                if (EventWaitHandle.TryOpenExisting(parentEventName, out var parentEvent))
                {
                    using (parentEvent)
                    {
                        parentEvent.Set();
                    }
                    if (!childEvent.WaitOne(WaitChildEventMs))
                    {
                        LogHelper.Quote.LogError($"[FutureProProduct] the data process {dataPid} did not release window {windowId}");
                        return false;
                    }
                }
                else
                {
                    LogHelper.Quote.LogInfo($"[FutureProProduct] parent event {parentEventName} not reachable, going on over the channel");
                }
            }
            LogHelper.Quote.LogInfo($"[FutureProProduct] window process {currentPid} started, data process {dataPid}, window {windowId}, main {isMainBu}");
            return true;
        }

        /// <summary>
        /// What the data process sends unasked: service events (to the subscribers through
        /// RpcClientEventManager) and quote pushes (to the push jobs of BpQuoteHandler).
        /// </summary>
        private static Task OnDataProcessMessage(MsgContent msg)
        {
            try
            {
                switch ((IPCDataType)msg.Header.DataType)
                {
                    case IPCDataType.EventNotification:
                        RpcClientEventManager.Dispatch(ModelConverters.ConvertBytesToModel<EventNotification>(msg.Body));
                        break;
                    case IPCDataType.QuoteSubscribe:
                    case IPCDataType.V2ReceiverQuoteSubscribe:
                        BpQuoteHandler.HandlePush(msg);
                        break;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError($"[FutureProProduct] message {msg.Header.DataType} from the data process: {ex}");
            }
            return Task.CompletedTask;
        }
    }
}
