using System.Collections.Concurrent;

namespace Privotec.Util.IPC
{
    /// <summary>
    /// Who is who among the client's processes: the data process, the main window process, the
    /// window processes the data process launched, and this process's own role.
    /// </summary>
    public static class IPCMessageDispatcher
    {
        /// <summary>Last request id used by this process; take the next with Interlocked.Increment.</summary>
        public static int RequestID;

        /// <summary>Process id of the data process, which holds the services.</summary>
        public static int DataAppPID { get; set; }

        /// <summary>Process id of the main window process.</summary>
        public static int MainBuAppPID { get; set; }

        /// <summary>Role of this process, e.g. "happ".</summary>
        public static string CurrentProcessRole { get; set; }

        /// <summary>Window id of this process; "data" in the data process.</summary>
        public static string CurrentWindowId { get; set; }

        /// <summary>Window processes known to the data process, with their window ids.</summary>
        private static readonly ConcurrentDictionary<int, string> _buWindowIds = new ConcurrentDictionary<int, string>();

        /// <summary>
        /// Records a window process that the data process launched; the main one becomes MainBuAppPID.
        /// </summary>
        public static void AddBuPID(int pid, bool isMainBu, string windowId)
        {
            _buWindowIds[pid] = windowId;
            if (isMainBu)
            {
                MainBuAppPID = pid;
            }
        }

        /// <summary>
        /// Sends a message to one window process without waiting for a reply.
        /// </summary>
        public static void UniCastToBu(IPCDataRequest request, int buPid)
        {
            request.DstID = buPid;
            SharedMemoryIPCChannel.IPCPost(request);
        }
    }
}
