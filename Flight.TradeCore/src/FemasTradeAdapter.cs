/*
 * Adapts the Femas library's FemasTrader to the program's ITradeAdapter family. Request methods
 * fill a Femas request field from TradeAdapterCfg, send it with a fresh request ID from
 * Interlocked.Increment, and block in ResponseWaitFor.WaitFor. They wait until a Trader_* callback
 * posts a result under the same ID string, either whole through AddWhole or record by record
 * through StepAdd and ComplateStepAdd. Most queries pass through WaitForReqQry, which holds
 * objLock and spaces calls at least _qryInterval milliseconds apart. Init must succeed before
 * trading: it wires every callback, connects, and waits for the login thread to post under
 * reqLoginID. Push callbacks raise the public events and update the contract, commission, exec
 * order and position detail caches.
 */
using Femas;
using Flight.Base;
using ResponseWaitFor = Flight.TradeCore.Ctp.ResponseWaitFor;
using Privotec.Util;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Flight.TradeCore
{
    /// <summary>
    /// 飞马适配器
    /// </summary>
    public class FemasTradeAdapter : ITradeAdapter, IDisposable, ITradeCache, IContractCommision, IOptTradeAdapter
    {
        /// <summary>
        /// Static, so every adapter instance in the process shares it. Init takes it around
        /// FemasTrader construction and around GetSysInfo, so those two steps run one at a time
        /// across all adapters.
        /// </summary>
        private static readonly object lockTrader = new object();
        /// <summary>
        /// Null until Init or Connect creates it, and set back to null by Dispose. Most request
        /// methods check it first and return error 1 with a please-log-in-again message when it is
        /// null.
        /// </summary>
        private FemasTrader trader;
        /// <summary>
        /// WaitFor key shared by Init and the login thread. Init waits on reqLoginID.ToString(),
        /// and ProcessLogin and ProcessLoginResult post the auth or login outcome there.
        /// int.MaxValue keeps this key apart from the IDs handed out by Interlocked.Increment on
        /// requestID, which start at 1.
        /// </summary>
        int reqLoginID = int.MaxValue;
        /// <summary>
        /// 是否已Disposed
        /// </summary>
        private bool isDisposed;
        /// <summary>
        /// 会话参数
        /// </summary>
        private TradeAdapterCfg adapterCfg;
        /// <summary>
        /// 标识
        /// </summary>
        private int requestID = 0;
        /// <summary>
        /// 前置编号
        /// </summary>
        private int frontID = 0;
        /// <summary>
        /// 会话编号
        /// </summary>
        private int sessionID = 0;

        /// <summary>
        /// Position detail records sorted by open date and then by trade ID. GetPositionDetail()
        /// loads them and AddPositionDetail appends each pushed opening trade. The field stays null
        /// until the first successful load, and the arbitrage conversions read it without
        /// reloading.
        /// </summary>
        private List<UstpFtdcRspQryInvestorPositionDetailField> _investorPositionDetailsTimeFirst;
        /// <summary>
        /// True in Connect's connect-only mode. In that mode Trader_FrontConnected stops after
        /// raising OnConnected, so no login starts. Init sets it to false before calling
        /// trader.Init.
        /// </summary>
        private bool onlyConnect;
        /// <summary>
        /// Set while the trader was created by Connect() with only the connect events wired.
        /// </summary>
        private bool probeTrader;
        /// <summary>
        /// Cleared on every trade front disconnect and set by the first FrontConnected callback
        /// that follows. A repeated connect callback therefore cannot start a second login thread.
        /// </summary>
        private bool isConnected;
        /// <summary>
        /// Counts trade front disconnects that happen outside after-hours, over the whole life of
        /// the adapter; nothing in this class resets it. Once it passes 100, the adapter disposes
        /// itself and raises ExitLogin.
        /// </summary>
        private int disConnectCount;
        /// <summary>
        /// Set only at the end of a successful Init. Once it is true, a failed auth or login in the
        /// login thread is treated as a failed reconnect and raises OnError with ExitLogin.
        /// </summary>
        private bool hasLogined;
        /// <summary>
        /// Counts the -2 send results seen by ReqError. From the fifth one on, every further -2
        /// raises ExitLogin. Trader_FrontConnected resets it to 0 when the trade front connects
        /// again.
        /// </summary>
        private int unhandledErrorCount;
        /// <summary>
        /// Wait limit in milliseconds for authentication, login, bank transfers, bank balance,
        /// transfer serials and the signed bank queries.
        /// </summary>
        private const int BANK_FUTURES_TIMEOUT = 8000;
        /// <summary>
        /// Handshake counter for the two login responses: the trade front's
        /// (Trader_UserLoginResponse) and the query front's (Trader_OnRspQueryUserLogin). Init
        /// resets it to 0. The first response moves it to 1, and only the second response posts OK
        /// and moves it to 2. _loginLock keeps the two callbacks from both reading 1.
        /// </summary>
        private int _frontConnectCount;
        private object _loginLock = new object();

        /// <summary>
        /// Client trading codes keyed by exchange ID string followed by the hedge flag name, filled
        /// during Init by Trader_OnRspQryTradingCode. SendOrder and SendForQuote read it; a missing
        /// key leaves their ClientID null.
        /// </summary>
        private Dictionary<string, string> exchangeTradeNoDict = new Dictionary<string, string>();
        /// <summary>
        /// Source of the order reference part of UserOrderLocalID. It is pre-incremented, so the
        /// first order uses 2. SendOrder increments it inside orderLock together with the insert
        /// call.
        /// </summary>
        private int orderRef = 1;
        /// <summary>
        /// Session IDs of every successful login made by this adapter; nothing clears it. An order
        /// whose SessionID is in this list is marked LocalOwn, and any other order OutSide, in both
        /// query results and pushed updates.
        /// </summary>
        private List<int> _historySessions = new List<int>();
        /// <summary>
        /// 客户端单号和母单号映射-套利
        /// </summary>
        private Dictionary<string, string> _parentOrderDict = new Dictionary<string, string>();

        public TradeAdapterCfg AdapterCfg { get => adapterCfg; set => adapterCfg = value; }
        /// <summary>
        /// Replaced on each successful trade front login response. It holds the session ID, the
        /// login time and, when it parses as yyyyMMdd, the trading day.
        /// </summary>
        public TradeLoginInfo LoginInfo { get; set; }

        public event Action<OrderInfo> OnOrderChanged;
        public event Action<TransactionInfo> OnTransactionChanged;
        public event Action<TradeErrorType, string> OnError;
        public event Action<bool> HasInited;
        public event Action OnBankBrokerChanged;
        public event Action<string> OnConnected;
        public event Action<string> OnDisConnected;
        public event Action<TradeMsg> Notify;

        /// <summary>
        /// Meeting point between the blocking request methods and the callbacks, keyed by request
        /// ID string. Dispose(true) clears it.
        /// </summary>
        private readonly ResponseWaitFor waitFor = new ResponseWaitFor();
        /// <summary>
        /// Held by WaitForReqQry for the pacing wait and for the whole request round trip, so paced
        /// queries run one at a time. It also guards ContractDict updates in ReqInstrumentInfo and
        /// the teardown in Dispose.
        /// </summary>
        private readonly object objLock = new object();
        private readonly object commisionLock = new object();
        private readonly object marginLock = new object();
        /// <summary>
        /// Serializes local ID creation and ReqOrderInsert in SendOrder, so each order's ++orderRef
        /// and its insert call happen as one step.
        /// </summary>
        private readonly object orderLock = new object();
        /// <summary>
        /// 查询接口时间
        /// </summary>
        private DateTime ReqQryTime = DateTime.MinValue;
        /// <summary>
        /// 正在等待响应的请求
        /// </summary>
        private ConcurrentDictionary<int, int> waitingRequests = new ConcurrentDictionary<int, int>();
        /// <summary>
        /// Minimum gap in milliseconds between paced queries. ReqError raises it to 1000 on the
        /// flow-control result -3, and nothing in this class lowers it again.
        /// </summary>
        private int _qryInterval = 200;
        /// <summary>
        /// Contract cache keyed by symbol. ReqInstrumentInfo fills it with add-if-missing, so an
        /// existing entry is never replaced. Other methods use it to fill in missing exchanges, lot
        /// sizes and product classes, and to accept combination symbols.
        /// </summary>
        public Dictionary<string, ContractInfo> ContractDict { get; set; } = new Dictionary<string, ContractInfo>();
        /// <summary>
        /// When true, Init loads every contract in the background and reports the outcome through
        /// HasInited.
        /// </summary>
        public bool IsInitContractInfos { get; set; } = true;
        /// <summary>
        /// Commission cache keyed by symbol and filled by GetContractCommision. A request with a
        /// blank symbol returns everything in this cache without sending a query.
        /// </summary>
        public ConcurrentDictionary<string, ContractCommision> CommisionDict { get; set; } = new ConcurrentDictionary<string, ContractCommision>();
        /// <summary>
        /// Maps bank ID to bank name. Trader_OnRspQueryContractBank fills it, and GetContractBanks
        /// and the transfer serial callback read it to set BankName.
        /// </summary>
        private Dictionary<string, string> bankDict = new Dictionary<string, string>();

        /// <summary>
        /// Runs a query under objLock after WaitForReqQry() has spaced it from the previous one,
        /// and stamps ReqQryTime just before the call. The lock stays held while callFunc waits for
        /// its response, so one slow query delays every other paced query.
        /// </summary>
        private T WaitForReqQry<T>(Func<T> callFunc)
        {
            lock (objLock)
            {
                WaitForReqQry();
                ReqQryTime = DateTime.Now;
                return callFunc();
            }
        }

        /// <summary>
        /// One-argument form of the overload above, with the same pacing and locking.
        /// </summary>
        private T2 WaitForReqQry<T1, T2>(Func<T1, T2> callFunc, T1 arg)
        {
            lock (objLock)
            {
                WaitForReqQry();
                ReqQryTime = DateTime.Now;
                return callFunc(arg);
            }
        }

        /// <summary>
        /// Sleeps until more than _qryInterval ms have passed since ReqQryTime, checking at most 8
        /// times. With the default 200 ms and a last query 50 ms ago, it sleeps 150 ms, finds the
        /// gap above 200 ms and returns. If the 8 checks run out first, it returns anyway.
        /// </summary>
        private void WaitForReqQry()
        {
            for (int i = 0; i < 8; i++)
            {
                double elapsed = (DateTime.Now - ReqQryTime).TotalMilliseconds;
                if (elapsed > _qryInterval)
                    return;
                // Sleeps for the rest of the interval, at least 1 ms. A gap exactly equal to the
                // interval therefore still sleeps instead of looping with zero-length sleeps.
                Thread.Sleep(Math.Max(_qryInterval - (int)elapsed, 1));
            }
        }

        /// <summary>
        /// 终结函数
        /// </summary>
        ~FemasTradeAdapter()
        {
            // Finalizer path. It passes false, so waitFor and ContractDict are left alone, but the
            // certificate close and trader disposal still run.
            Dispose(false);
        }
        /// <summary>
        /// Builds a per-account folder path relative to the working directory, creates it if
        /// absent, and hands it to the FemasTrader constructor.
        /// </summary>
        private string CreatePath()
        {
            string flowPath = $"flow\\{adapterCfg.BrokerAccount}\\";
            if (!Directory.Exists(flowPath))
                Directory.CreateDirectory(flowPath);
            return flowPath;
        }
        /// <summary>
        /// Validates the config, builds and wires a trader if none exists, starts it, and blocks up
        /// to 10 s for the login thread to post under reqLoginID. After a good login it queries
        /// trading codes and system info, then starts background loads of contracts and position
        /// details. A -2 wait result is reported as -100, a login timeout.
        /// </summary>
        public ResultInfo Init()
        {
            // Reset before starting so that this run's two login responses count from zero in the
            // _frontConnectCount handshake.
            _frontConnectCount = 0;
            if (adapterCfg == null)
                return new ResultInfo(-1, "交易配置未初始化");
            if (string.IsNullOrWhiteSpace(adapterCfg.Address))
                return new ResultInfo(-1, "交易连接地址为空");
            if (string.IsNullOrWhiteSpace(adapterCfg.BrokerAccount) || string.IsNullOrWhiteSpace(adapterCfg.Password))
                return new ResultInfo(-1, "交易账户或密码为空");

            if (this.trader != null && probeTrader)
            {
                // A trader created by Connect() has only the connect events wired, so it is
                // replaced by a fully wired one.
                this.trader.OnFrontConnected -= this.Trader_FrontConnected;
                this.trader.OnFrontDisconnected -= this.Trader_FrontDisconnected;
                this.trader.Dispose();
                this.trader = null;
                probeTrader = false;
            }
            // A fully wired trader left by an earlier Init is reused as is and only restarted. A
            // new trader gets its topic subscriptions, callbacks and both front addresses, all set
            // before trader.Init below.
            if (this.trader == null)
            {
                lock (FemasTradeAdapter.lockTrader)
                {
                    this.trader = new FemasTrader(this.CreatePath());
                }

                this.trader.SubscribePrivateTopic(EnumResumeType.Quick);
                this.trader.SubscribePublicTopic(EnumResumeType.Restart);
                this.trader.OnFrontConnected += this.Trader_FrontConnected;
                this.trader.OnQryFrontConnected += this.Trader_QryFrontConnected;
                this.trader.OnFrontDisconnected += this.Trader_FrontDisconnected;
                this.trader.OnQryFrontDisconnected += this.Trader_QryFrontDisconnected;
                this.trader.OnRspError += this.Trader_OnRspError;
                this.trader.OnRspDSUserCertification += this.Trader_AuthenticateResponse;
                this.trader.OnRspUserLogin += this.Trader_UserLoginResponse;
                this.trader.OnRspQueryUserLogin += this.Trader_OnRspQueryUserLogin;
                this.trader.OnRspQryUserInvestor += this.Trader_OnRspQryInvestor;
                this.trader.OnRtnMsgNotify += this.Trader_OnRspQryNoticeInfo;
                this.trader.OnRspQryTradingCode += this.Trader_OnRspQryTradingCode;
                this.trader.OnRspQrySettlementInfoConfirm += this.Trader_OnRspQrySettlementInfoConfirm;
                this.trader.OnRspQuerySettlementInfo += this.Trader_OnRspQrySettlementInfo;
                this.trader.OnRspSettlementInfoConfirm += this.Trader_OnRspSettlementInfoConfirm;
                this.trader.OnRspQryInvestorAccount += this.Trader_OnRspQryInvestorAccount;
                this.trader.OnRspQryInvestorPosition += this.Trader_OnRspQryInvestorPosition;
                this.trader.OnRspQryInvestorPositionDetail += this.Trader_OnRspQryInvestorPositionDetail;
                this.trader.OnRspQryInvestorPositionCombDetail += this.Trader_OnRspQryInvestorPositionCombineDetail;
                this.trader.OnRspQryOrder += this.Trader_OnRspQryOrder;
                this.trader.OnRspQryTrade += this.Trader_OnRspQryTrade;
                this.trader.OnRspQryInstrument += this.Trader_OnRspQryInstrument;
                this.trader.OnRspQryInvestorMargin += this.Trader_OnRspQryInvestorMargin;
                this.trader.OnRspQryInvestorFee += this.Trader_OnRspQryInvestorFee;
                this.trader.OnRspOrderInsert += this.Trader_OnRspOrderInsert;
                this.trader.OnRspOrderAction += this.Trader_OnRspOrderAction;
                this.trader.OnRtnOrder += this.Trader_OnRtnOrder;
                this.trader.OnRtnTrade += this.Trader_OnRtnTrade;
                this.trader.OnRspUserPasswordUpdate += this.Trader_OnRspUserPasswordUpdate;
                this.trader.OnRspTradingAccountPasswordUpdate += this.Trader_OnRspTradingAccountPasswordUpdate;
                this.trader.OnRspQueryTransferSeriaOffset += this.Trader_OnRspQueryTransferSeriaOffset;
                this.trader.OnRspQueryContractBank += this.Trader_OnRspQueryContractBank;
                this.trader.OnRspQueryAccountRegister += this.Trader_OnRspQueryAccountRegister;
                this.trader.OnRspQueryBankAccountMoneyByFuture += this.Trader_OnRspQryQueryBankAccountMoneyByFuture;
                this.trader.OnRtnQueryBankBalanceByFuture += this.Trader_OnRtnNotifyQueryAccountField;
                this.trader.OnRspFromBankToFutureByFuture += this.Trader_OnRspQryFromBankToFutureByFuture;
                this.trader.OnRspFromFutureToBankByFuture += this.Trader_OnRspQryFromFutureToBankByFuture;
                this.trader.OnRtnFromBankToFutureByFuture += this.Trader_OnRtnFromBankToFutureByFuture;
                this.trader.OnRtnFromFutureToBankByFuture += this.Trader_OnRtnFromFutureToBankByFuture;
                this.trader.OnRtnFromBankToFutureByBank += this.Trader_OnRtnFromBankToFutureByBank;
                this.trader.OnRtnFromFutureToBankByBank += this.Trader_OnRtnFromFutureToBankByBank;
                this.trader.OnRspCFMMCTradingAccountKey += this.Trader_OnRspQueryCFMMCTradingAccountToken;
                // Adds the option and exercise callbacks. It has to come after the trader is
                // created because RegisterOption uses this.trader directly.
                RegisterOption();
                this.trader.RegisterFront(this.adapterCfg.Address);
                this.trader.RegisterQryFront(this.adapterCfg.QryAddress);
            }
            // Cleared so that Trader_FrontConnected goes on to start the login thread instead of
            // stopping after OnConnected.
            onlyConnect = false;
            this.trader.Init();

            // Waits until ProcessLogin or ProcessLoginResult posts under reqLoginID. A -2 result
            // is treated as a timeout below, and any other error is passed on with its own number
            // and message.
            ResultInfo result = this.waitFor.WaitFor<object>(reqLoginID.ToString(), 10000, "Init", false);
            if (result.ErrorNo == -2)
                return new ResultInfo(-100, "连接登录超时,请选择其他线路");
            else if (result.IsError)
                return new ResultInfo(result.ErrorNo, result.ErrorMsg);
            LogHelper.Trade.LogInfo("begin QryBrokerTradingParams");
            // QryBrokerTradingParams answers locally with a fixed ProfitAlgorithm, which is copied
            // into the config when its ErrorNo is 0.
            var brokerTradingResult=QryBrokerTradingParams();
            if(brokerTradingResult.ErrorNo==0)
            {
                adapterCfg.ProfitAlgorithm = brokerTradingResult.Data.ProfitAlgorithm;
            }
            LogHelper.Trade.LogInfo("end QryBrokerTradingParams");
            // Fills exchangeTradeNoDict, which SendOrder uses for ClientID. The result is ignored;
            // if the query fails, the dictionary stays empty and orders go out with a null
            // ClientID.
            ReqQryUserTradeNo();
            lock (FemasTradeAdapter.lockTrader)
            {
                // Runs under the static lockTrader, like trader construction, so no two adapters
                // read system info at the same time.
                GetSystemInfo();
            }
            if (IsInitContractInfos)
            {
                // Contract loading can wait up to 20 s in ReqInstrumentInfo, so it runs on a task.
                // HasInited receives true only when the load returns ErrorNo 0, and a failed load
                // also raises a ClientUpdate error.
                Task.Run(() =>
                {
                    var res = this.GetContractInfo(new GetContractArg() { ProductClass =ProductClass.All});

                    this.HasInited?.Invoke(res.ErrorNo == 0);
                    if (res.IsError)
                    {
                        OnError?.Invoke(TradeErrorType.ClientUpdate, $"该交易地址网络较慢，\r\n请选择其他通道");
                    }
                });
            }
            // Fills _investorPositionDetailsTimeFirst in the background, so the arbitrage position
            // methods have detail records to match their legs against.
            Task.Run(() =>
            {
                LogHelper.Trade.LogInfo("Femas:begin GetPositionDetail");
                GetPositionDetail();
                LogHelper.Trade.LogInfo("Femas:end GetPositionDetail");
            });
            // Set only here. A failed auth or login before the first successful Init therefore
            // only fails Init and does not raise ExitLogin.
            hasLogined = true;
            return new ResultInfo(0, "登录成功");
        }
        /// <summary>
        /// Connect-only probe. It creates a trader with just the trade front and the connect and
        /// disconnect callbacks, then starts it with onlyConnect set, so FrontConnected raises
        /// OnConnected without logging in. A later Init replaces this trader with a fully wired
        /// one.
        /// </summary>
        public void Connect() 
        {
            if (adapterCfg == null)
                return ;
            if (string.IsNullOrWhiteSpace(adapterCfg.Address))
                return ;
            LogInfo($"femas Connect...{this.adapterCfg.Address} {this.adapterCfg.BrokerAccount}");
            if (this.trader == null)
            {
                this.trader = new FemasTrader(this.CreatePath());

                this.trader.OnFrontConnected += this.Trader_FrontConnected;
                this.trader.OnFrontDisconnected += this.Trader_FrontDisconnected;
                this.trader.RegisterFront(this.adapterCfg.Address);
                // Marks this trader for replacement in Init, because it lacks every other
                // callback.
                probeTrader = true;
            }
            onlyConnect = true;
            this.trader.Init();
        }
        /// <summary>
        /// The reason code is turned into text for the log only. After hours, the adapter disposes
        /// itself and raises ExitLogin. Otherwise each disconnect counts toward the limit of 100,
        /// and below that limit OnDisConnected is raised with the trade front address.
        /// </summary>
        private void Trader_FrontDisconnected(int reasonCode)
        {
            // Cleared so that the next FrontConnected callback starts a fresh login.
            isConnected = false;
            string reason = string.Empty;
            switch (reasonCode)
            {
                case ReasonCode.REASON_NETWORKREAD:
                    reason = "网络读失败";
                    break;
                case ReasonCode.REASON_NETWORKWRITE:
                    reason = "网络写失败";
                    break;
                case ReasonCode.REASON_HEARTBEATTIMEOUT:
                    reason = "读心跳超时";
                    break;
                case ReasonCode.REASON_SENDHEARTBEATFAILED:
                    reason = "发送心跳失败";
                    break;
                case ReasonCode.REASON_RECVERRORPACKAGE:
                    reason = "收到错误报文";
                    break;
                default:
                    break;
            }
            LogInfo($"femas Trader_FrontDisconnected...{this.adapterCfg.Address} {this.adapterCfg.BrokerAccount} {reason}");
            if (TradeTime.AfterHours())
            {
                DisConnectExit("休市期间不支持重连，请断开重新连接");
            }
            else
            {
                disConnectCount++;
                if (disConnectCount > 100)
                {
                    DisConnectExit("网络异常，交易已断开");
                }
                else
                {
                    OnDisConnected?.Invoke(this.adapterCfg.Address);
                }
            }
        }

        /// <summary>
        /// Query front disconnect. It is only logged; it changes no state and raises no event.
        /// </summary>
        private void Trader_QryFrontDisconnected(int reasonCode)
        {
            string reason = string.Empty;
            switch (reasonCode)
            {
                case ReasonCode.REASON_NETWORKREAD:
                    reason = "网络读失败";
                    break;
                case ReasonCode.REASON_NETWORKWRITE:
                    reason = "网络写失败";
                    break;
                case ReasonCode.REASON_HEARTBEATTIMEOUT:
                    reason = "读心跳超时";
                    break;
                case ReasonCode.REASON_SENDHEARTBEATFAILED:
                    reason = "发送心跳失败";
                    break;
                case ReasonCode.REASON_RECVERRORPACKAGE:
                    reason = "收到错误报文";
                    break;
                default:
                    break;
            }
            LogInfo($"femas Trader_QryFrontDisconnected...{this.adapterCfg.Address} {this.adapterCfg.BrokerAccount} {reason}");
        }

        /// <summary>
        /// 退出登录，突出当前登录
        /// </summary>
        /// <param name="msg"></param>
        private void DisConnectExit(string msg)
        {
            // Dispose runs on a task because it can sleep 3 s while requests are pending. OnError
            // is raised without waiting for it.
            Task.Run(() =>
            {
                this.Dispose();
            });
            OnError?.Invoke(TradeErrorType.ExitLogin, msg);
        }
        /// <summary>
        /// OnConnected is raised on every connect, including in probe mode. For a full Init, only
        /// the first connect after a disconnect goes on: it resets the -2 counter and starts
        /// ProcessLogin on a new highest-priority thread. ProcessLogin blocks in WaitFor until its
        /// responses arrive.
        /// </summary>
        private void Trader_FrontConnected()
        {
            LogInfo($"femas FrontConnected...{this.adapterCfg.Address} {this.adapterCfg.BrokerAccount}");
            this.OnConnected?.Invoke(this.adapterCfg.Address);
            if (onlyConnect)
                return;
            if (isConnected)
                return;
            isConnected = true;
            unhandledErrorCount = 0;
            new Thread(() =>
            {
                ProcessLogin();
            })
            { Priority = ThreadPriority.Highest }.Start();
        }

        /// <summary>
        /// Query front connect; it is only logged.
        /// </summary>
        private void Trader_QryFrontConnected()
        {
            LogInfo($"femas Trader_QryFrontConnected...{this.adapterCfg.Address} {this.adapterCfg.BrokerAccount}");
        }

        /// <summary>
        /// Authenticates, then logs in, and posts the outcome under reqLoginID so that Init's wait
        /// ends. An auth failure is posted unchanged and login is skipped. After a successful Init,
        /// such a failure is a failed reconnect and also raises ExitLogin.
        /// </summary>
        private void ProcessLogin()
        {
            ResultInfo result = this.ReqAuth();
            if (result.IsError)
            {
                this.waitFor.AddWhole<object>(reqLoginID.ToString(), result.ErrorNo, result.ErrorMsg, null);
                if (hasLogined)
                {
                    LogHelper.Trade.LogError("Femas reConnected auth failed:" + result.ErrorMsg);
                    OnError?.Invoke(TradeErrorType.ExitLogin, $"断线重连后认证失败，请重新登录");
                }
                return;
            }
            result = this.Login();
            ProcessLoginResult(result);
        }

        /// <summary>
        /// Normalizes the login result before posting it for Init. -99, the
        /// first-login-needs-password-change case from Trader_UserLoginResponse, becomes 2; any
        /// other error becomes -1; a success is posted unchanged.
        /// </summary>
        private void ProcessLoginResult(ResultInfo result)
        {
            if (result.ErrorNo == -99)
                result.ErrorNo = 2;
            else if (result.IsError)
                result.ErrorNo = -1;
            this.waitFor.AddWhole<object>(reqLoginID.ToString(), result.ErrorNo, result.ErrorMsg, null);
            if (result.IsError && hasLogined)
            {
                LogHelper.Trade.LogError("Femas reConnected login failed:" + result.ErrorMsg);
                OnError?.Invoke(TradeErrorType.ExitLogin, $"断线重连后登录失败，请重新登录");
            }
        }
        /// <summary>
        /// Reads the system info string from the trader. A string that parses as an integer is
        /// treated as an error code: it is logged and replaced with an empty string. The result
        /// goes into a new TradeAdapterCfgEx with SysInfoResult 0.
        /// </summary>
        private void GetSystemInfo()
        {
            var info = this.trader.GetSysInfo();
            int errcode;
            if(Int32.TryParse(info, out errcode))
            {
                LogError($"femas getSysinfo failed,errorcode:{errcode}");
                info = "";
            }
            adapterCfg.TradeAdapterCfgEx = new TradeAdapterCfgEx
            {
                SystemInfo = info,
                SysInfoResult=0
            };
        }

        /// <summary>
        /// Generic error callback. It posts a non-zero ErrorID under the request ID, so whichever
        /// request waits on that ID ends with this error. ErrorID 0 and a null info are ignored.
        /// </summary>
        private void Trader_OnRspError(UstpFtdcRspInfoField ResponseInfo, int RequestID, bool IsLast)
        {
            if (ResponseInfo != null && ResponseInfo.ErrorID != 0)
            {
                this.waitFor.AddWhole<object>(RequestID.ToString(), ResponseInfo.ErrorID, ResponseInfo.ErrorMsg, null);
            }
        }

        public ResultInfo<InvestorInfo> GetInvestorInfo()
        {
            // Paced investor query through WaitForReqQry.
            return this.WaitForReqQry(this.QryInvestorInfo);
        }

        private ResultInfo<InvestorInfo> QryInvestorInfo()
        {
            if (this.trader == null)
                return new ResultInfo<InvestorInfo>(1, "连接已断开或未初始化，请重新登录", null);
            UstpFtdcQryUserInvestorField investorField = new UstpFtdcQryUserInvestorField
            {
                BrokerID = this.adapterCfg.BrokerID,
                UserID = this.adapterCfg.BrokerAccount
            };
            int iRequestID = Interlocked.Increment(ref this.requestID);
            int iResult = this.trader.ReqQryUserInvestor(investorField, iRequestID);
            if (iResult != 0)
                return this.ReqError<InvestorInfo>(iResult, "查询投资者失败");
            // Waits up to 5000 ms for Trader_OnRspQryInvestor to post.
            return this.waitFor.WaitFor<InvestorInfo>(iRequestID.ToString(), 5000, "QryInvestorInfo");

        }

        /// <summary>
        /// Builds an InvestorInfo from the response; the open date is set only when it parses as
        /// yyyyMMdd. It posts OK with that info, or with null info when no data came.
        /// </summary>
        private void Trader_OnRspQryInvestor(UstpFtdcRspUserInvestorField ResponseData, UstpFtdcRspInfoField ResponseInfo, int RequestID, bool IsLast)
        {
            if (ResponseInfo != null && ResponseInfo.ErrorID != 0)
            {
                this.waitFor.AddWhole<InvestorInfo>(RequestID.ToString(), ResponseInfo.ErrorID, ResponseInfo.ErrorMsg, null);
            }
            InvestorInfo info = null;
            if (ResponseData != null)
            {
                info = new InvestorInfo();
                info.InvestorID = ResponseData.InvestorID;
                info.InvestorName = ResponseData.InvestorName;
                DateTime date;
                if (DateTime.TryParseExact(ResponseData.OpenAccountDate, "yyyyMMdd", CultureInfo.CurrentCulture, DateTimeStyles.None, out date))
                {
                    info.OpenDate = date;
                }
            }
            this.waitFor.AddWhole<InvestorInfo>(RequestID.ToString(), 0, "OK", info);
        }
        /// <summary>
        /// Authentication step before login. With no AuthCode configured, it returns a default
        /// ResultInfo at once and sends nothing. While waiting, the request ID sits in
        /// waitingRequests, and the finally block removes it even on failure.
        /// </summary>
        private ResultInfo ReqAuth(string product = "")
        {
            if (string.IsNullOrEmpty(adapterCfg.AuthCode))
                return new ResultInfo();
            if (this.trader == null)
                return new ResultInfo(1, "连接已断开或未初始化，请重新登录");

            UstpFtdcDSUserInfoField userInfo = new UstpFtdcDSUserInfoField();
            userInfo.AuthCode = adapterCfg.AuthCode;
            userInfo.AppID = adapterCfg.AppID;
            userInfo.EncryptType = 49;
            int iRequestID = Interlocked.Increment(ref this.requestID);
            try
            {
                this.waitingRequests.TryAdd(iRequestID, iRequestID);
                int iResult = this.trader.ReqDSUserCertification(userInfo, iRequestID);
                if (iResult != 0)
                    return new ResultInfo(ErrNo.DEFAULT_ERR, "调用认证请求接口失败");
                return waitFor.WaitFor<object>(iRequestID.ToString(), BANK_FUTURES_TIMEOUT, "ReqAuth");
            }
            finally
            {
                waitingRequests.TryRemove(iRequestID, out _);
            }
        }

        /// <summary>
        /// Posts DEFAULT_ERR with the server message on an error, SUCCESS when certificate data
        /// came back, and DEFAULT_ERR with a fixed message when neither did.
        /// </summary>
        private void Trader_AuthenticateResponse(UstpFtdcDSUserCertRspDataField pDSUserCertRspData, UstpFtdcRspInfoField pRspInfo, int nRequestID, bool bIsLast)
        {
            if (pRspInfo != null && pRspInfo.ErrorID != 0)
            {
                this.waitFor.AddWhole<object>(nRequestID.ToString(), ErrNo.DEFAULT_ERR, pRspInfo.ErrorMsg, null);
                return;
            }
            if (pDSUserCertRspData != null)
            {
                this.waitFor.AddWhole<object>(nRequestID.ToString(), ErrNo.SUCCESS, "OK", null);
            }
            else
            {
                this.waitFor.AddWhole<object>(nRequestID.ToString(), ErrNo.DEFAULT_ERR, " 身份认证出错", null);
            }
        }
        /// <summary>
        /// Sends the login request and waits up to BANK_FUTURES_TIMEOUT for the response. Like
        /// ReqAuth, it keeps the request in waitingRequests until it returns.
        /// </summary>
        private ResultInfo Login()
        {
            if (this.trader == null)
                return new ResultInfo(1, "连接已断开或未初始化，请重新登录");
            UstpFtdcReqUserLoginField field = new UstpFtdcReqUserLoginField();
            field.BrokerID = this.adapterCfg.BrokerID;
            field.UserID = this.adapterCfg.BrokerAccount;
            field.Password = this.adapterCfg.Password;
            field.MacAddress = this.adapterCfg.Mac;
            field.UserProductInfo = "JalsavanPrivotecPro";

            int iRequestID = Interlocked.Increment(ref this.requestID);
            try
            {
                this.waitingRequests.TryAdd(iRequestID, iRequestID);
                int iResult = this.trader.ReqUserLogin(field, iRequestID);
                if (iResult != 0)
                    return new ResultInfo(ErrNo.DEFAULT_ERR, "调用登录接口失败:" + iResult);
                return this.waitFor.WaitFor<object>(iRequestID.ToString(), BANK_FUTURES_TIMEOUT, "");
            }
            finally
            {
                waitingRequests.TryRemove(iRequestID, out _);
            }
        }

        /// <summary>
        /// On success it records frontID and sessionID, which Trader_OnRtnOrder and
        /// Trader_OnRtnExecOrder compare to recognise this session's own orders, and adds the
        /// session to _historySessions. A FemasLifeCycle of -1 is posted as -99, which
        /// ProcessLoginResult turns into 2.
        /// </summary>
        private void Trader_UserLoginResponse(UstpFtdcRspUserLoginField pRspUserLogin, UstpFtdcRspInfoField pRspInfo, int nRequestID, bool bIsLast)
        {
            if (pRspInfo != null && pRspInfo.ErrorID != 0)
            {
                LogInfo($"femas:login failed!account:{adapterCfg.BrokerAccount},{pRspInfo.ErrorID},{pRspInfo.ErrorMsg}");
                this.waitFor.AddWhole<object>(nRequestID.ToString(), pRspInfo.ErrorID, pRspInfo.ErrorMsg, null);
            }
            else if (pRspUserLogin != null)
            {
                if (pRspUserLogin.FemasLifeCycle == -1)
                {
                    LogInfo("femas:first login need to motify password");
                    this.waitFor.AddWhole<object>(nRequestID.ToString(), -99, "首次登录需要修改密码才能继续登录", null);
                    return;
                }
                frontID = pRspUserLogin.FrontID;

                sessionID = pRspUserLogin.SessionID;
                _historySessions.Add(sessionID);
                // Only the part of AppID from the seventh character on is logged. A missing or
                // shorter AppID is logged as empty.
                LogInfo($"femas:login succeed!account:{adapterCfg.BrokerAccount},appID:...{(adapterCfg.AppID != null && adapterCfg.AppID.Length >= 6 ? adapterCfg.AppID.Substring(6) : "")},sessionID:{sessionID}");
                // Only the second of the two login responses posts OK, whether it is this one or
                // Trader_OnRspQueryUserLogin, and each posts under its own request ID. The first
                // response only moves the counter from 0 to 1, and a counter already at 2 goes
                // back to 1.
                lock (_loginLock)
                {
                    if (_frontConnectCount == 1)
                    {
                        this.waitFor.AddWhole<object>(nRequestID.ToString(), 0, "OK", null);
                        _frontConnectCount = 2;
                    }
                    else
                        _frontConnectCount = 1;
                }
                // LoginTime goes through Convert.ToDateTime, which throws on text it cannot parse.
                // TradingDay is set only when it parses as yyyyMMdd.
                LoginInfo = new TradeLoginInfo()
                {
                    SessionID = sessionID.ToString(),
                    LoginTime = Convert.ToDateTime(pRspUserLogin.LoginTime)
                };
                if (DateTime.TryParseExact(pRspUserLogin.TradingDay, "yyyyMMdd", CultureInfo.CurrentCulture, DateTimeStyles.None, out var tradeDay))
                {
                    LoginInfo.TradingDay = tradeDay;
                }
            }
            else
            {
                this.waitFor.AddWhole<object>(nRequestID.ToString(), ErrNo.DEFAULT_ERR, "获取登录信息失败", null);
            }
        }

        /// <summary>
        /// Query front login response. It shares the _frontConnectCount handshake with
        /// Trader_UserLoginResponse under the same lock.
        /// </summary>
        private void Trader_OnRspQueryUserLogin(UstpFtdcRspUserLoginField pRspUserLogin, UstpFtdcRspInfoField pRspInfo, int nRequestID, bool bIsLast)
        {
            if (pRspUserLogin == null || (pRspInfo != null && pRspInfo.ErrorID != 0))
            {
                LogInfo($"femas:qryLogin failed!account:{adapterCfg.BrokerAccount},{pRspInfo.ErrorID},{pRspInfo.ErrorMsg}");
                this.waitFor.AddWhole<object>(nRequestID.ToString(), pRspInfo.ErrorID, pRspInfo.ErrorMsg, null);
                return;
            }
            lock (_loginLock)
            {
                if (_frontConnectCount == 1)
                {
                    this.waitFor.AddWhole<object>(nRequestID.ToString(), 0, "OK", null);
                    _frontConnectCount = 2;
                }
                else
                    _frontConnectCount = 1;
            }
        }
        /// <summary>
        /// Asks for the client trading codes, which arrive one callback per code, and waits up to
        /// 15000 ms for the last one.
        /// </summary>
        private ResultInfo ReqQryUserTradeNo()
        {
            if (this.trader == null)
                return new ResultInfo(1, "连接已断开或未初始化，请重新登录");
            UstpFtdcQryTradingCodeField field = new UstpFtdcQryTradingCodeField()
            {
                BrokerID = this.adapterCfg.BrokerID,
                InvestorID = this.adapterCfg.BrokerAccount
            };
            int iRequestID = Interlocked.Increment(ref this.requestID);
            int iResult = this.trader.ReqQryTradingCode(field, iRequestID);
            if (iResult != 0)
                return new ResultInfo(ErrNo.DEFAULT_ERR, "调用交易编码接口失败:" + iResult);
            return this.waitFor.WaitFor<object>(iRequestID.ToString(), 15000, "ReqQryUserTradeNo");
        }

        /// <summary>
        /// Stores each code in exchangeTradeNoDict and posts OK only with the last record. A null
        /// record posts DEFAULT_ERR at once, ending the wait early.
        /// </summary>
        private void Trader_OnRspQryTradingCode(UstpFtdcRspTradingCodeField pRspTradingCode, UstpFtdcRspInfoField pRspInfo, int nRequestID, bool bIsLast)
        {
            if (pRspInfo != null && pRspInfo.ErrorID != 0)
            {
                LogErrorMsg(pRspInfo);
                this.waitFor.AddWhole<object>(nRequestID.ToString(), pRspInfo.ErrorID, pRspInfo.ErrorMsg, null);
                return;
            }
            if (pRspTradingCode != null)
            {
                // The key is the exchange ID followed by the hedge flag's name, e.g.
                // "<exchange>Speculation". SendOrder and SendForQuote look it up in the same form. A
                // later record for the same key replaces the earlier one.
                exchangeTradeNoDict[pRspTradingCode.ExchangeID + FemasConvert.GetHedgeFlag(pRspTradingCode.ClientHedgeFlag)] = pRspTradingCode.ClientID;

                if (bIsLast)
                    this.waitFor.AddWhole<object>(nRequestID.ToString(), 0, "OK", null);
            }
            else
            {
                LogHelper.Trade.LogInfo("femas UserLogin error...");
                this.waitFor.AddWhole<object>(nRequestID.ToString(), ErrNo.DEFAULT_ERR, "获取交易编码失败", null);
            }
        }

        /// <summary>
        /// Returns one empty notice without contacting the server.
        /// </summary>
        public ResultInfo<List<string>> GetNoticeInfo()
        {
            return new ResultInfo<List<string>>(ErrNo.SUCCESS, "OK", new List<string>() { "" });
        }
        /// <summary>
        /// 用户广播
        /// </summary>
        private void Trader_OnRspQryNoticeInfo(UstpFtdcMsgNotifyField pMsgNotify)
        {
        }
        /// <summary>
        /// 确认结算结果
        /// </summary>
        public ResultInfo<int> GetSettlementInfoConfirm()
        {
            // Paced query. The Data field, not ErrorNo, tells whether the settlement has been
            // confirmed.
            return this.WaitForReqQry(this.QrySettlementInfoConfirm);
        }
        /// <summary>
        /// Waits up to 5000 ms. When the server reports no error, the callback posts SUCCESS with
        /// Data 0 for confirmed and DEFAULT_ERR for not confirmed.
        /// </summary>
        private ResultInfo<int> QrySettlementInfoConfirm()
        {
            if (this.trader == null)
                return new ResultInfo<int>(1, "连接已断开或未初始化，请重新登录", 0);
            UstpFtdcInputSettlementInfoConfirmField field = new UstpFtdcInputSettlementInfoConfirmField();
            field.BrokerID = this.adapterCfg.BrokerID;
            field.InvestorID = this.adapterCfg.BrokerAccount;
            int iRequestID = Interlocked.Increment(ref this.requestID);
            int iResult = this.trader.ReqQrySettlementInfoConfirm(field, iRequestID);
            if (iResult != 0)
                return this.ReqError<int>(iResult, "查询确认结算单失败");

            return this.waitFor.WaitFor<int>(iRequestID.ToString(), 5000, "QrySettlementInfoConfirm");
        }

        private void Trader_OnRspQrySettlementInfoConfirm(UstpFtdcSettlementInfoConfirmField pSettlementInfoConfirm, UstpFtdcRspInfoField pRspInfo, int nRequestID, bool bIsLast)
        {
            if (pRspInfo != null && pRspInfo.ErrorID != 0)
            {
                this.waitFor.AddWhole<int>(nRequestID.ToString(), pRspInfo.ErrorID, pRspInfo.ErrorMsg, 0);
                return;
            }
            // Data starts as 0 when ConfirmDate is set and as DEFAULT_ERR when the record is null
            // or ConfirmDate is empty. The check that follows turns a negative value back to 0
            // when ConfirmTime is set.
            int errorNo = pSettlementInfoConfirm == null ? ErrNo.DEFAULT_ERR : string.IsNullOrEmpty(pSettlementInfoConfirm.ConfirmDate) ? ErrNo.DEFAULT_ERR : 0;
            if (pSettlementInfoConfirm != null && errorNo < 0 && !string.IsNullOrWhiteSpace(pSettlementInfoConfirm.ConfirmTime))
                errorNo = 0;
            this.waitFor.AddWhole<int>(nRequestID.ToString(), ErrNo.SUCCESS, "OK", errorNo);
        }

        public ResultInfo<string> GetSettlementInfo(GetSettlementInfoArg arg)
        {
            // Retries once on -3, the flow-control result from ReqError. ReqError has by then
            // raised _qryInterval to 1000, so the retry starts about a second after the failed
            // call.
            ResultInfo<string> result = this.WaitForReqQry(this.ReqSettlementInfo, arg);
            if (result.ErrorNo == -3)
            {
                result = WaitForReqQry(ReqSettlementInfo, arg);
            }
            return result;
        }
        /// <summary>
        /// Settlement text arrives in chunks, which are joined in arrival order; a null list gives
        /// an empty string. A failed wait comes back as -5 with the wait's message. TradingDay is
        /// sent as arg.TradingDay.ToString().
        /// </summary>
        private ResultInfo<string> ReqSettlementInfo(GetSettlementInfoArg arg)
        {
            if (this.trader == null || isStoped)
                return new ResultInfo<string>(1, "连接已断开或未初始化，请重新登录", null);
            UstpFtdcSettlementQryReqField field = new UstpFtdcSettlementQryReqField();
            field.BrokerID = this.adapterCfg.BrokerID;
            field.InvestorID = this.adapterCfg.BrokerAccount;

            field.TradingDay = arg.TradingDay.ToString();

            int iRequestID = Interlocked.Increment(ref this.requestID);
            int iResult = this.trader.ReqQuerySettlementInfo(field, iRequestID);
            if (iResult != 0)
                return this.ReqError<string>(iResult, "调用查询结算单接口失败");
            ResultInfo<List<string>> result = this.waitFor.WaitFor<List<string>>(iRequestID.ToString(), 5000, "ReqSettlementInfo");
            if (result.IsError)
                return new ResultInfo<string>(-5, result.ErrorMsg, null);
            string strResult = string.Empty;
            if (result.Data != null)
            {
                foreach (string str in result.Data)
                {
                    strResult += str;
                }
            }
            return new ResultInfo<string>(ErrNo.SUCCESS, "OK", strResult);
        }
        /// <summary>
        /// Appends each content chunk with StepAdd and completes the list on the last callback,
        /// even when no chunk came.
        /// </summary>
        private void Trader_OnRspQrySettlementInfo(UstpFtdcSettlementRspField pSettlementRsp, UstpFtdcRspInfoField pRspInfo, int nRequestID, bool bIsLast)
        {
            if (pRspInfo != null && pRspInfo.ErrorID != 0)
            {
                this.waitFor.AddWhole<List<string>>(nRequestID.ToString(), pRspInfo.ErrorID, pRspInfo.ErrorMsg, null);
                return;
            }
            if (pSettlementRsp != null)
            {
                this.waitFor.StepAdd(nRequestID.ToString(), pSettlementRsp.Content);
            }
            if (bIsLast)
                this.waitFor.ComplateStepAdd<string>(nRequestID.ToString(), ErrNo.SUCCESS, "OK");
        }

        /// <summary>
        /// 投资结算结果确认
        /// </summary>
        public ResultInfo SettlementInfoConfirm()
        {
            // Not paced: the confirmation goes out immediately, without objLock, and waits up to
            // 5000 ms for Trader_OnRspSettlementInfoConfirm.
            if (this.trader == null)
                return new ResultInfo(1, "连接已断开或未初始化，请重新登录");

            UstpFtdcInputSettlementInfoConfirmField field = new UstpFtdcInputSettlementInfoConfirmField();
            field.BrokerID = this.adapterCfg.BrokerID;
            field.InvestorID = this.adapterCfg.BrokerAccount;
            int iRequestID = Interlocked.Increment(ref this.requestID);
            int iResult = this.trader.ReqSettlementInfoConfirm(field, iRequestID);
            if (iResult != 0)
                return this.ReqError(iResult, "请求投资者结算结果确认错误");
            return this.waitFor.WaitFor<object>(iRequestID.ToString(), 5000, "SettlementInfoConfirm");
        }

        private void Trader_OnRspSettlementInfoConfirm(UstpFtdcSettlementInfoConfirmField pSettlementInfoConfirm, UstpFtdcRspInfoField pRspInfo, int nRequestID, bool bIsLast)
        {
            if (pRspInfo != null && pRspInfo.ErrorID != 0)
            {
                this.waitFor.AddWhole<object>(nRequestID.ToString(), pRspInfo.ErrorID, pRspInfo.ErrorMsg, null);
                return;
            }
            this.waitFor.AddWhole<object>(nRequestID.ToString(), ErrNo.SUCCESS, "OK", null);
        }

        public ResultInfo<AssetInfo> GetAssestInfo()
        {
            // Paced asset query with one retry on the flow-control result -3.
            ResultInfo<AssetInfo> result = this.WaitForReqQry(this.ReqAssetInfo);
            if (result.ErrorNo == -3)
            {
                result = WaitForReqQry(ReqAssetInfo);
            }
            return result;
        }
        /// <summary>
        /// Waits up to 5000 ms. Only an RMB account record ends the wait successfully; see
        /// Trader_OnRspQryInvestorAccount.
        /// </summary>
        private ResultInfo<AssetInfo> ReqAssetInfo()
        {
            if (this.trader == null || isStoped)
                return new ResultInfo<AssetInfo>(1, "连接已断开或未初始化，请重新登录", null);
            UstpFtdcQryInvestorAccountField field = new UstpFtdcQryInvestorAccountField();
            field.BrokerID = this.adapterCfg.BrokerID;
            field.InvestorID = this.adapterCfg.BrokerAccount;
            field.UserID = this.adapterCfg.BrokerAccount;

            int iRequestID = Interlocked.Increment(ref this.requestID);
            int iResult = this.trader.ReqQryInvestorAccount(field, iRequestID);
            if (iResult != 0)
                return this.ReqError<AssetInfo>(iResult, "查询资金失败");

            return this.waitFor.WaitFor<AssetInfo>(iRequestID.ToString(), 5000, "ReqAssetInfo");
        }

        /// <summary>
        /// Maps the account fields onto AssetInfo but posts only when the currency is RMB. Records
        /// in other currencies, and a null record, post nothing. If no RMB record arrives, the
        /// waiting request runs to its 5000 ms limit.
        /// </summary>
        private void Trader_OnRspQryInvestorAccount(UstpFtdcRspInvestorAccountField pRspInvestorAccount, UstpFtdcRspInfoField pRspInfo, int nRequestID, bool bIsLast)
        {
            if (pRspInfo != null && pRspInfo.ErrorID != 0)
            {
                this.waitFor.AddWhole<AssetInfo>(nRequestID.ToString(), pRspInfo.ErrorID, pRspInfo.ErrorMsg, null);
                return;
            }

            AssetInfo info = null;
            if (pRspInvestorAccount != null)
            {
                var currency = FemasConvert.GetCurrency(pRspInvestorAccount.Currency);

                info = new AssetInfo();
                info.AccountID = pRspInvestorAccount.AccountID;
                info.Available = pRspInvestorAccount.Available;
                info.Withdraw = pRspInvestorAccount.WithdrawAllowed;
                info.CurrentBalance = pRspInvestorAccount.Balance;
                info.Margin = pRspInvestorAccount.Margin;
                info.PreBalance = pRspInvestorAccount.PreBalance;
                info.InBalance = pRspInvestorAccount.Deposit;
                info.OutBalance = pRspInvestorAccount.Withdraw;
                info.FrozenBalance = pRspInvestorAccount.FrozenMoney;
                info.FrozenMargin = pRspInvestorAccount.FrozenMargin;
                info.FrozenCommission = pRspInvestorAccount.FrozenFee;
                info.Commission = pRspInvestorAccount.Fee;
                info.CloseProfit = pRspInvestorAccount.CloseProfit;
                info.DropIncome = pRspInvestorAccount.PositionProfit;
                info.Currency = currency;
                info.MortgageIn = pRspInvestorAccount.CurrencyPledgeIn;
                info.MortgageOut = pRspInvestorAccount.CurrencyPledgeOut;
                info.Premium = pRspInvestorAccount.Premium;
            }
            if (info != null && info.Currency == Currency.RMB)
            {
                this.waitFor.AddWhole<AssetInfo>(nRequestID.ToString(), ErrNo.SUCCESS, "OK", info);
            }
        }


        /// <summary>
        /// With isNeedArbitrage set, it converts combination position details against the cached
        /// detail records without reloading them. Otherwise it reloads the details first. The
        /// non-arbitrage path returns SUCCESS even when the reload failed; it then converts the
        /// older cache, and a null cache gives an empty list.
        /// </summary>
        public ResultInfo<List<PositionDetail>> GetPositionDetail(bool isNeedArbitrage)
        {
            if (isNeedArbitrage)
            {
                ResultInfo<List<UstpFtdcRspQryInvestorPositionCombDetailField>> combinePositionDetailInfo = GetCombinePositionDetailInfo();
                if (combinePositionDetailInfo.IsError)
                {
                    return new ResultInfo<List<PositionDetail>>
                    {
                        ErrorNo = combinePositionDetailInfo.ErrorNo,
                        ErrorMsg = combinePositionDetailInfo.ErrorMsg
                    };
                }

                var retList = ConvertPositionDetail(combinePositionDetailInfo.Data);
                return new ResultInfo<List<PositionDetail>>(ErrNo.SUCCESS, combinePositionDetailInfo.ErrorMsg, retList);
            }
            GetPositionDetail();
            List<PositionDetail> positionDetails = ConvertPositionDetail(_investorPositionDetailsTimeFirst);
            return new ResultInfo<List<PositionDetail>>(ErrNo.SUCCESS, "OK", positionDetails);
        }
        /// <summary>
        /// Produces one PositionDetail per record, and an empty list for a null input. The exchange
        /// is taken from ContractDict when the record's own exchange maps to NONE.
        /// </summary>
        private List<PositionDetail> ConvertPositionDetail(List<UstpFtdcRspQryInvestorPositionDetailField> datas)
        {
            List<PositionDetail> positionDetails = new List<PositionDetail>();
            datas?.ForEach((o) =>
            {
                PositionDetail posDetail = new PositionDetail();
                posDetail.Symbol = o.InstrumentID;
                posDetail.Exchange = FemasConvert.GetExchange(o.ExchangeID);
                posDetail.ExecutionID = o.TradeID;
                if (ContractDict.TryGetValue(posDetail.Symbol, out var contractInfo)&&
                    posDetail.Exchange== Exchange_F.NONE)
                {
                    posDetail.Exchange = contractInfo.Exchange;
                }
                posDetail.PosSide = FemasConvert.GetDetailPosSide(o.Direction);
                posDetail.Volume = o.Position;
                posDetail.CloseVolume = o.ClosePosition;
                posDetail.OpenPrice = o.DealPrice;
                posDetail.Margin = o.LegUsedMargin;
                if (DateTime.TryParseExact(o.OpenDate, "yyyyMMdd", CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime openDate))
                {
                    posDetail.OpenDate = openDate;
                }
                posDetail.HedgeFlag = FemasConvert.GetHedgeFlag(o.HedgeFlag);
                positionDetails.Add(posDetail);
            });
            return positionDetails;
        }
        /// <summary>
        /// Keeps combination legs with a positive CombPosition whose combination symbol is
        /// recognised and present in ContractDict, in leg ID order. Each leg is paired with a
        /// cached detail of the same direction, instrument and trade ID; unpaired legs are dropped.
        /// PriceDiff is the detail's deal price, negated for any leg other than 0.
        /// </summary>
        private List<PositionDetail> ConvertPositionDetail(List<UstpFtdcRspQryInvestorPositionCombDetailField> datas)
        {
            var result = new List<PositionDetail>();
            var combineInfos = datas.FindAll(r => r.CombPosition > 0 && ArbitrageHelper.IsCombineSymbol(r.CombInstrumentID) && ContractDict.Keys.Contains(r.CombInstrumentID))
                   .OrderBy(r => r.LegID);
            var positionDetailInfos = _investorPositionDetailsTimeFirst?.FindAll(r => r.Position > 0) ?? new List<UstpFtdcRspQryInvestorPositionDetailField>();
            foreach (var combine in combineInfos)
            {
                var positionDetailInfo = positionDetailInfos.Find(r =>
               r.Direction == combine.Direction
               && r.InstrumentID == combine.InstrumentID && r.TradeID == combine.TradeID);
                if (positionDetailInfo != null)
                {
                    PositionDetail posDetail = new PositionDetail();
                    posDetail.Symbol = combine.InstrumentID;
                    posDetail.Exchange = FemasConvert.GetExchange(combine.ExchangeID);
                    posDetail.ExecutionID = combine.TradeID;
                    if (ContractDict.TryGetValue(posDetail.Symbol, out var contractInfo) &&
                      posDetail.Exchange == Exchange_F.NONE)
                    {
                        posDetail.Exchange = contractInfo.Exchange;
                    }
                    posDetail.PosSide = FemasConvert.GetPosSide(combine.Direction);
                    posDetail.Volume = combine.CombPosition;
                    posDetail.Margin = combine.CombUsedMargin;
                    if (DateTime.TryParseExact(combine.OpenDate, "yyyyMMdd", CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime openDate))
                    {
                        posDetail.OpenDate = openDate;
                    }
                    result.Add(posDetail);
                    var legID = ArbitrageHelper.GetLegID(combine.CombInstrumentID, combine.InstrumentID);
                    posDetail.PriceDiff = legID == 0 ? positionDetailInfo.DealPrice : -positionDetailInfo.DealPrice;
                }
            }
            return result;
        }

        public ResultInfo<List<PositionInfo>> GetPositionInfo(bool isNeedArbitrage)
        {
            // Paced position query with one retry on -3. isNeedArbitrage selects combination
            // positions instead of plain ones.
            ResultInfo<List<PositionInfo>> result = WaitForReqQry(ReqPositionInfo, isNeedArbitrage);
            if (result.ErrorNo == -3)
            {
                result = WaitForReqQry(ReqPositionInfo, isNeedArbitrage);
            }
            return result;
        }

        private ResultInfo<List<PositionInfo>> ReqPositionInfo(bool isNeedArbitrage)
        {
            if (isNeedArbitrage)
                return GetCombinePosition();
            return GetPositionInfo();
        }

        /// <summary>
        /// Plain positions: it waits for the per-record list, then merges and filters it. CFFEX and
        /// SH rows with the same symbol, side and hedge flag are merged into one. Rows whose symbol
        /// holds both a space and '&amp;' are combination rows; they are folded into their legs and
        /// left out of the result.
        /// </summary>
        private ResultInfo<List<PositionInfo>> GetPositionInfo()
        {
            if (this.trader == null || isStoped)
                return new ResultInfo<List<PositionInfo>>(1, "连接已断开或未初始化，请重新登录", null);
            UstpFtdcQryInvestorPositionField field = new UstpFtdcQryInvestorPositionField();
            field.BrokerID = this.adapterCfg.BrokerID;
            field.InvestorID = this.adapterCfg.BrokerAccount;

            int iRequestID = Interlocked.Increment(ref this.requestID);
            int iResult = this.trader.ReqQryInvestorPosition(field, iRequestID);
            if (iResult != 0)
                return this.ReqError<List<PositionInfo>>(iResult, "查询持仓失败");
            var result = this.waitFor.WaitFor<List<PositionInfo>>(iRequestID.ToString(), 5000, "ReqPositionInfo");
            if (result.IsError || result.Data == null)
                return result;
            List<PositionInfo> list = new List<PositionInfo>();
            foreach (var pos in result.Data)
            {
                try
                {
                    //目前测试账号下看起来femas柜台开启了上期所（shfe）的组合单边，查持仓会把合约名称当做合约账号返回，后续版本如果失效需要检测此处代码
                    if (pos.Exchange == Exchange_F.NONE)
                    {
                        // GetContractInfo(symbol) can send its own instrument query for an
                        // uncached symbol. That nested WaitForReqQry re-enters objLock on the same
                        // thread and first waits out the query interval.
                        var contract = GetContractInfo(pos.Symbol);
                        pos.Exchange = contract == null ? Exchange_F.NONE : contract.Exchange;
                    }
                    // Merge rule for CFFEX and SH rows: average prices are weighted by non-TAS
                    // volume. Example: an existing row has Position 3, TasPosition 1 and
                    // OpenAvgPrice 10; a new row has Position 2, TasPosition 0 and OpenAvgPrice
                    // 13. The weighted sum (10*2 + 13*2) divided by 4 gives 11.5, and Position
                    // becomes 5.
                    if (pos.Exchange == Exchange_F.CFFEX || pos.Exchange == Exchange_F.SH)
                    {
                        var exist = list.Find(a => a.Symbol == pos.Symbol && a.PosSide == pos.PosSide && a.HedgeFlag == pos.HedgeFlag);
                        if (exist != null)
                        {
                            exist.DropIncome += pos.DropIncome;
                            exist.DropIncomeFloat += pos.DropIncomeFloat;
                            exist.Frozen += pos.Frozen;
                            exist.Margin += pos.Margin;
                            exist.MarketValue += pos.MarketValue;
                            exist.TodayEnablePosition += pos.TodayEnablePosition;
                            exist.TodayPositon += pos.TodayPositon;

                            var existVolume = exist.Position - exist.TasPosition;
                            var newVolume = pos.Position - pos.TasPosition;
                            exist.OpenAvgPrice = (exist.OpenAvgPrice * existVolume + pos.OpenAvgPrice * newVolume).Divide(existVolume + newVolume);
                            exist.HoldAvgPrice = (exist.HoldAvgPrice * existVolume + pos.HoldAvgPrice * newVolume).Divide(existVolume + newVolume);

                            exist.Position += pos.Position;
                            exist.TasPosition += pos.TasPosition;
                            exist.TasPositionCost += pos.TasPositionCost;
                            continue;
                        }
                    }
                    // Combination row: the second space-separated part is split on '&' into the
                    // two leg symbols, so "X A&B" gives A and B. The left leg is matched on the
                    // row's own side and the right leg on the opposite side.
                    if (pos.Symbol.Contains(" ") && pos.Symbol.Contains("&"))
                    {
                        var legIDs = pos.Symbol.Split(' ')[1].Split('&');
                        var leftLegSymbol = legIDs[0];
                        var rightLegSymbol = legIDs[1];

                        var rightLegPosSide = pos.PosSide == PosSide.LONG ? PosSide.SHORT : PosSide.LONG;

                        var lists = result.Data.FindAll(a =>
                                 (a.Symbol == leftLegSymbol && a.PosSide == pos.PosSide) ||
                                 (a.Symbol == rightLegSymbol && a.PosSide == rightLegPosSide));
                        if (lists == null) continue;

                        // The combination's margin is added to the matched leg with the highest
                        // OpenAvgPrice, or for an option symbol to the short leg. For a recognised
                        // combination symbol in ContractDict, both legs are marked HasCombineLeg
                        // and the combination position is added to their ArbitragePosition.
                        var matchPositionInfo = lists.OrderByDescending(x => x.OpenAvgPrice).First();
                        if (ConvertHelper.IsOptionSymbol(pos.Symbol))
                            matchPositionInfo = lists.Find(x => x.PosSide == PosSide.SHORT);
                        matchPositionInfo.Margin += pos.Margin;
                        if (ArbitrageHelper.IsCombineSymbol(pos.Symbol) && ContractDict.Keys.Contains(pos.Symbol))
                        {
                            lists.ForEach(r =>
                            {
                                r.PosArbiInfo.HasCombineLeg = true;
                                r.PosArbiInfo.ArbitragePosition += pos.Position;
                            });
                        }
                        continue;
                    }
                    list.Add(pos);
                }
                catch (Exception ex)
                {
                    // An exception while handling one row is logged and that row is skipped; the
                    // remaining rows are still processed.
                    LogError(ex.ToString());
                }
            }
            return new ResultInfo<List<PositionInfo>>(ErrNo.SUCCESS, "OK", list);
        }

        /// <summary>
        /// Turns each record with a positive Position into a PositionInfo and collects it with
        /// StepAdd; zero-position records are skipped. The last callback completes the list even
        /// when nothing was added.
        /// </summary>
        private void Trader_OnRspQryInvestorPosition(UstpFtdcRspInvestorPositionField pRspInvestorPosition, UstpFtdcRspInfoField pRspInfo, int nRequestID, bool bIsLast)
        {
            if (pRspInfo != null && pRspInfo.ErrorID != 0)
            {
                this.waitFor.AddWhole<List<PositionInfo>>(nRequestID.ToString(), pRspInfo.ErrorID, pRspInfo.ErrorMsg, null);
                return;
            }
            if (pRspInvestorPosition != null && pRspInvestorPosition.Position > 0)
            {
                PositionInfo pInfo = new PositionInfo();
                pInfo.Symbol = pRspInvestorPosition.InstrumentID;
                pInfo.Exchange = FemasConvert.GetExchange(pRspInvestorPosition.ExchangeID);
                if (ContractDict.TryGetValue(pInfo.Symbol, out var contractInfo) &&
                    pInfo.Exchange == Exchange_F.NONE)
                {
                    pInfo.Exchange = contractInfo.Exchange;
                }
                pInfo.PosSide = FemasConvert.GetPosSide(pRspInvestorPosition.Direction);
                pInfo.Position = pRspInvestorPosition.Position;
                pInfo.Frozen += pRspInvestorPosition.FrozenClosingPosition;
                pInfo.Margin = pRspInvestorPosition.UsedMargin;
                pInfo.TodayPositon = pRspInvestorPosition.TodayPositionRemain;

                // Volume that can be closed today. For CFFEX and SH it is today's position less
                // the frozen volume, floored at 0. Elsewhere, frozen volume is counted against
                // yesterday's position first. Example with Position 10 and TodayPositon 4: Frozen
                // 5 leaves 4; Frozen 7 exceeds yesterday's 6 and leaves 10 - 7 = 3; on CFFEX,
                // Frozen 7 leaves 0.
                if (pInfo.Exchange == Exchange_F.CFFEX || pInfo.Exchange == Exchange_F.SH)
                {
                    pInfo.TodayEnablePosition = Math.Max(0, pInfo.TodayPositon - pInfo.Frozen);
                }
                else
                    pInfo.TodayEnablePosition = pInfo.Frozen > (pInfo.Position - pInfo.TodayPositon) ? pInfo.Position - pInfo.Frozen : pInfo.TodayPositon;
                // MarketValue is the settlement cost plus the settlement profit. DropIncomeFloat
                // is MarketValue minus the deal cost, with the sign flipped for shorts.
                pInfo.DropIncome = Math.Round(pRspInvestorPosition.PositionProfitBySettl, 6);
                double value = pRspInvestorPosition.PositionCostBySettl;
                pInfo.MarketValue = Math.Round(value + pRspInvestorPosition.PositionProfitBySettl, 6);
                pInfo.DropIncomeFloat = pInfo.MarketValue - Math.Round(pRspInvestorPosition.PositionCostByDeal, 6);
                if (pInfo.PosSide == PosSide.SHORT)
                {
                    pInfo.DropIncomeFloat *= -1;
                }
                if (contractInfo != null)
                {
                    if (contractInfo.ProductClass == ProductClass.Options && pInfo.PosSide == PosSide.SHORT)
                    {
                        pInfo.MarketValue *= -1;
                    }

                    // Average prices leave out the TAS part and are per unit: cost divided by Lots
                    // times non-TAS volume. Example: deal cost 50000, no TAS, Lots 10 and Position
                    // 1 give OpenAvgPrice 5000. The option royalty is OpenAvgPrice * Position *
                    // Lots, negated for longs. The whole block is skipped when the symbol is not
                    // in ContractDict.
                    var vol = pInfo.Position - pRspInvestorPosition.TASPosition;
                    pInfo.OpenAvgPrice = Math.Round((pRspInvestorPosition.PositionCostByDeal - pRspInvestorPosition.TASPositionCost),6).Divide(contractInfo.Lots * vol);
                    pInfo.HoldAvgPrice = Math.Round((value - pRspInvestorPosition.TASPositionCost), 6).Divide(contractInfo.Lots * vol);
                    if (contractInfo.ProductClass == ProductClass.Options)
                    {
                        pInfo.OptionInfo.Rolty = pInfo.OpenAvgPrice * pInfo.Position * contractInfo.Lots;
                        if (pInfo.PosSide == PosSide.LONG)
                            pInfo.OptionInfo.Rolty *= -1;
                    }
                }
                pInfo.TasPosition = pRspInvestorPosition.TASPosition;
                pInfo.TasPositionCost = Math.Round(pRspInvestorPosition.TASPositionCost, 6);
                pInfo.HedgeFlag = FemasConvert.GetHedgeFlag(pRspInvestorPosition.HedgeFlag);

                this.waitFor.StepAdd(nRequestID.ToString(), pInfo);
            }
            if (bIsLast)
            {
                this.waitFor.ComplateStepAdd<PositionInfo>(nRequestID.ToString(), ErrNo.SUCCESS, "OK");
            }
        }

        /// <summary>
        /// Builds one PositionInfo per combination symbol and side from the combination details,
        /// pairing each leg with a cached detail record; it loads the details first if none are
        /// cached. It returns DEFAULT_ERR only when the combination query fails. With no data it
        /// returns an empty list.
        /// </summary>
        private ResultInfo<List<PositionInfo>> GetCombinePosition()
        {
            var combinePositionDetail = GetCombinePositionDetailInfo();
            if (combinePositionDetail.IsError)
                return new ResultInfo<List<PositionInfo>>(ErrNo.DEFAULT_ERR, "请求组合持仓失败", null);
            List<PositionInfo> combinePositions = new List<PositionInfo>();

            if (combinePositionDetail.Data != null && combinePositionDetail.Data.Any())
            {
                if (_investorPositionDetailsTimeFirst == null)
                    GetPositionDetail();

                if (_investorPositionDetailsTimeFirst != null && _investorPositionDetailsTimeFirst.Any())
                {
                    // Same filter and leg order as ConvertPositionDetail. When a combination has a
                    // leg 0 record, that record comes first and creates the entry.
                    var combinedPositions = combinePositionDetail.Data.FindAll(r => r.CombPosition > 0 && ArbitrageHelper.IsCombineSymbol(r.CombInstrumentID) && ContractDict.Keys.Contains(r.CombInstrumentID))
                        .OrderBy(r => r.LegID);
                    var positions = _investorPositionDetailsTimeFirst.FindAll(r => r.Position > 0);
                    Dictionary<string, int> combineVols = new Dictionary<string, int>();
                    foreach (var combine in combinedPositions)
                    {
                        // A leg pairs with a detail of the same direction and instrument whose
                        // trade ID either equals the leg's trade ID or is a suffix of it.
                        var findResult = positions.Find(r =>
                        r.Direction == combine.Direction
                        && r.InstrumentID == combine.InstrumentID && (r.TradeID == combine.TradeID || combine.TradeID.EndsWith(r.TradeID)));
                        //v1.0.5版本测试账号，客户端审批下砍仓会导致组合单底层甲成交号和持仓明细底层甲的成交号不匹配，反而乙的成交号匹配
                        if (findResult != null)
                        {
                            // combineVols sums CombPosition per combination, instrument and
                            // direction. vol is that sum before this record and weights the
                            // running leg average.
                            string key = $"{combine.CombInstrumentID}|{combine.InstrumentID}|{combine.Direction}";
                            int vol = 0;
                            if (!combineVols.TryGetValue(key, out var mul))
                                combineVols[key] = combine.CombPosition;
                            else
                            {
                                vol = mul;
                                combineVols[key] += combine.CombPosition;
                            }
                            var legId = ArbitrageHelper.GetLegID(combine.CombInstrumentID, combine.InstrumentID);
                            var combinedPositionInfo = combinePositions.Find(r =>
                                r.Symbol == combine.CombInstrumentID && GetLegPosSide(combine.CombInstrumentID, combine.InstrumentID, combine.Direction) == r.PosSide);
                            // Worked example: leg 0, BUY, CombPosition 2 at deal price 100 creates
                            // a LONG entry with PriceDiff 100 and FirstLegAvgPrice 100. Leg 1,
                            // SELL, 2 at 95 also maps to LONG and finds that entry. Its own side
                            // is SHORT, so Position stays 2. PriceDiff becomes (100*2 - 95*2)/2 =
                            // 5, and SecondLegAvgPrice becomes (0 + 95*2)/2 = 95.
                            if (combinedPositionInfo != null)
                            {
                                var multi = legId == 0 ? 1 : -1;
                                var oldQty = combinedPositionInfo.Position;
                                var combinePossidSide = combine.Direction == Femas.EnumDirectionType.DIRECTION_BUY ? PosSide.LONG : PosSide.SHORT;
                                // Only a leg whose own side matches the entry adds to Position, so
                                // the two legs of one combination are not counted twice.
                                if (combinedPositionInfo.PosSide == combinePossidSide)
                                {
                                    combinedPositionInfo.Position += combine.CombPosition;
                                }
                                combinedPositionInfo.PosArbiInfo.PriceDiff = (combinedPositionInfo.PosArbiInfo.PriceDiff * oldQty + multi *
                                    (findResult.DealPrice * combine.CombPosition))
                                    / combinedPositionInfo.Position;
                                if (legId == 0)
                                    combinedPositionInfo.PosArbiInfo.FirstLegAvgPrice = ((combinedPositionInfo.PosArbiInfo.FirstLegAvgPrice * vol) + (findResult.DealPrice * combine.CombPosition)) / combineVols[key];
                                else
                                    combinedPositionInfo.PosArbiInfo.SecondLegAvgPrice = ((combinedPositionInfo.PosArbiInfo.SecondLegAvgPrice * vol) + (findResult.DealPrice * combine.CombPosition)) / combineVols[key];
                                combinedPositionInfo.Margin += combine.CombUsedMargin;
                            }
                            else
                            {
                                var positionInfo = new PositionInfo
                                {
                                    Symbol = combine.CombInstrumentID,
                                    PosSide = GetLegPosSide(combine.CombInstrumentID, combine.InstrumentID, combine.Direction),
                                    HedgeFlag = FemasConvert.GetHedgeFlag(combine.HedgeFlag),
                                    Position = combine.CombPosition,
                                    Margin = combine.CombUsedMargin,
                                    Exchange = FemasConvert.GetExchange(combine.ExchangeID)
                                };
                                positionInfo.PosArbiInfo.PriceDiff = legId == 0 ? findResult.DealPrice : -findResult.DealPrice;

                                if (legId == 0)
                                {
                                    positionInfo.PosArbiInfo.FirstLegAvgPrice = findResult.DealPrice;
                                }
                                else
                                    positionInfo.PosArbiInfo.SecondLegAvgPrice = findResult.DealPrice;
                                combinePositions.Add(positionInfo);
                            }
                        }

                    }
                }
            }

            return new ResultInfo<List<PositionInfo>>(ErrNo.SUCCESS, "ok", combinePositions);
        }

        /// <summary>
        /// Side of the combination as seen from one leg. Leg 0 keeps its own direction (BUY gives
        /// LONG); any other leg takes the opposite. Both legs of one combination therefore map to
        /// the same side.
        /// </summary>
        private PosSide GetLegPosSide(string combInstrumentID, string instrumentID, EnumDirectionType directionType)
        {
            var legId = ArbitrageHelper.GetLegID(combInstrumentID, instrumentID);
            var combinePossidSide = directionType == EnumDirectionType.DIRECTION_BUY ? PosSide.LONG : PosSide.SHORT;
            var antiCombinePosSide = directionType == EnumDirectionType.DIRECTION_BUY ? PosSide.SHORT : PosSide.LONG;
            if (legId == 0)
                return combinePossidSide;
            else
                return antiCombinePosSide;
        }
        /// <summary>
        /// Queries combination position details and waits up to 5000 ms for the full list.
        /// </summary>
        private ResultInfo<List<UstpFtdcRspQryInvestorPositionCombDetailField>> GetCombinePositionDetailInfo()
        {
            if (this.trader == null || isStoped)
                return new ResultInfo<List<UstpFtdcRspQryInvestorPositionCombDetailField>>(1, "连接已断开或未初始化，请重新登录", null);
            UstpFtdcReqQryInvestorPositionCombDetailField field = new UstpFtdcReqQryInvestorPositionCombDetailField();
            field.BrokerID = this.adapterCfg.BrokerID;
            field.InvestorID = this.adapterCfg.BrokerAccount;

            int iRequestID = Interlocked.Increment(ref this.requestID);
            int iResult = this.trader.ReqQryInvestorPositionCombDetail(field, iRequestID);
            if (iResult != 0)
                return this.ReqError<List<UstpFtdcRspQryInvestorPositionCombDetailField>>(iResult, "查询组合持仓失败");
            return this.waitFor.WaitFor<List<UstpFtdcRspQryInvestorPositionCombDetailField>>(iRequestID.ToString(), 5000, "");
        }

        /// <summary>
        /// Errors are posted as DEFAULT_ERR with the server message. Records are collected until
        /// the last callback, which completes the list even when it is empty.
        /// </summary>
        private void Trader_OnRspQryInvestorPositionCombineDetail(UstpFtdcRspQryInvestorPositionCombDetailField pRspQryInvestorPositionCombDetail, UstpFtdcRspInfoField pRspInfo, int nRequestID, bool bIsLast)
        {
            if (pRspInfo != null && pRspInfo.ErrorID != 0)
            {
                this.waitFor.AddWhole<List<UstpFtdcRspQryInvestorPositionCombDetailField>>(nRequestID.ToString(), ErrNo.DEFAULT_ERR, pRspInfo.ErrorMsg, null);
                return;
            }
            if (pRspQryInvestorPositionCombDetail != null)
            {
                this.waitFor.StepAdd(nRequestID.ToString(), pRspQryInvestorPositionCombDetail);
            }
            if (bIsLast)
            {
                this.waitFor.ComplateStepAdd<UstpFtdcRspQryInvestorPositionCombDetailField>(nRequestID.ToString(), ErrNo.SUCCESS, "OK");
            }
        }

        /// <summary>
        /// Raw position detail query behind GetPositionDetail(), which sorts the list and caches
        /// it.
        /// </summary>
        private ResultInfo<List<UstpFtdcRspQryInvestorPositionDetailField>> ReqPositionInfoDetail()
        {
            if (this.trader == null || isStoped)
                return new ResultInfo<List<UstpFtdcRspQryInvestorPositionDetailField>>(1, "连接已断开或未初始化，请重新登录", null);
            UstpFtdcReqQryInvestorPositionDetailField field = new UstpFtdcReqQryInvestorPositionDetailField();
            field.BrokerID = this.adapterCfg.BrokerID;
            field.InvestorID = this.adapterCfg.BrokerAccount;

            int iRequestID = Interlocked.Increment(ref this.requestID);
            int iResult = this.trader.ReqQryInvestorPositionDetail(field, iRequestID);
            if (iResult != 0)
                return this.ReqError<List<UstpFtdcRspQryInvestorPositionDetailField>>(iResult, "查询持仓明细失败");
            return this.waitFor.WaitFor<List<UstpFtdcRspQryInvestorPositionDetailField>>(iRequestID.ToString(), 5000, "ReqPositionInfoDetail");
        }

        private void Trader_OnRspQryInvestorPositionDetail(UstpFtdcRspQryInvestorPositionDetailField pRspQryInvestorPositionDetail, UstpFtdcRspInfoField pRspInfo, int nRequestID, bool bIsLast)
        {
            if (pRspInfo != null && pRspInfo.ErrorID != 0)
            {
                this.waitFor.AddWhole<List<UstpFtdcRspQryInvestorPositionDetailField>>(nRequestID.ToString(), ErrNo.DEFAULT_ERR, pRspInfo.ErrorMsg, null);
                return;
            }
            if (pRspQryInvestorPositionDetail != null)
            {
                this.waitFor.StepAdd(nRequestID.ToString(), pRspQryInvestorPositionDetail);
            }
            if (bIsLast)
            {
                this.waitFor.ComplateStepAdd<UstpFtdcRspQryInvestorPositionDetailField>(nRequestID.ToString(), ErrNo.SUCCESS, "OK");
            }
        }


        /// <summary>
        /// Cache first. Otherwise it queries by symbol and returns the first contract found, or
        /// null. A blank symbol gives null without a query.
        /// </summary>
        public ContractInfo GetContractInfo(string symbol)
        {
            if (string.IsNullOrWhiteSpace(symbol))
                return null;
            if (ContractDict.ContainsKey(symbol))
                return ContractDict[symbol];
            var result = GetContractInfo(new GetContractArg { Symbol = symbol });
            if (result is not null && result.Data is not null)
                return result.Data.FirstOrDefault();
            return null;
        }
        /// <summary>
        /// A cached symbol comes back as a one-item list. Every other request goes to a paced
        /// instrument query, which also adds new contracts to ContractDict.
        /// </summary>
        public ResultInfo<List<ContractInfo>> GetContractInfo(GetContractArg arg)
        {
            if (arg == null)
                return new ResultInfo<List<ContractInfo>>(ErrNo.DEFAULT_ERR, "参数为空", null);
            // With a non-empty cache, no exchange filter and no symbol, the cache answers and no
            // query is sent.
            if (ContractDict.Count > 0
                && arg.Exchange == Exchange_F.NONE && string.IsNullOrWhiteSpace(arg.Symbol))
            {
                if (arg.ProductClass == ProductClass.All)
                    return new ResultInfo<List<ContractInfo>>(ErrNo.SUCCESS, "OK", ContractDict.Values.ToList());
                else
                    return new ResultInfo<List<ContractInfo>>(ErrNo.SUCCESS, "OK", ContractDict.Values.Where(x => x.ProductClass == arg.ProductClass).ToList());
            }

            if (!string.IsNullOrWhiteSpace(arg.Symbol) && ContractDict.ContainsKey(arg.Symbol))
            {
                var con = ContractDict[arg.Symbol];
                return new ResultInfo<List<ContractInfo>>(ErrNo.SUCCESS, "OK", new List<ContractInfo> { con });
            }

            return WaitForReqQry(ReqInstrumentInfo, arg);
        }

        /// <summary>
        /// Sends the exchange and symbol filters only when given, waits up to 20000 ms, then
        /// narrows the result by ProductClass before caching, so only the kept class reaches
        /// ContractDict. It runs inside WaitForReqQry, so the inner lock on objLock re-enters a
        /// lock this thread already holds.
        /// </summary>
        private ResultInfo<List<ContractInfo>> ReqInstrumentInfo(GetContractArg arg)
        {
            if (this.trader == null)
                return new ResultInfo<List<ContractInfo>>(1, "连接已断开或未初始化，请重新登录", null);

            UstpFtdcQryInstrumentField field = new UstpFtdcQryInstrumentField();
            if (arg.Exchange != Exchange_F.NONE)
                field.ExchangeID = FemasConvert.ToExchangeStr(arg.Exchange);
            if (!string.IsNullOrEmpty(arg.Symbol))
                field.InstrumentID = arg.Symbol;

            int iRequestID = Interlocked.Increment(ref this.requestID);
            int iResult = this.trader.ReqQryInstrument(field, iRequestID);
            if (iResult != 0)
                return this.ReqError<List<ContractInfo>>(iResult, "查询合约信息失败");
            // The result list has one entry per instrument callback, built in
            // Trader_OnRspQryInstrument.
            var result = this.waitFor.WaitFor<List<ContractInfo>>(iRequestID.ToString(), 20000, "ReqInstrumentInfo");
            if (result.IsError || result.Data == null)
                return result;
            if (arg.ProductClass != ProductClass.All)
            {
                result.Data = result.Data.FindAll(a => a.ProductClass == arg.ProductClass);
            }
            lock (objLock)
            {
                foreach (var item in result.Data)
                {
                    if (!ContractDict.ContainsKey(item.Symbol))
                        ContractDict.Add(item.Symbol, item);
                }
            }
            return result;
        }

        /// <summary>
        /// Maps each instrument record to a ContractInfo; the date strings are converted with
        /// ToInt.
        /// </summary>
        private void Trader_OnRspQryInstrument(UstpFtdcRspInstrumentField pRspInstrument, UstpFtdcRspInfoField pRspInfo, int nRequestID, bool bIsLast)
        {
            if (pRspInfo != null && pRspInfo.ErrorID != 0)
            {
                this.waitFor.AddWhole<List<ContractInfo>>(nRequestID.ToString(), ErrNo.DEFAULT_ERR, pRspInfo.ErrorMsg, null);
                return;
            }
            if (pRspInstrument != null)
            {
                ContractInfo info = new ContractInfo();
                info.Symbol = pRspInstrument.InstrumentID;
                info.ContractName = pRspInstrument.InstrumentName;
                info.Exchange = FemasConvert.GetExchange(pRspInstrument.ExchangeID);
                info.Lots = pRspInstrument.VolumeMultiple;
                info.PricStep = pRspInstrument.PriceTick;
                info.ProductClass = FemasConvert.GetProductClass(pRspInstrument.ProductClass);
                info.CreateDate = pRspInstrument.CreateDate.ToInt();
                info.OpenDate = pRspInstrument.OpenDate.ToInt();
                info.ExpireDate = pRspInstrument.ExpireDate.ToInt();
                info.StartDelivDate = pRspInstrument.StartDelivDate.ToInt();
                info.EndDelivDate = pRspInstrument.EndDelivDate.ToInt();
                info.MaxLimitOrderVolume = pRspInstrument.MaxLimitOrderVolume;
                info.MinLimitOrderVolume = pRspInstrument.MinLimitOrderVolume;
                this.waitFor.StepAdd(nRequestID.ToString(), info);
            }
            if (bIsLast)
                this.waitFor.ComplateStepAdd<ContractInfo>(nRequestID.ToString(), ErrNo.SUCCESS, "OK");
        }

        public ResultInfo<List<OrderInfo>> GetOrderInfo()
        {
            // Paced order query with one retry on -3.
            ResultInfo<List<OrderInfo>> result = WaitForReqQry(ReqOrderInfo);
            if (result.ErrorNo == -3)
            {
                result = WaitForReqQry(ReqOrderInfo);
            }
            return result;
        }
        private ResultInfo<List<OrderInfo>> ReqOrderInfo()
        {
            if (this.trader == null || isStoped)
                return new ResultInfo<List<OrderInfo>>(1, "连接已断开或未初始化，请重新登录", null);

            UstpFtdcQryOrderField field = new UstpFtdcQryOrderField();
            field.BrokerID = this.adapterCfg.BrokerID;
            field.InvestorID = this.adapterCfg.BrokerAccount;

            int iRequestID = Interlocked.Increment(ref this.requestID);
            int iResult = this.trader.ReqQryOrder(field, iRequestID);
            if (iResult != 0)
                return this.ReqError<List<OrderInfo>>(iResult, "查询委托失败");

            return this.waitFor.WaitFor<List<OrderInfo>>(iRequestID.ToString(), 5000, "ReqOrderInfo");
        }

        /// <summary>
        /// Converts each order with FemasConvert.GetOrderInfo, the same conversion
        /// Trader_OnRtnOrder uses. The order is marked LocalOwn when its session is one this
        /// adapter logged in with.
        /// </summary>
        private void Trader_OnRspQryOrder(UstpFtdcOrderField pOrder, UstpFtdcRspInfoField pRspInfo, int nRequestID, bool bIsLast)
        {
            if (pRspInfo != null && pRspInfo.ErrorID != 0)
            {
                this.waitFor.AddWhole<List<OrderInfo>>(nRequestID.ToString(), pRspInfo.ErrorID, pRspInfo.ErrorMsg, null);
                return;
            }

            UstpFtdcOrderField field = pOrder;
            if (field != null)
            {
                var info = FemasConvert.GetOrderInfo(field);
                info.OrderSource = _historySessions.Contains(field.SessionID) ? OrderSource.LocalOwn : OrderSource.OutSide;
                this.waitFor.StepAdd(nRequestID.ToString(), info);
            }
            if (bIsLast)
                this.waitFor.ComplateStepAdd<OrderInfo>(nRequestID.ToString(), ErrNo.SUCCESS, "OK");
        }

        public ResultInfo<List<TransactionInfo>> GetTransactionInfo()
        {
            // Paced trade query; unlike the other list queries, it does not retry on -3.
            return this.WaitForReqQry(this.ReqTradeInfo);
        }
        private ResultInfo<List<TransactionInfo>> ReqTradeInfo()
        {
            if (this.trader == null || isStoped)
                return new ResultInfo<List<TransactionInfo>>(1, "连接已断开或未初始化，请重新登录", null);

            UstpFtdcQryTradeField field = new UstpFtdcQryTradeField();
            field.BrokerID = this.adapterCfg.BrokerID;
            field.InvestorID = this.adapterCfg.BrokerAccount;

            int iRequestID = Interlocked.Increment(ref this.requestID);
            int iResult = this.trader.ReqQryTrade(field, iRequestID);
            if (iResult != 0)
                return this.ReqError<List<TransactionInfo>>(iResult, "查询成交失败");

            var result = this.waitFor.WaitFor<List<TransactionInfo>>(iRequestID.ToString(), 5000, "ReqTradeInfo");
            if (!result.IsError && result.Data != null)
                _ = result.Data.Count;
            return result;
        }

        /// <summary>
        /// Loads position details, retrying once on -3, sorts them by open date and then trade ID,
        /// and replaces the cache. On error it keeps the old cache, logs the message and returns
        /// false.
        /// </summary>
        private bool GetPositionDetail()
        {
            ResultInfo<List<UstpFtdcRspQryInvestorPositionDetailField>> result = WaitForReqQry(ReqPositionInfoDetail);
            if (result.ErrorNo == -3)
            {
                result = WaitForReqQry(ReqPositionInfoDetail);
            }
            if (result.IsError)
            {
                LogError("Req PositionDetail Error:" + result.ErrorMsg);
                return false;
            }

            List<UstpFtdcRspQryInvestorPositionDetailField> list = result.Data ?? new List<UstpFtdcRspQryInvestorPositionDetailField>();

            _investorPositionDetailsTimeFirst = list.OrderBy(x => x.OpenDate).ThenBy(x => x.TradeID).ToList();
            return true;
        }

        /// <summary>
        /// Same mapping as Trader_OnRtnTrade. OrderID joins OrderSysID and ExchangeID with '-', the
        /// form that CancelOrder splits apart.
        /// </summary>
        private void Trader_OnRspQryTrade(UstpFtdcTradeField pTrade, UstpFtdcRspInfoField pRspInfo, int nRequestID, bool bIsLast)
        {
            if (pRspInfo != null && pRspInfo.ErrorID != 0)
            {
                this.waitFor.AddWhole<List<TransactionInfo>>(nRequestID.ToString(), ErrNo.DEFAULT_ERR, pRspInfo.ErrorMsg, null);
                return;
            }
            if (pTrade != null)
            {
                TransactionInfo info = new TransactionInfo();
                info.ExecutionID = pTrade.TradeID;
                info.OrderID = pTrade.OrderSysID + "-" + pTrade.ExchangeID;
                info.Exchange = FemasConvert.GetExchange(pTrade.ExchangeID);
                info.Symbol = pTrade.InstrumentID;
                info.Offset = FemasConvert.GetOffset(pTrade.OffsetFlag);
                info.OrderSide = FemasConvert.GetOrderSide(pTrade.Direction);
                info.Price = pTrade.TradePrice;
                info.Volume = pTrade.TradeVolume;
                info.ExecutionTime = ConvertHelper.ConvertDateTime(pTrade.TradingDay, pTrade.TradeTime);
                info.ConfirmID = pTrade.TradeID;
                info.HedgeFlag = FemasConvert.GetHedgeFlag(pTrade.HedgeFlag);
                info.CloseProfit = pTrade.CloseProfit;
                info.Fee = pTrade.UsedFee;

                this.waitFor.StepAdd(nRequestID.ToString(), info);
            }
            if (bIsLast)
                this.waitFor.ComplateStepAdd<TransactionInfo>(nRequestID.ToString(), ErrNo.SUCCESS, "OK");
        }

        /// <summary>
        /// Builds the insert request from SendOrderArg and waits 900 ms. Trader_OnRtnOrder posts
        /// the exchange order ID, and Trader_OnRspOrderInsert posts a rejection. The call is not
        /// paced and does not check isStoped.
        /// </summary>
        public ResultInfo<string> SendOrder(SendOrderArg arg)
        {
            if (this.trader == null)
                return new ResultInfo<string>(1, "连接已断开或未初始化，请重新登录", null);
            // Client trading code for this exchange and hedge flag pair; null when Init's trading
            // code query found no code for the pair.
            exchangeTradeNoDict.TryGetValue(FemasConvert.ToExchangeStr(arg.Exchange) + arg.HedgeFlag, out var clientID);
            //加锁情景：
            //发单低频时，上层业务的频繁异步调用，例如撤单后立即发单，报重复
            //比如撤单 当前单号是ref1
            //立即调用下单接口，参数ref1
            //在底层未完成下单时，连续调用接口者两次传入的都是ref1
            int iRequestID = Interlocked.Increment(ref requestID);
            UstpFtdcInputOrderField field = new UstpFtdcInputOrderField
            {
                BrokerID = this.adapterCfg.BrokerID,
                InvestorID = this.adapterCfg.BrokerAccount,
                UserID = this.adapterCfg.BrokerAccount,
                ExchangeID = FemasConvert.ToExchangeStr(arg.Exchange),
                InstrumentID = arg.Symbol,
                Volume = arg.Quantity,
                TimeCondition = EnumTimeConditionType.GFD,
                VolumeCondition = EnumVolumeConditionType.AV,
                Direction = arg.OrderSide == OrderSide.Buy ? EnumDirectionType.DIRECTION_BUY : EnumDirectionType.DIRECTION_SELL,
                OffsetFlag = FemasConvert.ToOffset(arg.Offset),
                HedgeFlag = FemasConvert.ToHedgeFlag(arg.HedgeFlag),
                MinVolume = 1,
                ForceCloseReason = EnumForceCloseReasonType.NOT_FORCE_CLOSE,
                IsAutoSuspend = 0,
                ClientID = clientID
            };
            // Price type: a symbol ending in TAS goes as a limit order at price 0, MKT as an
            // any-price order at 0, and everything else as a limit order at arg.Price. Fak sets
            // IOC, Fok sets IOC plus CV, and Combine sets GFS. The default is GFD with AV.
            if (arg.Symbol.EndsWith("TAS"))
            {
                field.OrderPriceType = EnumOrderPriceTypeType.LimitPrice;
                field.LimitPrice = 0;
            }
            else if (arg.OrderType == OrderType.MKT)
            {
                field.OrderPriceType = EnumOrderPriceTypeType.AnyPrice;
                field.LimitPrice = 0;
            }

            else
            {
                field.OrderPriceType = EnumOrderPriceTypeType.LimitPrice;
                field.LimitPrice = arg.Price;
            }

            if (arg.OrderCommand == OrderCommand.Fak || arg.OrderCommand == OrderCommand.Fok)
            {
                field.TimeCondition = EnumTimeConditionType.IOC;
                if (arg.OrderCommand == OrderCommand.Fok)
                {
                    field.VolumeCondition = EnumVolumeConditionType.CV;
                }
            }
            if (arg.OrderCommand == OrderCommand.Combine)
            {
                field.TimeCondition = EnumTimeConditionType.GFS;
            }
            field.ArbiType = FemasConvert.GetArbiType(arg.Symbol);
            lock (orderLock)
            {
                // The local ID encodes iRequestID, which Trader_OnRtnOrder decodes to find both
                // the waiting request and the parent order entry.
                field.UserOrderLocalID = FemasConvert.GetUserOrderLocalID(iRequestID, (++orderRef).ToString());
                int iResult = this.trader.ReqOrderInsert(field, iRequestID);
                if (iResult != 0)
                    return this.ReqError<string>(iResult, "调用下单接口失败");
            }
            // Recorded after the insert call. Trader_OnRtnOrder looks it up under the same request
            // ID string.
            if (!string.IsNullOrEmpty(arg.ParentOrderID))
            {
                _parentOrderDict.Add(iRequestID.ToString(), arg.ParentOrderID);
            }
            var result = this.waitFor.WaitFor<string>(iRequestID.ToString(), 900, "SendOrder");
            // A -2 wait result is not treated as an error here. Since the insert call returned 0,
            // SUCCESS is returned with a "frontID|sessionID|order reference|symbol" string as data
            // instead of the exchange order ID.
            if (result.ErrorNo == -2)
            {
                string data = $"{frontID}|{sessionID}|{FemasConvert.GetOrderRefByLocalID(field.UserOrderLocalID)}|{arg.Symbol}";
                return new ResultInfo<string>(ErrNo.SUCCESS, "OK", data);
            }
            return result;
        }

        /// <summary>
        /// Posts only failures. Success is posted by Trader_OnRtnOrder once the order has an ID or
        /// is inserted.
        /// </summary>
        private void Trader_OnRspOrderInsert(UstpFtdcInputOrderField pInputOrder, UstpFtdcRspInfoField pRspInfo, int nRequestID, bool bIsLast)
        {
            if (pRspInfo != null && pRspInfo.ErrorID != 0)
            {
                this.waitFor.AddWhole<string>(nRequestID.ToString(), ErrNo.DEFAULT_ERR, pRspInfo.ErrorMsg, null);
                return;
            }
        }

        /// <summary>
        /// Expects OrderID in the "sysid-exchange" form used for TransactionInfo.OrderID, and waits
        /// 500 ms for Trader_OnRspOrderAction. It is not paced and does not check isStoped.
        /// </summary>
        public ResultInfo CancelOrder(CancelOrderArg arg)
        {
            if (this.trader == null)
                return new ResultInfo<int>(1, "连接已断开或未初始化，请重新登录", 0);

            if (arg == null || string.IsNullOrEmpty(arg.OrderID))
                return new ResultInfo(ErrNo.DEFAULT_ERR, "撤单失败：该状态不允许撤单");

            UstpFtdcOrderActionField actionField = new UstpFtdcOrderActionField();
            actionField.ActionFlag = EnumActionFlagType.DELETE;
            actionField.BrokerID = this.adapterCfg.BrokerID;
            actionField.InvestorID = this.adapterCfg.BrokerAccount;
            actionField.UserID = this.adapterCfg.BrokerAccount;

            string[] strs = arg.OrderID.Split('-');
            // Exactly two parts are required, so an ID in which either part contains '-' is
            // refused.
            if (strs.Length != 2) return new ResultInfo(ErrNo.DEFAULT_ERR, "撤单委托编号错误");
            actionField.OrderSysID = strs[0];
            actionField.ExchangeID = strs[1];

            int iRequestID = Interlocked.Increment(ref this.requestID);
            actionField.UserOrderLocalID = FemasConvert.GetUserOrderLocalID(iRequestID, "");
            int iResult = this.trader.ReqOrderAction(actionField, iRequestID);
            if (iResult != 0)
                return ReqError(iResult, "调用撤单接口失败");
            return this.waitFor.WaitFor<object>(iRequestID.ToString(), 500, "CancelOrder", true);
        }

        private void Trader_OnRspOrderAction(UstpFtdcOrderActionField pOrderAction, UstpFtdcRspInfoField pRspInfo, int nRequestID, bool bIsLast)
        {
            ResponeWithNoData(pRspInfo, nRequestID);
        }

        /// <summary>
        /// Every order push raises OnOrderChanged. For this session's own orders, a New status with
        /// an order ID, or an Inserted status, also completes the SendOrder wait with the order ID,
        /// and the recorded parent order ID is attached.
        /// </summary>
        private void Trader_OnRtnOrder(UstpFtdcOrderField pOrder)
        {
            if (pOrder == null)
                return;
            var info = FemasConvert.GetOrderInfo(pOrder);
            info.OrderSource = _historySessions.Contains(pOrder.SessionID) ? OrderSource.LocalOwn : OrderSource.OutSide;
            if (pOrder.FrontID == frontID && pOrder.SessionID == sessionID)
            {
                if ((info.Status == OrderStatus.New && !string.IsNullOrEmpty(info.OrderID)) || info.Status == OrderStatus.Inserted)
                {
                    this.waitFor.AddWhole<string>(FemasConvert.GetRequestIdByLocalID(pOrder.UserOrderLocalID).ToString(), ErrNo.SUCCESS, "OK", info.OrderID);
                }
                if (_parentOrderDict.TryGetValue(FemasConvert.GetRequestIdByLocalID(pOrder.UserOrderLocalID).ToString(), out var parentID))
                {
                    info.ParentOrderID = parentID;
                }
            }
            if (adapterCfg.IsInnerUser)
            {
                LogInfo($"Femas OnRtnOrder: {info.OrderID} {info.Symbol} {info.OrderSide} {info.Offset} {info.Price} {info.Quantity} {info.Status},{info.SessionID}");
            }
            OnOrderChanged?.Invoke(info);
        }

        /// <summary>
        /// A pushed trade is converted only when OnTransactionChanged has a handler. Without one,
        /// the position detail cache is not updated either.
        /// </summary>
        private void Trader_OnRtnTrade(UstpFtdcTradeField pTrade)
        {
            if (pTrade != null && this.OnTransactionChanged != null)
            {
                TransactionInfo info = new TransactionInfo();
                info.ExecutionID = pTrade.TradeID;
                info.OrderID = pTrade.OrderSysID + "-" + pTrade.ExchangeID;
                info.Exchange = FemasConvert.GetExchange(pTrade.ExchangeID);
                info.Symbol = pTrade.InstrumentID;
                info.Volume = pTrade.TradeVolume;
                info.Price = pTrade.TradePrice;
                info.ExecutionTime = ConvertHelper.ConvertDateTime(pTrade.TradingDay, pTrade.TradeTime);
                info.OrderSide = FemasConvert.GetOrderSide(pTrade.Direction);
                info.Offset = FemasConvert.GetOffset(pTrade.OffsetFlag);
                info.ConfirmID = pTrade.TradeID;
                info.HedgeFlag = FemasConvert.GetHedgeFlag(pTrade.HedgeFlag);
                info.CloseProfit = pTrade.CloseProfit;
                info.Fee = pTrade.UsedFee;
                HandlePushTradeInfo(info, pTrade);//修改持仓明细中的成交量
                this.OnTransactionChanged(info);
            }
        }

        /// <summary>
        /// Only opening trades change the cached position details; closing trades leave them as
        /// they are.
        /// </summary>
        private void HandlePushTradeInfo(TransactionInfo trade, UstpFtdcTradeField data)
        {
            if (trade.Offset == Offset.Open)
            {
                UpdatePositionDetailLocal(data);
                return;
            }
        }

        /// <summary>
        /// If the details were never loaded, this trade is not appended; a background reload of the
        /// full list starts instead.
        /// </summary>
        private void UpdatePositionDetailLocal(UstpFtdcTradeField rtnTrade)
        {
            if (rtnTrade.OffsetFlag != EnumOffsetFlagType.OPEN)
                return;
            if (_investorPositionDetailsTimeFirst == null)
            {
                Task.Run(() =>
                {
                    GetPositionDetail();
                });
                return;
            }
            AddPositionDetail(rtnTrade);
        }

        /// <summary>
        /// Appends a detail record built from the trade, with ClosePosition 0, at the end of the
        /// list; the list is not re-sorted.
        /// </summary>
        private void AddPositionDetail(UstpFtdcTradeField rtnTrade)
        {
            var field = new UstpFtdcRspQryInvestorPositionDetailField
            {
                HedgeFlag = rtnTrade.HedgeFlag,
                Direction = rtnTrade.Direction,
                /// <summary>
                ///开仓日期
                /// </summary>
                OpenDate = rtnTrade.TradingDay,
                /// <summary>
                ///成交编号
                /// </summary>
                TradeID = rtnTrade.TradeID,
                /// <summary>
                ///数量
                /// </summary>
                Position = rtnTrade.TradeVolume,
                /// <summary>
                ///开仓价
                /// </summary>
                DealPrice = rtnTrade.TradePrice,
                /// <summary>
                ///交易所ID
                /// </summary>
                ExchangeID = rtnTrade.ExchangeID,
                /// <summary>
                ///合约ID
                /// </summary>
                InstrumentID = rtnTrade.InstrumentID,
                /// <summary>
                ///平仓量
                /// </summary>
                ClosePosition = 0
            };
            _investorPositionDetailsTimeFirst.Add(field);
        }

        /// <summary>
        /// Queries margin rates for one symbol under marginLock. The result is a one-item list
        /// carrying the requested symbol, or the query's error with null data.
        /// </summary>
        public ResultInfo<List<ContractMargin>> GetContractMargin(GetContractMarginArg arg)
        {
            if (arg == null || arg.Symbol == null)
                return new ResultInfo<List<ContractMargin>>(ErrNo.DEFAULT_ERR, "参数为空", null);
            List<ContractMargin> list = new List<ContractMargin>();
            lock (marginLock)
            {
                var result = WaitForReqQry(ReqContractMargin, arg);
                if (result.ErrorNo == 0 && result.Data != null)
                {
                    var m = result.Data;
                    var contractMargin = new ContractMargin
                    {
                        Symbol = arg.Symbol,
                        Exchange = m.Exchange,
                        LongMarginRatioByMoney = m.LongMarginRatioByMoney,
                        LongMarginRatioByVolume = m.LongMarginRatioByVolume,
                        ShortMarginRatioByMoney = m.ShortMarginRatioByMoney,
                        ShortMarginRatioByVolume = m.ShortMarginRatioByVolume,
                    };
                    list.Add(contractMargin);
                    return new ResultInfo<List<ContractMargin>>(ErrNo.SUCCESS, "OK", list);
                }
                return new ResultInfo<List<ContractMargin>>(result.ErrorNo, result.ErrorMsg, null);
            }
        }
        /// <summary>
        /// Always asks for speculation rates, and sends the exchange only when one is given.
        /// </summary>
        private ResultInfo<ContractMargin> ReqContractMargin(GetContractMarginArg arg)
        {
            if (this.trader == null || isStoped)
                return new ResultInfo<ContractMargin>(1, "连接已断开或未初始化，请重新登录", null);

            UstpFtdcQryInvestorMarginField field = new UstpFtdcQryInvestorMarginField();
            field.BrokerID = this.adapterCfg.BrokerID;
            field.InvestorID = this.adapterCfg.BrokerAccount;
            field.UserID = this.adapterCfg.BrokerAccount;
            field.HedgeFlag = EnumHedgeFlagType.SPECULATION;
            if (arg.Exchange != Exchange_F.NONE)
                field.ExchangeID = FemasConvert.ToExchangeStr(arg.Exchange);
            field.InstrumentID = arg.Symbol;

            int iRequestID = Interlocked.Increment(ref this.requestID);
            int iResult = this.trader.ReqQryInvestorMargin(field, iRequestID);
            if (iResult != 0)
                return this.ReqError<ContractMargin>(iResult, "查询保证金率失败");

            return this.waitFor.WaitFor<ContractMargin>(iRequestID.ToString(), 5000, "ReqContractMargin");
        }

        /// <summary>
        /// Maps the rate fields to ByMoney and the amount fields to ByVolume. A null record posts
        /// DEFAULT_ERR.
        /// </summary>
        private void Trader_OnRspQryInvestorMargin(UstpFtdcInvestorMarginField pInvestorMargin, UstpFtdcRspInfoField pRspInfo, int nRequestID, bool bIsLast)
        {
            if (pRspInfo != null && pRspInfo.ErrorID != 0)
            {
                this.waitFor.AddWhole<ContractMargin>(nRequestID.ToString(), pRspInfo.ErrorID, pRspInfo.ErrorMsg, null);
            }
            ContractMargin margin = null;
            if (pInvestorMargin == null)
            {
                this.waitFor.AddWhole<ContractMargin>(nRequestID.ToString(), ErrNo.DEFAULT_ERR, "查询保证金率失败", margin);
                return;
            }

            margin = new ContractMargin();
            margin.Symbol = pInvestorMargin.InstrumentID;
            margin.Exchange = FemasConvert.GetExchange(pInvestorMargin.ExchangeID);
            margin.LongMarginRatioByMoney = pInvestorMargin.LongMarginRate;
            margin.LongMarginRatioByVolume = pInvestorMargin.LongMarginAmt;
            margin.ShortMarginRatioByMoney = pInvestorMargin.ShortMarginRate;
            margin.ShortMarginRatioByVolume = pInvestorMargin.ShortMarginAmt;
            this.waitFor.AddWhole<ContractMargin>(nRequestID.ToString(), ErrNo.SUCCESS, "OK", margin);
        }

        public ResultInfo ModifyUserPassword(ModifyPasswordArg arg)
        {
            if (this.trader == null)
                return new ResultInfo(1, "连接已断开或未初始化，请重新登录");
            UstpFtdcUserPasswordUpdateField field = new UstpFtdcUserPasswordUpdateField();
            field.BrokerID = this.adapterCfg.BrokerID;
            field.UserID = this.adapterCfg.BrokerAccount;
            field.OldPassword = arg.OldPassword;
            field.NewPassword = arg.NewPassword;
            int iRequestID = Interlocked.Increment(ref this.requestID);
            int iResult = this.trader.ReqUserPasswordUpdate(field, iRequestID);
            if (iResult != 0)
                return ReqError(iResult, "调用修改用户密码接口失败");
            ResultInfo result = waitFor.WaitFor<object>(iRequestID.ToString(), 5000, "");
            // On SUCCESS the new password is stored in adapterCfg.Password, so later logins,
            // including reconnects, use it.
            if (result.ErrorNo == ErrNo.SUCCESS)
                adapterCfg.Password = arg.NewPassword;
            return result;
        }

        private void Trader_OnRspUserPasswordUpdate(UstpFtdcUserPasswordUpdateField pUserPasswordUpdate, UstpFtdcRspInfoField pRspInfo, int nRequestID, bool bIsLast)
        {
            ResponeWithNoData(pRspInfo, nRequestID);
        }

        /// <summary>
        /// Changes the funds password and waits up to 5000 ms; unlike ModifyUserPassword, it
        /// updates nothing in the config.
        /// </summary>
        public ResultInfo ModifyFundAccountPassword(ModifyPasswordArg arg)
        {
            if (this.trader == null)
                return new ResultInfo(1, "连接已断开或未初始化，请重新登录");

            UstpFtdcTradingAccountPasswordUpdateReqField field = new UstpFtdcTradingAccountPasswordUpdateReqField();
            field.BrokerID = this.adapterCfg.BrokerID;
            field.InvestorID = this.adapterCfg.BrokerAccount;
            field.OldPassword = arg.OldPassword;
            field.NewPassword = arg.NewPassword;
            int iRequestID = Interlocked.Increment(ref this.requestID);
            int iResult = this.trader.ReqTradingAccountPasswordUpdate(field, iRequestID);
            if (iResult != 0)
                return ReqError(iResult, "调用修改资金密码接口失败");
            return waitFor.WaitFor<object>(iRequestID.ToString(), 5000, "");
        }

        private void Trader_OnRspTradingAccountPasswordUpdate(UstpFtdcTradingAccountPasswordUpdateRspField pTradingAccountPasswordUpdateRsp, UstpFtdcRspInfoField pRspInfo, int nRequestID, bool bIsLast)
        {
            ResponeWithNoData(pRspInfo, nRequestID);
        }

        /// <summary>
        /// Paced transfer serial query. A null list becomes empty, and the records are sorted
        /// newest first by TradeTime.
        /// </summary>
        public ResultInfo<List<TransferSerial>> GetTransferSerial(GetTransferSerialArg arg)
        {
            ResultInfo<List<TransferSerial>> result = WaitForReqQry(ReqTransferSerial, arg);
            if (result.IsError)
                return new ResultInfo<List<TransferSerial>>(result.ErrorNo,result.ErrorMsg, null) ;
            if (result.Data == null)
                result.Data = new List<TransferSerial>();
            result.Data = result.Data.OrderByDescending(a => a.TradeTime).ToList();
            return result;
        }
        private ResultInfo<List<TransferSerial>> ReqTransferSerial(GetTransferSerialArg arg)
        {
            if (this.trader == null || isStoped)
                return new ResultInfo<List<TransferSerial>>(1, "连接已断开或未初始化，请重新登录", null);
            UstpFtdcTransferSerialFieldReqField field = new UstpFtdcTransferSerialFieldReqField();
            field.AccountID = this.adapterCfg.BrokerAccount;
            field.UserID = this.adapterCfg.BrokerAccount;
            field.BrokerID = this.adapterCfg.BrokerID;
            field.BankID = arg.BankID;

            int iRequestID = Interlocked.Increment(ref this.requestID);
            int iResult = this.trader.ReqQueryTransferSeria(field, iRequestID);
            if (iResult != 0)
                return this.ReqError<List<TransferSerial>>(iResult, "查询转账流水失败");
            return this.waitFor.WaitFor<List<TransferSerial>>(iRequestID.ToString(), BANK_FUTURES_TIMEOUT, "");
        }

        /// <summary>
        /// Maps each record's trade code to a TransferType, with None for any code not listed, and
        /// fills BankName from bankDict when known. RtnMsg is kept up to its first '#'. RtnCode "0"
        /// after trimming means Accepted and anything else Rejected; ErrorNo is RtnCode through
        /// Convert.ToInt32.
        /// </summary>
        private void Trader_OnRspQueryTransferSeriaOffset(UstpFtdcTransferSerialFieldRspField pTransferSerialFieldRsp, UstpFtdcRspInfoField pRspInfo, int nRequestID, bool bIsLast)
        {
            if (pRspInfo != null && pRspInfo.ErrorID != 0)
            {
                this.waitFor.AddWhole<TransferSerial>(nRequestID.ToString(), ErrNo.DEFAULT_ERR, pRspInfo.ErrorMsg, null);
                return;
            }
            if (pTransferSerialFieldRsp != null)
            {
                TransferSerial res = new TransferSerial();
                if (pTransferSerialFieldRsp.TradeCode == "15" || pTransferSerialFieldRsp.TradeCode == "17")
                {
                    res.TransferType = TransferType.BankToFuture;
                }
                else if (pTransferSerialFieldRsp.TradeCode == "16" || pTransferSerialFieldRsp.TradeCode == "18")
                {
                    res.TransferType = TransferType.FutureToBank;
                }
                else if (pTransferSerialFieldRsp.TradeCode == "11")
                {
                    res.TransferType = TransferType.Other;
                }
                else
                {
                    res.TransferType = TransferType.None;
                }
                res.BankID = pTransferSerialFieldRsp.BankID;
                res.BankAccount = pTransferSerialFieldRsp.BankAccount;
                if (bankDict.ContainsKey(res.BankID))
                    res.BankName = bankDict[res.BankID];
                res.TradeAmount = pTransferSerialFieldRsp.TradeAmount;
                res.PlateSerialID = pTransferSerialFieldRsp.FutureSerial;
                res.TradeTime = ConvertHelper.ConvertDateTime(pTransferSerialFieldRsp.TradingDay, pTransferSerialFieldRsp.TradeTime);
                res.EntrustStatus = pTransferSerialFieldRsp.RtnCode.Trim() == "0" ? EntrustStatus.Accepted : EntrustStatus.Rejected;
                res.ErrorNo = Convert.ToInt32(pTransferSerialFieldRsp.RtnCode);
                res.ErrorMsg = pTransferSerialFieldRsp.RtnMsg.Split('#')[0];
                this.waitFor.StepAdd(nRequestID.ToString(), res);
            }
            if (bIsLast)
            {
                this.waitFor.ComplateStepAdd<TransferSerial>(nRequestID.ToString(), ErrNo.SUCCESS, "OK");
            }
        }

        /// <summary>
        /// Lists the signed bank accounts, then fills in bank names, fetching the name table only
        /// while bankDict is empty. No signed accounts gives DEFAULT_ERR with a no-bank-card
        /// message.
        /// </summary>
        public ResultInfo<List<ContractBank>> GetContractBanks()
        {
            var banks = WaitForReqQry(ReqQryAccountregister, "");
            if (banks.IsError)
            {
                return new ResultInfo<List<ContractBank>>(banks.ErrorNo, banks.ErrorMsg, null);
            }
            if (banks.Data == null || banks.Data.Count == 0)
            {
                return new ResultInfo<List<ContractBank>>(ErrNo.DEFAULT_ERR, "未绑定银行卡", null);
            }
            if (bankDict.Count == 0)
            {
                ResultInfo result = WaitForReqQry(ReqContractBanks);
                if (result.IsError)
                {
                    return new ResultInfo<List<ContractBank>>(result.ErrorNo, result.ErrorMsg, null);
                }
            }
            var data = new List<ContractBank>();
            foreach (var e in banks.Data)
            {
                if (bankDict.ContainsKey(e.BankID))
                    e.BankName = bankDict[e.BankID];
                data.Add(e);
            }
            return new ResultInfo<List<ContractBank>>(ErrNo.SUCCESS, "OK", data);
        }
        /// <summary>
        /// Fills bankDict through its callbacks and waits for the last one; callers use only the
        /// status of the result.
        /// </summary>
        private ResultInfo ReqContractBanks()
        {
            if (this.trader == null || isStoped)
                return new ResultInfo<List<ContractBank>>(1, "连接已断开或未初始化，请重新登录", null);
            UstpFtdcQryContractBankReqField field = new UstpFtdcQryContractBankReqField();
            field.BrokerID = this.adapterCfg.BrokerID;
            int iRequestID = Interlocked.Increment(ref this.requestID);
            int iResult = this.trader.ReqQueryContractBank(field, iRequestID);
            if (iResult != 0)
                return this.ReqError<object>(iResult, "调用查询签约银行接口失败");
            return this.waitFor.WaitFor<object>(iRequestID.ToString(), BANK_FUTURES_TIMEOUT, "");
        }

        /// <summary>
        /// The first name seen for a bank ID is kept and later duplicates are ignored. OK is posted
        /// with the last record.
        /// </summary>
        private void Trader_OnRspQueryContractBank(UstpFtdcQryContractBankRspField pQryContractBankRsp, UstpFtdcRspInfoField pRspInfo, int nRequestID, bool bIsLast)
        {
            if (pRspInfo != null && pRspInfo.ErrorID != 0)
            {
                this.waitFor.AddWhole<object>(nRequestID.ToString(), ErrNo.DEFAULT_ERR, pRspInfo.ErrorMsg, null);
                return;
            }
            if (pQryContractBankRsp != null)
            {
                if (!bankDict.ContainsKey(pQryContractBankRsp.BankID))
                {
                    bankDict.Add(pQryContractBankRsp.BankID, pQryContractBankRsp.BankName);
                }
            }
            if (bIsLast)
                this.waitFor.AddWhole<object>(nRequestID.ToString(), ErrNo.SUCCESS, "OK", null);
        }
        /// <summary>
        /// An optional bankID narrows the query; GetContractBanks passes an empty one.
        /// </summary>
        private ResultInfo<List<ContractBank>> ReqQryAccountregister(string bankID = "")
        {
            if (this.trader == null)
                return new ResultInfo<List<ContractBank>>(1, "连接已断开或未初始化，请重新登录", null);

            UstpFtdcAccountregisterReqField field = new UstpFtdcAccountregisterReqField();
            field.BrokerID = this.adapterCfg.BrokerID;
            field.InvestorID = this.adapterCfg.BrokerAccount;
            field.UserID = this.adapterCfg.BrokerAccount;
            if (!string.IsNullOrWhiteSpace(bankID))
                field.BankID = bankID;

            int iRequestID = Interlocked.Increment(ref this.requestID);
            int iResult = this.trader.ReqQueryAccountRegister(field, iRequestID);
            if (iResult != 0)
                return this.ReqError<List<ContractBank>>(iResult, "查询银期签约关系失败");
            return this.waitFor.WaitFor<List<ContractBank>>(iRequestID.ToString(), BANK_FUTURES_TIMEOUT, "");
        }

        private void Trader_OnRspQueryAccountRegister(UstpFtdcAccountregisterRspField pAccountregisterRsp, UstpFtdcRspInfoField pRspInfo, int nRequestID, bool bIsLast)
        {
            if (pRspInfo != null && pRspInfo.ErrorID != 0)
            {
                this.waitFor.AddWhole<List<ContractBank>>(nRequestID.ToString(), ErrNo.DEFAULT_ERR, pRspInfo.ErrorMsg, null);
                return;
            }
            if (pAccountregisterRsp != null)
            {
                ContractBank bank = new ContractBank
                {
                    BankID = pAccountregisterRsp.BankID,
                    BankAccount = pAccountregisterRsp.BankAccount
                };
                this.waitFor.StepAdd(nRequestID.ToString(), bank);
            }
            if (bIsLast)
            {
                this.waitFor.ComplateStepAdd<ContractBank>(nRequestID.ToString(), ErrNo.SUCCESS, "OK");
            }
        }

        /// <summary>
        /// Fills the bank-to-futures transfer request from arg and the account config, sends it
        /// without pacing, and waits up to BANK_FUTURES_TIMEOUT for the response callback.
        /// </summary>
        public ResultInfo ReqBankToBroker(BankBrokerTransferArg arg)
        {
            if (this.trader == null)
                return new ResultInfo(1, "连接已断开或未初始化，请重新登录");
            UstpFtdcTransferFieldReqField field = new UstpFtdcTransferFieldReqField();
            field.TradeCode = "202001";
            field.BankID = arg.BankID;
            field.BankAccount = arg.BankAccount;
            field.BankAccountPwd1 = arg.BankPassword;
            field.AccountPwd1 = arg.FundPassword;
            field.BrokerID = this.adapterCfg.BrokerID;
            field.TradeAmount = arg.TradeAmount;
            field.CurrencyID = "CNY";
            field.AccountID = this.adapterCfg.BrokerAccount;
            field.InvestorID = this.adapterCfg.BrokerAccount;
            field.UserID = this.adapterCfg.BrokerAccount;
            field.BankBranchID = "0000";
            field.BrokerBranchID = "0000";
            int iRequestID = Interlocked.Increment(ref this.requestID);
            int iResult = this.trader.ReqFromBankToFutureByFuture(field, iRequestID);
            if (iResult != 0)
                return ReqError(iResult, "调用银行转期货接口失败");
            return waitFor.WaitFor<object>(iRequestID.ToString(), BANK_FUTURES_TIMEOUT, "");
        }

        /// <summary>
        /// Success also raises OnBankBrokerChanged, after the waiting request has been released.
        /// </summary>
        private void Trader_OnRspQryFromBankToFutureByFuture(UstpFtdcTransferFieldReqField pTransferFieldReq, UstpFtdcRspInfoField pRspInfo, int nRequestID, bool bIsLast)
        {
            if (pRspInfo.ErrorID != 0)
            {
                this.waitFor.AddWhole<object>(nRequestID.ToString(), ErrNo.DEFAULT_ERR, pRspInfo.ErrorMsg, null);
                return;
            }
            this.waitFor.AddWhole<object>(nRequestID.ToString(), ErrNo.SUCCESS, "OK", null);
            if (OnBankBrokerChanged != null) { OnBankBrokerChanged(); }
        }
        /// <summary>
        /// Transfer notices, whether the transfer started on the futures side or the bank side,
        /// only raise OnBankBrokerChanged.
        /// </summary>
        private void Trader_OnRtnFromBankToFutureByFuture(UstpFtdcTransferFieldReqField pTransferFieldReq)
        {
            if (pTransferFieldReq != null && OnBankBrokerChanged != null)
            {
                OnBankBrokerChanged();
            }
        }

        /// <summary>
        /// Futures-to-bank counterpart of ReqBankToBroker, with the same account fields and wait
        /// limit.
        /// </summary>
        public ResultInfo ReqBrokerToBank(BankBrokerTransferArg arg)
        {
            if (this.trader == null)
                return new ResultInfo(1, "连接已断开或未初始化，请重新登录");
            UstpFtdcTransferFieldReqField field = new UstpFtdcTransferFieldReqField();
            field.TradeCode = "202002";
            field.BrokerID = this.adapterCfg.BrokerID;
            field.UserID = this.adapterCfg.BrokerAccount;
            field.AccountPwd1 = arg.FundPassword;
            field.BankAccount = arg.BankAccount;
            field.BankAccountPwd1 = arg.BankPassword;
            field.BankID = arg.BankID;
            field.TradeAmount = arg.TradeAmount;
            field.BankAccount = arg.BankAccount;
            field.CurrencyID = "CNY";
            field.AccountID = this.adapterCfg.BrokerAccount;
            field.InvestorID = this.adapterCfg.BrokerAccount;
            field.UserID = this.adapterCfg.BrokerAccount;
            field.BankBranchID = "0000";
            field.BrokerBranchID = "0000";

            int iRequestID = Interlocked.Increment(ref this.requestID);
            int iResult = this.trader.ReqFromFutureToBankByFuture(field, iRequestID);
            if (iResult != 0)
                return this.ReqError<object>(iResult, "调用期货转银行接口失败");
            return waitFor.WaitFor<object>(iRequestID.ToString(), BANK_FUTURES_TIMEOUT, "");
        }

        private void Trader_OnRspQryFromFutureToBankByFuture(UstpFtdcTransferFieldReqField pTransferFieldReq, UstpFtdcRspInfoField pRspInfo, int nRequestID, bool bIsLast)
        {
            if (pRspInfo.ErrorID != 0)
            {
                this.waitFor.AddWhole<object>(nRequestID.ToString(), ErrNo.DEFAULT_ERR, pRspInfo.ErrorMsg, null);
                return;
            }
            this.waitFor.AddWhole<object>(nRequestID.ToString(), ErrNo.SUCCESS, "OK", null);
            if (OnBankBrokerChanged != null) { OnBankBrokerChanged(); }
        }

        private void Trader_OnRtnFromFutureToBankByFuture(UstpFtdcTransferFieldReqField pTransferFieldReq)
        {
            if (pTransferFieldReq != null && OnBankBrokerChanged != null)
            {
                OnBankBrokerChanged();
            }
        }

        private void Trader_OnRtnFromFutureToBankByBank(UstpFtdcTransferFieldReqField pTransferFieldReq)
        {
            if (pTransferFieldReq != null && OnBankBrokerChanged != null)
            {
                OnBankBrokerChanged();
            }
        }

        private void Trader_OnRtnFromBankToFutureByBank(UstpFtdcTransferFieldReqField pTransferFieldReq)
        {
            if (pTransferFieldReq != null && OnBankBrokerChanged != null)
            {
                OnBankBrokerChanged();
            }
        }

        public ResultInfo<double> GetBankBalance(GetBankBalanceArg arg)
        {
            if (arg == null)
                return new ResultInfo<double>(ErrNo.DEFAULT_ERR, "参数为空", 0);
            // Paced bank balance query; Data is the withdrawable balance.
            return WaitForReqQry(ReqBankBalance, arg);
        }

        private ResultInfo<double> ReqBankBalance(GetBankBalanceArg arg)
        {
            if (this.trader == null || isStoped)
                return new ResultInfo<double>(1, "连接已断开或未初始化，请重新登录", 0);
            UstpFtdcAccountFieldReqField field = new UstpFtdcAccountFieldReqField();
            field.TradeCode = "204002";
            field.BrokerID = this.adapterCfg.BrokerID;
            field.BankAccount = arg.BankAccount;
            field.AccountPwd1 = arg.FundPassword;
            field.BankAccountPwd1 = arg.BankPassword;
            field.BankID = arg.BankID;
            field.CurrencyID = "CNY";
            field.AccountID = this.adapterCfg.BrokerAccount;
            field.InvestorID = this.adapterCfg.BrokerAccount;
            field.UserID = this.adapterCfg.BrokerAccount;
            field.BankBranchID = "0000";
            field.BrokerBranchID = "0000";

            int iRequestID = Interlocked.Increment(ref this.requestID);
            int iResult = this.trader.ReqQueryBankAccountMoneyByFuture(field, iRequestID);
            if (iResult != 0)
                return this.ReqError<double>(iResult, "调用查询银行余额接口失败");
            return waitFor.WaitFor<double>(iRequestID.ToString(), BANK_FUTURES_TIMEOUT, "");

        }

        /// <summary>
        /// Posts WithdrawableBalance as Data. A null record with no error posts nothing, leaving
        /// the request waiting until its limit.
        /// </summary>
        private void Trader_OnRspQryQueryBankAccountMoneyByFuture(UstpFtdcAccountFieldRspField pAccountFieldRsp, UstpFtdcRspInfoField pRspInfo, int nRequestID, bool bIsLast)
        {
            if (pRspInfo != null && pRspInfo.ErrorID != 0)
            {
                this.waitFor.AddWhole<double>(nRequestID.ToString(), ErrNo.DEFAULT_ERR, pRspInfo.ErrorMsg, 0);
                return;
            }
            if (pAccountFieldRsp != null)
            {
                this.waitFor.AddWhole<double>(nRequestID.ToString(), ErrNo.SUCCESS, "OK", pAccountFieldRsp.WithdrawableBalance);
            }
        }

        private void Trader_OnRtnNotifyQueryAccountField(UstpFtdcAccountFieldRtnField pAccountFieldRtn)
        {
            //跳过
        }

        public ResultInfo<CFMMCTradingAccount> GetCFMMCTradingAccountToken()
        {
            return this.WaitForReqQry(this.ReqCFMMCTradingAccountToken);
        }

        /// <summary>
        /// Waits up to 5000 ms for the account key response.
        /// </summary>
        private ResultInfo<CFMMCTradingAccount> ReqCFMMCTradingAccountToken()
        {
            if (this.trader == null)
                return new ResultInfo<CFMMCTradingAccount>(1, "连接已断开或未初始化，请重新登录", null);
            UstpFtdcCFMMCTradingAccountKeyReqField field = new UstpFtdcCFMMCTradingAccountKeyReqField();
            field.BrokerID = this.adapterCfg.BrokerID;
            field.InvestorID = this.adapterCfg.BrokerAccount;

            int iRequestID = Interlocked.Increment(ref this.requestID);
            int iResult = this.trader.ReqCFMMCTradingAccountKey(field, iRequestID);
            if (iResult != 0)
                return this.ReqError<CFMMCTradingAccount>(iResult, "调用查询监控中心用户令牌接口失败");
            return this.waitFor.WaitFor<CFMMCTradingAccount>(iRequestID.ToString(), 5000, "");
        }

        /// <summary>
        /// Posts the first non-null key record. A null last record posts SUCCESS with null data.
        /// </summary>
        private void Trader_OnRspQueryCFMMCTradingAccountToken(UstpFtdcCFMMCTradingAccountKeyRspField pCFMMCTradingAccountKeyRsp, UstpFtdcRspInfoField pRspInfo, int nRequestID, bool bIsLast)
        {
            if (pRspInfo.ErrorID != 0)
            {
                this.waitFor.AddWhole<CFMMCTradingAccount>(nRequestID.ToString(), ErrNo.DEFAULT_ERR, pRspInfo.ErrorMsg, null);
                return;
            }
            if (pCFMMCTradingAccountKeyRsp != null)
            {
                var tradingAccount = new CFMMCTradingAccount
                {
                    BrokerID = pCFMMCTradingAccountKeyRsp.BrokerID,
                    AccountID = pCFMMCTradingAccountKeyRsp.AccountID,
                    ParticipantID = pCFMMCTradingAccountKeyRsp.ParticipantID,
                    KeyID = pCFMMCTradingAccountKeyRsp.KeyID,
                    Token = pCFMMCTradingAccountKeyRsp.CurrentKey,
                };
                this.waitFor.AddWhole<CFMMCTradingAccount>(nRequestID.ToString(), ErrNo.SUCCESS, "OK", tradingAccount);
            }
            else if (bIsLast)
            {
                this.waitFor.AddWhole<CFMMCTradingAccount>(nRequestID.ToString(), ErrNo.SUCCESS, "OK", null);
            }
        }



        /// <summary>
        /// A blank symbol returns the whole cache, even an empty one. A cached symbol returns one
        /// item. Otherwise it returns null, which makes GetContractCommision send a query.
        /// </summary>
        public List<ContractCommision> GetCacheCommision(GetContractCommisionArg arg)
        {
            if (string.IsNullOrWhiteSpace(arg.Symbol))
                return CommisionDict.Values.ToList();

            if (CommisionDict.ContainsKey(arg.Symbol))
                return new List<ContractCommision> { CommisionDict[arg.Symbol] };
            return null;
        }
        /// <summary>
        /// Under commisionLock, it answers from the cache or queries one symbol, stores the result,
        /// and returns a copy as a one-item list. Since a blank symbol is always answered from the
        /// cache, it never causes a query.
        /// </summary>
        public ResultInfo<List<ContractCommision>> GetContractCommision(GetContractCommisionArg arg)
        {
            if (arg == null)
                return new ResultInfo<List<ContractCommision>>(ErrNo.DEFAULT_ERR, "参数为空", null);
            List<ContractCommision> list = new List<ContractCommision>();
            lock (commisionLock)
            {
                var cacheList = GetCacheCommision(arg);
                if (cacheList != null)
                    return new ResultInfo<List<ContractCommision>>(ErrNo.SUCCESS, "OK", cacheList);
                var result = WaitForReqQry(ReqContractCommission, arg.Symbol);
                if (result.ErrorNo == 0 && result.Data != null)
                {
                    var m = result.Data;
                    if (CommisionDict.ContainsKey(m.Symbol))
                    {
                        CommisionDict[m.Symbol] = result.Data;
                    }
                    else
                        CommisionDict.TryAdd(m.Symbol, result.Data);

                    var contractCommission = new ContractCommision
                    {
                        Symbol = arg.Symbol,
                        Exchange = m.Exchange,
                        OpenRatioByMoney = m.OpenRatioByMoney,
                        OpenRatioByVolume = m.OpenRatioByVolume,
                        CloseRatioByMoney = m.CloseRatioByMoney,
                        CloseRatioByVolume = m.CloseRatioByVolume,
                        CloseTodayRatioByMoney = m.CloseTodayRatioByMoney,
                        CloseTodayRatioByVolume = m.CloseTodayRatioByVolume,
                    };
                    list.Add(contractCommission);
                    return new ResultInfo<List<ContractCommision>>(ErrNo.SUCCESS, "OK", list);
                }

                return new ResultInfo<List<ContractCommision>>(result.ErrorNo, result.ErrorMsg, null);
            }
        }

        /// <summary>
        /// Overwrites the returned Symbol with the requested one, so the cache key matches what
        /// callers ask for.
        /// </summary>
        private ResultInfo<ContractCommision> ReqContractCommission(string symbol)
        {
            if (this.trader == null)
                return new ResultInfo<ContractCommision>(1, "连接已断开或未初始化，请重新登录", null);

            UstpFtdcQryInvestorFeeField field = new UstpFtdcQryInvestorFeeField();
            field.BrokerID = this.adapterCfg.BrokerID;
            field.InvestorID = this.adapterCfg.BrokerAccount;
            field.InstrumentID = symbol;

            int iRequestID = Interlocked.Increment(ref this.requestID);
            int iResult = this.trader.ReqQryInvestorFee(field, iRequestID);
            if (iResult != 0)
                return this.ReqError<ContractCommision>(iResult, "调用查询手续费接口失败");
            var result = this.waitFor.WaitFor<ContractCommision>(iRequestID.ToString(), 5000, "ReqContractCommission");
            if (result.ErrorNo == 0 && result.Data != null)
            {
                result.Data.Symbol = symbol;
            }
            return result;
        }
        /// <summary>
        /// Maps the offset fees to Close and the OT fees to CloseToday. A null record posts SUCCESS
        /// with null data, which GetContractCommision passes back unchanged without caching.
        /// </summary>
        private void Trader_OnRspQryInvestorFee(UstpFtdcInvestorFeeField pInvestorFee, UstpFtdcRspInfoField pRspInfo, int nRequestID, bool bIsLast)
        {
            if (pRspInfo != null && pRspInfo.ErrorID != 0)
            {
                this.waitFor.AddWhole<ContractCommision>(nRequestID.ToString(), pRspInfo.ErrorID, pRspInfo.ErrorMsg, null);
                return;
            }
            ContractCommision commision = null;
            if (pInvestorFee != null)
            {
                commision = new ContractCommision();
                commision.Symbol = pInvestorFee.InstrumentID;
                commision.Exchange = FemasConvert.GetExchange(pInvestorFee.ExchangeID);
                commision.CloseRatioByMoney = pInvestorFee.OffsetFeeRate;
                commision.CloseRatioByVolume = pInvestorFee.OffsetFeeAmt;
                commision.CloseTodayRatioByMoney = pInvestorFee.OTFeeRate;
                commision.CloseTodayRatioByVolume = pInvestorFee.OTFeeAmt;
                commision.OpenRatioByMoney = pInvestorFee.OpenFeeRate;
                commision.OpenRatioByVolume = pInvestorFee.OpenFeeAmt;
            }
            this.waitFor.AddWhole<ContractCommision>(nRequestID.ToString(), ErrNo.SUCCESS, "OK", commision);
        }

        public ResultInfo<List<QueryCustomizedRateRsp>> GetCustomizedRate(GetCustomizedRateArg arg)
        {
            //不支持
            return new ResultInfo<List<QueryCustomizedRateRsp>>(ErrNo.SUCCESS, "OK", new List<QueryCustomizedRateRsp>());
        }
        public ResultInfo SetCustomizedRate(SetCustomizedRateArg arg)
        {
            //不支持
            return new ResultInfo(ErrNo.SUCCESS, "OK");
        }
        /// <summary>
        /// Fixed answer with FemasDefault and no server call; ErrorNo is left at the ResultInfo
        /// default.
        /// </summary>
        public ResultInfo<BrokerTradingParams> QryBrokerTradingParams()
        {
            var param = new BrokerTradingParams()
            {
                ProfitAlgorithm = ProfitAlgorithm.FemasDefault
            };
            return new ResultInfo<BrokerTradingParams>
            {
                Data = param,
            };
        }

        public ResultInfo<TradeLoginInfo> GetTradeLoginInfo()
        {
            // Returns the info from the latest trade front login, or null before the first one.
            return new ResultInfo<TradeLoginInfo>(0, "ok", LoginInfo);
        }

        /// <summary>
        /// 终结实现
        /// </summary>
        public void Dispose()
        {
            // must call the virtual version
            this.Dispose(true);
            // take this object off the finalization queue
            GC.SuppressFinalize(this);
        }


        /// <summary>
        /// 是否停止
        /// </summary>
        private bool isStoped;

        public event Action<ExecOrderInfo> OnExecOrderChanged;

        /// <summary>
        /// Closes the certificate SDK on every call, then disposes the trader once, under objLock
        /// with a second isDisposed check. Taking objLock means a paced query that is still running
        /// finishes first. Pending auth or login requests get 3000 ms before the trader goes.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            ImportSMCertSDK.Close(adapterCfg);
            if (this.isDisposed)
                return;
            lock (this.objLock)
            {
                if (this.isDisposed)
                    return;
                FemasTrader trader = this.trader;
                // The field is nulled before the trader is disposed, so every method that checks
                // trader == null refuses new requests from this point on.
                this.trader = null;
                if (waitingRequests.Count > 0)
                    Thread.Sleep(3000);
                trader?.Dispose();
                this.isDisposed = true;
            }
            // free managed resources
            if (disposing)
            {
                // Runs only on an explicit Dispose: it clears pending waits and the contract
                // cache. The finalizer path skips it.
                this.waitFor.Clear();
                ContractDict.Clear();
            }
        }

        /// <summary>
        /// 停止服务
        /// </summary>
        /// <remarks>
        /// 交易委托由于可能会引起交易员误操作，所以仅能由主动触发而不能由软件触发（除非用户确认）
        /// </remarks>
        public void Stop()
        {
            // Makes the query methods that check isStoped return the disconnected error. Order
            // entry, cancel, transfer and password calls do not check it.
            this.isStoped = true;
        }

        private ResultInfo ReqError(int iResult, string errMsg)
        {
            return this.ReqError<object>(iResult, errMsg);
        }
        /// <summary>
        /// Maps a send result to a ResultInfo: 0 is SUCCESS, and -1 becomes -4 (network failure).
        /// -2 counts toward ExitLogin from the fifth occurrence. -3 raises _qryInterval to 1000 and
        /// is returned as -3, which most paced queries retry once. Any other code becomes
        /// DEFAULT_ERR with errMsg. The finally block logs the code and message on every path,
        /// including 0.
        /// </summary>
        private ResultInfo<T> ReqError<T>(int iResult, string errMsg)
        {
            if (iResult == 0)
                return new ResultInfo<T>(ErrNo.SUCCESS, "OK", default(T));
            try
            {
                if (iResult == -1)
                    return new ResultInfo<T>(-4, "网络连接失败", default(T));
                if (iResult == -2)
                {
                    unhandledErrorCount++;
                    if (unhandledErrorCount >= 5)
                    {
                        LogError($"iResult=-2 ,Exit");
                        OnError?.Invoke(TradeErrorType.ExitLogin, $"会话已断开，请退出重新登录");
                    }
                    return new ResultInfo<T>(-2, "未处理请求超过许可数", default(T));
                }
                else if (iResult == -3)
                {
                    _qryInterval = 1000;
                    LogError($"femas:Upper flow control!");
                    return new ResultInfo<T>(-3, "请求太频繁，请稍后再试", default(T));
                }
                return new ResultInfo<T>(ErrNo.DEFAULT_ERR, errMsg, default(T));
            }
            finally
            {
                LogError($"{iResult} {errMsg}");
            }
        }
        /// <summary>
        /// Shared body for responses that carry no data: a non-zero ErrorID posts DEFAULT_ERR with
        /// the message, and anything else posts SUCCESS.
        /// </summary>
        private void ResponeWithNoData(UstpFtdcRspInfoField rspInfo, int requestID)
        {
            if (rspInfo != null && rspInfo.ErrorID != 0)
                waitFor.AddWhole<object>(requestID.ToString(), ErrNo.DEFAULT_ERR, rspInfo.ErrorMsg, null);
            else
                this.waitFor.AddWhole<object>(requestID.ToString(), ErrNo.SUCCESS, "OK", null);
        }

        public void LogInfo(string msg)
        {
            LogHelper.Trade.LogInfo(msg);
        }

        public void LogError(string msg)
        {
            LogHelper.Trade.LogError(msg);
        }

        /// <summary>
        /// Logs the server error only for inner users.
        /// </summary>
        private void LogErrorMsg(UstpFtdcRspInfoField pRspInfo)
        {
            string errMsg = $"XOne Error: ErrorId:{pRspInfo.ErrorID},    ErrorMsg:{pRspInfo.ErrorMsg}";
            if (adapterCfg.IsInnerUser)
            {
                LogHelper.Trade.LogError(errMsg);
            }
        }

        #region 期权相关
        /// <summary>
        /// Wires the option callbacks. Init calls it right after creating the trader.
        /// </summary>
        public void RegisterOption()
        {
            trader.OnRtnExecOrder += this.Trader_OnRtnExecOrder;
            trader.OnRspExecOrderAction += this.Trader_OnRspExecOrderAction;
            trader.OnRspExecOrderInsert += this.Trader_OnRspExecOrderInsert;
            trader.OnRspQryExecOrder += this.Trader_OnRspQryExecOrder;
            trader.OnRspQryOptionTradeCost += this.Trader_OnRspQryOptionInstrTradeCost;
            trader.OnRspForQuote += this.Trader_OnRspForQuote;
            trader.OnRtnForQuote += this.Trader_OnRtnForQuote;
        }

        private object optionMarginLock = new object();
        public ResultInfo<List<OptionTradeCost>> GetOptionTradeCost(GetOptionTradeCostArg arg)
        {
            if (arg == null)
                return new ResultInfo<List<OptionTradeCost>>(ErrNo.DEFAULT_ERR, "参数为空", null);
            lock (optionMarginLock)
            {
                // Runs under optionMarginLock as well as the pacing lock taken in WaitForReqQry.
                return WaitForReqQry(ReqOptionInstrTradeCost, arg);
            }
        }
        /// <summary>
        /// Queries premium and margin for one option at arg.InputPrice, and waits up to 5000 ms for
        /// the list.
        /// </summary>
        public ResultInfo<List<OptionTradeCost>> ReqOptionInstrTradeCost(GetOptionTradeCostArg arg)
        {
            if (trader == null || isStoped)
                return new ResultInfo<List<OptionTradeCost>>(1, "连接已断开或未初始化，请重新登录", null);
            UstpFtdcQryOptionTradeCostField field = new UstpFtdcQryOptionTradeCostField();
            field.BrokerID = this.adapterCfg.BrokerID;
            field.InvestorID = this.adapterCfg.BrokerAccount;
            field.UserID = this.adapterCfg.BrokerAccount;
            field.HedgeFlag = FemasConvert.ToHedgeFlag(arg.HedgeFlag);
            field.InstrumentID = arg.Symbol;
            field.ExchangeID = FemasConvert.ToExchangeStr(arg.Exchange);
            field.InputPrice = arg.InputPrice;

            int requestId = Interlocked.Increment(ref requestID);
            int iResult = trader.ReqQryOptionTradeCost(field, requestId);
            if (iResult != 0)
                return ReqError<List<OptionTradeCost>>(iResult, "调用查询期权交易成本接口失败");
            return this.waitFor.WaitFor<List<OptionTradeCost>>(requestId.ToString(), 5000, "ReqOptionInstrTradeCost");
        }

        /// <summary>
        /// Maps Premium to Royalty and keeps the fixed and minimum margins.
        /// </summary>
        private void Trader_OnRspQryOptionInstrTradeCost(UstpFtdcOptionTradeCostField pOptionTradeCost, UstpFtdcRspInfoField pRspInfo, int nRequestID, bool bIsLast)
        {
            if (pRspInfo != null && pRspInfo.ErrorID != 0)
            {
                this.waitFor.AddWhole<List<OptionTradeCost>>(nRequestID.ToString(), ErrNo.DEFAULT_ERR, pRspInfo.ErrorMsg, null);
                return;
            }
            if (pOptionTradeCost != null)
            {
                OptionTradeCost marginRate = new OptionTradeCost();
                marginRate.Symbol = pOptionTradeCost.InstrumentID;
                marginRate.Exchange = FemasConvert.GetExchange(pOptionTradeCost.ExchangeID);
                marginRate.HedgeFlag = FemasConvert.GetHedgeFlag(pOptionTradeCost.HedgeFlag);
                marginRate.Royalty = pOptionTradeCost.Premium;
                marginRate.FixedMargin = pOptionTradeCost.FixedMargin;
                marginRate.MiniMargin = pOptionTradeCost.MiniMargin;

                waitFor.StepAdd(nRequestID.ToString(), marginRate);
            }
            if (bIsLast)
            {
                waitFor.ComplateStepAdd<OptionTradeCost>(nRequestID.ToString(), ErrNo.SUCCESS, "OK");
            }
        }

        /// <summary>
        /// Exec orders keyed by order ID, filled by GetExecOrder and by pushes. It lets
        /// Trader_OnRtnExecOrder drop pushes whose status has not changed.
        /// </summary>
        private Dictionary<string, ExecOrderInfo> execOrders=new Dictionary<string, ExecOrderInfo>();
        private readonly object objExecOrder = new object();
        /// <summary>
        /// Adds exec orders from the query that are not cached yet; entries already cached are not
        /// updated from query results.
        /// </summary>
        public ResultInfo<List<ExecOrderInfo>> GetExecOrder()
        {
            ResultInfo<List<ExecOrderInfo>> result = WaitForReqQry(ReqExecOrder);
            if (result.ErrorNo == ErrNo.SUCCESS && result.Data != null)
            {
                lock (objExecOrder)
                {
                    foreach (var item in result.Data)
                    {
                        if (!string.IsNullOrWhiteSpace(item.OrderID) && !execOrders.ContainsKey(item.OrderID))
                        {
                            execOrders.Add(item.OrderID, item);
                        }
                    }
                }
            }
            return result;
        }
        private ResultInfo<List<ExecOrderInfo>> ReqExecOrder()
        {
            if (this.trader == null || isStoped)
                return new ResultInfo<List<ExecOrderInfo>>(1, "连接已断开或未初始化，请重新登录", null);
            UstpFtdcQryExecOrderField field = new UstpFtdcQryExecOrderField();
            field.BrokerID = this.adapterCfg.BrokerID;
            field.InvestorID = this.adapterCfg.BrokerAccount;

            int iRequestID = Interlocked.Increment(ref this.requestID);
            int iResult = this.trader.ReqQryExecOrder(field, iRequestID);
            if (iResult != 0)
                return this.ReqError<List<ExecOrderInfo>>(iResult, "调用查询行权接口失败");
            return this.waitFor.WaitFor<List<ExecOrderInfo>>(iRequestID.ToString(), 5000, "ReqExecOrder");
        }

        private void Trader_OnRspQryExecOrder(UstpFtdcExecOrderField pExecOrder, UstpFtdcRspInfoField pRspInfo, int nRequestID, bool bIsLast)
        {
            if (pRspInfo != null && pRspInfo.ErrorID != 0)
            {
                this.waitFor.AddWhole<List<ExecOrderInfo>>(nRequestID.ToString(), ErrNo.DEFAULT_ERR, pRspInfo.ErrorMsg, null);
                return;
            }
            if (pExecOrder != null)
            {
                var info = FemasConvert.GetExecOrderInfo(pExecOrder);
                this.waitFor.StepAdd(nRequestID.ToString(), info);
            }
            if (bIsLast)
                this.waitFor.ComplateStepAdd<ExecOrderInfo>(nRequestID.ToString(), ErrNo.SUCCESS, "OK");
        }
        /// <summary>
        /// Sends an exercise or abandon request without pacing, then waits 1000 ms.
        /// Trader_OnRtnExecOrder posts the order ID or a rejection, and Trader_OnRspExecOrderInsert
        /// posts the server response.
        /// </summary>
        public ResultInfo<string> SendExecOrder(SendExecOrderArg arg)
        {
            if (this.trader == null)
                return new ResultInfo<string>(1, "连接已断开或未初始化，请重新登录", null);
            int iRequestID = Interlocked.Increment(ref requestID);
            UstpFtdcInputExecOrderField field = new UstpFtdcInputExecOrderField
            {
                BrokerID = this.adapterCfg.BrokerID,
                InvestorID = this.adapterCfg.BrokerAccount,
                UserID = this.adapterCfg.BrokerAccount,
                InstrumentID = arg.Symbol,
                ExchangeID = FemasConvert.ToExchangeStr(arg.Exchange),
                Volume = arg.Quantity,
                UserOrderLocalID = FemasConvert.GetUserOrderLocalID(iRequestID, (++orderRef).ToString()),
                OffsetFlag = FemasConvert.ToOffset(arg.Offset),
                HedgeFlag = FemasConvert.ToHedgeFlag(arg.HedgeFlag),
                OrderType = FemasConvert.ToActionType(arg.ActionType),
                DeliveryFlag = arg.AutoClose ? EnumDeliveryFlagType.YES : EnumDeliveryFlagType.NO,
            };
            // For SHFE abandon requests, the volume is set to 0 when the operation config for
            // ExcludeAbandon is available.
            var configInfo = Jalsavan.Sdk.OperationManager.Getinstance().GetOperationConfigSync(Jalsavan.Sdk.FutureOperationType.ExcludeAbandon);
            if (configInfo != null && configInfo.IsAvailable == 1 && arg.Exchange == Exchange_F.SHFE && field.OrderType == EnumOrderTypeType.ExecuteAbandon)
            {
                field.Volume = 0;
            }
            int iResult = trader.ReqExecOrderInsert(field, iRequestID);
            if (iResult != 0)
                return this.ReqError<string>(iResult, "调用行权接口失败");

            return waitFor.WaitFor<string>(iRequestID.ToString(), 1000, "SendExecOrder", true);
        }

        private void Trader_OnRspExecOrderInsert(UstpFtdcInputExecOrderField pInputExecOrder, UstpFtdcRspInfoField pRspInfo, int nRequestID, bool bIsLast)
        {
            ResponeWithNoData(pRspInfo, nRequestID);
        }

        /// <summary>
        /// arg.OrderID is sent as OrderSysID unchanged, unlike CancelOrder, which splits off the
        /// exchange.
        /// </summary>
        public ResultInfo CancelExecOrder(CancelExecOrderArg arg)
        {
            if (this.trader == null)
                return new ResultInfo(1, "连接已断开或未初始化，请重新登录");
            
            int iRequestID = Interlocked.Increment(ref requestID);
            UstpFtdcInputExecOrderActionField field = new UstpFtdcInputExecOrderActionField
            {
                BrokerID = this.adapterCfg.BrokerID,
                InvestorID = this.adapterCfg.BrokerAccount,
                UserID = this.adapterCfg.BrokerAccount,
                InstrumentID = arg.Symbol,
                ExchangeID = FemasConvert.ToExchangeStr(arg.Exchange),
                UserOrderLocalID = FemasConvert.GetUserOrderLocalID(iRequestID, (++orderRef).ToString()),
                OrderSysID = arg.OrderID,
                ActionFlag = EnumActionFlagType.DELETE,
            };
            int iResult = trader.ReqExecOrderAction(field, iRequestID);
            if (iResult != 0)
                return this.ReqError<string>(iResult, "调用下单接口失败");
            return waitFor.WaitFor<object>(iRequestID.ToString(), 500, "CancelExecOrder", true);
        }


        private void Trader_OnRspExecOrderAction(UstpFtdcInputExecOrderActionField pInputExecOrderAction, UstpFtdcRspInfoField pRspInfo, int nRequestID, bool bIsLast)
        {
            ResponeWithNoData(pRspInfo, nRequestID);
        }

        /// <summary>
        /// Updates execOrders and returns early, with no event, when a cached order's status has
        /// not changed. For this session's requests, Sended with an order ID or Accepted posts the
        /// order ID, and Rejected posts DEFAULT_ERR with the note. Pushes with a blank order ID are
        /// not cached but still raise OnExecOrderChanged.
        /// </summary>
        private void Trader_OnRtnExecOrder(UstpFtdcExecOrderField pExecOrder)
        {
            if (pExecOrder == null)
                return;
            var info = FemasConvert.GetExecOrderInfo(pExecOrder);
            if (!string.IsNullOrWhiteSpace(info.OrderID))
            {
                lock (objExecOrder)
                {
                    if (execOrders.TryGetValue(info.OrderID,out var val))
                    {
                        if (val.Status == info.Status)
                            return;
                        execOrders[info.OrderID] = info;
                    }
                    else
                    {
                        execOrders.Add(info.OrderID, info);
                    }
                }
            }
            if (pExecOrder.FrontID == frontID && pExecOrder.SessionID == sessionID)
            {
                if ((info.Status == ExecOrderStatus.Sended && !string.IsNullOrEmpty(info.OrderID)) || info.Status == ExecOrderStatus.Accepted)
                {
                    this.waitFor.AddWhole<string>(FemasConvert.GetRequestIdByLocalID(pExecOrder.UserOrderLocalID).ToString(), ErrNo.SUCCESS, "OK", info.OrderID);
                }
                else if (info.Status == ExecOrderStatus.Rejected)
                {
                    this.waitFor.AddWhole<string>(FemasConvert.GetRequestIdByLocalID(pExecOrder.UserOrderLocalID).ToString(), ErrNo.DEFAULT_ERR, info.Note, null);
                }
            }
            OnExecOrderChanged?.Invoke(info);
        }

        /// <summary>
        /// Sends a quote request with the speculation client code for the exchange, and waits 800
        /// ms for Trader_OnRspForQuote.
        /// </summary>
        public ResultInfo SendForQuote(SymbolInfo info)
        {
            if (this.trader == null)
                return new ResultInfo(1, "连接已断开或未初始化，请重新登录");
            if(info == null || string.IsNullOrEmpty(info.Symbol))
                return new ResultInfo(ErrNo.DEFAULT_ERR, "询价合约为空");
            int iRequestID = Interlocked.Increment(ref requestID);

            exchangeTradeNoDict.TryGetValue(FemasConvert.ToExchangeStr(info.Exchange) + HedgeFlag.Speculation, out var clientId);
            UstpFtdcReqForQuoteField field = new UstpFtdcReqForQuoteField
            {
                BrokerID = this.adapterCfg.BrokerID,
                InvestorID = this.adapterCfg.BrokerAccount,
                UserID = this.adapterCfg.BrokerAccount,
                InstrumentID = info.Symbol,
                ExchangeID = FemasConvert.ToExchangeStr(info.Exchange),
                ClientID = clientId
            };
            int iResult = trader.ReqForQuote(field, iRequestID);
            if (iResult != 0)
               return this.ReqError(iResult, "调用询价接口失败");

            return waitFor.WaitFor<object>(iRequestID.ToString(), 800, "", true);
        }

        private void Trader_OnRspForQuote(UstpFtdcReqForQuoteField pReqForQuote, UstpFtdcRspInfoField pRspInfo, int nRequestID, bool bIsLast)
        {
            ResponeWithNoData(pRspInfo, nRequestID);
        }

        /// <summary>
        /// Quote pushes are ignored.
        /// </summary>
        private void Trader_OnRtnForQuote(UstpFtdcReqForQuoteField pReqForQuote)
        {
        }

        /// <summary>
        /// Always returns DEFAULT_ERR; this adapter cannot query quote history.
        /// </summary>
        public ResultInfo<List<ForQuoteInfo>> GetForQuote()
        {
            return new ResultInfo<List<ForQuoteInfo>>(ErrNo.DEFAULT_ERR, "当前柜台不支持查询询价记录", null);
        }
        #endregion
    }
}
