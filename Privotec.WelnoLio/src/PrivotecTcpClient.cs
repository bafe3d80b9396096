/*
 * Owns a single TCP connection to the message center and runs a dedicated reader thread on it. The
 * reader splits incoming bytes into BinaryPack frames: it reads a header, reads the body length it
 * gives, then reads the body. Heartbeat bodies are dropped. Bodies starting with 'A' are parsed as
 * a verification reply and raised through Verify, and all other bodies go out through BodyReplay.
 * _tcpClient is the shared state, and it is swapped atomically so that the read loop and explicit
 * disconnects close the socket at most once. Disconnected reports each teardown.
 */
using System;
using System.Linq;
using Privotec.Core.Protocols;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Privotec.WelnoLio
{
    public class PrivotecTcpClient : IDisposable
    {
        /// <summary>
        /// All events are raised on the reader thread, except Disconnected when Disconnect is
        /// called directly.
        /// </summary>
        public event Action<PrivotecTcpClient> Disconnected;
        public event VerifyEventHandler Verify;
        public event BodyReplyEventHandler BodyReplay;
        private Encoding _utf8Encod = Encoding.UTF8;

        private TcpClient _tcpClient;
        /// <summary>
        /// Returns false for a missing client. TcpClient.Connected reflects the state as of the
        /// last socket operation, so a dropped peer can still read as connected until the next read
        /// or write.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                try
                {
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

        private const char VERIFY_FLAG = 'A';
        private const int CONNECT_TIMEOUT = 5000;
        private const int SEND_TIMEOUT = 2000;
        /// <summary>
        /// Starts the read thread only after a successful connection. Any failure or a null client
        /// goes through Disconnect, which raises Disconnected even though no socket was opened.
        /// </summary>
        public async Task ConnectAsync(string host, int port)
        {
            try
            {
                _tcpClient = await PrivotecTcp.CreateTCPConnection(host, port, CONNECT_TIMEOUT);
                if (_tcpClient != null && _tcpClient.Connected)
                {
                    // Sets a 5 MB receive buffer. The send timeout is 2,000,000 milliseconds.
                    _tcpClient.ReceiveBufferSize = 1024 * 1024 * 5;
                    _tcpClient.SendTimeout = 1000 * 1000 * 2;
                    Logger.LogInfo(string.Format("MessageCenter connect {0}:{1} success", host, port));

                    CreateReadTask();
                }
                else
                {
                    Logger.LogWarn(string.Format("MessageCenter connect {0}:{1} failed", host, port));
                    Disconnect();
                }
            }
            catch (Exception ex)
            {
                Disconnect();
                Logger.LogError(string.Format("MessageCenter connect {0}:{1} failed:{2}", host, port, ex.ToString()));
            }
        }

        /// <summary>
        /// Writes synchronously on the caller's thread. A null _tcpClient or a write error lands in
        /// the catch and tears the connection down.
        /// </summary>
        public void SendData(byte[] data)
        {
            try
            {
                _tcpClient.GetStream().Write(data, 0, data.Length);
            }
            catch (Exception e)
            {
                Logger.LogFatal("MessageCenter SendData failed:" + e.ToString());
                Disconnect();
            }
        }

        /// <summary>
        /// Interlocked.Exchange lets only one caller obtain and close the socket. Disconnected is
        /// still raised on every call, including when the client was already gone.
        /// </summary>
        public void Disconnect()
        {
            var client = Interlocked.Exchange(ref _tcpClient, null);
            if (client != null)
            {
                client.Close();
            }

            Disconnected?.Invoke(this);
        }

        /// <summary>
        /// Closes only if _tcpClient still refers to this exact client. A reader from an older
        /// connection therefore cannot close a newer one, and Disconnected fires once per client.
        /// </summary>
        private void DisconnectClient(TcpClient client)
        {
            if (client != null && Interlocked.CompareExchange(ref _tcpClient, null, client) == client)
            {
                client.Close();
                Disconnected?.Invoke(this);
            }
        }

        private Task CreateReadTask()
        {
            return Task.Factory.StartNew(() =>
            {
                StartRead();
            }, TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// Runs until the peer closes, a frame is invalid or an exception occurs. Each of these
        /// ends in DisconnectClient for the captured client, and the stream is closed in finally.
        /// </summary>
        private void StartRead()
        {
            NetworkStream networkStream = null;
            // The reader keeps its own reference, because _tcpClient can be nulled or replaced
            // while it runs.
            TcpClient client = _tcpClient;

            try
            {
                networkStream = client.GetStream();
                while (true)
                {
                    var pack = new BinaryPack();

                    //读取包头
                    int actualReadHeadSize = ForceReadFullSize(networkStream, pack.FullBytes, 0, pack.HeadLength);
                    // Zero means the peer closed the connection before a full header arrived.
                    if (actualReadHeadSize == 0)
                    {
                        Logger.LogWarn("MessageCenter actualReadHeadSize empty");
                        DisconnectClient(client);
                        break;
                    }

                    // BinaryPack decodes the body length from the header just read. A zero or
                    // negative length ends the connection.
                    int targetBodySize = pack.BodyLength;
                    if (targetBodySize <= 0)
                    {
                        Logger.LogWarn("MessageCenter targetBodySize empty");
                        DisconnectClient(client);
                        break;
                    }
                    pack.ResizeBody(targetBodySize);

                    //读取包体
                    int actualReadBodySize = ForceReadFullSize(networkStream, pack.FullBytes, pack.BodyStartIndex, targetBodySize);
                    if (actualReadBodySize <= 0)
                    {
                        Logger.LogWarn("MessageCenter actualReadBodySize empty");
                        DisconnectClient(client);
                        break;
                    }
                    // Any 4-byte body counts as a heartbeat and is dropped before the flag check.
                    if (targetBodySize == Packet.HeartBeatLength)
                    {
                        //心跳
                        continue;
                    }
                    var realBody = SubByteArr(pack.FullBytes, pack.BodyStartIndex, targetBodySize);
                    // The first body byte selects the handler: 'A' for verification, anything else
                    // for business data.
                    if (pack.FullBytes[pack.BodyStartIndex] == (byte)VERIFY_FLAG)
                    {
                        //认证
                        ReceiveVerify(realBody);
                    }
                    else
                    {
                        //业务
                        BodyReplay?.Invoke(this, realBody);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("MessageCenter Error:" + ex.ToString());
                DisconnectClient(client);
            }
            finally
            {
                if (networkStream != null)
                {
                    networkStream.Close();
                }
            }
        }

        /// <summary>
        /// 读取 TCP 中完整的字节数
        /// </summary>
        /// <param name="networkStream"></param>
        /// <param name="buffer"></param>
        /// <param name="startIndex">开始写入的 buffer 下标</param>
        /// <param name="count">要读取的字节个数</param>
        /// <returns></returns>
        private int ForceReadFullSize(NetworkStream networkStream, byte[] buffer, int startIndex, int count)
        {
            // NetworkStream.Read can return fewer bytes than asked, so it loops until count bytes
            // are in place. If the peer closes partway, it returns 0 and the partial data is
            // discarded.
            int readLength = 0;//返回的实际长度
            while (readLength != count) //当未满
            {
                int writeIndex = startIndex + readLength;
                int unReadCount = count - readLength;
                int actualReadCount = networkStream.Read(buffer, writeIndex, unReadCount);
                if (actualReadCount == 0) return 0;

                readLength += actualReadCount;
            }

            return readLength;
        }

        #region Receive 展开此处的包体解析

        /// <summary>
        /// 解析认证结果
        /// </summary>
        /// <param name="data"></param>
        private void ReceiveVerify(byte[] data)
        {
            // Layout: a flag byte, a 2-byte key length, the key, a 2-byte value length, then the
            // value. The pre-increments read the lengths at indexes 1–2, so the key starts at 3.
            // For keyLength 5, the key is at 3–7, startIndex becomes 7, the value length is at
            // 8–9, and the value starts at 10.
            int startIndex = 0;
            var keyLengthBytes = new byte[] { data[++startIndex], data[++startIndex] };
            UInt16 keyLength = BitConverter.ToUInt16(keyLengthBytes, 0);
            var keyByte = new byte[keyLength];
            System.Array.Copy(data, startIndex + 1, keyByte, 0, keyLength);
            string keyStr = _utf8Encod.GetString(keyByte);
            startIndex += keyLength;

            var valLengthBytes = new byte[] { data[++startIndex], data[++startIndex] };
            UInt16 valLength = BitConverter.ToUInt16(valLengthBytes, 0);
            var valByte = new byte[valLength];
            System.Array.Copy(data, startIndex + 1, valByte, 0, valLength);
            string valStr = _utf8Encod.GetString(valByte);
            // The value holds key=value lines. Splitting on '\n' leaves a trailing '\r' on CRLF
            // lines, which is stripped below for VerifyCode.
            string[] strArr = valStr.Split('\n');

            Int32 reply = -1;
            foreach (var item in strArr)
            {
                string[] itemStr = item.Split('=');
                // Lines with more than one '=' are skipped. If VerifyCode appears more than once,
                // the last one wins.
                if (itemStr.Length == 2)
                {
                    string itemKey = itemStr.First();
                    string itemValue = itemStr.Last();

                    if (itemKey == LoginReply.verify_code && itemValue.Length > 0)
                    {
                        if (itemValue.Substring(itemValue.Length - 1, 1) == "\r")
                        {
                            itemValue = itemValue.Substring(0, itemValue.Length - 1);
                        }
                        // A non-numeric code throws. StartRead catches it and drops the
                        // connection.
                        reply = Int32.Parse(itemValue);
                    }
                }
            }

            // Codes 0 to 3 count as success. A missing VerifyCode leaves -1, which reports
            // failure.
            if (reply >= 0 && reply <= 3)
            {
                Verify?.Invoke(this, true);
            }
            else
            {
                Verify?.Invoke(this, false);
            }
        }

        /// <summary>
        /// Copies count bytes starting at start into a new array; the range must lie within source.
        /// </summary>
        private static byte[] SubByteArr(byte[] source, int start, int count)
        {
            byte[] result = new byte[count];
            for (int i = 0; i < count; i++)
            {
                result[i] = source[start + i];
            }

            return result;
        }

        #endregion

        /// <summary>
        /// Closes the connection and raises Disconnected through Disconnect.
        /// </summary>
        public void Dispose()
        {
            Disconnect();
            GC.SuppressFinalize(this);
        }
    }
}
