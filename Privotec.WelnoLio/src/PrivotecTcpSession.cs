/*
 * Process-wide session with the message center, built on PrivotecTcpClient. DoConnect opens a
 * connection to the current server and sends the user token. It then waits up to three seconds for
 * Client_Verify, which subscribes to pushes on success. Incoming business frames are parsed in
 * HandleNotificationReply. Push messages for appid 43 are forwarded to NetMqCenter or handed to
 * log handling, and their ids are acknowledged in one reply. CheckSession, started once by
 * StartConnect, sends heartbeats and reconnects, rotating through ServerInfoCollection when the
 * session drops. Outgoing text requests carry an increasing instid.
 */
using Privotec.MqApi;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using Privotec.Core.Protocols;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Privotec.Util;

namespace Privotec.WelnoLio
{
    public class PrivotecTcpSession
    {
        /// <summary>
        /// Used only to encode the auth token. Text requests go through Packet, which encodes with
        /// GBK.
        /// </summary>
        private Encoding _gbkEncoding = Encoding.GetEncoding("GB2312");

        private static PrivotecTcpSession _current = null;
        private static object _lock = new object();
        private PrivotecTcpClient _privotecTcpClient;
        private ServerInfoCollection _server;
        private bool _isAuthSuccess;
        #region 包体解析标识

        private const string ACTION_LOGIN_STR = "action=login";
        private const string ERROR_CODE_STR = "errorcode=0";
        private const string ACTION_PUSH_MSG_STR = "action=pushmsgs";
        private const string RETTYPE_JSON_STR = "rettype=json";
        private const string PUSH_MSGS_STR = "PushMsgs";
        private const string APPID_STR = "appid";
        private const string FUTURE_FLAG = "43";
        private const string PUSHID_STR = "id";
        private const string AID_STR = "aid";
        private const string PROTOCOL_STR = "protocol";
        #endregion

        #region 与消息中心交互的包体格式

        private const string CHECK_REPLY_STR = "instid={0}\nmethod=udns\naction=updatecheckstatus\npushids={1}\0";
        private const string MSG_REPLY_STR = "instid={0}\nmethod=udns\naction=pushmsgs\npushids={1}\n\0";
        private const string SUBSCRIPTION_STR = "instid={0}\nmethod=udns\naction=login\nappid={1}\0";
        private const string STOP_SUBSCRIPTION_STR = "instid={0}\nmethod=udns\naction=logout\0";
        #endregion

        /// <summary>
        /// Starts at zero with a maximum of one. Client_Verify releases it and DoConnect waits on
        /// it, which is how the connect path learns the verification result.
        /// </summary>
        private SemaphoreSlim _authLock { get; } = new SemaphoreSlim(0, 1);
        /// <summary>
        /// Holds the time of the last heartbeat sent. Because it is initialized at construction,
        /// the first heartbeat cannot go out within 60 seconds of creation.
        /// </summary>
        private DateTime _heatBeatTime { get; set; } = DateTime.Now;
        private const int RESPONSE_TIMEOUT = 3 * 1000;
        private const int START_DELAY = 10 * 1000; //消息中心启动后多少秒开启定时检查
        private const int CHECK_DELAY = 5 * 1000; //定时检查时间
        private const int HEAT_BEAT_TIME = 60;//心跳检测时间

        public bool IsOnline
        {
            get
            {
                return _privotecTcpClient != null && _privotecTcpClient.IsConnected;
            }
        }

        /// <summary>
        /// Lazily created with double-checked locking. The setter replaces the instance without
        /// taking the lock.
        /// </summary>
        public static PrivotecTcpSession Current
        {
            get
            {
                if (_current == null)
                {
                    lock (_lock)
                    {
                        if (_current == null)
                        {
                            _current = new PrivotecTcpSession();
                        }
                    }
                }
                return _current;
            }

            set
            {
                _current = value;
            }
        }

        /// <summary>
        /// _isAuthSuccess is written before the semaphore is released, so DoConnect sees the result
        /// as soon as its wait returns.
        /// </summary>
        private void Client_Verify(object sender, bool success)
        {
            _isAuthSuccess = success;
            _authLock.Release();
            HandleVerify(success);
        }

        private void Client_BodyReplay(object sender, byte[] data)
        {
            HandleNotificationReply(data);
        }

        /// <summary>
        /// Detaches from a client that has gone down, so a stale connection no longer drives this
        /// session.
        /// </summary>
        private void Client_Disconnected(PrivotecTcpClient client)
        {
            if (client == null)
            {
                return;
            }

            client.Verify -= Client_Verify;
            client.BodyReplay -= Client_BodyReplay;
            client.Disconnected -= Client_Disconnected;
        }

        /// <summary>
        /// Starts at a random server. It skips forward once if that server is a test server. An
        /// empty list makes the modulo by zero throw.
        /// </summary>
        public void InitServers(List<ServerInfo> infolist)
        {
            _server = new ServerInfoCollection(infolist);//传递新值，不再附带引用
            var index = new Random().Next() % _server.Count();
            _server.SetCurrent(index);
            if (_server.Current().IsTestServer)
            {
                _server.Next();
            }
        }

        /// <summary>
        /// The watchdog starts only after the first connect attempt has finished, whether or not it
        /// succeeded.
        /// </summary>
        public async void StartConnect()
        {
            await DoConnect();
            Task.Factory.StartNew(CheckSession, TaskCreationOptions.LongRunning);//开启守护线程
        }

        /// <summary>
        /// The logout goes out on the old connection before the chosen server is moved to the front
        /// and a new connection is made.
        /// </summary>
        public async void SwitchServer(ServerInfo info)
        {
            StopSubscription();//关闭推送
            Logger.LogWarn("手动切换消息中心站点" + info.Ip + ":" + info.Port);
            // FindInfo maps the given address to the collection's own entry, so SetCurrent can
            // find it in the list.
            info = _server.FindInfo(info);
            _server.SetCurrent(info);
            await DoConnect();
        }

        public void SendCheckReply(string pushId)
        {
            // pushId fills both the instid and the pushids fields.
            string data = string.Format(CHECK_REPLY_STR, pushId, pushId);
            SendData(data);
        }

        /// <summary>
        /// Encodes with GBK and adds the 13-byte header before sending.
        /// </summary>
        public void SendData(string Str)
        {
            byte[] bytes = Packet.StringToBytes(Str);
            Packet.AddPacketHeader(ref bytes);
            SendData(bytes);
        }

        /// <summary>
        /// Requires a client created by DoConnect; before that, _privotecTcpClient is null.
        /// </summary>
        public void SendData(byte[] data)
        {
            _privotecTcpClient.SendData(data);
        }

        public void DisConnect()
        {
            if (_privotecTcpClient != null)
            {
                _privotecTcpClient.Disconnect();
            }
        }

        /// <summary>
        /// On success it subscribes to pushes. The result is posted to NetMqCenter either way. On
        /// failure, DoConnect disconnects and CheckSession handles the retry.
        /// </summary>
        private void HandleVerify(bool success)
        {      
            if (success)
            {
                StartSubscription();
            }
            else
            {
                Logger.LogError("消息中心VerifyCallBack认证失败，即将进行重连");
            }

            NetMqCenter.Instance.SendMessage(new MsgData(HelperMsgType.JY_HELPER_MESSAGE_CENTER_VERIFY, success.ToString()));
        }
        /// <summary>
        /// Makes log-notification handling (aid 4010) run one at a time, even across overlapping
        /// replies.
        /// </summary>
        private readonly AsyncLock _threadAsyncLock = new AsyncLock();
        /// <summary>
        /// 远程推送处理
        /// </summary>
        /// <param name="replyData"></param>
        /// <returns></returns>
        public async Task HandleNotificationReply(byte[] replyData)
        {
            try
            {
                // A frame is a UTF-8 text head up to the first zero byte, followed by binary data.
                int totalLength = replyData.Length;
                //索引使用，空字符的位置索引
                int zeroindex = replyData.ToList().FindIndex(item => item == 0);

                //字符串内容
                byte[] dataBytes = replyData.Take(zeroindex).ToArray();
            
                string replyStr = Encoding.UTF8.GetString(dataBytes);

                // A login reply without errorcode=0 drops the connection, so the watchdog
                // reconnects. A successful login reply needs no further handling.
                if (replyStr.Contains(ACTION_LOGIN_STR))
                {
                    //断开重连
                    if (replyStr.Contains(ERROR_CODE_STR) == false)
                    {
                        DisConnect();
                    }

                    return;
                }

                //非法的登录非登陆数据
                if (!replyStr.Contains(ACTION_PUSH_MSG_STR)
                    || !replyStr.Contains(RETTYPE_JSON_STR)
                    || !replyStr.Contains(ERROR_CODE_STR))
                {
                    string data = string.Concat("消息中心解析异常：", BitConverter.ToString(replyData));
                    Logger.LogError(data);
                    return;
                }
                // Only push-message replies that requested JSON and carry errorcode=0 reach here.
                await HandleMessage(replyData, zeroindex, totalLength);
            }
            catch (Exception ex)
            {
                Logger.LogError("消息中心解析异常：" + BitConverter.ToString(replyData));
                TraceIDControl.instance.AddErrorTraceAndLog(ex, "HandleNotificationReply", ex.ToString()??"");
            }
        }
        private async Task HandleMessage(byte[] replyData, int zeroindex, int totalLength)
        {
            // Takes the bytes after the zero separator. The first four of these are a fixed field
            // that is skipped; the rest is JSON.
            byte[] messageBytes = replyData.Skip(zeroindex + 1).Take(totalLength - zeroindex - 1).ToArray();

            //4 位固定
            string jsonStr = Encoding.UTF8.GetString(messageBytes.Skip(4).ToArray());
            List<string> pushids = new List<string>();
            // A JSON part of four characters or fewer is ignored and nothing is acknowledged.
            if (jsonStr.Length <= 4)
            {
                return;
            }
            // PushMsgs must be an array of objects carrying appid, id, aid and protocol.
            JToken jsonObj = JObject.Parse(jsonStr)[PUSH_MSGS_STR];
            foreach (JToken item in jsonObj)
            {
                try
                {
                    // Only messages for appid "43", the same value sent when subscribing, are
                    // handled.
                    if (item[APPID_STR].ToString() != FUTURE_FLAG)
                    {
                        continue;
                    }
                    // The id is recorded before aid and protocol are read. If a later step throws,
                    // the empty catch swallows it and the message is still acknowledged.
                    var pushid = item[PUSHID_STR].ToString();

                    pushids.Add(pushid);
                    //推送ID
                    var aid = item[AID_STR].ToString();
                    var PushData = item[PROTOCOL_STR].ToString();//推送内容
                    var Items = JToken.Parse(PushData);
                    if (aid == "4001" || aid == "4002")//消息推送
                    {
                        // When the main application is not running, the 4001/4002 message is still
                        // forwarded but not acknowledged.
                        if (HappData.IsHappRun == false)
                        {
                            pushids.Remove(pushid);
                        }

                        MessageData msgData = new MessageData(aid, pushid, PushData);
                        var data = new MsgData(HelperMsgType.HELPER_MESSAGE_CENTER_NOTIFICATION_RECEVIED, JsonHelper.SerializeObjectByModel(msgData));//处理历史记录
                        NetMqCenter.Instance.SendMessage(data);
                        continue;
                    }

                    if (aid == "4010")
                    {
                        // The lock is held across the await, so a second 4010 message waits until
                        // the first has been logged.
                        using (await _threadAsyncLock.LockAsync())
                        {
                            Logger.LogInfo("开始处理日志消息！！！---" + DateTime.Now.ToString());
                          await LogNotification.LogHandleAsync(Items, HappData.UserId);
                        }
                        continue;
                    }
                }
                catch (Exception)
                {
                }
            }
            // The handled ids are joined with commas and acknowledged in a single reply. For ids 7
            // and 9, pidStr becomes "7,9".
            if (pushids.Count==0) { return; }
            var pidStr = string.Empty;
            foreach (var pid in pushids)
            {
                pidStr += pid + ",";
            }
            pidStr = pidStr.Substring(0, pidStr.Length - 1);//获得去掉最后一个,的字符串
            IncreaseInstanceID();
            string str = string.Format(MSG_REPLY_STR, _instid.ToString(), pidStr);
            SendData(str);
        }

        private void StartSubscription()
        {
            IncreaseInstanceID();
            string str = string.Format(SUBSCRIPTION_STR, _instid.ToString(), FUTURE_FLAG);
            SendData(str);
        }

        private void StopSubscription()
        {
            IncreaseInstanceID();
            string str = string.Format(STOP_SUBSCRIPTION_STR, _instid.ToString());
            SendData(str);
        }

        private int _instid;

        /// <summary>
        /// Thread-safe increment. Callers read _instid afterwards to fill the instid field of the
        /// next request.
        /// </summary>
        private int IncreaseInstanceID()
        {
            return Interlocked.Increment(ref _instid);
        }

        /// <summary>
        /// After a 10-second delay, it loops forever: heartbeat, reconnect if offline, then wait 5
        /// seconds.
        /// </summary>
        private async void CheckSession()
        {
            #region 初始化等待10秒

            await Task.Delay(START_DELAY);

            #endregion

            while (true)
            {
                try
                {
                    HeatBeat();
                    
                    #region 断线重新连接

                    // An offline session on a test server reconnects to the same server. Otherwise
                    // it advances to the next server.
                    if (!IsOnline)
                    {
                        Logger.LogWarn("消息中心开始重连");
                        //如果当前的是测试服务器，那么直接跳过
                        if (_server.Current().IsTestServer)
                        {
                            await DoConnect();
                        }
                        else
                        {
                            await DoConnect(true);
                        }
                    }

                    #endregion

                    #region 待机

                    await Task.Delay(CHECK_DELAY);

                    #endregion
                }
                catch (Exception ex)
                {
                    // An exception skips the 5-second delay, so the next pass starts at once.
                    Logger.LogError(ex.ToString());
                }
            }
        }

        /// <summary>
        /// When IsNext is true, it rotates to the next server, skipping one test server if it lands
        /// on one. The chosen address is posted to NetMqCenter before connecting.
        /// </summary>
        private async Task DoConnect(bool IsNext=false)
        {
            //切换服务器
            if (IsNext) 
            {
                _server.Next();
                if (_server.Current().IsTestServer)
                {
                    _server.Next();
                }
            }

            //显示服务器地址
            MsgData data = new MsgData(HelperMsgType.JY_HELPER_MESSAGE_CENTER_STATUS_SWITCH, JsonHelper.SerializeObjectByModel(_server.Current()));
            NetMqCenter.Instance.SendMessage(data);

            #region 释放旧链接

            // Disconnecting the old client raises Disconnected, which detaches this session's
            // handlers from it.
            if (_privotecTcpClient != null)
            {
                _privotecTcpClient.Disconnect();
            }

            #endregion

            _isAuthSuccess = false;
            var current = new PrivotecTcpClient();
            _privotecTcpClient = current;
             // Handlers are attached after ConnectAsync returns; the reader thread has already
             // started by then.
             await _privotecTcpClient.ConnectAsync(_server.Current().Ip,Convert.ToInt32(_server.Current().Port));
            _privotecTcpClient.Verify += Client_Verify;
            _privotecTcpClient.BodyReplay += Client_BodyReplay;
            _privotecTcpClient.Disconnected += Client_Disconnected;

            #region 鉴权

            // The token is sent as a BinaryPack body. If the connection failed, it returns without
            // waiting and leaves retries to CheckSession.
            if (_privotecTcpClient.IsConnected)
            {
                byte[] authbytes = _gbkEncoding.GetBytes(HappData.UserTocken);
                BinaryPack targetPacket = new BinaryPack();
                targetPacket.FillBody(authbytes);
                _privotecTcpClient.SendData(targetPacket.FullBytes);
            }
            else
            {
                return;
            }

            #endregion

            //等待消息中心bodyreply返回
            await _authLock.WaitAsync(RESPONSE_TIMEOUT);

            //已经创建了新链接
            if (_privotecTcpClient != current)
            {
                // Another DoConnect replaced the client during the wait, so this connection is
                // discarded.
                current.Disconnect();
                return;
            }

            // This covers a rejected verification and a three-second timeout alike, because
            // _isAuthSuccess was reset to false before connecting.
            if (!_isAuthSuccess)
            {
                current.Disconnect();
            }

            return;
        }

        /// <summary>
        /// Sends at most one heartbeat every 60 seconds, and only on a connected, verified session.
        /// </summary>
        private void HeatBeat()
        {
            var now = DateTime.Now;
            if (_heatBeatTime.AddSeconds(HEAT_BEAT_TIME) > now)
            {
                //时间未到，跳过
                return;
            }

            //不在线，不发送
            if (_privotecTcpClient == null || !_privotecTcpClient.IsConnected || !_isAuthSuccess)
            {
                return;
            }

            //心跳
            byte[] tickBytes = BitConverter.GetBytes(Environment.TickCount);
            // The 4-byte TickCount body matches Packet.HeartBeatLength, the size the reader treats
            // as a heartbeat.
            BinaryPack targetPacket = new BinaryPack();
            targetPacket.FillBody(tickBytes);
            _privotecTcpClient.SendData(targetPacket.FullBytes);
            _heatBeatTime = now;
        }
    }
}
