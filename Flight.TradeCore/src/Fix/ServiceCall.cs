/*
 * ServiceCall wraps the native trading gateway reached through FixDLLImport: it connects with
 * settings from AdapterCfg, runs request calls on one command connection, and relays order, trade,
 * third-party message and connection events from a second connection to subscribers. The calls
 * have an order: InitConnect opens the command connection that CallService uses, SubCallback opens
 * the callback connection and registers the subscriptions, and SubCallbackForConnectAgain
 * registers them again on that same handle. A static lock serialises gateway setup, connecting and
 * subscribing across all instances, and an instance lock keeps the calls on one command connection
 * apart from its closing. Dispose closes both connections and uninitialises the gateway once no
 * other initialised instance remains.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Flight.Base;
using Privotec.Util;

namespace Flight.TradeCore.Fix
{
    /// <summary>
    /// 交易服务调用中间类
    /// </summary>
    public class ServiceCall : IDisposable
    {
        /// <summary>
        /// 订阅委托回报事件
        /// </summary>
        public event Func<int, int, int, IntPtr, bool> OnOrderChanged;
        /// <summary>
        /// 订阅成交回报事件
        /// </summary>
        public event Func<int, int, int, IntPtr, bool> OnTradeChanged;
        /// <summary>
        /// 订阅断线重连
        /// </summary>
        public event Func<int, int, IntPtr, bool> OnConnectChanged;
        /// <summary>
        /// 订阅期货第三方消息
        /// </summary>
        public event Func<int, int, int, IntPtr, bool> OnTradeMsgChanged;
        /// <summary>
        /// The delegates are kept in fields because native code holds the function pointers passed
        /// at subscription time, and a delegate referenced nowhere else could be garbage-collected
        /// while those pointers are still called.
        /// </summary>
        private FixDLLImport.CallBackFunc onOrderCallback;
        private FixDLLImport.CallBackFunc onTradeCallback;
        private FixDLLImport.ConnectCallBackFunc onConnectCallback;
        private FixDLLImport.CallBackFunc onTradeMsgCallback;
        /// <summary>
        /// Handle of the second connection, used only for subscriptions; CallService uses mhConn
        /// instead.
        /// </summary>
        private int callbackConn;
        /// <summary>
        /// Subscription handles from the gateway; Subscribe and SubCallback treat zero or less as
        /// failure.
        /// </summary>
        private int orderSubs;
        private int tradeSubs;
        private int connectSubs;
        private int tradeMsgSubs;
        /// <summary>
        /// Command connection handle stored by InitConnect; CallService checks it with
        /// Fix_IsConnect before every call.
        /// </summary>
        private int mhConn;
        /// <summary>
        /// Read without a lock for a fast early return, then read again under the lock before any
        /// work.
        /// </summary>
        private bool isDisposed=false;
        /// <summary>
        /// 顶点交易配置
        /// </summary>
        public TradeAdapterCfg AdapterCfg { get; set; }
        /// <summary>
        /// 连接顶点使用的用户名
        /// </summary>
        private string ConnectUser { get { return (AdapterCfg.TradeAdapterCfgEx != null && !string.IsNullOrEmpty(AdapterCfg.TradeAdapterCfgEx.ConnectUser)) ? AdapterCfg.TradeAdapterCfgEx.ConnectUser : "Garvitia"; } }
        /// <summary>
        /// 连接顶点使用的密码
        /// </summary>
        private string ConnectPassword { get { return (AdapterCfg.TradeAdapterCfgEx != null && !string.IsNullOrEmpty(AdapterCfg.TradeAdapterCfgEx.ConnectPassword)) ? AdapterCfg.TradeAdapterCfgEx.ConnectPassword : "<CONNECT_PASSWORD>"; } }
        /// <summary>
        /// 连接顶点使用的产品名称
        /// </summary>
        private string AppName { get { return (AdapterCfg.TradeAdapterCfgEx != null && !string.IsNullOrEmpty(AdapterCfg.TradeAdapterCfgEx.PszAppName)) ? AdapterCfg.TradeAdapterCfgEx.PszAppName : "Garvitia"; } }
        /// <summary>
        /// 连接顶点使用的产品版本
        /// </summary>
        private string AppVersion { get { return (AdapterCfg.TradeAdapterCfgEx != null && !string.IsNullOrEmpty(AdapterCfg.TradeAdapterCfgEx.PszVersion)) ? AdapterCfg.TradeAdapterCfgEx.PszVersion : "1.0.0"; } }
        /// <summary>
        /// 连接顶点使用的缺省操作人代码，当提交订单时请求未指定交易员代码(PszUser)时会使用该值，该值应与提交订单里指定的交易员代码一致
        /// </summary>
        private string PszUser { get { return (AdapterCfg.TradeAdapterCfgEx != null && !string.IsNullOrEmpty(AdapterCfg.TradeAdapterCfgEx.PszUser)) ? AdapterCfg.TradeAdapterCfgEx.PszUser : "CYVINOR"; } }
        /// <summary>
        /// 连接顶点使用的缺省委托方式(16 为所有的程序化交易)
        /// </summary>
        private string PszWTFS { get { return (AdapterCfg.TradeAdapterCfgEx != null && !string.IsNullOrEmpty(AdapterCfg.TradeAdapterCfgEx.PszWTFS)) ? AdapterCfg.TradeAdapterCfgEx.PszWTFS : "16"; } }
        /// <summary>
        /// 连接顶点使用的缺省源分支机构代码
        /// </summary>
        private string SourceFBDM { get { return (AdapterCfg.TradeAdapterCfgEx != null && !string.IsNullOrEmpty(AdapterCfg.TradeAdapterCfgEx.SourceFBDM)) ? AdapterCfg.TradeAdapterCfgEx.SourceFBDM : "9999"; } }
        /// <summary>
        /// 连接顶点使用的缺省目的分支机构代码
        /// </summary>
        private string DestFBDM { get { return (AdapterCfg.TradeAdapterCfgEx != null && !string.IsNullOrEmpty(AdapterCfg.TradeAdapterCfgEx.DestFBDM)) ? AdapterCfg.TradeAdapterCfgEx.DestFBDM : "9999"; } }

        /// <summary>
        /// Static because gateway initialisation and connecting are process-wide; it also guards
        /// initializedCount.
        /// </summary>
        private static object objLockStatic = new object();
        /// <summary>
        /// Per-instance lock that serialises CallService calls on mhConn and Dispose's closing of
        /// that connection.
        /// </summary>
        private readonly object objLock = new object();
        /// <summary>
        /// The instances that initialised the gateway and are not yet disposed; the gateway is
        /// shared by the whole process, so only the last of them uninitialises it.
        /// </summary>
        private static int initializedCount;
        /// <summary>
        /// Makes each instance add itself to initializedCount once, however many times it connects,
        /// and lets Dispose decrement only when it did.
        /// </summary>
        private bool isInitialized;

        /// <summary>
        /// 异步连接顶点
        /// </summary>
        /// <returns></returns>
        public System.Threading.Tasks.Task<ResultInfo> TestConnectAsync()
        {
            // Runs the whole setup on a thread-pool task under the static lock, so it cannot
            // interleave with another instance's connect or subscribe.
            return System.Threading.Tasks.Task<ResultInfo>.Factory.StartNew(() =>
            {
                lock (objLockStatic)
                {
                    // Fix_Initialize runs on every attempt; the instance is counted only after it
                    // returns 1, the success value for these gateway calls.
                    if (FixDLLImport.Fix_Initialize() != 1)
                        return new ResultInfo(-1, "顶点初始化失败");
                    if (!isInitialized)
                    {
                        isInitialized = true;
                        initializedCount++;
                    }
                    if (FixDLLImport.Fix_SetAppInfo(AppName, AppVersion) != 1)
                        return new ResultInfo(-1, "顶点设置产品信息失败");
                    if (FixDLLImport.Fix_SetDefaultInfo(PszUser, PszWTFS, SourceFBDM, DestFBDM) != 1)
                        return new ResultInfo(-1, "顶点设置缺省信息失败");
                    // The handle from Fix_ConnectEx is passed straight to Fix_IsConnect and not
                    // stored, so this only tests whether a connection can be opened.
                    if (FixDLLImport.Fix_IsConnect(
                    FixDLLImport.Fix_ConnectEx(AdapterCfg.Address, ConnectUser, ConnectPassword, "", "", "", "", false, 10)) != 1)
                        return new ResultInfo(-1, "连接失败");
                    return new ResultInfo(0, "OK");
                }
            });
        }
        /// <summary>
        /// 打开顶点通讯连接
        /// </summary>
        /// <returns></returns>
        private ResultInfo<int> GetConnect()
        {
            // These checks run before any gateway call; the account and password are only checked
            // for presence, since connecting uses ConnectUser and ConnectPassword.
            if (AdapterCfg == null)
            {
                return new ResultInfo<int>(-1, "交易配置未初始化", 0);
            }
            if (string.IsNullOrWhiteSpace(AdapterCfg.Address))
            {
                return new ResultInfo<int>(-1, "交易连接地址为空", 0);
            }
            if (string.IsNullOrWhiteSpace(AdapterCfg.BrokerAccount) || string.IsNullOrWhiteSpace(AdapterCfg.Password))
            {
                return new ResultInfo<int>(-1, "交易账户或密码为空", 0);
            }

            lock (objLockStatic)
            {
                if (FixDLLImport.Fix_Initialize() != 1)
                    return new ResultInfo<int>(-1, "顶点初始化失败", 0);
                if (!isInitialized)
                {
                    isInitialized = true;
                    initializedCount++;
                }
                if (FixDLLImport.Fix_SetAppInfo(AppName, AppVersion) != 1)
                    return new ResultInfo<int>(-1, "顶点设置产品信息失败", 0);
                if (FixDLLImport.Fix_SetDefaultInfo(PszUser, PszWTFS, SourceFBDM, DestFBDM) != 1)
                    return new ResultInfo<int>(-1, "顶点设置缺省信息失败", 0);
                // This local shadows the mhConn field; the handle is returned as Data, and
                // InitConnect stores it.
                int mhConn = FixDLLImport.Fix_ConnectEx(AdapterCfg.Address, ConnectUser, ConnectPassword, "", "", "", "", false, 10);
                if (FixDLLImport.Fix_IsConnect(mhConn) != 1)
                    return new ResultInfo<int>(-1, "连接失败", 0);
                return new ResultInfo<int>(0, "OK", mhConn);
            }
        }
        /// <summary>
        /// 初始化订单、成交回报连接
        /// </summary>
        /// <returns>连接是否成功初始化</returns>
        public ResultInfo<int> InitConnect()
        {
            var connRes = GetConnect();
            if (connRes.IsError)
            {
                return new ResultInfo<int>(connRes.ErrorNo, connRes.ErrorMsg, 0);
            }

            // From here CallService uses this handle for every request.
            this.mhConn = connRes.Data;

            return new ResultInfo<int>(0, "OK", connRes.Data);
        }

        /// <summary>
        /// 调用指定的方法
        /// </summary>
        /// <param name="funcID"></param>
        /// <param name="reqList"></param>
        /// <returns></returns>
        public ResultInfo CallService(int funcID, IEnumerable<FixRequestField> reqList, ref int mhSession, int timeout = 10)
        {
            // Checked once without the lock for a cheap exit and again inside it, because Dispose
            // may set the flag while this call waits for objLock.
            if (isDisposed)
            {
                return new ResultInfo(-1, "账号已退出");
            }

            lock (objLock)
            {
                if (isDisposed)
                {
                    return new ResultInfo(-1, "账号已退出");
                }
                if (FixDLLImport.Fix_IsConnect(this.mhConn) != 1)
                {
                    return new ResultInfo(-1, "连接已断开或未初始化，请重新登录");
                }
                // The session handle goes back through the ref parameter so the caller can read
                // reply data from the session after this method returns.
                mhSession = FixDLLImport.Fix_AllocateSession(this.mhConn);
                try
                {
                    if (mhSession <= 0)
                        return new ResultInfo(-1, "分配会话句柄失败");
                    // The order matters: timeout, then the header with the function ID, then the
                    // fields, then Fix_Run.
                    FixDLLImport.Fix_SetTimeOut(mhSession, timeout);
                    FixDLLImport.Fix_CreateHead(mhSession, funcID);

                    ParseReuestParams(mhSession, reqList);

                    // A failed run and a negative return code both go through GetErrMsgByRun, so a
                    // request the gateway rejects after running still reports its message.
                    if (FixDLLImport.Fix_Run(mhSession) != 1)
                    {
                        return GetErrMsgByRun(mhSession);
                    }
                    if (FixDLLImport.Fix_GetCode(mhSession) < 0)
                    {
                        return GetErrMsgByRun(mhSession);
                    }

                    return new ResultInfo(0, "OK");
                }
                catch (Exception e)
                {
                    LogHelper.Trade.LogError(e.ToString());

                    return new ResultInfo(-1, "CallService异常");
                }
            }
        }

        /// <summary>
        /// A null list sends only the header; fields are written in list order, and a FieldType
        /// outside the three handled cases is skipped.
        /// </summary>
        private void ParseReuestParams(int sess, IEnumerable<FixRequestField> reqList)
        {
            if (reqList == null)
            {
                return;
            }

            foreach (var item in reqList)
            {
                switch (item.FieldType)
                { 
                    case FixReqFieldType.String:
                        FixDLLImport.Fix_SetString(sess, item.FunctionCode,ToSysString(item.Value));
                        break;
                    case FixReqFieldType.Int:
                        // The native setter takes the converted Int32, so a value that cannot be
                        // converted throws here and ends in CallService's catch.
                        FixDLLImport.Fix_SetLong(sess, item.FunctionCode, ToSysInt32(item.Value));
                        break;
                    case FixReqFieldType.Double:
                        FixDLLImport.Fix_SetDouble(sess, item.FunctionCode, ToSysDouble(item.Value));
                        break;
                }
            }
        }

        /// <summary>
        /// Null becomes an empty string; anything else is sent as its ToString().
        /// </summary>
        string ToSysString(object value)
        {
            if (value == null)
            {
                return string.Empty;
            }
            return value.ToString();
        }

        /// <summary>
        /// Null becomes 0; Convert.ToInt32 parses strings and rounds fractions to the nearest even
        /// number, e.g. "15" gives 15 and 2.5 gives 2, and throws on overflow or non-numeric text.
        /// </summary>
        int ToSysInt32(object value)
        {
            if (value == null)
            {
                return 0;
            }
            return Convert.ToInt32(value);
        }

        double ToSysDouble(object value)
        {
            if (value == null)
            {
                return 0;
            }
            return Convert.ToDouble(value);
        }

        /// <summary>
        /// 调用的错误信息转换
        /// </summary>
        /// <param name="session"></param>
        /// <returns></returns>
        private ResultInfo GetErrMsgByRun(int session)
        {
            // The buffer capacity of 512 is also passed to Fix_GetErrMsg as the size it may write.
            var sb = new StringBuilder(512);

            FixDLLImport.Fix_GetErrMsg(session, sb, 512);

            int iNo = FixDLLImport.Fix_GetCode(session);
            // These two gateway codes map to ErrorNo -5 and every other code maps to -1, so
            // callers can tell them apart; e.g. a code of -31316902 yields ErrorNo -5 with the
            // gateway's message.
            if (iNo == -31316901 || iNo == -31316902)
            {
                return new ResultInfo(-5, sb.ToString());
            }

            return new ResultInfo(-1, sb.ToString());
        }

        /// <summary>
        /// 订阅委托/成交回报
        /// </summary>
        /// <returns></returns>
        public ResultInfo<int> SubCallback()
        {
            if (isDisposed)
            {
                return new ResultInfo<int>(-1, "账号已退出", 0);
            }

            lock (objLockStatic)
            {
                // The result of Fix_ConnectEx is not checked here; Subscribe's Fix_IsConnect check
                // rejects a failed connection first.
                callbackConn = FixDLLImport.Fix_ConnectEx(AdapterCfg.Address, ConnectUser, ConnectPassword, "", "", "", "", false, 10);

                var res = Subscribe();
                if (res.IsError)
                {
                    return new ResultInfo<int>(res.ErrorNo, res.ErrorMsg, 0);
                }
                // The connection-event handler is registered only here, after the message
                // subscriptions succeed, so SubCallbackForConnectAgain leaves it as it is.
                onConnectCallback = OnConnect_CallBack;
                connectSubs = FixDLLImport.Fix_SetConnEventEx(callbackConn, onConnectCallback, IntPtr.Zero);
                if (connectSubs <= 0)
                    return new ResultInfo<int>(-1, "订阅断线重连失败", 0);

                // On success Data carries the callback connection handle, not a subscription
                // handle.
                return new ResultInfo<int>(0, "OK", callbackConn);
            }
        }

        /// <summary>
        /// Opens no new connection: it runs Subscribe again on the existing callbackConn, under the
        /// same static lock as SubCallback.
        /// </summary>
        public ResultInfo SubCallbackForConnectAgain()
        {
            if (isDisposed)
            {
                return new ResultInfo(-1, "账号已退出");
            }
            lock (objLockStatic)
            {
                return Subscribe();
            }
        }

        /// <summary>
        /// Stops at the first failed subscription, leaving any earlier ones in place; each delegate
        /// field is assigned just before its native call so the pointer passed stays referenced.
        /// </summary>
        private ResultInfo Subscribe()
        {
            if (FixDLLImport.Fix_IsConnect(callbackConn) != 1)
                return new ResultInfo(-1, "连接失败");

            onOrderCallback = OnOrderCallback;
            orderSubs = FixDLLImport.Fix_SubscribeOrderRtn(callbackConn, onOrderCallback, IntPtr.Zero, null, null, null, null);
            if (orderSubs <= 0)
                return new ResultInfo(-1, "订阅委托回报消息失败");

            onTradeCallback = OnTradeCallback;
            tradeSubs = FixDLLImport.Fix_SubscribeTradeRtn(callbackConn, onTradeCallback, IntPtr.Zero, null, null, null, null);

            if (tradeSubs <= 0)
                return new ResultInfo(-1, "订阅成交回报消息失败");

            onTradeMsgCallback = OnTradeMsgCallback;
            tradeMsgSubs = FixDLLImport.Fix_SubscribeTrdMessage(callbackConn, onTradeMsgCallback, IntPtr.Zero, null, null, null, null);

            if (tradeMsgSubs <= 0)
                return new ResultInfo(-1, "订阅期货第三方消息失败");

            return new ResultInfo(0, "OK");
        }

        #region Method
        /// <summary>
        /// Each handler forwards to its event and returns false when nothing is subscribed; with
        /// several subscribers the multicast call returns the last handler's result.
        /// </summary>
        private bool OnOrderCallback(int conn, int session, int nSubs, IntPtr data)
        {
            if (OnOrderChanged != null)
                return OnOrderChanged(conn, session, nSubs, data);
            return false;
        }

        private bool OnTradeCallback(int conn, int session, int nSubs, IntPtr data)
        {
            if (OnTradeChanged != null)
                return OnTradeChanged(conn, session, nSubs, data);
            return false;
        }

        private bool OnTradeMsgCallback(int conn, int session, int nSubs, IntPtr data)
        {
            if (OnTradeMsgChanged != null)
                return OnTradeMsgChanged(conn, session, nSubs, data);
            return false;
        }

        /// <summary>
        /// Forwards the connection number and event code to OnConnectChanged unchanged; the meaning
        /// of nEvent comes from the gateway.
        /// </summary>
        private bool OnConnect_CallBack(int conn, int nEvent, IntPtr data)
        {
            if (OnConnectChanged != null)
                return OnConnectChanged(conn, nEvent, data);
            return false;
        }

        public void Dispose()
        {
            // Both connections are closed under the static lock, and the gateway library is
            // uninitialised when no other instance still uses it; isDisposed is set first so
            // later calls return "账号已退出".
            if (isDisposed) return;

            lock (objLockStatic)
            {
                // Checked again under the static lock so two concurrent Dispose calls close the
                // connections only once.
                if (isDisposed) return;

                isDisposed = true;
                // Taking objLock waits for any CallService call in progress before its connection
                // is closed.
                lock (objLock)
                {
                    FixDLLImport.Fix_Close(mhConn);
                }

                FixDLLImport.Fix_Close(callbackConn);
                // Only instances that counted themselves decrement; e.g. with two initialised
                // instances the first Dispose leaves 1 and the second reaches 0 and calls
                // Fix_Uninitialize.
                if (isInitialized && --initializedCount == 0)
                    FixDLLImport.Fix_Uninitialize();
            }
        }
        #endregion
    }
}
