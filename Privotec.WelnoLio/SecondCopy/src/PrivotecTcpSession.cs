/*
 * Keeps one authenticated subscription to a message-center server alive and routes the messages it
 * pushes. InitServers must run first. StartConnect then connects, sends the user token in a
 * BinaryPack and waits up to three seconds for the Verify callback to release a semaphore. On
 * success, a login request framed by Packet.AddPacketHeader subscribes to app id 43; matching
 * pushed items are forwarded by aid and acknowledged. A background loop sends a heartbeat every
 * minute once verified and reconnects when offline, moving to the next server unless the current
 * one is a test server.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Privotec.MqApi;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using System.Text.Json.Nodes;
using Privotec.Util;

namespace Privotec.WelnoLio
{
    public class PrivotecTcpSession
    {
        private const string ACTION_LOGIN_STR = "action=login";
        private const string ERROR_CODE_STR = "errorcode=0";
        private const string ACTION_PUSH_MSG_STR = "action=pushmsgs";
        private const string RETTYPE_JSON_STR = "rettype=json";
        private const string PUSH_MSGS_STR = "PushMsgs";
        private const string APPID_STR = "appid";
        /// <summary>
        /// App id sent in the login request and required on each pushed item; items with any other
        /// appid are skipped and not acknowledged.
        /// </summary>
        private const string FUTURE_FLAG = "43";
        private const string PUSHID_STR = "id";
        private const string AID_STR = "aid";
        private const string PROTOCOL_STR = "protocol";

        private const string CHECK_REPLY_STR = "instid={0}\nmethod=udns\naction=updatecheckstatus\npushids={1}\0";

        private const string MSG_REPLY_STR = "instid={0}\nmethod=udns\naction=pushmsgs\npushids={1}\n\0";
        //登录通知格式化字符串
        private const string SUBSCRIPTION_STR = "instid={0}\nmethod=udns\naction=login\nappid={1}\0";
        private const string STOP_SUBSCRIPTION_STR = "instid={0}\nmethod=udns\naction=logout" + "\0";
        private const int RESPONSE_TIMEOUT = 3000;

        //编码accesser
        Encoding _gbkEncoding = System.Text.Encoding.GetEncoding("GB2312");

        private PrivotecTcpClient _privotecTcpClient;
        private ServerInfoCollection _server;
        /// <summary>
        /// Starts at 0 with a maximum of 1: DoConnect waits on it, and Client_Verify releases it
        /// once per verification reply. A second Release before a wait has consumed the first
        /// throws SemaphoreFullException.
        /// </summary>
        private SemaphoreSlim _authLock { get; } = new SemaphoreSlim(0,1);//初始值0，最大值1

        /// <summary>
        /// Written by Client_Verify before the semaphore is released and reset to false at the
        /// start of each connect. HeatBeat also reads it to decide whether heartbeats may be sent.
        /// </summary>
        private bool _isAuthSuccess;//认证状态

        private const int START_DELAY = 10000;
        private const int CHECK_DELAY = 5000;
        private const int HEAT_BEAT_TIME = 60;
        /// <summary>
        /// Because this starts at construction time, the first heartbeat is sent no sooner than 60
        /// seconds after the session is created.
        /// </summary>
        private DateTime _heatBeatTime { get; set; } = DateTime.Now;//第一次心跳需要等待60秒
        private readonly AsyncLock _threadAsyncLock = new AsyncLock();
        /// <summary>
        /// Incremented before each request that carries an instid, so login, logout and
        /// acknowledgement requests each get a distinct id.
        /// </summary>
        int _instid = 0;//连接标识
        //是否在线
        public bool IsOnline
        {
            get
            {
                return _privotecTcpClient != null && _privotecTcpClient.IsConnected;
            }
        }

        private static PrivotecTcpSession _current = null;
        /// <summary>
        /// 全局唯一的Session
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
        private static object _lock = new object();
        
        #region 对外提供的接口
        /// <summary>
        /// 初始化服务器列表
        /// </summary>
        /// <param name="infolist"></param>
        public void InitServers(List<ServerInfo> infolist)
        {
            _server = new ServerInfoCollection(infolist);
            // Random.Next() is non-negative, so the modulo gives an index in range; an empty list
            // throws DivideByZeroException here. With 3 servers and Next() = 7, index 1 is moved
            // to the front.
            int index = new Random().Next() % _server.Count();//第一选项从列表乱序
            _server.SetCurrent(index);
            // Only one step is taken past a test server, so if the following entry is also a test
            // server, it stays current.
            if(_server.Current().IsTestServer)
            {
                _server.Next();
            }
        }
        /// <summary>
        /// 开始连接
        /// </summary>
        public async void StartConnect()
        {
            // CheckSession starts only after the first connect attempt returns, and the task that
            // runs it is not awaited.
            await DoConnect();
            Task.Factory.StartNew(() => CheckSession(), TaskCreationOptions.LongRunning);
        }
        /// <summary>
        /// 切换新的站点
        /// </summary>
        /// <param name="info"></param>
        public async void SwitchServer(ServerInfo info)
        {
            // The logout goes out on the old connection before DoConnect replaces it, so a client
            // must already exist. The chosen entry is looked up by Ip and Port so that SetCurrent
            // receives the list's own instance; an unknown server leaves the current one in front.
            StopSubscription();
            Logger.LogWarn("手动切换消息中心站点" + info.Ip+":"+ info.Port);
            info = _server.FindInfo(info);
            _server.SetCurrent(info);
            await DoConnect();
        }
        /// <summary>
        /// 对检查通知发送回复
        /// </summary>
        /// <param name="pushId"></param>
        public void SendCheckReply(string pushId)
        {
            // The same push id fills both the instid and the pushids slots of the reply.
            string result = string.Format(CHECK_REPLY_STR, pushId, pushId);
            SendData(result);
        }
        /// <summary>
        /// 发送字符串格式通知
        /// </summary>
        /// <param name="Str"></param>
        public void SendData(string Str)
        {
            // Text is GBK-encoded and given the 13-byte header before sending; an empty string
            // produces an empty array, which is sent without a header.
            var data = Packet.StringToBytes(Str);
            Packet.AddPacketHeader(ref data);
            SendData(data);
        }
        /// <summary>
        /// 发送字节数组格式通知
        /// </summary>
        /// <param name="data"></param>
        public void SendData(byte[] data)
        {
            _privotecTcpClient.SendData(data);
        }

        /// <summary>
        /// 主动断开连接
        /// </summary>
        public void DisConnect()
        {
            if (_privotecTcpClient != null)
            {
                _privotecTcpClient.Disconnect();
            }
        }
        #endregion

        #region 事件与回调
        private void Client_Verify(object sender, bool success)
        {
            // The result is stored before Release so the waiting DoConnect sees it; HandleVerify
            // then runs on the client's read thread.
            _isAuthSuccess = success;
            _authLock.Release();
            HandleVerify(success);
        }

        private void Client_BodyReplay(object sender, byte[] data)
        {
            HandleNotificationReply(data);
        }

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
        /// 回应登录认证
        /// </summary>
        /// <param name="success">是否认证成功</param>
        private void HandleVerify(bool success)
        {
            if (success)
            {
                // A successful verification is followed at once by the login subscription. A
                // failure only logs here; the disconnect and reconnect come from DoConnect and
                // CheckSession.
                StartSubscription();
            }
            else
            {
                Logger.LogError("消息中心VerifyCallBack认证失败，即将进行重连");
            }
            NetMqCenter.Instance.SendMessage(new MsgData(HelperMsgType.Verify, success.ToString()));
        }
        /// <summary>
        /// 处理回复通知
        /// </summary>
        /// <param name="replyData">通知数据</param>
        public async Task HandleNotificationReply(byte[] replyData)
        {
            try
            {
                var totalLength = replyData.Length;
                // Everything before the first zero byte is a text header of key=value lines. With
                // no zero byte, FindIndex gives -1, Take(-1) yields nothing and the reply matches
                // none of the checks.
                var zeroindex = replyData.ToList().FindIndex(item => item == 0);
                byte[] result = replyData.Take(zeroindex).ToArray();
                string result_str = System.Text.Encoding.UTF8.GetString(result);
                if(result_str.Contains(ACTION_LOGIN_STR))//登录认证
                {
                    // A login reply whose text lacks "errorcode=0" closes the connection, after
                    // which CheckSession reconnects.
                    if(!result_str.Contains(ERROR_CODE_STR))
                    {
                        DisConnect();
                    }
                }
                if (result_str.Contains(ACTION_PUSH_MSG_STR) && result_str.Contains(RETTYPE_JSON_STR) && result_str.Contains(ERROR_CODE_STR))//推送消息
                {
                    HandleMessage(replyData, zeroindex, totalLength);
                }
            }
            catch (Exception exp)
            {
                Logger.LogError("消息中心解析异常：" + BitConverter.ToString(replyData));
                TraceIDControl.instance.AddErrorTraceAndLog(exp, "HandleNotificationReply", exp.ToString());
            }
        }

        private async Task HandleMessage(byte[] replyData, int zeroindex, int totalLength)
        {
            // Takes every byte after the zero separator; totalLength - zeroindex - 1 is exactly
            // that remaining count. The first four of those bytes are skipped before UTF-8
            // decoding, and decoded text of four characters or fewer is discarded.
            var jsonbyte = replyData.Where((item, index) => index > zeroindex).Take(totalLength - zeroindex - 1).ToArray();
            string jsonstr = string.Empty;
            List<string> pushids = new List<string>();
            JsonObject jObj;
            try
            {
                jsonstr = Encoding.UTF8.GetString(jsonbyte.Skip(4).ToArray());
                if (jsonstr.Length <= 4)
                {
                    Logger.LogInfo("接收json信息长度小于4 json: " + jsonstr);
                    return;
                }
                jsonstr = jsonstr.TrimEnd('\0');

                jObj = JsonNode.Parse(jsonstr).AsObject();
            }
            catch (Exception e)
            {
                Logger.LogInfo("序列化或UTF8转换失败 json:" + jsonstr + "    错误信息：" + e.Message);
                return;
            }
            Logger.LogInfo("消息中心数据序列化成功 json: " + jsonstr);
            try
            {
                JsonArray PushMsgsArr = jObj[PUSH_MSGS_STR]?.AsArray();
                if (PushMsgsArr == null)
                {
                    return;
                }
                foreach (var item in PushMsgsArr)
                {
                    try
                    {
                        // An item lacking appid, id, aid or protocol throws when ToString is
                        // called on a null node. The per-item catch logs it and moves on, and any
                        // id already added stays in the acknowledgement list.
                        if (item[APPID_STR].ToString() != FUTURE_FLAG)
                        {
                            Logger.LogInfo("非期货通专属消息，返回");
                            continue;
                        }
                        // The id is recorded before the aid is examined, so items of every aid are
                        // acknowledged, including ones that no branch below handles.
                        string pushid = item[PUSHID_STR].ToString();
                        pushids.Add(pushid);
                        string aid = item[AID_STR].ToString();
                        string protocol = item[PROTOCOL_STR].ToString();
                        // Items with aid 4001 or 4002 are forwarded to NetMqCenter as a
                        // MessageData carrying the aid, push id and protocol text. When
                        // HappData.IsHappRun is false, the id is removed from the acknowledgement
                        // list, but the message is still forwarded.
                        if (aid == "4001" || aid == "4002")
                        {
                            if (!HappData.IsHappRun)
                            {
                                Logger.LogInfo("客户端已退出，不发送消息");
                                pushids.Remove(pushid);
                            }
                            var message = new MessageData(aid, pushid, protocol);
                            var messageData = new MsgData(HelperMsgType.Message, JsonHelper.Instanse.Serialize(message));
                            NetMqCenter.Instance.SendMessage(messageData);
                            continue;
                        }
                        if (aid == "4010")
                        {
                            // For aid 4010 the protocol field is itself JSON text and is parsed
                            // into an object. The async lock lets only one log request be handled
                            // at a time across concurrent HandleMessage calls.
                            JsonObject? Items = JsonNode.Parse(protocol)?.AsObject();
                            using (await _threadAsyncLock.LockAsync())//调用LockAsync得到IDisposable的锁，离开辖域的时候注销
                            {
                                Logger.LogInfo("开始处理日志消息！！！---" + DateTime.Now.ToString());
                                await LogNotification.LogHandleAsync(Items,HappData.UserId);
                            }
                            continue;
                        }
                    }
                    catch (Exception exp)
                    {
                        Logger.LogInfo("处理消息报错！！！---" + exp.Message);
                    }
                }

            }
            catch(Exception e)
            {
               
                Logger.LogInfo($"JsonObject转JsonArray出错：{jObj[PUSH_MSGS_STR]}   错误信息:{e.Message}");
            }

            // With no collected ids nothing is sent. Otherwise the ids are joined with commas, so
            // ["7", "9"] becomes "7,9", and sent under a fresh instid.
            if (pushids.Count == 0)
            {
                return;
            }
            string ids = string.Empty;
            foreach (var item in pushids)
            {
                ids += item + ",";
            }
            ids = ids.Substring(0, ids.Length - 1);
            IncreaseInstanceID();
            string result = String.Format(MSG_REPLY_STR, _instid.ToString(), ids);
           
            SendData(result);
        }
        #endregion
        /// <summary>
        /// 发送登录认证
        /// </summary>
        private void StartSubscription()
        {
            IncreaseInstanceID();
            string result = String.Format(SUBSCRIPTION_STR, _instid.ToString(), FUTURE_FLAG);
            SendData(result);
        }
        private void StopSubscription()
        {
            IncreaseInstanceID();
            string result = string.Format(STOP_SUBSCRIPTION_STR, _instid.ToString());
            SendData(result);
        }
        /// <summary>
        /// 连接通知线程加一
        /// </summary>
        private int IncreaseInstanceID()
        {
            return Interlocked.Increment(ref _instid);
        }
        /// <summary>
        /// 检查Session状态
        /// </summary>
        private async void CheckSession()
        {
            try
            {
                // The loop starts 10 seconds after the first attempt and then wakes every 5
                // seconds, so a heartbeat goes out within about 5 seconds after each 60-second
                // interval lapses.
                await Task.Delay(START_DELAY);//第一次等待10s
                while (true)
                {
                    // Each pass has its own catch, so a failed reconnect or heartbeat does not end
                    // the loop.
                    try
                    {
                        HeatBeat();//检查是否需要心跳
                        if (false == IsOnline)
                        {
                            Logger.LogWarn("消息中心开始重连");
                            // A test server is retried in place; any other server is replaced by
                            // the next one in the list.
                            if (_server.Current().IsTestServer)
                            {
                                await DoConnect(IsNext: false);
                            }
                            else
                            {
                                await DoConnect(IsNext: true);
                            }
                        }

                        await Task.Delay(CHECK_DELAY);
                    }
                    catch (Exception exp)
                    {
                        Logger.LogError(exp.ToString());
                    }
                }
            }
            catch (Exception exp)
            {
                Logger.LogError(exp.Message);
                TraceIDControl.instance.AddErrorTraceAndLog(exp,"Failed Before connecting msg center",exp.ToString());
            }
        }

        /// <summary>
        /// 连接消息中心
        /// </summary>
        /// <param name="IsNext">是否切换下一个站点</param>
        private async Task DoConnect(bool IsNext = false)
        {
            if (IsNext == true)
            { 
                // Next rotates the front entry to the back, so with a single server that same
                // entry comes straight back to the front. Only one further step is taken past a
                // test server.
                _server.Next();//切换一个站，如果列表只有1个，匹配不到，则拿回去
                if (_server.Current().IsTestServer)
                {
                    _server.Next();
                }
            }
            MsgData msg = new MsgData(HelperMsgType.ConnectMessageCenter, JsonHelper.Instanse.Serialize(_server.Current()));
            NetMqCenter.Instance.SendMessage(msg);
            // The previous client is closed before a new one is created. Its Disconnected event
            // fires while the session's handler is still attached, and that handler detaches all
            // three handlers.
            if (_privotecTcpClient != null)
            {
                _privotecTcpClient.Disconnect();
            }
            _isAuthSuccess = false;
            var client = new PrivotecTcpClient();
            _privotecTcpClient = client;
            await _privotecTcpClient.ConnectAsync(_server.Current().Ip, Convert.ToInt32(_server.Current().Port));
            _privotecTcpClient.Verify += Client_Verify;
            _privotecTcpClient.BodyReplay += Client_BodyReplay;
            _privotecTcpClient.Disconnected += Client_Disconnected;
            if (_privotecTcpClient.IsConnected)
            {
                // The token is encoded as GB2312 and sent in a BinaryPack frame, not with the text
                // header used for later requests. The server's reply arrives as an 'A' frame and
                // triggers Client_Verify.
                byte[] data = _gbkEncoding.GetBytes(HappData.UserTocken);
                BinaryPack packet = new BinaryPack();
                packet.FillBody(data);
                _privotecTcpClient.SendData(packet.FullBytes);
            }
            else
            {
                return;
            }
            // The wait result is ignored: both a timeout and a failed reply leave _isAuthSuccess
            // false.
            await _authLock.WaitAsync(RESPONSE_TIMEOUT);
            if (_privotecTcpClient != client)//连接超时，并已经重连，这里需要做关闭处理
            {
                client.Disconnect();
                return;
            }
            if (!_isAuthSuccess)//在超时时间内没有收到认证响应或认证不成功
            {
                // Closing here makes IsOnline false, so CheckSession's next pass reconnects,
                // moving to the next server unless the current one is a test server.
                client.Disconnect();
            }
        }
        /// <summary>
        /// 心跳
        /// </summary>
        private void HeatBeat()
        {
            DateTime current = DateTime.Now;
            if (_heatBeatTime.AddSeconds(HEAT_BEAT_TIME) > current)// 每隔60秒发送一次心跳 1min
            {
                return;
            }
            if (_privotecTcpClient == null || !_privotecTcpClient.IsConnected || !_isAuthSuccess)//状态不满足心跳检测
            {
                return;
            }
            // The body is the four-byte Environment.TickCount, matching the length StartRead
            // treats as a heartbeat. The timestamp is updated only after a send is attempted.
            byte[] data = BitConverter.GetBytes(Environment.TickCount);
            BinaryPack packet = new BinaryPack();
            packet.FillBody(data);
            _privotecTcpClient.SendData(packet.FullBytes);
            _heatBeatTime = current;
        }
    }
}
