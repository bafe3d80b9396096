/*
 * Holds one TCP connection to a message-center server and turns its byte stream into events.
 * ConnectAsync opens the socket and starts a read loop on its own thread. For each frame, the loop
 * reads a fixed-size header into a BinaryPack, resizes it to the body length the header gives,
 * then reads the body. Four-byte bodies are dropped as heartbeats, bodies starting with 'A' are
 * parsed into a Verify event, and all others go to BodyReplay. The current TcpClient is the only
 * shared state and is swapped out atomically, so a given socket is closed by one caller.
 */
using System;
using System.Buffers.Binary;
using System.Security.Cryptography;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Text;
using System.Linq;
using Privotec.MqApi;

namespace Privotec.WelnoLio
{
    /// <summary>
    /// 回复认证信息回调
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="success">认证是否成功</param>
    public delegate void VerifyEventHandler(object sender, bool success);
    /// <summary>
    /// 回复推送消息
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="data">推送消息内容</param>
    public delegate void BodyReplyEventHandler(object sender, byte[] data);
    public class PrivotecTcpClient : IDisposable
    {
        const char VERIFY_FLAG = 'A';
        Encoding _utf8Encod = Encoding.UTF8;
        //accesser
        TcpClient? _tcpClient;

        const int CONNECT_TIMEOUT = 5000;
        const int SEND_TIMEOUT = 2000;
        /// <summary>
        /// 连接断开事件
        /// </summary>
        public event Action<PrivotecTcpClient> Disconnected;
        /// <summary>
        /// 认证事件
        /// </summary>
        public event VerifyEventHandler Verify;
        /// <summary>
        /// 推送消息事件
        /// </summary>
        public event BodyReplyEventHandler BodyReplay;
        /// <summary>
        /// 是否在线
        /// </summary>
        public bool IsConnected
        {
            get
            {
                try
                {
                    // A missing client or any exception from the property counts as offline.
                    // TcpClient.Connected reflects the last socket operation, so a silently
                    // dropped peer can still read as connected until a read or write fails.
                    if (_tcpClient == null)
                    {
                        return false;
                    }
                    return _tcpClient.Connected;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }
        /// <summary>
        /// 连接消息中心
        /// </summary>
        /// <param name="host">目标地址</param>
        /// <param name="port">目标端口</param>
        public async Task ConnectAsync(string host, int port)
        {
            try
            {
                // If the helper returns null or an unconnected client, Disconnect raises
                // Disconnected on this instance before ConnectAsync returns, so handlers attached
                // afterwards do not see that event.
                _tcpClient = await PrivotecTcp.CreateTCPConnection(host, port, CONNECT_TIMEOUT);
                if (_tcpClient != null && _tcpClient.Connected)
                {
                    // 5242880 bytes is 5 MiB. SendTimeout is in milliseconds, so SEND_TIMEOUT *
                    // 1000 sets 2,000,000 ms.
                    _tcpClient.ReceiveBufferSize = 5242880;
                    _tcpClient.SendTimeout = SEND_TIMEOUT * 1000;
                    Logger.LogInfo($"MessageCenter connect {host}:{port} success");
                    // The read loop is not awaited, so ConnectAsync returns as soon as the loop
                    // has been scheduled.
                    CreateReadTask();
                }
                else
                {
                    Logger.LogWarn($"MessageCenter connect {host}:{port} failed");
                    Disconnect();
                }
            }
            catch (Exception exp)
            {
                Disconnect();
                Logger.LogError($"MessageCenter connect {host}:{port} failed:{exp.ToString()}");
            }
        }
        /// <summary>
        /// 发送数据
        /// </summary>
        /// <param name="data">请求内容</param>
        public void SendData(byte[] data)
        {
            try
            {
                // With no client (never connected or already disconnected), the null access throws
                // and takes the same catch path, which calls Disconnect and raises Disconnected
                // again.
                _tcpClient.GetStream().Write(data, 0, data.Length);
            }
            catch (Exception exp)
            {
                Logger.LogFatal("MessageCenter SendData failed:" + exp.ToString());
                Disconnect();

            }
        }
        /// <summary>
        /// 断开连接
        /// </summary>
        public void Disconnect()
        {
            // Interlocked.Exchange lets exactly one of several concurrent callers obtain and close
            // the socket. Disconnected is raised on every call, even when the field was already
            // null.
            var client = Interlocked.Exchange(ref _tcpClient, null);
            if (client != null)
            {
                client.Close();
            }
            Disconnected?.Invoke(this);
        }

        private void DisconnectClient(TcpClient? client)
        {
            // Acts only if the field still holds this exact client. A read loop that ends after
            // Disconnect, or after the field points elsewhere, therefore neither closes another
            // socket nor raises Disconnected a second time.
            if (client != null && Interlocked.CompareExchange(ref _tcpClient, null, client) == client)
            {
                client.Close();
                Disconnected?.Invoke(this);
            }
        }
        /// <summary>
        /// 开始监听返回数据
        /// </summary>
        private Task CreateReadTask()
        {
            return Task.Factory.StartNew(() => StartRead(), TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// 开始监听返回数据
        /// </summary>
        private void StartRead()
        {
            NetworkStream? networkStream = null;
            // The client is captured once, so the loop keeps reading the socket it started with
            // and hands that same instance to DisconnectClient.
            TcpClient? client = _tcpClient;
            try
            {
                networkStream = client.GetStream();
                while (true)
                {
                    //读取包头数据
                    BinaryPack binaryPack = new BinaryPack();
                    // A fresh BinaryPack is used per frame: its header bytes are read into
                    // FullBytes first, and BodyLength is then taken from those bytes.
                    var targetHeadSize = binaryPack.HeadLength;
                    var actualReadHeadSize = ForceReadFullSize(networkStream, binaryPack.FullBytes, 0, targetHeadSize);
                    // Zero means the peer closed the stream before a full header arrived; the loop
                    // ends and the client is closed.
                    if (actualReadHeadSize == 0)
                    {
                        Logger.LogWarn($"MessageCenter actualReadHeadSize empty");
                        DisconnectClient(client);
                        break;
                    }
                    //读取包体数据

                    int targetBodySize = binaryPack.BodyLength;
                    // A header announcing a zero or negative body length ends the connection
                    // instead of reading an empty frame.
                    if (0 >= targetBodySize)
                    {
                        Logger.LogWarn($"MessageCenter targetBodySize empty");
                        DisconnectClient(client);
                        break;
                    }
                    // The buffer must be resized before the body read, since the body is written
                    // into FullBytes starting at BodyStartIndex.
                    binaryPack.ResizeBody(targetBodySize);
                    var actualReadBodySize = ForceReadFullSize(networkStream, binaryPack.FullBytes, binaryPack.BodyStartIndex, targetBodySize);
                    if (0 >= actualReadBodySize)
                    {
                        Logger.LogWarn($"MessageCenter actualReadBodySize empty");
                        DisconnectClient(client);
                        break;
                    }
                    // A body of exactly HeartBeatLength (4) bytes matches the four-byte tick count
                    // the session sends and is not raised as an event. Any other four-byte body is
                    // dropped the same way.
                    if (targetBodySize == Packet.HeartBeatLength) continue;
                    var bodyBytes = SubByteArr(binaryPack.FullBytes, binaryPack.BodyStartIndex, targetBodySize);
                    if (binaryPack.FullBytes[binaryPack.BodyStartIndex] == VERIFY_FLAG)
                    {
                        ReceiveVerify(bodyBytes);
                    }
                    else
                    {
                        // Handlers run on the read thread, so the next frame is read only after
                        // they return.
                        BodyReplay?.Invoke(this, bodyBytes);
                    }
                }
            }
            catch (Exception exp)
            {
                Logger.LogError("MessageCenter Error:" + exp.ToString());
                DisconnectClient(client);
            }
            finally
            {
                networkStream?.Close();
            }
        }
        /// <summary>
        /// 强制读取完buffer的目标长度
        /// </summary>
        /// <param name="networkStream"></param>
        /// <param name="buffer"></param>
        /// <param name="startIndex"></param>
        /// <param name="count"></param>
        /// <returns>0表示协议异常，需要停止读取</returns>
        private int ForceReadFullSize(NetworkStream networkStream, byte[] buffer, int startIndex, int count)
        {
            int readSize= 0;
            // NetworkStream.Read may return fewer bytes than requested, so this loops until count
            // bytes are in place. If Read returns 0, the peer has closed; the partial count is
            // discarded and 0 is returned. With count 0 the loop never runs and 0 is returned too.
            while (readSize != count)
            {
                int currIndex = startIndex + readSize;
                int unReadSize = count - readSize;
                int numberOfBytesRead = networkStream.Read(buffer, currIndex, unReadSize);
                if (0 == numberOfBytesRead)
                {
                    return 0;
                }
                readSize += numberOfBytesRead;
            }
            return readSize;
        }
        /// <summary>
        /// 处理认证回复信息
        /// </summary>
        /// <param name="data">认证信息字节数组</param>
        private void ReceiveVerify(byte[] data)
        {
            // Layout read here: byte 0 is the 'A' flag and bytes 1-2 hold a length L for the
            // result text, followed by L bytes of result. Two more bytes give a length M, followed
            // by M bytes of content. Lengths are decoded in the machine's byte order. With L = 2,
            // the result occupies bytes 3-4, position becomes 4, M sits in bytes 5-6 and the
            // content starts at byte 7. Data that is too short throws, and StartRead's catch then
            // disconnects.
            int position = 0;
            byte[] result_length_bytes = new byte[2]{ data[++position], data[++position] };
            UInt16 result_length = BitConverter.ToUInt16(result_length_bytes, 0);
            byte[] result_bytes = new byte[result_length];
            Array.Copy(data, position+1, result_bytes, 0, result_length);
            string result = _utf8Encod.GetString(result_bytes);
            position += result_length;
            byte[] content_length_bytes = new byte[2] { data[++position], data[++position] };
            UInt16 content_length = BitConverter.ToUInt16(content_length_bytes, 0);
            byte[] content_bytes = new byte[content_length];
            Array.Copy(data, position+1, content_bytes, 0, content_length);
            string content = _utf8Encod.GetString(content_bytes);
            // Content holds key=value lines. Lines containing a second '=' are ignored, and when
            // several VerifyCode lines appear, the last one wins.
            var lines = content.Split('\n');
            int verifycode=-1;
            foreach(var line in lines)
            {
                string[] keyvalue = line.Split('=');
                if(keyvalue.Length==2)
                {
                    string key = keyvalue.First();
                    string value = keyvalue.Last();
                    if(key== LoginReply.verify_code)
                    {
                        if(value.Length>0)
                        {
                            // A trailing '\r' from CRLF line endings is removed before parsing. A
                            // non-numeric value makes int.Parse throw, which StartRead catches and
                            // turns into a disconnect.
                            if (value.Substring(value.Length-1,1) == "\r")
                            {
                                value = value.Substring(0, value.Length - 1);
                            }
                            verifycode = int.Parse(value);
                        }
                    }
                }
            }
            // Codes 0 through 3 count as success, so VerifyCode=2 succeeds and VerifyCode=4 fails.
            // A missing VerifyCode leaves -1 and counts as failure.
            if(verifycode>=0 && verifycode <= 3)
            {
                Verify?.Invoke(this, true);
            }
            else
            {
                Verify?.Invoke(this, false);
            }
        }

        /// <summary>
        /// 截取数组
        /// </summary>
        /// <param name="source">原始数组</param>
        /// <param name="start">起始位置</param>
        /// <param name="count">截取数量</param>
        /// <returns>截取的数组</returns>
        private static byte[] SubByteArr(byte[] source, int start, int count)
        {
            var result = new byte[count];
            for (var i = 0; i < count; i++)
                result[i] = source[start + i];
            return result;
        }

        public void Dispose()
        {
            Disconnect();
            //当一个对象使用完成时，我们调用GC.SuppressFinalize()方法来告诉.net的垃圾收集器，这个对象所请求的资源已经被手动释放了，不需要垃圾收集器来调用析构函数了——这样垃圾收集器就不会再来调用这个对象的析构函数了，便可以立即将这个对象清理掉了。
            GC.SuppressFinalize(this);
        }
    }
}
