/*
 * Sends conditional-order requests through a native trading library and gives each call's reply
 * back as a ResultInfo. Init must run first. It starts the library with the address and client id,
 * registers the callbacks, and waits for a reply under request ID 0 before any request is allowed.
 * Each typed method serialises its request to JSON and sends it under a fresh ID. It then polls a
 * shared dictionary until a callback on the native side stores the reply under that ID, and
 * finally turns transport errors, empty bodies and non-zero server codes into a ResultInfo.
 * Callbacks and waiters share that dictionary under one lock. Nested and reposition operations
 * throw NotSupportedException.
 */
namespace Flight.Sdk.Condition
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Threading.Tasks;
    using Flight.Base;
    using Privotec.Util;

    public class RequestTransMid : ICondiRequest, IDisposable
    {
        public event System.Action<Flight.Base.BrokerAccount, CondiRespOrder> ConditionOrderChanged;

        public event System.Action<Flight.Base.BrokerAccount, bool> Inited;

        public event System.Action<Flight.Base.BrokerAccount, string, double> TriggerPriceChanged;

        /// <summary>
        /// The address is not checked here; Init rejects a blank one before the native library is
        /// touched.
        /// </summary>
        public RequestTransMid(string address)
        {
            _address = address;
        }

        #region 成员变量

        /// <summary>
        /// 通知响应
        /// </summary>
        private TradeImport.OnRspNofityDel onRspNofity;

        /// <summary>
        /// 行数据响应
        /// </summary>
        private TradeImport.OnRspRowDel onRspRow;
        /// <summary>
        /// 条件单响应
        /// </summary>
        private TradeImport.OnRspCondiDel onRspCondi;

        private readonly string _address = string.Empty;

        /// <summary>
        /// Set only after Init's handshake reply arrives without error; while it is false,
        /// RequestAsync refuses every request with -1.
        /// </summary>
        private bool _isInited = false;

        /// <summary>
        /// Incremented before use, so the first request gets ID 1 and ID 0 stays free for the
        /// handshake reply that Init waits on.
        /// </summary>
        private int _requsetID = 0;

        /// <summary>
        /// Maps a request ID to the first reply received for it. Native callbacks add entries,
        /// WaitResponse reads and removes them, and every access happens under objLock.
        /// </summary>
        private Dictionary<int, ResultInfo> _messageDict = new Dictionary<int, ResultInfo>();
        private readonly object objLock = new object();
        #endregion

        #region 公共变量
        public CondiRequestType RequestType { get; set; } = CondiRequestType.TransMid;

        /// <summary>
        /// client_id is read by Init, so this must be filled in before Init is called.
        /// </summary>
        public CondiLoginReq LoginInfo { get; set; } = new CondiLoginReq();
        #endregion

        #region Public 方法

        /// <summary>
        /// Returns an empty string on success or an error text on failure; the steps run in order,
        /// and a failure at any step stops the rest.
        /// </summary>
        public async Task<string> Init()
        {
            var address = _address;
            if (string.IsNullOrWhiteSpace(address))
            {
                return "条件单服务器地址有误";
            }

            // Any non-zero return counts as failure, and its number is appended to the message.
            var result = TradeImport.Initialize(address, LoginInfo.client_id);
            if (result != 0)
            {
                return "条件单主站初始化失败：" + result.ToString();
            }

            // The delegates are kept in fields rather than locals so they stay reachable while
            // native code holds them; a collected delegate would fail on the next push.
            onRspNofity = new TradeImport.OnRspNofityDel(this.OnRspNofity);
            onRspRow = new TradeImport.OnRspRowDel(this.OnRspRow);
            onRspCondi = new TradeImport.OnRspCondiDel(this.OnRspCondition);
            var result1 = TradeImport.SubTradePush(onRspNofity, onRspRow);
            var result2 = TradeImport.SubCondiPush(onRspCondi);
            // Either subscription returning a negative value aborts Init with _isInited still
            // false.
            if (result1 < 0 || result2 < 0)
            {
                return "条件单主站订阅失败：";
            }

            // Waits up to about eight seconds for a reply stored under ID 0 by either callback; a
            // timeout gives code -2 and its message is returned.
            var res = await WaitResponse(0);
            if (res.IsError)
            {
                return res.ErrorMsg;
            }
            _isInited = true;
            return string.Empty;
        }

        /// <summary>
        /// 创建
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        public async Task<ResultInfo<CondiRespOrder>> CreateAsync(CondiCreateReq req)
        {
            var res = await RequestAsync<CondiResp>(req, "new");
            return res.ToOrderResult("");
        }

        /// <summary>
        /// 查询
        /// </summary>
        /// <returns></returns>
        public async Task<ResultInfo<List<CondiRespOrder>>> QueryAsync(CondiQueryReq req)
        {
            // Each failure layer is checked in turn: transport error, null body, non-zero server
            // code, then a missing result or order list. For example, code 0 with result.orders
            // null returns -1.
            var result = await RequestAsync<CondiQryResp>(req, "query-" + req.condition_status);
            if (result.IsError)
            {
                if (InnerUser.IsInner())
                {
                    LogHelper.Trade.LogError($"CondiRequest Error:Query {result.ErrorNo},{result.ErrorMsg}");
                }
                return new ResultInfo<List<CondiRespOrder>>(result.ErrorNo, result.ErrorMsg, null);
            }
            else if (result.Data == null)
            {
                return new ResultInfo<List<CondiRespOrder>>(-1, "响应为空", null);
            }
            else if (result.Data.code != 0)
            {
                if (InnerUser.IsInner())
                {
                    LogHelper.Trade.LogError($"CondiRequest Warn:Query {result.Data.code},{result.Data.message}");
                }
                return new ResultInfo<List<CondiRespOrder>>(result.Data.code, result.Data.message, null);
            }
            else if (result.Data.result == null || result.Data.result.orders == null)
            {
                return new ResultInfo<List<CondiRespOrder>>(-1, "查询为空", null);
            }

            // The list is handed back as received, so it may be empty.
            return new ResultInfo<List<CondiRespOrder>>(0, "OK", result.Data.result.orders);
        }


        /// <summary>
        /// 撤销
        /// </summary>
        /// <returns></returns>
        public async Task<ResultInfo<CondiRespOrder>> CancelAsync(CondiSetStatusReq req)
        {
            var res = await RequestAsync<CondiResp>(req, "cancel");
            return res.ToOrderResult("Cancel");
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <returns></returns>
        public async Task<ResultInfo> DeleteAsync(CondiSetStatusReq req)
        {
            // Unlike the other status calls, only the code and message are returned, not the
            // order.
            var res = await RequestAsync<CondiResp>(req, "delete");

            return res.ToResult("Delete");
        }

        public async Task<ResultInfo<CondiRespOrder>> ModifyAsync(CondiModifyReq req)
        {
            var res = await RequestAsync<CondiResp>(req, "modify");

            return res.ToOrderResult("Modify");
        }

        public async Task<ResultInfo<CondiRespOrder>> PauseAsync(CondiSetStatusReq req)
        {
            var res = await RequestAsync<CondiResp>(req, "pause");

            return res.ToOrderResult("Pause");
        }

        public async Task<ResultInfo<CondiRespOrder>> StartAsync(CondiSetStatusReq req)
        {
            var res = await RequestAsync<CondiResp>(req, "activate");

            return res.ToOrderResult("Start");
        }

        /// <summary>
        /// 释放C++资源，用于关闭界面时
        /// </summary>
        public void Dispose()
        {
            // Only the native side is released; the reply dictionary and _isInited are left
            // unchanged.
            TradeImport.CloseT();
        }
        #endregion

        #region 私有方法

        #region RPC

        /// <summary>
        /// 请求条件单主站
        /// </summary>
        public async Task<ResultInfo<T>> RequestAsync<T>(object req, string flg = "")
        {
            // Both strings are declared outside the try so the catch block can log whatever was
            // built before the failure.
            var jsonReq = string.Empty;
            var jsonRsp = string.Empty;
            try
            {
                if (!_isInited)
                {
                    return new ResultInfo<T>(-1, "条件单主站未初始化", default);
                }

                jsonReq = JsonHelper.SerializeObjectByModel(req);

                // Interlocked keeps IDs unique when several requests run at once.
                int requestID = Interlocked.Increment(ref _requsetID);
                // A negative return means the request was not sent, so no wait is started.
                var result = TradeImport.ReqCondiOrder(requestID, jsonReq);
                if (result < 0)
                {
                    return new ResultInfo<T>(-1, "请求条件单主站失败", default);
                }

                var res = await WaitResponse(requestID);
                if (res.IsError)
                {
                    return new ResultInfo<T>(res.ErrorNo, res.ErrorMsg, default);
                }
                // On success the reply JSON travels in ErrorMsg, because both callbacks store
                // their payload as the message of the ResultInfo.
                jsonRsp = res.ErrorMsg;
                // A malformed reply throws here and ends in the catch block with -1.
                var val = JsonHelper.DeserializeObjectByString<T>(jsonRsp, false);
                return new ResultInfo<T>(0, "OK", val);
            }
            catch (Exception ex)
            {
                // Password values are masked before logging, case-insensitively. For example,
                // "Password" : "abc" becomes "password":"***".
                var safeReq = Regex.Replace(jsonReq ?? string.Empty, "\"password\"\\s*:\\s*\"[^\"]*\"", "\"password\":\"***\"", RegexOptions.IgnoreCase);
                LogHelper.Trade.LogError($"Condition transmid\r\n{safeReq}\r\nrsp:{jsonRsp}{ex.ToString()}");
                return new ResultInfo<T>(-1, "条件单请求失败", default);
            }
        }


        /// <summary>
        /// 等待响应
        /// </summary>
        /// <param name="requestID"></param>
        /// <returns></returns>
        private async Task<ResultInfo> WaitResponse(int requestID)
        {
            // Polls up to 100 times at 80 ms, about eight seconds in all. It runs on a thread-pool
            // thread, so Thread.Sleep does not block the caller. The entry is removed when taken,
            // so each reply is consumed once.
            return await Task.Run<ResultInfo>(() =>
            {
                for (var timer = 0; timer < 100; timer++)
                {
                    // The sleep comes before the first check, so even an immediate reply costs at
                    // least 80 ms.
                    Thread.Sleep(80);
                    lock (objLock)
                    {
                        if (_messageDict.ContainsKey(requestID))
                        {
                            ResultInfo resInfo = _messageDict[requestID];
                            _messageDict.Remove(requestID);
                            return resInfo;
                        }
                    }
                }

                // Code -2 tells a timeout apart from the -1 failures produced elsewhere.
                return new ResultInfo(-2, "请求条件单超时");
            });
        }
        #endregion

        /// <summary>
        /// 响应
        /// </summary>
        private void OnRspNofity(int funcID, int requestID, int code, string value)
        {
            // Stores the code and text for the request ID; the first reply wins and later ones for
            // the same ID are ignored.
            lock (objLock)
            {
                if (!_messageDict.ContainsKey(requestID))
                {
                    _messageDict.Add(requestID, new ResultInfo(code, value));
                }
            }
        }

        /// <summary>
        /// Rows are discarded; this exists only because SubTradePush takes both delegates.
        /// </summary>
        private void OnRspRow(int funcID, int requestID, string value, bool isLast) { }

        /// <summary>
        ///响应
        /// </summary>
        private void OnRspCondition(
            int funcID, int requestID, IntPtr value, int len)
        {
            // Copies len bytes out of the native buffer and decodes them as UTF-8. The result is
            // stored with code 0, so WaitResponse reports it as success and RequestAsync
            // deserialises it.
            lock (objLock)
            {
                var val = string.Empty;
                try
                {
                    // A negative len throws here, which stores -1 below; a zero len yields an
                    // empty string.
                    byte[] bytes = new byte[len];
                    Marshal.Copy(value, bytes, 0, len);
                    val = Encoding.UTF8.GetString(bytes);
                    if (!_messageDict.ContainsKey(requestID))
                    {
                        _messageDict.Add(requestID, new ResultInfo(0, val));
                    }

                    return;
                }
                catch (Exception ex)
                {
                    LogHelper.Trade.LogError(ex.ToString());
                    // Only the first reply for a request ID is kept, as in the try block.
                    if (!_messageDict.ContainsKey(requestID))
                    {
                        _messageDict.Add(requestID, new ResultInfo(-1, "条件单解析失败"));
                    }
                }
            }
        }

        #endregion

        public event Action<BrokerAccount, CondiQryNestOrdersResult> OrderRelativeConditionCreated;

        // The middle station carries no nested or roll orders: these calls are not supported here.
        public event Action<BrokerAccount, RepositionRspInfo> RePostionOrderChanged { add { } remove { } }
        public Task<ResultInfo<string>> CreateNestAsync(List<CondiCreateReq> listReq) => throw new NotSupportedException();
        public Task<ResultInfo<string>> ModifyNestAsync(List<CondiCreateReq> reqList, string orderNo, string preOrderNo) => throw new NotSupportedException();
        public Task<ResultInfo<List<CondiQryNestOrdersResult>>> QueryNestRelativeOrderAsync(CondiNestOrdersQueryReq req) => throw new NotSupportedException();
        public Task<ResultInfo<string>> NestOrderAlterPriceAsync(string preOrderNo, List<CondiCreateReq> reqList, OrderCancelReq cancelReq) => throw new NotSupportedException();
        public Task<ResultInfo<RepositionRspInfo>> CreateRepositionOrderAsync(RepositionOrderCreateReq req) => throw new NotSupportedException();
        public Task<ResultInfo<CancelRepositionOrderRsp>> CancelRepositionOrderAsync(CancelRepositionOrderReq req) => throw new NotSupportedException();
        public Task<ResultInfo<List<RepositionRspInfo>>> QueryRepositionOrderAsync(QueryRepositionOrderReq req) => throw new NotSupportedException();
    }

    /// <summary>
    /// 条件单响应结果扩展
    /// </summary>
    internal static class Extension
    {
        /// <summary>
        /// Checks the transport error first, then a null body, then a non-zero server code, and
        /// logs errors only for inner users. On success the input is returned as is, carrying 0 and
        /// "OK" from RequestAsync.
        /// </summary>
        public static ResultInfo ToResult(this ResultInfo<CondiResp> result, string note = "")
        {
            if (result.IsError)
            {
                if (InnerUser.IsInner())
                {
                    LogHelper.Trade.LogError($"CondiRequest Error:{note} {result.ErrorNo},{result.ErrorMsg}");
                }
                return new ResultInfo(result.ErrorNo, result.ErrorMsg);
            }

            // A response that deserialises to null is reported as -1.
            if (result.Data == null)
            {
                return new ResultInfo(-1, "响应为空");
            }
            if (result.Data.code != 0)
            {
                if (InnerUser.IsInner())
                {
                    LogHelper.Trade.LogError($"CondiRequest Warn:{note}{result.Data.code},{result.Data.message}");
                }
                return new ResultInfo(result.Data.code, result.Data.message);
            }
            return result;
        }

        /// <summary>
        /// Reuses ToResult for all error cases, then takes the order from Data.result. On success
        /// that order may still be null if the server sent none.
        /// </summary>
        public static ResultInfo<CondiRespOrder> ToOrderResult(this ResultInfo<CondiResp> result, string note = "")
        {
            var res = result.ToResult("");
            if (res.IsError)
            {
                return new ResultInfo<CondiRespOrder>(res.ErrorNo, res.ErrorMsg, null);
            }
            var data = result.Data == null ? null : result.Data.result;
            return new ResultInfo<CondiRespOrder>(res.ErrorNo, res.ErrorMsg, data);
        }
    }
}
