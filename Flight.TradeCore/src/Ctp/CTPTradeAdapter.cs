/*
 * Wraps one Trader session for one account, turning its request-and-callback pairs into blocking
 * calls and raising order, fill, error and status events. Each request takes a fresh ID from a
 * shared counter and blocks on waitFor under that ID's string. The matching callback either posts
 * one result with AddWhole, or streams rows with StepAdd and ends the list with ComplateStepAdd.
 * Most queries go through WaitForReqQry, which holds objLock and spaces queries at least
 * _qryInterval ms apart. Init must run first, because it wires every handler and waits for the
 * login that FrontConnected starts. A local first-in-first-out copy of position details gives each
 * fill its close profit and fee in background tasks, and these are pushed through Notify.
 */
using Ctp.Core;
using Exchange = Flight.Base.Exchange_F;
using Flight.Base;
using Privotec.Util;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace Flight.TradeCore.Ctp
{
    /// <summary>
    /// One instance serves the single account described by AdapterCfg. Contracts, commission rates,
    /// margin rates, bank names, fills and exercise orders are cached in the instance fields below,
    /// and only Dispose clears the contract cache and the pending waits.
    /// </summary>
    public class CTPTradeAdapter : ITradeAdapter, IDisposable, ITradeCache, IOptTradeAdapter, ICertTradeAdapter
    {
        /// <summary>
        /// Does no setup. AdapterCfg must be assigned before Init or Connect, because both read its
        /// address and account and return early when it is missing.
        /// </summary>
        public CTPTradeAdapter()
        {
        }

        #region 变量

        /// <summary>
        /// Names of InvestorPositionDetailResponseData members that CalCloseProfit reads and
        /// decrements by reflection. Type.GetField finds fields only, so each constant must equal a
        /// public field name exactly, or the lookup returns null and the loop fails.
        /// </summary>
        private const string VOLUME = "Volume";

        /// <summary>
        /// BeginCalCloseProfit chooses the TIMEFIRST names instead of the plain ones when the fill
        /// is on DCE or GFEX. The plain pair covers the other exchanges.
        /// </summary>
        private const string TIMEFIRSTVOLUME = "TimeFirstVolume";
        private const string CLOSEVOLUME = "CloseVolume";
        private const string TIMEFIRSTCLOSEVOLUME = "TimeFirstCloseVolume";

        /// <summary>
        /// Static, so it is shared by every adapter instance in the process: Trader construction in
        /// Init and GetSystemInfo never run at the same time for two accounts.
        /// </summary>
        private static readonly object lockTrader = new object();

        /// <summary>
        /// Guards execOrders, which GetExecOrder fills from queries and Trader_OnRtnExecOrder
        /// updates from pushes on the callback side.
        /// </summary>
        private readonly object objExecOrder = new object();

        /// <summary>
        /// Meeting point between senders and callbacks. A sender waits on the request ID as a
        /// string with a timeout in ms, and the matching callback completes that key with an error
        /// or a result.
        /// </summary>
        private readonly ResponseWaitFor waitFor = new ResponseWaitFor();

        /// <summary>
        /// WaitForReqQry holds this lock across the send and the whole wait, so throttled queries
        /// run one at a time, and a slow one such as the 20 s contract query delays the rest.
        /// ReqInstrumentInfo and Dispose also take it, which works because Monitor locks are
        /// reentrant on the same thread.
        /// </summary>
        private readonly object objLock = new object();
        /// <summary>
        /// Serializes cache-or-query for commission rates in GetContractCommision and
        /// GetOptionCommRate. Both take it, and the reentrancy lets the first call the second.
        /// </summary>
        private readonly object commisionLock = new object();
        /// <summary>
        /// Serializes GetContractMargin, so two callers asking for the same symbol send one query
        /// and the second reads the cached value.
        /// </summary>
        private readonly object marginLock = new object();
        /// <summary>
        /// Held while the next OrderRef is taken and the insert is sent, so the refs reach the
        /// trader in increasing order.
        /// </summary>
        private readonly object orderLock = new object();
        /// <summary>
        /// Guards _tradeInfos, which the fill push path and the query path both read and write from
        /// different threads.
        /// </summary>
        private readonly object tradeLock = new object();

        /// <summary>
        /// Start time of the last throttled query. MinValue lets the first query go without any
        /// delay.
        /// </summary>
        private DateTime ReqQryTime = DateTime.MinValue;

        /// <summary>
        /// Null before Init, after Dispose and after Connect is replaced. Every public request
        /// checks it first and returns error 1 when it is null.
        /// </summary>
        private Trader trader;

        /// <summary>
        /// Holds the IDs of auth and login requests still waiting. Dispose sleeps 3 s when this is
        /// not empty before it disposes the trader.
        /// </summary>
        private ConcurrentDictionary<int, int> waitingRequests = new ConcurrentDictionary<int, int>();

        private bool isDisposed;
        /// <summary>
        /// Shared request counter, advanced with Interlocked.Increment for every request. Its
        /// current value is also reused as the MsgID of fee notifications.
        /// </summary>
        private int requestID;
        /// <summary>
        /// Last OrderRef used. Login seeds it from the server's MaxOrderRef, and each order or
        /// exercise request pre-increments it, so a login reporting 7 makes the next order use ref
        /// 8.
        /// </summary>
        private int orderRef;
        /// <summary>
        /// Front and session from the latest login. Together with OrderRef they identify orders
        /// sent by this session and make up the fallback order ID built by SendOrder.
        /// </summary>
        private int frontID;
        private int sessionID;

        /// <summary>
        /// Fixed wait key for the whole login. Init waits on it, and the login thread posts the
        /// final result to it, kept apart from the counter-issued request IDs.
        /// </summary>
        private int reqLoginID = Int32.MaxValue;
        /// <summary>
        /// Minimum gap in ms between throttled queries. ReqError raises it to 1000 after a
        /// flow-control result of -3, and nothing lowers it again.
        /// </summary>
        private int _qryInterval = 500;

        /// <summary>
        /// The token push carries no request ID, so the ID of the last token query is kept here and
        /// the push completes that wait.
        /// </summary>
        private int cfmmcRequestID = -1;

        /// <example stylesheet="xml" lang="xml">
        /// <Volume> 昨仓</Volume>
        /// <TimeFirstVolume> 支持使用当日开仓平仓的合约</TimeFirstVolume>
        /// <CloseVolume> 本地平仓数</CloseVolume>
        /// <TimeFirstCloseVolume> 支持使用当日开仓平仓的合约</TimeFirstCloseVolume>
        /// </example>
        private List<InvestorPositionDetailResponseData> _investorPositionDetailsTimeFirst;

        /// <summary>
        /// Every session ID this adapter has logged in with. An order from any of these sessions is
        /// marked OrderSource.Local and any other as Outside, so orders survive reconnects that
        /// change the session.
        /// </summary>
        private List<int> _historySessions = new List<int>();
        /// <summary>
        /// Maps the request ID string of an order to its ParentOrderID. Trader_OnRtnOrder copies
        /// the parent onto the order when the order is acknowledged.
        /// </summary>
        private Dictionary<string, string> _parentOrderDict = new Dictionary<string, string>();
        /// <summary>
        /// Margin rates by symbol. Entries are replaced on a successful requery and are not
        /// otherwise expired.
        /// </summary>
        private ConcurrentDictionary<string, ContractMargin> marginDict = new ConcurrentDictionary<string, ContractMargin>();
        /// <summary>
        /// Time of the last failed margin query per symbol. For 10 s after that time
        /// GetContractMargin answers with a failure at once instead of sending another query.
        /// </summary>
        private ConcurrentDictionary<string, DateTime> marginFailedDict = new ConcurrentDictionary<string, DateTime>();
        /// <summary>
        /// Commission rates for futures and options by symbol, in one shared map. GetCacheCommision
        /// reads it without a lock.
        /// </summary>
        private Dictionary<string, ContractCommision> commisionDict = new Dictionary<string, ContractCommision>();
        /// <summary>
        /// Bank names by BankID, filled once from the signed-bank query. The transfer serial and
        /// bank list use it to attach names.
        /// </summary>
        private Dictionary<string, string> bankDict = new Dictionary<string, string>();
        /// <summary>
        /// Every known fill with its computed Fee and CloseProfit, unique by ExecutionID. The query
        /// path and the push path both use it, always under tradeLock.
        /// </summary>
        private List<TransactionInfo> _tradeInfos = new List<TransactionInfo>();
        /// <summary>
        /// Exercise orders by OrderID. A push with an unchanged status is dropped, so listeners see
        /// only status changes.
        /// </summary>
        private Dictionary<string, ExecOrderInfo> execOrders = new Dictionary<string, ExecOrderInfo>();

        /// <summary>
        /// True after Connect and false after Init. When set, FrontConnected raises OnConnected and
        /// then returns without starting a login.
        /// </summary>
        private bool onlyConnect = false;
        /// <summary>
        /// Set while the trader was created by Connect() with only the connect events wired.
        /// </summary>
        private bool probeTrader = false;
        /// <summary>
        /// Set on a connect that starts a login and cleared on every disconnect. A second connect
        /// callback with no disconnect in between therefore starts no second login thread.
        /// </summary>
        private bool isConnected = false;
        /// <summary>
        /// Becomes true after the first successful Init. From then on, an auth or login failure
        /// during a reconnect raises OnError with DisConnectExit.
        /// </summary>
        private bool hasLogined = false;
        /// <summary>
        /// Only ever incremented, so the limit of 100 in Trader_FrontDisconnected counts
        /// disconnects over the adapter's whole life.
        /// </summary>
        private int disConnectCount = 0;
        /// <summary>
        /// Set by Stop. Every query that checks it returns error 1, while order sending, cancels
        /// and login do not check it.
        /// </summary>
        private bool isStoped = false;
        /// <summary>
        /// Counts trader results of -2 since the last connect. At five, ReqError raises OnError
        /// with DisConnectExit.
        /// </summary>
        private int unhandledErrorCount = 0;
        #endregion 变量

        #region 属性

        public TradeAdapterCfg AdapterCfg { get; set; }

        /// <summary>
        /// Set by a successful login response with the session, login time and trading day. It is
        /// null before the first login.
        /// </summary>
        public TradeLoginInfo LoginInfo { get; set; }

        /// <summary>
        /// Contract cache by symbol. ReqInstrumentInfo only adds symbols it has not seen, and many
        /// calculations use it to find Lots and to fill in a missing exchange.
        /// </summary>
        public Dictionary<string, ContractInfo> ContractDict { get; set; } = new Dictionary<string, ContractInfo>();
        /// <summary>
        /// When true, Init loads every contract in a background task and then raises HasInited with
        /// the outcome.
        /// </summary>
        public bool IsInitContractInfos { get; set; } = true;

        #endregion 属性

        #region 委托

        /// <summary>
        /// Raised for every order push and for rejected inserts built from the error callback.
        /// </summary>
        public event Action<OrderInfo> OnOrderChanged;

        /// <summary>
        /// Raised for each pushed fill before its fee is known. The fee and close profit follow
        /// later through Notify.
        /// </summary>
        public event Action<TransactionInfo> OnTransactionChanged;

        /// <summary>
        /// Carries fatal conditions such as DisConnectExit, as well as warnings and quote-request
        /// errors.
        /// </summary>
        public event Action<TradeErrorType, string> OnError;

        /// <summary>
        /// Raised once by the background contract load in Init, with true when that load succeeded.
        /// </summary>
        public event Action<bool> HasInited;

        /// <summary>
        /// Raised by every bank-to-futures and futures-to-bank push, whether this session or the
        /// bank started the transfer.
        /// </summary>
        public event Action OnBankBrokerChanged;

        public event Action<string> OnConnected;

        public event Action<string> OnDisConnected;

        /// <summary>
        /// Carries instrument status changes, and the fill lists updated with Fee and CloseProfit.
        /// </summary>
        public event Action<TradeMsg> Notify;

        #endregion 委托

        #region Private

        /// <summary>
        /// Runs callFunc under objLock once the spacing since the last query has passed. The time
        /// is stamped before the call, so the next query is spaced from the start of this one, not
        /// from its end.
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
        /// Same as the overload above, with one argument handed through to callFunc.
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
        /// Sleeps until more than _qryInterval ms have passed since ReqQryTime, checking at most
        /// eight times, then returns even when the gap is still too short. With a 500 ms interval
        /// and a query started 200 ms ago, the first pass sleeps 300 ms and the next pass returns.
        /// </summary>
        private void WaitForReqQry()
        {
            for (int i = 0; i < 8; i++)
            {
                double elapsed = (DateTime.Now - ReqQryTime).TotalMilliseconds;
                if (elapsed > _qryInterval)
                {
                    return;
                }
                // The sleep is at least 1 ms, so a gap that exactly equals the interval still
                // advances the loop instead of spinning.
                Thread.Sleep(Math.Max(_qryInterval - (int)elapsed, 1));
            }
        }

        /// <summary>
        /// Runs only when Dispose was never called, and passes false so the managed caches are left
        /// alone.
        /// </summary>
        ~CTPTradeAdapter()
        {
            Dispose(false);
        }

        /// <summary>
        /// 创建路径
        /// </summary>
        private string CreatePath()
        {
            // A relative folder under the working directory, one per broker account, handed to the
            // Trader as its flow-file directory so different accounts keep separate files.
            string path = "flow\\" + AdapterCfg.BrokerAccount + "\\";
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            return path;
        }

        #endregion Private

        #region ITradeAdapter 成员

        /// <summary>
        /// Requires a config, an address, an account and a password. The trader and its handlers
        /// are created only once (a trader left by Connect() is replaced); later calls just run
        /// trader.Init again. Returns once login has finished or 10 s have passed. Trading
        /// parameters are fetched before returning, while contracts and position details load in
        /// the background.
        /// </summary>
        public ResultInfo Init()
        {
            if (AdapterCfg == null)
            {
                return new ResultInfo(-1, "交易配置未初始化");
            }
            if (string.IsNullOrWhiteSpace(AdapterCfg.Address))
            {
                return new ResultInfo(-1, "交易连接地址为空");
            }
            if (string.IsNullOrWhiteSpace(AdapterCfg.BrokerAccount) || string.IsNullOrWhiteSpace(AdapterCfg.Password))
            {
                return new ResultInfo(-1, "交易账户或密码为空");
            }
            if (trader != null && probeTrader)
            {
                // A trader created by Connect() has only the connect events wired, so it is
                // replaced by a fully wired one.
                trader.FrontConnected -= Trader_FrontConnected;
                trader.FrontDisconnected -= Trader_FrontDisconnected;
                trader.Dispose();
                trader = null;
                probeTrader = false;
            }
            if (trader == null)
            {
                // Construction is serialized across all instances through the static lockTrader.
                lock (lockTrader)
                {
                    trader = new Trader(CreatePath());
                }
                // The private stream uses Quick mode and the public stream uses Restart mode.
                // Both, and every handler below, are set before RegisterFront and trader.Init, so
                // no early callback finds a handler missing.
                trader.SubscribePrivateTopic(SubscriptionMode.Quick);
                trader.SubscribePublicTopic(SubscriptionMode.Restart);
                trader.FrontConnected += Trader_FrontConnected;
                trader.FrontDisconnected += Trader_FrontDisconnected;
                trader.OnRspError += Trader_OnRspError;
                trader.AuthenticateResponse += Trader_AuthenticateResponse;
                trader.UserLoginResponse += Trader_UserLoginResponse;
                trader.OnRtnBulletin += Trader_OnRtnBulletin;
                trader.OnRspQryInvestor += Trader_OnRspQryInvestor;
                trader.OnRspQryNotice += Trader_OnRspQryNoticeInfo;
                trader.OnRspQryTradingNotice += Trader_OnRspQryTradingNotice;
                trader.OnRtnTradingNotice += Trader_OnRtnTradingNotice;
                trader.OnRspQrySettlementInfoConfirm += Trader_OnRspQrySettlementInfoConfirm;
                trader.OnRspQrySettlementInfo += Trader_OnRspQrySettlementInfo;
                trader.OnRspSettlementInfoConfirm += Trader_OnRspSettlementInfoConfirm;
                trader.OnRspQryTradingAccount += Trader_OnRspQryTradingAccount;
                trader.OnRspQryInvestorPosition += Trader_OnRspQryInvestorPosition;
                trader.OnRspQryInvestorPositionDetail += Trader_OnRspQryInvestorPositionDetail;
                trader.OnRspQryInvestorPositionCombineDetail += Trader_OnRspQryInvestorPositionCombineDetail;
                trader.OnRspQryOrder += Trader_OnRspQryOrder;
                trader.OnRspQryTrade += Trader_OnRspQryTrade;
                trader.OnRspQryInstrument += Trader_OnRspQryInstrument;
                trader.OnRspQryInstrumentMarginRate += Trader_OnRspQryInstrumentMarginRate;
                trader.OnRspQryInstrumentCommissionRate += Trader_OnRspQryInstrumentCommissionRate;
                trader.OnRspOrderInsert += Trader_OnRspOrderInsert;
                trader.OnErrRtnOrderInsert += Trader_OnErrRtnOrderInsert;
                trader.OnRspOrderAction += Trader_OnRspOrderAction;
                trader.OnErrRtnOrderAction += Trader_OnErrRtnOrderAction;
                trader.OnRtnOrder += Trader_OnRtnOrder;
                trader.OnRtnTrade += Trader_OnRtnTrade;
                trader.OnRspUserPasswordUpdate += Trader_OnRspUserPasswordUpdate;
                trader.OnRspQryTradingAccountPasswordUpdate += Trader_OnRspQryTradingAccountPasswordUpdate;
                #region 出入金
                trader.OnRspQryTransferSerial += Trader_OnRspQryTransferSerial;
                trader.OnRspQryContractBank += Trader_OnRspQryContractBank;
                trader.OnRspQryAccountregister += Trader_OnRspQryAccountregister;
                trader.OnRspQryQueryBankAccountMoneyByFuture += Trader_OnRspQryQueryBankAccountMoneyByFuture;
                trader.OnRspQryFromBankToFutureByFuture += Trader_OnRspQryFromBankToFutureByFuture;
                trader.OnRspQryFromFutureToBankByFuture += Trader_OnRspQryFromFutureToBankByFuture;
                trader.OnRtnFromBankToFutureByFuture += Trader_OnRtnFromBankToFutureByFuture;
                trader.OnRtnFromFutureToBankByFuture += Trader_OnRtnFromFutureToBankByFuture;
                trader.OnRtnFromBankToFutureByBank += Trader_OnRtnFromBankToFutureByBank;
                trader.OnRtnFromFutureToBankByBank += Trader_OnRtnFromFutureToBankByBank;
                trader.OnRspQueryCFMMCTradingAccountToken += Trader_OnRspQueryCFMMCTradingAccountToken;
                trader.OnRtnCFMMCTradingAccountToken += Trader_OnRtnCFMMCTradingAccountToken;
                trader.OnRtnNotifyQueryAccountField += Trader_OnRtnNotifyQueryAccountField;
                #endregion
                trader.OnRspQryBrokerTrading += Trader_OnRspQryBrokerTrading;
                trader.OnRtnInstrumentStatus += Trader_OnRtnInstrumentStatus;
                // Adds the option, exercise and quote-request handlers, which need the trader just
                // created.
                RegisterOption();
                // The primary address plus at most two backups are registered, so the trader knows
                // three fronts at most.
                trader.RegisterFront(AdapterCfg.Address);
                foreach (string address in AdapterCfg.BackupAddresses.Take(2))
                {
                    trader.RegisterFront(address);
                }
            }
            // Cleared before Init so the connect callback that follows starts the login instead of
            // stopping after OnConnected.
            onlyConnect = false;
            // Starts the connection. Login then runs on its own thread, started from
            // Trader_FrontConnected, and posts to reqLoginID.
            trader.Init();

            // Waits up to 10 s for the login thread's result under reqLoginID. An auth failure and
            // a login result both post there.
            ResultInfo result = waitFor.WaitFor<object>(reqLoginID.ToString(), 10000, "Init");
            // ErrorNo -2 from WaitFor is treated as the wait running out, and the caller is asked
            // to choose another line.
            if (result.ErrorNo == -2)
            {
                return new ResultInfo(-1, "连接登录超时,请选择其他线路");
            }
            if (result.IsError)
            {
                return new ResultInfo(result.ErrorNo, result.ErrorMsg);
            }

            LogHelper.Trade.LogWhenInnerUser("begin QryBrokerTradingParams");
            //请求交易参数
            var brokerRes = QryBrokerTradingParams();
            if (brokerRes.ErrorNo == 0)
            {
                AdapterCfg.ProfitAlgorithm = brokerRes.Data.ProfitAlgorithm;
            }
            LogHelper.Trade.LogWhenInnerUser("end QryBrokerTradingParams");

            // Collects the client system information into AdapterCfg after login, under the static
            // lock shared with Trader construction.
            lock (lockTrader) { GetSystemInfo(); }
            // Loads every contract in the background. A failure raises HasInited(false) and also a
            // DisConnectWarn error that suggests a slower line.
            if (IsInitContractInfos)
            {
                Task.Run(() =>
                {
                    var contractRes = GetContractInfo(new GetContractArg { ProductClass = ProductClass.All });
                    HasInited?.Invoke(contractRes.ErrorNo == 0);
                    if (contractRes.IsError)
                    {
                        OnError?.Invoke(TradeErrorType.DisConnectWarn, "该交易地址网络较慢，\r\n请选择其他通道");
                    }
                });
            }

            // Position details load in the background, so _investorPositionDetailsTimeFirst can
            // still be null when the first fills arrive. UpdatePositionDetailLocal and
            // FilTradeInfo handle that case.
            Task.Run(() =>
            {
                LogHelper.Trade.LogWhenInnerUser("begin GetPositionDetail");
                GetPositionDetail();
                LogHelper.Trade.LogWhenInnerUser("end GetPositionDetail");
            });

            // From here on, a failed re-login after a disconnect is reported as DisConnectExit.
            hasLogined = true;
            return new ResultInfo(0, "登录成功");
        }

        /// <summary>
        /// Connects without logging in, for example to probe an address. The trader made here has
        /// only the connect and disconnect handlers and is marked as a probe, so a later Init
        /// disposes it and builds a fully wired one.
        /// </summary>
        public void Connect()
        {
            if (AdapterCfg == null || string.IsNullOrWhiteSpace(AdapterCfg.Address))
            {
                return;
            }

            if (trader == null)
            {
                trader = new Trader(CreatePath());
                trader.FrontConnected += Trader_FrontConnected;
                trader.FrontDisconnected += Trader_FrontDisconnected;
                trader.RegisterFront(AdapterCfg.Address);
                probeTrader = true;
            }
            // Stops Trader_FrontConnected after OnConnected, so no login starts. This flag applies
            // even when an existing full trader is reused.
            onlyConnect = true;
            trader.Init();
        }

        /// <summary>
        /// Marks the link as down and logs the reason. Outside trading hours, or after more than
        /// 100 disconnects, it disposes the adapter and raises DisConnectExit; otherwise it raises
        /// OnDisConnected and waits for the trader to reconnect.
        /// </summary>
        private void Trader_FrontDisconnected(Trader.FrontDisconnectedEventArgs e)
        {
            isConnected = false;

            string reason = string.Empty;
            // Turns the known reason codes into log text. Any other code leaves the reason empty.
            switch (e.ReasonCode)
            {
                case 0x1001:
                    reason = "网络读失败";
                    break;

                case 0x1002:
                    reason = "网络写失败";
                    break;

                case 0x2001:
                    reason = "读心跳超时";
                    break;

                case 0x2002:
                    reason = "发送心跳超时";
                    break;

                case 0x2003:
                    reason = "收到不能识别的错误消息";
                    break;
            }
            LogInfo(string.Format("ctp disconnected...{0} {1} {2}", AdapterCfg.Address, AdapterCfg.BrokerAccount, reason));

            // A disconnect outside trading hours is final: the adapter is disposed instead of
            // waiting for a reconnect.
            if (TradeTime.AfterHours())
            {
                DisConnectExit("休市期间不支持重连，请断开重新连接");
                return;
            }

            // Counts every disconnect that would otherwise be left to reconnect. The 101st
            // disconnect ends the session.
            disConnectCount++;

            if (disConnectCount > 100)
            {
                DisConnectExit("网络异常，交易已断开");
                return;
            }

            OnDisConnected?.Invoke(AdapterCfg.Address);
        }

        /// <summary>
        /// Disposal runs on a pool task, so the disconnect callback returns without waiting the up
        /// to 3 s that Dispose may sleep. The error is raised at once.
        /// </summary>
        private void DisConnectExit(string msg)
        {
            Task.Run(() => { Dispose(); });
            OnError?.Invoke(TradeErrorType.DisConnectExit, msg);
        }

        /// <summary>
        /// Raises OnConnected on every connect. Only a full Init trader that was not already marked
        /// connected goes on to log in, which also re-logs in after each reconnect.
        /// </summary>
        private void Trader_FrontConnected()
        {
            LogInfo(string.Format("ctp connected...{0} {1}", AdapterCfg.Address, AdapterCfg.BrokerAccount));
            OnConnected?.Invoke(AdapterCfg.Address);

            if (onlyConnect)
            {
                return;
            }
            // Guards against a second connect callback with no disconnect between them, which
            // would start a second login thread.
            if (isConnected)
            {
                return;
            }
            isConnected = true;

            // Each new connection gets a fresh allowance of five -2 results before ReqError ends
            // the session.
            unhandledErrorCount = 0;
            // Auth and login each block for up to 8 s, so they run on a dedicated thread at the
            // highest priority instead of inside the connect callback.
            new Thread(() => { ProcessLogin(); }) { Priority = ThreadPriority.Highest }.Start();
        }

        /// <summary>
        /// Chooses the login path by address. Every outcome ends up posted to reqLoginID, either
        /// directly on an auth failure or through ProcessLoginResult.
        /// </summary>
        private void ProcessLogin()
        {
            ResultInfo result;
            // An address starting with "sm" uses LoginSM, which sends the AuthCode and AppID
            // inside its login request, so no separate ReqAuth call is made.
            if (AdapterCfg.Address.StartsWith("sm"))
            {
                result = LoginSM();
            }
            else
            {
                result = ReqAuth();
                if (result.IsError)
                {
                    // Auth failures are posted to the login key unchanged, without the
                    // error-number mapping in ProcessLoginResult.
                    waitFor.AddWhole<object>(reqLoginID.ToString(), result.ErrorNo, result.ErrorMsg, null);

                    if (hasLogined)
                    {
                        LogHelper.Trade.LogError("ctp reConnected auth failed:" + result.ErrorMsg);
                        OnError?.Invoke(TradeErrorType.DisConnectExit, "断线重连后认证失败，请重新登录");
                    }
                    return;
                }

                result = Login();
            }

            ProcessLoginResult(result);
        }

        /// <summary>
        /// Rewrites the login result before posting it to the Init wait, and raises DisConnectExit
        /// when a re-login after an earlier success fails.
        /// </summary>
        private void ProcessLoginResult(ResultInfo result)
        {
            // Error 3 keeps its number but gets a fixed message.
            if (result.ErrorNo == 3)
            {
                result.ErrorMsg = "CTP:账号或密码错误";
            }
            // Errors 131, 140 and 141 become 2, and 4100 to 4110 keep their own numbers, so
            // callers can tell these apart. Every other error becomes -1.
            if (result.ErrorNo == 131 || result.ErrorNo == 140 || result.ErrorNo == 141)
            {
                result.ErrorNo = 2;
            }
            else if (result.ErrorNo >= 4100 && result.ErrorNo <= 4110)
            {
                // Only 4109 in that range gets a replacement message; the rest keep the server's
                // text.
                if (result.ErrorNo == 4109)
                {
                    result.ErrorMsg = "PIN码错误，请检查密码和PIN码";
                }
            }
            else if (result.IsError)
            {
                result.ErrorNo = -1;
            }

            // Releases the Init wait, which may have already ended through its own timeout.
            waitFor.AddWhole<object>(reqLoginID.ToString(), result.ErrorNo, result.ErrorMsg, null);

            // On a reconnect no Init is waiting, so a failure there is surfaced through OnError
            // instead.
            if (result.IsError && hasLogined)
            {
                LogHelper.Trade.LogError("ctp reConnected login failed:" + result.ErrorMsg);
                OnError?.Invoke(TradeErrorType.DisConnectExit, "断线重连后登录失败，请重新登录");
            }
        }

        /// <summary>
        /// Asks the native library for client system information and stores it Base64-encoded in
        /// AdapterCfg, together with the call's return code.
        /// </summary>
        private void GetSystemInfo()
        {
            byte[] pBuffer = new byte[1024];
            int uiLen = 1024;
            int ret = CTPConvert.CTP_GetSystemInfo(pBuffer, ref uiLen);
            // The call passes the used length back through uiLen. The buffer is cut to that size,
            // so only the bytes that were written get encoded.
            Array.Resize(ref pBuffer, uiLen);
            string sSysInfo = Convert.ToBase64String(pBuffer);

            //客户端上传设备信息
            AdapterCfg.TradeAdapterCfgEx = new TradeAdapterCfgEx
            {
                SystemInfo = sSysInfo,
                SysInfoResult = ret
            };
        }

        /// <summary>
        /// Catches errors that the trader reports against a request ID outside the specific
        /// callbacks and fails that request's wait. ErrorID 0 or a null info is ignored.
        /// </summary>
        private void Trader_OnRspError(global::Ctp.Core.ResponseInformation ResponseInfo, int RequestID, bool IsLast)
        {
            if (ResponseInfo == null || ResponseInfo.ErrorID == 0)
            {
                return;
            }

            waitFor.AddWhole<object>(RequestID.ToString(), ResponseInfo.ErrorID, ResponseInfo.ErrorMsg, null);
        }

        public ResultInfo<InvestorInfo> GetInvestorInfo()
        {
            // Throttled query for the investor's ID, name and opening date.
            return WaitForReqQry(QryInvestorInfo);
        }

        private ResultInfo<InvestorInfo> QryInvestorInfo()
        {
            if (trader == null)
            {
                return new ResultInfo<InvestorInfo>(1, "连接已断开或未初始化，请重新登录", null);
            }

            InvestorRequestData data = new InvestorRequestData();
            data.BrokerID = AdapterCfg.BrokerID;
            data.InvestorID = AdapterCfg.BrokerAccount;

            // Each request takes the next counter value, and its string is the wait key that the
            // callback completes.
            int iRequestId = Interlocked.Increment(ref requestID);
            int iResult = trader.ReqQryInvestor(data, iRequestId);

            if (iResult != 0)
            {
                // A nonzero send result does not reach the server, so ReqError turns it into an
                // error without waiting.
                return ReqError<InvestorInfo>(iResult, "查询投资者失败");
            }

            return waitFor.WaitFor<InvestorInfo>(iRequestId.ToString(), 5 * 1000, "QryInvestorInfo");
        }

        private void Trader_OnRspQryInvestor(InvestorResponseData ResponseData, global::Ctp.Core.ResponseInformation ResponseInfo, int RequestID, bool IsLast)
        {
            if (ResponseInfo != null && ResponseInfo.ErrorID != 0)
            {
                waitFor.AddWhole<InvestorInfo>(RequestID.ToString(), ResponseInfo.ErrorID, ResponseInfo.ErrorMsg, null);
            }
            InvestorInfo investor = null;
            if (ResponseData != null)
            {
                investor = new InvestorInfo();
                investor.InvestorID = ResponseData.InvestorID;
                investor.InvestorName = ResponseData.InvestorName;

                // OpenDate comes as yyyyMMdd. A value that does not parse leaves OpenDate at its
                // default.
                if (DateTime.TryParseExact(ResponseData.OpenDate, "yyyyMMdd", CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime openDate))
                {
                    investor.OpenDate = openDate;
                }
            }
            waitFor.AddWhole(RequestID.ToString(), 0, "OK", investor);
        }

        /// <summary>
        /// Empty AuthCode means authentication is skipped and success is returned at once.
        /// Otherwise it sends the auth request and waits up to 8 s for Trader_AuthenticateResponse.
        /// </summary>
        private ResultInfo ReqAuth(string product = "")
        {
            if (string.IsNullOrEmpty(AdapterCfg.AuthCode))
            {
                return new ResultInfo();
            }

            if (trader == null)
            {
                return new ResultInfo(1, "连接已断开或未初始化，请重新登录");
            }

            AuthenticateRequestData data = new AuthenticateRequestData();
            data.BrokerID = AdapterCfg.BrokerID;
            data.UserID = AdapterCfg.BrokerAccount;
            data.UserProductInfo = "SampleTradePro";
            data.AuthCode = AdapterCfg.AuthCode;
            data.AppID = AdapterCfg.AppID;

            int iRequestId = Interlocked.Increment(ref requestID);

            try
            {
                // Registered for the duration of the wait, so Dispose can see that an auth or
                // login is still in progress and delay.
                waitingRequests.TryAdd(iRequestId, iRequestId);

                if (trader.RequestAuthenticate(data, iRequestId) != 0)
                {
                    return new ResultInfo(-1, "调用认证请求接口失败");
                }

                return waitFor.WaitFor<object>(iRequestId.ToString(), 8 * 1000, "ReqAuth");
            }
            finally
            {
                waitingRequests.TryRemove(iRequestId, out _);
            }
        }

        /// <summary>
        /// Every error is posted as -1 with the server's message, and a response without error info
        /// or data is also a failure.
        /// </summary>
        private void Trader_AuthenticateResponse(Trader.AuthenticateResponseEventArgs e)
        {
            if (e.ResponseInfo != null && e.ResponseInfo.ErrorID != 0)
            {
                waitFor.AddWhole<object>(e.RequestID.ToString(), -1, e.ResponseInfo.ErrorMsg, null);
            }
            else if (e.AuthResponseData != null)
            {
                waitFor.AddWhole<object>(e.RequestID.ToString(), 0, "OK", null);
            }
            else
            {
                waitFor.AddWhole<object>(e.RequestID.ToString(), -1, " 身份认证出错", null);
            }
        }

        /// <summary>
        /// Sends the password login and waits up to 8 s for Trader_UserLoginResponse to post the
        /// outcome under this request ID.
        /// </summary>
        private ResultInfo Login()
        {
            if (trader == null)
            {
                return new ResultInfo(1, "连接已断开或未初始化，请重新登录");
            }

            UserLoginRequestData data = new UserLoginRequestData();
            data.BrokerID = AdapterCfg.BrokerID;
            data.UserID = AdapterCfg.BrokerAccount;
            data.Password = AdapterCfg.Password;
            data.UserProductInfo = "SampleTradePro";
            int iRequestId = Interlocked.Increment(ref requestID);

            try
            {
                waitingRequests.TryAdd(iRequestId, iRequestId);

                int iResult = trader.RequestLogin(data, iRequestId);
                if (iResult != 0)
                {
                    return new ResultInfo(-1, "调用登录接口失败:" + iResult);
                }

                return waitFor.WaitFor<object>(iRequestId.ToString(), 8 * 1000);
            }
            finally
            {
                waitingRequests.TryRemove(iRequestId, out _);
            }
        }

        /// <summary>
        /// Login variant for addresses starting with "sm". It needs a PIN and returns -1 without
        /// sending when none is set.
        /// </summary>
        private ResultInfo LoginSM()
        {
            if (this.trader == null)
            {
                return new ResultInfo(1, "连接已断开或未初始化，请重新登录");
            }

            if (string.IsNullOrWhiteSpace(AdapterCfg.PIN))
            {
                return new ResultInfo(-1, "请输入PIN码");
            }

            UserLoginSMRequest data = new UserLoginSMRequest()
            {
                BrokerID = this.AdapterCfg.BrokerID,
                UserID = this.AdapterCfg.BrokerAccount,
                Password = this.AdapterCfg.Password,
                AppID = this.AdapterCfg.AppID,
                AuthCode = this.AdapterCfg.AuthCode,
                BrokerName = this.AdapterCfg.CompanyID,
                UserProductInfo = "SampleTradeProSm",
                PIN = this.AdapterCfg.PIN,
            };

            int iRequestId = Interlocked.Increment(ref this.requestID);

            try
            {
                this.waitingRequests.TryAdd(iRequestId, iRequestId);

                int result = this.trader.RequestLoginSM(data, iRequestId);
                if (result != 0)
                {
                    return new ResultInfo(-1, "调用商密登录接口失败:" + result);
                }
                return this.waitFor.WaitFor<object>(iRequestId.ToString(), 8 * 1000);
            }
            finally
            {
                this.waitingRequests.TryRemove(iRequestId, out _);
            }
        }

        /// <summary>
        /// On success it records the front and session, adds the session to the history, seeds
        /// orderRef and builds LoginInfo. Errors keep the server's ErrorID so that
        /// ProcessLoginResult can map them.
        /// </summary>
        private void Trader_UserLoginResponse(Trader.UserLoginResponseEventArgs e)
        {
            if (e.ResponseInfo != null && e.ResponseInfo.ErrorID != 0)
            {
                LogInfo(string.Format("ctp:login failed!account:{0},{1},{2}", AdapterCfg.BrokerAccount, e.ResponseInfo.ErrorID, e.ResponseInfo.ErrorMsg));
                waitFor.AddWhole<object>(e.RequestID.ToString(), e.ResponseInfo.ErrorID, e.ResponseInfo.ErrorMsg, null);
            }
            else if (e.LoginResonseData != null)
            {
                frontID = e.LoginResonseData.FrontID;
                sessionID = e.LoginResonseData.SessionID;
                _historySessions.Add(sessionID);

                // A MaxOrderRef that is not an integer falls back to 1, so the first order then
                // uses ref 2.
                if (!int.TryParse(e.LoginResonseData.MaxOrderRef, out orderRef))
                {
                    orderRef = 1;
                };
                string appID = AdapterCfg.AppID ?? string.Empty;
                // Only the AppID characters after the sixth are logged, and nothing when it has
                // six characters or fewer.
                string appIDTail = appID.Length > 6 ? appID.Substring(6) : string.Empty;
                LogInfo(string.Format("ctp:login succeed!account:{0},appID:...{1},sessionID:{2}", AdapterCfg.BrokerAccount, appIDTail, sessionID));
                waitFor.AddWhole<object>(e.RequestID.ToString(), 0, "OK", null);
                LoginInfo = new TradeLoginInfo
                {
                    SessionID = sessionID.ToString(),
                    LoginTime = Convert.ToDateTime(e.LoginResonseData.LoginTime)
                };

                // A trading day that does not parse as yyyyMMdd leaves LoginInfo.TradingDay at its
                // default.
                if (DateTime.TryParseExact(e.LoginResonseData.TradingDay, "yyyyMMdd", CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime tradingDay))
                {
                    LoginInfo.TradingDay = tradingDay;
                }
            }
            else
            {
                waitFor.AddWhole<object>(e.RequestID.ToString(), -1, "获取登录信息失败", null);
            }
        }

        #region 公告/交易通知
        public ResultInfo<List<string>> GetNoticeInfo()
        {
            // Throttled query for broker notices, returned as one concatenated string inside a
            // one-element list.
            return WaitForReqQry(ReqNoticeInfo);
        }

        private ResultInfo<List<string>> ReqNoticeInfo()
        {
            if (trader == null)
            {
                return new ResultInfo<List<string>>(1, "连接已断开或未初始化，请重新登录", null);
            }

            NoticeRequestData data = new NoticeRequestData();
            data.BrokerID = AdapterCfg.BrokerID;

            int iRequestId = Interlocked.Increment(ref requestID);

            int iResult = trader.ReqQryNotice(data, iRequestId);
            if (iResult != 0)
            {
                return ReqError<List<string>>(iResult, "调用查询期货公司通知接口失败");
            }

            var result = waitFor.WaitFor<List<string>>(iRequestId.ToString(), 5 * 1000, "ReqNoticeInfo");
            if (result.IsError)
            {
                return new ResultInfo<List<string>>(result.ErrorNo, result.ErrorMsg, null);
            }
            // The streamed notice pieces are joined in arrival order. A response with no pieces
            // gives one empty string.
            string notice = string.Empty;
            if (result.Data != null)
            {
                foreach (var item in result.Data)
                {
                    notice += item;
                }
            }
            return new ResultInfo<List<string>>(0, "OK", new List<string> { notice });
        }

        /// <summary>
        /// Collects each notice piece under the request ID and completes the list on the last row.
        /// An error row fails the whole request.
        /// </summary>
        private void Trader_OnRspQryNoticeInfo(NoticeResponseData ResponseData, global::Ctp.Core.ResponseInformation ResponseInfo, int RequestID, bool IsLast)
        {
            if (ResponseInfo != null && ResponseInfo.ErrorID != 0)
            {
                waitFor.AddWhole<List<string>>(RequestID.ToString(), ResponseInfo.ErrorID
                    , ResponseInfo.ErrorMsg, null);
                return;
            }
            if (ResponseData != null)
            {
                waitFor.StepAdd(RequestID.ToString(), ResponseData.Content);
            }
            if (IsLast)
            {
                waitFor.ComplateStepAdd<string>(RequestID.ToString(), 0, "OK");
            }
        }

        /// <summary>
        /// Same shape as ReqNoticeInfo for trading notices, but waits with WaitFor's default
        /// timeout and is not throttled by the caller.
        /// </summary>
        private ResultInfo<List<string>> ReqTradingNoticeInfo()
        {
            if (trader == null)
            {
                return new ResultInfo<List<string>>(1, "连接已断开或未初始化，请重新登录", null);
            }

            TradingNoticeRequestData data = new TradingNoticeRequestData();
            data.BrokerID = AdapterCfg.BrokerID;

            int iRequestId = Interlocked.Increment(ref requestID);
            int iResult = trader.ReqQryTradingNotice(data, iRequestId);

            if (iResult != 0)
            {
                return ReqError<List<string>>(iResult, "调用查询期货公司通知接口失败");
            }

            var result = waitFor.WaitFor<List<string>>(iRequestId.ToString());
            if (result.IsError)
            {
                return new ResultInfo<List<string>>(result.ErrorNo, result.ErrorMsg, null);
            }
            string notice = string.Empty;
            if (result.Data != null)
            {
                foreach (var item in result.Data)
                {
                    notice += item;
                }
            }
            return new ResultInfo<List<string>>(0, "OK", new List<string> { notice });
        }

        /// <summary>
        /// Streams the FieldContent of each trading notice and completes on the last row.
        /// </summary>
        private void Trader_OnRspQryTradingNotice(TradingNoticeResponseData ResponseData, global::Ctp.Core.ResponseInformation ResponseInfo, int RequestID, bool IsLast)
        {
            if (ResponseInfo != null && ResponseInfo.ErrorID != 0)
            {
                waitFor.AddWhole<List<string>>(RequestID.ToString(), ResponseInfo.ErrorID, ResponseInfo.ErrorMsg, null);
                return;
            }
            if (ResponseData != null)
            {
                waitFor.StepAdd(RequestID.ToString(), ResponseData.FieldContent);
            }
            if (IsLast)
            {
                waitFor.ComplateStepAdd<string>(RequestID.ToString(), 0, "OK");
            }
        }

        /// <summary>
        /// Pushed trading notices are received and ignored.
        /// </summary>
        private void Trader_OnRtnTradingNotice(Trader.RspOnRtnTradingNoticeEventArgs e)
        {
        }

        /// <summary>
        /// Bulletins are received and ignored.
        /// </summary>
        private void Trader_OnRtnBulletin(BulletinField e)
        {
        }

        #endregion 公告/交易通知

        #region 结算单确认

        public ResultInfo<int> GetSettlementInfoConfirm()
        {
            // Throttled query of today's settlement confirmation. The result is -1 when nothing is
            // confirmed, and the SettlementID or 0 when it is confirmed.
            return WaitForReqQry(QrySettlementInfoConfirm);
        }

        private ResultInfo<int> QrySettlementInfoConfirm()
        {
            if (trader == null)
            {
                return new ResultInfo<int>(1, "连接已断开或未初始化，请重新登录", 0);
            }

            QrySettlementInfoConfirmRequestData data = new QrySettlementInfoConfirmRequestData();
            data.BrokerID = AdapterCfg.BrokerID;
            data.InvestorID = AdapterCfg.BrokerAccount;

            int iRequestId = Interlocked.Increment(ref requestID);
            int iResult = trader.ReqQryQrySettlementInfoConfirm(data, iRequestId);

            if (iResult != 0)
            {
                return ReqError<int>(iResult, "查询确认结算单失败");
            }

            return waitFor.WaitFor<int>(iRequestId.ToString(), 5 * 1000, "QrySettlementInfoConfirm");
        }

        /// <summary>
        /// Completes the confirmation query. A missing record becomes -1.
        /// </summary>
        private void Trader_OnRspQrySettlementInfoConfirm(QrySettlementInfoConfirmResponseData ResponseData, global::Ctp.Core.ResponseInformation ResponseInfo, int RequestID, bool IsLast)
        {
            if (ResponseInfo != null && ResponseInfo.ErrorID != 0)
            {
                waitFor.AddWhole<int>(RequestID.ToString(), ResponseInfo.ErrorID, ResponseInfo.ErrorMsg, 0);
            }
            else
            {
                //ResponseData == null if SettlementInfoConfirm has not been executed today
                int iRes = ResponseData == null ? -1 : ResponseData.SettlementID;

                // A record with a negative SettlementID still counts as confirmed when a confirm
                // time is present: SettlementID -1 with a ConfirmTime yields 0, and without one it
                // stays -1.
                if (ResponseData != null && iRes < 0 && !string.IsNullOrWhiteSpace(ResponseData.ConfirmTime))
                {
                    iRes = 0;
                }

                waitFor.AddWhole<int>(RequestID.ToString(), 0, "OK", iRes);
            }
        }

        /// <summary>
        /// Retries once when the first result is 90 or -3. ReqSettlementInfo turns every wait error
        /// into -5, so in practice only the -3 flow-control result from ReqError triggers the
        /// retry.
        /// </summary>
        public ResultInfo<string> GetSettlementInfo(GetSettlementInfoArg arg)
        {
            var result = WaitForReqQry<GetSettlementInfoArg, ResultInfo<string>>(ReqSettlementInfo, arg);
            if (result.ErrorNo == 90 || result.ErrorNo == -3)
            {
                result = WaitForReqQry<GetSettlementInfoArg, ResultInfo<string>>(ReqSettlementInfo, arg);
            }
            return result;
        }

        /// <summary>
        /// Queries the settlement statement for arg.TradingDay and joins the streamed text pieces
        /// into one string.
        /// </summary>
        private ResultInfo<string> ReqSettlementInfo(GetSettlementInfoArg arg)
        {
            if (trader == null || isStoped)
            {
                return new ResultInfo<string>(1, "连接已断开或未初始化，请重新登录", null);
            }

            QrySettlementInfoRequestData data = new QrySettlementInfoRequestData();

            //查询历史账单
            data.BrokerID = AdapterCfg.BrokerID;
            data.InvestorID = AdapterCfg.BrokerAccount;
            data.TradingDay = arg.TradingDay.ToString();

            int iRequestId = Interlocked.Increment(ref requestID);
            int iResult = trader.ReqQryQrySettlementInfo(data, iRequestId);

            if (iResult != 0)
            {
                return ReqError<string>(iResult, "调用查询结算单接口失败");
            }

            var result = waitFor.WaitFor<List<string>>(iRequestId.ToString(), 5 * 1000, "ReqSettlementInfo");
            if (result.IsError)
            {
                // Every failed wait is reported as -5, whatever the server's number was, with the
                // server's message kept.
                return new ResultInfo<string>(-5, result.ErrorMsg, null);
            }
            string txt = string.Empty;
            if (result.Data != null)
            {
                foreach (var item in result.Data)
                {
                    txt += item;
                }
            }
            return new ResultInfo<string>(0, "OK", txt);
        }

        /// <summary>
        /// Streams each statement piece and completes the list on the last row.
        /// </summary>
        private void Trader_OnRspQrySettlementInfo(QrySettlementInfoResponseData ResponseData, global::Ctp.Core.ResponseInformation ResponseInfo, int RequestID, bool IsLast)
        {
            if (ResponseInfo != null && ResponseInfo.ErrorID != 0)
            {
                waitFor.AddWhole<List<string>>(RequestID.ToString(), ResponseInfo.ErrorID, ResponseInfo.ErrorMsg, null);
                return;
            }
            if (ResponseData != null)
            {
                waitFor.StepAdd(RequestID.ToString(), ResponseData.Content);
            }
            if (IsLast)
            {
                waitFor.ComplateStepAdd<string>(RequestID.ToString(), 0, "OK");
            }
        }

        /// <summary>
        /// Confirms today's settlement without throttling. It is also started in the background
        /// when an order insert fails with error 42.
        /// </summary>
        public ResultInfo SettlementInfoConfirm()
        {
            if (trader == null)
            {
                return new ResultInfo(1, "连接已断开或未初始化，请重新登录");
            }

            var data = new SettlementInfoConfirmRequestData()
            {
                BrokerID = AdapterCfg.BrokerID,
                InvestorID = AdapterCfg.BrokerAccount
            };

            int iRequestId = Interlocked.Increment(ref requestID);
            int iResult = trader.ReqSettlementInfoConfirm(data, iRequestId);

            if (iResult != 0)
            {
                return ReqError(iResult, "请求投资者结算结果确认错误");
            }

            ResultInfo result = waitFor.WaitFor<object>(iRequestId.ToString(), 5 * 1000, "SettlementInfoConfirm");
            return result;
        }

        private void Trader_OnRspSettlementInfoConfirm(SettlementInfoConfirmResponseData ResponseData, global::Ctp.Core.ResponseInformation ResponseInfo, int RequestID, bool IsLast)
        {
            if (ResponseInfo != null && ResponseInfo.ErrorID != 0)
            {
                waitFor.AddWhole<object>(RequestID.ToString(), ResponseInfo.ErrorID, ResponseInfo.ErrorMsg, null);
                return;
            }
            waitFor.AddWhole<object>(RequestID.ToString(), 0, "OK", null);
        }

        #endregion 结算单确认

        /// <summary>
        /// Turns an instrument status push into a TradeStatus message and sends it through Notify.
        /// Nothing is cached.
        /// </summary>
        private void Trader_OnRtnInstrumentStatus(InstrumentStatusField e)
        {
            var status = new ContractStatusClass();
            status.Code = e.InstrumentID;
            status.Exchange = ConvertHelper.GetExchange(e.ExchangeID);
            status.Status = CTPConvert.GetContractStatus((EnumInstrumentStatus)e.InstrumentStatus);

            var msg = new TradeMsg()
            {
                MsgType = TradeMsgType.TradeStatus,
                Data = status
            };
            Notify?.Invoke(msg);
        }

        /// <summary>
        /// Retries once on 90 or -3, then reduces every error number to -1, so callers only see 0
        /// or -1.
        /// </summary>
        public ResultInfo<AssetInfo> GetAssestInfo()
        {
            var result = WaitForReqQry<ResultInfo<AssetInfo>>(ReqAssetInfo);
            if (result.ErrorNo == 90 || result.ErrorNo == -3)
            {
                result = WaitForReqQry<ResultInfo<AssetInfo>>(ReqAssetInfo);
            }
            result.ErrorNo = result.ErrorNo == 0 ? 0 : -1;
            return result;
        }

        /// <summary>
        /// Queries the CNY trading account. The callback completes the wait only with CNY data.
        /// </summary>
        private ResultInfo<AssetInfo> ReqAssetInfo()
        {
            if (trader == null || isStoped)
            {
                return new ResultInfo<AssetInfo>(1, "连接已断开或未初始化，请重新登录", null);
            }

            QryAccountRequestData data = new QryAccountRequestData();
            data.BrokerID = AdapterCfg.BrokerID;
            data.InvestorID = AdapterCfg.BrokerAccount;
            data.CurrencyID = "CNY";

            int iRequestId = Interlocked.Increment(ref requestID);
            int iResult = trader.ReqQryTradingAccount(data, iRequestId);

            if (iResult != 0)
            {
                return ReqError<AssetInfo>(iResult, "查询资金失败");
            }

            return waitFor.WaitFor<AssetInfo>(iRequestId.ToString(), 5 * 1000, "ReqAssetInfo");
        }

        /// <summary>
        /// Maps the account record to AssetInfo. A null record, or one in another currency, posts
        /// nothing, so ReqAssetInfo then ends through its 5 s timeout.
        /// </summary>
        private void Trader_OnRspQryTradingAccount(Trader.QryAccountResEventArgs e)
        {
            if (e.ResponseInfo != null && e.ResponseInfo.ErrorID != 0)
            {
                waitFor.AddWhole<AssetInfo>(e.RequestID.ToString(), e.ResponseInfo.ErrorID, e.ResponseInfo.ErrorMsg, null);
                return;
            }

            AssetInfo asset = null;
            QryAccountResponseData assetData = e.QryAccountResData;
            if (assetData != null)
            {
                // A currency code that does not parse as a Currency name is taken as 人民币.
                if (!Enum.TryParse(assetData.CurrencyID, out Currency currency))
                {
                    currency = Currency.人民币;
                }
                asset = new AssetInfo
                {
                    AccountID = assetData.AccountID,
                    Available = assetData.Available,
                    Withdraw = assetData.WithdrawQuota,
                    CurrentBalance = assetData.Balance,
                    Margin = assetData.CurrMargin,
                    PreBalance = assetData.PreBalance,
                    InBalance = assetData.Deposit,
                    OutBalance = assetData.Withdraw,
                    FrozenBalance = assetData.FrozenCash,
                    FrozenMargin = assetData.FrozenMargin,
                    FrozenCommission = assetData.FrozenCommission,
                    Commission = assetData.Commission,
                    CloseProfit = assetData.CloseProfit,
                    DropIncome = assetData.PositionProfit,
                    Currency = currency,
                    MortgageableFund = assetData.MortgageableFund,
                    MortgageAvailable = assetData.FundMortgageAvailable,
                    MortgageIn = assetData.FundMortgageIn,
                    MortgageOut = assetData.FundMortgageOut,
                    Premium = assetData.CashIn,
                };
            }

            if (asset != null && asset.Currency == Currency.人民币)
            {
                waitFor.AddWhole<AssetInfo>(e.RequestID.ToString(), 0, "OK", asset);
            }
        }

        /// <summary>
        /// 获取持仓明细
        /// </summary>
        /// <param name="isNeedArbitrage">是否需要套利单</param>
        /// <returns></returns>
        public ResultInfo<List<PositionDetail>> GetPositionDetail(bool isNeedArbitrage)
        {
            // The combined path keeps only legs of known combined contracts that match a loaded
            // detail. The other path refreshes the details and converts them all.
            if (isNeedArbitrage)
            {
                var result = GetCombinePositionDetailInfo();
                if (result.IsError)
                {
                    return new ResultInfo<List<PositionDetail>>
                    {
                        ErrorNo = result.ErrorNo,
                        ErrorMsg = result.ErrorMsg
                    };
                }
                // Legs that have no matching detail in the local list are left out of the result.
                var details = ConvertCtpPositionDetail(result.Data);
                return new ResultInfo<List<PositionDetail>>(0, result.ErrorMsg, details);
            }
            else
            {
                //获取持仓明细
                GetPositionDetail();
                // The refresh result is ignored. If the refresh failed, the previous list is
                // converted, and a list that was never loaded gives an empty result.
                var details = ConvertCtpPositionDetail(_investorPositionDetailsTimeFirst);
                return new ResultInfo<List<PositionDetail>>(0, "OK", details);
            }
        }

        //本地平仓数取值
        private List<PositionDetail> ConvertCtpPositionDetail(List<InvestorPositionDetailResponseData> datas)
        {
            // Maps each raw detail one-to-one, taking volumes, price and margin as reported. A
            // null list yields an empty result.
            List<PositionDetail> positionDetails = new List<PositionDetail>();
            datas?.ForEach(o =>
            {
                var pos = new PositionDetail();
                pos.Symbol = o.InstrumentID;
                pos.Exchange = ConvertHelper.GetExchange(o.ExchangeID);
                pos.ExecutionID = o.TradeID;

                // When the exchange ID is not recognized, the exchange is taken from the cached
                // contract when there is one.
                if (ContractDict.TryGetValue(pos.Symbol, out ContractInfo contractInfo) && pos.Exchange == Exchange.NONE)
                {
                    pos.Exchange = contractInfo.Exchange;
                }

                pos.PosSide = CTPConvert.GetDetailPosSide((EnumPosDetailDirectionType)o.Direction);
                pos.Volume = o.Volume;
                pos.CloseVolume = o.CloseVolume;
                pos.OpenPrice = o.OpenPrice;
                pos.Margin = o.Margin;

                if (DateTime.TryParseExact(o.OpenDate, "yyyyMMdd", CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime openDate))
                {
                    pos.OpenDate = openDate;
                }
                if (DateTime.TryParseExact(o.TradingDay, "yyyyMMdd", CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime openTradingDay))
                {
                    pos.OpenTradingDay = openTradingDay;
                }
                pos.HedgeFlag = CTPConvert.GetHedgeFlag(o.HedgeFlag);
                positionDetails.Add(pos);
            });
            return positionDetails;
        }

        /// <summary>
        /// 组合情况下获取持仓明细
        /// </summary>
        /// <param name="datas"></param>
        /// <returns></returns>
        private List<PositionDetail> ConvertCtpPositionDetail(List<InvestorPositionCombineDetailResponseData> datas)
        {
            // Builds one detail row per combined leg, using the leg's TotalAmt as volume and its
            // open price from the matching plain detail.
            List<PositionDetail> result = new List<PositionDetail>();
            // Keeps legs with a positive amount that belong to a combined contract known to
            // ContractDict, ordered by LegID so leg 0 comes first.
            IOrderedEnumerable<InvestorPositionCombineDetailResponseData> combines = datas.FindAll(r => r.TotalAmt > 0 && ArbitrageHelper.IsCombineSymbol(r.CombInstrumentID) && ContractDict.Keys.Contains(r.CombInstrumentID)).OrderBy(r => r.LegID);
            // Only details with a positive volume can match. A null local list gives no matches
            // and so an empty result.
            List<InvestorPositionDetailResponseData> poses = _investorPositionDetailsTimeFirst?.FindAll(r => r.Volume > 0) ?? new List<InvestorPositionDetailResponseData>();
            foreach (InvestorPositionCombineDetailResponseData combine in combines)
            {
                // A leg matches the detail with the same direction, instrument and TradeID.
                InvestorPositionDetailResponseData pos = poses.Find(r => r.Direction == combine.Direction
                && r.InstrumentID == combine.InstrumentID && r.TradeID == combine.TradeID);
                if (pos != null)
                {
                    var position = new PositionDetail();

                    position.Symbol = combine.InstrumentID;
                    position.Exchange = ConvertHelper.GetExchange(combine.ExchangeID);
                    position.ExecutionID = combine.TradeID;

                    if (ContractDict.TryGetValue(position.Symbol, out ContractInfo contractInfo) && position.Exchange == Exchange.NONE)
                    {
                        position.Exchange = contractInfo.Exchange;
                    }
                    position.PosSide = CTPConvert.GetDetailPosSide((EnumPosDetailDirectionType)combine.Direction);
                    position.Volume = combine.TotalAmt;
                    position.Margin = combine.Margin;

                    if (DateTime.TryParseExact(combine.OpenDate, "yyyyMMdd", CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime openDate))
                    {
                        position.OpenDate = openDate;
                    }
                    if (DateTime.TryParseExact(combine.TradingDay, "yyyyMMdd", CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime openTradingDay))
                    {
                        position.OpenTradingDay = openTradingDay;
                    }
                    result.Add(position);

                    //c合约的方向与l1合约方向一致
                    int legID = ArbitrageHelper.GetLegID(combine.CombInstrumentID, combine.InstrumentID);
                    // Leg 0 carries its open price and leg 1 its negated price, so summing the
                    // legs of one combination gives the spread.
                    position.PriceDiff = legID == 0 ? pos.OpenPrice : -pos.OpenPrice;
                }
            }
            return result;
        }

        public ResultInfo<List<PositionInfo>> GetPositionInfo(bool isNeedArbitrage)
        {
            // Retries once on 90 or -3 and then reduces errors to -1, as GetAssestInfo does.
            var result = WaitForReqQry<bool, ResultInfo<List<PositionInfo>>>(ReqPositionInfo, isNeedArbitrage);
            if (result.ErrorNo == 90 || result.ErrorNo == -3)
            {
                result = WaitForReqQry<bool, ResultInfo<List<PositionInfo>>>(ReqPositionInfo, isNeedArbitrage);
            }
            result.ErrorNo = result.ErrorNo == 0 ? 0 : -1;
            return result;
        }

        /// <summary>
        /// Chooses between combined positions and plain positions. Both run inside the throttled
        /// call.
        /// </summary>
        private ResultInfo<List<PositionInfo>> ReqPositionInfo(bool isNeedArbitrage)
        {
            if (isNeedArbitrage)
            {
                return GetCombinePosition();
            }
            else
            {
                return GetPositionInfo();
            }
        }

        /// <summary>
        /// Queries all positions, merges the split SHFE and INE records, folds spread records into
        /// their legs, and returns the remaining rows.
        /// </summary>
        private ResultInfo<List<PositionInfo>> GetPositionInfo()
        {
            if (trader == null || isStoped)
            {
                return new ResultInfo<List<PositionInfo>>(1, "连接已断开或未初始化，请重新登录", null);
            }

            InvestorPositionRequestData data = new InvestorPositionRequestData();
            data.BrokerID = AdapterCfg.BrokerID;
            data.InvestorID = AdapterCfg.BrokerAccount;

            int iRequestId = Interlocked.Increment(ref requestID);
            int iResult = trader.ReqQryInvestorPosition(data, iRequestId);

            if (iResult != 0)
            {
                return ReqError<List<PositionInfo>>(iResult, "查询持仓失败");
            }

            var positions = waitFor.WaitFor<List<PositionInfo>>(iRequestId.ToString(), 5 * 1000, "ReqPositionInfo");
            if (positions.IsError || positions.Data == null)
            {
                return positions;
            }
            var newlist = new List<PositionInfo>();

            foreach (var pos in positions.Data)
            {
                try
                {
                    if (pos.Exchange == Exchange.NONE)
                    {
                        // May send a contract query. objLock is already held by this thread and
                        // Monitor locks are reentrant, so it nests inside the current throttled
                        // call.
                        var contract = GetContractInfo(pos.Symbol);
                        pos.Exchange = contract == null ? Exchange.NONE : contract.Exchange;
                    }
                    //上期所、能源中心要合并数量和市值
                    if (pos.Exchange == Exchange.SHFE || pos.Exchange == Exchange.INE)
                    {
                        // SHFE and INE report today and older holdings as separate rows. A later
                        // row with the same symbol, side and hedge flag is added into the first
                        // one.
                        var oldPos = newlist.Find(a => a.Symbol == pos.Symbol && a.PosSide == pos.PosSide && a.HedgeFlag == pos.HedgeFlag);
                        if (oldPos != null)
                        {
                            oldPos.DropIncome += pos.DropIncome;
                            oldPos.DropIncomeFloat += pos.DropIncomeFloat;
                            oldPos.Frozen += pos.Frozen;
                            oldPos.Margin += pos.Margin;
                            oldPos.MarketValue += pos.MarketValue;
                            oldPos.TodayEnablePosition += pos.TodayEnablePosition;
                            oldPos.TodayPositon += pos.TodayPositon;
                            // Averages are weighted by non-TAS volume. Old 3 at 100 plus new 2 at
                            // 110 gives (300 + 220) / 5 = 104.
                            var oldOpening = (oldPos.Position - oldPos.TasPosition);
                            var posOpening = (pos.Position - pos.TasPosition);
                            oldPos.OpenAvgPrice = (oldPos.OpenAvgPrice * oldOpening + pos.OpenAvgPrice * posOpening).Divide((oldOpening + posOpening));
                            oldPos.HoldAvgPrice = (oldPos.HoldAvgPrice * oldOpening + pos.HoldAvgPrice * posOpening).Divide((oldOpening + posOpening));
                            oldPos.Position += pos.Position;
                            oldPos.TasPosition += pos.TasPosition;
                            oldPos.TasPositionCost += pos.TasPositionCost;
                            continue;
                        }
                    }

                    // A symbol containing a space and "&" is a spread record. It is not returned
                    // itself; its margin and position go onto its legs.
                    if (pos.Symbol.Contains(" ") && pos.Symbol.Contains("&"))//价差持仓明细去掉子合约
                    {
                        // The part after the first space is split at "&" into the left and right
                        // legs, for example "X A&B" gives A and B.
                        var symbols = pos.Symbol.Split(' ')[1].Split('&');
                        var leftLegSymbol = symbols[0];
                        var rightLegSymbol = symbols[1];
                        // The left leg holds the spread's side and the right leg the opposite
                        // side.
                        var rightLegPosSide = pos.PosSide == PosSide.Buy ? PosSide.Sell : PosSide.Buy;
                        var legPoses = positions.Data.FindAll(a => (a.Symbol == leftLegSymbol && a.PosSide == pos.PosSide) || (a.Symbol == rightLegSymbol && a.PosSide == rightLegPosSide));
                        if (legPoses == null)
                        {
                            continue;
                        }

                        // The spread margin goes to the leg with the highest average open price,
                        // or to the sell leg for an option spread.
                        var fullLegPos = legPoses.OrderByDescending(x => x.OpenAvgPrice).First();
                        if (ConvertHelper.IsOptionSymbol(pos.Symbol))
                        {
                            fullLegPos = legPoses.Find(x => x.PosSide == PosSide.Sell);
                        }

                        fullLegPos.Margin += pos.Margin;

                        // Legs are flagged as combined, and given the spread position, only when
                        // the spread is a combined contract known to ContractDict.
                        if (ArbitrageHelper.IsCombineSymbol(pos.Symbol) && ContractDict.Keys.Contains(pos.Symbol))
                        {
                            legPoses.ForEach(r =>
                            {
                                r.HasCombineLeg = true;
                                r.ArbitragePosition += pos.Position;
                            });
                        }
                        continue;
                    }

                    newlist.Add(pos);
                }
                catch (Exception ex)
                {
                    // A record that throws is logged and skipped, so one bad row does not fail the
                    // whole query.
                    LogError(ex.ToString());
                    continue;
                }
            }
            return new ResultInfo<List<PositionInfo>>(0, "OK", newlist);
        }

        /// <summary>
        /// Converts each position row with a positive volume into PositionInfo and streams it. The
        /// last row completes the list even when no row qualified.
        /// </summary>
        private void Trader_OnRspQryInvestorPosition(InvestorPositionResponseData ResponseData, global::Ctp.Core.ResponseInformation ResponseInfo, int RequestID, bool IsLast)
        {
            if (ResponseInfo != null && ResponseInfo.ErrorID != 0)
            {
                waitFor.AddWhole<List<PositionInfo>>(RequestID.ToString(), ResponseInfo.ErrorID, ResponseInfo.ErrorMsg, null);
                return;
            }

            // Rows with zero position are not streamed, so closed-out holdings do not appear.
            if (ResponseData != null && ResponseData.Position > 0)
            {
                PositionInfo posInfo = new PositionInfo();
                posInfo.Symbol = ResponseData.InstrumentID;
                posInfo.Exchange = ConvertHelper.GetExchange(ResponseData.ExchangeID);

                if (ContractDict.TryGetValue(posInfo.Symbol, out ContractInfo contractInfo) && posInfo.Exchange == Exchange.NONE)
                {
                    posInfo.Exchange = contractInfo.Exchange;
                }

                posInfo.PosSide = CTPConvert.GetPosSide((EnumPosiDirectionType)ResponseData.PosiDirection);
                posInfo.Position = ResponseData.Position;

                // Long positions are closed by sells, so their frozen count is ShortFrozen, and
                // short positions use LongFrozen. Exercise and abandon freezes are added on top.
                if (ResponseData.PosiDirection == (sbyte)EnumPosiDirectionType.Long)
                {
                    posInfo.Frozen = ResponseData.ShortFrozen;
                }
                else if (ResponseData.PosiDirection == (sbyte)EnumPosiDirectionType.Short)
                {
                    posInfo.Frozen = ResponseData.LongFrozen;
                }
                posInfo.Frozen += ResponseData.StrikeFrozen + ResponseData.AbandonFrozen;
                posInfo.Margin = ResponseData.UseMargin;
                posInfo.TodayPositon = ResponseData.TodayPosition;

                //上期所、能源中心的今可用持仓是今仓 - 冻结数量
                if (posInfo.Exchange == Exchange.SHFE || posInfo.Exchange == Exchange.INE)
                {
                    // SHFE and INE rows are split by day, so today's usable amount is today's
                    // position minus frozen, never below 0.
                    posInfo.TodayEnablePosition = Math.Max(0, posInfo.TodayPositon - posInfo.Frozen);
                }
                else//当平仓单大于所有昨仓时-会导致ctp计算错误
                {
                    // When frozen exceeds the older holdings, today's usable amount is what
                    // remains after freezing. With position 10, today 4 and frozen 7, the older
                    // part is 6, 7 > 6, so the result is 10 - 7 = 3; with frozen 2 it stays 4.
                    posInfo.TodayEnablePosition = posInfo.Frozen > (posInfo.Position - posInfo.TodayPositon) ? posInfo.Position - posInfo.Frozen : posInfo.TodayPositon;
                }

                posInfo.DropIncome = Math.Round(ResponseData.PositionProfit, 6);
                double localCost = ResponseData.PositionCost;
                // For DCE and GFEX, PositionCostOffset is taken off the position cost before the
                // market value and holding price are computed.
                if (posInfo.Exchange == Exchange.DCE || posInfo.Exchange == Exchange.GFEX)
                {
                    localCost = ResponseData.PositionCost - ResponseData.PositionCostOffset;
                }

                // Market value is the position cost plus the floating profit, rounded to 6 places.
                posInfo.MarketValue = Math.Round(localCost + ResponseData.PositionProfit, 6);

                // Floating profit against open cost is negated for short positions, so a gain
                // shows as positive on either side.
                posInfo.DropIncomeFloat = posInfo.MarketValue - Math.Round(ResponseData.OpenCost, 6);
                if (posInfo.PosSide == PosSide.Sell)
                {
                    posInfo.DropIncomeFloat *= -1;
                }
                if (contractInfo != null)
                {
                    // Short option positions show a negative market value.
                    if (contractInfo.ProductClass == Flight.Base.ProductClass.Options && posInfo.PosSide == PosSide.Sell)
                    {
                        posInfo.MarketValue *= -1;
                    }

                    // Prices divide by the contract size times the non-TAS volume. OpenCost 400000
                    // with Lots 10 and 10 plain lots gives 4000. Without a cached contract both
                    // averages stay at their defaults.
                    int totalVolume = posInfo.Position - ResponseData.TasPosition;
                    posInfo.OpenAvgPrice = Math.Round(ResponseData.OpenCost - ResponseData.TasPositionCost, 6).Divide(contractInfo.Lots * totalVolume);
                    posInfo.HoldAvgPrice = Math.Round(localCost - ResponseData.TasPositionCost, 6).Divide(contractInfo.Lots * totalVolume);
                }
                posInfo.TasPosition = ResponseData.TasPosition;
                posInfo.TasPositionCost = Math.Round(ResponseData.TasPositionCost, 6);
                posInfo.HedgeFlag = CTPConvert.GetHedgeFlag(ResponseData.HedgeFlag);
                // Rows are streamed under the request ID, and ComplateStepAdd below ends the list.
                waitFor.StepAdd(RequestID.ToString(), posInfo);
            }
            if (IsLast)
            {
                waitFor.ComplateStepAdd<PositionInfo>(RequestID.ToString(), 0, "OK");
            }
        }

        /// <summary>
        /// Builds one row per combined contract and side from the combined detail query, with
        /// PriceDiff as the volume-weighted spread of leg open prices.
        /// </summary>
        private ResultInfo<List<PositionInfo>> GetCombinePosition()
        {
            ResultInfo<List<InvestorPositionCombineDetailResponseData>> result = GetCombinePositionDetailInfo();
            if (result.IsError)
            {
                return new ResultInfo<List<PositionInfo>>(-1, "请求组合持仓失败", null);
            }
            List<PositionInfo> data = new List<PositionInfo>();
            if (result.Data != null && result.Data.Any())
            {
                // Leg prices come from the local details, so they are fetched here when they were
                // never loaded.
                if (_investorPositionDetailsTimeFirst == null)
                {
                    GetPositionDetail();
                }
                if (_investorPositionDetailsTimeFirst != null && _investorPositionDetailsTimeFirst.Any())
                {
                    // Ordering by LegID makes leg 0 create each row before leg 1 updates it.
                    IOrderedEnumerable<InvestorPositionCombineDetailResponseData> combines = result.Data.FindAll(r => r.TotalAmt > 0 && ArbitrageHelper.IsCombineSymbol(r.CombInstrumentID) && ContractDict.Keys.Contains(r.CombInstrumentID)).OrderBy(r => r.LegID);
                    List<InvestorPositionDetailResponseData> poses = _investorPositionDetailsTimeFirst.FindAll(r => r.Volume > 0);
                    foreach (InvestorPositionCombineDetailResponseData combine in combines)
                    {
                        InvestorPositionDetailResponseData pos = poses.Find(r => r.Direction == combine.Direction
                        && r.InstrumentID == combine.InstrumentID && r.TradeID == combine.TradeID);
                        if (pos != null)
                        {
                            int legID = ArbitrageHelper.GetLegID(combine.CombInstrumentID, combine.InstrumentID);
                            // Rows are found by combined symbol and by the side derived from the
                            // leg, so both legs of one combination land on the same row.
                            PositionInfo temp = data.Find(r => r.Symbol == combine.CombInstrumentID && GetLegPosSide(combine.CombInstrumentID, combine.InstrumentID, (EnumDirectionType)combine.Direction) == r.PosSide);
                            if (temp != null)
                            {
                                // Only leg 0 adds volume, and both legs add their price. Leg 0
                                // buying 2 at 5000 makes the row 2 with PriceDiff 5000; leg 1
                                // selling 2 at 4800 maps to the same Buy row, leaves the position
                                // at 2 and sets (5000×2 − 4800×2) / 2 = 200.
                                int legTag = legID == 0 ? 1 : -1;
                                int tempPosition = temp.Position;
                                PosSide combinePos = combine.Direction == (sbyte)EnumDirectionType.Buy ? PosSide.Buy : PosSide.Sell;
                                if (temp.PosSide == combinePos)
                                {
                                    temp.Position += combine.TotalAmt;
                                }

                                temp.PriceDiff = (temp.PriceDiff * tempPosition + legTag * pos.OpenPrice * combine.TotalAmt) / temp.Position;
                                temp.Margin += combine.Margin;
                            }
                            else
                            {
                                var newData = new PositionInfo()
                                {
                                    Symbol = combine.CombInstrumentID,
                                    PosSide = GetLegPosSide(combine.CombInstrumentID, combine.InstrumentID,
                            (EnumDirectionType)combine.Direction),
                                    HedgeFlag = CTPConvert.GetHedgeFlag(combine.HedgeFlag),
                                    Position = combine.TotalAmt,
                                    Margin = combine.Margin,
                                    Exchange = ConvertHelper.GetExchange(combine.ExchangeID)
                                };
                                // A new row starts from leg 0's price, or from minus leg 1's price
                                // when leg 1 comes first.
                                newData.PriceDiff = legID == 0 ? pos.OpenPrice : -pos.OpenPrice;
                                data.Add(newData);
                            }
                        }
                    }
                }
            }
            return new ResultInfo<List<PositionInfo>>(0, "ok", data);
        }

        /// <summary>
        /// Leg 0's direction is the combination's side, and leg 1's direction is inverted, so a
        /// sell on leg 1 means a Buy combination.
        /// </summary>
        private PosSide GetLegPosSide(string combInstrumentID, string instrumentID, EnumDirectionType directionType)
        {
            int legID = ArbitrageHelper.GetLegID(combInstrumentID, instrumentID);
            PosSide buyPos = directionType == EnumDirectionType.Buy ? PosSide.Buy : PosSide.Sell;
            PosSide sellPos = directionType == EnumDirectionType.Buy ? PosSide.Sell : PosSide.Buy;

            if (legID == 0)
            {
                return buyPos;
            }
            else
            {
                return sellPos;
            }
        }

        /// <summary>
        /// Streams the combined position details with WaitFor's default timeout. It is not
        /// throttled by itself; callers run it under WaitForReqQry or directly.
        /// </summary>
        private ResultInfo<List<InvestorPositionCombineDetailResponseData>> GetCombinePositionDetailInfo()
        {
            if (trader == null || isStoped)
            {
                return new ResultInfo<List<InvestorPositionCombineDetailResponseData>>(1, "连接已断开或未初始化，请重新登录", null);
            }

            InvestorPositionCombineDetailRequestData data = new InvestorPositionCombineDetailRequestData();
            data.BrokerID = AdapterCfg.BrokerID;
            data.InvestorID = AdapterCfg.BrokerAccount;

            int requestId = Interlocked.Increment(ref requestID);
            int result = trader.ReqQryInvestorPositionCombineDetail(data, requestId);

            if (result != 0)
            {
                return ReqError<List<InvestorPositionCombineDetailResponseData>>(result, "查询组合持仓失败");
            }

            return waitFor.WaitFor<List<InvestorPositionCombineDetailResponseData>>(requestId.ToString());
        }

        /// <summary>
        /// Any error is posted as -1. Rows stream until the last one completes the list.
        /// </summary>
        private void Trader_OnRspQryInvestorPositionCombineDetail(InvestorPositionCombineDetailResponseData ResponseData, global::Ctp.Core.ResponseInformation ResponseInfo, int RequestID, bool IsLast)
        {
            if (ResponseInfo != null && ResponseInfo.ErrorID != 0)
            {
                waitFor.AddWhole<List<InvestorPositionCombineDetailResponseData>>(RequestID.ToString(), -1, ResponseInfo.ErrorMsg, null);
                return;
            }
            if (ResponseData != null)
            {
                waitFor.StepAdd(RequestID.ToString(), ResponseData);
            }
            if (IsLast)
            {
                waitFor.ComplateStepAdd<InvestorPositionCombineDetailResponseData>(RequestID.ToString(), 0, "OK");
            }
        }

        /// <summary>
        /// Queries the position details that feed the local first-in-first-out list used for close
        /// profit and close-today volume.
        /// </summary>
        private ResultInfo<List<InvestorPositionDetailResponseData>> ReqPositionInfoDetail()
        {
            if (trader == null || isStoped)
            {
                return new ResultInfo<List<InvestorPositionDetailResponseData>>(1, "连接已断开或未初始化，请重新登录", null);
            }

            InvestorPositionDetailRequestData data = new InvestorPositionDetailRequestData();
            data.BrokerID = AdapterCfg.BrokerID;
            data.InvestorID = AdapterCfg.BrokerAccount;

            int iRequestId = Interlocked.Increment(ref requestID);
            int iResult = trader.ReqQryInvestorPositionDetail(data, iRequestId);

            if (iResult != 0)
            {
                return ReqError<List<InvestorPositionDetailResponseData>>(iResult, "查询持仓明细失败");
            }

            return waitFor.WaitFor<List<InvestorPositionDetailResponseData>>(iRequestId.ToString(), 5 * 1000, "ReqPositionInfoDetail");
        }

        /// <summary>
        /// Streams detail rows. DCE and GFEX rows get their TimeFirstCloseVolume filled here before
        /// they are stored.
        /// </summary>
        private void Trader_OnRspQryInvestorPositionDetail(InvestorPositionDetailResponseData ResponseData, global::Ctp.Core.ResponseInformation ResponseInfo, int RequestID, bool IsLast)
        {
            if (ResponseInfo != null && ResponseInfo.ErrorID != 0)
            {
                waitFor.AddWhole<List<InvestorPositionDetailResponseData>>(RequestID.ToString(), -1, ResponseInfo.ErrorMsg, null);
                return;
            }

            if (ResponseData != null)
            {
                var exchange = ResponseData.ExchangeID;
                //这里补充大商所、广期所
                if (exchange == Exchange.DCE.ToString() || exchange == Exchange.GFEX.ToString())
                {
                    // TimeFirstCloseVolume is Volume plus CloseVolume minus TimeFirstVolume: 3 + 2
                    // − 4 = 1.
                    ResponseData.TimeFirstCloseVolume = ResponseData.Volume + ResponseData.CloseVolume - ResponseData.TimeFirstVolume;
                }
                waitFor.StepAdd(RequestID.ToString(), ResponseData);
            }
            if (IsLast)
            {
                waitFor.ComplateStepAdd<InvestorPositionDetailResponseData>(RequestID.ToString(), 0, "OK");
            }
        }

        /// <summary>
        /// 调用扩展的公共方法, 请在Init后再调用
        /// </summary>
        /// <param name="symbol">合约代码</param>
        /// <returns></returns>
        public ContractInfo GetContractInfo(string symbol)
        {
            if (string.IsNullOrWhiteSpace(symbol))
            {
                return null;
            }
            // Served from the cache when present. Otherwise a single-symbol query adds it to the
            // cache.
            if (ContractDict.ContainsKey(symbol))
            {
                return ContractDict[symbol];
            }

            var result = GetContractInfo(new GetContractArg { Symbol = symbol });
            if (result != null && result.Data != null)
            {
                // Null when the query failed or returned nothing.
                return result.Data.FirstOrDefault();
            }
            return null;
        }

        public ResultInfo<List<ContractInfo>> GetContractInfo(GetContractArg arg)
        {
            if (arg == null)
            {
                return new ResultInfo<List<ContractInfo>>(-1, "参数为空", null);
            }
            // With a filled cache and no exchange or symbol filter, the answer comes from the
            // cache, filtered by product class unless All was asked for.
            if (ContractDict.Count > 0 && arg.Exchange == Exchange.NONE && string.IsNullOrWhiteSpace(arg.Symbol))
            {
                if (arg.ProductClass == Flight.Base.ProductClass.All)
                {
                    return new ResultInfo<List<ContractInfo>>(0, "OK", ContractDict.Values.ToList());
                }
                return new ResultInfo<List<ContractInfo>>(0, "OK", ContractDict.Values.Where(x => x.ProductClass == arg.ProductClass).ToList());
            }
            if (!string.IsNullOrWhiteSpace(arg.Symbol) && ContractDict.ContainsKey(arg.Symbol))
            {
                var contract = ContractDict[arg.Symbol];
                return new ResultInfo<List<ContractInfo>>(0, "OK", new List<ContractInfo> { contract });
            }
            // Everything else goes to the server through the throttle, including any
            // exchange-filtered request.
            return WaitForReqQry<GetContractArg, ResultInfo<List<ContractInfo>>>(ReqInstrumentInfo, arg);
        }

        /// <summary>
        /// Queries instruments filtered by exchange and symbol, filters the result by product
        /// class, and adds any new symbols to ContractDict.
        /// </summary>
        private ResultInfo<List<ContractInfo>> ReqInstrumentInfo(GetContractArg arg)
        {
            if (trader == null)
            {
                return new ResultInfo<List<ContractInfo>>(1, "连接已断开或未初始化，请重新登录", null);
            }

            var data = new InstrumentRequestData();
            if (arg.Exchange != Exchange.NONE)
            {
                data.ExchangeID = arg.Exchange.ToString();
            }
            if (!string.IsNullOrEmpty(arg.Symbol))
            {
                data.InstrumentID = arg.Symbol;
            }
            int iRequestId = Interlocked.Increment(ref requestID);

            int iResult = trader.ReqQryInstrument(data, iRequestId);

            if (iResult != 0)
            {
                return ReqError<List<ContractInfo>>(iResult, "查询合约信息失败");
            }

            //超时时间增加到20s-windows长时间不操作会导致查询合约信息失败
            var result = waitFor.WaitFor<List<ContractInfo>>(iRequestId.ToString(), 20000, "ReqInstrumentInfo");
            if (result.IsError || result.Data == null)
            {
                return result;
            }

            // The product class filter runs locally, because the request carries only exchange and
            // symbol.
            if (arg.ProductClass != Flight.Base.ProductClass.All)
            {
                result.Data = result.Data.FindAll(a => a.ProductClass == arg.ProductClass);
            }

            // Existing entries are kept and only unseen symbols are added, so a contract loaded
            // earlier is not replaced by newer data.
            lock (objLock)
            {
                foreach (var item in result.Data)
                {
                    if (!ContractDict.ContainsKey(item.Symbol))
                    {
                        ContractDict.Add(item.Symbol, item);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Maps each instrument row to ContractInfo and streams it. Any error fails the request as
        /// -1.
        /// </summary>
        private void Trader_OnRspQryInstrument(InstrumentResponseData ResponseData, global::Ctp.Core.ResponseInformation ResponseInfo, int RequestID, bool IsLast)
        {
            if (ResponseInfo != null && ResponseInfo.ErrorID != 0)
            {
                waitFor.AddWhole<List<ContractInfo>>(RequestID.ToString(), -1, ResponseInfo.ErrorMsg, null);
                return;
            }
            if (ResponseData != null)
            {
                ContractInfo contract = new ContractInfo();
                contract.Symbol = ResponseData.InstrumentID;
                contract.ContractName = ResponseData.InstrumentName;
                contract.Exchange = ConvertHelper.GetExchange(ResponseData.ExchangeID);
                contract.Lots = ResponseData.VolumeMultiple;
                contract.PricStep = ResponseData.PriceTick;
                contract.ProductClass = CTPConvert.GetProductClass(ResponseData.ProductClass);
                contract.LongMarginRatio = ResponseData.LongMarginRatio;
                contract.ShortMarginRatio = ResponseData.ShortMarginRatio;
                // Dates are stored as integers from their yyyyMMdd text through ToInt.
                contract.CreateDate = ResponseData.CreateDate.ToInt();
                contract.OpenDate = ResponseData.OpenDate.ToInt();
                contract.ExpireDate = ResponseData.ExpireDate.ToInt();
                contract.StartDelivDate = ResponseData.StartDelivDate.ToInt();
                contract.EndDelivDate = ResponseData.EndDelivDate.ToInt();
                contract.MaxLimitOrderVolume = ResponseData.MaxLimitOrderVolume;
                contract.MinLimitOrderVolume = ResponseData.MinLimitOrderVolume;
                waitFor.StepAdd(RequestID.ToString(), contract);
            }
            if (IsLast)
            {
                waitFor.ComplateStepAdd<ContractInfo>(RequestID.ToString(), 0, "OK");
            }
        }

        public ResultInfo<List<OrderInfo>> GetOrderInfo()
        {
            // Retries once on 90 or -3, then reduces errors to -1.
            var result = WaitForReqQry<ResultInfo<List<OrderInfo>>>(ReqOrderInfo);
            if (result.ErrorNo == 90 || result.ErrorNo == -3)
            {
                result = WaitForReqQry<ResultInfo<List<OrderInfo>>>(ReqOrderInfo);
            }
            result.ErrorNo = result.ErrorNo == 0 ? 0 : -1;
            return result;
        }

        /// <summary>
        /// Streams every order of the account for today with a 5 s wait.
        /// </summary>
        private ResultInfo<List<OrderInfo>> ReqOrderInfo()
        {
            if (trader == null || isStoped)
            {
                return new ResultInfo<List<OrderInfo>>(1, "连接已断开或未初始化，请重新登录", null);
            }

            QryOrderRequestData data = new QryOrderRequestData();
            data.BrokerID = AdapterCfg.BrokerID;
            data.InvestorID = AdapterCfg.BrokerAccount;

            int iRequestId = Interlocked.Increment(ref requestID);
            int iResult = trader.ReqQryOrder(data, iRequestId);

            if (iResult != 0)
            {
                return ReqError<List<OrderInfo>>(iResult, "查询委托失败");
            }

            return waitFor.WaitFor<List<OrderInfo>>(iRequestId.ToString(), 5 * 1000, "ReqOrderInfo");
        }

        private void Trader_OnRspQryOrder(Trader.RspQryOrderEventArgs e)
        {
            if (e.ResponseInfo != null && e.ResponseInfo.ErrorID != 0)
            {
                waitFor.AddWhole<List<OrderInfo>>(e.RequestID.ToString(), e.ResponseInfo.ErrorID, e.ResponseInfo.ErrorMsg, null);
                return;
            }
            RtnOrderResponseData orderField = e.QryOrderResData;
            if (orderField != null)
            {
                OrderInfo order = CTPConvert.GetOrderInfo(orderField);
                // Orders from any session this adapter has logged in with are Local. All others,
                // for example from another terminal, are Outside.
                order.OrderSource = _historySessions.Contains(orderField.SessionID) ? OrderSource.Local : OrderSource.Outside;
                waitFor.StepAdd(e.RequestID.ToString(), order);
            }
            if (e.IsLast)
            {
                waitFor.ComplateStepAdd<OrderInfo>(e.RequestID.ToString(), 0, "OK");
            }
        }

        public ResultInfo<List<TransactionInfo>> GetTransactionInfo()
        {
            // Throttled fill query with no retry. Fees and close profit follow later through
            // Notify.
            return WaitForReqQry<ResultInfo<List<TransactionInfo>>>(ReqTradeInfo);
        }

        /// <summary>
        /// Queries today's fills and, when there are any, hands them to FillTradeInfos, which
        /// starts the background fee and profit work.
        /// </summary>
        private ResultInfo<List<TransactionInfo>> ReqTradeInfo()
        {
            if (trader == null || isStoped)
            {
                return new ResultInfo<List<TransactionInfo>>(1, "连接已断开或未初始化，请重新登录", null);
            }

            TradeRequestData data = new TradeRequestData();
            data.BrokerID = AdapterCfg.BrokerID;
            data.InvestorID = AdapterCfg.BrokerAccount;

            int iRequestId = Interlocked.Increment(ref requestID);
            int iResult = trader.ReqQryTrade(data, iRequestId);

            if (iResult != 0)
            {
                return ReqError<List<TransactionInfo>>(iResult, "查询成交失败");
            }

            var resInfo = waitFor.WaitFor<List<TransactionInfo>>(iRequestId.ToString(), 5 * 1000, "ReqTradeInfo");
            if (resInfo.IsError || resInfo.Data == null || resInfo.Data.Count == 0)
            {
                return resInfo;
            }
            FillTradeInfos(resInfo.Data);
            return resInfo;
        }

        /// <summary>
        /// 获取持仓明细
        /// </summary>
        /// <returns></returns>
        private bool GetPositionDetail()
        {
            // Retries once on 90 or -3 before giving up.
            var resInfo = WaitForReqQry<ResultInfo<List<InvestorPositionDetailResponseData>>>(ReqPositionInfoDetail);
            if (resInfo.ErrorNo == 90 || resInfo.ErrorNo == -3)
            {
                resInfo = WaitForReqQry<ResultInfo<List<InvestorPositionDetailResponseData>>>(ReqPositionInfoDetail);
            }

            // On failure the previous list is kept and false is returned.
            if (resInfo.IsError)
            {
                LogError("Req PositionDetail Error:" + resInfo.ErrorMsg);
                return false;
            }
            //重置LocalAvaible
            List<InvestorPositionDetailResponseData> datas = resInfo.Data ?? new List<InvestorPositionDetailResponseData>();
            // The list is replaced by the server's view, sorted by open date and then TradeID, so
            // the oldest holdings are matched first. Rows added locally since the last fetch are
            // dropped in favour of the server's.
            _investorPositionDetailsTimeFirst = datas.OrderBy(x => x.OpenDate).ThenBy(x => x.TradeID).ToList();
            return true;
        }

        /// <summary>
        /// Copies Fee and CloseProfit from fills already known by ExecutionID and stores the new
        /// ones, then recomputes the whole batch in the background.
        /// </summary>
        private void FillTradeInfos(List<TransactionInfo> data)
        {
            foreach (var item in data)
            {
                lock (tradeLock)
                {
                    var found = _tradeInfos.Find(x => x.ExecutionID == item.ExecutionID);
                    if (found != null)
                    {
                        item.Fee = found.Fee;
                        item.CloseProfit = found.CloseProfit;
                        continue;
                    }
                }
                AddTradeInfos(item);
            }
            // All fills are passed on, known ones included, so every fill is recomputed and pushed
            // again.
            GetFeeAndCloseProfit(data);
        }
        /// <summary>
        /// In a pool task: when any fill closes a position, it refreshes the details, computes
        /// close profit and close-today volumes, and pushes the batch. It then computes each fee
        /// and pushes the fills one by one.
        /// </summary>
        private void GetFeeAndCloseProfit(List<TransactionInfo> tradeInfos)
        {
            Task.Run(() =>
            {
                Dictionary<string, int> dicVol = new Dictionary<string, int>();
                //有平仓
                var closeArray = tradeInfos.FindIndex(x => x.Offset != Offset.Open);
                if (closeArray >= 0)
                {
                    GetPositionDetail();
                    dicVol = CalCloseProfit(tradeInfos); //计算平仓盈亏和平今平仓
                    //推送平仓盈亏,异步不控制Err
                    var result = new TradeMsg()
                    {
                        MsgType = TradeMsgType.TransactionInfo,
                        Data = tradeInfos,
                        MsgID = requestID,
                        IsLast = false
                    };
                    // This push carries close profit without fees and is marked not last. The
                    // per-fill pushes from CalFee follow it.
                    Notify?.Invoke(result);
                }
                CalFee(tradeInfos, dicVol);
            });
        }

        /// <summary>
        /// Replaces the fill with the same ExecutionID, or appends it, so _tradeInfos stays unique
        /// by ExecutionID.
        /// </summary>
        private void AddTradeInfos(TransactionInfo trade)
        {
            lock (tradeLock)
            {
                int index = _tradeInfos.FindIndex(delegate (TransactionInfo x) { return x.ExecutionID == trade.ExecutionID; });
                if (index >= 0)
                {
                    _tradeInfos[index] = trade;
                    return;
                }
                _tradeInfos.Add(trade);
            }
        }

        private Dictionary<string, int> CalCloseProfit(List<TransactionInfo> data)
        {
            //本方法不应该做任何处理所以采用全是深克隆
            List<InvestorPositionDetailResponseData> temp = CTPConvert.Clone(_investorPositionDetailsTimeFirst);
            // A second copy is used for close-today volumes, so that calculation starts from the
            // same rows that the profit calculation consumes.
            List<InvestorPositionDetailResponseData> tempVol = CTPConvert.Clone(temp);
            // Fills are replayed in time order, then by ID, so older holdings are consumed first.
            List<TransactionInfo> sortinfos = data.OrderByTimeThenID();
            var dicVol = new Dictionary<string, int>();
            foreach (var item in sortinfos)
            {
                //平开仓
                if (item.Offset != Offset.Open)
                {
                    BeginCalCloseProfit(temp, item);
                    int vol = CalFeeCloseToday(tempVol, item);
                    // The close-today volume is keyed by ExecutionID plus OrderID, so CalFee can
                    // find it per fill.
                    dicVol.Add(item.ExecutionID + item.OrderID, vol);
                }
            }
            return dicVol;
        }

        /// <summary>
        /// Picks the holdings that a closing fill consumes, and the volume field to draw from, then
        /// hands them to CalCloseProfit.
        /// </summary>
        private void BeginCalCloseProfit(List<InvestorPositionDetailResponseData> tempPositionsTimeFirst, TransactionInfo item, bool isLocal = false)
        {
            Predicate<InvestorPositionDetailResponseData> predicateVolume = (r => r.Volume > 0);
            string normalVolumePropertyName = null;
            // Live fills draw from Volume, or TimeFirstVolume on DCE and GFEX. Queried fills draw
            // from CloseVolume, or TimeFirstCloseVolume on those two exchanges.
            if (isLocal)
            {
                normalVolumePropertyName = VOLUME;
                predicateVolume = (r => r.Volume > 0); //大商所、广期所仓位记录方式不一致
                if (item.Exchange == Exchange.DCE || item.Exchange == Exchange.GFEX)
                {
                    normalVolumePropertyName = TIMEFIRSTVOLUME;
                    predicateVolume = (r => r.TimeFirstVolume > 0);
                }
            }
            else
            {
                normalVolumePropertyName = CLOSEVOLUME;
                predicateVolume = (r => r.CloseVolume > 0);
                if (item.Exchange == Exchange.DCE || item.Exchange == Exchange.GFEX)
                {
                    normalVolumePropertyName = TIMEFIRSTCLOSEVOLUME;
                    predicateVolume = (r => r.TimeFirstCloseVolume > 0);
                }
            }

            string tradeDate = item.ExecutionTime.ToString("yyyyMMdd");
            // A sell closes buy holdings and a buy closes sell holdings, so the opposite side is
            // selected.
            var orderSide = item.OrderSide == OrderSide.Buy ? OrderSide.Sell : OrderSide.Buy;
            var posList = tempPositionsTimeFirst.FindAll(x => x.InstrumentID == item.Symbol
                && CTPConvert.GetOrderSide((EnumDirectionType)x.Direction) == orderSide);
            // For CZCE the holdings are re-sorted by TradeType first, then open date and TradeID,
            // before filtering.
            if (item.Exchange == Exchange.CZCE)
            {
                posList = tempPositionsTimeFirst.OrderBy(x => x.TradeType).ThenBy(x => x.OpenDate).ThenBy(x => x.TradeID).ToList()
                .FindAll(x => x.InstrumentID == item.Symbol && CTPConvert.GetOrderSide((EnumDirectionType)x.Direction) == orderSide);
            }
            // Holdings with nothing left in the chosen field are dropped.
            posList = posList.FindAll(predicateVolume);
            //上期所、能源中心区别对待-平昨仓/平今仓
            if (item.Exchange == Exchange.SHFE || item.Exchange == Exchange.INE)
            {
                // On SHFE and INE, Close consumes only holdings opened before the fill's day, and
                // CloseToday only those opened on that day.
                if (item.Offset == Offset.Close)
                {
                    posList = posList.FindAll(x => x.OpenDate != tradeDate);
                }
                if (item.Offset == Offset.CloseToday)
                {
                    posList = posList.FindAll(x => x.OpenDate == tradeDate);
                }
            }
            CalCloseProfit(posList, item, predicateVolume, normalVolumePropertyName, isLocal);
        }

        /// <summary>
        /// Walks the holdings in order, taking from each until the fill's volume is used up or none
        /// remain, and sums the profit into item.CloseProfit.
        /// </summary>
        private void CalCloseProfit(List<InvestorPositionDetailResponseData> posList,
            TransactionInfo item, Predicate<InvestorPositionDetailResponseData> predicateVolume, string normalVolumePropertyName, bool isLocal)
        {
            if (posList == null || !posList.Any())
            {
                return;
            }
            // Resolves the chosen volume member once. Its name must be a public field, because
            // Type.GetField ignores properties.
            FieldInfo normalVolumeInfo = typeof(InvestorPositionDetailResponseData).GetField(normalVolumePropertyName);

            // Without a cached contract there is no size to multiply by, so CloseProfit is left
            // untouched.
            if (!ContractDict.TryGetValue(item.Symbol, out ContractInfo contractInfo))
            {
                return;
            }
            int tradeVolume = item.Volume;
            item.CloseProfit = 0;
            // Selling 3 at 105 against longs of 2 at 100 and 5 at 102, with Lots 10: (5×2×10) +
            // (3×1×10) = 130, leaving 4 on the second holding.
            do
            {
                InvestorPositionDetailResponseData pos = posList.Find(predicateVolume);
                if (pos == null)
                {
                    break;
                }
                int closeVolume = Math.Min((int)normalVolumeInfo.GetValue(pos), tradeVolume);
                double profit = (item.Price - pos.OpenPrice) * closeVolume * contractInfo.Lots;
                // Closing a long by selling earns price minus open price. Closing a short by
                // buying earns the negation.
                item.CloseProfit += ((item.OrderSide == OrderSide.Sell ? 1 : -1) * profit);

                //本地平仓数
                if (isLocal)
                {
                    // Live fills also add the consumed amount to CloseVolume, so later fills see
                    // it as closed.
                    normalVolumeInfo.SetValue(pos, (int)normalVolumeInfo.GetValue(pos) - closeVolume);
                    pos.CloseVolume += closeVolume;
                }
                else
                {
                    normalVolumeInfo.SetValue(pos, (int)normalVolumeInfo.GetValue(pos) - closeVolume);
                }
                tradeVolume -= closeVolume;
            } while (tradeVolume > 0);
        }

        /// <summary>
        /// Returns how much of a closing fill counts as closing today's positions. Open gives 0,
        /// CloseToday gives all of it, and SHFE or INE Close gives 0. Otherwise today's holdings
        /// with TradeID up to the fill's ID are consumed.
        /// </summary>
        private int CalFeeCloseToday(List<InvestorPositionDetailResponseData> tempPositions, TransactionInfo item)
        {
            if (item.Offset == Offset.Open)
            {
                return 0;
            }
            if (item.Offset == Offset.CloseToday)
            {
                return item.Volume;
            }

            if (item.Exchange == Exchange.SHFE || item.Exchange == Exchange.INE)
            {
                return 0;
            }

            string tradeDate = item.ExecutionTime.ToString("yyyyMMdd");
            var orderSide = item.OrderSide == OrderSide.Buy ? OrderSide.Sell : OrderSide.Buy;
            var posList = tempPositions.FindAll(x => x.InstrumentID == item.Symbol && CTPConvert.GetOrderSide((EnumDirectionType)x.Direction) == orderSide);
            // Only holdings opened on the fill's day whose TradeID is numerically no greater than
            // the fill's ExecutionID count, so positions opened after the close are not counted.
            posList = posList.FindAll(x => x.OpenDate == tradeDate && x.TradeID.ToLong() <= item.ExecutionID.ToLong());
            if (posList == null || posList.Count == 0)
            {
                return 0;
            }
            int todayClose = 0;//平今178号文
            int tradeVolume = item.Volume;
            // Already-closed volume is used before open volume. A fill of 5 against CloseVolume 2
            // and Volume 1 takes 3, sets both to 0, counts 3 and moves on with 2 remaining.
            do
            {
                InvestorPositionDetailResponseData pos = posList.Find(x => x.CloseVolume > 0 || x.Volume > 0);
                if (pos == null)
                {
                    break;
                }
                int closeVolume = Math.Min(pos.CloseVolume + pos.Volume, tradeVolume);
                int limitClose = Math.Min(closeVolume, pos.CloseVolume);
                pos.CloseVolume -= limitClose;
                pos.Volume -= closeVolume - limitClose;
                tradeVolume -= closeVolume;
                todayClose += closeVolume;
            } while (tradeVolume > 0);
            return todayClose;
        }

        private void CalFee(List<TransactionInfo> tradeInfos, Dictionary<string, int> dicVol)
        {
            // The counter is read once, so every message of this batch shares one MsgID even while
            // other requests advance it.
            int reqId = requestID;
            foreach (var item in tradeInfos)
            {
                //异步不控制Err
                dicVol.TryGetValue(item.ExecutionID + item.OrderID, out int todayVol);
                // Fills with no close-today entry, including openings, get todayVol 0.
                CalFee(item, todayVol);
                AddTradeInfos(item);
                var dataEx = new List<TransactionInfo> { item };
                var result = new TradeMsg()
                {
                    MsgType = TradeMsgType.TransactionInfo,
                    Data = dataEx,
                    MsgID = reqId,
                    IsLast = item == tradeInfos.Last()
                };
                Notify?.Invoke(result);
            }
        }

        /// <summary>
        /// Fills Fee from the commission rates. A closing fill splits its volume into close-today
        /// and ordinary close. Returns false when no rate is found, leaving Fee as it was.
        /// </summary>
        private bool CalFee(TransactionInfo data, int todayVol)
        {
            // Removes "TAS" from the symbol, so a TAS contract uses the rates and contract size of
            // its base symbol.
            string symbol = data.Symbol.Replace("TAS", "");
            if (!GetCommisionRate(symbol, out ContractCommision commision))
            {
                return false;
            }

            if (data.Offset != Offset.Open)
            {
                // With volume 5 and todayVol 3, 2 lots use close rates and 3 lots use close-today
                // rates.
                data.Fee = CalCommision(symbol, commision, data.Price, data.Volume - todayVol, Offset.Close);
                data.Fee += CalCommision(symbol, commision, data.Price, todayVol, Offset.CloseToday);
            }
            else
            {
                data.Fee = CalCommision(symbol, commision, data.Price, data.Volume, Offset.Open);
            }
            return true;
        }

        /// <summary>
        /// Gets the first commission record for the symbol, from the option or futures source,
        /// which may mean a blocking throttled query.
        /// </summary>
        private bool GetCommisionRate(string symbol, out ContractCommision commision)
        {
            commision = null;
            symbol = symbol.Replace("TAS", "");

            var arg = new GetContractCommisionArg { Symbol = symbol };
            ResultInfo<List<ContractCommision>> result;
            result = ConvertHelper.IsOptionSymbol(symbol) ? GetOptionCommRate(arg) : GetContractCommision(arg);

            if (result.ErrorNo == 0 && result.Data != null && result.Data.Count > 0)
            {
                commision = result.Data.First();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Computes an opening fee from cached rates only, so a live opening fill can be priced
        /// without a query.
        /// </summary>
        private bool GetCacheFee(TransactionInfo trade, out double fee)
        {
            fee = 0;
            string symbol = trade.Symbol.Replace("TAS", "");
            var arg = new GetContractCommisionArg { Symbol = symbol };
            var commis = GetCacheCommision(arg);
            if (commis == null || commis.Count == 0)
            {
                return false;
            }
            fee = CalCommision(symbol, commis.First(), trade.Price, trade.Volume, Offset.Open);
            return true;
        }

        /// <summary>
        /// Maps each fill row to TransactionInfo and streams it. Any error fails the request as -1.
        /// </summary>
        private void Trader_OnRspQryTrade(TradeResponseData ResponseData, global::Ctp.Core.ResponseInformation ResponseInfo, int RequestID, bool IsLast)
        {
            if (ResponseInfo != null && ResponseInfo.ErrorID != 0)
            {
                waitFor.AddWhole<List<TransactionInfo>>(RequestID.ToString(), -1, ResponseInfo.ErrorMsg, null);
                return;
            }
            if (ResponseData != null)
            {
                TransactionInfo trade = new TransactionInfo();
                trade.ExecutionID = ResponseData.TradeID;
                // OrderID is "OrderSysID-ExchangeID", the form that CancelOrder splits at "-".
                trade.OrderID = ResponseData.OrderSysID + "-" + ResponseData.ExchangeID;
                trade.Exchange = ConvertHelper.GetExchange(ResponseData.ExchangeID);
                trade.Symbol = ResponseData.InstrumentID;
                trade.Offset = CTPConvert.GetOffset(ResponseData.OffsetFlag);
                trade.OrderSide = CTPConvert.GetOrderSide((EnumDirectionType)ResponseData.Direction);
                trade.Price = ResponseData.Price;
                trade.Volume = ResponseData.Volume;
                trade.ExecutionTime = ConvertHelper.ConvertDateTime(ResponseData.TradingDay, ResponseData.TradeTime);
                trade.ConfirmID = ResponseData.TradeID;
                trade.HedgeFlag = CTPConvert.GetHedgeFlag(ResponseData.HedgeFlag);
                waitFor.StepAdd(RequestID.ToString(), trade);
            }
            if (IsLast)
            {
                waitFor.ComplateStepAdd<TransactionInfo>(RequestID.ToString(), 0, "OK");
            }
        }

        /// <summary>
        /// Sends an order and waits up to 900 ms. It returns the exchange order ID from the
        /// acknowledgement, an error, or a locally built ID when nothing arrives in time.
        /// </summary>
        public ResultInfo<string> SendOrder(SendOrderArg arg)
        {
            if (trader == null)
            {
                return new ResultInfo<string>(1, "连接已断开或未初始化，请重新登录", null);
            }

            var requestId = Interlocked.Increment(ref requestID);
            OrderInsertRequestData data = new OrderInsertRequestData
            {
                BrokerID = AdapterCfg.BrokerID,
                InvestorID = AdapterCfg.BrokerAccount,
                ExchangeID = arg.Exchange.ToString(),
                InstrumentID = arg.Symbol,
                VolumeTotalOriginal = arg.Quantity,
                TimeCondition = (sbyte)EnumTimeConditionType.GFD,
                VolumeCondition = (sbyte)EnumVolumeConditionType.AV,
                Direction = arg.OrderSide == OrderSide.Buy ? (sbyte)EnumDirectionType.Buy : (sbyte)EnumDirectionType.Sell,
                CombOffsetFlag = (sbyte)arg.Offset.ToOffset(),
                CombHedgeFlag = (sbyte)arg.HedgeFlag.ToHedgeFlag(),
                MinVolume = 1,
                ContingentCondition = (sbyte)EnumContingentConditionType.Immediately,
                ForceCloseReason = (sbyte)EnumForceCloseReasonType.NotForceClose,
                IsAutoSuspend = 0,
                RequestID = requestId
            };

            // Symbols ending in "TAS" go as limit orders at price 0.
            if (arg.Symbol.EndsWith("TAS"))
            {
                data.OrderPriceType = (sbyte)EnumOrderPriceTypeType.LimitPrice;
                data.LimitPrice = 0;
            }
            else if (arg.OrderType == OrderType.MKT)
            {
                data.OrderPriceType = (sbyte)EnumOrderPriceTypeType.AnyPrice;
                data.LimitPrice = 0;
            }
            else
            {
                data.OrderPriceType = (sbyte)EnumOrderPriceTypeType.LimitPrice;
                data.LimitPrice = arg.Price;
            }
            //FAK is equivalent to IOC(立即完成余单撤销)
            //FOK is IOC with CV(立即完成全部否则撤单)
            if (arg.OrderCommand == OrderCommand.FAK || arg.OrderCommand == OrderCommand.FOK)
            {
                data.TimeCondition = (sbyte)EnumTimeConditionType.IOC;
                if (arg.OrderCommand == OrderCommand.FOK)
                {
                    data.VolumeCondition = (sbyte)EnumVolumeConditionType.CV;
                }
            }
            // Holding orderLock across the increment and the send keeps the refs in send order.
            lock (orderLock)
            {
                data.OrderRef = (++orderRef).ToString();
                int result = trader.ReqOrderInsert(data, requestId);
                if (result != 0)
                {
                    return ReqError<string>(result, "调用下单接口失败");
                }
            }
            // Recorded only after a successful send, keyed by request ID, for Trader_OnRtnOrder to
            // attach.
            if (!string.IsNullOrEmpty(arg.ParentOrderID))
            {
                _parentOrderDict.Add(data.RequestID.ToString(), arg.ParentOrderID);
            }
            // Completed by the insert response, by the error push, or by an order push from this
            // session.
            var res = waitFor.WaitFor<string>(requestId.ToString(), 900, "SendOrder");
            if (res.ErrorNo == -2)
            {
                // No answer in time yields an ID of the form front|session|ref|symbol, such as
                // "1|12345|8|X", which CancelOrder also accepts.
                string orderNo = string.Format("{0}|{1}|{2}|{3}", frontID, sessionID, data.OrderRef, arg.Symbol);
                return new ResultInfo<string>(0, "OK", orderNo);
            }
            return res;
        }

        private void Trader_OnRspOrderInsert(Trader.OrderInsertResEventArgs e)
        {
            if (e.ResponseInfo != null && e.ResponseInfo.ErrorID != 0)
            {
                // Error 42 starts a settlement confirmation in the background. The order itself
                // still fails.
                if (e.ResponseInfo.ErrorID == 42)
                {
                    Task.Run<ResultInfo>(() => { return SettlementInfoConfirm(); });
                }
                waitFor.AddWhole<string>(e.RequestID.ToString(), -1, e.ResponseInfo.ErrorMsg, null);
            }
            else
            {
                // Success posts OK with no order ID.
                waitFor.AddWhole<string>(e.RequestID.ToString(), 0, "OK", null);
            }
        }

        private void Trader_OnErrRtnOrderInsert(Trader.ErrRtnOrderInsertResEventArgs e)
        {
            // With no OnOrderChanged subscriber it returns before posting anything, so the
            // sender's wait then ends only through another callback or its timeout.
            if (OnOrderChanged == null)
            {
                return;
            }
            OrderInfo order = new OrderInfo();
            order.Exchange = ConvertHelper.GetExchange(e.OrderInsertResData.ExchangeID);
            order.Symbol = e.OrderInsertResData.InstrumentID;
            order.Price = e.OrderInsertResData.LimitPrice;
            order.Quantity = e.OrderInsertResData.VolumeTotalOriginal;
            order.Filled = 0;
            order.Offset = CTPConvert.GetOffset(e.OrderInsertResData.CombOffsetFlag);
            order.OrderID = string.Empty;
            order.OrderSide = CTPConvert.GetOrderSide((EnumDirectionType)e.OrderInsertResData.Direction);
            order.OrderType = CTPConvert.GetOrderType((EnumOrderPriceTypeType)e.OrderInsertResData.OrderPriceType);
            order.Status = OrderStatus.Rejected;
            order.Note = e.ResponseInfo.ErrorMsg;
            order.SessionID = sessionID.ToString();
            order.FrontID = frontID;
            order.OrderRef = e.OrderInsertResData.OrderRef;
            order.HedgeFlag = CTPConvert.GetHedgeFlag(e.OrderInsertResData.CombHedgeFlag);

            // Fails the waiting SendOrder with the server's message, keyed by the request ID
            // echoed in the insert data.
            waitFor.AddWhole<string>(e.OrderInsertResData.RequestID.ToString(), -1, order.Note, null);
            OnOrderChanged(order);
        }

        /// <summary>
        /// Cancels by exchange ID or by the local front|session|ref|symbol ID, and waits up to 500
        /// ms for the response.
        /// </summary>
        public ResultInfo CancelOrder(CancelOrderArg arg)
        {
            if (trader == null)
            {
                return new ResultInfo<int>(1, "连接已断开或未初始化，请重新登录", 0);
            }
            if (arg == null || string.IsNullOrEmpty(arg.OrderID))
            {
                return new ResultInfo(-1, "撤单失败：该状态不允许撤单");
            }
            OrderActionRequestData data = new OrderActionRequestData();
            data.ActionFlag = (sbyte)EnumActionFlagType.Delete;
            data.BrokerID = AdapterCfg.BrokerID;
            data.InvestorID = AdapterCfg.BrokerAccount;
            // "OrderSysID-ExchangeID" splits into exactly two parts and cancels by exchange order
            // ID.
            string[] strOrder = arg.OrderID.Split('-');
            //CTP-OrderID = 报单编号-交易所
            if (strOrder.Length == 2)
            {
                data.OrderSysID = strOrder[0];
                data.ExchangeID = strOrder[1];
            }
            else
            {
                //使用FrontID,SessionID,OrderRef组成的原始ordID
                strOrder = arg.OrderID.Split('|');
                // Otherwise it must be the four-part local form. Its front and session are parsed
                // with Convert.ToInt32.
                if (strOrder.Length != 4)
                {
                    return new ResultInfo(-1, "撤单委托编号错误");
                }
                data.FrontID = Convert.ToInt32(strOrder[0]);
                data.SessionID = Convert.ToInt32(strOrder[1]);
                data.OrderRef = strOrder[2];
                data.InstrumentID = strOrder[3];
            }
            int requestId = Interlocked.Increment(ref requestID);
            data.RequestID = requestId;
            int iResult = trader.ReqOrderAction(data, requestId);

            if (iResult != 0)
            {
                return ReqError(iResult, "调用撤单接口失败");
            }

            return waitFor.WaitFor<object>(requestId.ToString(), 500, "CancelOrder", true);
        }

        /// <summary>
        /// The cancel response completes the cancel wait with OK or -1.
        /// </summary>
        private void Trader_OnRspOrderAction(OrderActionResponseData ResponseData, global::Ctp.Core.ResponseInformation ResponseInfo, int RequestID, bool IsLast)
        {
            ResponeWithNoData(ResponseInfo, RequestID);
        }

        /// <summary>
        /// An asynchronous cancel rejection fails the cancel wait by the request ID carried in the
        /// action.
        /// </summary>
        private void Trader_OnErrRtnOrderAction(OrderActionField Data, global::Ctp.Core.ResponseInformation ResponseInfo)
        {
            if (Data != null && ResponseInfo != null)
            {
                ResponeWithNoData(ResponseInfo, Data.RequestID);
            }
        }

        /// <summary>
        /// Converts an order push, marks its source, uses it to finish a waiting SendOrder from
        /// this session, and raises OnOrderChanged for every push.
        /// </summary>
        private void Trader_OnRtnOrder(Trader.RspOnRtnOrderEventArgs e)
        {
            RtnOrderResponseData rtnOrder = e.RtnOrderResData;
            if (rtnOrder == null)
            {
                return;
            }

            var order = CTPConvert.GetOrderInfo(rtnOrder);
            order.OrderSource = _historySessions.Contains(rtnOrder.SessionID) ? OrderSource.Local : OrderSource.Outside;

            //如果是本次登录的号单-则表示下单成功(下期所则无OP-NoTrade-AV的推送)
            if (rtnOrder.FrontID == frontID && rtnOrder.SessionID == sessionID)
            {
                // An inserted order that already has an exchange ID, or one that is fully filled,
                // completes the send with that ID.
                if ((order.Status == OrderStatus.Inserted && !string.IsNullOrEmpty(order.OrderID)) || order.Status == OrderStatus.AllDealed)
                {
                    waitFor.AddWhole<string>(rtnOrder.RequestID.ToString(), 0, "OK", order.OrderID);
                    // The parent ID is attached only to the acknowledging push.
                    if (_parentOrderDict.TryGetValue(rtnOrder.RequestID.ToString(), out string parentOrderId))
                    {
                        order.ParentOrderID = parentOrderId;
                    }
                }
            }

            if (AdapterCfg.IsInnerUser)
            {
                LogInfo(string.Format("CTP OnRtnOrder: {0} {1} {2} {3} {4} {5} {6},{7}", order.OrderID, order.Symbol, order.OrderSide, order.Offset, order.Price, order.Quantity, order.Status, order.SessionID));
            }
            OnOrderChanged?.Invoke(order);
        }

        /// <summary>
        /// Builds the fill and computes close profit and close-today volume before raising
        /// OnTransactionChanged. With no subscriber nothing is done, not even the local position
        /// update.
        /// </summary>
        private void Trader_OnRtnTrade(Trader.RspOnRtnTradeEventArgs e)
        {
            RtnTradeResponseData trade = e.RtnTradeResData;
            if (trade != null && OnTransactionChanged != null)
            {
                TransactionInfo transaction = new TransactionInfo();
                transaction.ExecutionID = trade.TradeID;
                transaction.OrderID = trade.OrderSysID + "-" + trade.ExchangeID;
                transaction.Exchange = ConvertHelper.GetExchange(trade.ExchangeID);
                transaction.Symbol = trade.InstrumentID;
                transaction.Volume = trade.Volume;
                transaction.Price = trade.Price;
                transaction.ExecutionTime = ConvertHelper.ConvertDateTime(trade.TradingDay, trade.TradeTime);
                transaction.OrderSide = CTPConvert.GetOrderSide((EnumDirectionType)trade.Direction);
                transaction.Offset = CTPConvert.GetOffset(trade.OffsetFlag);
                transaction.ConfirmID = trade.TradeID;
                transaction.HedgeFlag = CTPConvert.GetHedgeFlag(trade.HedgeFlag);
                FilTradeInfo(transaction, trade);
                OnTransactionChanged(transaction);
            }
        }

        /// <summary>
        /// For live fills: an opening adds a local holding and uses a cached fee when it can. A
        /// close consumes local holdings for profit and computes close-today volume; the fee and
        /// push then follow in a pool task.
        /// </summary>
        private void FilTradeInfo(TransactionInfo trade, RtnTradeResponseData data)
        {
            int todayClose = 0;

            if (trade.Offset == Offset.Open)//添加新开仓
            {
                UpdatePositionDetailLocal(data);
                // An opening with cached rates is stored with its fee and returns here without any
                // push. Without cached rates it falls through to the background fee path.
                if (GetCacheFee(trade, out double fee))
                {
                    trade.Fee = fee;
                    AddTradeInfos(trade);
                    return;
                }
            }
            else //有平仓
            {
                // Without loaded details nothing can be matched, so a close at this point gets no
                // profit, no fee and no push.
                if (_investorPositionDetailsTimeFirst == null)
                {
                    return;
                }
                // Here the live list itself is consumed, not a copy, so later fills see these
                // holdings as closed.
                BeginCalCloseProfit(_investorPositionDetailsTimeFirst, trade, isLocal: true); //计算平仓盈亏和平今平仓
                // The copy is consumed by every stored fill first, so this fill's close-today
                // volume only counts what earlier closes left.
                List<InvestorPositionDetailResponseData> cloneTempList = CTPConvert.Clone(_investorPositionDetailsTimeFirst);

                //计算今平量:处理分单的
                lock (tradeLock)
                {
                    foreach (var item in _tradeInfos.OrderByTimeThenID())
                    {
                        CalFeeCloseToday(cloneTempList, item);
                    }
                }
                // This fill is not in _tradeInfos yet, so it is applied last.
                todayClose = CalFeeCloseToday(cloneTempList, trade);
            }
            //异步计算手续费并推送结果
            Task.Run(() => { PushTradeInfo(trade, todayClose); });
        }

        /// <summary>
        /// Computes the fee, stores the fill, and pushes it as a one-item list marked last. If no
        /// commission rate is found nothing is stored or pushed.
        /// </summary>
        private void PushTradeInfo(TransactionInfo trade, int todayClose)
        {
            if (!CalFee(trade, todayClose))
            {
                return;
            }
            AddTradeInfos(trade);
            var data = new List<TransactionInfo> { trade };
            var result = new TradeMsg()
            {
                MsgType = TradeMsgType.TransactionInfo,
                Data = data,
                MsgID = requestID,
                IsLast = true
            };
            Notify?.Invoke(result);
        }

        /// <summary>
        /// Only openings add holdings. If the list was never loaded, a full fetch is started
        /// instead and this fill is not added.
        /// </summary>
        private void UpdatePositionDetailLocal(RtnTradeResponseData rtnTrade)
        {
            //本地只添加开仓的持仓明细
            if (rtnTrade.OffsetFlag != (sbyte)EnumOffsetFlagType.Open)
            {
                return;
            }
            if (_investorPositionDetailsTimeFirst == null)//第一次打开交易界面未获取持仓明细
            {
                Task.Run(() => { GetPositionDetail(); }); //获取持仓明细
                return;
            }
            AddPositionDetail(rtnTrade);
        }

        /// <summary>
        /// Appends the opened fill as a holding at the end of the list. Both Volume and
        /// TimeFirstVolume are the fill volume and CloseVolume starts at 0, so every exchange path
        /// can consume it.
        /// </summary>
        private void AddPositionDetail(RtnTradeResponseData rtnTrade)
        {
            InvestorPositionDetailResponseData temp = new InvestorPositionDetailResponseData()
            {
                InvestorID = rtnTrade.InvestorID,
                HedgeFlag = rtnTrade.HedgeFlag,
                Direction = rtnTrade.Direction,
                OpenDate = rtnTrade.TradingDay,
                TradeID = rtnTrade.TradeID,
                Volume = rtnTrade.Volume,
                TimeFirstVolume = rtnTrade.Volume,
                OpenPrice = rtnTrade.Price,
                TradingDay = rtnTrade.TradingDay,
                ExchangeID = rtnTrade.ExchangeID,
                InstrumentID = rtnTrade.InstrumentID,
                CloseVolume = 0,
                TradeType = rtnTrade.TradeType
            };
            _investorPositionDetailsTimeFirst.Add(temp);
        }

        /// <summary>
        /// 获取合约保证金率
        /// </summary>
        public ResultInfo<List<ContractMargin>> GetContractMargin(GetContractMarginArg arg)
        {
            if (arg == null || arg.Symbol == null)
            {
                return new ResultInfo<List<ContractMargin>>(-1, "参数为空", null);
            }
            lock (marginLock)
            {
                // A symbol whose query failed less than 10 s ago fails at once. For example, a
                // failure at 10:00:00 blocks retries until 10:00:10.
                if (marginFailedDict.ContainsKey(arg.Symbol) && DateTime.Now - marginFailedDict[arg.Symbol] < new TimeSpan(0, 0, 10))
                {
                    return new ResultInfo<List<ContractMargin>>(-1, "获取保证金失败", null);
                }
                // An empty symbol returns every cached rate without a query.
                if (string.IsNullOrWhiteSpace(arg.Symbol))
                {
                    return new ResultInfo<List<ContractMargin>>(0, "OK", marginDict.Values.ToList());
                }

                if (marginDict.ContainsKey(arg.Symbol))
                {
                    return new ResultInfo<List<ContractMargin>>(0, "OK", new List<ContractMargin> { marginDict[arg.Symbol] });
                }

                // A cache miss waits for the throttled query under marginLock.
                var result = WaitForReqQry<GetContractMarginArg, ResultInfo<ContractMargin>>(ReqContractMargin, arg);
                if (result.ErrorNo == 0 && result.Data != null)
                {
                    ContractMargin temp = result.Data;
                    if (marginDict.ContainsKey(temp.Symbol))
                    {
                        marginDict[temp.Symbol] = result.Data;
                    }
                    else
                    {
                        marginDict.TryAdd(temp.Symbol, result.Data);
                    }
                    if (marginFailedDict.ContainsKey(arg.Symbol))
                    {
                        marginFailedDict.TryRemove(arg.Symbol, out DateTime _t);
                    }
                    // The cache keeps the server's record, while the caller receives a copy
                    // carrying the symbol it asked for.
                    var data = new ContractMargin()
                    {
                        Symbol = arg.Symbol,
                        Exchange = temp.Exchange,
                        LongMarginRatioByMoney = temp.LongMarginRatioByMoney,
                        LongMarginRatioByVolume = temp.LongMarginRatioByVolume,
                        ShortMarginRatioByMoney = temp.ShortMarginRatioByMoney,
                        ShortMarginRatioByVolume = temp.ShortMarginRatioByVolume
                    };
                    return new ResultInfo<List<ContractMargin>>(0, "OK", new List<ContractMargin> { data });
                }
                // Stamps the failure time, which starts the 10 s cooldown.
                if (marginFailedDict.ContainsKey(arg.Symbol))
                {
                    marginFailedDict[arg.Symbol] = DateTime.Now;
                }
                else
                {
                    marginFailedDict.TryAdd(arg.Symbol, DateTime.Now);
                }
                return new ResultInfo<List<ContractMargin>>(result.ErrorNo, result.ErrorMsg, null);
            }
        }

        /// <summary>
        /// Always asks for speculation rates, with the exchange only when one is given.
        /// </summary>
        private ResultInfo<ContractMargin> ReqContractMargin(GetContractMarginArg arg)
        {
            if (trader == null || isStoped)
            {
                return new ResultInfo<ContractMargin>(1, "连接已断开或未初始化，请重新登录", null);
            }
            InstrumentMarginRateRequestData data = new InstrumentMarginRateRequestData();
            data.BrokerID = AdapterCfg.BrokerID;
            data.InvestorID = AdapterCfg.BrokerAccount;
            data.HedgeFlag = (sbyte)EnumHedgeFlagType.Speculation;
            if (arg.Exchange != Exchange.NONE)
            {
                data.ExchangeID = arg.Exchange.ToString();
            }
            data.InstrumentID = arg.Symbol;
            int iRequestId = Interlocked.Increment(ref requestID);

            int iResult = trader.ReqQryInstrumentMarginRate(data, iRequestId);
            if (iResult != 0)
            {
                return ReqError<ContractMargin>(iResult, "查询保证金率失败");
            }
            return waitFor.WaitFor<ContractMargin>(iRequestId.ToString(), 5 * 1000, "ReqContractMargin");
        }

        /// <summary>
        /// Posts the margin record, or null when none came back.
        /// </summary>
        private void Trader_OnRspQryInstrumentMarginRate(InstrumentMarginRateResponseData ResponseData, global::Ctp.Core.ResponseInformation ResponseInfo, int RequestID, bool IsLast)
        {
            if (ResponseInfo != null && ResponseInfo.ErrorID != 0)
            {
                waitFor.AddWhole<ContractMargin>(RequestID.ToString(), ResponseInfo.ErrorID, ResponseInfo.ErrorMsg, null);
            }
            ContractMargin margin = null;
            if (ResponseData != null)
            {
                margin = new ContractMargin();
                margin.Symbol = ResponseData.InstrumentID;
                margin.Exchange = ConvertHelper.GetExchange(ResponseData.ExchangeID);
                margin.LongMarginRatioByMoney = ResponseData.LongMarginRatioByMoney;
                margin.LongMarginRatioByVolume = ResponseData.LongMarginRatioByVolume;
                margin.ShortMarginRatioByMoney = ResponseData.ShortMarginRatioByMoney;
                margin.ShortMarginRatioByVolume = ResponseData.ShortMarginRatioByVolume;
            }
            waitFor.AddWhole<ContractMargin>(RequestID.ToString(), 0, "OK", margin);
        }

        /// <summary>
        /// Changes the login password. On success AdapterCfg.Password is updated, so later logins,
        /// including those after a reconnect, use the new password.
        /// </summary>
        public ResultInfo ModifyUserPassword(ModifyPasswordArg arg)
        {
            if (trader == null)
            {
                return new ResultInfo(1, "连接已断开或未初始化，请重新登录");
            }

            UserPasswordUpdateRequestData data = new UserPasswordUpdateRequestData();
            data.BrokerID = AdapterCfg.BrokerID;
            data.UserID = AdapterCfg.BrokerAccount;
            data.OldPassword = arg.OldPassword;
            data.NewPassword = arg.NewPassword;

            int iRequestId = Interlocked.Increment(ref requestID);
            int iResult = trader.ReqUserPasswordUpdate(data, iRequestId);

            if (iResult != 0)
            {
                return ReqError(iResult, "调用修改用户密码接口失败");
            }
            else
            {
                var result = (ResultInfo)waitFor.WaitFor<object>(iRequestId.ToString(), 5000);
                if (result.ErrorNo == 0)
                {
                    AdapterCfg.Password = arg.NewPassword;
                }
                return result;
            }
        }

        private void Trader_OnRspUserPasswordUpdate(UserPasswordUpdateResponseData ResponseData, global::Ctp.Core.ResponseInformation ResponseInfo, int RequestID, bool IsLast)
        {
            ResponeWithNoData(ResponseInfo, RequestID);
        }

        /// <summary>
        /// Changes the CNY fund account password. AdapterCfg is not touched.
        /// </summary>
        public ResultInfo ModifyFundAccountPassword(ModifyPasswordArg arg)
        {
            if (trader == null)
            {
                return new ResultInfo(1, "连接已断开或未初始化，请重新登录");
            }

            TradingAccountPasswordUpdateRequestData data = new TradingAccountPasswordUpdateRequestData();
            data.BrokerID = AdapterCfg.BrokerID;
            data.AccountID = AdapterCfg.BrokerAccount;
            data.OldPassword = arg.OldPassword;
            data.NewPassword = arg.NewPassword;
            data.CurrencyID = "CNY";

            int iRequestId = Interlocked.Increment(ref requestID);
            int iResult = trader.ReqTradingAccountPasswordUpdate(data, iRequestId);

            if (iResult != 0)
            {
                return ReqError(iResult, "调用修改资金密码接口失败");
            }
            else
            {
                return waitFor.WaitFor<object>(iRequestId.ToString(), 5000);
            }
        }

        private void Trader_OnRspQryTradingAccountPasswordUpdate(TradingAccountPasswordUpdateResponseData ResponseData, global::Ctp.Core.ResponseInformation ResponseInfo, int RequestID, bool IsLast)
        {
            ResponeWithNoData(ResponseInfo, RequestID);
        }

        #region 出金入金

        /// <summary>
        /// Returns transfer records newest first. An empty success gives an empty list.
        /// </summary>
        public ResultInfo<List<TransferSerial>> GetTransferSerial(GetTransferSerialArg arg)
        {
            var res = WaitForReqQry<GetTransferSerialArg, ResultInfo<List<TransferSerial>>>(ReqTransferSerial, arg);
            if (res.IsError)
            {
                return new ResultInfo<List<TransferSerial>>(res.ErrorNo, res.ErrorMsg, null);
            }
            res.Data = res.Data ?? new List<TransferSerial>();
            res.Data = res.Data.OrderByDescending(a => a.TradeTime).ToList();
            return res;
        }

        /// <summary>
        /// Streams the transfer records for the given bank, with WaitFor's default timeout.
        /// </summary>
        private ResultInfo<List<TransferSerial>> ReqTransferSerial(GetTransferSerialArg arg)
        {
            if (trader == null || isStoped)
            {
                return new ResultInfo<List<TransferSerial>>(1, "连接已断开或未初始化，请重新登录", null);
            }

            var data = new QryTransferSerialRequestData();
            data.AccountID = AdapterCfg.BrokerAccount;
            data.BrokerID = AdapterCfg.BrokerID;
            data.BankID = arg.BankID;

            int requestId = Interlocked.Increment(ref requestID);
            int result = trader.ReqQryTransferSerial(data, requestId);

            if (result != 0)
            {
                return ReqError<List<TransferSerial>>(result, "查询转账流水失败");
            }
            return waitFor.WaitFor<List<TransferSerial>>(requestId.ToString());
        }

        private void Trader_OnRspQryTransferSerial(QryTransferSerialResponseData ResponseData, global::Ctp.Core.ResponseInformation ResponseInfo, int RequestID, bool IsLast)
        {
            if (ResponseInfo != null && ResponseInfo.ErrorID != 0)
            {
                waitFor.AddWhole<TransferSerial>(RequestID.ToString(), -1, ResponseInfo.ErrorMsg, null);
                return;
            }

            if (ResponseData != null)
            {
                var data = new TransferSerial();
                // Trade codes are mapped to In, Out or Query, and any other code to None. The In
                // and Out codes include the ones ReqBankToBroker and ReqBrokerToBank send.
                if (ResponseData.TradeCode == "102001" || ResponseData.TradeCode == "202001")
                {
                    data.TransferType = TransferType.In;
                }
                else if (ResponseData.TradeCode == "102002" || ResponseData.TradeCode == "202002")
                {
                    data.TransferType = TransferType.Out;
                }
                else if (ResponseData.TradeCode == "204002")
                {
                    data.TransferType = TransferType.Query;
                }
                else
                {
                    data.TransferType = TransferType.None;
                }
                data.BankID = ResponseData.BankID;
                data.BankAccount = ResponseData.BankAccount;
                // The bank name is filled only when bankDict has already been loaded by
                // GetContractBanks.
                if (bankDict.ContainsKey(data.BankID))
                {
                    data.BankName = bankDict[data.BankID];
                }
                data.TradeAmount = ResponseData.TradeAmount;
                data.PlateSerialID = ResponseData.PlateSerial.ToString();
                data.TradeTime = ConvertHelper.ConvertDateTime(ResponseData.TradeDate, ResponseData.TradeTime);
                data.EntrustStatus = ResponseData.ErrorID == 0 ? EntrustStatus.Complete : EntrustStatus.Failed;
                data.ErrorNo = ResponseData.ErrorID;
                // Only the text before the first "#" of the message is kept.
                data.ErrorMsg = ResponseData.ErrorMsg.Split('#')[0];
                waitFor.StepAdd(RequestID.ToString(), data);
            }

            if (IsLast)
            {
                waitFor.ComplateStepAdd<TransferSerial>(RequestID.ToString(), 0, "OK");
            }
        }

        /// <summary>
        /// Lists the account's registered banks with names, and fails with -1 when no bank is
        /// registered. The bank-name table is fetched on the first call only.
        /// </summary>
        public ResultInfo<List<ContractBank>> GetContractBanks()
        {
            var res = WaitForReqQry<string, ResultInfo<List<ContractBank>>>(ReqQryAccountregister, "");
            if (res.IsError)
            {
                return new ResultInfo<List<ContractBank>>(res.ErrorNo, res.ErrorMsg, null);
            }
            if (res.Data == null || res.Data.Count == 0)
            {
                return new ResultInfo<List<ContractBank>>(-1, "未绑定银行卡", null);
            }
            // The names are loaded once. Later calls reuse bankDict.
            if (bankDict.Count == 0)
            {
                var result = WaitForReqQry(ReqContractBanks);
                if (result.IsError)
                {
                    return new ResultInfo<List<ContractBank>>(result.ErrorNo, result.ErrorMsg, null);
                }
            }
            var datas = new List<ContractBank>();
            foreach (var item in res.Data)
            {
                if (bankDict.ContainsKey(item.BankID))
                {
                    item.BankName = bankDict[item.BankID];
                }
                datas.Add(item);
            }
            return new ResultInfo<List<ContractBank>>(0, "OK", datas);
        }

        /// <summary>
        /// Fills bankDict with the broker's signed banks. The wait carries no data and only signals
        /// completion.
        /// </summary>
        private ResultInfo ReqContractBanks()
        {
            if (trader == null || isStoped)
            {
                return new ResultInfo<List<ContractBank>>(1, "连接已断开或未初始化，请重新登录", null);
            }

            var data = new ContractBankRequestData();
            data.BrokerID = AdapterCfg.BrokerID;

            int requestId = Interlocked.Increment(ref requestID);
            int result = trader.ReqContractBank(data, requestId);

            if (result != 0)
            {
                return ReqError<object>(result, "调用查询签约银行接口失败");
            }
            return waitFor.WaitFor<object>(requestId.ToString());
        }

        /// <summary>
        /// Adds each new bank name and posts OK on the last row.
        /// </summary>
        private void Trader_OnRspQryContractBank(ContractBankResponseData ResponseData, global::Ctp.Core.ResponseInformation ResponseInfo, int RequestID, bool IsLast)
        {
            if (ResponseInfo != null && ResponseInfo.ErrorID != 0)
            {
                waitFor.AddWhole<object>(RequestID.ToString(), -1, ResponseInfo.ErrorMsg, null);
                return;
            }

            if (ResponseData != null)
            {
                if (!bankDict.ContainsKey(ResponseData.BankID))
                {
                    bankDict.Add(ResponseData.BankID, ResponseData.BankName);
                }
            }
            if (IsLast)
            {
                waitFor.AddWhole<object>(RequestID.ToString(), 0, "OK", null);
            }
        }

        /// <summary>
        /// Queries the account's bank registrations, optionally for a single bank.
        /// </summary>
        private ResultInfo<List<ContractBank>> ReqQryAccountregister(string bankID = "")
        {
            if (trader == null)
            {
                return new ResultInfo<List<ContractBank>>(1, "连接已断开或未初始化，请重新登录", null);
            }

            var data = new AccountregisterRequestData();
            data.BrokerID = AdapterCfg.BrokerID;
            data.AccountID = AdapterCfg.BrokerAccount;
            if (!string.IsNullOrWhiteSpace(bankID))
            {
                data.BankID = bankID;
            }

            int requestId = Interlocked.Increment(ref requestID);
            int result = trader.ReqAccountregister(data, requestId);

            if (result != 0)
            {
                return ReqError<List<ContractBank>>(result, "查询银期签约关系失败");
            }
            return waitFor.WaitFor<List<ContractBank>>(requestId.ToString());
        }

        /// <summary>
        /// Streams each registration as a ContractBank without a name; GetContractBanks adds the
        /// name afterwards.
        /// </summary>
        private void Trader_OnRspQryAccountregister(AccountregisterResponseData ResponseData, global::Ctp.Core.ResponseInformation ResponseInfo, int RequestID, bool IsLast)
        {
            if (ResponseInfo != null && ResponseInfo.ErrorID != 0)
            {
                waitFor.AddWhole<List<ContractBank>>(RequestID.ToString(), -1, ResponseInfo.ErrorMsg, null);
                return;
            }

            if (ResponseData != null)
            {
                var contractBank = new ContractBank();
                contractBank.BankID = ResponseData.BankID;
                contractBank.BankAccount = ResponseData.BankAccount;
                waitFor.StepAdd(RequestID.ToString(), contractBank);
            }

            if (IsLast)
            {
                waitFor.ComplateStepAdd<ContractBank>(RequestID.ToString(), 0, "OK");
            }
        }

        /// <summary>
        /// Requests a bank-to-futures transfer and waits for its outcome with WaitFor's default
        /// timeout. The request ID is also put into the data so that the result push can be
        /// matched.
        /// </summary>
        public ResultInfo ReqBankToBroker(BankBrokerTransferArg arg)
        {
            if (trader == null)
            {
                return new ResultInfo(1, "连接已断开或未初始化，请重新登录");
            }

            var data = new FromBankToFutureByFutureRequestData();
            data.TradeCode = "202001";
            data.BankID = arg.BankID;
            data.BankPassWord = arg.BankPassword;
            data.Password = arg.FundPassword;
            data.BrokerID = AdapterCfg.BrokerID;
            data.TradeAmount = arg.TradeAmount;
            data.CurrencyID = "CNY";
            data.SessionID = sessionID;
            data.AccountID = AdapterCfg.BrokerAccount;
            data.BankBranchID = "0000";
            data.BrokerBranchID = "0000";

            int iRequestId = Interlocked.Increment(ref requestID);
            data.RequestID = iRequestId;
            int result = trader.ReqFromBankToFutureByFuture(data, iRequestId);

            if (result != 0)
            {
                return ReqError(result, "调用银行转期货接口失败");
            }
            return waitFor.WaitFor<object>(iRequestId.ToString());
        }

        /// <summary>
        /// Immediate answer to the transfer request. The push handler below may post the final
        /// outcome to the same key.
        /// </summary>
        private void Trader_OnRspQryFromBankToFutureByFuture(FromBankToFutureByFutureResponseData ResponseData, global::Ctp.Core.ResponseInformation ResponseInfo, int RequestID, bool IsLast)
        {
            if (ResponseInfo.ErrorID != 0)
            {
                waitFor.AddWhole<object>(RequestID.ToString(), -1, ResponseInfo.ErrorMsg, null);
                return;
            }
            waitFor.AddWhole<object>(RequestID.ToString(), 0, "OK", null);
        }

        /// <summary>
        /// A result from this session completes the waiting transfer by the request ID carried in
        /// the push. Every push also raises OnBankBrokerChanged.
        /// </summary>
        private void Trader_OnRtnFromBankToFutureByFuture(RtnBankFutureTransferResponseData ResponseData)
        {
            if (ResponseData != null)
            {
                if (ResponseData.SessionID == sessionID)
                {
                    if (ResponseData.ErrorID == 0)
                    {
                        waitFor.AddWhole<object>(ResponseData.RequestID.ToString(), 0, "OK", null);
                    }
                    else
                    {
                        waitFor.AddWhole<object>(ResponseData.RequestID.ToString(), -1, ResponseData.ErrorMsg, null);
                    }
                }
                OnBankBrokerChanged?.Invoke();
            }
        }

        /// <summary>
        /// Futures-to-bank counterpart of ReqBankToBroker, matched the same way by request ID and
        /// session.
        /// </summary>
        public ResultInfo ReqBrokerToBank(BankBrokerTransferArg arg)
        {
            if (trader == null)
            {
                return new ResultInfo(1, "连接已断开或未初始化，请重新登录");
            }

            var data = new FromFutureToBankByFutureRequestData();
            data.TradeCode = "202002";
            data.BrokerID = AdapterCfg.BrokerID;
            data.UserID = AdapterCfg.BrokerAccount;
            data.Password = arg.FundPassword;
            data.BankPassWord = arg.BankPassword;
            data.BankID = arg.BankID;
            data.TradeAmount = arg.TradeAmount;
            data.BankAccount = arg.BankAccount;
            data.CurrencyID = "CNY";
            data.SessionID = sessionID;
            data.AccountID = AdapterCfg.BrokerAccount;
            data.BankBranchID = "0000";
            data.BrokerBranchID = "0000";

            int iRequestId = Interlocked.Increment(ref requestID);
            data.RequestID = iRequestId;
            int result = trader.ReqFromFutureToBankByFuture(data, iRequestId);
            if (result != 0)
            {
                return ReqError<object>(result, "调用期货转银行接口失败");
            }
            return waitFor.WaitFor<object>(iRequestId.ToString());
        }

        private void Trader_OnRspQryFromFutureToBankByFuture(FromFutureToBankByFutureResponseData ResponseData, global::Ctp.Core.ResponseInformation ResponseInfo, int RequestID, bool IsLast)
        {
            if (ResponseInfo.ErrorID != 0)
            {
                waitFor.AddWhole<object>(RequestID.ToString(), -1, ResponseInfo.ErrorMsg, null);
                return;
            }
            waitFor.AddWhole<object>(RequestID.ToString(), 0, "OK", null);
        }

        /// <summary>
        /// Same as the bank-to-futures push: it finishes this session's wait and announces the
        /// change.
        /// </summary>
        private void Trader_OnRtnFromFutureToBankByFuture(RtnBankFutureTransferResponseData ResponseData)
        {
            if (ResponseData != null)
            {
                if (ResponseData.SessionID == sessionID)
                {
                    if (ResponseData.ErrorID == 0)
                    {
                        waitFor.AddWhole<object>(ResponseData.RequestID.ToString(), 0, "OK", null);
                    }
                    else
                    {
                        waitFor.AddWhole<object>(ResponseData.RequestID.ToString(), -1, ResponseData.ErrorMsg, null);
                    }
                }
                OnBankBrokerChanged?.Invoke();
            }
        }

        /// <summary>
        /// Transfers started from the bank side have no waiter here and only raise the change
        /// event.
        /// </summary>
        private void Trader_OnRtnFromFutureToBankByBank(RtnBankFutureTransferResponseData ResponseData)
        {
            if (ResponseData != null)
            {
                OnBankBrokerChanged?.Invoke();
            }
        }

        private void Trader_OnRtnFromBankToFutureByBank(RtnBankFutureTransferResponseData ResponseData)
        {
            if (ResponseData != null)
            {
                OnBankBrokerChanged?.Invoke();
            }
        }

        /// <summary>
        /// Throttled bank balance query. The value comes from the account notification push, not
        /// from the request response.
        /// </summary>
        public ResultInfo<double> GetBankBalance(GetBankBalanceArg arg)
        {
            if (arg == null)
            {
                return new ResultInfo<double>(-1, "参数为空", 0);
            }
            return WaitForReqQry<GetBankBalanceArg, ResultInfo<double>>(ReqBankBalance, arg);
        }

        /// <summary>
        /// Sends the balance query with its request ID set in the data, so that the notification
        /// can be matched to the wait.
        /// </summary>
        private ResultInfo<double> ReqBankBalance(GetBankBalanceArg arg)
        {
            if (trader == null || isStoped)
            {
                return new ResultInfo<double>(1, "连接已断开或未初始化，请重新登录", 0);
            }

            var data = new QueryBankAccountMoneyByFutureRequestData();
            data.TradeCode = "204002";
            data.BrokerID = AdapterCfg.BrokerID;
            data.Password = arg.FundPassword;
            data.BankPassWord = arg.BankPassword;
            data.BankID = arg.BankID;
            data.CurrencyID = "CNY";
            data.SessionID = sessionID;
            data.AccountID = AdapterCfg.BrokerAccount;
            data.BankBranchID = "0000";
            data.BrokerBranchID = "0000";

            int iRequestId = Interlocked.Increment(ref requestID);
            data.RequestID = iRequestId;
            int result = trader.ReqQueryBankAccountMoneyByFuture(data, iRequestId);

            if (result != 0)
            {
                return ReqError<double>(result, "调用查询银行余额接口失败");
            }
            return waitFor.WaitFor<double>(iRequestId.ToString());
        }

        /// <summary>
        /// The response only reports failures. Success is posted by
        /// Trader_OnRtnNotifyQueryAccountField.
        /// </summary>
        private void Trader_OnRspQryQueryBankAccountMoneyByFuture(QueryBankAccountMoneyByFutureResponseData ResponseData, global::Ctp.Core.ResponseInformation ResponseInfo, int RequestID, bool IsLast)
        {
            if (ResponseInfo != null && ResponseInfo.ErrorID != 0)
            {
                waitFor.AddWhole<double>(RequestID.ToString(), -1, ResponseInfo.ErrorMsg, 0);
                return;
            }
        }

        /// <summary>
        /// Completes the balance wait by the request ID in the push, with BankFetchAmount on
        /// success.
        /// </summary>
        private void Trader_OnRtnNotifyQueryAccountField(RtnNotifyQueryAccountFieldResponseData ResponseData)
        {
            if (ResponseData != null)
            {
                if (ResponseData.ErrorID == 0)
                {
                    //期货账户的银行可用余额
                    waitFor.AddWhole<double>(ResponseData.RequestID.ToString(), 0, "OK", ResponseData.BankFetchAmount);
                }
                else
                {
                    waitFor.AddWhole<double>(ResponseData.RequestID.ToString(), -1, ResponseData.ErrorMsg, 0);
                }
            }
        }

        public ResultInfo<CFMMCTradingAccount> GetCFMMCTradingAccountToken()
        {
            // Throttled query for the monitoring-centre account token.
            return WaitForReqQry(ReqCFMMCTradingAccountToken);
        }

        private ResultInfo<CFMMCTradingAccount> ReqCFMMCTradingAccountToken()
        {
            if (trader == null)
            {
                return new ResultInfo<CFMMCTradingAccount>(1, "连接已断开或未初始化，请重新登录", null);
            }

            var data = new QueryCFMMCTradingAccountTokenRequestData();
            data.BrokerID = AdapterCfg.BrokerID;
            data.InvestorID = AdapterCfg.BrokerAccount;
            data.InvestUnitID = "";

            int iRequestId = Interlocked.Increment(ref requestID);
            // Stored before sending, because the token push carries no request ID.
            cfmmcRequestID = iRequestId;
            int result = trader.ReqQueryCFMMCTradingAccountToken(data, iRequestId);

            if (result != 0)
            {
                return ReqError<CFMMCTradingAccount>(result, "调用查询监控中心用户令牌接口失败");
            }
            return waitFor.WaitFor<CFMMCTradingAccount>(iRequestId.ToString());
        }

        /// <summary>
        /// Only errors are posted here. The token itself arrives in
        /// Trader_OnRtnCFMMCTradingAccountToken.
        /// </summary>
        private void Trader_OnRspQueryCFMMCTradingAccountToken(RspQueryCFMMCTradingAccountTokenResponseData ResponseData, global::Ctp.Core.ResponseInformation ResponseInfo, int RequestID, bool IsLast)
        {
            if (ResponseInfo.ErrorID != 0)
            {
                waitFor.AddWhole<CFMMCTradingAccount>(RequestID.ToString(), -1, ResponseInfo.ErrorMsg, null);
                return;
            }
        }

        /// <summary>
        /// Completes the last token query's wait with the pushed token.
        /// </summary>
        private void Trader_OnRtnCFMMCTradingAccountToken(RtnCFMMCTradingAccountTokenResponseData ResponseData)
        {
            if (ResponseData != null)
            {
                var token = new CFMMCTradingAccount()
                {
                    BrokerID = ResponseData.BrokerID,
                    AccountID = ResponseData.AccountID,
                    ParticipantID = ResponseData.ParticipantID,
                    KeyID = ResponseData.KeyID,
                    Token = ResponseData.Token,
                };
                waitFor.AddWhole<CFMMCTradingAccount>(cfmmcRequestID.ToString(), 0, "OK", token);
            }
        }

        #endregion 出金入金

        #region 手续费服务

        /// <summary>
        /// Fee is volume times the per-lot rate plus turnover times the money rate. Opening 2 lots
        /// at 4000 with Lots 10, 1.5 per lot and 0.0001 by money gives 3 + 8 = 11. Zero volume,
        /// missing rates or an uncached contract give 0.
        /// </summary>
        private double CalCommision(string symbol, ContractCommision commision, double price, int vol, Offset offset)
        {
            if (commision == null || vol <= 0)
            {
                return 0;
            }
            if (!ContractDict.TryGetValue(symbol, out ContractInfo contract))
            {
                return 0;
            }
            if (offset == Offset.Open)
            {
                return vol * commision.OpenRatioByVolume + price * vol * contract.Lots * commision.OpenRatioByMoney;
            }
            else if (offset == Offset.Close)
            {
                return vol * commision.CloseRatioByVolume + price * vol * contract.Lots * commision.CloseRatioByMoney;
            }
            else if (offset == Offset.CloseToday)
            {
                return vol * commision.CloseTodayRatioByVolume + price * vol * contract.Lots * commision.CloseTodayRatioByMoney;
            }
            return 0;
        }

        /// <summary>
        /// Reads the commission cache without a lock. An empty symbol returns every entry, and a
        /// miss returns null.
        /// </summary>
        public List<ContractCommision> GetCacheCommision(GetContractCommisionArg arg)
        {
            if (string.IsNullOrWhiteSpace(arg.Symbol))
            {
                return commisionDict.Values.ToList();
            }
            if (commisionDict.ContainsKey(arg.Symbol))
            {
                return new List<ContractCommision> { commisionDict[arg.Symbol] };
            }
            return null;
        }

        /// <summary>
        /// Serves cached rates, hands option symbols to GetOptionCommRate, and otherwise queries
        /// through the throttle and stores the result under commisionLock.
        /// </summary>
        public ResultInfo<List<ContractCommision>> GetContractCommision(GetContractCommisionArg arg)
        {
            if (arg == null)
            {
                return new ResultInfo<List<ContractCommision>>(-1, "参数为空", null);
            }
            lock (commisionLock)
            {
                var cache = GetCacheCommision(arg);
                if (cache != null)
                {
                    return new ResultInfo<List<ContractCommision>>(0, "OK", cache);
                }

                // GetOptionCommRate takes commisionLock again on the same thread, which is allowed
                // because Monitor locks are reentrant.
                if (ConvertHelper.IsOptionSymbol(arg.Symbol))
                {
                    return GetOptionCommRate(arg);
                }
                var result = WaitForReqQry(ReqContractCommission, arg.Symbol);
                if (result.ErrorNo == 0 && result.Data != null)
                {
                    ContractCommision temp = result.Data;
                    if (commisionDict.ContainsKey(temp.Symbol))
                    {
                        commisionDict[temp.Symbol] = result.Data;
                    }
                    else
                    {
                        commisionDict.Add(temp.Symbol, result.Data);
                    }
                    // The caller gets a copy carrying the symbol it asked for.
                    var data = new ContractCommision()
                    {
                        Symbol = arg.Symbol,
                        Exchange = temp.Exchange,
                        OpenRatioByMoney = temp.OpenRatioByMoney,
                        OpenRatioByVolume = temp.OpenRatioByVolume,
                        CloseRatioByMoney = temp.CloseRatioByMoney,
                        CloseRatioByVolume = temp.CloseRatioByVolume,
                        CloseTodayRatioByMoney = temp.CloseTodayRatioByMoney,
                        CloseTodayRatioByVolume = temp.CloseTodayRatioByVolume,
                    };
                    return new ResultInfo<List<ContractCommision>>(0, "OK", new List<ContractCommision> { data });
                }
                return new ResultInfo<List<ContractCommision>>(result.ErrorNo, result.ErrorMsg, null);
            }
        }

        /// <summary>
        /// Queries commission rates for one symbol. The result's Symbol is overwritten with the
        /// requested one, so the cache key matches what callers look up.
        /// </summary>
        private ResultInfo<ContractCommision> ReqContractCommission(string symbol)
        {
            if (trader == null)
            {
                return new ResultInfo<ContractCommision>(1, "连接已断开或未初始化，请重新登录", null);
            }

            var data = new InstrumentCommissionRateRequestData();
            data.BrokerID = AdapterCfg.BrokerID;
            data.InvestorID = AdapterCfg.BrokerAccount;
            data.InstrumentID = symbol;

            int iRequestId = Interlocked.Increment(ref requestID);
            int result = trader.ReqQryInstrumentCommissionRate(data, iRequestId);

            if (result != 0)
            {
                return ReqError<ContractCommision>(result, "调用查询手续费接口失败");
            }
            var res = waitFor.WaitFor<ContractCommision>(iRequestId.ToString(), 5 * 1000, "ReqContractCommission");
            if (res.ErrorNo == 0 && res.Data != null)
            {
                res.Data.Symbol = symbol;
            }
            return res;
        }

        /// <summary>
        /// Posts the rate record, or null when none came back. An error posts the server's ErrorID.
        /// </summary>
        private void Trader_OnRspQryInstrumentCommissionRate(InstrumentCommissionRateResponseData ResponseData, global::Ctp.Core.ResponseInformation ResponseInfo, int RequestID, bool IsLast)
        {
            if (ResponseInfo != null && ResponseInfo.ErrorID != 0)
            {
                waitFor.AddWhole<ContractCommision>(RequestID.ToString(), ResponseInfo.ErrorID, ResponseInfo.ErrorMsg, null);
                return;
            }
            ContractCommision commision = null;
            if (ResponseData != null)
            {
                commision = new ContractCommision();
                commision.Symbol = ResponseData.InstrumentID;
                commision.Exchange = ConvertHelper.GetExchange(ResponseData.ExchangeID);
                commision.CloseRatioByMoney = ResponseData.CloseRatioByMoney;
                commision.CloseRatioByVolume = ResponseData.CloseRatioByVolume;
                commision.CloseTodayRatioByMoney = ResponseData.CloseTodayRatioByMoney;
                commision.CloseTodayRatioByVolume = ResponseData.CloseTodayRatioByVolume;
                commision.OpenRatioByMoney = ResponseData.OpenRatioByMoney;
                commision.OpenRatioByVolume = ResponseData.OpenRatioByVolume;
            }
            waitFor.AddWhole<ContractCommision>(RequestID.ToString(), 0, "OK", commision);
        }

        #endregion 手续费服务

        #region 交易参数

        public ResultInfo<BrokerTradingParams> QryBrokerTradingParams()
        {
            // Throttled query for the broker's trading parameters. Init uses it to set
            // ProfitAlgorithm.
            return WaitForReqQry(ReqBrokerTradingParams);
        }

        private ResultInfo<BrokerTradingParams> ReqBrokerTradingParams()
        {
            if (trader == null || isStoped)
            {
                return new ResultInfo<BrokerTradingParams>(1, "连接已断开或未初始化，请重新登录", null);
            }

            var req = new QryBrokerTradingParamsField()
            {
                BrokerID = AdapterCfg.BrokerID,
                InvestorID = AdapterCfg.BrokerAccount,
                CurrencyID = "CNY",
            };

            int requestId = Interlocked.Increment(ref requestID);
            int result = trader.ReqQryBrokerTradingParams(req, requestId);

            if (result != 0)
            {
                return ReqError<BrokerTradingParams>(result, "查询交易参数失败");
            }
            return waitFor.WaitFor<BrokerTradingParams>(requestId.ToString(), 5 * 1000, "ReqBrokerTradingParams");
        }

        /// <summary>
        /// A missing record defaults to AllAsPosi. Errors are posted as -1 and logged.
        /// </summary>
        private void Trader_OnRspQryBrokerTrading(BrokerTradingParamsField pBrokerTradingParams, global::Ctp.Core.ResponseInformation pRspInfo, int nRequestID, bool bIsLast)
        {
            if (pRspInfo != null && pRspInfo.ErrorID != 0)
            {
                waitFor.AddWhole<BrokerTradingParams>(nRequestID.ToString(), -1, pRspInfo.ErrorMsg, null);
                LogError("查询交易参数失败:" + pRspInfo.ErrorMsg);
                return;
            }
            BrokerTradingParams data = new BrokerTradingParams();
            data.ProfitAlgorithm = ProfitAlgorithm.AllAsPosi; //默认值-全价持仓
            if (pBrokerTradingParams != null)
            {
                data.ProfitAlgorithm = CTPConvert.GetAlgorithmType((EnumAlgorithmType)pBrokerTradingParams.Algorithm);
            }
            waitFor.AddWhole<BrokerTradingParams>(nRequestID.ToString(), 0, "OK", data);
        }

        #endregion 交易参数

        /// <summary>
        /// Always returns success, with LoginInfo null before the first login.
        /// </summary>
        public ResultInfo<TradeLoginInfo> GetTradeLoginInfo()
        {
            var result = new ResultInfo<TradeLoginInfo>(0, "ok", LoginInfo);
            return result;
        }

        #endregion ITradeAdapter 成员

        /// <summary>
        /// Releases the trader and the caches, then stops the finalizer from running Dispose again.
        /// </summary>
        public void Dispose()
        {
            Dispose(true); //调用下面的Dispose方法
            GC.SuppressFinalize(this); //通知垃圾回收机制不再调用终结器（析构器）
        }

        /// <summary>清理CTPTradeAdapter所使用的资源</summary>
        protected virtual void Dispose(bool disposing)
        {
            // Closes the certificate SDK on every call, even when the adapter is already disposed.
            ImportSMCertSDK.Close(AdapterCfg);

            // Checked before and inside objLock, so concurrent calls dispose the trader only once.
            // The lock also waits for any throttled query in progress.
            if (isDisposed)
            {
                return;
            }
            lock (objLock)
            {
                if (isDisposed)
                {
                    return;
                }
                // The field is cleared before the trader is disposed, so requests from then on
                // fail their null check instead of using a trader that is being disposed.
                var tempTrader = trader;
                trader = null;
                // An auth or login still waiting gets 3 s to finish before its trader is disposed.
                if (waitingRequests.Count > 0)
                {
                    Thread.Sleep(3000);
                }
                if (tempTrader != null)
                {
                    tempTrader.Dispose();
                }
                isDisposed = true;
            }

            // The finalizer path skips these managed cleanups.
            if (disposing)
            {
                waitFor.Clear();
                ContractDict.Clear();
            }
        }

        /// <summary>
        /// Only sets the flag. Queries that check isStoped return error 1, while orders, cancels
        /// and reconnect logins continue.
        /// </summary>
        public void Stop()
        {
            isStoped = true;
        }

        //返回对应的错误信息并打印日志
        private ResultInfo ReqError(int iResult, string errMsg)
        {
            // Non-generic form for calls whose result carries no data.
            return ReqError<object>(iResult, errMsg);
        }

        /// <summary>
        /// Turns a nonzero send result into an error result and logs it. 0 returns success without
        /// logging.
        /// </summary>
        private ResultInfo<T> ReqError<T>(int iResult, string errMsg)
        {
            if (iResult == 0)
            {
                return new ResultInfo<T>(0, "OK", default(T));
            }
            try
            {
                // -1 is reported as a network failure.
                if (iResult == -1)
                {
                    return new ResultInfo<T>(-1, "网络连接失败", default(T));
                }
                if (iResult == -2)
                {
                    // Five -2 results since the last connect end the session through OnError. Each
                    // one is still returned as -2 to its caller.
                    unhandledErrorCount++;
                    if (unhandledErrorCount >= 5)
                    {
                        LogError("iResult=-2 ,Exit");
                        OnError?.Invoke(TradeErrorType.DisConnectExit, "会话已断开，请退出重新登录");
                    }
                    return new ResultInfo<T>(-2, "未处理请求超过许可数", default(T));
                }
                if (iResult == -3)
                {
                    // -3 doubles the default spacing to 1000 ms for every later throttled query.
                    // Callers that retry on -3 wait longer on their second try.
                    _qryInterval = 1000;
                    LogError("CTP:Upper flow control!");
                    return new ResultInfo<T>(-3, "请求太频繁，请稍后再试", default(T));
                }
                return new ResultInfo<T>(-1, errMsg, default(T));
            }
            finally
            {
                // Runs after whichever branch returned, so every nonzero result is logged with its
                // message.
                LogError($"{iResult} {errMsg}");
            }
        }

        //重设Ctp对应的操作结果
        private void ResponeWithNoData(global::Ctp.Core.ResponseInformation rspInfo, int requestID)
        {
            // Completes a wait that carries no data: -1 with the server's message on error, OK
            // otherwise.
            if (rspInfo != null && rspInfo.ErrorID != 0)
            {
                waitFor.AddWhole<object>(requestID.ToString(), -1, rspInfo.ErrorMsg, null);
            }
            else
            {
                waitFor.AddWhole<object>(requestID.ToString(), 0, "OK", null);
            }
        }

        public void LogInfo(string msg)
        {
            LogHelper.Trade.LogInfo(msg);
        }

        public void LogError(string msg)
        {
            LogHelper.Trade.LogError(msg);
        }

        #region 期权报价

        /// <summary>
        /// Raised for exercise order pushes that change status, and for rejected exercise inserts.
        /// </summary>
        public event Action<ExecOrderInfo> OnExecOrderChanged;

        /// <summary>
        /// Attaches the option handlers to the current trader, so it must run after the trader
        /// exists. Init calls it once per trader it creates.
        /// </summary>
        public void RegisterOption()
        {
            trader.OnErrRtnExecOrder += Trader_OnErrRtnExecOrder;
            trader.OnErrRtnExecOrderInsert += Trader_OnErrRtnExecOrderInsert;
            trader.OnRtnExecOrder += Trader_OnRtnExecOrder;
            trader.OnRspExecOrderAction += Trader_OnRspExecOrderAction;
            trader.OnRspExecOrderInsert += Trader_OnRspExecOrderInsert;
            trader.OnRspQryExecOrder += Trader_OnRspQryExecOrder;
            trader.OnRspQryOptionInstrTradeCost += Trader_OnRspQryOptionInstrTradeCost;
            trader.OnRspQryOptionInstrCommRate += Trader_OnRspQryOptionInstrCommRate;
            trader.OnRspForQuoteInsert += Trader_OnRspForQuoteInsert;
            trader.OnErrRtnForQuoteInsert += Trader_OnErrRtnForQuoteInsert;
            trader.OnRspQryForQuote += Trader_OnRspQryForQuote;
        }

        #endregion 期权报价

        #region 期权保证金

        /// <summary>
        /// Serializes the cache-or-query in GetOptionTradeCost.
        /// </summary>
        private object optionMarginLock = new object();

        /// <summary>
        /// Option trade costs by symbol, replaced on every successful query.
        /// </summary>
        private ConcurrentDictionary<string, OptionTradeCost> dicOptionMargin = new ConcurrentDictionary<string, OptionTradeCost>();

        /// <summary>
        /// 获取期权交易成本
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public ResultInfo<List<OptionTradeCost>> GetOptionTradeCost(GetOptionTradeCostArg arg)
        {
            if (arg == null)
            {
                return new ResultInfo<List<OptionTradeCost>>(-1, "参数为空", null);
            }
            lock (optionMarginLock)
            {
                // A cached symbol is returned without a query.
                if (!string.IsNullOrWhiteSpace(arg.Symbol) && dicOptionMargin.ContainsKey(arg.Symbol))
                {
                    var data = dicOptionMargin[arg.Symbol];
                    return new ResultInfo<List<OptionTradeCost>>(0, "OK", new List<OptionTradeCost> { data });
                }
                // An empty symbol returns the whole cache when anything is cached. With an empty
                // cache it queries the server without a symbol filter.
                if (string.IsNullOrWhiteSpace(arg.Symbol) && dicOptionMargin.Count > 0)
                {
                    return new ResultInfo<List<OptionTradeCost>>(0, "OK", dicOptionMargin.Values.ToList());
                }
                // Every row returned is cached under its own symbol.
                var result = WaitForReqQry(ReqOptionInstrTradeCost, arg);
                if (result.ErrorNo == 0 && result.Data != null)
                {
                    foreach (var item in result.Data)
                    {
                        if (dicOptionMargin.ContainsKey(item.Symbol))
                        {
                            dicOptionMargin[item.Symbol] = item;
                        }
                        else
                        {
                            dicOptionMargin.TryAdd(item.Symbol, item);
                        }
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Queries option trade cost for speculation at arg.InputPrice and streams one row per
        /// instrument.
        /// </summary>
        public ResultInfo<List<OptionTradeCost>> ReqOptionInstrTradeCost(GetOptionTradeCostArg arg)
        {
            if (trader == null || isStoped)
            {
                return new ResultInfo<List<OptionTradeCost>>(1, "连接已断开或未初始化，请重新登录", null);
            }

            var data = new QryOptionInstrTradeCostReq()
            {
                BrokerID = AdapterCfg.BrokerID,
                InvestorID = AdapterCfg.BrokerAccount,
                HedgeFlag = (sbyte)EnumHedgeFlagType.Speculation,
                InstrumentID = arg.Symbol,
                InputPrice = arg.InputPrice,
            };

            int iRequestId = Interlocked.Increment(ref requestID);
            int result = trader.ReqQryOptionInstrTradeCost(data, iRequestId);

            if (result != 0)
            {
                return ReqError<List<OptionTradeCost>>(result, "调用查询期权交易成本接口失败");
            }
            return waitFor.WaitFor<List<OptionTradeCost>>(iRequestId.ToString(), 5 * 1000, "ReqOptionInstrTradeCost");
        }

        /// <summary>
        /// Maps each cost row and streams it. Any error fails the request as -1.
        /// </summary>
        private void Trader_OnRspQryOptionInstrTradeCost(OptionInstrTradeCostRspData pOptionInstrTradeCost, global::Ctp.Core.ResponseInformation pRspInfo, int nRequestID, bool bIsLast)
        {
            if (pRspInfo != null && pRspInfo.ErrorID != 0)
            {
                waitFor.AddWhole<List<OptionTradeCost>>(nRequestID.ToString(), -1, pRspInfo.ErrorMsg, null);
                return;
            }
            if (pOptionInstrTradeCost != null)
            {
                var data = new OptionTradeCost();
                data.Symbol = pOptionInstrTradeCost.InstrumentID;
                data.Exchange = ConvertHelper.GetExchange(pOptionInstrTradeCost.ExchangeID);
                data.HedgeFlag = CTPConvert.GetHedgeFlag(pOptionInstrTradeCost.HedgeFlag);
                data.Royalty = pOptionInstrTradeCost.Royalty;
                data.FixedMargin = pOptionInstrTradeCost.FixedMargin;
                data.MiniMargin = pOptionInstrTradeCost.MiniMargin;
                waitFor.StepAdd(nRequestID.ToString(), data);
            }
            if (bIsLast)
            {
                waitFor.ComplateStepAdd<OptionTradeCost>(nRequestID.ToString(), 0, "OK");
            }
        }

        /// <summary>
        /// Cache-or-query for option commission rates under commisionLock. The result is stored
        /// under the requested symbol.
        /// </summary>
        public ResultInfo<List<ContractCommision>> GetOptionCommRate(GetContractCommisionArg arg)
        {
            lock (commisionLock)
            {
                if (!string.IsNullOrWhiteSpace(arg.Symbol) && commisionDict.ContainsKey(arg.Symbol))
                {
                    var data = commisionDict[arg.Symbol];
                    return new ResultInfo<List<ContractCommision>>(0, "OK", new List<ContractCommision> { data });
                }
                if (string.IsNullOrWhiteSpace(arg.Symbol) && marginDict.Count > 0)
                {
                    return new ResultInfo<List<ContractCommision>>(0, "OK", commisionDict.Values.ToList());
                }
                // A cache miss goes through the throttle while commisionLock is still held.
                var result = WaitForReqQry<GetContractCommisionArg, ResultInfo<ContractCommision>>(ReqOptionInstrCommRate, arg);
                if (result.ErrorNo == 0 && result.Data != null)
                {
                    if (commisionDict.ContainsKey(arg.Symbol))
                    {
                        commisionDict[arg.Symbol] = result.Data;
                    }
                    else
                    {
                        commisionDict.Add(arg.Symbol, result.Data);
                    }
                    return new ResultInfo<List<ContractCommision>>(0, "OK", new List<ContractCommision> { result.Data });
                }
                return new ResultInfo<List<ContractCommision>>(result.ErrorNo, result.ErrorMsg, null);
            }
        }

        /// <summary>
        /// Queries option commission rates for one symbol and sets the result's Symbol to the
        /// requested one.
        /// </summary>
        public ResultInfo<ContractCommision> ReqOptionInstrCommRate(GetContractCommisionArg arg)
        {
            if (trader == null || isStoped)
            {
                return new ResultInfo<ContractCommision>(1, "连接已断开或未初始化，请重新登录", null);
            }

            var data = new QryOptionInstrCommRateReq()
            {
                BrokerID = AdapterCfg.BrokerID,
                InvestorID = AdapterCfg.BrokerAccount,
                InstrumentID = arg.Symbol,
            };

            int iRequestId = Interlocked.Increment(ref requestID);
            int result = trader.ReqQryOptionInstrCommRate(data, iRequestId);

            if (result != 0)
            {
                return ReqError<ContractCommision>(result, "调用查询行权接口失败");
            }
            var res = waitFor.WaitFor<ContractCommision>(iRequestId.ToString(), 5 * 1000, "ReqOptionInstrCommRate");
            if (res != null && res.Data != null)
            {
                res.Data.Symbol = arg.Symbol;
            }
            return res;
        }

        /// <summary>
        /// Posts the rate record, or null when none came back.
        /// </summary>
        private void Trader_OnRspQryOptionInstrCommRate(OptionInstrCommRateRspData pRspData, global::Ctp.Core.ResponseInformation pRspInfo, int nRequestID, bool bIsLast)
        {
            if (pRspInfo != null && pRspInfo.ErrorID != 0)
            {
                waitFor.AddWhole<ContractCommision>(nRequestID.ToString(), -1, pRspInfo.ErrorMsg, null);
                return;
            }
            ContractCommision commision = null;
            if (pRspData != null)
            {
                commision = new ContractCommision();
                commision.Symbol = pRspData.InstrumentID;
                commision.Exchange = ConvertHelper.GetExchange(pRspData.ExchangeID);
                commision.OpenRatioByMoney = pRspData.OpenRatioByMoney;
                commision.OpenRatioByVolume = pRspData.OpenRatioByVolume;
                commision.CloseRatioByMoney = pRspData.CloseRatioByMoney;
                commision.CloseRatioByVolume = pRspData.CloseRatioByVolume;
                commision.CloseTodayRatioByMoney = pRspData.CloseTodayRatioByMoney;
                commision.CloseTodayRatioByVolume = pRspData.CloseTodayRatioByVolume;
            }
            waitFor.AddWhole(nRequestID.ToString(), 0, "OK", commision);
        }

        /// <summary>
        /// Queries exercise orders and caches the new ones by OrderID. Existing entries are kept,
        /// and entries without an ID are not cached.
        /// </summary>
        public ResultInfo<List<ExecOrderInfo>> GetExecOrder()
        {
            var result = WaitForReqQry(ReqExecOrder);
            if (result.ErrorNo == 0 && result.Data != null)
            {
                lock (objExecOrder)
                {
                    foreach (var item in result.Data)
                    {
                        if (!string.IsNullOrWhiteSpace(item.OrderID))
                        {
                            if (!execOrders.ContainsKey(item.OrderID))
                            {
                                execOrders.Add(item.OrderID, item);
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Streams today's exercise orders with a 5 s wait.
        /// </summary>
        private ResultInfo<List<ExecOrderInfo>> ReqExecOrder()
        {
            if (trader == null || isStoped)
            {
                return new ResultInfo<List<ExecOrderInfo>>(1, "连接已断开或未初始化，请重新登录", null);
            }

            var data = new QryExecOrderReq()
            {
                BrokerID = AdapterCfg.BrokerID,
                InvestorID = AdapterCfg.BrokerAccount,
            };

            int iRequestId = Interlocked.Increment(ref requestID);
            int result = trader.ReqQryExecOrder(data, iRequestId);

            if (result != 0)
            {
                return ReqError<List<ExecOrderInfo>>(result, "调用查询行权接口失败");
            }
            return waitFor.WaitFor<List<ExecOrderInfo>>(iRequestId.ToString(), 5 * 1000, "ReqExecOrder");
        }

        /// <summary>
        /// Converts and streams each exercise order, completing the list on the last row.
        /// </summary>
        private void Trader_OnRspQryExecOrder(ExecOrderData pExecOrder, global::Ctp.Core.ResponseInformation pRspInfo, int nRequestID, bool bIsLast)
        {
            if (pRspInfo != null && pRspInfo.ErrorID != 0)
            {
                waitFor.AddWhole<List<ExecOrderInfo>>(nRequestID.ToString(), -1, pRspInfo.ErrorMsg, null);
                return;
            }
            if (pExecOrder != null)
            {
                var data = CTPConvert.GetExecOrderInfo(pExecOrder);
                waitFor.StepAdd(nRequestID.ToString(), data);
            }
            if (bIsLast)
            {
                waitFor.ComplateStepAdd<ExecOrderInfo>(nRequestID.ToString(), 0, "OK");
            }
        }

        /// <summary>
        /// Sends an exercise request and waits up to 1 s. Its ExecOrderRef comes from the same
        /// counter as order refs, so refs stay unique across orders and exercises.
        /// </summary>
        public ResultInfo<string> SendExecOrder(SendExecOrderArg arg)
        {
            if (trader == null)
            {
                return new ResultInfo<string>(1, "连接已断开或未初始化，请重新登录", null);
            }

            var requestId = Interlocked.Increment(ref requestID);
            var data = new InputExecOrderReq()
            {
                BrokerID = AdapterCfg.BrokerID,
                InvestorID = AdapterCfg.BrokerAccount,
                UserID = AdapterCfg.BrokerAccount,
                InstrumentID = arg.Symbol,
                ExchangeID = arg.Exchange.ToString(),
                Volume = arg.Quantity,
                ExecOrderRef = (++orderRef).ToString(),
                RequestID = requestId,
                OffsetFlag = (sbyte)arg.Offset.ToOffset(),
                HedgeFlag = (sbyte)arg.HedgeFlag.ToHedgeFlag(),
                ActionType = (sbyte)arg.ActionType.ToActionType(),
                PosiDirection = (sbyte)arg.PosSide.ToPosSide(),
                ReservePositionFlag = (sbyte)EnumExecOrderPositionFlagType.Reserve,
                CloseFlag = arg.AutoClose ? (sbyte)EnumExecOrderCloseFlagType.AutoClose : (sbyte)EnumExecOrderCloseFlagType.NotClose,
            };
            int result = trader.ReqExecOrderInsert(data, requestId);
            if (result != 0)
            {
                return ReqError<string>(result, "调用行权接口失败");
            }
            return waitFor.WaitFor<string>(requestId.ToString(), 1000, "SendExecOrder", true);
        }

        /// <summary>
        /// The insert response completes the exercise wait with OK or -1.
        /// </summary>
        private void Trader_OnRspExecOrderInsert(InputExecOrderRspData pInputExecOrder, global::Ctp.Core.ResponseInformation pRspInfo, int nRequestID, bool bIsLast)
        {
            ResponeWithNoData(pRspInfo, nRequestID);
        }

        private void Trader_OnErrRtnExecOrderInsert(InputExecOrderRspData pInputExecOrder, global::Ctp.Core.ResponseInformation pRspInfo)
        {
            //没有登录情况，之前不存在的合约
            var order = new ExecOrderInfo()
            {
                Symbol = pInputExecOrder.InstrumentID,
                Exchange = ConvertHelper.GetExchange(pInputExecOrder.ExchangeID),
                Quantity = pInputExecOrder.Volume,
                Status = ExecOrderStatus.Rejected,
                ActionType = CTPConvert.GetActionType((EnumActionType)pInputExecOrder.ActionType),
                PosSide = CTPConvert.GetPosSide((EnumPosiDirectionType)pInputExecOrder.PosiDirection),
                HedgeFlag = CTPConvert.GetHedgeFlag(pInputExecOrder.HedgeFlag),
                FrontID = frontID,
                SessionID = sessionID.ToString(),
                OrderRef = pInputExecOrder.ExecOrderRef
            };
            // The rejection is raised to listeners only. The sender's wait is finished by the
            // response handler or by its timeout.
            OnExecOrderChanged?.Invoke(order);
        }

        /// <summary>
        /// Cancels an exercise order by its exchange ID given in arg.OrderID, waiting up to 500 ms.
        /// </summary>
        public ResultInfo CancelExecOrder(CancelExecOrderArg arg)
        {
            if (trader == null)
            {
                return new ResultInfo(1, "连接已断开或未初始化，请重新登录");
            }

            int requestId = Interlocked.Increment(ref requestID);
            var data = new InputExecOrderActionReq()
            {
                BrokerID = AdapterCfg.BrokerID,
                InvestorID = AdapterCfg.BrokerAccount,
                InstrumentID = arg.Symbol,
                ExchangeID = arg.Exchange.ToString(),
                RequestID = requestId,
                ExecOrderSysID = arg.OrderID,
                ActionFlag = (sbyte)EnumActionFlagType.Delete
            };
            int iResult = trader.ReqExecOrderAction(data, requestId);
            if (iResult != 0)
            {
                return ReqError<string>(iResult, "调用下单接口失败");
            }
            return waitFor.WaitFor<object>(requestId.ToString(), 500, "CancelExecOrder", true);
        }

        /// <summary>
        /// The cancel response completes the wait with OK or -1.
        /// </summary>
        private void Trader_OnRspExecOrderAction(InputExecOrderActionRspData pInputExecOrderAction, global::Ctp.Core.ResponseInformation pRspInfo, int nRequestID, bool bIsLast)
        {
            ResponeWithNoData(pRspInfo, nRequestID);
        }

        //申请行权后的行权动作中的错误
        private void Trader_OnErrRtnExecOrder(ExecOrderActionData pExecOrderAction, global::Ctp.Core.ResponseInformation pRspInfo)
        {
        }

        /// <summary>
        /// Updates the exercise cache, drops pushes whose status did not change, finishes a waiting
        /// SendExecOrder from this session, and raises OnExecOrderChanged.
        /// </summary>
        private void Trader_OnRtnExecOrder(ExecOrderData pExecOrder)
        {
            if (pExecOrder == null)
            {
                return;
            }
            var order = CTPConvert.GetExecOrderInfo(pExecOrder);
            if (!string.IsNullOrWhiteSpace(order.OrderID))
            {
                lock (objExecOrder)
                {
                    // A push that repeats the cached status returns here, so neither the wait nor
                    // the event sees it.
                    if (execOrders.TryGetValue(order.OrderID, out ExecOrderInfo temOrder))
                    {
                        if (temOrder.Status == order.Status)
                        {
                            return;
                        }
                        execOrders[order.OrderID] = order;
                    }
                    else
                    {
                        execOrders.Add(order.OrderID, order);
                    }
                }
            }

            //如果是本次登录的号单-则表示下单成功
            if (pExecOrder.FrontID == frontID && pExecOrder.SessionID == sessionID)
            {
                // Sent with an exchange ID, or accepted, completes the send with that ID; a
                // rejection fails it with the order's note.
                if ((order.Status == ExecOrderStatus.Sended && !string.IsNullOrEmpty(order.OrderID))
                    || order.Status == ExecOrderStatus.Accepted)
                {
                    waitFor.AddWhole<string>(pExecOrder.RequestID.ToString(), 0, "OK", order.OrderID);
                }
                else if (order.Status == ExecOrderStatus.Rejected)
                {
                    waitFor.AddWhole<string>(pExecOrder.RequestID.ToString(), -1, order.Note, null);
                }
            }
            OnExecOrderChanged?.Invoke(order);
        }

        /// <summary>
        /// Sends a quote request for the symbol and waits up to 800 ms for the response.
        /// </summary>
        public ResultInfo SendForQuote(SymbolInfo info)
        {
            if (trader == null)
            {
                return new ResultInfo(1, "连接已断开或未初始化，请重新登录");
            }
            if (info == null || string.IsNullOrEmpty(info.Symbol))
            {
                return new ResultInfo(-1, "询价合约为空");
            }

            int requestId = Interlocked.Increment(ref requestID);
            var data = new InputForQuoteField()
            {
                BrokerID = AdapterCfg.BrokerID,
                InvestorID = AdapterCfg.BrokerAccount,
                UserID = AdapterCfg.BrokerAccount,
                InstrumentID = info.Symbol,
                ExchangeID = info.Exchange.ToString(),
            };
            int iResult = trader.ReqForQuoteInsert(data, requestId);
            if (iResult != 0)
            {
                return ReqError(iResult, "调用询价接口失败");
            }
            return waitFor.WaitFor<object>(requestId.ToString(), 800, "", true);
        }

        private void Trader_OnRspForQuoteInsert(InputForQuoteField pInputForQuote, global::Ctp.Core.ResponseInformation pRspInfo, int nRequestID, bool bIsLast)
        {
            ResponeWithNoData(pRspInfo, nRequestID);
        }

        /// <summary>
        /// An asynchronous quote-request rejection is raised through OnError as a ForQuote error.
        /// </summary>
        private void Trader_OnErrRtnForQuoteInsert(InputForQuoteField pInputForQuote, global::Ctp.Core.ResponseInformation pRspInfo)
        {
            if (pInputForQuote == null || pRspInfo == null)
            {
                return;
            }
            OnError?.Invoke(TradeErrorType.ForQuote, pRspInfo.ErrorMsg);
        }

        /// <summary>
        /// Queries the account's quote requests without throttling, waiting up to 5 s.
        /// </summary>
        public ResultInfo<List<ForQuoteInfo>> GetForQuote()
        {
            if (trader == null)
            {
                return new ResultInfo<List<ForQuoteInfo>>(1, "连接已断开或未初始化，请重新登录", null);
            }

            int requestId = Interlocked.Increment(ref requestID);
            var data = new QryForQuoteField()
            {
                BrokerID = AdapterCfg.BrokerID,
                InvestorID = AdapterCfg.BrokerAccount,
            };
            int iResult = trader.ReqQryForQuote(data, requestId);
            if (iResult != 0)
            {
                return ReqError<List<ForQuoteInfo>>(iResult, "调用查询询价接口失败");
            }
            return waitFor.WaitFor<List<ForQuoteInfo>>(requestId.ToString(), 5000, "ReqQryForQuote", false);
        }

        /// <summary>
        /// Maps each quote request row and streams it. Any error fails the request as -1.
        /// </summary>
        private void Trader_OnRspQryForQuote(ForQuoteField pForQuote, global::Ctp.Core.ResponseInformation pRspInfo, int nRequestID, bool bIsLast)
        {
            if (pRspInfo != null && pRspInfo.ErrorID != 0)
            {
                waitFor.AddWhole<List<ForQuoteInfo>>(nRequestID.ToString(), -1, pRspInfo.ErrorMsg, null);
                return;
            }
            if (pForQuote != null)
            {
                var data = new ForQuoteInfo()
                {
                    Symbol = pForQuote.InstrumentID,
                    Exchange = ConvertHelper.GetExchange(pForQuote.ExchangeID),
                    InsertTime = ConvertHelper.ConvertDateTime(pForQuote.InsertDate, pForQuote.InsertTime),
                    StatusMsg = pForQuote.StatusMsg,
                    ForQuoteStatus = CTPConvert.GetForQuoteStatus(pForQuote.ForQuoteStatus),
                };
                waitFor.StepAdd(nRequestID.ToString(), data);
            }
            if (bIsLast)
            {
                waitFor.ComplateStepAdd<ForQuoteInfo>(nRequestID.ToString(), 0, "OK");
            }
        }

        #endregion 期权保证金

        #region 数字证书

        /// <summary>
        /// Each certificate operation hands AdapterCfg, and any argument, to ImportSMCertSDK and
        /// returns its result unchanged.
        /// </summary>
        public ResultInfo CertDelay()
        {
            return ImportSMCertSDK.CertDelay(AdapterCfg);
        }

        public ResultInfo CertEnroll()
        {
            return ImportSMCertSDK.CertEnroll(AdapterCfg);
        }

        public ResultInfo<List<SMCertInfo>> CertQuery()
        {
            return ImportSMCertSDK.CertQuery(AdapterCfg);
        }

        public ResultInfo CertRevoke(string certID)
        {
            return ImportSMCertSDK.CertRevoke(AdapterCfg, certID);
        }

        public ResultInfo ResetPin(string pin)
        {
            return ImportSMCertSDK.ResetPIN(AdapterCfg, pin);
        }

        #endregion 数字证书
    }
}
