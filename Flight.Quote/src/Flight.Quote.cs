/*
 * Wraps a Hundsun T2 connection to send synchronous requests, send subscription requests, and turn
 * pushed market-data messages into QuoteInfo events. CallService and Subscribe both get a live
 * connection through GetConnect, encode RequestField lists with Pack, send, wait for the reply,
 * and decode it with Unpacker into a list of rows keyed by column name. Pushed messages arrive
 * through the shared HsSubscriberCallback and are parsed in SubscriberCallback_OnReceivedMsg.
 * Address, AuthFile, SafeMode and CommunicatePwd must be set before the first call, because a
 * connection is created on demand from them. Dispose(true) closes the connection and makes later
 * calls return code 1.
 */
using Flight.TradeCore;
using hundsun.t2sdk;
using Flight.Base;
using Privotec.Sdk;
using Privotec.Util;
using System;
using System.Collections.Generic;
using System.Text;

namespace Flight.Quote
{
    /// <summary>
    /// HS服务请求+订阅
    /// </summary>
    public class HsServiceCaller : IDisposable
    {
        /// <summary>
        /// Connection settings read by InitConnect each time it creates a connection; changing them
        /// affects only the next connection, not the current one.
        /// </summary>
        public string Address { get; set; }
        public string AuthFile { get; set; }

        /// <summary>
        /// Left null unless the caller sets it, in which case null is what CreateConn receives.
        /// </summary>
        public string SafeMode { get; set; }

        public string CommunicatePwd { get; set; }

        /// <summary>
        /// The current connection: replaced by InitConnect, set to null by DisConnect, and reused
        /// by GetConnect while its status is non-zero.
        /// </summary>
        private CT2Connection _connection;

        private readonly char _execReportSperator;

        /// <summary>
        /// 初始化
        /// </summary>
        public HsServiceCaller()
        {
            // Field separator for the pushed quote string: the ASCII character with code 1.
            _execReportSperator = Encoding.ASCII.GetChars(new byte[] { 1 })[0];
            // The handlers are attached once to a callback object that InitConnect passes to every
            // new connection, so pushes keep arriving after a reconnect without attaching them
            // again.
            _subscriberCallback.OnRegistered += SubscriberCallback_OnRegistered;
            _subscriberCallback.OnReceivedMsg += SubscriberCallback_OnReceivedMsg;
        }

        /// <summary>
        /// Drops the connection argument and raises the parameterless OnRegistered event, if anyone
        /// listens.
        /// </summary>
        private void SubscriberCallback_OnRegistered(CT2Connection obj)
        {
            if (OnRegistered != null)
            {
                OnRegistered();
            }
        }

        /// <summary>
        /// 连接成功事件
        /// </summary>
        public event Action OnRegistered;

        /// <summary>
        /// 收到行情推送事件
        /// </summary>
        public event Action<QuoteInfo> OnQuoteReceived;

        /// <summary>
        /// Created with the instance and shared by all connections this caller opens.
        /// </summary>
        readonly HsSubscriberCallback _subscriberCallback = new HsSubscriberCallback();

        /// <summary>
        /// 获取连接
        /// </summary>
        CT2Connection GetConnect()
        {
            // Holding the lock while checking and reconnecting stops two callers from each opening
            // a new connection. It also means no reconnect can happen while CallService is waiting
            // for a reply under the same lock.
            lock (_objLock)
            {
                // Any non-zero status counts as usable; a zero status or a missing connection
                // leads to a fresh connection.
                if (_connection != null && _connection.GetStatus() != 0)
                {
                    return _connection;
                }
                return InitConnect();
            }
        }

        /// <summary>
        /// 初始化连接
        /// </summary>
        /// <returns></returns>
        public CT2Connection InitConnect()
        {
            if (_connection != null)
            {
                // Dispose(false) closes the old connection but leaves _isDisposed false, so later
                // requests are still accepted.
                Dispose(false);
            }
            // The last argument, 5000, is passed to CreateConn as a timeout. The result may be
            // null, and callers check for that.
            _connection =
               HsConnManager.CreateConn(_subscriberCallback, AuthFile, Address, SafeMode, CommunicatePwd, 5000);
            return _connection;
        }

        /// <summary>
        /// Guards connection replacement in GetConnect and the synchronous receive in CallService.
        /// </summary>
        private readonly object _objLock = new object();

        /// <summary>
        /// 服务请求
        /// </summary>
        /// <param name="funcid"></param>
        /// <param name="fields"></param>
        /// <param name="systemNo"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public unsafe ResultInfo<List<Dictionary<string, object>>> CallService(int funcid, IEnumerable<RequestField> fields, int? systemNo = null, int timeout = 6000)
        {
            // Code 1 marks a disposed caller, which lets callers tell it apart from the -1 used
            // for connection and protocol failures.
            if (_isDisposed)
            {
                return new ResultInfo<List<Dictionary<string, object>>>(1, "帐号已退出，请重新登录", null);
            }

            // Reconnects on demand when there is no usable connection.
            var conn = GetConnect();
            if (conn == null)
            {
                return new ResultInfo<List<Dictionary<string, object>>>(-1, "柜台连接失败", null);
            }

            using (var bizMessage = new CT2BizMessage())
            {
                // A plain request: the fields travel in the message content. Subscribe uses the
                // key-info section instead.
                bizMessage.SetPacketType(CT2tag_def.REQUEST_PACKET);
                bizMessage.SetFunction(funcid);
                if (systemNo.HasValue)
                {
                    bizMessage.SetSystemNo(systemNo.Value);
                }

                using (var packer = new CT2Packer(2))
                {
                    packer.BeginPack();
                    // Pack may throw, for example on bad Base64 for a Raw field. That happens
                    // outside the try block below, so the exception reaches the caller.
                    Pack(packer, fields);
                    packer.EndPack();

                    bizMessage.SetContent(packer.GetPackBuf(), packer.GetPackLen());

                    // A non-negative result is the send handle, which RecvBizMsg uses to match
                    // this request's reply.
                    var result = conn.SendBizMsg(bizMessage, 0);
                    if (result < 0)
                    {
                        return new ResultInfo<List<Dictionary<string, object>>>(-1, "发送消息时发生错误：" + conn.GetErrorMsg(result), null);
                    }

                    // Only one thread waits for a reply at a time, and GetConnect cannot replace
                    // the connection during the wait.
                    lock (_objLock)
                    {
                        CT2BizMessage recvMsg;
                        result = conn.RecvBizMsg(result, out recvMsg, timeout, 0);
                        if (result < 0)
                        {
                            return new ResultInfo<List<Dictionary<string, object>>>(-1, "同步等待接收消息时发生错误：" + conn.GetErrorMsg(result), null);
                        }

                        if (recvMsg == null)
                        {
                            return new ResultInfo<List<Dictionary<string, object>>>(-1, "同步接收消息为Null", null);
                        }

                        // Error numbers on both the sent message and the received one are checked
                        // before the content is read; each failure has its own message that
                        // includes the function number.
                        var err = bizMessage.GetErrorNo();
                        if (err != 0)
                        {
                            return new ResultInfo<List<Dictionary<string, object>>>(-1, string.Format("同步消息出错，功能号：{0}，错误码：{1}，错误信息：{2}", bizMessage.GetFunction(), err, bizMessage.GetErrorInfo()), null);
                        }
                        err = recvMsg.GetErrorNo();
                        if (err != 0)
                        {
                            return new ResultInfo<List<Dictionary<string, object>>>(-1, string.Format("同步接收消息出错，功能号：{0}，错误码：{1}，错误信息：{2}", recvMsg.GetFunction(), err, recvMsg.GetErrorInfo()), null);
                        }
                        CT2UnPacker unPacker = null;
                        int len = 0;
                        try
                        {
                            unsafe
                            {
                                // GetContent writes the content length into len. An empty body is
                                // reported as a failure rather than as an empty result.
                                void* contentPtr = recvMsg.GetContent(&len);
                                if (len <= 0)
                                {
                                    return new ResultInfo<List<Dictionary<string, object>>>(-1, "业务消息处理失败，请重试", null);
                                }
                                unPacker = new CT2UnPacker(contentPtr, (uint)len);
                                // Unpacker returns an empty list when the reply has no rows, so
                                // success with no data comes back as code 0 with an empty list.
                                var res = Unpacker(unPacker);
                                return new ResultInfo<List<Dictionary<string, object>>>(0, string.Empty, res);
                            }
                        }
                        catch (Exception)
                        {
                            return new ResultInfo<List<Dictionary<string, object>>>(-1, "业务消息处理失败，请重试", null);
                        }
                        finally
                        {
                            if (unPacker != null)
                            {
                                // The unpacker is released on every exit path, including the early
                                // returns inside the try block.
                                unPacker.Dispose();
                            }
                        }
                    }
                }

            }
        }

        /// <summary>
        /// 订阅请求
        /// </summary>
        /// <param name="funcid"></param>
        /// <param name="issueType"></param>
        /// <param name="fields"></param>
        /// <param name="systemNo"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public unsafe ResultInfo<List<Dictionary<string, object>>> Subscribe(int funcid, int issueType, List<IEnumerable<RequestField>> fields, int? systemNo = null, int timeout = 6000)
        {
            if (_isDisposed)
            {
                return new ResultInfo<List<Dictionary<string, object>>>(1, "帐号已退出，请重新登录", null);
            }

            var conn = GetConnect();
            if (conn == null)
            {
                return new ResultInfo<List<Dictionary<string, object>>>(-1, "柜台连接失败", null);
            }

            using (var bizMessage = new CT2BizMessage())
            {
                bizMessage.SetPacketType(CT2tag_def.REQUEST_PACKET);
                bizMessage.SetFunction(funcid);
                // The issue type tells the server which push stream the subscription is for. The
                // received-message handler only accepts pushes with issue type 33100.
                bizMessage.SetIssueType(issueType);
                if (systemNo.HasValue)
                {
                    bizMessage.SetSystemNo(systemNo.Value);
                }

                using (var packer = new CT2Packer(2))
                {
                    packer.BeginPack();
                    // Uses the multi-row overload: the column layout comes from the first list,
                    // and each list adds one row.
                    Pack(packer, fields);
                    packer.EndPack();

                    // Subscription fields go into the key-info section, and the reply's key info
                    // is what gets unpacked below.
                    bizMessage.SetKeyInfo(packer.GetPackBuf(), packer.GetPackLen());

                    var result = conn.SendBizMsg(bizMessage, 0);
                    if (result < 0)
                    {
                        return new ResultInfo<List<Dictionary<string, object>>>(-1, "发送消息时发生错误：" + conn.GetErrorMsg(result), null);
                    }

                    CT2BizMessage recvMsg;
                    result = conn.RecvBizMsg(result, out recvMsg, timeout, 0);
                    if (result < 0)
                    {
                        return new ResultInfo<List<Dictionary<string, object>>>(-1, "同步等待接收消息时发生错误：" + conn.GetErrorMsg(result), null);
                    }

                    if (recvMsg == null)
                    {
                        return new ResultInfo<List<Dictionary<string, object>>>(-1, "同步接收消息为Null", null);
                    }

                    var err = bizMessage.GetErrorNo();
                    if (err != 0)
                    {
                        return new ResultInfo<List<Dictionary<string, object>>>(-1, string.Format("同步消息出错，功能号：{0}，错误码：{1}，错误信息：{2}", bizMessage.GetFunction(), err, bizMessage.GetErrorInfo()), null);
                    }
                    err = recvMsg.GetErrorNo();
                    if (err != 0)
                    {
                        return new ResultInfo<List<Dictionary<string, object>>>(-1, string.Format("同步接收消息出错，功能号：{0}，错误码：{1}，错误信息：{2}", recvMsg.GetFunction(), err, recvMsg.GetErrorInfo()), null);
                    }
                    CT2UnPacker unPacker = null;
                    int len = 0;
                    try
                    {
                        unsafe
                        {
                            void* keyPtr = recvMsg.GetKeyInfo(&len);
                            if (len <= 0)
                            {
                                return new ResultInfo<List<Dictionary<string, object>>>(-1, "业务消息处理失败，请重试", null);
                            }
                            unPacker = new CT2UnPacker(keyPtr, (uint)len);
                            var res = Unpacker(unPacker);
                            return new ResultInfo<List<Dictionary<string, object>>>(0, string.Empty, res);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Unlike CallService, the exception is logged before the generic failure
                        // is returned.
                        LogHelper.Trade.LogError(ex.ToString());
                        return new ResultInfo<List<Dictionary<string, object>>>(-1, "业务消息处理失败，请重试", null);
                    }
                    finally
                    {
                        if (unPacker != null)
                        {
                            unPacker.Dispose();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles every message the server pushes on any connection this caller opened. It answers
        /// function 620000 by echoing the message back, parses function 620003 with issue type
        /// 33100 into a QuoteInfo, and ignores everything else.
        /// </summary>
        private void SubscriberCallback_OnReceivedMsg(CT2Connection connection, CT2BizMessage lpMsg)
        {
            if (lpMsg == null) { return; }//无消息
            if (lpMsg.GetErrorNo() != 0) //出错
            { return; }
            // A non-zero return code means the message is incomplete, so nothing is parsed until
            // the last packet arrives.
            if (lpMsg.GetReturnCode() != 0) //最后一包未到；
            { return; }

            var funcid = lpMsg.GetFunction();
            //test（预留）
            if (funcid == 620000)
            {
                // The same message is turned into an answer packet and sent back on the connection
                // it arrived on.
                lpMsg.ChangeReq2AnsMessage();
                connection.SendBizMsg(lpMsg, 1);
                return;
            }
            if (funcid != 620003)
            {
                return;
            }
            var issueType = lpMsg.GetIssueType(); //推送ID
            if (issueType != 33100)
            {
                return;
            }

            CT2UnPacker unPacker = null;
            try
            {
                unsafe
                {
                    int len = 0;
                    void* conentPtr = lpMsg.GetContent(&len);
                    if (len <= 0)
                    {
                        return;
                    }
                    unPacker = new CT2UnPacker(conentPtr, (uint)len);

                    // The whole quote arrives as one string in the QH field, with values split by
                    // the separator set up in the constructor.
                    string[] arr = unPacker.GetStr("QH").Split(_execReportSperator);

                    // Values are taken by fixed position, so the split must give at least 46
                    // items; a shorter string throws IndexOutOfRangeException, which the catch
                    // block logs, and no event is raised. Volume fields are read as doubles and
                    // cast to int, which truncates them.
                    var q = new QuoteInfo
                    {
                        Symbol = arr[6],
                        PreSettlementPx = arr[7].ToDouble(),//昨日结算价
                        PreClosePx = arr[8].ToDouble(),
                        PrePosition = (int)arr[9].ToDouble(),//昨持仓量
                        LastPrice = arr[12].ToDouble(),
                        BidPrice1 = arr[13].ToDouble(),//买1价
                        BidVolume1 = (int)arr[14].ToDouble(),//买1量
                        AskPrice1 = arr[15].ToDouble(),//卖1价
                        AskVolume1 = (int)arr[16].ToDouble(),//卖1量
                        UpperLimitPx = arr[19].ToDouble(),
                        LowerLimitPx = arr[20].ToDouble(),
                        Rise = arr[22].ToDouble(),
                        Volume = (int)arr[23].ToDouble(),
                        Position = (int)arr[24].ToDouble(),//持仓量
                        SettlementPx = arr[27].ToDouble(),//结算价
                        BidPrice2 = arr[30].ToDouble(),
                        BidVolume2 = (int)arr[31].ToDouble(),
                        BidPrice3 = arr[32].ToDouble(),
                        BidVolume3 = (int)arr[33].ToDouble(),
                        BidPrice4 = arr[34].ToDouble(),
                        BidVolume4 = (int)arr[35].ToDouble(),
                        BidPrice5 = arr[36].ToDouble(),
                        BidVolume5 = (int)arr[37].ToDouble(),

                        AskPrice2 = arr[38].ToDouble(),
                        AskVolume2 = (int)arr[39].ToDouble(),
                        AskPrice3 = arr[40].ToDouble(),
                        AskVolume3 = (int)arr[41].ToDouble(),
                        AskPrice4 = arr[42].ToDouble(),
                        AskVolume4 = (int)arr[43].ToDouble(),
                        AskPrice5 = arr[44].ToDouble(),
                        AskVolume5 = (int)arr[45].ToDouble()
                    };
                    // Today's change in open interest, for example Position 1200 and PrePosition
                    // 1000 gives 200.
                    q.TodayPosition = q.Position - q.PrePosition;
                    // A fraction, not a percentage: Rise 20 on PreSettlementPx 4000 gives 0.005. A
                    // zero PreSettlementPx gives Infinity or NaN rather than an exception.
                    q.RisePercent = q.Rise / q.PreSettlementPx;

                    // Raised on the SDK's callback thread, so subscribers run on that thread.
                    OnQuoteReceived?.Invoke(q);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogFatal(ex.ToString() ?? "");
            }
            finally
            {
                if (unPacker != null)
                { unPacker.Dispose(); }
            }
        }

        /// <summary>
        /// 断链
        /// </summary>
        public void DisConnect()
        {
            // Calling it again after a disconnect does nothing.
            if (_connection == null)
            {
                return;
            }

            var conn = _connection;
            // The field is cleared before Close, so even if Close or Dispose throws, the next
            // GetConnect opens a fresh connection instead of reusing this one.
            _connection = null;
            try
            {
                conn.Close();
                conn.Dispose();
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogFatal(ex.ToString() ?? "");
            }
        }

        #region Dispose

        public void Dispose()
        {
            Dispose(true);
        }

        public void Dispose(bool isDisposing)
        {
            DisConnect();
            // Only Dispose(true) blocks further requests. InitConnect calls Dispose(false), which
            // just drops the old connection.
            _isDisposed = isDisposing;
        }

        private bool _isDisposed;
        #endregion

        #region 打包解包

        /// <summary>
        /// 打包
        /// </summary>
        /// <param name="packer"></param>
        /// <param name="fields"></param>
        private void Pack(CT2Packer packer, IEnumerable<RequestField> fields)
        {
            // With null fields, the packer gets no columns and no values, and an empty pack is
            // sent.
            if (fields == null)
            {
                return;
            }

            foreach (var rf in fields)
            {
                switch (rf.FieldType)
                {
                    case ReqFieldType.String:
                        packer.AddField(rf.Name, (sbyte)'S', rf.Length, rf.Scale);
                        break;
                    case ReqFieldType.Char:
                        packer.AddField(rf.Name, (sbyte)'C', rf.Length, rf.Scale);
                        break;
                    case ReqFieldType.Double:
                        packer.AddField(rf.Name, (sbyte)'F', rf.Length, rf.Scale);
                        break;
                    case ReqFieldType.Int:
                        packer.AddField(rf.Name, (sbyte)'I', rf.Length, rf.Scale);
                        break;
                    case ReqFieldType.Raw:
                        packer.AddField(rf.Name, (sbyte)'R', rf.Length, rf.Scale);
                        break;
                }
            }
            // Second pass adds the values in the same order as the columns. This needs fields to
            // enumerate the same way twice.
            foreach (var rf in fields)
            {
                switch (rf.FieldType)
                {
                    case ReqFieldType.String:
                        packer.AddStr(ToSysString(rf.Value));
                        break;
                    case ReqFieldType.Char:
                        packer.AddChar(ToSysChar(rf.Value));
                        break;
                    case ReqFieldType.Double:
                        packer.AddDouble(ToSysDouble(rf.Value));
                        break;
                    case ReqFieldType.Int:
                        packer.AddInt(ToSysInt(rf.Value));
                        break;
                    case ReqFieldType.Raw:
                        packer.AddRawEx(ToSysRaw(rf.Value));
                        break;
                }
            }
        }

        /// <summary>
        /// 打包
        /// </summary>
        /// <param name="packer"></param>
        /// <param name="fields"></param>
        private void Pack(CT2Packer packer, List<IEnumerable<RequestField>> fields)
        {
            // A null or empty list packs nothing.
            if (fields == null || fields.Count == 0)
            {
                return;
            }

            // Column names and types come only from the first list, so every other list must have
            // the same fields in the same order. For example, two symbols in Sub give two columns
            // and two rows.
            foreach (var rf in fields[0])
            {
                switch (rf.FieldType)
                {
                    case ReqFieldType.String:
                        packer.AddField(rf.Name, (sbyte)'S', rf.Length, rf.Scale);
                        break;
                    case ReqFieldType.Char:
                        packer.AddField(rf.Name, (sbyte)'C', rf.Length, rf.Scale);
                        break;
                    case ReqFieldType.Double:
                        packer.AddField(rf.Name, (sbyte)'F', rf.Length, rf.Scale);
                        break;
                    case ReqFieldType.Int:
                        packer.AddField(rf.Name, (sbyte)'I', rf.Length, rf.Scale);
                        break;
                    case ReqFieldType.Raw:
                        packer.AddField(rf.Name, (sbyte)'R', rf.Length, rf.Scale);
                        break;
                }
            }
            // Values from every list, the first one included, are written one after another. The
            // packer fills them into the declared columns, so each list becomes one row.
            foreach (var fl in fields)
            {
                foreach (var rf in fl)
                {
                    switch (rf.FieldType)
                    {
                        case ReqFieldType.String:
                            packer.AddStr(ToSysString(rf.Value));
                            break;
                        case ReqFieldType.Char:
                            packer.AddChar(ToSysChar(rf.Value));
                            break;
                        case ReqFieldType.Double:
                            packer.AddDouble(ToSysDouble(rf.Value));
                            break;
                        case ReqFieldType.Int:
                            packer.AddInt(ToSysInt(rf.Value));
                            break;
                        case ReqFieldType.Raw:
                            packer.AddRawEx(ToSysRaw(rf.Value));
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// 解包
        /// </summary>
        /// <param name="unPacker"></param>
        /// <returns></returns>
        private List<Dictionary<string, object>> Unpacker(CT2UnPacker unPacker)
        {
            if (unPacker == null)
            {
                return null;
            }
            // Zero rows gives an empty list, never null; null is returned only for a null
            // unpacker.
            if (unPacker.GetRowCount() == 0)
            {
                return new List<Dictionary<string, object>>();
            }
            var res = new List<Dictionary<string, object>>();
            // Goes through the rows until IsEOF reports 1, moving forward with Next after each row
            // is copied.
            while (unPacker.IsEOF() != 1)
            {
                var row = new Dictionary<string, object>();
                for (int i = 0; i < unPacker.GetColCount(); i++)
                {
                    var v = GetColValue(unPacker, i);
                    // Rows are keyed by column name; if two columns share a name, the later one
                    // overwrites the earlier.
                    row[unPacker.GetColName(i)] = v;
                }
                res.Add(row);
                unPacker.Next();
            }
            return res;
        }

        private object GetColValue(CT2UnPacker unPacker, int index)
        {
            try
            {
                sbyte colType = unPacker.GetColType(index);
                switch (colType)
                {
                    case (sbyte)'I':
                        return unPacker.GetIntByIndex(index);

                    case (sbyte)'F':
                        return unPacker.GetDoubleByIndex(index);

                    case (sbyte)'C':
                    case (sbyte)'S':
                        return unPacker.GetStrByIndex(index);

                    case (sbyte)'R':
                        // Raw data is returned as Base64 text, the same form ToSysRaw expects when
                        // packing.
                        byte[] bs = unPacker.GetRawByIndexEx(index);
                        if (bs == null)
                        { return null; }
                        return Convert.ToBase64String(bs);

                    default:
                        return null;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogFatal(ex.ToString() ?? "");
                return null;
            }

        }

        int ToSysInt(object v)
        {
            // Null becomes 0. Strings are parsed as numbers, so "7" gives 7, not the character
            // code 55.
            if (v == null) { return 0; }
            return Convert.ToInt32(v);
        }

        sbyte ToSysChar(object v)
        {
            // Callers pass a character code, for example Convert.ToSByte('1') gives 49, which is
            // packed unchanged. Larger values are cut down to sbyte without a check.
            return (sbyte)ToSysInt(v);
        }

        string ToSysString(object v)
        {
            // Null becomes an empty string; anything else uses its ToString form.
            if (v == null) { return string.Empty; }
            return v.ToString();
        }

        public double ToSysDouble(object v)
        {
            if (v == null) { return 0.0; }
            return Convert.ToDouble(v);
        }

        public byte[] ToSysRaw(object v)
        {
            // Null becomes an empty array; any other value is turned into text and decoded as
            // Base64, which throws FormatException if the text is not valid Base64.
            if (v == null) { return new byte[0]; }
            return Convert.FromBase64String(ToSysString(v));
        }
        #endregion
    }

    /// <summary>
    /// One column in a request pack: Name, FieldType, Length and Scale go to AddField, and Value is
    /// converted according to FieldType when the row is written.
    /// </summary>
    public class RequestField
    {
        /// <summary>
        /// 初始化
        /// </summary>
        public RequestField() { }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <param name="type"></param>
        /// <param name="length"></param>
        /// <param name="scale"></param>
        public RequestField(string name, object value, ReqFieldType type, int length, int scale)
        {
            Name = name;
            FieldType = type;
            Length = length;
            Scale = scale;
            Value = value;
        }
        /// <summary>
        /// 字段名
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 类型
        /// </summary>
        public ReqFieldType FieldType { get; set; }
        /// <summary>
        /// 长度
        /// </summary>
        public int Length { get; set; }
        /// <summary>
        /// 精度
        /// </summary>
        public int Scale { get; set; }
        /// <summary>
        /// 数值
        /// </summary>
        public object Value { get; set; }
    }
}
