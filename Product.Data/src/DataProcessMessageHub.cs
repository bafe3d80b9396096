/*
 * Runs inside the data process as the receiving end of shared-memory IPC with BU app processes. It
 * launches each BU process, completes a named-event handshake with it, opens a channel pair per
 * process and routes incoming messages to handlers by data type. Dynamic calls and event
 * subscriptions go through an RPC dispatcher and event manager, while older quote requests and
 * push subscriptions go to the data center. Push jobs are tracked in a shared dictionary by job ID
 * along with the requesting PID, so pushes can be addressed and a process's jobs released when it
 * exits. Replies go back to the sender PID with the original request ID.
 */
namespace Product.Data
{
    using System.Buffers;
    using System.Collections.Concurrent;
    using System.Diagnostics;
    using System.IO;
    using Flight.Base;
    using Privotec.Core.Protocols;
    using Privotec.Util;
    using Privotec.Util.IPC;
    using Product.Base;
    using Jalsavan.Sdk;

    public static class DataProcessMessageHub
    {
        /// <summary>
        /// Executable started for each BU process, looked up in the application base directory.
        /// </summary>
        private const string BUSINESS_APP_NAME = "happ.exe";
        /// <summary>
        /// Keyed by push job ID. Entries are added on subscribe and removed on unsubscribe or when
        /// the owning process exits.
        /// </summary>
        private static ConcurrentDictionary<string, SubscribeParameter> _dicPushJobs = new();
        private static ConcurrentDictionary<string, MsgContent> _dicRequestBody = new();
        /// <summary>
        /// Milliseconds TryLaunchBuApp waits for a started BU process to signal the parent event
        /// before killing it.
        /// </summary>
        private const int WAIT_LAUNCH_PROCESS = 5000;

        private static readonly RpcServiceRequestDispatcher _dispatcher;
        private static readonly RpcServiceEventManager _eventManager;

        /// <summary>
        /// Maps the integer data type in a message header to its handler. OnReceiverHandle ignores
        /// any type not listed here, so a new message type needs an entry to be served.
        /// </summary>
        private static readonly Dictionary<int, Func<MsgContent, Task>> _requestHandlers = new()
        {
            [(int)IPCDataType.QuoteRequestV2] = HandleQuoteRequestV2,
            [(int)IPCDataType.QuoteRequestV3] = HandleQuoteRequestV3,
            [(int)IPCDataType.QuoteSubscribeV2] = HandleQuoteSubscribeV2,
            [(int)IPCDataType.QuoteUnSubscribe] = HandleQuoteUnSubscribe,
            [(int)IPCDataType.QuoteSubscribeV3] = HandleQuoteSubscribeV3,
            [(int)IPCDataType.DynamicCall] = HandleDynamicCall,
            [(int)IPCDataType.DynamicSubscribe] = HandleDynamicSubscribe,
        };

        /// <summary>
        /// Runs once, on first use of the type. If the recorded data-process PID is not this
        /// process, the exception surfaces as a TypeInitializationException, and the hub stays
        /// unusable in that process.
        /// </summary>
        static DataProcessMessageHub()
        {
            if (IPCMessageDispatcher.DataAppPID != Process.GetCurrentProcess().Id)
            {
                throw new Exception("DataProcessMessageHub can only be loaded by data process");
            }
            _dispatcher = new RpcServiceRequestDispatcher(AppService.ServiceProvider);
            _eventManager = new RpcServiceEventManager(AppService.ServiceProvider);
        }

        /// <summary>
        /// Runs the blocking launch on the thread pool, because it can wait up to
        /// WAIT_LAUNCH_PROCESS ms. Result code 0 carries the BU process ID, and -1 means the launch
        /// failed.
        /// </summary>
        public static async Task<ResultInfo<int>> TryLaunchBuAppAsync(LaunchAppArg arg) => await Task.Run(() =>
        {
            if (!TryLaunchBuApp(arg, out int buProcessId))
            {
                return new ResultInfo<int>(-1, "LaunchBuApp failed", 0);
            }
            return new ResultInfo<int>(0, "ok", buProcessId);
        });

        /// <summary>
        /// Starts a BU process and joins it to IPC. The child gets this PID and two fresh event
        /// names on its command line. The parent event is created before Start so the child can
        /// signal it. After that signal, the receiver and sender channels, exit monitoring and PID
        /// registration are set up, and only then is the child event set to let the child continue.
        /// Returns false on a missing executable, a timeout or an exception; buProcessId stays -1
        /// unless Start succeeded.
        /// </summary>
        public static bool TryLaunchBuApp(LaunchAppArg arg, out int buProcessId)
        {
            buProcessId = -1;
            try
            {
                var currentPId = Process.GetCurrentProcess().Id;
                // GUID "D" format gives event names unique to each launch, so concurrent launches
                // don't share handles.
                var parentEventName = Guid.NewGuid().ToString("D");
                var childEventName = Guid.NewGuid().ToString("D");
                var filePath = Path.Combine(ApplicationHelper.BaseDirectory, BUSINESS_APP_NAME);
                var arguments = $"--bu DataAppProcessId={currentPId} ParentEventName={parentEventName} ChildEventName={childEventName} IsMainBu={arg.IsMainBu} WindowId={arg.WindowId}";
                var startInfo = new ProcessStartInfo
                {
                    FileName = filePath,
                    WindowStyle = ProcessWindowStyle.Normal,
                    WorkingDirectory = ApplicationHelper.BaseDirectory,
                    Arguments = arguments,
                };
                LogHelper.Quote.LogInfo($"[TryLaunchBuApp] StartArgs: {arguments}");
                var process = new Process { StartInfo = startInfo };

                if (!File.Exists(filePath))
                {
                    LogHelper.Quote.LogError($"[TryLaunchBuApp] BU exe not found, FilePath={filePath}");
                    return false;
                }
                LogHelper.Quote.LogInfo($"[TryLaunchBuApp] BU exe exists, arguments: {startInfo.Arguments}");
                // Manual-reset and created before Start: once the child sets it, WaitOne returns
                // true even if the signal came before the wait began.
                using var parentEvent = new EventWaitHandle(false, EventResetMode.ManualReset, parentEventName);
                if (process.Start())
                {
                    buProcessId = process.Id;
                    LogHelper.Quote.LogInfo($"[TryLaunchBuApp] process.Start() returned true, BU_PID={buProcessId}, waiting for signal...");
                    if (!parentEvent.WaitOne(WAIT_LAUNCH_PROCESS))
                    {
                        bool hasExited = process.HasExited;
                        LogHelper.Quote.LogError($"[TryLaunchBuApp] launch BU app timeout, BU_PID={buProcessId}, waited={WAIT_LAUNCH_PROCESS}ms, " +
                            $"HasExited={hasExited}, ExitCode={(hasExited ? process.ExitCode : -1)}, " +
                            $"StartTime={process.StartTime}, Threads={(hasExited ? 0 : process.Threads.Count)}");
                        // Killed before any channel or registration exists for it, so nothing else
                        // needs undoing here.
                        process.Kill();
                        return false;
                    }
                    LogHelper.Quote.LogInfo($"[TryLaunchBuApp] BU process signaled, creating IPC channels, BU_PID={buProcessId}");
                    // The receiver reads messages from the BU process to this one and hands each
                    // to OnReceiverHandle; the sender carries replies and pushes the other way.
                    SharedMemoryIPCChannel.CreateReceiver(process.Id, currentPId, OnReceiverHandle);
                    SharedMemoryIPCChannel.CreateSender(currentPId, process.Id);
                    // On exit, each push job owned by that PID is stopped and removed, then both
                    // channel directions are released. Removing entries while enumerating a
                    // ConcurrentDictionary does not throw.
                    ProcessHelper.MonitorProcess(process.Id, () =>
                    {
                        LogHelper.Quote.LogInfo($"[TryLaunchBuApp] BU process exited, releasing IPC, BU_PID={process.Id}");
                        foreach (var pair in _dicPushJobs)
                        {
                            if (pair.Value.SrcPID == process.Id)
                            {
                                ReleasePushJob(pair.Key);
                            }
                        }
                        SharedMemoryIPCChannel.ReleaseConnection(process.Id, currentPId);
                        SharedMemoryIPCChannel.ReleaseConnection(currentPId, process.Id);
                    });
                    IPCMessageDispatcher.AddBuPID(process.Id, arg.IsMainBu, arg.WindowId);
                    // 允许uiProcess进一步初始化
                    using var childEvent = EventWaitHandle.OpenExisting(childEventName);
                    childEvent.Set();
                    LogHelper.Quote.LogInfo($"[TryLaunchBuApp] BU process launched successfully, BU_PID={buProcessId}, IsMainBu={arg.IsMainBu}");
                }
                else
                {
                    LogHelper.Quote.LogError($"[TryLaunchBuApp] process.Start() returned false, FilePath={filePath}");
                }
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError($"[TryLaunchBuApp] exception, IsMainBu={arg.IsMainBu}, WindowId={arg.WindowId}, ex={ex}");
                APMLogger.AddQuoteExceptionAndLocal(ex, "DataProcessMessageHub.TryLaunchBuApp", "");
                return false;
            }
        }

        /// <summary>
        /// Entry point for every message arriving on a BU receiver channel. Handler exceptions are
        /// logged here and no reply is posted, so the requester gets no response for that request
        /// ID.
        /// </summary>
        public static async Task OnReceiverHandle(MsgContent msg)
        {
            try
            {
                if (_requestHandlers.TryGetValue(msg.Header.DataType, out var handler))
                {
                    await handler(msg);
                    return;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError($"OnReceiverHandle exception:{ex}");
            }
        }

        private static async Task HandleDynamicCall(MsgContent msg)
        {
            long startTs = Stopwatch.GetTimestamp();
            try
            {
                object result = await _dispatcher.DispatchRequestAsync(msg.Body).ConfigureAwait(false);
                // Converts ticks to ms. With a Frequency of 10,000,000, a difference of 15,000,000
                // ticks gives 1500 ms, which exceeds 1000 and logs a warning.
                long elapsedMs = (Stopwatch.GetTimestamp() - startTs) * 1000 / Stopwatch.Frequency;
                if (elapsedMs > 1000)
                {
                    // The body is deserialized a second time only on the slow path, to name the
                    // interface and method in the log.
                    var request = ModelConverters.ConvertBytesToModel<RpcRequest>(msg.Body);
                    LogHelper.Quote.LogWarn($"HandleDynamicCall slow: {request?.InterfaceName}.{request?.MethodName}, RequestID:{msg.Header.RequestID}" +
                        $"elapsed:{elapsedMs}ms");
                }
                // The object result goes through the generic overload and is serialized by
                // ModelConverters.
                SendResponse(msg, result);
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError(ex.ToString());
            }
        }

        /// <summary>
        /// Subscribes or unsubscribes the sender PID to a named interface event, then posts an
        /// empty reply.
        /// </summary>
        private static async Task HandleDynamicSubscribe(MsgContent msg)
        {
            long tsStart = Stopwatch.GetTimestamp();
            try
            {
                var request = ModelConverters.ConvertBytesToModel<EventSubscriptionRequest>(msg.Body.ToArray());
                long subscribeElapsedMs = 0;
                long unSubscribeElapsedMs = 0;
                if (request.IsSubscribe)
                {
                    _eventManager.Subscribe(msg.Header.SrcPID, request.InterfaceName, request.EventName);
                    subscribeElapsedMs = (Stopwatch.GetTimestamp() - tsStart) * 1000 / Stopwatch.Frequency;
                    // Restarting the timestamp makes sendElapsedMs cover only SendResponse, so the
                    // 50 ms warning checks that step alone.
                    tsStart = Stopwatch.GetTimestamp();
                }
                else
                {
                    _eventManager.Unsubscribe(msg.Header.SrcPID, request.InterfaceName, request.EventName);
                    unSubscribeElapsedMs = (Stopwatch.GetTimestamp() - tsStart) * 1000 / Stopwatch.Frequency;
                    tsStart = Stopwatch.GetTimestamp();
                }
                SendResponse(msg);
                long sendElapsedMs = (Stopwatch.GetTimestamp() - tsStart) * 1000 / Stopwatch.Frequency;
                if (sendElapsedMs > 50)
                {
                    LogHelper.Quote.LogWarn($"HandleDynamicSubscribe slow: {request?.InterfaceName}.{request?.EventName},IsSubscribe: {request?.IsSubscribe} ,RequestID:{msg.Header.RequestID}" +
                        $"subscribeElapsed:{subscribeElapsedMs}ms, unSubscribeElapsed:{unSubscribeElapsedMs}ms, elapsed:{sendElapsedMs}ms");
                }
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError(ex.ToString());
            }
        }

        #region OLD RPC

        /// <summary>
        /// Body is a UTF-8 string, and the reply is the data center response's binary pack. A
        /// byte[] argument binds to the non-generic SendResponse, so the bytes are sent as they
        /// are.
        /// </summary>
        private static async Task HandleQuoteRequestV2(MsgContent msg)
        {
            var reqData = System.Text.Encoding.UTF8.GetString(msg.Body.ToArray());
            var rsp = (DataResponse)await NewProtocol.DataCenter.RequestDataV2Async(reqData).ConfigureAwait(false);
            var bytes = rsp.ExportBinaryPack();
            SendResponse(msg, bytes?.FullBytes);
        }
        private static async Task HandleQuoteRequestV3(MsgContent msg)
        {
            var reqData = System.Text.Encoding.UTF8.GetString(msg.Body.ToArray());
            var rsp = (DataResponse)await NewProtocol.DataCenter.RequestDataV3Async(reqData).ConfigureAwait(false);
            var bytes = rsp.ExportBinaryPack();
            SendResponse(msg, bytes?.FullBytes);
        }

        /// <summary>
        /// Starts a V2 push job. A bad job is not registered, and an empty ID string is returned. A
        /// good job's ID is copied into a zero-padded 36-byte prefix used on every push, and its
        /// pushes go out as QuoteSubscribe via PushJob_Pushed.
        /// </summary>
        private static async Task HandleQuoteSubscribeV2(MsgContent msg)
        {
            var reqData = System.Text.Encoding.UTF8.GetString(msg.Body.ToArray());
            var job = NewProtocol.DataCenter.SubscribeDataV2Async(reqData);
            string jobId = string.Empty;
            if (!job.IsBad)
            {
                jobId = job.ID;
                byte[] pushIdByte = new byte[36];
                // Encoding.GetBytes throws if the ID needs more than 36 bytes, while shorter IDs
                // leave trailing zero bytes.
                System.Text.Encoding.UTF8.GetBytes(jobId, 0, jobId.Length, pushIdByte, 0);
                _dicPushJobs[jobId] = new SubscribeParameter
                {
                    SrcPID = msg.Header.SrcPID,
                    PushJob = job,
                    PushIdBytes = pushIdByte,
                };
                job.Pushed += PushJob_Pushed;
            }
            SendResponse(msg, System.Text.Encoding.UTF8.GetBytes(jobId));
        }

        /// <summary>
        /// A job ID that is not registered gets no reply.
        /// </summary>
        private static async Task HandleQuoteUnSubscribe(MsgContent msg)
        {
            var reqData = System.Text.Encoding.UTF8.GetString(msg.Body.ToArray());
            if (_dicPushJobs.TryGetValue(reqData, out var param))
            {
                ReleasePushJob(reqData);
                SendResponse(msg);
            }
        }

        /// <summary>
        /// Both push handlers are detached because the job may have come from V2 or V3; removing a
        /// handler that was never attached does nothing. TryRemove makes a second release of the
        /// same ID a no-op.
        /// </summary>
        private static void ReleasePushJob(string jobId)
        {
            if (_dicPushJobs.TryRemove(jobId, out var param) && param.PushJob != null)
            {
                param.PushJob.Stop();
                param.PushJob.Pushed -= PushJob_Pushed;
                param.PushJob.Pushed -= PushJob_Pushed1;
            }
        }

        /// <summary>
        /// V3 variant: every returned job is registered and its ID returned without an IsBad check,
        /// and its pushes go out as V2ReceiverQuoteSubscribe via PushJob_Pushed1.
        /// </summary>
        private static async Task HandleQuoteSubscribeV3(MsgContent msg)
        {
            var reqData = System.Text.Encoding.UTF8.GetString(msg.Body.ToArray());
            var job = NewProtocol.DataCenter.SubscribeDataV3Async(reqData);
            string jobId = job.ID;
            byte[] pushIdByte = new byte[36];
            System.Text.Encoding.UTF8.GetBytes(jobId, 0, jobId.Length, pushIdByte, 0);
            _dicPushJobs[jobId] = new SubscribeParameter
            {
                SrcPID = msg.Header.SrcPID,
                PushJob = job,
                PushIdBytes = pushIdByte,
            };
            job.Pushed += PushJob_Pushed1;
            SendResponse(msg, System.Text.Encoding.UTF8.GetBytes(jobId));
        }

        /// <summary>
        /// Addresses the reply to the requester and echoes its data type and request ID so the
        /// caller can match it.
        /// </summary>
        private static void SendResponse<T>(MsgContent msg, T response)
        {
            byte[] bytes = ModelConverters.SerializeToBytes(response!);
            SharedMemoryIPCChannel.IPCPost(new IPCDataRequest
            {
                DstID = msg.Header.SrcPID,
                DataType = (IPCDataType)msg.Header.DataType,
                RequestID = msg.Header.RequestID,
                Content = bytes,
            });
        }

        /// <summary>
        /// Sends the raw bytes, or no content when bytes is null.
        /// </summary>
        private static void SendResponse(MsgContent msg, byte[]? bytes = null)
        {
            SharedMemoryIPCChannel.IPCPost(new IPCDataRequest
            {
                DstID = msg.Header.SrcPID,
                DataType = (IPCDataType)msg.Header.DataType,
                RequestID = msg.Header.RequestID,
                Content = bytes,
            });
        }

        private static void PushJob_Pushed(DataPushJob pushJob, DataResponse rsp) =>
            HandlePushJob(pushJob, rsp, IPCDataType.QuoteSubscribe);

        private static void PushJob_Pushed1(DataPushJob pushJob, DataResponse rsp) =>
            HandlePushJob(pushJob, rsp, IPCDataType.V2ReceiverQuoteSubscribe);

        /// <summary>
        /// A push frame is the 36-byte job-ID prefix followed by the response pack, and pushes for
        /// already released jobs are dropped. For example, a 100-byte pack gives totalSize 136.
        /// Rent may return a larger array, such as 256 bytes, so ContentLength tells the channel
        /// how many bytes are valid and IsPooled marks the buffer as rented.
        /// </summary>
        private static void HandlePushJob(DataPushJob pushJob, DataResponse rsp, IPCDataType dataType)
        {
            if (_dicPushJobs.TryGetValue(pushJob.ID, out var param))
            {
                byte[] subBytesArray = rsp.ExportBinaryPack().FullBytes;
                int totalSize = 36 + subBytesArray.Length;
                var rentedBytes = ArrayPool<byte>.Shared.Rent(totalSize);
                Buffer.BlockCopy(param.PushIdBytes, 0, rentedBytes, 0, 36);
                Buffer.BlockCopy(subBytesArray, 0, rentedBytes, 36, subBytesArray.Length);
                SharedMemoryIPCChannel.IPCPost(new IPCDataRequest
                {
                    DstID = param.SrcPID,
                    DataType = dataType,
                    Content = rentedBytes,
                    ContentLength = totalSize,
                    IsPooled = true
                });
            }
        }

        #endregion
    }
}
