/*
 * Implements ICondiRequest over one TCP connection held in static fields, so all instances share
 * it. Init gets a token, either the current MarketSdk one or a fresh guest login, connects to the
 * production or test host and hooks the Verify and BodyReplay events. Each request is serialized
 * to JSON and base64-wrapped in a newline-separated envelope tagged with an incrementing instid,
 * then sent. BodyReplay unpacks replies into a locked dictionary keyed by that id, which
 * WaitResponse polls. Requests are refused until Verify has fired, and Dispose clears the shared
 * state and detaches the handlers.
 */
using Flight.API;
using Flight.Base;
using Privotec.Core;
using Privotec.Core.Auth.V1;
using Privotec.Sdk;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;

namespace Flight.Sdk.Condition
{
    internal class RequestQuoteStation : ICondiRequest
    {
        /// <summary>
        /// Stored as ip:port text; Init splits on ':' and uses the first part as ip and the second
        /// as port.
        /// </summary>
        static string host = "203.0.113.10:9701";
        static string hostTest = "172.19.80.112:8701";

        /// <summary>
        /// Static, so Init and Dispose on any instance affect every instance.
        /// </summary>
        private static FlightTcpClient _tcpClient = null;
        /// <summary>
        /// Set by TcpClient_Verify, not by Init; while false RequestAsync refuses to send, and
        /// while true Init returns at once.
        /// </summary>
        static bool isInited = false;

        /// <summary>
        /// Incremented atomically for each request, so the first id is 1; the id is the only link
        /// between a request and its reply.
        /// </summary>
        static int _requsetID = 0;
        /// <summary>
        /// Replies waiting to be read, keyed by request id; TcpClient_BodyReplay writes and
        /// WaitResponse drains, both under objLock.
        /// </summary>
        static Dictionary<int, string> _messageDict = new Dictionary<int, string>();
        static readonly object objLock = new object();
        public CondiRequestType RequestType { get; set; }
        /// <summary>
        /// Exceptions in the guest login path are logged and turned into a returned message rather
        /// than thrown.
        /// </summary>
        public async Task<string> Init(CondiLoginReq loginInfo, bool isTest = false)
        {
            if (isInited)
            {
                return string.Empty;
            }

            AuthTokenV1 UserToken = null;

            // Otherwise a guest record is fetched and logged in, and the token's public key, info
            // and passport are checked in that order, returning the first bad part's message.
            if(ApiController.Instance.productType==ProductType.MarketSdk && NewProtocol.CurrentToken != null)
            {
                UserToken = NewProtocol.CurrentToken;
            }
            else
            {
                try
                {
                     UserRecord rec = await NewProtocol.UserRecordHistory.GetGuestUser();
                    if (rec.IsBad())
                    {
                        return "注册游客账户失败";
                    }
                    UserToken = await AuthCenter.AuthB2CAsync(rec.InputedUserName, rec.SavedPassword);
                    if (UserToken == null)
                    {
                        return "连接认证失败，请重试"; // 连接失败
                    }

                    if (UserToken.AuthPublicKey.IsBad)
                    {
                        return UserToken.AuthPublicKey.ErrorMessage;
                    }

                    if (UserToken.Info.IsBad)
                    {
                        return UserToken.Info.ErrorMessage;
                    }

                    if (UserToken.AuthPassport.IsBad)
                    {
                        return UserToken.AuthPassport.ErrorMessage;
                    }

                    
                }
                catch (Exception ex)
                {
                    Logger.LogError("条件单认证失败：" + ex.Message);
                    return "条件单认证失败，请确保网络正常或关闭代理";
                    
                }
            }
                        

            List<ServerInfo> list = new List<ServerInfo>();
            // Only one server goes into the list.
            if (!isTest)
            {
                list.Add(new ServerInfo { ip = host.Split(':')[0], port = host.Split(':')[1] });
            }
            else
            {
                list.Add(new ServerInfo { ip = hostTest.Split(':')[0], port = hostTest.Split(':')[1] });
            }
            _tcpClient = new FlightTcpClient(list);
            _tcpClient.UserToken = UserToken;

            Logger.LogInfo("tcpClient.DoConnect()...");
            // Init returns without waiting for verification, so a request made right after it may
            // still be refused until Verify fires.
            _tcpClient.DoConnect(false);
            _tcpClient.Verify += TcpClient_Verify;
            _tcpClient.BodyReplay += TcpClient_BodyReplay;

            return string.Empty;            
        }

        #region 事件
        public event Action<TriggerOrderInfo> ConditionTriggered;
        public event Action<ChangedOrderInfo> ConditionChanged;
        #endregion

        /// <summary>
        /// Runs for each reply body: the raw text is decoded only for the error log, UnPack
        /// extracts id and JSON, and the JSON is stored for WaitResponse. Dictionary.Add throws if
        /// the same id is stored twice before being read.
        /// </summary>
        static void TcpClient_BodyReplay(object sender, Privotec.Sdk.ReplyEventArgs e)
        {
            var message = Encoding.UTF8.GetString(e.data);
            int requestId;
            string json;
            
            var res = UnPack(e.data, out requestId, out json);

            if (!res)
            {
                Logger.LogError("TcpClient_BodyReplay Error: " + message);
                return;
            }

            lock (objLock)
            {
                _messageDict.Add(requestId, json);
            }

        }

        /// <summary>
        /// Marks the shared client ready so RequestAsync will send.
        /// </summary>
        static void TcpClient_Verify(object sender, bool success)
        {
            isInited = true;
        }

        /// <summary>
        /// Polls 100 times at 80 ms on a pool thread, giving up after about 8 seconds. A found
        /// reply is removed so it is read once; on timeout the result is an empty string, and so is
        /// a stored empty JSON, which RequestAsync reports as a timeout as well.
        /// </summary>
        static async Task<string> WaitResponse(int requestID)
        {
            return await Task.Run(() =>
            {
                string json;
                for (int i = 0; i < 100; i++)
                {
                    System.Threading.Thread.Sleep(80);
                    lock (objLock)
                    {
                        if (_messageDict.ContainsKey(requestID))
                        {
                            json = _messageDict[requestID];
                            _messageDict.Remove(requestID); //读取后，移除数据。
                            return json;
                        }
                    }
                }

                return string.Empty;
            });
        }

        #region 接口实现
        public async Task<ResultInfo> CreateAsync(CondiCreateReq req)
        {
            // The second argument only labels the debug log; the server sees just the serialized
            // request.
            var respResult = await RequestAsync<CondiResp>(req, "new");
            return respResult.ToResult();
        }

        public async Task<ResultInfo<List<CondiRespOrder>>> QueryAsync(CondiQueryReq req)
        {
            var respResult = await RequestAsync<CondiQryResp>(req, "query-" + req.condition_status);
            // Checks in order transport error, missing body, non-zero server code and missing
            // order list; only when all pass is the list returned with code 0.
            if(respResult.IsError)
            {
                return new ResultInfo<List<CondiRespOrder>>(respResult.ErrorNo, respResult.ErrorMsg, null);
            }

            if (respResult.Data == null)
            {
                return new ResultInfo<List<CondiRespOrder>>(-1, "响应为空", null);
            }

            if (respResult.Data.code != 0)
            {
                return new ResultInfo<List<CondiRespOrder>>(respResult.Data.code, respResult.Data.message, null);
            }

            if (respResult.Data.result == null || respResult.Data.result.orders == null)
            {
                return new ResultInfo<List<CondiRespOrder>>(-1, "查询为空", null);
            }

            return new ResultInfo< List<CondiRespOrder>>(0, "OK", respResult.Data.result.orders);
        }

        public async Task<ResultInfo> CancelAsync(CondiSetStatusReq req)
        {
            var respResult = await RequestAsync<CondiResp>(req, "cancel");
            return respResult.ToResult();
        }

        public async Task<ResultInfo> DeleteAsync(CondiSetStatusReq req)
        {
            var respResult = await RequestAsync<CondiResp>(req,"delete");
            return respResult.ToResult();
        }

        public async Task<ResultInfo> ModifyAsync(CondiModifyReq req)
        {
            var respResult = await RequestAsync<CondiResp>(req, "modify");
            return respResult.ToResult();
        }

        public async Task<ResultInfo> PauseAsync(CondiSetStatusReq req)
        {
            var respResult = await RequestAsync<CondiResp>(req,"pause");
            return respResult.ToResult();
        }

        public async Task<ResultInfo> StartAsync(CondiSetStatusReq req)
        {
            var respResult = await RequestAsync<CondiResp>(req,"activate");
            return respResult.ToResult();
        }

        /// <summary>
        /// Returns code -1 when not verified, on timeout, or on any exception, which is logged with
        /// the request and reply text. Otherwise the reply JSON is deserialized into T with code 0,
        /// which only means a reply arrived and parsed; server codes are read by the callers.
        /// </summary>
        public static async Task<ResultInfo<T>> RequestAsync<T>(object req, string flg = "")
        {
            string reqStr = string.Empty;
            string respStr = string.Empty;
            try
            {
                if (!isInited)
                {
                    return new ResultInfo<T>(-1, "用户认证失败，请稍后或重新登录", default(T));
                }

                reqStr = JsonConvert.SerializeObject(req);
                var instid = System.Threading.Interlocked.Increment(ref _requsetID);
                var reqData = Encoding.UTF8.GetBytes(Pack(reqStr, instid));
                Privotec.Sdk.Packet.AddPacketHeader(ref reqData);

                Logger.LogDebug("Begin SendData ,RequestID=" + instid + " ," + flg);
                _tcpClient.SendData(reqData);
                // An empty result means nothing usable arrived within the wait.
                respStr = await WaitResponse(instid);

                if (string.IsNullOrEmpty(respStr))
                {
                    Logger.LogDebug("Receive Timeout,RequestID=" + instid);
                    return new ResultInfo<T>(-1, "条件单请求响应超时", default(T));
                }
                Logger.LogDebug("Received Data!  RequestID=" + instid);

                T data = JsonConvert.DeserializeObject<T>(respStr);
                return new ResultInfo<T>(0, "OK", data);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex,"Condition tcp post" + "\r\nreq:" + reqStr + "\r\nrsp:" + respStr);

                return new ResultInfo<T>(-1, "条件单请求失败", default(T));
            }
            
        }

        #region 打包解包

        //向服务器请求
        private static string Pack(string postData,int requestID)
        {
            // Base64 keeps the JSON free of newlines, which separate the envelope fields. For id 7
            // the text is instid=7, method=httpagent, data=<base64>, reqtype=post and datagroup=1,
            // one per line.
            string data = Convert.ToBase64String(Encoding.UTF8.GetBytes(postData));
            var arg0 = "instid=" + requestID.ToString();
            var arg1 = "method=httpagent";
            var arg2 = "data=" + data;
            var arg3 = "reqtype=post";
            var arg4 = "datagroup=1";

            return AddPack(arg0, arg1, arg2, arg3, arg4);
        }

        /// <summary>
        /// Fields are joined with '\n' and no trailing newline.
        /// </summary>
        private static string AddPack(params string[] args)
        {
            return string.Join("\n", args);
        }

        /// <summary>
        /// Bytes before the first newline form the command, bytes up to the second form an argument
        /// that is collected but not used, then five bytes are set aside and the rest is the JSON.
        /// For a command of instid=7 the id is the text after '=', giving 7. A missing '=' or
        /// non-number throws, is logged and returns false. With no second newline json stays empty
        /// and the result is still true.
        /// </summary>
        private static bool UnPack(byte[] data, out int requestID, out string json)
        {
            requestID = 0;
            json = "";

            List<byte> command = new List<byte>();
            List<byte> argument = new List<byte>();

            try
            {
                int x = 0;
                int count = 0;

                List<byte> Http = new List<byte>();
                List<byte> JSON = new List<byte>();
                Http.Clear();
                JSON.Clear();

                foreach (byte cur in data)
                {
                    if (x == 0)
                    {
                        if (cur == 0x0a)
                        {
                            x++;
                        }
                        else
                        {
                            command.Add(cur);
                        }
                    }
                    else if (x == 1)
                    {
                        if (cur == 0x0a)
                        {
                            x++;
                        }
                        else
                        {
                            argument.Add(cur);
                        }
                    }
                    else
                    {
                        if (count < 5)
                        {
                            Http.Add(cur);
                            count++;
                        }
                        else
                        {
                            JSON.Add(cur);
                        }
                    }
                }

                var cm = Encoding.UTF8.GetString(command.ToArray());
                json = Encoding.UTF8.GetString(JSON.ToArray());

                //解析requestID
                requestID = Convert.ToInt32(cm.Split('=')[1]);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Conditon Tcp Response Exception");
                return false;
            }

            return true;
        }

        #endregion
        #endregion

        #region IDispose
        /// <summary>
        /// Resets the state shared by every instance: unverified, no pending replies, and handlers
        /// detached before the connection is disposed so later replies are no longer stored. Init
        /// can then run again.
        /// </summary>
        public void Dispose()
        {
            isInited = false;

            lock (objLock)
            {
                _messageDict.Clear();
            }

            if (_tcpClient != null)
            {
                _tcpClient.Verify -= TcpClient_Verify;
                _tcpClient.BodyReplay -= TcpClient_BodyReplay;
                _tcpClient.Dispose();

                _tcpClient = null;

            }
        }
        #endregion

        /// <summary>
        /// Batch creation is not offered over this connection; callers get NotSupportedException.
        /// </summary>
        public Task<ResultInfo> CreateMultipleAsync(List<CondiCreateReq> listReq)
        {
            throw new NotSupportedException();
        }
    }
}
