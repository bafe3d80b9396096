using System.Buffers;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace Privotec.Util.IPC
{
    /// <summary>
    /// The channel over which the client's processes on one machine send each other requests,
    /// replies and pushes. Each process that receives listens on one loopback TCP port and
    /// publishes it in the file &lt;temp&gt;/Privotec/ipc/&lt;pid&gt;.port, so a sender finds a
    /// process by its id alone; this works alike on Windows and under Mono on Linux, where named
    /// shared memory is not available. Each direction between two processes is one connection.
    /// Frame: int32 length of the rest, int32 DataType, int32 RequestID, int32 source pid,
    /// int32 target pid, one flag byte (1 = request awaiting a reply), then the body.
    /// </summary>
    public static class SharedMemoryIPCChannel
    {
        private const int HeaderSize = 17;
        private const int DefaultTimeOut = 3000;

        private static readonly int _currentPid = Process.GetCurrentProcess().Id;
        private static readonly object _listenLock = new object();
        private static readonly object _connectLock = new object();
        private static TcpListener _listener;

        /// <summary>Receive handlers keyed by the sending process id.</summary>
        private static readonly ConcurrentDictionary<int, Func<MsgContent, Task>> _receivers = new ConcurrentDictionary<int, Func<MsgContent, Task>>();

        /// <summary>Open connections keyed by the target process id.</summary>
        private static readonly ConcurrentDictionary<int, TcpClient> _senders = new ConcurrentDictionary<int, TcpClient>();

        /// <summary>Requests waiting for their reply, keyed by target process id and request id.</summary>
        private static readonly ConcurrentDictionary<long, TaskCompletionSource<MsgContent>> _pending = new ConcurrentDictionary<long, TaskCompletionSource<MsgContent>>();

        private static string ChannelDirectory => Path.Combine(Path.GetTempPath(), "Privotec", "ipc");

        private static string PortFile(int pid) => Path.Combine(ChannelDirectory, pid + ".port");

        private static long PendingKey(int pid, int requestId) => ((long)pid << 32) | (uint)requestId;

        /// <summary>
        /// Hands every message that process srcPid sends to this process (dstPid) to handler,
        /// except the replies to this process's own requests.
        /// </summary>
        public static void CreateReceiver(int srcPid, int dstPid, Func<MsgContent, Task> handler)
        {
            _receivers[srcPid] = handler;
            EnsureListening();
        }

        /// <summary>
        /// Opens the connection from this process (srcPid) to dstPid. If dstPid does not listen
        /// yet, the first message to it connects.
        /// </summary>
        public static void CreateSender(int srcPid, int dstPid)
        {
            if (srcPid == _currentPid)
            {
                GetSender(dstPid);
            }
        }

        /// <summary>
        /// Drops one direction between two processes: the connection to dstPid when this process
        /// sends, the receive handler for srcPid when this process receives.
        /// </summary>
        public static void ReleaseConnection(int srcPid, int dstPid)
        {
            if (srcPid == _currentPid && _senders.TryRemove(dstPid, out var client))
            {
                client.Close();
            }
            if (dstPid == _currentPid)
            {
                _receivers.TryRemove(srcPid, out _);
            }
        }

        /// <summary>
        /// Sends a message to request.DstID without waiting for a reply. A reply to a request
        /// keeps the request's RequestID.
        /// </summary>
        public static void IPCPost(IPCDataRequest request)
        {
            Send(request, false);
        }

        /// <summary>
        /// Sends a request and waits up to request.TimeOut ms for its reply.
        /// </summary>
        public static MsgContent IPCRequest(IPCDataRequest request)
        {
            return IPCRequestAsync(request).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Sends a request; the task ends with the reply, or with a response marked
        /// IsTimeOutResponse when none came within request.TimeOut ms or the target could not be
        /// reached.
        /// </summary>
        public static Task<MsgContent> IPCRequestAsync(IPCDataRequest request)
        {
            EnsureListening();
            var tcs = new TaskCompletionSource<MsgContent>(TaskCreationOptions.RunContinuationsAsynchronously);
            var key = PendingKey(request.DstID, request.RequestID);
            _pending[key] = tcs;
            if (!Send(request, true))
            {
                _pending.TryRemove(key, out _);
                tcs.TrySetResult(TimeOutResponse(request));
                return tcs.Task;
            }
            var timeOut = request.TimeOut > 0 ? request.TimeOut : DefaultTimeOut;
            Task.Delay(timeOut).ContinueWith(_ =>
            {
                if (_pending.TryRemove(key, out var waiting))
                {
                    waiting.TrySetResult(TimeOutResponse(request));
                }
            }, TaskScheduler.Default);
            return tcs.Task;
        }

        private static MsgContent TimeOutResponse(IPCDataRequest request) => new MsgContent
        {
            Header = new MsgHeader
            {
                DataType = (int)request.DataType,
                RequestID = request.RequestID,
                SrcPID = request.DstID,
            },
            IsTimeOutResponse = true,
        };

        private static bool Send(IPCDataRequest request, bool isRequest)
        {
            try
            {
                var length = request.Content == null ? 0 : (request.ContentLength > 0 ? request.ContentLength : request.Content.Length);
                var frame = new byte[4 + HeaderSize + length];
                WriteInt(frame, 0, HeaderSize + length);
                WriteInt(frame, 4, (int)request.DataType);
                WriteInt(frame, 8, request.RequestID);
                WriteInt(frame, 12, _currentPid);
                WriteInt(frame, 16, request.DstID);
                frame[20] = (byte)(isRequest ? 1 : 0);
                if (length > 0)
                {
                    Buffer.BlockCopy(request.Content, 0, frame, 4 + HeaderSize, length);
                }
                // A connection left broken by a restarted or exited peer is dropped and opened
                // once more.
                for (int attempt = 0; attempt < 2; attempt++)
                {
                    var client = GetSender(request.DstID);
                    if (client == null)
                    {
                        return false;
                    }
                    try
                    {
                        lock (client)
                        {
                            client.GetStream().Write(frame, 0, frame.Length);
                        }
                        return true;
                    }
                    catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException || ex is InvalidOperationException || ex is SocketException)
                    {
                        if (_senders.TryRemove(request.DstID, out var broken))
                        {
                            broken.Close();
                        }
                    }
                }
                return false;
            }
            finally
            {
                if (request.IsPooled && request.Content != null)
                {
                    ArrayPool<byte>.Shared.Return(request.Content);
                }
            }
        }

        private static TcpClient GetSender(int dstPid)
        {
            if (_senders.TryGetValue(dstPid, out var client))
            {
                return client;
            }
            lock (_connectLock)
            {
                if (_senders.TryGetValue(dstPid, out client))
                {
                    return client;
                }
                int port;
                try
                {
                    if (!int.TryParse(File.ReadAllText(PortFile(dstPid)).Trim(), out port))
                    {
                        return null;
                    }
                }
                catch (IOException)
                {
                    return null;
                }
                client = new TcpClient { NoDelay = true };
                try
                {
                    client.Connect(IPAddress.Loopback, port);
                }
                catch (SocketException)
                {
                    client.Close();
                    return null;
                }
                _senders[dstPid] = client;
                return client;
            }
        }

        private static void EnsureListening()
        {
            if (_listener != null)
            {
                return;
            }
            lock (_listenLock)
            {
                if (_listener != null)
                {
                    return;
                }
                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                var port = ((IPEndPoint)listener.LocalEndpoint).Port;
                Directory.CreateDirectory(ChannelDirectory);
                var portFile = PortFile(_currentPid);
                var tempFile = portFile + "." + Guid.NewGuid().ToString("N");
                File.WriteAllText(tempFile, port.ToString());
                if (File.Exists(portFile))
                {
                    File.Delete(portFile);
                }
                File.Move(tempFile, portFile);
                AppDomain.CurrentDomain.ProcessExit += (s, e) =>
                {
                    try { File.Delete(portFile); } catch (IOException) { }
                };
                new Thread(AcceptLoop) { IsBackground = true, Name = "IPC accept" }.Start(listener);
                _listener = listener;
            }
        }

        private static void AcceptLoop(object state)
        {
            var listener = (TcpListener)state;
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception ex) when (ex is SocketException || ex is ObjectDisposedException || ex is InvalidOperationException)
                {
                    return;
                }
                client.NoDelay = true;
                new Thread(ReadLoop) { IsBackground = true, Name = "IPC receive" }.Start(client);
            }
        }

        private static void ReadLoop(object state)
        {
            using (var client = (TcpClient)state)
            {
                try
                {
                    var stream = client.GetStream();
                    var lengthBytes = new byte[4];
                    while (ReadExactly(stream, lengthBytes, 4))
                    {
                        var length = BitConverter.ToInt32(lengthBytes, 0);
                        if (length < HeaderSize)
                        {
                            return;
                        }
                        var frame = new byte[length];
                        if (!ReadExactly(stream, frame, length))
                        {
                            return;
                        }
                        Deliver(new MsgContent
                        {
                            Header = new MsgHeader
                            {
                                DataType = BitConverter.ToInt32(frame, 0),
                                RequestID = BitConverter.ToInt32(frame, 4),
                                SrcPID = BitConverter.ToInt32(frame, 8),
                                IsRequest = frame[16] != 0,
                            },
                            Body = new ArraySegment<byte>(frame, HeaderSize, length - HeaderSize),
                        });
                    }
                }
                catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException || ex is SocketException)
                {
                }
            }
        }

        /// <summary>
        /// A reply completes the request waiting for it; anything else goes to the receive handler
        /// of its sender, on the thread pool, and is dropped when there is none.
        /// </summary>
        private static void Deliver(MsgContent msg)
        {
            var header = msg.Header;
            if (!header.IsRequest && header.RequestID != 0 && _pending.TryRemove(PendingKey(header.SrcPID, header.RequestID), out var waiting))
            {
                waiting.TrySetResult(msg);
                return;
            }
            if (_receivers.TryGetValue(header.SrcPID, out var handler))
            {
                Task.Run(() => handler(msg));
            }
        }

        private static bool ReadExactly(Stream stream, byte[] buffer, int count)
        {
            var read = 0;
            while (read < count)
            {
                var n = stream.Read(buffer, read, count - read);
                if (n == 0)
                {
                    return false;
                }
                read += n;
            }
            return true;
        }

        private static void WriteInt(byte[] buffer, int offset, int value)
        {
            buffer[offset] = (byte)value;
            buffer[offset + 1] = (byte)(value >> 8);
            buffer[offset + 2] = (byte)(value >> 16);
            buffer[offset + 3] = (byte)(value >> 24);
        }
    }
}
