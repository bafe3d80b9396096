/*
 * Adapts a futures trading counter, reached through HsServiceCaller, to the ITradeAdapter,
 * ITradeCache and IOptTradeAdapter contracts. Every query, order and transfer is built as a list
 * of RequestField values and sent with CallService under a numeric function ID. Replies come back
 * as rows of string-keyed dictionaries, which HSConvert maps to Flight.Base types. Init must run
 * first: it loads AdapterCfg into the caller, may look up a trading address, and logs in through a
 * chain of session, encryption, system-info and login calls. That login fills the client, token,
 * branch and node fields AddBaseRequsetField adds to every later request, and a pool thread then
 * subscribes to order, product-status and exercise pushes, which come back as this class's events.
 */
using Flight.Base;
using Privotec.Util;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Flight.TradeCore.UFX
{
    /// <summary>
    /// One instance serves one account at a time. The login fields below are written by Login and
    /// read by AddBaseRequsetFieldNoPwd. Contracts, margins and commissions are cached per symbol
    /// in the dictionaries below and reused by later queries.
    /// </summary>
    public class UFXTradeAdapter : ITradeAdapter, IDisposable, ITradeCache, IOptTradeAdapter
    {
        /// <summary>
        /// Filled from the login reply's client_id. While it is null or empty, the disconnect
        /// handler treats the adapter as logged out and does not reconnect.
        /// </summary>
        private string _clientID;

        /// <summary>
        /// Token from the login reply, sent as user_token in every request built by
        /// AddBaseRequsetFieldNoPwd. It is null until Login succeeds.
        /// </summary>
        private string _userToken;

        /// <summary>
        /// Branch number from the login reply, sent as the Int field branch_no in every base
        /// request.
        /// </summary>
        private string _branchNo;

        /// <summary>
        /// Node ID from the login reply's sysnode_id. Queries and subscriptions after login pass
        /// Convert.ToInt32(_sysNodeID) as the caller's node argument, so it needs the value Login
        /// stores before any of them run.
        /// </summary>
        protected string _sysNodeID;

        /// <summary>
        /// Set to true when a login reply carries tabconfirm_flag "1", and reported by
        /// GetSettlementInfoConfirm. Login only ever sets it, so once true it stays true for the
        /// life of the adapter.
        /// </summary>
        private bool _comfirmFlag;

        /// <summary>
        /// Set by Dispose. The disconnect handler checks it so that a disposed adapter starts no
        /// reconnect.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// Session numbers of every successful login of this adapter, one appended per Login,
        /// including re-logins after a disconnect. Orders whose SessionID is in this list are
        /// tagged OrderSource.Local and all others OrderSource.Traded, so orders placed before a
        /// reconnect still count as local.
        /// </summary>
        private List<string> _historySessions = new List<string>();

        /// <summary>
        /// The single connection used for all calls, subscriptions and pushes. Its events are wired
        /// in the constructor. Its Address, AuthFile and security settings come from LoadConfig
        /// and, when IsFens is set, from GetFens.
        /// </summary>
        private readonly HsServiceCaller _serviceCaller = new HsServiceCaller();

        /// <summary>
        /// Code sent as op_entrust_way in login and base requests. Init replaces this default with
        /// the first character of AdapterCfg.EntrustWay when that is set.
        /// </summary>
        private char _entrustWay = '7';

        // 合约Symbol, 合约信息
        public Dictionary<string, ContractInfo> ContractDict { get; set; } = new Dictionary<string, ContractInfo>();

        /// <summary>
        /// Guards ContractDict in GetContractInfo and TryGetContract. The contract load started by
        /// Init runs on a pool thread, while the position methods read the same dictionary.
        /// </summary>
        private readonly object _contractLock = new object();

        /// <summary>
        /// 保证金
        /// </summary>
        private ConcurrentDictionary<string, ContractMargin> marginDict = new ConcurrentDictionary<string, ContractMargin>();

        /// <summary>
        /// 手续费
        /// </summary>
        private Dictionary<string, ContractCommision> commisionDict = new Dictionary<string, ContractCommision>();

        /// <summary>
        /// Must be set before Init or Connect. LoadConfig, the login chain and every base request
        /// read it.
        /// </summary>
        public TradeAdapterCfg AdapterCfg { get; set; }

        /// <summary>
        /// Replaced by each successful Login with the new session number, login time and trading
        /// day. SendOrder and CancelOrder read SessionID from it for their local order events.
        /// </summary>
        public TradeLoginInfo LoginInfo { get; set; }

        /// <summary>
        /// Raised with the caller's Address when the caller reports that it has connected.
        /// </summary>
        public event Action<string> OnConnected;

        /// <summary>
        /// Raised with the caller's Address when a logged-in, undisposed adapter loses its
        /// connection, before any reconnect attempt starts.
        /// </summary>
        public event Action<string> OnDisConnected;

        /// <summary>
        /// 委托变更
        /// </summary>
        public event Action<OrderInfo> OnOrderChanged;

        /// <summary>
        /// 成交变更
        /// </summary>
        public event Action<TransactionInfo> OnTransactionChanged;

        /// <summary>
        /// 交易错误
        /// </summary>
        public event Action<TradeErrorType, string> OnError;

        /// <summary>
        /// 交易有初始化
        /// </summary>
        public event Action<bool> HasInited;

        /// <summary>
        /// 银行渠道发生变更
        /// </summary>
        public event Action OnBankBrokerChanged;

        /// <summary>
        /// 交易通知事件
        /// </summary>
        public event Action<TradeMsg> Notify;

        /// <summary>
        /// When true (the default), the background task in Init loads futures contracts into
        /// ContractDict and then raises HasInited(true). When false, neither happens, so Init never
        /// raises HasInited.
        /// </summary>
        public bool IsInitContractInfos
        {
            get;
            set;
        } = true;

        /// <summary>
        /// Subscribes to the caller's events once, for the whole life of the adapter. Dispose later
        /// detaches only the order and trade handlers before disposing the caller.
        /// </summary>
        public UFXTradeAdapter()
        {
            _serviceCaller.OnConnected += ServiceCaller_OnConnected;
            _serviceCaller.OnRegistered += ServiceCaller_OnRegistered;
            _serviceCaller.OnOrderChanged += ServiceCaller_OnOrderChanged;
            _serviceCaller.OnTradeChanged += ServiceCaller_OnTradeChanged;
            _serviceCaller.OnDisConnected += ServiceCaller_OnDisConnected;
            _serviceCaller.OnStatusChanged += _serviceCaller_OnStatusChanged;
            _serviceCaller.OnExecOrderChanged += _serviceCaller_OnExecOrderChanged;
        }

        #region 回调
        /// <summary>
        /// Runs when the caller reports a disconnect. Reconnecting runs on a pool thread, so the
        /// thread that delivered the disconnect is not held for the up to five minutes RetryLogin
        /// can take.
        /// </summary>
        private void ServiceCaller_OnDisConnected()
        {
            LogInfo("ServiceCaller_OnDisConnected");
            //交易已释放 或 已登出则不需重连
            if (_disposed || string.IsNullOrEmpty(_clientID))
            {
                return;
            }
            //向界面通知断开
            OnDisConnected?.Invoke(_serviceCaller.Address);
            Task.Run(() =>
            {
                // Outside trading hours no reconnect is tried. Listeners get DisConnectExit with
                // the after-hours message instead.
                if (TradeTime.AfterHours())
                {
                    OnError?.Invoke(TradeErrorType.DisConnectExit, "休市期间不支持重连，请断开重新连接");
                }
                else if (!RetryLogin())
                {
                    OnError?.Invoke(TradeErrorType.DisConnectExit, "交易长时间断开，请退出重新登录");
                }
            });
        }

        /// <summary>
        /// Tries InitConnect up to 61 times (i runs from 0 through 60), 5 seconds apart, which is
        /// roughly five minutes. Once a connection is made it logs in again through BeginLogin and
        /// returns true whether or not that login succeeds; a failed login is reported through
        /// OnError instead. It returns false only when no attempt connects.
        /// </summary>
        private bool RetryLogin()
        {
            //尝试60次共5分钟，如果登录失败则报告已失去连接
            for (int i = 0; i <= 60; i++)
            {
                // A non-null result from InitConnect is taken as connected. A null result counts
                // as a failed attempt and leads to the 5-second wait.
                if (_serviceCaller.InitConnect() != null)
                {
                    var loginInfo = BeginLogin();
                    if (loginInfo.ErrorNo == 0)
                    {
                        // A new login means a new session, so the order, status and exercise
                        // subscriptions are made again. The contract cache and ProfitAlgorithm
                        // from the first Init are kept and not reloaded here.
                        SubExecutionReport();
                        SubFutureStatus();
                        SubOptionExecOrderChanged();
                    }
                    else
                    {
                        OnError?.Invoke(TradeErrorType.DisConnectExit, loginInfo.ErrorMsg);
                    }

                    return true;
                }

                Thread.Sleep(5000);
            }

            return false;
        }

        private void ServiceCaller_OnConnected()
        {
            OnConnected?.Invoke(_serviceCaller.Address);
        }

        private void ServiceCaller_OnRegistered()
        {
        }

        /// <summary>
        /// Null pushes are dropped. Any other fill is passed to OnTransactionChanged unchanged.
        /// </summary>
        private void ServiceCaller_OnTradeChanged(TransactionInfo trade)
        {
            if (trade == null)
            {
                return;
            }
            OnTransactionChanged?.Invoke(trade);
        }

        private void ServiceCaller_OnOrderChanged(OrderInfo order)
        {
            if (order == null)
            {
                return;
            }

            // Tags each pushed order: a SessionID from any login of this adapter gives Local, and
            // anything else gives Traded. BuildOrder applies the same rule, so queried and pushed
            // orders agree.
            order.OrderSource = _historySessions.Contains(order.SessionID) ? OrderSource.Local : OrderSource.Traded;
            OnOrderChanged?.Invoke(order);
        }

        /// <summary>
        /// Product-status pushes are wrapped in a TradeMsg of type TradeStatus and raised through
        /// Notify. Null pushes are dropped.
        /// </summary>
        private void _serviceCaller_OnStatusChanged(ContractStatusClass status)
        {
            if (status == null)
            {
                return;
            }

            TradeMsg tradeMsg = new TradeMsg
            {
                MsgType = TradeMsgType.TradeStatus,
                Data = status
            };
            Notify?.Invoke(tradeMsg);
        }

        /// <summary>
        /// Exercise-order pushes are forwarded to OnExecOrderChanged. Null pushes are dropped.
        /// </summary>
        private void _serviceCaller_OnExecOrderChanged(ExecOrderInfo execOrder)
        {
            if (execOrder == null)
            {
                return;
            }
            OnExecOrderChanged?.Invoke(execOrder);
        }

        #endregion 回调

        #region 登录


        /// <summary>
        /// Copies address, auth file and inner-user flag from AdapterCfg into the caller. SafeMode
        /// and CommunicatePwd are copied only when TradeAdapterCfgEx is present; without it, the
        /// caller keeps the values it already held.
        /// </summary>
        private void LoadConfig()
        {
            _serviceCaller.Address = AdapterCfg.Address;
            _serviceCaller.AuthFile = AdapterCfg.AuthFile;
            _serviceCaller.IsInnerUser = AdapterCfg.IsInnerUser;
            if (AdapterCfg.TradeAdapterCfgEx != null)
            {
                _serviceCaller.SafeMode = AdapterCfg.TradeAdapterCfgEx.SafeMode;
                _serviceCaller.CommunicatePwd = AdapterCfg.TradeAdapterCfgEx.CommunicatePwd;
            }
        }

        /// <summary>
        /// Runs the start-up sequence synchronously up to login and returns the login result.
        /// Subscriptions and the contract load continue on a pool thread after it returns, so they
        /// may still be running when Init returns. A failure before login, such as a bad address or
        /// a failed address lookup, returns early with the caller configured but not logged in.
        /// </summary>
        public ResultInfo Init()
        {
            #region 参数检查

            //检查地址是否为空
            if (AdapterCfg == null)
            {
                return new ResultInfo(-1, "配置不能为空");
            }

            // Only the first character is checked, and it must be an ASCII digit (48 through 57).
            // An address that begins with a letter is rejected even if the rest is well formed,
            // while anything after a leading digit passes unchecked.
            char first = AdapterCfg.Address.First();
            if (first < 48 || first > 57)
            {
                return new ResultInfo(-1, "交易地址格式错误");
            }

            #endregion

            LoadConfig();
            // Only the first character of EntrustWay is used; for example, a value "7x" gives '7'.
            if (!String.IsNullOrEmpty(AdapterCfg.EntrustWay))
            {
                _entrustWay = System.Convert.ToChar(AdapterCfg.EntrustWay.First());
            }
            ResultInfo result = null;
            // When IsFens is set, GetFens asks the counter for a trading address and may replace
            // the caller's Address, SafeMode and CommunicatePwd. The caller is then disconnected
            // and IsClosed cleared before BeginLogin runs. A lookup failure ends Init with that
            // error and no login.
            if (AdapterCfg.TradeAdapterCfgEx != null && AdapterCfg.TradeAdapterCfgEx.IsFens)
            {
                var rs = GetFens();
                _serviceCaller.DisConnect();
                _serviceCaller.IsClosed = false;
                if (rs.IsError)
                {
                    return new ResultInfo(rs.ErrorNo, rs.ErrorMsg);
                }
            }

            result = BeginLogin();
            if (result.ErrorNo == 0)
            {
                // ProfitAlgorithm is read only after a successful login. If the broker-parameter
                // query fails, AdapterCfg keeps the ProfitAlgorithm it already had.
                ResultInfo<BrokerTradingParams> bp = QryBrokerTradingParams();
                if (bp.ErrorNo == 0)
                {
                    AdapterCfg.ProfitAlgorithm = bp.Data.ProfitAlgorithm;
                }

                // On one pool thread, in this order: subscribe to order pushes, optionally load
                // futures contracts and raise HasInited, then subscribe to product status and
                // exercise orders.
                Task.Run(() =>
                {
                    SubExecutionReport();
                    if (IsInitContractInfos)
                    {
                        GetContractInfo(new GetContractArg
                        {
                            ProductClass = ProductClass.Futures,
                        });
                        HasInited?.Invoke(true);
                    }

                    SubFutureStatus();
                    SubOptionExecOrderChanged();
                });
            }
            else
            {
                LogInfo("Login Failed! account:" + AdapterCfg.BrokerAccount + ",error:" + result.ErrorMsg);
            }

            return result;
        }

        /// <summary>
        /// Asks the counter for the account's address records. A first row carrying error_no fails
        /// the whole lookup with its error_info. Otherwise the first row with a non-blank ar_server
        /// sets the caller's Address, SafeMode (from safe_level) and CommunicatePwd (from
        /// comm_pwd). If no row has one, nothing changes and the method still returns 0 "OK".
        /// </summary>
        private ResultInfo GetFens()
        {
            List<RequestField> reqList = new List<RequestField>();
            reqList.Add(new RequestField("op_entrust_way",
                System.Convert.ToSByte(_entrustWay), ReqFieldType.Char, 1, 0));
            reqList.Add(new RequestField("op_station", _serviceCaller.Station, ReqFieldType.String, 255, 0));
            reqList.Add(new RequestField("fund_account", AdapterCfg.BrokerAccount, ReqFieldType.String, 18, 0));
            reqList.Add(new RequestField("ar_type", System.Convert.ToSByte('0'), ReqFieldType.Char, 1, 0));
            // Like the other pre-login calls, this one passes null as the node argument;
            // _sysNodeID is only filled by Login.
            var rs = _serviceCaller.CallService(338415, reqList, null, 6000);
            if (rs.IsError)
            {
                return new ResultInfo(-1, rs.ErrorMsg);
            }
            var item = rs.Data.FirstOrDefault();
            if (item == null)
            {
                return new ResultInfo(-1, "获取Fens交易地址失败");
            }

            if (item.ContainsKey("error_no"))
            {
                var error = item.GetValueOrDefault("error_info", string.Empty).SafeToString();
                return new ResultInfo(-1, error);
            }

            foreach (var line in rs.Data)
            {
                var addr = line.GetValueOrDefault("ar_server", "").SafeToString();
                if (!string.IsNullOrWhiteSpace(addr))
                {
                    _serviceCaller.Address = addr;
                    _serviceCaller.SafeMode = line.GetValueOrDefault("safe_level", "").SafeToString();
                    _serviceCaller.CommunicatePwd = line.GetValueOrDefault("comm_pwd", "").SafeToString();
                    break;
                }
            }

            return new ResultInfo(0, "OK");
        }

        /// <summary>
        /// The login chain: get a session ID, send its encrypted form through Auth, report system
        /// information, then log in. A failure in GetSessionID, Auth or Login stops the chain and
        /// is returned. Init and RetryLogin both call this, so every reconnect repeats the whole
        /// chain and yields a new session.
        /// </summary>
        private ResultInfo BeginLogin()
        {
            string sessionID;
            var getskd = GetSessionID();
            if (getskd.IsError)
            {
                return new ResultInfo(getskd.ErrorNo, getskd.ErrorMsg);
            }
            sessionID = getskd.Data;
            var authFile = Auth(sessionID);
            if (authFile.IsError)
            {
                return authFile;
            }

            // The result is not checked, so login goes on even if the system information could not
            // be sent.
            SendSysInfo(sessionID);

            var loginInfo = Login();
            if (loginInfo.ErrorNo == 0)
            {
                // Called only after a successful login, because LogLogin's base fields need the
                // token and client ID that Login has just stored. Its reply is not read.
                LogLogin();
                // Logs AppID from its seventh character on; a missing or shorter AppID is logged
                // as empty.
                LogInfo("Login succeed! account:" + AdapterCfg.BrokerAccount + ",appID:..." + (AdapterCfg.AppID != null && AdapterCfg.AppID.Length >= 6 ? AdapterCfg.AppID.Substring(6) : "") +
                         ",sessionID:" + sessionID);
            }

            return loginInfo;
        }

        /// <summary>
        /// Requests a session ID for the account, using the configured password with password_type
        /// '2'. The reply counts as a failure unless its first row carries a non-blank session_id.
        /// </summary>
        private ResultInfo<string> GetSessionID()
        {
            List<RequestField> reqList = new List<RequestField>();
            reqList.Add(new RequestField("fund_account", AdapterCfg.BrokerAccount, ReqFieldType.String, 18, 0));
            reqList.Add(new RequestField("password", AdapterCfg.Password, ReqFieldType.String, 15, 0));
            reqList.Add(new RequestField("password_type", System.Convert.ToSByte('2'), ReqFieldType.Char, 1, 0));
            var rs = _serviceCaller.CallService(331480, reqList, null, 6000);
            if (rs.IsError)
            {
                return new ResultInfo<string>(rs.ErrorNo, rs.ErrorMsg, null);
            }
            // Only the first row of the reply is read.
            string sessionID = rs.Data.FirstOrDefault().GetValueOrDefault("session_id", string.Empty).SafeToString();
            if (string.IsNullOrWhiteSpace(sessionID))
            {
                return new ResultInfo<string>(-1, "获取session_id失败", null);
            }

            return new ResultInfo<string>(0, "OK", sessionID);
        }

        /// <summary>
        /// Encrypts the session ID with hundsun_encrypt using AdapterCfg.AuthCode, then sends the
        /// account, AppID, the plain session ID and the encrypted one. A first row whose error_no
        /// reads as non-zero fails with that row's error_info.
        /// </summary>
        private ResultInfo Auth(string sessionID)
        {
            StringBuilder authfileout = new StringBuilder(1024);

            // authoutsize goes in as the buffer capacity and comes back as the length written. A
            // non-zero return from the native call fails authentication before anything is sent.
            int authoutsize = 1024;
            if (HsConnManager.hundsun_encrypt(sessionID, sessionID.Length, authfileout, ref authoutsize, new StringBuilder(AdapterCfg.AuthCode)) != 0)
            {
                return new ResultInfo(-1, "加密session_id失败");
            }

            string authfile = authfileout.ToString();
            // If the builder's text is longer than the reported length, it is cut to that length.
            // For example, a reported length of 40 keeps only the first 40 characters.
            if (authfile.Length > authoutsize)
            {
                authfile = authfile.Substring(0, authoutsize);
            }

            List<RequestField> reqList = new List<RequestField>();
            reqList.Add(new RequestField("fund_account", AdapterCfg.BrokerAccount, ReqFieldType.String, 18, 0));
            reqList.Add(new RequestField("app_id", AdapterCfg.AppID, ReqFieldType.String, 255, 0));
            reqList.Add(new RequestField("session_id", sessionID, ReqFieldType.String, 64, 0));
            reqList.Add(new RequestField("encrypted_session_id", authfile, ReqFieldType.String, 64, 0));
            var rs = _serviceCaller.CallService(331481, reqList, null, 6000);
            if (rs.IsError)
            {
                return new ResultInfo<string>(rs.ErrorNo, rs.ErrorMsg, null);
            }
            var item = rs.Data.FirstOrDefault();
            if (item == null)
            {

                // A reply with no rows is accepted as successful authentication.
                return new ResultInfo<string>(0, "客户端认证成功", null);
            }
            var errorno = item.GetValueOrDefault("error_no", string.Empty).SafeToString();
            var error = item.GetValueOrDefault("error_info", string.Empty).SafeToString();
            if (errorno.ToInt(0) != 0)
            {
                return new ResultInfo(-1, error);
            }

            return new ResultInfo();
        }

        /// <summary>
        /// Collects system and integrity information through hundsun_getsysteminfo and keeps it on
        /// AdapterCfg.TradeAdapterCfgEx. It then reports that information for the given session,
        /// together with the native call's return code.
        /// </summary>
        private ResultInfo SendSysInfo(string sessionID)
        {
            //执行系统信息收集指令
            StringBuilder appsysinfo = new StringBuilder(1024); //系统信息
            StringBuilder appsysinteg = new StringBuilder(512); //完整性信息
            // Both lengths start at 0, and the native call sets each to the number of meaningful
            // characters in its buffer.
            int iLen1 = 0;
            int iLen2 = 0;
            int iRet = HsConnManager.hundsun_getsysteminfo(appsysinfo, ref iLen1, appsysinteg, ref iLen2);

            //转换为真实字符
            string sinfo = appsysinfo.ToString().Substring(0, iLen1);
            // Each buffer's text is cut to the length the native call reported, dropping anything
            // after it.
            string sinteg = appsysinteg.ToString().Substring(0, iLen2);
            // Stores the collected values on TradeAdapterCfgEx, creating it when absent, so the
            // configured SafeMode, CommunicatePwd and IsFens are kept for a later LoadConfig.
            var cfgEx = AdapterCfg.TradeAdapterCfgEx ?? new TradeAdapterCfgEx();
            cfgEx.SystemInfo = sinfo;
            cfgEx.SysInfoIntegrity = sinteg;
            cfgEx.SysInfoResult = iRet;
            AdapterCfg.TradeAdapterCfgEx = cfgEx;

            List<RequestField> reqList = new List<RequestField>();
            reqList.Add(new RequestField("session_id", sessionID, ReqFieldType.String, 64, 0));
            reqList.Add(new RequestField("fund_account", AdapterCfg.BrokerAccount, ReqFieldType.String, 18, 0));
            reqList.Add(new RequestField("app_id", AdapterCfg.AppID, ReqFieldType.String, 255, 0));
            reqList.Add(new RequestField("app_sys_info", sinfo, ReqFieldType.String, 2000, 0));
            reqList.Add(new RequestField("app_sys_info_integrity", sinteg, ReqFieldType.String, 2000, 0));
            // The native return code is sent unchanged as app_abnormal_type. A non-zero collection
            // result is therefore reported to the counter rather than stopping the login.
            reqList.Add(new RequestField("app_abnormal_type", iRet, ReqFieldType.String, 1, 0));

            //根据文档向柜台发送APP系统信息
            var rs = _serviceCaller.CallService(331482, reqList, null, 6000);
            if (rs.IsError)
            {
                return new ResultInfo(rs.ErrorNo, rs.ErrorMsg);
            }
            return new ResultInfo();
        }

        /// <summary>
        /// Performs the login and keeps what later requests need. client_id, user_token, sysnode_id
        /// and branch_no go into the fields used by AddBaseRequsetFieldNoPwd, and tabconfirm_flag
        /// into _comfirmFlag. session_no and init_date go into a new LoginInfo. A first row with
        /// error_no fails the login without changing any of these.
        /// </summary>
        private ResultInfo Login()
        {
            List<RequestField> reqList = new List<RequestField>();
            reqList.Add(new RequestField("op_branch_no", 0, ReqFieldType.Int, 5, 0));
            reqList.Add(new RequestField("op_entrust_way", System.Convert.ToSByte(_entrustWay), ReqFieldType.Char, 1, 0));
            reqList.Add(new RequestField("op_station", _serviceCaller.Station, ReqFieldType.String, 255, 4));
            reqList.Add(new RequestField("input_content", "1", ReqFieldType.String, 255, 4));
            reqList.Add(new RequestField("account_content", AdapterCfg.BrokerAccount, ReqFieldType.String, 255, 4));
            reqList.Add(new RequestField("password", AdapterCfg.Password, ReqFieldType.String, 255, 4));
            reqList.Add(new RequestField("password_type", "2", ReqFieldType.String, 255, 4));

            var rs = _serviceCaller.CallService(331100, reqList, null, 6000);
            if (rs.IsError)
            {
                // A transport error is returned as the caller's own result object.
                return rs;
            }
            var item = rs.Data.FirstOrDefault();
            if (item == null)
            {
                return new ResultInfo(-1, "登录失败");
            }

            // As in most replies, the mere presence of error_no marks failure, whatever its value.
            if (item.ContainsKey("error_no"))
            {
                var error = item.GetValueOrDefault("error_info", string.Empty).SafeToString();
                return new ResultInfo(-1, error);
            }
            _clientID = item.GetValueOrDefault("client_id", string.Empty).SafeToString();
            _userToken = item.GetValueOrDefault("user_token", string.Empty).SafeToString();
            _sysNodeID = item.GetValueOrDefault("sysnode_id", string.Empty).SafeToString();
            _branchNo = item.GetValueOrDefault("branch_no", string.Empty).SafeToString();

            var payback = item.GetValueOrDefault("tabconfirm_flag", string.Empty).SafeToString();
            if (payback == "1")
            {
                _comfirmFlag = true;
            }
            // LoginTime is the local clock when the reply is read, not a value from the counter.
            LoginInfo = new TradeLoginInfo
            {
                SessionID = item.GetValueOrDefault("session_no", string.Empty).SafeToString(),
                LoginTime = DateTime.Now
            };
            DateTime tday;
            // init_date is parsed strictly as yyyyMMdd. If it is missing or malformed, TradingDay
            // is not set on the new LoginInfo.
            if (DateTime.TryParseExact(item.GetValueOrDefault("init_date", string.Empty).SafeToString(), "yyyyMMdd", CultureInfo.CurrentCulture, DateTimeStyles.None, out tday))
            {
                LoginInfo.TradingDay = tday;
            }

            // Entries are only ever added, so every session this adapter has opened keeps its
            // orders tagged Local.
            _historySessions.Add(LoginInfo.SessionID);
            return new ResultInfo(0, "登录成功");
        }

        /// <summary>
        /// Reports terminal details for the logged-in account: login address, station, AppID with
        /// the executable version, machine and user names, and the configured IP and MAC. The reply
        /// is not read, so a failure here does not affect the login.
        /// </summary>
        private void LogLogin()
        {
            List<RequestField> reqList = new List<RequestField>();
            AddBaseRequsetFieldNoPwd(ref reqList);
            reqList.Add(new RequestField("login_station", AdapterCfg.Address, ReqFieldType.String, 255, 0));
            reqList.Add(new RequestField("op_station", _serviceCaller.Station, ReqFieldType.String, 255, 0));
            reqList.Add(new RequestField("client_type", System.Convert.ToSByte('0'), ReqFieldType.Char, 1, 0));

            var version = AdapterCfg.AppID + " " + ApplicationHelper.GetExeVersion();
            reqList.Add(new RequestField("terminal_version", version, ReqFieldType.String, 255, 0));
            reqList.Add(new RequestField("client_os_type", "Windows", ReqFieldType.String, 32, 0));
            reqList.Add(new RequestField("client_comp_name", Environment.MachineName, ReqFieldType.String, 32, 0));
            reqList.Add(new RequestField("client_user_name", Environment.UserName, ReqFieldType.String, 32, 0));
            reqList.Add(new RequestField("client_ip", AdapterCfg.IP, ReqFieldType.String, 255, 0));
            reqList.Add(new RequestField("client_mac", AdapterCfg.Mac, ReqFieldType.String, 32, 0));
            reqList.Add(new RequestField("login_type", System.Convert.ToSByte('I'), ReqFieldType.Char, 1, 0));

            _serviceCaller.CallService(338401, reqList, null, 6000);
        }

        /// <summary>
        /// Subscribes to order pushes, making up to three attempts one second apart. An ErrorNo of
        /// 1 ends the attempts at once without logging, and a non-error result is logged and also
        /// ends them. Any other error waits and retries; after the third failure the method returns
        /// without logging.
        /// </summary>
        private void SubExecutionReport()
        {
            List<RequestField> reqList = new List<RequestField>();
            AddBaseRequsetField(ref reqList);

            ResultInfo<List<Dictionary<string, object>>> rs = null;
            for (int i = 0; i < 3; i++)
            {
                // Called only after a successful login, when _sysNodeID holds the node from the
                // reply.
                rs = _serviceCaller.Subscribe(620001, 33101, reqList, Convert.ToInt32(_sysNodeID), 6000);
                if (rs.ErrorNo == 1)
                {
                    return;
                }
                else if (!rs.IsError)
                {
                    LogInfo($"{AdapterCfg.BrokerAccount},订阅委托回报，结果：{rs.ErrorNo}，消息：{rs.ErrorMsg}");
                    return;
                }
                Thread.Sleep(1000);
            }

        }

        /// <summary>
        /// Subscribes to product status separately for each futu_exch_type from F1 through F5, in
        /// that order. The first subscription that fails or carries a non-zero error_no is logged,
        /// and it or an empty reply stops the loop. For example, if F3 fails, F4 and F5 are never
        /// requested.
        /// </summary>
        private void SubFutureStatus()
        {
            for (int i = 1; i <= 5; i++)
            {
                List<RequestField> reqList = new List<RequestField>();
                AddBaseRequsetField(ref reqList);
                reqList.Add(new RequestField("futu_exch_type", $"F{i}", ReqFieldType.String, 4, 0));
                var rs = _serviceCaller.Subscribe(620001, 33118, reqList, Convert.ToInt32(_sysNodeID), 6000);
                if (rs.ErrorNo != 0 || rs.Data == null)
                {
                    LogInfo($"订阅品种状态信息：{rs.ErrorNo} {rs.ErrorMsg}");
                    return;
                }

                var data = rs.Data.FirstOrDefault();
                if (data == null)
                {
                    return;
                }

                // A row without error_no counts as success, and so does error_no "0".
                if (data.TryGetValue("error_no", out var errorNo))
                {
                    if (errorNo.SafeToString() != "0")
                    {
                        var erorInfo = data["error_info"].SafeToString();
                        LogInfo($"订阅品种状态信息：{errorNo} {erorInfo}");
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes once to exercise-order pushes. Failures are only logged, and nothing is
        /// retried.
        /// </summary>
        private void SubOptionExecOrderChanged()
        {
            List<RequestField> reqList = new List<RequestField>();
            AddBaseRequsetField(ref reqList);
            var rs = _serviceCaller.Subscribe(620001, 33110, reqList, Convert.ToInt32(_sysNodeID), 6000);
            if (rs.ErrorNo != 0 || rs.Data == null)
            {
                LogInfo($"SubOptionExecOrderChanged：{rs.ErrorNo} {rs.ErrorMsg}");
                return;
            }

            var data = rs.Data.FirstOrDefault();
            if (data == null)
            {
                return;
            }

            if (data.TryGetValue("error_no", out var errorNo))
            {
                if (errorNo.SafeToString() != "0")
                {
                    var erorInfo = data["error_info"].SafeToString();
                    LogInfo($"SubOptionExecOrderChanged：{errorNo} {erorInfo}");
                }
            }
        }
        #endregion

        #region 查询接口

        /// <summary>
        /// Only connects and does not log in. InitConnect runs on a separate thread, so Connect
        /// returns at once and success arrives through OnConnected.
        /// </summary>
        public void Connect()
        {
            LoadConfig();

            // IsBackground = True 表示程序退出时还没有退出的线程立即终止，主线程结束，工作线程也要结束
            new Thread(() =>
            {
                _serviceCaller.InitConnect();
            })
            { IsBackground = true }.Start();
        }

        public ResultInfo<AssetInfo> GetAssestInfo()
        {
            List<RequestField> reqList = new List<RequestField>();
            AddBaseRequsetField(ref reqList);
            reqList.Add(new RequestField("money_type", 0, ReqFieldType.String, 3, 0));

            var rs = _serviceCaller.CallService(338300, reqList, Convert.ToInt32(_sysNodeID), 6000);
            if (rs.IsError)
            {
                return new ResultInfo<Flight.Base.AssetInfo>(rs.ErrorNo, rs.ErrorMsg, null);
            }

            var data = rs.Data.FirstOrDefault();
            if (data == null)
            {
                return new ResultInfo<Flight.Base.AssetInfo>(-1, "数据为空", null);
            }

            // Error replies come back as a first row containing error_no. Its presence alone marks
            // failure, and the same check is used in most methods below.
            if (data.ContainsKey("error_no"))
            {
                var error = data["error_info"].SafeToString();
                return new ResultInfo<Flight.Base.AssetInfo>(-1, error, null);
            }

            Flight.Base.AssetInfo info = new Flight.Base.AssetInfo
            {
                AccountID = data.GetValueOrDefault("fund_account", string.Empty).SafeToString(),
                Available = data.GetValueOrDefault("enable_balance", string.Empty).SafeToString().ToDouble(0),
                Withdraw = data.GetValueOrDefault("fetch_balance", string.Empty).SafeToString().ToDouble(0),
                PreBalance = data.GetValueOrDefault("begin_equity_balance", string.Empty).SafeToString().ToDouble(0),
                CurrentBalance = data.GetValueOrDefault("equity_balance", string.Empty).SafeToString().ToDouble(0),
                InBalance = data.GetValueOrDefault("in_balance", string.Empty).SafeToString().ToDouble(0),
                OutBalance = data.GetValueOrDefault("out_balance", string.Empty).SafeToString().ToDouble(0),
                Margin = data.GetValueOrDefault("hold_margin", string.Empty).SafeToString().ToDouble(0),
                Commission = data.GetValueOrDefault("business_fare", string.Empty).SafeToString().ToDouble(0),
                DropIncome = data.GetValueOrDefault("hold_income", string.Empty).SafeToString().ToDouble(0),
                CloseProfit = data.GetValueOrDefault("drop_income", string.Empty).SafeToString().ToDouble(0),
                FrozenBalance = data.GetValueOrDefault("pre_entrust_balance", string.Empty).SafeToString().ToDouble(0),
                FrozenCommission = data.GetValueOrDefault("entrust_fare", string.Empty).SafeToString().ToDouble(0),
                MortgageIn = data.GetValueOrDefault("in_impawn_balance", string.Empty).SafeToString().ToDouble(0),
                MortgageOut = data.GetValueOrDefault("out_impawn_balance", string.Empty).SafeToString().ToDouble(0),
                MortgageAvailable = data.GetValueOrDefault("futu_impawn_balance", string.Empty).SafeToString().ToDouble(0),
                MortgageableFund = data.GetValueOrDefault("impawn_enable_balance", string.Empty).SafeToString().ToDouble(0),
                Currency = HSConvert.GetCurrency(data.GetValueOrDefault("money_type", string.Empty).SafeToString()),

            };
            // Premium is net: in_premium minus out_premium. For example, 1200 in and 300 out give
            // 900.
            var premiumIn = data.GetValueOrDefault("in_premium", string.Empty).SafeToString().ToDouble(0);
            var premiumOut = data.GetValueOrDefault("out_premium", string.Empty).SafeToString().ToDouble(0);
            info.Premium = premiumIn - premiumOut;

            return new ResultInfo<Flight.Base.AssetInfo>(0, "OK", info);
        }

        /// <summary>
        /// Lists orders with request_num 500. A null row list is an error, while an empty one is
        /// success with an empty list. An error row in first place fails the whole call; otherwise
        /// every row goes through BuildOrder.
        /// </summary>
        public ResultInfo<List<OrderInfo>> GetOrderInfo()
        {
            List<RequestField> reqList = new List<RequestField>();
            AddBaseRequsetField(ref reqList);
            reqList.Add(new RequestField("request_num", 500, ReqFieldType.Int, 10, 0));
            var rs = _serviceCaller.CallService(338301, reqList, Convert.ToInt32(_sysNodeID), 6000);
            if (rs.IsError)
            {
                return new ResultInfo<List<OrderInfo>>(rs.ErrorNo, rs.ErrorMsg, null);
            }
            var list = rs.Data;
            if (list == null)
            {
                return new ResultInfo<List<OrderInfo>>(-1, "数据为空", null);
            }
            List<OrderInfo> orderInfos = new List<OrderInfo>();
            var data = rs.Data.FirstOrDefault();
            if (data == null)
            {
                return new ResultInfo<List<OrderInfo>>(0, "OK", orderInfos);
            }

            if (data.ContainsKey("error_no"))
            {
                var error = data["error_info"].SafeToString();
                return new ResultInfo<List<OrderInfo>>(-1, error, null);
            }
            foreach (var item in list)
            {
                OrderInfo info = BuildOrder(item);
                orderInfos.Add(info);
            }

            return new ResultInfo<List<OrderInfo>>(0, "OK", orderInfos);
        }

        /// <summary>
        /// Maps one order row. The symbol is futu_code unless arbit_code contains '&amp;', in which
        /// case the combination code is used; either is converted with the row's exchange. Filled
        /// and Quantity are read as doubles and cast to int, so 3.0 becomes 3 and any fraction is
        /// dropped.
        /// </summary>
        private OrderInfo BuildOrder(Dictionary<string, object> item)
        {
            OrderInfo info = new OrderInfo();
            info.Exchange = HSConvert.GetExchange(item.GetValueOrDefault("futu_exch_type", string.Empty).SafeToString());
            string symbol = item.GetValueOrDefault("futu_code", string.Empty).SafeToString();//合约代码;
            string arbit_code = item.GetValueOrDefault("arbit_code", string.Empty).SafeToString();

            if (!string.IsNullOrEmpty(arbit_code) && arbit_code.Contains("&"))//arbit_code是套利合约名! 当为普通品种时，arbit_code是内部产生。
            {
                symbol = arbit_code;
            }

            info.Symbol = HSConvert.ConvertToExchangeSymbol(symbol, info.Exchange);
            info.Filled = (int)item.GetValueOrDefault("business_amount", string.Empty).SafeToString().ToDouble(0);
            info.Offset = HSConvert.GetOffset(item.GetValueOrDefault("futures_direction", string.Empty).SafeToString());
            info.OrderID = item.GetValueOrDefault("entrust_no", string.Empty).SafeToString();
            info.OrderSide = HSConvert.GetOrderSide(item.GetValueOrDefault("entrust_bs", string.Empty).SafeToString());
            string time = item.GetValueOrDefault("entrust_time", string.Empty).SafeToString();
            string date = item.GetValueOrDefault("init_date", string.Empty).SafeToString();
            // When the row has an init_date key, date and time are combined; otherwise only the
            // time goes to GetDateTime. The check is for the key's presence, not for a non-empty
            // value.
            info.OrderTime = item.ContainsKey("init_date") ? HSConvert.GetDateTime(date, time) : HSConvert.GetDateTime(time);
            info.OrderType = HSConvert.GetOrderType(item.GetValueOrDefault("entrust_prop", string.Empty).SafeToString());
            info.Price = item.GetValueOrDefault("futu_entrust_price", string.Empty).SafeToString().ToDouble(0);
            info.Quantity = (int)item.GetValueOrDefault("entrust_amount", string.Empty).SafeToString().ToDouble(0);
            info.Status = HSConvert.GetOrderStatus(item.GetValueOrDefault("entrust_status", string.Empty).SafeToString());
            // error_message is kept only for orders in status New; every other status gets an
            // empty Note.
            if (info.Status == OrderStatus.New)
            {
                info.Note = item.GetValueOrDefault("error_message", string.Empty).SafeToString();
            }
            else
            {
                info.Note = string.Empty;
            }

            info.ConfirmID = item.GetValueOrDefault("confirm_id", string.Empty).SafeToString();
            info.ReportID = item.GetValueOrDefault("report_id", string.Empty).SafeToString();
            info.SessionID = item.GetValueOrDefault("session_no", string.Empty).SafeToString();
            info.OrderSource = _historySessions.Contains(info.SessionID) ? OrderSource.Local : OrderSource.Traded;
            info.HedgeFlag = HSConvert.GetHedgeFlag(item.GetValueOrDefault("hedge_type", string.Empty).SafeToString());
            if (DateTime.TryParseExact(item.GetValueOrDefault("init_date", string.Empty).SafeToString(), "yyyyMMdd", CultureInfo.CurrentCulture, DateTimeStyles.None, out var tday))
            {
                info.TradingDay = tday;
            }

            return info;
        }

        /// <summary>
        /// Chooses between per-contract positions (false) and combination positions rebuilt from
        /// detail rows (true).
        /// </summary>
        public ResultInfo<List<PositionInfo>> GetPositionInfo(bool isNeedArbitrage)
        {
            if (isNeedArbitrage)
            {
                return GetCombinePositionInfo();
            }
            else
            {
                return GetPositionInfo();
            }
        }

        /// <summary>
        /// Queries positions with hedge_flag '1' and maps each row through BuildPos. Empty and
        /// error replies follow the same rules as GetOrderInfo.
        /// </summary>
        private ResultInfo<List<PositionInfo>> GetPositionInfo()
        {
            List<RequestField> reqList = new List<RequestField>();
            AddBaseRequsetField(ref reqList);
            reqList.Add(new RequestField("request_num", 500, ReqFieldType.Int, 10, 0));
            reqList.Add(new RequestField("hedge_flag", '1', ReqFieldType.Char, 1, 0));

            var rs = _serviceCaller.CallService(338303, reqList, Convert.ToInt32(_sysNodeID), 6000);
            if (rs.IsError)
            {
                return new ResultInfo<List<PositionInfo>>(rs.ErrorNo, rs.ErrorMsg, null);
            }

            var list = rs.Data;
            if (list == null)
            {
                return new ResultInfo<List<PositionInfo>>(-1, "数据为空", null);
            }

            var posInfos = new List<PositionInfo>();
            var data = rs.Data.FirstOrDefault();
            if (data == null)
            {
                return new ResultInfo<List<PositionInfo>>(0, "OK", posInfos);
            }

            if (data.ContainsKey("error_no"))
            {
                var error = data["error_info"].SafeToString();
                return new ResultInfo<List<PositionInfo>>(-1, error, null);
            }

            foreach (var item in list)
            {
                PositionInfo info = BuildPos(item);
                posInfos.Add(info);
            }

            return new ResultInfo<List<PositionInfo>>(0, "OK", posInfos);
        }

        /// <summary>
        /// Being virtual, this mapping can be replaced by a derived adapter. Frozen is real_amount
        /// minus enable_amount, so 10 held with 7 available gives 3 frozen. Symbol is futu_code as
        /// the counter sends it, without exchange conversion.
        /// </summary>
        protected virtual PositionInfo BuildPos(Dictionary<string, object> item)
        {
            var pos = new PositionInfo()
            {
                Exchange = HSConvert.GetExchange(item.GetValueOrDefault("futu_exch_type", string.Empty).SafeToString()),
                Symbol = item.GetValueOrDefault("futu_code", string.Empty).SafeToString(),
                Margin = item.GetValueOrDefault("hold_margin", string.Empty).SafeToString().ToDouble(0),
                PosSide = HSConvert.GetPosSide(item.GetValueOrDefault("entrust_bs", string.Empty).SafeToString()),
                Position = (int)item.GetValueOrDefault("real_amount", string.Empty).SafeToString().ToDouble(0),
            };
            pos.Frozen = pos.Position - (int)item.GetValueOrDefault("enable_amount", string.Empty).SafeToString().ToDouble(0);
            pos.TodayPositon = (int)item.GetValueOrDefault("real_current_amount", string.Empty).SafeToString().ToDouble(0);
            pos.TodayEnablePosition = (int)item.GetValueOrDefault("real_enable_amount", string.Empty).SafeToString().ToDouble(0);
            pos.OpenAvgPrice = item.GetValueOrDefault("average_price", string.Empty).SafeToString().ToDouble(0);
            pos.HoldAvgPrice = item.GetValueOrDefault("average_hold_price", string.Empty).SafeToString().ToDouble(0);
            pos.DropIncome = item.GetValueOrDefault("hold_income", string.Empty).SafeToString().ToDouble(0);
            pos.DropIncomeFloat = item.GetValueOrDefault("hold_income_float", string.Empty).SafeToString().ToDouble(0);
            pos.HedgeFlag = HSConvert.GetHedgeFlag(item.GetValueOrDefault("hedge_type", string.Empty).SafeToString());
            return pos;
        }

        /// <summary>
        /// Lists position details and keeps only rows with an open remainder. Symbols stay as
        /// futu_code without conversion, and each row's ExecutionID comes from business_id.
        /// </summary>
        public ResultInfo<List<PositionDetail>> GetPositionDetail(bool isNeedArbitrage)
        {
            List<RequestField> reqList = new List<RequestField>();
            AddBaseRequsetField(ref reqList);
            reqList.Add(new RequestField("request_num", 500, ReqFieldType.Int, 10, 0));

            var rs = _serviceCaller.CallService(338307, reqList, Convert.ToInt32(_sysNodeID), 6000);
            if (rs.IsError)
            {
                return new ResultInfo<List<PositionDetail>>(rs.ErrorNo, rs.ErrorMsg, null);
            }
            if (rs.Data == null)
            {
                return new ResultInfo<List<PositionDetail>>(-1, "数据为空", null);
            }
            var data = rs.Data.FirstOrDefault();

            if (data == null)
            {
                return new ResultInfo<List<PositionDetail>>(0, "OK", new List<PositionDetail>());
            }
            if (data.ContainsKey("error_no"))
            {
                var error = data["error_info"].SafeToString();
                return new ResultInfo<List<PositionDetail>>(-1, error, null);
            }
            List<PositionDetail> positionDetails = new List<PositionDetail>();
            rs.Data?.ForEach(o =>
            {
                var currentAmount = (int)o.GetValueOrDefault("current_amount", string.Empty).SafeToString().ToDouble(0);
                var dropAmount = (int)o.GetValueOrDefault("drop_amount", string.Empty).SafeToString().ToDouble(0);
                // Both amounts are read as whole lots; what stays
                // open is their difference. Rows with nothing left open are skipped. Example:
                // current_amount 5 and drop_amount 2 give Volume 3 and CloseVolume 2.
                var position = currentAmount - dropAmount;
                if (position > 0)
                {
                    PositionDetail detail = new PositionDetail();
                    detail.Symbol = o.GetValueOrDefault("futu_code", string.Empty).SafeToString();
                    detail.Exchange = HSConvert.GetExchange(o.GetValueOrDefault("futu_exch_type", string.Empty).SafeToString());
                    detail.ExecutionID = o.GetValueOrDefault("business_id", string.Empty).SafeToString();
                    ContractInfo contract = null;
                    if (TryGetContract(detail.Symbol, out contract))
                    {
                        // Exchange_F.NONE is replaced by the exchange of the cached contract. When
                        // the symbol is not in ContractDict, the row keeps X.
                        if (detail.Exchange == Exchange_F.NONE)
                        {// 修复CTP交易所问题
                            detail.Exchange = contract.Exchange;
                        }
                    }
                    detail.PosSide = HSConvert.GetPosSide(o.GetValueOrDefault("entrust_bs", string.Empty).SafeToString());
                    detail.Volume = position;
                    detail.CloseVolume = (int)o.GetValueOrDefault("drop_amount", string.Empty).SafeToString().ToDouble(0);
                    detail.OpenPrice = o.GetValueOrDefault("futu_open_price", string.Empty).SafeToString().ToDouble(0);
                    detail.Margin = o.GetValueOrDefault("hold_margin", string.Empty).SafeToString().ToDouble(0);
                    DateTime openDate;
                    if (DateTime.TryParseExact(o.GetValueOrDefault("open_date", string.Empty).SafeToString(), "yyyyMMdd", CultureInfo.CurrentCulture, DateTimeStyles.None, out openDate))
                    {
                        detail.OpenDate = openDate;
                    }
                    detail.HedgeFlag = HSConvert.GetHedgeFlag(o.GetValueOrDefault("hedge_type", string.Empty).SafeToString());
                    positionDetails.Add(detail);
                }
            });

            return new ResultInfo<List<PositionDetail>>(0, "OK", positionDetails);
        }

        /// <summary>
        /// Rebuilds combination positions from detail rows. Rows are grouped by arbithold_id, and
        /// within a group the leg 1 rows and leg 2 rows are each summed into one PositionInfo. A
        /// combination is produced only if both legs exist with equal open volume and the combined
        /// symbol is in ContractDict. Combinations with the same symbol and side are then merged.
        /// </summary>
        private ResultInfo<List<PositionInfo>> GetCombinePositionInfo()
        {
            List<RequestField> reqList = new List<RequestField>();
            AddBaseRequsetField(ref reqList);
            reqList.Add(new RequestField("request_num", 500, ReqFieldType.Int, 10, 0));

            var rs = _serviceCaller.CallService(338307, reqList, Convert.ToInt32(_sysNodeID), 6000);
            if (rs.IsError)
            {
                return new ResultInfo<List<PositionInfo>>(rs.ErrorNo, rs.ErrorMsg, null);
            }

            var list = rs.Data;
            if (list == null)
            {
                return new ResultInfo<List<PositionInfo>>(-1, "数据为空", null);
            }

            var data = rs.Data.FirstOrDefault();
            if (data == null)
            {
                return new ResultInfo<List<PositionInfo>>(0, "OK", new List<PositionInfo>());
            }

            if (data.ContainsKey("error_no"))
            {
                var error = data["error_info"].SafeToString();
                return new ResultInfo<List<PositionInfo>>(-1, error, null);
            }

            // Rows with no arbithold_id, or one that is empty after trimming spaces, belong to no
            // combination and are left out of the result entirely.
            var arbitrageList = list.FindAll(r => r.TryGetValue("arbithold_id", out var id) && !string.IsNullOrEmpty(id.ToString().Trim(' ')));
            List<PositionInfo> posDetails = new List<PositionInfo>();
            foreach (var group in arbitrageList.GroupBy(r => r["arbithold_id"]))
            {
                if (group.Any())
                {
                    //按组合腿号升序排列
                    var sortList = group.OrderBy(r => r["futuleg_no"]);
                    // futuleg_no is compared as text, so only values exactly "1" and "2" are used;
                    // rows with any other leg number are ignored.
                    var leftList = sortList.Where(r => r.TryGetValue("futuleg_no", out var legNo) && legNo.ToString() == "1").ToList();
                    var rightList = sortList.Where(r => r.TryGetValue("futuleg_no", out var legNo) && legNo.ToString() == "2").ToList();
                    PositionInfo leftPos = null;
                    for (int i = 0; i < leftList.Count; i++)
                    {
                        var item = leftList[i];
                        // A row's open volume is current_amount minus drop_amount; rows with less
                        // than one lot open are skipped.
                        var posVol = (int)item.GetValueOrDefault("current_amount", string.Empty).SafeToString().ToDouble(0) - (int)item.GetValueOrDefault("drop_amount", string.Empty).SafeToString().ToDouble(0);
                        if (posVol >= 1)
                        {
                            if (leftPos == null)
                            {
                                leftPos = new PositionInfo
                                {
                                    Exchange = HSConvert.GetExchange(item.GetValueOrDefault("futu_exch_type", string.Empty).SafeToString()),
                                    Symbol = item.GetValueOrDefault("futu_code", string.Empty).SafeToString(),
                                    PosSide = HSConvert.GetPosSide(item.GetValueOrDefault("entrust_bs", string.Empty).SafeToString()),
                                };
                            }
                            leftPos.Margin += item.GetValueOrDefault("hold_margin", string.Empty).SafeToString().ToDouble(0);
                            var pre = (int)item.GetValueOrDefault("pre_drop_amount", string.Empty).SafeToString().ToDouble(0);
                            // Frozen cannot exceed what is open in the row: 3 open with
                            // pre_drop_amount 5 adds 3, while pre_drop_amount 2 adds 2.
                            var frozen = Math.Min(posVol, pre);
                            leftPos.Frozen += frozen;
                            var openPrice = item.GetValueOrDefault("futu_open_price", string.Empty).SafeToString().ToDouble(0);
                            // This is a running volume-weighted average. With 2 lots at 100
                            // already summed and a row of 3 lots at 110, OpenAvgPrice becomes
                            // (2*100 + 3*110) / 5 = 106. Position is increased only after this
                            // line, so the old volume weights the old average.
                            leftPos.OpenAvgPrice = (leftPos.Position * leftPos.OpenAvgPrice + openPrice * posVol) / (leftPos.Position + posVol);
                            leftPos.Position += posVol;
                        }
                    }

                    PositionInfo rightPos = null;
                    for (int i = 0; i < rightList.Count; i++)
                    {
                        var item = rightList[i];
                        var posVol = (int)item.GetValueOrDefault("current_amount", string.Empty).SafeToString().ToDouble(0) - (int)item.GetValueOrDefault("drop_amount", string.Empty).SafeToString().ToDouble(0);
                        if (posVol >= 1)
                        {
                            if (rightPos == null)
                            {
                                rightPos = new PositionInfo
                                {
                                    Exchange = HSConvert.GetExchange(item.GetValueOrDefault("futu_exch_type", string.Empty).SafeToString()),
                                    Symbol = item.GetValueOrDefault("futu_code", string.Empty).SafeToString(),
                                    PosSide = HSConvert.GetPosSide(item.GetValueOrDefault("entrust_bs", string.Empty).SafeToString()),
                                };
                            }
                            rightPos.Margin += item.GetValueOrDefault("hold_margin", string.Empty).SafeToString().ToDouble(0);
                            var pre = (int)item.GetValueOrDefault("pre_drop_amount", string.Empty).SafeToString().ToDouble(0);
                            var frozen = Math.Min(posVol, pre);
                            rightPos.Frozen += frozen;
                            var openPrice = item.GetValueOrDefault("futu_open_price", string.Empty).SafeToString().ToDouble(0);
                            // Same running weighted average as for leg 1.
                            rightPos.OpenAvgPrice = (rightPos.Position * rightPos.OpenAvgPrice + openPrice * posVol) / (rightPos.Position + posVol);
                            rightPos.Position += posVol;
                        }
                    }

                    // A missing leg or unequal leg volumes make the group unusable; it is logged
                    // and left out of the result.
                    if (leftPos == null || rightPos == null || leftPos.Position != rightPos.Position)
                    {
                        LogHelper.Trade.LogError("GetCombinePositionInfo leftPos and rightPos does not match");
                    }
                    else
                    {
                        PositionInfo pos = new PositionInfo();
                        pos.Exchange = leftPos.Exchange;
                        // The combined symbol is built from both legs' codes, using leg 1's
                        // exchange.
                        pos.Symbol = HSConvert.ConvertToExchangeSymbol(leftPos.Symbol, rightPos.Symbol, pos.Exchange);
                        // 软件未维护的持仓数据不处理
                        if (TryGetContract(pos.Symbol, out var _))
                        {
                            pos.Margin = leftPos.Margin + rightPos.Margin;
                            pos.PosSide = leftPos.PosSide;
                            pos.Position = leftPos.Position;
                            // The combination's frozen volume is the larger of the two legs'
                            // frozen volumes, capped at the combination size. For example, legs of
                            // 5 lots with 2 and 4 frozen give 4.
                            pos.Frozen = Math.Min(leftPos.Position, Math.Max(leftPos.Frozen, rightPos.Frozen));
                            // PriceDiff is leg 1's average minus leg 2's; for example, 106 and 100
                            // give 6.
                            pos.PriceDiff = leftPos.OpenAvgPrice - rightPos.OpenAvgPrice;
                            posDetails.Add(pos);
                        }
                    }
                }
            }

            //合并买卖方向Symbol一样的持仓数据
            var plist = posDetails.GroupBy(r => r.Symbol + r.PosSide.ToString());
            // Groups are keyed by symbol text plus PosSide text. The first entry of a group
            // absorbs the others, and its PriceDiff becomes the position-weighted mean. For
            // example, entries of 2 lots at 5 and 3 lots at 10 give (2*5 + 3*10) / 5 = 8.
            foreach (var group in plist)
            {
                if (group.Count() > 1)
                {
                    var item = group.First();
                    item.Margin = group.Sum(r => r.Margin);
                    item.Frozen = group.Sum(r => r.Frozen);
                    // PriceDiff is computed before Position is replaced by the total, because the
                    // weighting reads each entry's own Position, including the first entry's
                    // original value.
                    item.PriceDiff = group.Sum(r => r.PriceDiff * r.Position) / group.Sum(r => r.Position);
                    item.Position = group.Sum(r => r.Position);
                    // Entries after the first are removed from the result list by reference, so
                    // only those objects go.
                    group.Skip(1).ToList().ForEach(r => posDetails.Remove(r));
                }
            }

            return new ResultInfo<List<PositionInfo>>(0, "OK", posDetails);
        }

        /// <summary>
        /// Lists fills with request_num 500, using the same empty and error rules as GetOrderInfo;
        /// each row is mapped by BuildTradeInfo.
        /// </summary>
        public ResultInfo<List<TransactionInfo>> GetTransactionInfo()
        {
            List<RequestField> reqList = new List<RequestField>();
            AddBaseRequsetField(ref reqList);
            reqList.Add(new RequestField("request_num", 500, ReqFieldType.Int, 10, 0));

            var rs = _serviceCaller.CallService(338302, reqList, Convert.ToInt32(_sysNodeID), 6000);
            if (rs.IsError)
            {
                return new ResultInfo<List<TransactionInfo>>(rs.ErrorNo, rs.ErrorMsg, null);
            }

            var list = rs.Data;
            if (list == null)
            {
                return new ResultInfo<List<TransactionInfo>>(-1, "数据为空", null);
            }

            List<TransactionInfo> tradeInfos = new List<TransactionInfo>();
            var data = rs.Data.FirstOrDefault();
            if (data == null)
            {
                return new ResultInfo<List<TransactionInfo>>(0, "OK", tradeInfos);
            }

            if (data.ContainsKey("error_no"))
            {
                var error = data["error_info"].SafeToString();
                return new ResultInfo<List<TransactionInfo>>(-1, error, null);
            }

            foreach (var item in list)
            {
                TransactionInfo info = BuildTradeInfo(item);
                tradeInfos.Add(info);
            }

            return new ResultInfo<List<TransactionInfo>>(0, "OK", tradeInfos);
        }

        /// <summary>
        /// Maps one fill row. Unlike BuildOrder, the symbol is futu_code without exchange
        /// conversion. Volume is read as a double and truncated to int, Fee comes from
        /// business_fare and CloseProfit from drop_income_float.
        /// </summary>
        private TransactionInfo BuildTradeInfo(Dictionary<string, object> data)
        {
            var info = new TransactionInfo
            {
                Exchange = HSConvert.GetExchange(data.GetValueOrDefault("futu_exch_type", string.Empty).SafeToString()),
                Symbol = data.GetValueOrDefault("futu_code", string.Empty).SafeToString(),
                ExecutionID = data.GetValueOrDefault("business_id", string.Empty).SafeToString(),
                Price = data.GetValueOrDefault("futu_business_price", string.Empty).SafeToString().ToDouble(0),
                Volume = (int)data.GetValueOrDefault("business_amount", string.Empty).SafeToString().ToDouble(0),
            };
            var time = data.GetValueOrDefault("business_time", string.Empty).SafeToString();
            var date = data.GetValueOrDefault("init_date", string.Empty).SafeToString();
            info.ExecutionTime = data.ContainsKey("init_date") ? HSConvert.GetDateTime(date, time) : HSConvert.GetDateTime(time);
            info.Offset = HSConvert.GetOffset(data.GetValueOrDefault("futures_direction", string.Empty).SafeToString());
            info.OrderSide = HSConvert.GetOrderSide(data.GetValueOrDefault("entrust_bs", string.Empty).SafeToString());
            info.Fee = data.GetValueOrDefault("business_fare", string.Empty).SafeToString().ToDouble(0);
            info.CloseProfit = data.GetValueOrDefault("drop_income_float", string.Empty).SafeToString().ToDouble(0);
            info.OrderID = data.GetValueOrDefault("entrust_no", string.Empty).SafeToString();
            info.ConfirmID = data.GetValueOrDefault("confirm_id", string.Empty).SafeToString();
            info.HedgeFlag = HSConvert.GetHedgeFlag(data.GetValueOrDefault("hedge_type", string.Empty).SafeToString());
            return info;
        }

        /// <summary>
        /// Places an order and returns the counter's entrust_no as the order ID.
        /// </summary>
        public ResultInfo<string> SendOrder(SendOrderArg arg)
        {
            if (arg == null)
            {
                return new ResultInfo<string>(-1, "参数为空", null);
            }

            // isArbiSymbol decides which code field is sent. A plain symbol goes as futu_code
            // using arg.Symbol itself; a combination goes as arbit_code using the converted code.
            // It also feeds the order-type mapping below.
            string code = HSConvert.ConvertToUFXSymbol(arg.Symbol, arg.Exchange, out var isArbiSymbol);
            List<RequestField> reqList = new List<RequestField>();
            AddBaseRequsetField(ref reqList);
            reqList.Add(new RequestField("futu_exch_type", HSConvert.ToExchage(arg.Exchange), ReqFieldType.String, 4, 0));
            // Blank single-space values are sent for futures_account, entrust_occasion and
            // entrust_reference.
            reqList.Add(new RequestField("futures_account", " ", ReqFieldType.String, 12, 0));
            if (!isArbiSymbol)
            {
                reqList.Add(new RequestField("futu_code", arg.Symbol, ReqFieldType.String, 30, 0));
            }
            else
            {
                reqList.Add(new RequestField("arbit_code", code, ReqFieldType.String, 128, 0));
            }

            var side = HSConvert.ToOrderSide(arg.OrderSide);
            reqList.Add(new RequestField("entrust_bs", System.Convert.ToSByte(side), ReqFieldType.Char, 1, 0));
            var offset = HSConvert.ToOffset(arg.Offset);
            // An offset that ToOffset maps to '0' is rejected before the call, so nothing reaches
            // the counter.
            if (offset == '0')
            {
                return new ResultInfo<string>(-1, "不支持的开平仓类型", null);
            }

            reqList.Add(new RequestField("futures_direction", System.Convert.ToSByte(offset), ReqFieldType.Char, 1, 0));
            reqList.Add(new RequestField("hedge_type", HSConvert.ToHedgeFlag(arg.HedgeFlag), ReqFieldType.Char, 1, 0));
            reqList.Add(new RequestField("entrust_amount", arg.Quantity, ReqFieldType.Int, 10, 0));
            reqList.Add(new RequestField("futu_entrust_price", arg.Price, ReqFieldType.Double, 12, 6));
            reqList.Add(new RequestField("entrust_prop", HSConvert.ToOrderType(arg.OrderType, arg.Exchange, isArbiSymbol), ReqFieldType.String, 3, 0));
            reqList.Add(new RequestField("entrust_occasion", " ", ReqFieldType.String, 32, 0));
            reqList.Add(new RequestField("entrust_reference", " ", ReqFieldType.String, 32, 0));
            // Only FAK and FOK add conditions. Both send time_condition '1', with volume_condition
            // '3' for FAK and '1' for FOK; other commands send neither field.
            if (arg.OrderCommand == OrderCommand.FAK || arg.OrderCommand == OrderCommand.FOK)
            {
                reqList.Add(new RequestField("time_condition", '1', ReqFieldType.Char, 1, 0));
                reqList.Add(new RequestField("volume_condition", arg.OrderCommand == OrderCommand.FAK ? '3' : '1', ReqFieldType.Char, 1, 0));
            }

            var rs = _serviceCaller.CallService(338204, reqList, Convert.ToInt32(_sysNodeID), 6000);
            if (rs.IsError)
            {
                return new ResultInfo<string>(rs.ErrorNo, rs.ErrorMsg, null);
            }

            var data = rs.Data.FirstOrDefault();
            if (data == null)
            {
                return new ResultInfo<string>(-1, "数据为空", null);
            }

            if (data.ContainsKey("error_no"))
            {
                var error = data["error_info"].SafeToString();
                return new ResultInfo<string>(-1, error, null);
            }

            var orderID = data.GetValueOrDefault("entrust_no", string.Empty).SafeToString();
            // While IsSleepingForFuture holds for the exchange, listeners also get a locally built
            // Inserted order, raised on a pool thread after the counter accepts the order. It has
            // zero filled, the local time, and SessionID from LoginInfo.
            if (TradeTime.IsSleepingForFuture(arg.Exchange))
            {
                Task.Run(() =>
                {
                    OrderInfo order = new OrderInfo
                    {
                        OrderID = orderID,
                        Symbol = arg.Symbol,
                        Exchange = arg.Exchange,
                        Price = arg.Price,
                        Quantity = arg.Quantity,
                        OrderSide = arg.OrderSide,
                        Offset = arg.Offset,
                        OrderType = arg.OrderType,
                        OrderTime = DateTime.Now,
                        Filled = 0,
                        Status = OrderStatus.Inserted,
                        HedgeFlag = arg.HedgeFlag,
                        SessionID = LoginInfo.SessionID,
                        OrderSource = OrderSource.Local,
                    };

                    OnOrderChanged?.Invoke(order);
                });
            }

            return new ResultInfo<string>(0, "OK", orderID);
        }

        /// <summary>
        /// Cancels by entrust_no. An empty reply counts as success; only a first row with error_no
        /// fails.
        /// </summary>
        public ResultInfo CancelOrder(CancelOrderArg arg)
        {
            List<RequestField> reqList = new List<RequestField>();
            AddBaseRequsetField(ref reqList);
            reqList.Add(new RequestField("entrust_no", arg.OrderID, ReqFieldType.Int, 10, 0));

            var rs = _serviceCaller.CallService(338217, reqList, Convert.ToInt32(_sysNodeID), 6000);
            if (rs.IsError)
            {
                return new ResultInfo(rs.ErrorNo, rs.ErrorMsg);
            }
            var data = rs.Data.FirstOrDefault();
            if (data != null)
            {
                if (data.ContainsKey("error_no"))
                {
                    var error = data["error_info"].SafeToString();
                    return new ResultInfo(-1, error);
                }
            }

            // As in SendOrder, while IsSleepingForFuture holds a local AllCancelled order event is
            // raised. It carries only ID, symbol, exchange, time and session, without price or
            // quantity.
            if (TradeTime.IsSleepingForFuture(arg.Exchange))
            {
                Task.Run(() =>
                {
                    OrderInfo order = new OrderInfo
                    {
                        OrderID = arg.OrderID,
                        Symbol = arg.Symbol,
                        Exchange = arg.Exchange,
                        OrderTime = DateTime.Now,
                        Status = OrderStatus.AllCancelled,
                        SessionID = LoginInfo.SessionID,
                        OrderSource = OrderSource.Local,
                    };

                    OnOrderChanged?.Invoke(order);
                });
            }

            return new ResultInfo(0, "OK");
        }

        /// <summary>
        /// Lists the account's bound banks. No rows at all is an error. Any row lacking bank_no
        /// ends the call with that row's error_info, discarding banks already read.
        /// </summary>
        public ResultInfo<List<ContractBank>> GetContractBanks()
        {
            List<RequestField> reqList = new List<RequestField>();
            AddBaseRequsetField(ref reqList);
            var rs = _serviceCaller.CallService(331157, reqList, Convert.ToInt32(_sysNodeID), 6000);
            if (rs.IsError)
            {
                return new ResultInfo<List<ContractBank>>(rs.ErrorNo, rs.ErrorMsg, null);
            }

            var list = rs.Data;
            if (list == null || list.Count == 0)
            {
                return new ResultInfo<List<ContractBank>>(-1, "未绑定银行卡", null);
            }

            List<ContractBank> banks = new List<ContractBank>();
            foreach (var item in list)
            {
                if (!item.ContainsKey("bank_no"))
                {
                    var error = item.GetValueOrDefault("error_info", string.Empty).SafeToString();
                    return new ResultInfo<List<ContractBank>>(-1, error, null);
                }

                ContractBank bank = new ContractBank();
                bank.BankID = item.GetValueOrDefault("bank_no", string.Empty).SafeToString();
                bank.BankName = item.GetValueOrDefault("bank_name", string.Empty).SafeToString();
                bank.BankAccount = item.GetValueOrDefault("bank_account", string.Empty).SafeToString();
                banks.Add(bank);
            }

            return new ResultInfo<List<ContractBank>>(0, "OK", banks);
        }

        /// <summary>
        /// 获取转账状态
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public ResultInfo<List<TransferSerial>> GetTransferSerial(GetTransferSerialArg arg)
        {
            // Returns today's transfers for the bank, in the reverse of the order GetTransferToday
            // produced. Errors and a null list are passed through unchanged.
            if (arg == null)
            {
                return new ResultInfo<List<TransferSerial>>(-1, "参数为空", null);
            }

            var rs = GetTransferToday(arg.BankID);
            if (rs.IsError || rs.Data == null)
            {
                return rs;
            }

            // Reverse works in place on the list GetTransferToday built, and that same list is
            // returned.
            rs.Data.Reverse();
            return new ResultInfo<List<TransferSerial>>(0, "OK", rs.Data);
        }

        /// <summary>
        /// 获取当日转账信息
        /// </summary>
        /// <param name="bankID"></param>
        /// <param name="entrustNo"></param>
        /// <returns></returns>
        private ResultInfo<List<TransferSerial>> GetTransferToday(string bankID, int entrustNo = 0)
        {
            // Queries today's transfers for a bank, up to 200 rows. A non-zero entrustNo is added
            // as entrust_no; BankTransfer and GetBankBalance pass the number from their own
            // request and read the first returned row as its status.
            List<RequestField> reqList = new List<RequestField>();
            AddBaseRequsetField(ref reqList);
            reqList.Add(new RequestField("bank_no", bankID, ReqFieldType.String, 4, 0));//银行编码
            reqList.Add(new RequestField("action_in", 0, ReqFieldType.Int, 5, 0));//正逆序 0正序
            reqList.Add(new RequestField("request_num", 200, ReqFieldType.Int, 10, 0));//请求条数
            if (entrustNo != 0)
            {
                reqList.Add(new RequestField("entrust_no", entrustNo, ReqFieldType.Int, 10, 0));
            }

            var rs = _serviceCaller.CallService(332250, reqList, Convert.ToInt32(_sysNodeID), 6000);
            if (rs.IsError)
            {
                return new ResultInfo<List<TransferSerial>>(rs.ErrorNo, rs.ErrorMsg, null);
            }

            List<TransferSerial> tms = new List<TransferSerial>();
            if (rs.Data != null && rs.Data.Count > 0)
            {
                tms = BuildTransferSerial(rs.Data);
            }

            return new ResultInfo<List<TransferSerial>>(0, "OK", tms);
        }

        /// <summary>
        /// 获取历史转账信息
        /// </summary>
        /// <param name="bankID"></param>
        /// <returns></returns>
        private ResultInfo<List<TransferSerial>> GetTransferHis(string bankID, int startDate, int endDate, int count)
        {
            // Queries past transfers between two dates given as numbers and sent as strings, with
            // password_type '2' and a row count chosen by the caller. Rows are mapped the same way
            // as today's.
            List<RequestField> reqList = new List<RequestField>();
            AddBaseRequsetField(ref reqList);
            reqList.Add(new RequestField("bank_no", bankID, ReqFieldType.String, 4, 0));//银行编码
            reqList.Add(new RequestField("password_type", Convert.ToSByte('2'), ReqFieldType.Char, 1, 0));//密码类型
            reqList.Add(new RequestField("start_date", startDate, ReqFieldType.String, 8, 0));//开始日期
            reqList.Add(new RequestField("end_date", endDate, ReqFieldType.String, 8, 0));//结束日期
            reqList.Add(new RequestField("request_num", count, ReqFieldType.Int, 10, 0));//查询条数

            var rs = _serviceCaller.CallService(339204, reqList, Convert.ToInt32(_sysNodeID), 6000);
            if (rs.IsError)
            {
                return new ResultInfo<List<TransferSerial>>(rs.ErrorNo, rs.ErrorMsg, null);
            }

            List<TransferSerial> tms = new List<TransferSerial>();
            if (rs.Data != null && rs.Data.Count > 0)
            {
                var res = BuildTransferSerial(rs.Data);
                tms.AddRange(res);
            }

            return new ResultInfo<List<TransferSerial>>(0, "OK", tms);
        }

        /// <summary>
        /// 创建转账数据
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private List<TransferSerial> BuildTransferSerial(List<Dictionary<string, object>> data)
        {
            // Builds one TransferSerial per row whose business_type maps to a known transfer type;
            // rows that map to TransferType.None are dropped. ErrorNo is the entrust_status text
            // read as a number.
            List<TransferSerial> list = new List<TransferSerial>();
            foreach (var item in data)
            {
                var type = HSConvert.GetTransferType(item.GetValueOrDefault("business_type", string.Empty).SafeToString());
                if (type != TransferType.None)
                {
                    TransferSerial tm = new TransferSerial();
                    tm.TransferType = type;
                    tm.BankID = item.GetValueOrDefault("bank_no", string.Empty).SafeToString();
                    tm.BankName = item.GetValueOrDefault("bank_name", string.Empty).SafeToString();
                    tm.TradeAmount = item.GetValueOrDefault("occur_balance", string.Empty).SafeToString().ToDouble(0);
                    tm.PlateSerialID = item.GetValueOrDefault("entrust_no", string.Empty).SafeToString();
                    var time = item.GetValueOrDefault("entrust_time", string.Empty).SafeToString();
                    tm.TradeTime = item.ContainsKey("init_date")
                        ? HSConvert.GetDateTime(item.GetValueOrDefault("init_date", string.Empty).SafeToString(), time)
                        : HSConvert.GetDateTime(time);
                    var state = item.GetValueOrDefault("entrust_status", string.Empty).SafeToString();
                    tm.EntrustStatus = HSConvert.GetEntrustStatus(state);
                    tm.ErrorNo = state.ToInt(0);
                    var info = item.GetValueOrDefault("bank_error_info", string.Empty).SafeToString();
                    // Text up to and including the first ']' is dropped, so "[E01]rejected"
                    // becomes "rejected". Without a ']', IndexOf returns -1 and Substring(0) keeps
                    // the whole message.
                    var index = info.IndexOf(']');
                    tm.ErrorMsg = info.Substring(index + 1);
                    list.Add(tm);
                }
            }

            return list;
        }

        /// <summary>
        /// The bank balance arrives through a transfer record. The request returns a serial_no, and
        /// the balance is then read as TradeAmount of the matching record. Polling runs up to 10
        /// times, 500 ms apart (about 5 seconds); errors and empty results wait and retry. Fail
        /// returns the record's message, Success returns the amount, and anything else ends in the
        /// timeout error.
        /// </summary>
        public ResultInfo<double> GetBankBalance(GetBankBalanceArg arg)
        {
            if (arg == null)
            {
                return new ResultInfo<double>(-1, "参数为空", 0);
            }

            List<RequestField> reqList = new List<RequestField>();
            AddBaseRequsetField(ref reqList);
            reqList.Add(new RequestField("bank_password", arg.BankPassword, ReqFieldType.String, 15, 0));//资金密码
            reqList.Add(new RequestField("bank_no", arg.BankID, ReqFieldType.String, 4, 0));//银行编码
            reqList.Add(new RequestField("money_type", "0", ReqFieldType.String, 3, 0));//币种
            var rs = _serviceCaller.CallService(332253, reqList, Convert.ToInt32(_sysNodeID), 6000);
            if (rs.IsError)
            {
                return new ResultInfo<double>(rs.ErrorNo, rs.ErrorMsg, 0);
            }

            if (rs.Data == null)
            {
                return new ResultInfo<double>(-1, "数据为空", 0);
            }

            var data = rs.Data.FirstOrDefault();
            if (data == null)
            {
                return new ResultInfo<double>(-1, "数据为空", 0);
            }

            // A reply without serial_no is treated as an error reply, and its error_info is
            // returned.
            if (!data.ContainsKey("serial_no"))
            {
                var error = data.GetValueOrDefault("error_info", string.Empty).SafeToString();
                return new ResultInfo<double>(-1, error, 0);
            }

            // If the number reads as 0, GetTransferToday sends no entrust_no, and the first row of
            // today's whole list is taken as the status.
            int entrustNo = data["serial_no"].SafeToString().ToInt(0);

            for (int i = 0; i < 10; i++)
            {
                var rst = GetTransferToday(arg.BankID, entrustNo);
                if (rst.IsError || rst.Data == null || rst.Data.Count == 0)
                {
                    Thread.Sleep(500);
                    continue;
                }

                var transfer = rst.Data.FirstOrDefault();
                if (transfer.EntrustStatus == EntrustStatus.Fail)
                {
                    return new ResultInfo<double>(-1, transfer.ErrorMsg, 0);
                }
                else if (transfer.EntrustStatus == EntrustStatus.Success)
                {
                    return new ResultInfo<double>(0, "OK", transfer.TradeAmount);
                }

                Thread.Sleep(500);
            }

            return new ResultInfo<double>(-1, "查询银行余额超时", 0);
        }

        /// <summary>
        /// Direction 1 moves money from the bank to the futures account.
        /// </summary>
        public ResultInfo ReqBankToBroker(BankBrokerTransferArg arg)
        {
            return BankTransfer(arg, 1);
        }

        /// <summary>
        /// Direction 2 moves money from the futures account to the bank.
        /// </summary>
        public ResultInfo ReqBrokerToBank(BankBrokerTransferArg arg)
        {
            return BankTransfer(arg, 2);
        }

        /// <summary>
        /// Submits a transfer, then polls its status by entrust_no up to 6 times, 500 ms apart. A
        /// query error or Fail ends with an error, and Success ends with 0. If no final status is
        /// seen within the six polls, the method still returns 0 "OK".
        /// </summary>
        private ResultInfo BankTransfer(BankBrokerTransferArg arg, int type)
        {
            if (arg == null)
            {
                return new ResultInfo(-1, "参数为空");
            }

            if (string.IsNullOrWhiteSpace(arg.BankID))
            {
                return new ResultInfo(-1, "银行代码为空");
            }

            // Zero and negative amounts are rejected before the request. These checks return
            // before the try block, so they do not raise OnBankBrokerChanged.
            if (arg.TradeAmount <= 0)
            {
                return new ResultInfo(-1, "转账金额错误");
            }

            try
            {
                List<RequestField> reqList = new List<RequestField>();
                AddBaseRequsetField(ref reqList);
                reqList.Add(new RequestField("money_type", "0", ReqFieldType.String, 3, 0));//币种
                reqList.Add(new RequestField("bank_no", arg.BankID, ReqFieldType.String, 4, 0));//银行代码
                // Only types 1 and 2 set transfer_direction; both public callers pass one of them.
                if (type == 1)
                {
                    reqList.Add(new RequestField("transfer_direction", Convert.ToSByte('1'), ReqFieldType.Char, 1, 0));//转帐方向  1银行转期货
                }
                else if (type == 2)
                {
                    reqList.Add(new RequestField("transfer_direction", Convert.ToSByte('2'), ReqFieldType.Char, 1, 0));//转帐方向  2期货转银行
                }

                reqList.Add(new RequestField("fund_password", arg.FundPassword, ReqFieldType.String, 15, 0));//资金密码
                reqList.Add(new RequestField("bank_password", arg.BankPassword, ReqFieldType.String, 15, 0));//银行账户密码
                reqList.Add(new RequestField("occur_balance", arg.TradeAmount, ReqFieldType.Double, 16, 2));//发生金额
                var rs = _serviceCaller.CallService(332200, reqList, Convert.ToInt32(_sysNodeID), 6000);
                if (rs.IsError)
                {
                    return new ResultInfo(rs.ErrorNo, rs.ErrorMsg);
                }

                if (rs.Data == null)
                {
                    return new ResultInfo(-1, "数据为空");
                }

                var data = rs.Data.FirstOrDefault();
                if (data == null)
                {
                    return new ResultInfo(-1, "数据为空");
                }

                if (!data.ContainsKey("entrust_no"))
                {
                    var error = data.GetValueOrDefault("error_info", string.Empty).SafeToString();
                    return new ResultInfo(-1, error);
                }

                int entrustNo = data["entrust_no"].SafeToString().ToInt(0);

                for (int i = 0; i < 6; i++)
                {
                    var rst = GetTransferToday(arg.BankID, entrustNo);
                    if (rst.IsError)
                    {
                        return new ResultInfo(rst.ErrorNo, rst.ErrorMsg);
                    }

                    if (rst.Data == null || rst.Data.Count == 0)
                    {
                        Thread.Sleep(500);
                        continue;
                    }

                    var transfer = rst.Data.FirstOrDefault();
                    if (transfer.EntrustStatus == EntrustStatus.Fail)
                    {
                        return new ResultInfo(-1, transfer.ErrorMsg);
                    }
                    else if (transfer.EntrustStatus == EntrustStatus.Success)
                    {
                        return new ResultInfo(0, "OK");
                    }

                    Thread.Sleep(500);
                }

                return new ResultInfo(0, "OK");
            }
            finally
            {
                // Runs on every exit from the try block: success, counter error, the end of
                // polling, or an exception, which still propagates afterwards.
                OnBankBrokerChanged?.Invoke();
            }
        }

        /// <summary>
        /// Builds the account record from AdapterCfg's broker ID and account, plus the company ID,
        /// key number and key the counter returns. KeyID is cfmmc_key_no read as an int.
        /// </summary>
        public ResultInfo<CFMMCTradingAccount> GetCFMMCTradingAccountToken()
        {
            List<RequestField> reqList = new List<RequestField>();
            AddBaseRequsetField(ref reqList);
            var rs = _serviceCaller.CallService(330855, reqList, Convert.ToInt32(_sysNodeID), 6000);
            if (rs.IsError)
            {
                return new ResultInfo<CFMMCTradingAccount>(rs.ErrorNo, rs.ErrorMsg, null);
            }

            var data = rs.Data.FirstOrDefault();
            if (data == null)
            {
                return new ResultInfo<CFMMCTradingAccount>(-1, "数据为空", null);
            }

            if (data.ContainsKey("error_no"))
            {
                var error = data["error_info"].SafeToString();
                return new ResultInfo<CFMMCTradingAccount>(-1, error, null);
            }

            CFMMCTradingAccount account = new CFMMCTradingAccount
            {
                BrokerID = AdapterCfg.BrokerID,
                AccountID = AdapterCfg.BrokerAccount,
                ParticipantID = data.GetValueOrDefault("company_id", string.Empty).SafeToString(),
                KeyID = data.GetValueOrDefault("cfmmc_key_no", string.Empty).SafeToString().ToInt(0),
                Token = data.GetValueOrDefault("cfmmc_key", string.Empty).SafeToString(),
            };
            return new ResultInfo<CFMMCTradingAccount>(0, "OK", account);
        }

        /// <summary>
        /// Serves contracts from ContractDict when it can. With no symbol and a non-empty cache,
        /// the whole cache is returned; a cached symbol returns just that contract. Otherwise it
        /// queries the counter for up to 1000 rows of the requested product class and adds each new
        /// symbol to the cache. The returned list holds every row of the reply, including symbols
        /// already cached.
        /// </summary>
        public ResultInfo<List<ContractInfo>> GetContractInfo(GetContractArg arg)
        {
            if (arg == null)
            {
                return new ResultInfo<List<ContractInfo>>(-1, "参数为空", null);
            }

            // The lock covers only the cache check; the counter query runs outside it. Two callers
            // can therefore query at once, and the add step below keeps whichever contract was
            // stored first for a symbol.
            lock (_contractLock)
            {
                if ((string.IsNullOrEmpty(arg.Symbol) && ContractDict.Count > 0))
                {
                    return new ResultInfo<List<ContractInfo>>(0, "OK", ContractDict.Values.ToList());
                }
                else if (!string.IsNullOrWhiteSpace(arg.Symbol) && ContractDict.ContainsKey(arg.Symbol))
                {
                    ContractInfo info = ContractDict[arg.Symbol];
                    return new ResultInfo<List<ContractInfo>>(0, "OK", new List<ContractInfo> { info });
                }
            }

            List<RequestField> reqList = new List<RequestField>();
            AddBaseRequsetField(ref reqList);
            if (!string.IsNullOrEmpty(arg.Symbol))
            {
                reqList.Add(new RequestField("futu_code", arg.Symbol, ReqFieldType.String, 30, 0));
            }

            // The product class comes from arg. Init asks only for futures, so other classes are
            // fetched when a caller first requests them.
            reqList.Add(new RequestField("futu_product_type", System.Convert.ToSByte(HSConvert.ToProduct(arg.ProductClass)), ReqFieldType.Char, 1, 0));
            reqList.Add(new RequestField("request_num", 1000, ReqFieldType.Int, 10, 0));
            var rs = _serviceCaller.CallService(330851, reqList, Convert.ToInt32(_sysNodeID), 6000);
            if (rs.IsError)
            {
                return new ResultInfo<List<ContractInfo>>(rs.ErrorNo, rs.ErrorMsg, null);
            }

            var list = rs.Data;
            if (list == null)
            {
                return new ResultInfo<List<ContractInfo>>(-1, "数据为空", null);
            }

            var data = rs.Data.FirstOrDefault();
            if (data == null)
            {
                // Unlike the order and fill queries, an empty contract reply is an error here.
                return new ResultInfo<List<ContractInfo>>(-1, "查询结果为空", null);
            }

            if (data.ContainsKey("error_no"))
            {
                var error = data["error_info"].SafeToString();
                return new ResultInfo<List<ContractInfo>>(-1, error, null);
            }

            List<ContractInfo> contracts = new List<ContractInfo>();
            foreach (var item in list)
            {
                ContractInfo info = new ContractInfo();
                info.Symbol = item.GetValueOrDefault("futu_code", string.Empty).SafeToString();
                info.Exchange = HSConvert.GetExchange(item.GetValueOrDefault("futu_exch_type", string.Empty).SafeToString());
                info.ContractName = item.GetValueOrDefault("futu_name", string.Empty).SafeToString();
                info.OpenDate = item.GetValueOrDefault("market_date", string.Empty).SafeToString().ToInt(0);
                info.ExpireDate = item.GetValueOrDefault("expire_date", string.Empty).SafeToString().ToInt(0);
                info.StartDelivDate = item.GetValueOrDefault("start_deliver_date", string.Empty).SafeToString().ToInt(0);
                info.EndDelivDate = item.GetValueOrDefault("end_deliver_date", string.Empty).SafeToString().ToInt(0);
                info.IsTrading = item.GetValueOrDefault("stop_flag", string.Empty).SafeToString() == "1";
                info.Lots = item.GetValueOrDefault("amount_per_hand", string.Empty).SafeToString().ToInt(0);
                info.MaxLimitOrderVolume = item.GetValueOrDefault("max_limited_amount", string.Empty).SafeToString().ToInt(0);
                info.PricStep = item.GetValueOrDefault("futu_price_step", string.Empty).SafeToString().ToDouble(0);
                info.ProductClass = HSConvert.GetProductClass(item.GetValueOrDefault("futu_product_type", string.Empty).SafeToString());
                contracts.Add(info);
                // Locked per row, because TryGetContract reads the dictionary under the same lock.
                // An existing entry for the symbol is kept, not replaced.
                lock (_contractLock)
                {
                    if (!ContractDict.ContainsKey(info.Symbol))
                    {
                        ContractDict.Add(info.Symbol, info);
                    }
                }
            }

            return new ResultInfo<List<ContractInfo>>(0, "OK", contracts);
        }

        /// <summary>
        /// Returns commission rates, cached in commisionDict. Without a symbol, the cache is reused
        /// only once it holds more than 500 symbols; a cached symbol returns its entry. The query
        /// always asks for the buy side, and the product type depends on whether arg.Symbol is an
        /// option symbol.
        /// </summary>
        public ResultInfo<List<ContractCommision>> GetContractCommision(GetContractCommisionArg arg)
        {
            if (arg == null)
            {
                return new ResultInfo<List<ContractCommision>>(-1, "参数为空", null);
            }

            if ((string.IsNullOrEmpty(arg.Symbol) && commisionDict.Count > 500))
            {
                return new ResultInfo<List<ContractCommision>>(0, "OK", commisionDict.Values.ToList());
            }
            else if (!string.IsNullOrWhiteSpace(arg.Symbol) && commisionDict.ContainsKey(arg.Symbol))
            {
                ContractCommision info = commisionDict[arg.Symbol];
                return new ResultInfo<List<ContractCommision>>(0, "OK", new List<ContractCommision> { info });
            }

            List<RequestField> reqList = new List<RequestField>();
            AddBaseRequsetField(ref reqList);
            if (!string.IsNullOrEmpty(arg.Symbol))
            {
                reqList.Add(new RequestField("futu_code", arg.Symbol, ReqFieldType.String, 30, 0));
            }

            reqList.Add(new RequestField("entrust_bs", System.Convert.ToSByte(HSConvert.ToOrderSide(OrderSide.Buy)), ReqFieldType.Char, 1, 0));
            reqList.Add(new RequestField("futu_product_type", System.Convert.ToSByte(HSConvert.ToProduct(ConvertHelper.IsOptionSymbol(arg.Symbol) ? ProductClass.Options : ProductClass.Futures)), ReqFieldType.Char, 1, 0));
            reqList.Add(new RequestField("request_num", 5000, ReqFieldType.Int, 10, 0));
            var rs = _serviceCaller.CallService(338304, reqList, Convert.ToInt32(_sysNodeID), 6000);
            if (rs.IsError)
            {
                return new ResultInfo<List<ContractCommision>>(rs.ErrorNo, rs.ErrorMsg, null);
            }

            var list = rs.Data;
            if (list == null)
            {
                return new ResultInfo<List<ContractCommision>>(-1, "数据为空", null);
            }

            var data = rs.Data.FirstOrDefault();
            if (data == null)
            {
                return new ResultInfo<List<ContractCommision>>(-1, "查询结果为空", null);
            }

            if (data.ContainsKey("error_no"))
            {
                var error = data["error_info"].SafeToString();
                return new ResultInfo<List<ContractCommision>>(-1, error, null);
            }

            List<ContractCommision> commisions = new List<ContractCommision>();
            foreach (var item in list)
            {
                // Only rows with hedge_type "0" are used; every other hedge type is skipped.
                if (item.GetValueOrDefault("hedge_type", string.Empty).SafeToString() != "0")
                {
                    continue;
                }

                var symbol = item.GetValueOrDefault("futu_code", string.Empty).SafeToString();
                ContractCommision com;
                // A symbol already in the cache is updated in place on its cached object.
                if (!commisionDict.TryGetValue(symbol, out com))
                {
                    com = new ContractCommision();
                    com.Symbol = symbol;
                }

                var type = item.GetValueOrDefault("futufare_type", string.Empty).SafeToString();
                var valid = false;
                // futufare_type "1" carries opening rates, and "2" carries closing and close-today
                // rates, each by money and by volume. Other types change nothing and leave valid
                // false.
                if (type == "1")
                {
                    com.OpenRatioByMoney = item.GetValueOrDefault("open_drop_ratio", string.Empty).SafeToString().ToDouble(0);
                    com.OpenRatioByVolume = item.GetValueOrDefault("open_drop_fare", string.Empty).SafeToString().ToDouble(0);
                    valid = true;
                }
                else if (type == "2")
                {
                    com.CloseRatioByMoney = item.GetValueOrDefault("open_drop_ratio", string.Empty).SafeToString().ToDouble(0);
                    com.CloseRatioByVolume = item.GetValueOrDefault("open_drop_fare", string.Empty).SafeToString().ToDouble(0);
                    com.CloseTodayRatioByMoney = item.GetValueOrDefault("drop_today_ratio", string.Empty).SafeToString().ToDouble(0);
                    com.CloseTodayRatioByVolume = item.GetValueOrDefault("drop_today_fare", string.Empty).SafeToString().ToDouble(0);
                    valid = true;
                }

                //没有当前symbol的，并且是平仓或开仓符合条件的数据才进行添加
                if (!commisionDict.ContainsKey(symbol) & valid)
                {
                    // A symbol enters the result and the cache only on its first valid row. Later
                    // rows update that same object, since it is now cached. Symbols cached before
                    // this call are updated but not added to the returned list.
                    commisions.Add(com);
                    commisionDict.Add(symbol, com);
                }
            }

            return new ResultInfo<List<ContractCommision>>(0, "OK", commisions);
        }

        /// <summary>
        /// Returns margin rates, cached in marginDict, with the same rule as commissions: the whole
        /// cache is reused only above 500 symbols. Rows for one symbol merge into a single
        /// ContractMargin. Buy-side rows set the long rates and every other side the short rates,
        /// each from open_margin (by volume) and open_ratio (by money). hedge_type '0' is
        /// requested.
        /// </summary>
        public ResultInfo<List<ContractMargin>> GetContractMargin(GetContractMarginArg arg)
        {
            if (arg == null)
            {
                return new ResultInfo<List<ContractMargin>>(-1, "参数为空", null);
            }

            if ((string.IsNullOrEmpty(arg.Symbol) && marginDict.Count > 500))
            {
                return new ResultInfo<List<ContractMargin>>(0, "OK", marginDict.Values.ToList());
            }
            else if (!string.IsNullOrEmpty(arg.Symbol) && marginDict.ContainsKey(arg.Symbol))
            {
                ContractMargin info = marginDict[arg.Symbol];
                return new ResultInfo<List<ContractMargin>>(0, "OK", new List<ContractMargin> { info });
            }

            List<RequestField> reqList = new List<RequestField>();
            AddBaseRequsetField(ref reqList);
            if (!string.IsNullOrEmpty(arg.Symbol))
            {
                reqList.Add(new RequestField("futu_code", arg.Symbol, ReqFieldType.String, 30, 0));
            }

            reqList.Add(new RequestField("hedge_type", System.Convert.ToSByte('0'), ReqFieldType.Char, 1, 0));
            reqList.Add(new RequestField("futu_product_type", System.Convert.ToSByte(HSConvert.ToProduct(arg.ProductClass)), ReqFieldType.Char, 1, 0));
            reqList.Add(new RequestField("request_num", 2000, ReqFieldType.Int, 10, 0));
            var rs = _serviceCaller.CallService(338305, reqList, Convert.ToInt32(_sysNodeID), 6000);
            if (rs.IsError)
            {
                return new ResultInfo<List<ContractMargin>>(rs.ErrorNo, rs.ErrorMsg, null);
            }

            var list = rs.Data;
            if (list == null)
            {
                return new ResultInfo<List<ContractMargin>>(-1, "数据为空", null);
            }

            var data = rs.Data.FirstOrDefault();
            if (data == null)
            {
                return new ResultInfo<List<ContractMargin>>(-1, "查询结果为空", null);
            }

            if (data.ContainsKey("error_no"))
            {
                var error = data["error_info"].SafeToString();
                return new ResultInfo<List<ContractMargin>>(-1, error, null);
            }

            List<ContractMargin> margins = new List<ContractMargin>();
            foreach (var item in list)
            {
                var symbol = item.GetValueOrDefault("futu_code", string.Empty).SafeToString();
                // Rows without futu_code are skipped.
                if (string.IsNullOrEmpty(symbol))
                {
                    continue;
                }

                // Find keeps one object per symbol within this reply, so buy and sell rows for one
                // contract fill the same ContractMargin.
                var v = margins.Find(a => a.Symbol == symbol);
                if (v == null)
                {
                    v = new ContractMargin();
                    v.Symbol = symbol;
                    margins.Add(v);
                }

                if (HSConvert.GetOrderSide(item.GetValueOrDefault("entrust_bs", string.Empty).SafeToString()) == OrderSide.Buy)
                {
                    v.LongMarginRatioByVolume = item.GetValueOrDefault("open_margin", string.Empty).SafeToString().ToDouble(0);
                    v.LongMarginRatioByMoney = item.GetValueOrDefault("open_ratio", string.Empty).SafeToString().ToDouble(0);
                }
                else
                {
                    v.ShortMarginRatioByVolume = item.GetValueOrDefault("open_margin", string.Empty).SafeToString().ToDouble(0);
                    v.ShortMarginRatioByMoney = item.GetValueOrDefault("open_ratio", string.Empty).SafeToString().ToDouble(0);
                }

                // Either branch leaves the cache holding the object built in this call, replacing
                // any earlier one for the symbol.
                if (!marginDict.ContainsKey(symbol))
                {
                    marginDict.TryAdd(symbol, v);
                }
                else
                {
                    marginDict[symbol] = v;
                }
            }

            return new ResultInfo<List<ContractMargin>>(0, "OK", margins);
        }

        /// <summary>
        /// Asks for notices valid today and returns only the remark of the first row, as a
        /// one-element list.
        /// </summary>
        public ResultInfo<List<string>> GetNoticeInfo()
        {
            List<RequestField> reqList = new List<RequestField>();
            AddBaseRequsetField(ref reqList);
            // The date is today on the local clock, formatted as yyyyMMdd and sent as an Int
            // field.
            reqList.Add(new RequestField("valid_date", DateTime.Now.ToString("yyyyMMdd"), ReqFieldType.Int, 8, 0));
            var rs = _serviceCaller.CallService(338400, reqList, Convert.ToInt32(_sysNodeID), 6000);
            if (rs.IsError)
            {
                return new ResultInfo<List<string>>(rs.ErrorNo, rs.ErrorMsg, null);
            }

            if (rs.Data == null)
            {
                return new ResultInfo<List<string>>(-1, "数据为空", null);
            }

            var data = rs.Data.FirstOrDefault();
            if (data == null)
            {
                return new ResultInfo<List<string>>(-1, "查询结果为空", null);
            }

            if (data.ContainsKey("error_no"))
            {
                var error = data["error_info"].SafeToString();
                return new ResultInfo<List<string>>(-1, error, null);
            }

            var note = data.GetValueOrDefault("remark", string.Empty).SafeToString();
            List<string> result = new List<string>();
            result.Add(note);
            return new ResultInfo<List<string>>(0, "OK", result);
        }

        /// <summary>
        /// Fetches a settlement statement and joins the check_tab_data of every row, each followed
        /// by CR LF. SettlementType 0 uses TradingDay as both begin and end date. Other types
        /// besides 0 and 1 send no date range.
        /// </summary>
        public ResultInfo<string> GetSettlementInfo(GetSettlementInfoArg arg)
        {
            if (arg == null)
            {
                return new ResultInfo<string>(-1, "参数为空", null);
            }

            List<RequestField> reqList = new List<RequestField>();
            AddBaseRequsetField(ref reqList);
            if (arg.SettlementType == 0)
            {
                reqList.Add(new RequestField("begin_date", arg.TradingDay, ReqFieldType.Int, 8, 0));
                reqList.Add(new RequestField("end_date", arg.TradingDay, ReqFieldType.Int, 8, 0));
            }
            else if (arg.SettlementType == 1)
            {
                // For type 1, TradingDay is read as year*100+month: TradingDay / 100 gives the
                // year and % 100 the month. The range runs from the month's first day to
                // AddMonths(1).AddDays(-1), its last day, for months of any length.
                DateTime monthFirst = new DateTime(arg.TradingDay / 100, arg.TradingDay % 100, 1);
                reqList.Add(new RequestField("begin_date", monthFirst.ToString("yyyyMMdd"), ReqFieldType.Int, 8, 0));
                reqList.Add(new RequestField("end_date", monthFirst.AddMonths(1).AddDays(-1).ToString("yyyyMMdd"), ReqFieldType.Int, 8, 0));
            }

            reqList.Add(new RequestField("money_type", 0, ReqFieldType.String, 3, 0));
            reqList.Add(new RequestField("total_type", '0', ReqFieldType.Char, 1, 0));

            var rs = _serviceCaller.CallService(339851, reqList, Convert.ToInt32(_sysNodeID), 6000);
            if (rs.IsError)
            {
                return new ResultInfo<string>(rs.ErrorNo, rs.ErrorMsg, null);
            }

            var list = rs.Data;
            if (list == null)
            {
                return new ResultInfo<string>(-1, "数据为空", null);
            }

            var data = rs.Data.FirstOrDefault();
            if (data == null)
            {
                // Empty and error replies use code -5 here instead of -1.
                return new ResultInfo<string>(-5, "查询结果为空", null);
            }

            if (data.ContainsKey("error_no"))
            {
                var error = data["error_info"].SafeToString();
                return new ResultInfo<string>(-5, error, null);
            }

            var result = string.Empty;
            foreach (var item in list)
            {
                result += item.GetValueOrDefault("check_tab_data", string.Empty).SafeToString() + "\r\n";
            }

            return new ResultInfo<string>(0, "OK", result);
        }

        /// <summary>
        /// 判断是否需要确认结算
        /// </summary>
        /// <returns></returns>
        public ResultInfo<int> GetSettlementInfoConfirm()
        {
            // The answer comes only from the login reply's tabconfirm_flag; no request is made.
            if (_comfirmFlag)
            {
                return new ResultInfo<int>(0, "OK", -1);//已确认
            }

            return new ResultInfo<int>(0, "OK", 1);//未确认            
        }

        /// <summary>
        /// Confirms the settlement statement. bill_flag "0" is a failure (-1); any other value,
        /// including a missing one read as empty, counts as confirmed (0).
        /// </summary>
        public ResultInfo SettlementInfoConfirm()
        {
            List<RequestField> reqList = new List<RequestField>();
            AddBaseRequsetField(ref reqList);
            var rs = _serviceCaller.CallService(331851, reqList, Convert.ToInt32(_sysNodeID), 6000);
            if (rs.IsError)
            {
                return new ResultInfo(rs.ErrorNo, rs.ErrorMsg);
            }

            var data = rs.Data.FirstOrDefault();
            if (data == null)
            {
                return new ResultInfo(-1, "数据为空");
            }

            if (data.ContainsKey("error_no"))
            {
                var error = data["error_info"].SafeToString();
                return new ResultInfo(-1, error);
            }

            var result = data.GetValueOrDefault("bill_flag", string.Empty).SafeToString() == "0" ? -1 : 0;
            return new ResultInfo(result, result == 0 ? "OK" : "确认结算单失败");
        }

        public ResultInfo ModifyFundAccountPassword(ModifyPasswordArg arg)
        {
            return ModifyPassword(arg, 1);//资金账户
        }

        public ResultInfo ModifyUserPassword(ModifyPasswordArg arg)
        {
            return ModifyPassword(arg, 2);//柜台用户
        }

        /// <summary>
        /// Null old or new passwords are rejected first. The base fields go without the stored
        /// password, then the old password is sent explicitly, with password_type '1' for type 1
        /// and '2' for type 2. An error_no in the first row that reads as non-zero fails with
        /// error_info.
        /// </summary>
        private ResultInfo ModifyPassword(ModifyPasswordArg arg, int type)
        {
            if (arg == null)
            {
                return new ResultInfo(-1, "参数为空");
            }

            if (arg.OldPassword == null || arg.NewPassword == null)
            {
                return new ResultInfo(-1, "密码为空");
            }

            List<RequestField> reqList = new List<RequestField>();
            AddBaseRequsetFieldNoPwd(ref reqList);
            reqList.Add(new RequestField("password", arg.OldPassword, ReqFieldType.String, 15, 0));
            if (type == 1)
            {
                reqList.Add(new RequestField("password_type", Convert.ToSByte('1'), ReqFieldType.Char, 1, 0));
            }
            else if (type == 2)
            {
                reqList.Add(new RequestField("password_type", Convert.ToSByte('2'), ReqFieldType.Char, 1, 0));
            }

            reqList.Add(new RequestField("new_password", arg.NewPassword, ReqFieldType.String, 15, 0));
            var rs = _serviceCaller.CallService(331101, reqList, Convert.ToInt32(_sysNodeID), 6000);
            if (rs.IsError)
            {
                return new ResultInfo(rs.ErrorNo, rs.ErrorMsg);
            }

            if (rs.Data == null)
            {
                return new ResultInfo(-1, "数据为空");
            }

            var data = rs.Data.FirstOrDefault();
            var errorNo = data.GetValueOrDefault("error_no", string.Empty).SafeToString().ToInt(0);
            if (errorNo != 0)
            {
                var error = data.GetValueOrDefault("error_info", string.Empty).SafeToString();
                return new ResultInfo(-1, error);
            }

            return new ResultInfo(0, "OK");
        }

        /// <summary>
        /// 获取经纪商交易参数
        /// </summary>
        /// <returns></returns>
        public ResultInfo<BrokerTradingParams> QryBrokerTradingParams()
        {
            List<RequestField> reqList = new List<RequestField>();
            AddBaseRequsetField(ref reqList);
            var rs = _serviceCaller.CallService(338332, reqList, Convert.ToInt32(_sysNodeID), 6000);
            if (rs.IsError)
            {
                return new ResultInfo<BrokerTradingParams>(rs.ErrorNo, rs.ErrorMsg, null);
            }

            var data = rs.Data.FirstOrDefault();
            if (data == null)
            {
                return new ResultInfo<BrokerTradingParams>(-1, "数据为空", null);
            }

            if (data.ContainsKey("error_no"))
            {
                var error = data["error_info"].SafeToString();
                return new ResultInfo<BrokerTradingParams>(-1, error, null);
            }

            // Starts from AllButNet. A config_no "250002" row with status "0", "1" or "2" decides
            // at once (AllButNetForCZCE, AllButNet or ByFIFO) and ends the scan. A "250004" row
            // maps the same statuses, but scanning goes on, so a later row of either kind
            // overrides it. Rows with other numbers or statuses change nothing.
            var popt = ProfitAlgorithm.AllButNet;
            foreach (var di in rs.Data)
            {
                var staus = di.GetValueOrDefault("config_status", "").SafeToString();
                if (di.GetValueOrDefault("config_no", "").SafeToString() == "250002")
                {
                    if (staus == "0")
                    {
                        popt = ProfitAlgorithm.AllButNetForCZCE;
                        break;
                    }
                    else if (staus == "1")
                    {
                        popt = ProfitAlgorithm.AllButNet;
                        break;
                    }
                    else if (staus == "2")
                    {
                        popt = ProfitAlgorithm.ByFIFO;
                        break;
                    }
                }
                //郑州
                else if (di.GetValueOrDefault("config_no", "").SafeToString() == "250004")
                {
                    if (staus == "0")
                    {
                        popt = ProfitAlgorithm.AllButNetForCZCE;
                    }
                    else if (staus == "1")
                    {
                        popt = ProfitAlgorithm.AllButNet;
                    }
                    else if (staus == "2")
                    {
                        popt = ProfitAlgorithm.ByFIFO;
                    }
                }
            }

            var param = new BrokerTradingParams()
            {
                ProfitAlgorithm = popt
            };

            return new ResultInfo<BrokerTradingParams>(0, "OK", param);
        }

        /// <summary>
        /// Not supported by this adapter; it always returns -1.
        /// </summary>
        public ResultInfo<InvestorInfo> GetInvestorInfo()
        {
            return new ResultInfo<InvestorInfo>(-1, "error", null);
        }

        /// <summary>
        /// Returns LoginInfo as it stands, which is null until the first successful Login.
        /// </summary>
        public ResultInfo<TradeLoginInfo> GetTradeLoginInfo()
        {
            return new ResultInfo<TradeLoginInfo>(0, "ok", this.LoginInfo);
        }

        /// <summary>
        /// Sets _disposed first, so a disconnect reported while the caller shuts down does not
        /// start RetryLogin. It then detaches the order and trade handlers and disposes the caller.
        /// </summary>
        public void Dispose()
        {
            _disposed = true;
            _serviceCaller.OnOrderChanged -= ServiceCaller_OnOrderChanged;
            _serviceCaller.OnTradeChanged -= ServiceCaller_OnTradeChanged;
            _serviceCaller.Dispose();
        }

        public void Stop()
        {
        }

        /// <summary>
        /// Appends the seven session fields that post-login requests start with, in the numbered
        /// order. A null list is replaced by a new one through ref. The token, branch and client ID
        /// are null until Login has run.
        /// </summary>
        protected void AddBaseRequsetFieldNoPwd(ref List<RequestField> reqList)
        {
            if (reqList == null)
            {
                reqList = new List<RequestField>();
            }
            reqList.Add(new RequestField("user_token", _userToken, ReqFieldType.String, 512, 0));//1
            reqList.Add(new RequestField("op_branch_no", 0, ReqFieldType.Int, 5, 0));//2
            reqList.Add(new RequestField("op_entrust_way", System.Convert.ToSByte(_entrustWay), ReqFieldType.Char, 1, 0));//3
            reqList.Add(new RequestField("op_station", _serviceCaller.Station, ReqFieldType.String, 255, 0));//4
            reqList.Add(new RequestField("branch_no", _branchNo, ReqFieldType.Int, 5, 0));//5
            reqList.Add(new RequestField("client_id", _clientID, ReqFieldType.String, 18, 0));//6
            reqList.Add(new RequestField("fund_account", AdapterCfg.BrokerAccount, ReqFieldType.String, 18, 0));//7
        }

        /// <summary>
        /// The same seven fields plus the account password as the eighth. Most requests use this
        /// form; LogLogin and ModifyPassword use the one without the password.
        /// </summary>
        protected void AddBaseRequsetField(ref List<RequestField> reqList)
        {
            AddBaseRequsetFieldNoPwd(ref reqList);
            reqList.Add(new RequestField("password", AdapterCfg.Password, ReqFieldType.String, 15, 0));//8
        }

        /// <summary>
        /// Writes each message to the trade log with an "HS:" prefix.
        /// </summary>
        private void LogInfo(string msg)
        {
            LogHelper.Trade.LogInfo("HS:" + msg);
        }

        /// <summary>
        /// Lock-protected lookup in ContractDict, used when building positions. It returns false
        /// for any symbol the contract load has not stored.
        /// </summary>
        private bool TryGetContract(string symbol, out ContractInfo contract)
        {
            lock (_contractLock)
            {
                return ContractDict.TryGetValue(symbol, out contract);
            }
        }
        #endregion  

        #region 期权交易

        /// <summary>
        /// 执行通知变化
        /// </summary>
        public event Action<ExecOrderInfo> OnExecOrderChanged;

        /// <summary>
        /// 发送行权请求
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public ResultInfo<string> SendExecOrder(SendExecOrderArg arg)
        {
            // Submits an exercise request (apply_flag '1') or an abandon request ('0') for
            // arg.Quantity, with auto_drop_flag taken from AutoClose. It returns the counter's
            // exercise_no as the ID. As in SendOrder, an offset that maps to '0' is rejected
            // before sending.
            if (arg == null)
            {
                return new ResultInfo<string>(-1, "参数为空", null);
            }

            List<RequestField> reqList = new List<RequestField>();
            AddBaseRequsetField(ref reqList);
            reqList.Add(new RequestField("futures_account", " ", ReqFieldType.String, 12, 0));//期货账号
            reqList.Add(new RequestField("futu_code", arg.Symbol, ReqFieldType.String, 30, 0));//合约代码
            reqList.Add(new RequestField("apply_flag", System.Convert.ToSByte(arg.ActionType == ActionType.Abandon ? '0' : '1'), ReqFieldType.Char, 1, 0));//申请标志：0弃权，1行权
            reqList.Add(new RequestField("apply_amount", arg.Quantity, ReqFieldType.Int, 10, 0));//申请数量
            reqList.Add(new RequestField("auto_drop_flag", System.Convert.ToSByte(arg.AutoClose ? '1' : '0'), ReqFieldType.Char, 1, 0));//自动平仓标志：1是，0：否
            var offset = HSConvert.ToOffset(arg.Offset);
            if (offset == '0')
            {
                return new ResultInfo<string>(-1, "不支持的开平仓类型", null);
            }
            reqList.Add(new RequestField("futu_exch_type", HSConvert.ToExchage(arg.Exchange), ReqFieldType.String, 4, 0));//交易所类型
            reqList.Add(new RequestField("hedge_type", HSConvert.ToHedgeFlag(arg.HedgeFlag), ReqFieldType.Char, 1, 0));//套保标志
            reqList.Add(new RequestField("futures_direction", System.Convert.ToSByte(offset), ReqFieldType.Char, 1, 0));//开平仓标志
            reqList.Add(new RequestField("entrust_occasion", " ", ReqFieldType.String, 32, 0));//委托场合
            reqList.Add(new RequestField("entrust_reference", " ", ReqFieldType.String, 32, 0));//委托引用

            var rs = _serviceCaller.CallService(338205, reqList, System.Convert.ToInt32(_sysNodeID), 6000);//呼叫业务
            if (rs.IsError)
            {
                return new ResultInfo<string>(rs.ErrorNo, rs.ErrorMsg, null);
            }
            var list = rs.Data;
            var data = list?.FirstOrDefault();
            if (data == null)
            {
                return new ResultInfo<string>(-1, "数据为空", null);
            }
            if (data.ContainsKey("error_no"))
            {
                var error = data["error_info"].SafeToString();
                return new ResultInfo<string>(-1, error, null);
            }
            string orderID = data.GetValueOrDefault("exercise_no", string.Empty).SafeToString();
            return new ResultInfo<string>(0, "OK", orderID);
        }

        /// <summary>
        /// 撤销行权请求
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public ResultInfo CancelExecOrder(CancelExecOrderArg arg)
        {
            // Cancels an exercise request by exercise_no, sending empty session_no and confirm_id.
            // Empty and error replies come back as ResultInfo<string> with null data, returned
            // through the ResultInfo signature.
            if (arg == null)
            {
                return new ResultInfo(-1, "参数为空");
            }

            List<RequestField> reqList = new List<RequestField>();
            AddBaseRequsetField(ref reqList);
            reqList.Add(new RequestField("exercise_no", arg.OrderID, ReqFieldType.String, 12, 0));//行权号
            reqList.Add(new RequestField("entrust_occasion", " ", ReqFieldType.String, 32, 0));//委托场合
            reqList.Add(new RequestField("entrust_reference", " ", ReqFieldType.String, 32, 0));//委托引用
            reqList.Add(new RequestField("session_no", "", ReqFieldType.String, 4, 0));//会话编号：可以为空
            reqList.Add(new RequestField("futu_exch_type", HSConvert.ToExchage(arg.Exchange), ReqFieldType.String, 4, 0));//交易所类型
            reqList.Add(new RequestField("confirm_id", "", ReqFieldType.String, 4, 0));//确认编号：可以为空

            var rs = _serviceCaller.CallService(338206, reqList, System.Convert.ToInt32(_sysNodeID), 6000);
            if (rs.IsError)
            {
                return new ResultInfo(rs.ErrorNo, rs.ErrorMsg);
            }

            var list = rs.Data;
            var data = list?.FirstOrDefault();
            if (data == null)
            {
                return new ResultInfo<string>(-1, "数据为空", null);
            }
            if (data.ContainsKey("error_no"))
            {
                var error = data["error_info"].SafeToString();
                return new ResultInfo<string>(-1, error, null);
            }
            return new ResultInfo(0, "OK");
        }

        /// <summary>
        /// 查询执行通知信息
        /// </summary>
        /// <returns></returns>
        public ResultInfo<List<ExecOrderInfo>> GetExecOrder()
        {
            // Lists exercise requests with request_num 500. Rows for which
            // HSConvert.BuildExecOrder returns null are left out, so the list can be shorter than
            // the reply.
            List<RequestField> reqList = new List<RequestField>();
            AddBaseRequsetField(ref reqList);
            reqList.Add(new RequestField("request_num", 500, ReqFieldType.Int, 10, 0));//请求条数

            var rs = _serviceCaller.CallService(338328, reqList, System.Convert.ToInt32(_sysNodeID), 6000);//呼叫业务
            if (rs.IsError)
            {
                return new ResultInfo<List<ExecOrderInfo>>(rs.ErrorNo, rs.ErrorMsg, null);
            }
            var list = rs.Data;
            if (list == null)
            {
                return new ResultInfo<List<ExecOrderInfo>>(-1, "数据为空", null);
            }

            List<ExecOrderInfo> results = new List<ExecOrderInfo>();
            var data = rs.Data.FirstOrDefault();
            if (data == null)
            {
                return new ResultInfo<List<ExecOrderInfo>>(0, "OK", results);
            }

            if (data.ContainsKey("error_no"))
            {
                var error = data["error_info"].SafeToString();
                return new ResultInfo<List<ExecOrderInfo>>(-1, error, null);
            }

            foreach (var d in list)
            {
                var order = HSConvert.BuildExecOrder(d);
                if (order != null)
                {
                    results.Add(order);
                }
            }
            return new ResultInfo<List<ExecOrderInfo>>(0, "OK", results);
        }

        /// <summary>
        /// 查询期权费用
        /// </summary>
        /// <returns></returns>
        public ResultInfo<List<OptionTradeCost>> GetOptionTradeCost(GetOptionTradeCostArg arg)
        {
            // Not supported; it always returns -1 with its message.
            return new ResultInfo<List<OptionTradeCost>>(-1, "UFX暂不支持查询期权费用", null);
        }

        /// <summary>
        /// 发送询价
        /// </summary>
        /// <param name="symbol"></param>
        /// <returns></returns>
        public ResultInfo SendForQuote(SymbolInfo symbol)
        {
            // Sends a quote request for one contract; a null request or an empty symbol is
            // rejected before sending.
            if (symbol == null || string.IsNullOrEmpty(symbol.Symbol))
            {
                return new ResultInfo(-1, "询价合约为空");
            }

            List<RequestField> reqList = new List<RequestField>();
            AddBaseRequsetField(ref reqList);
            reqList.Add(new RequestField("password_type", "2", ReqFieldType.String, 255, 4));//2交易密码
            reqList.Add(new RequestField("futu_code", symbol.Symbol, ReqFieldType.String, 30, 0));//合约代码
            reqList.Add(new RequestField("futu_exch_type", HSConvert.ToExchage(symbol.Exchange), ReqFieldType.String, 4, 0));//交易所类型

            var rs = _serviceCaller.CallService(338218, reqList, System.Convert.ToInt32(_sysNodeID), 6000);//呼叫业务
            if (rs.IsError)
            {
                return new ResultInfo(rs.ErrorNo, rs.ErrorMsg);
            }
            var list = rs.Data;
            var data = list?.FirstOrDefault();
            if (data == null)
            {
                return new ResultInfo<string>(-1, "数据为空", null);
            }
            if (data.ContainsKey("error_no"))
            {
                var error = data["error_info"].SafeToString();
                // Before returning the error, it is also raised through OnError as ForQuote.
                OnError?.Invoke(TradeErrorType.ForQuote, error);
                return new ResultInfo<string>(-1, error, null);
            }

            return new ResultInfo(0, "OK");
        }

        /// <summary>
        /// 查询询价
        /// </summary>
        /// <returns></returns>
        public ResultInfo<List<ForQuoteInfo>> GetForQuote()
        {
            // Lists quote requests with request_num 500, built by HSConvert.BuildForQuote; rows it
            // returns null for are skipped.
            List<RequestField> reqList = new List<RequestField>();
            AddBaseRequsetField(ref reqList);
            reqList.Add(new RequestField("password_type", "2", ReqFieldType.String, 255, 4));//2交易密码
            reqList.Add(new RequestField("request_num", 500, ReqFieldType.Int, 10, 0));//请求条数

            var rs = _serviceCaller.CallService(338311, reqList, System.Convert.ToInt32(_sysNodeID), 6000);//呼叫业务
            if (rs.IsError)
            {
                return new ResultInfo<List<ForQuoteInfo>>(rs.ErrorNo, rs.ErrorMsg, null);
            }

            var list = rs.Data;
            if (list == null)
            {
                return new ResultInfo<List<ForQuoteInfo>>(-1, "数据为空", null);
            }

            List<ForQuoteInfo> results = new List<ForQuoteInfo>();
            var data = rs.Data.FirstOrDefault();
            if (data == null)
            {
                return new ResultInfo<List<ForQuoteInfo>>(0, "OK", results);
            }

            if (data.ContainsKey("error_no"))
            {
                var error = data["error_info"].SafeToString();
                return new ResultInfo<List<ForQuoteInfo>>(-1, error, null);
            }

            foreach (var d in list)
            {
                var order = HSConvert.BuildForQuote(d);
                if (order != null)
                {
                    results.Add(order);
                }
            }
            return new ResultInfo<List<ForQuoteInfo>>(0, "OK", results);
        }
        #endregion  
    }
}
