/*
 * Wraps a T2 SDK connection so that callers can run request/response services, register
 * subscriptions and receive pushed trading updates as typed events. Request fields are packed into
 * a T2 packet, sent, and the answer is unpacked into a list of rows keyed by column name. The
 * subscriber callback drives connection state: connect and disconnect callbacks toggle IsClosed,
 * which GetConnect checks before reusing or rebuilding the shared _connection under _objLock.
 * Incoming messages are filtered by function number: heartbeats are echoed back, and push messages
 * are split on a separator and mapped into order, trade, status or exercise-order objects by issue
 * type. After Dispose, both CallService and Subscribe return code 1 without touching the network.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Flight.Base;
using Flight.Quote;
using hundsun.t2sdk;
using Privotec.Util;

// ReSharper disable once CheckNamespace
namespace Flight.TradeCore
{
    /// <summary>
    /// 调用恒生服务
    /// </summary>
    public class HsServiceCaller : IDisposable
    {
        /// <summary>
        /// 心跳功能号
        /// </summary>
        private const int FuncHeartbeat = 620000;

        /// <summary>
        /// 推送功能号
        /// </summary>
        private const int FuncPush = 620003;

        /// <summary>
        /// 执行回报
        /// </summary>
        private const int IssueTypeExecReport = 33101;

        /// <summary>
        /// 交易状态
        /// </summary>
        private const int IssueTypeTradingStatus = 33118;

        /// <summary>
        /// 期权行权委托更新
        /// </summary>
        private const int IssueTypeExecExecReport = 33110;

        /// <summary>
        /// 连接句柄
        /// </summary>
        private CT2Connection _connection;

        /// <summary>
        /// 回报分隔符
        /// </summary>
        private readonly char _execReportSperator;

        /// <summary>
        /// 用于请求通讯控制
        /// </summary>
        private readonly object _objLock = new object();

        /// <summary>
        /// 监听连接
        /// </summary>
        private readonly HsSubscriberCallback _subscriberCallback = new HsSubscriberCallback();

        /// <summary>
        /// Set only by Dispose(bool); CallService and Subscribe check it first and return code 1
        /// instead of the -1 used for other failures.
        /// </summary>
        private bool _isDisposed;

        #region 属性
        /// <summary>
        /// Passed unchanged to HsConnManager.CreateConn each time InitConnect builds a connection.
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// Defaults to an empty string rather than null; it is passed to CreateConn alongside
        /// Address.
        /// </summary>
        public string AuthFile { get; set; } = string.Empty;

        /// <summary>
        /// Forwarded to CreateConn with SafeMode; it is only read when a new connection is created.
        /// </summary>
        public string CommunicatePwd { get; set; }

        /// <summary>
        /// Written by the connect and disconnect callbacks; while true, GetConnect returns null and
        /// every call fails with "柜台连接失败" rather than reconnecting.
        /// </summary>
        public bool IsClosed { get; set; }

        public bool IsInnerUser;

        /// <summary>
        /// Default "none" is passed to CreateConn together with CommunicatePwd.
        /// </summary>
        public string SafeMode { get; set; } = "none";

        /// <summary>
        /// Overwritten by InitConnect after each successful connection as "selfMac:realAddress:PC".
        /// </summary>
        public string Station { get; set; } = "";
        #endregion

        #region 回调函数

        /// <summary>
        /// Subscribes to all four callback events once; the callback object lives as long as this
        /// caller and is handed to every connection InitConnect creates.
        /// </summary>
        public HsServiceCaller()
        {
            // Builds the single character with ASCII code 1; ProcessPushMsg splits the "QH" string
            // on it to get positional fields.
            _execReportSperator = Encoding.ASCII.GetChars(new byte[] { 1 })[0];
            _subscriberCallback.OnConnected += SubscriberCallback_OnConnected;
            _subscriberCallback.OnRegistered += SubscriberCallback_OnRegistered;
            _subscriberCallback.OnReceivedMsg += SubscriberCallback_OnReceivedMsg;
            _subscriberCallback.OnDisConnected += SubscriberCallback_OnDisConnected;
        }

        /// <summary>
        /// Raised from ProcessPushMsg for order updates and for fills that reach a fully dealt or
        /// fully cancelled state.
        /// </summary>
        public event Action<OrderInfo> OnOrderChanged;

        public event Action<TransactionInfo> OnTradeChanged;

        /// <summary>
        /// May be raised with null when GetContractStatus gets fewer than five fields.
        /// </summary>
        public event Action<ContractStatusClass> OnStatusChanged;

        /// <summary>
        /// May be raised with null when GetExecOrder gets fewer than thirty fields.
        /// </summary>
        public event Action<ExecOrderInfo> OnExecOrderChanged;

        public event Action OnDisConnected;

        public event Action OnConnected;

        public event Action OnRegistered;

        private void SubscriberCallback_OnDisConnected(CT2Connection connection)
        {
            // Marks the state before notifying listeners, so a handler that immediately calls
            // CallService sees IsClosed true and gets a failure rather than a reconnect.
            IsClosed = true;
            OnDisConnected?.Invoke();
        }

        private void SubscriberCallback_OnConnected(CT2Connection connection)
        {
            // Clears IsClosed first so that handlers reacting to OnConnected can make calls
            // through GetConnect.
            IsClosed = false;
            OnConnected?.Invoke();
        }

        private void SubscriberCallback_OnRegistered(CT2Connection connection)
        {
            OnRegistered?.Invoke();
        }

        #endregion 回调函数

        #region 连接
        /// <summary>
        /// Returns null when closed, reuses _connection when its GetStatus is non-zero, and
        /// otherwise rebuilds it through InitConnect; the lock keeps concurrent callers from
        /// creating two connections.
        /// </summary>
        private CT2Connection GetConnect()
        {
            lock (_objLock)
            {
                //在断开的情况下，直接返回null
                if (IsClosed)
                {
                    return null;
                }

                //未断开的情况下，返回一个可用的连接句柄
                if (_connection != null && _connection.GetStatus() != 0)
                {
                    return _connection;
                }
                // Reached when there is no connection yet (IsClosed starts false) or the existing
                // one reports status 0.
                return InitConnect();
            }
        }

        /// <summary>
        /// 连接
        /// </summary>
        /// <returns>连接句柄</returns>
        public CT2Connection InitConnect()
        {
            // Any previous connection is closed and disposed first, so only one connection is held
            // in _connection at a time.
            if (_connection != null)
            {
                DisConnect();
            }
            _connection = HsConnManager.CreateConn(_subscriberCallback, AuthFile, Address, SafeMode, CommunicatePwd, 5000u);
            if (_connection != null)
            {
                var smac = _connection.GetSelfMac();
                var ssmac = _connection.GetRealAddress();
                // Station is only refreshed when CreateConn returns a connection; on null it keeps
                // its previous value.
                Station = smac + ":" + ssmac + ":" + "PC";
            }
            return _connection;
        }
        #endregion

        #region 调用服务
        /// <summary>
        /// 调用服务
        /// </summary>
        /// <param name="funcid">功能号</param>
        /// <param name="fields">发送数据</param>
        /// <param name="systemNo">系统号</param>
        /// <param name="timeout"></param>
        public unsafe ResultInfo<List<Dictionary<string, object>>> CallService(int funcid, IEnumerable<RequestField> fields, int? systemNo = null, int timeout = 6000)
        {
            // Returns status 1 so that callers can tell a logged-out caller apart from the -1
            // transport and business errors below.
            if (_isDisposed)
            {
                return new ResultInfo<List<Dictionary<string, object>>>(1, "帐号已退出，请重新登录",null);
            }
            var conn = GetConnect();
            if (conn == null)
            {
                return new ResultInfo<List<Dictionary<string, object>>>(-1, "柜台连接失败", null);
            }
            //封包
            using (CT2BizMessage bizmsg = new CT2BizMessage())
            {
                //设置请求类型
                bizmsg.SetPacketType(CT2tag_def.REQUEST_PACKET);
                //设置功能号
                bizmsg.SetFunction(funcid);
                if (systemNo != null)
                {
                    // The system number is set only when supplied; otherwise the message keeps the
                    // SDK default.
                    bizmsg.SetSystemNo(systemNo.Value);
                }
                using (CT2Packer packer = new CT2Packer(2))
                {
                    //定义数据集
                    packer.BeginPack();

                    // Writes all field definitions and then all values between BeginPack and
                    // EndPack; the packed buffer becomes the message body.
                    Pack(packer, fields);

                    packer.EndPack();
                    bizmsg.SetContent(packer.GetPackBuf(), packer.GetPackLen());

                    //发送消息
                    int ret = conn.SendBizMsg(bizmsg, 0);
                    // A non-negative result from SendBizMsg is the handle that RecvBizMsg uses
                    // below to match the reply to this request.
                    if (ret < 0)
                    {
                        LogHelper.Trade.LogError("HS:SendBizMsg Exception");
                        return new ResultInfo<List<Dictionary<string, object>>>(-1, "发送消息时发生错误", null);
                    }

                    CT2BizMessage lpMsgResult = null;
                    // Only the wait for the reply is done under the lock; GetConnect uses the same
                    // lock, so a reconnect cannot replace _connection during a receive.
                    lock (_objLock)
                    {
                        //阻塞等待接收消息
                        ret = conn.RecvBizMsg(ret, out lpMsgResult, timeout, 0);
                        if (ret < 0)
                        {
                            LogHelper.Trade.LogError("HS:RecvBizMsg Exception");
                            return new ResultInfo<List<Dictionary<string, object>>>(-1, "同步等待接收消息时发生错误", null);
                        }

                        //下面一般不会执行到, 如果应答超时（一般情况下不会发生），则返回错误
                        if (lpMsgResult == null)
                        {
                            return new ResultInfo<List<Dictionary<string, object>>>(-1, "同步接收消息为Null", null);
                        }
                        //检查发送时是否出错
                        var errorNo = bizmsg.GetErrorNo();
                        // The request message's own error number is checked before the reply's,
                        // and each produces a message naming the function number and error text.
                        if (errorNo != 0)
                        {
                            return new ResultInfo<List<Dictionary<string, object>>>(-1, string.Format(
                                "同步消息出错，功能号：{0}，错误码：{1}，错误信息：{2}",
                                bizmsg.GetFunction(), errorNo, bizmsg.GetErrorInfo()), null);
                        }

                        //检查应答包错误信息
                        errorNo = lpMsgResult.GetErrorNo();
                        if (errorNo != 0)
                        {
                            return new ResultInfo<List<Dictionary<string, object>>>(-1, string.Format(
                                "同步接收消息出错，功能号：{0}，错误码：{1}，错误信息：{2}",
                                lpMsgResult.GetFunction(), errorNo, lpMsgResult.GetErrorInfo()), null);
                        }

                        //解包
                        CT2UnPacker unpacker = null;
                        // Any exception during unpacking becomes the same generic failure as an
                        // empty body; the finally block disposes the unpacker on every path,
                        // including the early return.
                        try
                        {
                            int size = 0;
                            void* buff = lpMsgResult.GetContent(&size);
                            // An empty or negative body size is treated as a failure rather than
                            // as an empty result; a body with zero rows still returns an empty
                            // list.
                            if (size <= 0)
                            {
                                return new ResultInfo<List<Dictionary<string, object>>>(-1, "业务消息处理失败，请重试", null);
                            }

                            unpacker = new CT2UnPacker(buff, (uint)size);
                            var list = Unpacker(unpacker);
                            // Status 0 with an empty message marks success; the data is one
                            // dictionary per returned row.
                            return new ResultInfo<List<Dictionary<string, object>>>(0, string.Empty, list);
                        }
                        catch (Exception)
                        {
                            return new ResultInfo<List<Dictionary<string, object>>>(-1, "业务消息处理失败，请重试", null);
                        }
                        finally
                        {
                            unpacker?.Dispose();
                        }
                    }
                }
            }
        }
        #endregion

        #region 订阅信息
        /// <summary>
        /// 订阅信息
        /// </summary>
        /// <param name="funcid"></param>
        /// <param name="issueType"></param>
        /// <param name="fields"></param>
        /// <param name="systemNo"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public unsafe ResultInfo<List<Dictionary<string, object>>> Subscribe(int funcid, int issueType, IEnumerable<RequestField> fields, int? systemNo = null, int timeout = 6000)
        {
            // Same guard as CallService: returns code 1 after Dispose.
            if (_isDisposed)
            {
                return new ResultInfo<List<Dictionary<string, object>>>(1, "帐号已退出，请重新登录", null);
            }
            var conn = GetConnect();
            if (conn == null)
            {
                return new ResultInfo<List<Dictionary<string, object>>>(-1, "柜台连接失败", null);
            }
            //封包
            using (CT2BizMessage bizmsg = new CT2BizMessage())
            {
                //设置请求类型
                bizmsg.SetPacketType(CT2tag_def.REQUEST_PACKET);
                //设置功能号
                bizmsg.SetFunction(funcid);
                //设置订阅类型
                bizmsg.SetIssueType(issueType);
                // Subscribe builds the same request as CallService, but it also sets the issue
                // type and sends the packed fields as key info rather than as content.
                if (systemNo != null)
                {
                    bizmsg.SetSystemNo(systemNo.Value);
                }
                using (CT2Packer packer = new CT2Packer(2))
                {
                    //定义数据集
                    packer.BeginPack();

                    Pack(packer, fields);

                    packer.EndPack();
                    // The packed fields go into the key-info section, and the reply is read back
                    // from key info as well.
                    bizmsg.SetKeyInfo(packer.GetPackBuf(), packer.GetPackLen());

                    //发送消息
                    var ret = conn.SendBizMsg(bizmsg, 0);
                    if (ret < 0)
                    {
                        // Unlike CallService, transport failures here add the SDK's text for the
                        // return code to the message.
                        return new ResultInfo<List<Dictionary<string, object>>>(-1, "发送消息时发生错误：" + conn.GetErrorMsg(ret), null);
                    }

                    CT2BizMessage lpMsgResult = null;
                    //阻塞等待接收消息
                    ret = conn.RecvBizMsg(ret, out lpMsgResult, timeout, 0);
                    if (ret < 0)
                    {
                        return new ResultInfo<List<Dictionary<string, object>>>(-1, "同步等待接收消息时发生错误：" + conn.GetErrorMsg(ret), null);
                    }

                    //下面一般不会执行到, 如果应答超时（一般情况下不会发生），则返回错误
                    if (lpMsgResult == null)
                    {
                        return new ResultInfo<List<Dictionary<string, object>>>(-1, "同步接收消息为Null", null);
                    }
                    //检查发送时是否出错
                    var errorNo = bizmsg.GetErrorNo();
                    if (errorNo != 0)
                    {
                        return new ResultInfo<List<Dictionary<string, object>>>(-1, string.Format(
                            "同步消息出错，功能号：{0}，错误码：{1}，错误信息：{2}",
                            bizmsg.GetFunction(), errorNo, bizmsg.GetErrorInfo()), null);
                    }

                    //检查应答包错误信息
                    errorNo = lpMsgResult.GetErrorNo();
                    // A non-zero error number on the reply is reported with the reply's function
                    // number and its error text.
                    if (errorNo != 0)
                    {
                        return new ResultInfo<List<Dictionary<string, object>>>(-1, string.Format(
                            "同步接收消息出错，功能号：{0}，错误码：{1}，错误信息：{2}",
                            lpMsgResult.GetFunction(), errorNo, lpMsgResult.GetErrorInfo()), null);
                    }

                    //解包
                    CT2UnPacker unpacker = null;
                    try
                    {
                        int size = 0;
                        // Reads the reply's key-info section; an empty one fails with the generic
                        // retry message.
                        void* buff = lpMsgResult.GetKeyInfo(&size);
                        if (size <= 0)
                        {
                            return new ResultInfo<List<Dictionary<string, object>>>(-1, "业务消息处理失败，请重试", null);
                        }

                        unpacker = new CT2UnPacker(buff, (uint)size);
                        var list = Unpacker(unpacker);
                        return new ResultInfo<List<Dictionary<string, object>>>(0, string.Empty, list);
                    }
                    catch (Exception)
                    {
                        return new ResultInfo<List<Dictionary<string, object>>>(-1, "业务消息处理失败，请重试", null);
                    }
                    finally
                    {
                        unpacker?.Dispose();
                    }
                }
            }
        }
        #endregion

        #region 推送消息处理

        /// <summary>
        /// Routes every message the subscriber receives: null, error-number and return-code
        /// failures are logged and dropped, heartbeats are answered, and only function FuncPush
        /// reaches ProcessPushMsg.
        /// </summary>
        private void SubscriberCallback_OnReceivedMsg(CT2Connection connection, CT2BizMessage lpMsg)
        {
            if (lpMsg == null)
            {
                return;
            }

            //检查业务级错误信息
            var error = lpMsg.GetErrorNo();
            if (error != 0)
            {
                HsConnManager.LogError(string.Format("同步接收消息出错，功能号：{0}，错误码：{1}，错误信息：{2}",
                    lpMsg.GetFunction(), error, lpMsg.GetErrorInfo()));
                return;
            }

            // Checked after the error number, so a message is dropped on whichever of the two is
            // non-zero first.
            var returnCode = lpMsg.GetReturnCode();
            //检查请求包有无错误
            if (returnCode != 0)
            {
                HsConnManager.LogError(string.Format("同步接收消息出错，功能号：{0}，错误码：{1}，错误信息：{2}",
                                    lpMsg.GetFunction(), returnCode, lpMsg.GetErrorInfo()));
                return;
            }

            int nFunc = lpMsg.GetFunction();

            //如果是心跳应答包，则需要CT2BizMessage对象按照ChangeReq2AnsMessage()方法改头换面返回心跳请求
            if (nFunc == FuncHeartbeat)
            {
                // The received request is turned into an answer in place and sent back on the same
                // connection it came in on.
                lpMsg.ChangeReq2AnsMessage();
                connection.SendBizMsg(lpMsg, 1);
                return;
            }

            // Any function number other than the heartbeat and push numbers is ignored silently.
            if (nFunc != FuncPush)
                return;
            ProcessPushMsg(lpMsg);
        }


        /// <summary>
        /// 处理推送消息
        /// </summary>
        /// <param name="lpMsg"></param>
        private unsafe void ProcessPushMsg(CT2BizMessage lpMsg)
        {
            // The whole push payload is one "QH" string split into positional fields; the issue
            // type picks which mapper reads those positions.
            CT2UnPacker unpacker = null;
            try
            {
                //解包
                int size = 0;
                void* buff = lpMsg.GetContent(&size);
                // An empty body is skipped without logging and without raising any event.
                if (size <= 0)
                    return;
                unpacker = new CT2UnPacker(buff, (uint)size);
                string[] info = unpacker.GetStr("QH").Split(new[] { _execReportSperator });

                //判断消息类型
                var issueType = lpMsg.GetIssueType();
                // Issue types other than the three constants are ignored after unpacking.
                if (issueType == IssueTypeExecReport)//执行回报
                {
                    // The "LY" character chooses between two layouts: 'B' means the fields follow
                    // the trade layout, and anything else means the order layout.
                    var isFill = unpacker.GetChar("LY");
                    if (isFill == 'B')
                    {
                        // Both objects are built from the same array, with the trade layout
                        // indexes, so the order and trade share OrderID, exchange, symbol and
                        // side.
                        var trade = GetTradeInfo(info);
                        var order = ConvertOrderByTrade(info);
                        // For this layout an order event is raised only on the two terminal
                        // statuses; the trade event is raised for every such message.
                        if (order.Status == OrderStatus.AllDealed || order.Status == OrderStatus.AllCancelled)
                        {
                            OnOrderChanged?.Invoke(order);
                        }
                        OnTradeChanged?.Invoke(trade);
                    }
                    else
                    {
                        //委托更新
                        var order = GetOrder(info);
                        OnOrderChanged?.Invoke(order);
                    }
                }
                else if (issueType == IssueTypeTradingStatus)//交易状态
                {
                    var status = GetContractStatus(info);
                    OnStatusChanged?.Invoke(status);
                }
                else if (issueType == IssueTypeExecExecReport)//期权行权委托更新
                {
                    var order = GetExecOrder(info);
                    OnExecOrderChanged?.Invoke(order);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from mapping, for example an index past the end of a short array, are
                // logged and swallowed, so one bad push does not stop later ones.
                LogHelper.Trade.LogError(ex.ToString());
            }
            finally
            {
                unpacker?.Dispose();
            }
        }

        /// <summary>
        /// Maps the order layout by fixed positions, so the array needs at least 33 elements; a
        /// shorter one throws an index error, which ProcessPushMsg catches.
        /// </summary>
        private static OrderInfo GetOrder(string[] arr)
        {
            OrderInfo order = new OrderInfo();

            //转换交易所
            order.Exchange = HSConvert.GetExchange(arr[2]);

            //转换合约代码
            var symbol = arr[3];
            var combInfo = arr[28];
            // A non-empty field 28 containing '&' replaces field 3 as the symbol; for example
            // "A&B" is used instead of "A". The chosen value then goes through
            // ConvertToExchangeSymbol.
            if (!string.IsNullOrEmpty(combInfo) && combInfo.Contains("&"))
            {
                symbol = combInfo;
            }
            order.Symbol = HSConvert.ConvertToExchangeSymbol(symbol, order.Exchange);

            order.OrderID = arr[0];
            order.OrderSide = HSConvert.GetOrderSide(arr[4]);
            order.Offset = HSConvert.GetOffset(arr[5]);
            order.HedgeFlag = HSConvert.GetHedgeFlag(arr[6]);
            order.ReportID = arr[8];
            // Quantity and Filled are parsed as doubles and cast to int, which truncates toward
            // zero: "10.0" gives 10 and "2.9" gives 2.
            order.Quantity = (int)arr[12].ToDouble();
            order.Filled = (int)arr[13].ToDouble();
            order.Price = arr[15].ToDouble();
            order.Status = HSConvert.GetOrderStatus(arr[16]);
            order.OrderTime = HSConvert.GetDateTime(arr[23]);
            order.ConfirmID = arr[24];
            order.OrderType = HSConvert.GetOrderType(arr[27]);          
            order.Note = arr[30];//拒绝原因
            order.SessionID = arr[32];

            //取得委托日期作为交易日
            if (DateTime.TryParseExact(arr[22], "yyyyMMdd", CultureInfo.CurrentCulture,
                  DateTimeStyles.None, out var date))
            {
                order.TradingDay = date;
            }

            return order;
        }

        /// <summary>
        /// Reads the trade layout; the indexes differ from GetOrder (here the symbol is field 4 and
        /// the price is field 7) and the symbol is used without ConvertToExchangeSymbol.
        /// </summary>
        private TransactionInfo GetTradeInfo(string[] arr)
        {
            TransactionInfo trade = new TransactionInfo();
            trade.OrderID = arr[0];
            trade.Exchange = HSConvert.GetExchange(arr[2]);
            trade.ExecutionID = arr[3];
            trade.Symbol = arr[4];
            trade.OrderSide = HSConvert.GetOrderSide(arr[5]);
            trade.Offset = HSConvert.GetOffset(arr[6]);

            trade.Price = arr[7].ToDouble();
            trade.Volume = (int)arr[8].ToDouble();

            trade.HedgeFlag = HSConvert.GetHedgeFlag(arr[9]);
            trade.ExecutionTime = HSConvert.GetDateTime(arr[26]);
            // Fee and CloseProfit sit at positions that may be missing; an index or parse failure
            // leaves both at their defaults, and Fee can be set while CloseProfit is not.
            try
            {
                trade.Fee = arr[36].ToDouble();
                trade.CloseProfit = arr[42].ToDouble();
            }
            catch
            {
                //字段不确认
            }
            return trade;
        }


        /// <summary>
        /// Builds an order snapshot from the trade layout; the array needs at least 35 elements,
        /// and OrderTime, Note and TradingDay are not set here.
        /// </summary>
        private OrderInfo ConvertOrderByTrade(string[] arr)
        {
            return new OrderInfo()
            {
                OrderID = arr[0],
                Exchange = HSConvert.GetExchange(arr[2]),
                Symbol = arr[4],
                OrderSide = HSConvert.GetOrderSide(arr[5]),
                Offset = HSConvert.GetOffset(arr[6]),
                HedgeFlag = HSConvert.GetHedgeFlag(arr[9]),
                ReportID = arr[11],
                Quantity = (int)arr[15].ToDouble(),
                Filled = (int)arr[16].ToDouble(),
                Price = arr[18].ToDouble(),
                Status = HSConvert.GetOrderStatus(arr[19]),
                ConfirmID = arr[27],
                OrderType = HSConvert.GetOrderType(arr[30]),
                SessionID = arr[34]
            };
        }

        private ContractStatusClass GetContractStatus(string[] arr)
        {
            // Null or a short array gives a null result instead of an exception, and
            // OnStatusChanged still receives it.
            if (arr == null || arr.Length < 5)
                return null;
            return new ContractStatusClass()
            {
                Code = arr[1],
                Exchange = HSConvert.GetExchange(arr[3]),
                Status = HSConvert.GetTradeStatus(arr[4])
            };
        }

        /// <summary>
        /// Needs at least 30 fields; note that the exchange is read from field 4 and the symbol
        /// from field 5, the reverse of their order in the array.
        /// </summary>
        private ExecOrderInfo GetExecOrder(string[] arr)
        {
            if (arr == null || arr.Length < 30)
                return null;
            return new ExecOrderInfo()
            {
                OrderID = arr[0],
                Symbol = arr[5],
                Exchange = HSConvert.GetExchange(arr[4]),
                Quantity = (int)arr[15].ToDouble(),
                PosSide = HSConvert.GetPosSide(arr[6]),
                ActionType = HSConvert.GetActionType(arr[24]),
                OrderTime = HSConvert.GetDateTime(arr[22], arr[23]),
                HedgeFlag = HSConvert.GetHedgeFlag(arr[9]),
                Status = HSConvert.GetExecOrderStatus(arr[19]),
                Note = arr[26],//原因
                ReportID = arr[10],
                ConfirmID = arr[12],
                SessionID = arr[29]
            };
        }
        #endregion 推送消息处理


        #region 连接释放
        /// <summary>
        /// 断开连接
        /// </summary>
        public void DisConnect()
        {
            // Clears _connection before closing, so even if Close or Dispose throws, the next
            // GetConnect builds a fresh connection instead of reusing a broken one.
            if (_connection == null)
                return;
            var conn = _connection;
            _connection = null;
            try
            {
                conn.Close();
                conn.Dispose();
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogError(ex.ToString());
            }
        }

        /// <summary>
        /// Passes true, which is the call that sets _isDisposed and makes later CallService and
        /// Subscribe calls return code 1.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        /// <param name="isDisposing"></param>
        public void Dispose(bool isDisposing)
        {
            // Closes the connection first and then detaches three of the callback handlers;
            // OnDisConnected stays attached.
            DisConnect();
            _subscriberCallback.OnConnected -= SubscriberCallback_OnConnected;
            _subscriberCallback.OnRegistered -= SubscriberCallback_OnRegistered;
            _subscriberCallback.OnReceivedMsg -= SubscriberCallback_OnReceivedMsg;
            // The flag takes the argument's value, so Dispose(false) drops the connection but
            // still lets GetConnect reconnect on the next call.
            _isDisposed = isDisposing;
        }
        #endregion 连接释放

        #region 字段数据合并辅助
        /// <summary>
        /// 设置数据类型
        /// </summary>
        /// <param name="packer"></param>
        /// <param name="fields"></param>
        private void Pack(CT2Packer packer, IEnumerable<RequestField> fields)
        {
            // A null field list packs an empty dataset with no columns.
            if (fields == null)
                return;
            //定义数据集
            foreach (var field in fields)
            {
                // First pass declares every column as a name, type letter, length and scale; the
                // packer needs all columns declared before any value is added.
                switch (field.FieldType)
                {
                    case ReqFieldType.String:
                        packer.AddField(field.Name, (sbyte)'S', field.Length, field.Scale);
                        break;
                    case ReqFieldType.Char:
                        packer.AddField(field.Name, (sbyte)'C', field.Length, field.Scale);
                        break;
                    case ReqFieldType.Double:
                        packer.AddField(field.Name, (sbyte)'F', field.Length, field.Scale);
                        break;
                    case ReqFieldType.Int:
                        packer.AddField(field.Name, (sbyte)'I', field.Length, field.Scale);
                        break;
                    case ReqFieldType.Raw:
                        packer.AddField(field.Name, (sbyte)'R', field.Length, field.Scale);
                        break;
                }
            }
            foreach (var field in fields)
            {
                switch (field.FieldType)
                {
                    case ReqFieldType.String:
                        packer.AddStr(ToSysString(field.Value));
                        break;
                    case ReqFieldType.Char:
                        packer.AddChar(ToSysChar(field.Value));
                        break;
                    case ReqFieldType.Double:
                        packer.AddDouble(ToSysDouble(field.Value));
                        break;
                    case ReqFieldType.Int:
                        packer.AddInt(ToSysInt(field.Value));
                        break;
                    case ReqFieldType.Raw:
                        packer.AddRawEx(ToSysRaw(field.Value));
                        break;
                }
            }
        }

        /// <summary>
        /// 将数据集转换为字典值
        /// </summary>
        /// <param name="unPacker">数据集</param>
        /// <returns></returns>  
        private List<Dictionary<string, object>> Unpacker(CT2UnPacker unPacker)
        {
            // A null unpacker gives null, while zero rows give an empty list, so callers can tell
            // the two apart.
            if (unPacker == null)
            {
                return null;
            }

            if (unPacker.GetRowCount() == 0)
            {
                return new List<Dictionary<string, object>>();
            }
            var list = new List<Dictionary<string, object>>();
            // Walks rows until IsEOF returns 1; each row becomes a dictionary from column name to
            // value, and a repeated column name keeps only the last column's value.
            while (unPacker.IsEOF() != 1)
            {
                var tmp = new Dictionary<string, object>();
                for (int i = 0; i < unPacker.GetColCount(); i++)
                {
                    var value = GetColValue(unPacker, i);
                    tmp[unPacker.GetColName(i)] = value;
                }
                list.Add(tmp);

                unPacker.Next();
            }
            return list;
        }

        /// <summary>
        /// 根据类型，获取数据
        /// </summary>
        /// <param name="unPacker"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        private object GetColValue(CT2UnPacker unPacker, int index)
        {
            try
            {
                // The type letters match those written by Pack: 'I' becomes int, 'F' double, 'C'
                // and 'S' string, and 'R' a Base64 string; an unknown type or a read error gives
                // null for that cell only.
                switch (unPacker.GetColType(index))
                {
                    case (sbyte)'I':
                        return unPacker.GetIntByIndex(index);
                    case (sbyte)'F':
                        return unPacker.GetDoubleByIndex(index);
                    case (sbyte)'C':
                    case (sbyte)'S':
                        return unPacker.GetStrByIndex(index);
                    case (sbyte)'R':
                        var bytes = unPacker.GetRawByIndexEx(index);
                        if (bytes == null) return null;
                        // Raw bytes come back as Base64, the same form ToSysRaw expects on the way
                        // in, so raw values round-trip as strings.
                        return Convert.ToBase64String(bytes);
                    default:
                        return null;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogError(ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// 将C#INT转换为INT
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        private int ToSysInt(object v)
        {
            // Null maps to 0; other values go through Convert.ToInt32.
            if (v == null)
                return 0;
            return Convert.ToInt32(v);
        }

        /// <summary>
        /// C#char转换为char
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        private sbyte ToSysChar(object v)
        {
            // Narrows through ToSysInt; for example the char 'B' gives 66 and then (sbyte)66, and
            // null gives 0.
            return (sbyte)ToSysInt(v);
        }

        /// <summary>
        /// C#string转换为string
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        private string ToSysString(object v)
        {
            // Null becomes an empty string so that AddStr always gets a value.
            if (v == null)
                return string.Empty;
            return v.ToString();
        }

        /// <summary>
        /// C#double转换为double
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        public double ToSysDouble(object v)
        {
            if (v == null)
                return 0;
            return Convert.ToDouble(v);
        }

        /// <summary>
        /// Base64字符串转换为字节数组
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        public byte[] ToSysRaw(object v)
        {
            // Null gives an empty array; otherwise the value's string form is decoded as Base64,
            // the inverse of what GetColValue produces for 'R' columns.
            if (v == null)
                return new byte[0];
            return Convert.FromBase64String(ToSysString(v));
        }

        #endregion 字段数据合并辅助
    }
}
