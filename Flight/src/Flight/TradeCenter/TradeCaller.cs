/*
 * Wraps one trading counter adapter for one broker account, turning its blocking calls into tasks
 * and its callbacks into events tagged with that account. Load picks the adapter by counter type
 * and hooks its events, and Init logs in. After that, most query and order methods run through
 * CommonCallService, which raises paired capture events and checks each result for a lost
 * connection. An AccountNotLogin error or a result with ErrorNo 1 takes the caller out of
 * TradeCallerManager, and Stop or Dispose makes most later calls return -1. Contract statuses,
 * margins, the settlement flag and per-kind query counters are state kept between calls.
 */
using Flight.Base;
using Flight.Sdk.CapturePackage;
using Flight.TradeCenter.Strategy;
using Flight.TradeCore;
using Flight.TradeCore.Ctp;
using Flight.TradeCore.Fix;
using Flight.TradeCore.Simulation;
using Flight.TradeCore.UFX;
using Privotec.Util;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Jalsavan.Sdk;
using ResponseArg = Flight.Base.ResponseArg;
using NotifyCommands = Flight.Sdk.NotifyCommands;

namespace Flight.TradeCenter
{
    /// <summary>
    /// 单线程请求交易
    /// </summary>
    public class TradeCaller : ITradeCaller, IDisposable
    {
        /// <summary>
        /// Counter adapter created by Load; it is null before Load and after Dispose. Most public
        /// calls test it first, and a null here is what makes them answer "账号已退出".
        /// </summary>
        private ITradeAdapter adapter;
        /// <summary>
        /// Set by Stop. Unlike a null adapter it leaves the adapter object alive, so calls that
        /// test only adapter, such as the certificate calls, still reach it.
        /// </summary>
        private bool isStoped;
        /// <summary>
        /// These counters hold the number of in-flight queries of each kind. Each is raised before
        /// the query task starts and lowered in that task's finally block, and the Get method
        /// refuses a new query while its counter reads 2.
        /// </summary>
        private int _qryTransactionCount;
        private int _qryAssetCount;
        private int _qryPositionCount;
        private int _qryPositionDetailCount;
        private int _qryCombinePositionCount;
        private int _qryOrderCount;

        /// <summary>
        /// 接口类型
        /// </summary>
        public CounterType CounterType { get; private set; }

        /// <summary>
        /// True only between Load and the first Stop or Dispose.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return adapter != null && !isStoped;
            }
        }

        /// <summary>
        /// Null means confirmation is not known yet. SettlementInfoConfirm sets it to true, and back
        /// to null if the confirmation fails.
        /// </summary>
        public bool? SettlementConfirmed { get; private set; }

        /// <summary>
        /// Reads through to the current adapter, so the value changes when Load swaps adapters. The
        /// getter yields null without an adapter, while the setter needs Load to have run first.
        /// </summary>
        public TradeAdapterCfg AdapterCfg
        {
            get
            {
                return adapter?.AdapterCfg;
            }
            set
            {
                adapter.AdapterCfg = value;
            }
        }

        /// <summary>
        /// Attached to each account-tagged event raised here and used as the key when the caller
        /// removes itself from TradeCallerManager; Load sets it.
        /// </summary>
        public BrokerAccount BrokerAccount { get; set; }

        public event Action<BrokerAccount, OrderInfo> OnOrderChanged;

        public event Action<BrokerAccount, TransactionInfo> OnTransactionChanged;

        public event Action<BrokerAccount, TradeErrorType, string> OnError;

        public event Action<BrokerAccount, bool> HasInited;

        public event Action<BrokerAccount> OnBankBrokerChanged;

        public event Action<BrokerAccount, string> OnConnected;

        public event Action<BrokerAccount, string> OnDisConnected;

        public event Action<BrokerAccount, ExecOrderInfo> OnExecOrderChanged;

        public event Action<BrokerAccount, TradeMsg> Notify;

        /// <summary>
        /// 备兑锁定委托变化 (no counter adapter reports cover locks yet)
        /// </summary>
        public event Action<BrokerAccount, CoverLockInfo> CoverLockOrderChanged;

        /// <summary>
        /// 业务请求捕获事件
        /// </summary>
        public event Action<RequestArg> Requested;
        /// <summary>
        /// 业务响应捕获事件
        /// </summary>
        public event Action<ResponseArg> Responsed;

        /// <summary>
        /// 0 until the first connection event, then 1 after OnConnected and 2 after OnDisConnected.
        /// </summary>
        private int ConnectStatus { get; set; }

        /// <summary>
        /// Runs only if Dispose() was never called, since Dispose() suppresses finalization; it
        /// still releases the adapter through Dispose(false).
        /// </summary>
        ~TradeCaller()
        {
            Dispose(false);
        }


        /// <summary>
        /// Margins by symbol, filled from every row GetContractMargin gets back from the counter;
        /// cleared by Dispose and by ClearCommissionAndMarginCache.
        /// </summary>
        private ConcurrentDictionary<string, ContractMargin> marginDict = new ConcurrentDictionary<string, ContractMargin>();

        /// <summary>
        /// Trading status keyed by ContractStatusClass.Code, fed by QryInstrumentStatus
        /// notifications; GetContractStatus reads it with several fallback keys.
        /// </summary>
        private ConcurrentDictionary<string, TradeStatus> contractStatusDict = new ConcurrentDictionary<string, TradeStatus>();

        private readonly object _qryTransactionLock = new object();
        private readonly object _qryAssetLock = new object();
        private readonly object _qryPositionLock = new object();
        private readonly object _qryCombinePositionLock = new object();
        private readonly object _qryPositionDetailLock = new object(); //锁对象
        private readonly object _qryOrderLock = new object();
        /// <summary>
        /// Taken only around the settlement-information query in GetSettlementInfo, so concurrent
        /// callers reach the counter one at a time.
        /// </summary>
        private readonly object _qrySettlementLock = new object();

        /// <summary>
        /// 账户模式，使用成员账户，若一个账户被多个人使用，其中有简介使用和直接使用，由于T+D不支持多客户端登录，则优先使用直接行为
        /// </summary>
        public List<UseTraderMember> UseMembers { get; private set; } = new List<UseTraderMember>();
        /// <summary>
        /// 构造
        /// </summary>
        public TradeCaller(UseTraderMember member)
        {
            // Replaces the initial empty list, so a new caller starts with exactly the one member
            // given.
            UseMembers = new List<UseTraderMember>() { member };
        }

        /// <summary>
        /// May be called again on a live caller. The old adapter is disposed before the new one is
        /// created, which also drops the statuses and margins cached from it.
        /// </summary>
        public void Load(CounterType counterType, BrokerAccount account)
        {
            // 销毁原有交易适配器
            if (adapter != null)
            {
                // Dispose clears contractStatusDict and marginDict and sets adapter to null;
                // CreateAdapter then installs the new one.
                Dispose();
            }

            CreateAdapter(counterType);

            //设置交易服务类型            
            CounterType = counterType;

            BrokerAccount = account;

            // Handlers are hooked here, before Init runs, so login-time callbacks such as
            // HasInited and OnConnected are forwarded. Each handler reads BrokerAccount when it
            // fires, which is why the account is set first.
            adapter.OnError += Adapter_OnError;
            adapter.OnOrderChanged += Adapter_OnOrderChanged;
            adapter.OnTransactionChanged += Adapter_OnTradeChanged;
            adapter.HasInited += Adapter_HasInited;
            adapter.OnBankBrokerChanged += Adapter_OnBankBrokerChanged;
            adapter.OnConnected += Adapter_OnConnected;
            adapter.OnDisConnected += Adapter_OnDisConnected;
            adapter.Notify += Adapter_Notify;

            // Only option-capable adapters raise exec-order changes; with any other adapter this
            // class never raises OnExecOrderChanged.
            var optAdapter = adapter as IOptTradeAdapter;
            if (optAdapter != null)
            {
                optAdapter.OnExecOrderChanged += OptAdapter_OnExecOrderChanged;
            }
        }

        /// <summary>
        /// Maps the counter type to a concrete adapter. KSYS gets KSFTTradeAdapter, and any type
        /// not listed falls back to CTPTradeAdapter, so Load always ends with an adapter rather
        /// than null.
        /// </summary>
        private void CreateAdapter(CounterType counterType)
        {
            switch (counterType)
            {
                case CounterType.CTP:
                    this.adapter = new CTPTradeAdapter();
                    break;
                case CounterType.UFX:
                    this.adapter = new UFXTradeAdapter();
                    break;
                case CounterType.KSYS:
                    this.adapter = new KSFTTradeAdapter();
                    break;
                case CounterType.FIX:
                    this.adapter = new FIXTradeAdapter();
                    break;
                case CounterType.SIM_TRADE:
                    this.adapter = new SimTradeAdapter();
                    break;
                case CounterType.SIM_TRADE2:
                    this.adapter = new SimTradeAdapter2();
                    break;
                case CounterType.XONE_TRADE:
                    this.adapter = new XOneTradeAdapter();
                    break;
                case CounterType.Femas:
                    this.adapter = new FemasTradeAdapter();
                    break;
                default:
                    this.adapter = new CTPTradeAdapter();
                    break;

            }
        }

        /// <summary>
        /// Status messages are stored before Notify fires, so a subscriber that calls
        /// GetContractStatus from its handler already sees the new status. Other message types pass
        /// through untouched.
        /// </summary>
        private void Adapter_Notify(TradeMsg msg)
        {
            if (msg.MsgType == TradeMsgType.QryInstrumentStatus)
            {
                SaveContractStatus(msg.Data);
            }

            Notify?.Invoke(BrokerAccount, msg);
        }

        /// <summary>
        /// Sets the status, writes the trade log, posts a user-facing line, then forwards addr
        /// unchanged. The first three characters of addr are dropped only in the trade log line.
        /// </summary>
        private void Adapter_OnDisConnected(string addr)
        {
            ConnectStatus = 2;
            LogHelper.Trade.LogWarn($"{ BrokerAccount } OnDisConnected...{ addr.Substring(3) }");

            NotifyCommands.Instance.InvokePrintLogMessage($"交易连接被断开", BrokerAccount);

            OnDisConnected?.Invoke(BrokerAccount, addr);
        }

        /// <summary>
        /// Mirror of the disconnect handler, with status 1.
        /// </summary>
        private void Adapter_OnConnected(string addr)
        {
            ConnectStatus = 1;
            LogHelper.Trade.LogInfo("OnConnected..." + addr.Substring(3));

            NotifyCommands.Instance.InvokePrintLogMessage($"交易已连接", BrokerAccount);

            OnConnected?.Invoke(BrokerAccount, addr);
        }

        private void Adapter_OnBankBrokerChanged()
        {
            OnBankBrokerChanged?.Invoke(BrokerAccount);
        }

        private void Adapter_HasInited(bool inited)
        {
            HasInited?.Invoke(BrokerAccount, inited);
        }

        /// <summary>
        /// ProductClass is derived from the symbol through Code_F before any subscriber sees the
        /// trade. The trade then goes out twice: as itself on OnTransactionChanged, and wrapped as
        /// a one-item message marked IsLast on TransactionNotify. After that, a log line with side,
        /// offset, price and volume is posted.
        /// </summary>
        private void Adapter_OnTradeChanged(TransactionInfo trade)
        {
            var code = new Code_F(trade.Symbol);
            trade.ProductClass = code.ProductClass;

            OnTransactionChanged?.Invoke(BrokerAccount, trade);
            TransactionNotify?.Invoke(BrokerAccount, new TransactionTradeMsg { MsgType = TradeMsgType.TransactionInfo, Data = new List<TransactionInfo> { trade }, IsLast = true });

            var message = $"成交 {trade.Symbol} {trade.OrderSide.GetEnumDescription()} {trade.Offset.GetEnumDescription()} {trade.Price} {trade.Volume}手";
            NotifyCommands.Instance.InvokePrintLogMessage(message, BrokerAccount);
        }

        /// <summary>
        /// ProductClass is filled the same way as for trades. The order is then filed under its
        /// ParentOrderID with OrderParentManager before OnOrderChanged fires, so handlers can
        /// already look it up by parent.
        /// </summary>
        private void Adapter_OnOrderChanged(OrderInfo order)
        {
            var code = new Code_F(order.Symbol);
            order.ProductClass = code.ProductClass;

            OrderParentManager.AddOrder(order.ParentOrderID, BrokerAccount, order.OrderID);
            OnOrderChanged?.Invoke(BrokerAccount, order);
        }

        private void OptAdapter_OnExecOrderChanged(ExecOrderInfo execOrder)
        {
            OnExecOrderChanged?.Invoke(BrokerAccount, execOrder);

            string message = $"行权 {execOrder.Status.GetEnumDescription()} {execOrder.Symbol} {execOrder.Quantity}手";
            NotifyCommands.Instance.InvokePrintLogMessage(message, BrokerAccount);
        }

        /// <summary>
        /// Every error is shown in the user log and then forwarded. AccountNotLogin also ends the
        /// caller once the OnError subscribers have returned: Stop sets isStoped first, and then
        /// the caller is removed for all members. Any reference still held therefore answers -1
        /// afterwards.
        /// </summary>
        private void Adapter_OnError(TradeErrorType tradeError, string message)
        {
            NotifyCommands.Instance.InvokePrintLogMessage(message, BrokerAccount);

            OnError?.Invoke(BrokerAccount, tradeError, message);

            // 交易连接错误 移除该账户 后续通知界面账户已退出
            if (tradeError == TradeErrorType.AccountNotLogin)
            {
                this.Stop();
                TradeCallerManager.RemoveTradeCaller(BrokerAccount, UseTraderMember.All, false);
            }
        }

        /// <summary>
        /// 异步登录交易
        /// </summary>
        /// <returns></returns>
        public async Task<ResultInfo> Init()
        {
            // A stopped or disposed caller answers -1 without touching the adapter.
            if (adapter == null || isStoped)
            {
                return new ResultInfo(-1, "账号已退出");
            }

            // Under the same condition that makes GetContractInfo serve
            // QuerySupport.ContractInfosFromQuotes, the adapter cache is told not to initialise
            // its own contract infos during login. InitAdapterContractInfos can fill ContractDict
            // instead.
            if (this.IsGetContractInfosFromPrivotec())
            {
                ITradeCache cache = adapter as ITradeCache;

                if (cache != null)
                {
                    cache.IsInitContractInfos = false;
                }
            }

            // 登录交易
            return await Task.Run(() =>
            {
                // adapter.Init blocks, so it runs on a pool thread; with ConfigureAwait(false) the
                // awaiting caller resumes on whichever thread completes it.
                return adapter.Init();
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Opens the counter's connection without logging in (the address speed test); OnConnected
        /// tells when it is up.
        /// </summary>
        public void Connect()
        {
            // Does nothing without an adapter; unlike the query calls, it does not check isStoped.
            adapter?.Connect();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposing flag is not consulted, so Dispose() and the finalizer both clear the
        /// caches and dispose the adapter. Setting adapter to null makes a repeated Dispose skip
        /// the adapter and makes most later calls answer -1.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            contractStatusDict.Clear();
            marginDict.Clear();

            if (adapter != null)
            {
                adapter.Dispose();
                adapter = null;
            }
        }

        /// <summary>
        /// Stops the adapter but keeps the object, so AdapterCfg stays readable and Dispose can
        /// still release it later.
        /// </summary>
        public void Stop()
        {
            isStoped = true;
            if (adapter != null)
            {
                adapter.Stop();
            }
        }

        /// <summary>
        /// Payloads that are not a ContractStatusClass are ignored. A repeated code overwrites the
        /// earlier status, so the last notification wins.
        /// </summary>
        private void SaveContractStatus(object data)
        {
            var status = data as ContractStatusClass;
            if (status == null) return;

            contractStatusDict.AddOrUpdate(status.Code, status.Status, (x, y) => status.Status);
        }

        /// <summary>
        /// Tries the symbol exactly as given first; only on a miss is it parsed into Code_F for the
        /// variety-level keys.
        /// </summary>
        public TradeStatus GetContractStatus(string symbol)
        {
            if (contractStatusDict.TryGetValue(symbol, out var status))
            {
                return status;
            }

            return GetContractStatus(new Code_F(symbol));
        }

        /// <summary>
        /// Lookup order: the variety code; for FIX counters, the variety code in upper case; for
        /// futures, the future variety code with "O" appended and then without it. For example, if
        /// only V is stored and V is the future variety code, the earlier keys and V+"O" miss and
        /// V's status is returned. When no key matches, the result is NotTrading rather than an
        /// error.
        /// </summary>
        public TradeStatus GetContractStatus(Code_F code)
        {
            var symbol = code.GetVarietyCode();
            if (contractStatusDict.TryGetValue(symbol, out var status))
            {
                return status;
            }

            if (CounterType == CounterType.FIX)
            {
                symbol = symbol.ToUpper();
                if (contractStatusDict.TryGetValue(symbol, out status))
                {
                    return status;
                }
            }

            if (code.ProductClass == ProductClass.Futures)
            {
                symbol = code.GetFutureVarietyCode();
                if (contractStatusDict.TryGetValue(symbol + "O", out status))
                {
                    return status;
                }

                if (contractStatusDict.TryGetValue(symbol, out status))
                {
                    return status;
                }
            }

            return TradeStatus.NotTrading;
        }

        /// <summary>
        /// 查询合约信息
        /// </summary>
        /// <returns></returns>
        public async Task<ResultInfo<List<ContractInfo>>> GetContractInfo(Flight.Base.GetContractArg arg)
        {
            if (adapter == null || isStoped)
            {
                return new ResultInfo<List<ContractInfo>>(-1, "账号已退出", null);
            }

            // When this holds, the adapter is not asked at all, and the answer is built
            // synchronously from the quote-side list.
            if (this.IsGetContractInfosFromPrivotec())
            {
                return GetContractInfosFromPrivotec(arg);
            }

            return await Task.Run(() =>
            {
                return adapter.GetContractInfo(arg);
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Filters QuerySupport.ContractInfosFromQuotes by the argument. With a non-empty list and
        /// Exchange NONE, Symbol is ignored: ProductClass All returns the whole list, and any other
        /// class returns only its members. Otherwise a non-blank Symbol must match exactly, or the
        /// result is -1 "未找到该合约". Any other combination, such as a set Exchange with a blank
        /// Symbol, returns the whole list unfiltered. For example, an empty list with Symbol "X"
        /// gives -1.
        /// </summary>
        public ResultInfo<List<ContractInfo>> GetContractInfosFromPrivotec(GetContractArg arg)
        {

            if (arg == null)
            {
                return new ResultInfo<List<ContractInfo>>(-1, "参数为空", null);
            }

            var infos = Jalsavan.Sdk.QuerySupport.ContractInfosFromQuotes;
            if (infos.Count > 0 && arg.Exchange == Exchange_F.NONE)
            {
                if (arg.ProductClass == ProductClass.All)
                {
                    return new ResultInfo<List<ContractInfo>>(0, "OK", infos);
                }
                // FindAll builds a new list holding only contracts of the asked class.
                return new ResultInfo<List<ContractInfo>>(0, "OK", infos.FindAll(r => r.ProductClass == arg.ProductClass));
            }
            else if (!string.IsNullOrWhiteSpace(arg.Symbol))
            {
                var info = infos.Find(x => x.Symbol == arg.Symbol);
                if (info == null)
                {
                    return new ResultInfo<List<ContractInfo>>(-1, "未找到该合约", null);
                }
                return new ResultInfo<List<ContractInfo>>(0, "OK", new List<ContractInfo>() { info });
            }
            return new ResultInfo<List<ContractInfo>>(0, "OK", infos);
        }

        /// <summary>
        /// Indexes the given contracts by Symbol and hands the whole dictionary to the adapter
        /// cache, replacing the one it had. A repeated symbol keeps the last entry: for A then B
        /// with the same symbol, the dictionary holds B. Adapters without ITradeCache ignore the
        /// call.
        /// </summary>
        public void InitAdapterContractInfos(List<ContractInfo> infos)
        {
            if (!(this.adapter is ITradeCache cache))
            {
                return;
            }
            Dictionary<string, ContractInfo> dic = new Dictionary<string, ContractInfo>();
            foreach (var info in infos)
            {
                if (!dic.ContainsKey(info.Symbol))
                {
                    dic.Add(info.Symbol, info);
                }
                else
                {
                    dic[info.Symbol] = info;
                }
            }
            cache.ContractDict = dic;
        }

        /// <summary>
        /// 查询合约保证金
        /// </summary>
        /// <returns></returns>
        public async Task<ResultInfo<List<ContractMargin>>> GetContractMargin(GetContractMarginArg arg)
        {
            if (adapter == null || isStoped)
            {
                return new ResultInfo<List<ContractMargin>>(-1, "账号已退出", null);
            }

            // A symbol already in marginDict is answered from memory, without capture events or
            // CheckResult, and the answer holds just that one margin in a ResultInfo built with
            // the parameterless constructor. A blank symbol always goes to the counter.
            if (!string.IsNullOrWhiteSpace(arg.Symbol) && marginDict.TryGetValue(arg.Symbol, out var margin))
            {
                return new ResultInfo<List<ContractMargin>>()
                {
                    Data = new List<ContractMargin>() { margin }
                };
            }

            return await Task.Run(() =>
            {
                // Each returned row is cached under its own symbol with the last write winning, so
                // a query for one symbol can fill entries for others. This path calls the adapter
                // directly rather than through CommonCallService.
                var result = adapter.GetContractMargin(arg);
                result.Data?.ForEach(x =>
                {
                    marginDict.AddOrUpdate(x.Symbol, x, (key, value) =>
                    {
                        return x;
                    });
                });
                return result;
            }).ConfigureAwait(false);
        }

        public async Task<ResultInfo<List<OptionTradeCost>>> GetOptionMargin(GetOptionTradeCostArg arg)
        {
            // Only IOptTradeAdapter counters answer. A missing adapter also makes the cast null
            // and gets the same "not supported" -1.
            var optAdapter = adapter as IOptTradeAdapter;
            if (optAdapter == null || isStoped)
            {
                return new ResultInfo<List<OptionTradeCost>>(-1, "不支持期权保证金查询", null);
            }

            return await Task.Run(() =>
            {
                return optAdapter.GetOptionTradeCost(arg);
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// 查询合约手续费
        /// </summary>
        /// <returns></returns>
        public async Task<ResultInfo<List<ContractCommision>>> GetContractCommision(GetContractCommisionArg arg)
        {
            if (adapter == null || isStoped)
            {
                return new ResultInfo<List<ContractCommision>>(-1, "账号已退出", null);
            }

            // Commissions are neither cached nor captured; every call goes straight to the
            // adapter.
            return await Task.Run(() =>
            {
                return adapter.GetContractCommision(arg);
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// 查询资金
        /// </summary>
        /// <returns></returns>
        public async Task<ResultInfo<AssetInfo>> GetAssestInfo()
        {
            if (adapter == null || isStoped)
            {
                return new ResultInfo<AssetInfo>(-1, "账号已退出", null);
            }

            // At most two queries of a kind run at once: a third returns -1 and issues no query
            // until one of them ends.
            if (_qryAssetCount >= 2)
            {
                return new ResultInfo<AssetInfo>(-1, "exist asset querying...", null);
            }

            // The counter rises here, before the task starts, and falls in the task's finally, so
            // it covers the whole adapter call even when that call throws.
            Interlocked.Increment(ref _qryAssetCount);
            // LongRunning asks the default scheduler for a dedicated thread, keeping a slow
            // counter query off the thread pool.
            return await Task.Factory.StartNew(() =>
            {
                // 调用服务
                try { return CommonCallService(BusinessType.GetAssestInfo, adapter.GetAssestInfo); } finally { Interlocked.Decrement(ref _qryAssetCount); }

            }, TaskCreationOptions.LongRunning).ConfigureAwait(false);

        }

        /// <summary>
        /// 查询委托信息
        /// </summary>
        /// <returns></returns>
        public async Task<ResultInfo<List<OrderInfo>>> GetOrderInfo()
        {
            if (adapter == null || isStoped)
            {
                return new ResultInfo<List<OrderInfo>>(-1, "账号已退出", null);
            }

            if (_qryOrderCount >= 2)//已有查询在查了，直接返回结果
            {
                return new ResultInfo<List<OrderInfo>>(-1, "exist order querying...", null);
            }

            // The refusal above carries no order data, so a refused caller has to query again
            // later rather than share another call's result.
            Interlocked.Increment(ref _qryOrderCount);
            return await Task.Factory.StartNew(() =>
            {
                // 调用服务
                try { return CommonCallService(BusinessType.GetOrderInfo, adapter.GetOrderInfo); } finally { Interlocked.Decrement(ref _qryOrderCount); }

            }, TaskCreationOptions.LongRunning).ConfigureAwait(false);
        }

        /// <summary>
        /// 查询持仓信息
        /// </summary>
        /// <returns></returns>
        public async Task<ResultInfo<List<PositionInfo>>> GetPositionInfo(bool useTrafficControl = true, bool isRequestArbitrage = false)
        {

            // This public overload is the one that fills ProductClass. It routes to the
            // combined-position query when isRequestArbitrage is set and to the plain one
            // otherwise.
            if (adapter == null || isStoped)
            {
                return new ResultInfo<List<PositionInfo>>(-1, "账号已退出", null);
            }

            // 调用服务
            var rt = isRequestArbitrage ? await GetCombinePositionInfo(useTrafficControl) : await GetPositionInfo(useTrafficControl);
            // Only successful results are touched; a null Data becomes an empty list, so callers
            // can iterate without a null check.
            if (!rt.IsError)
            {
                // 查询结果里补齐ProductClass
                rt.Data = rt.Data ?? new List<PositionInfo>();
                rt.Data.ForEach(x => { x.ProductClass = new Code_F(x.Symbol).ProductClass; });
            }

            return rt;
        }

        /// <summary>
        /// 查询持仓信息
        /// </summary>
        /// <returns></returns>
        public async Task<ResultInfo<List<PositionInfo>>> GetPositionInfo(bool useTrafficControl = true)
        {
            // With useTrafficControl false the limit is skipped, but the counter still rises and
            // falls, so such calls can push traffic-controlled calls past 2. This overload checks
            // neither adapter nor isStoped itself. The one-argument call above resolves here
            // because C# prefers the overload that needs no defaulted arguments.
            if (useTrafficControl && _qryPositionCount >= 2)
            {
                return new ResultInfo<List<PositionInfo>>(-1, "exist position querying...", null);
            }

            Interlocked.Increment(ref _qryPositionCount);
            // adapter.GetPositionInfo(false) asks for plain positions; the combined query passes
            // true, and both are captured as BusinessType.GetPosition.
            return await Task.Factory.StartNew(() =>
            {
                // 调用服务
                try { return CommonCallService(BusinessType.GetPosition, () => adapter.GetPositionInfo(false)); } finally { Interlocked.Decrement(ref _qryPositionCount); }

            }, TaskCreationOptions.LongRunning).ConfigureAwait(false);
        }

        /// <summary>
        /// 查询持仓明细信息
        /// </summary>
        /// <param name="useTrafficControl"></param>
        /// <returns></returns>
        public async Task<ResultInfo<List<PositionDetail>>> GetPositionDetail(bool useTrafficControl = true)
        {
            // Follows the same pattern as the position query: the stopped check, then the raw
            // detail query without arbitrage, then ProductClass filled on a successful result.
            if (adapter == null || isStoped)
            {
                return new ResultInfo<List<PositionDetail>>(-1, "账号已退出", null);
            }

            // Passing false explicitly selects the two-parameter overload, which returns the
            // adapter rows as they are.
            var rt = await GetPositionDetail(useTrafficControl, false);
            if (!rt.IsError)
            {
                // 查询结果里补齐ProductClass
                rt.Data = rt.Data ?? new List<PositionDetail>();
                rt.Data.ForEach(x => { x.ProductClass = new Code_F(x.Symbol).ProductClass; });
            }

            return rt;
        }

        /// <summary>
        /// 查询持仓明细信息
        /// </summary>
        /// <returns></returns>
        public async Task<ResultInfo<List<PositionDetail>>> GetPositionDetail(bool useTrafficControl = true, bool isRequestArbitrage = false)
        {
            // Also reached directly from GetPositionDetail(GetPositionInfoArg), whose results
            // therefore come back without ProductClass filled and without the adapter or stopped
            // check.
            if (useTrafficControl && _qryPositionDetailCount >= 2)
            {
                return new ResultInfo<List<PositionDetail>>(-1, "exist position querying...", null);
            }

            Interlocked.Increment(ref _qryPositionDetailCount);
            return await Task.Factory.StartNew(() =>
            {
                // 调用服务
                try { return CommonCallService(BusinessType.GetPositionDetail, () => adapter.GetPositionDetail(isRequestArbitrage)); } finally { Interlocked.Decrement(ref _qryPositionDetailCount); }

            }, TaskCreationOptions.LongRunning).ConfigureAwait(false);
        }

        /// <summary>
        /// 查询组合持仓信息
        /// </summary>
        /// <returns></returns>
        private async Task<ResultInfo<List<PositionInfo>>> GetCombinePositionInfo(bool useTrafficControl = true)
        {
            // Has its own counter, so combined and plain position queries are limited separately,
            // even though both are captured under the same business type.
            if (useTrafficControl && _qryCombinePositionCount >= 2)
            {
                return new ResultInfo<List<PositionInfo>>(-1, "exist combineposition querying...", null);
            }

            Interlocked.Increment(ref _qryCombinePositionCount);
            return await Task.Factory.StartNew(() =>
            {
                // 调用服务
                try { return CommonCallService(BusinessType.GetPosition, () => adapter.GetPositionInfo(true)); } finally { Interlocked.Decrement(ref _qryCombinePositionCount); }

            }, TaskCreationOptions.LongRunning).ConfigureAwait(false);
        }

        /// <summary>
        /// 查询交易信息
        /// </summary>
        /// <returns></returns>
        public async Task<ResultInfo<List<TransactionInfo>>> GetTransactionInfo()
        {
            if (adapter == null || isStoped)
            {
                return new ResultInfo<List<TransactionInfo>>(-1, "账号已退出", null);
            }


            // Same limit of two, but this query runs on a pool thread through Task.Run instead of
            // a dedicated thread.
            if (_qryTransactionCount >= 2)
            {
                return new ResultInfo<List<TransactionInfo>>(-1, "exist trade querying...", null);
            }

            Interlocked.Increment(ref _qryTransactionCount);
            return await Task.Run(() =>
            {
                // 调用服务
                try { return CommonCallService(BusinessType.GetTradeInfo, adapter.GetTransactionInfo); } finally { Interlocked.Decrement(ref _qryTransactionCount); }

            }).ConfigureAwait(false);
        }

        /// <summary>
        /// 获取交易所公告（包含郑州商品交易所的用户自查报告）
        /// 
        /// </summary>
        /// <returns></returns>
        public async Task<ResultInfo<List<string>>> GetNoticeInfo()
        {
            if (adapter == null || isStoped)
            {
                return new ResultInfo<List<string>>(-1, "账号已退出", null);
            }

            // Not limited; every call reaches the counter.
            return await Task.Run(() =>
            {
                // 调用服务
                return CommonCallService(BusinessType.GetNoticeInfo, adapter.GetNoticeInfo);

            }).ConfigureAwait(false);
        }

        /// <summary>
        /// 获取当前的交易结算信息 
        /// </summary>
        /// <returns></returns>
        public async Task<ResultInfo<string>> GetSettlementInfo(GetSettlementInfoArg arg)
        {
            if (adapter == null || isStoped)
            {
                return new ResultInfo<string>(-1, "账号已退出", null);
            }

            // Once SettlementConfirmed has a value, no query is made and an empty string comes
            // back as Data. Only while the flag is null is the counter asked.
            return await Task.Run(() =>
            {
                if (SettlementConfirmed == null)
                {
                    //double check for reset
                    lock (_qrySettlementLock)
                    {
                        return CommonCallService(BusinessType.GetSettlementInfo, () => adapter.GetSettlementInfo(arg));
                    }
                }
                else
                {
                    return new ResultInfo<string>()
                    { Data = "" };
                }
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// 查询结算信息确认
        /// </summary>
        /// <returns></returns>
        public async Task<ResultInfo<int>> GetSettlementInfoConfirm()
        {
            if (adapter == null || isStoped)
            {
                return new ResultInfo<int>(-1, "账号已退出", default(int));
            }

            // A known flag is answered locally, and true gives Data 0 with ErrorNo 0. Only an
            // unknown flag sends a query, and that query's result does not change the flag.
            if (SettlementConfirmed.HasValue)
            {
                return new ResultInfo<int>(0, "OK", SettlementConfirmed.Value ? 0 : -1);
            }


            return await Task.Run(() =>
             {
                 return CommonCallService(BusinessType.SettlementInfoConfirm, () => adapter.GetSettlementInfoConfirm());
             }).ConfigureAwait(false);

        }

        /// <summary>
        /// 查询银行余额
        /// </summary>
        /// <returns></returns>
        public async Task<ResultInfo<double>> GetBankBalance(GetBankBalanceArg arg)
        {
            if (adapter == null || isStoped)
            {
                return new ResultInfo<double>(-1, "账号已退出", default(double));
            }

            return await Task.Run(() =>
             {
                 // The argument reaches the adapter through the closure; this CommonCallService
                 // overload records no Args in the request event.
                 return CommonCallService(BusinessType.GetBankBalance, () => adapter.GetBankBalance(arg));
             }).ConfigureAwait(false);
        }

        /// <summary>
        /// C 期货公司银行编码查询
        /// </summary>
        /// <returns></returns>
        public async Task<ResultInfo<List<ContractBank>>> GetContractBanks()
        {
            if (adapter == null || isStoped)
            {
                return new ResultInfo<List<ContractBank>>(-1, "账号已退出", null);
            }

            return await Task.Run(() =>
            {
                return CommonCallService(BusinessType.GetContractBanks, adapter.GetContractBanks);
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// 请求查询转账流水
        /// </summary>
        /// <returns></returns>
        public async Task<ResultInfo<List<TransferSerial>>> GetTransferSerial(GetTransferSerialArg arg)
        {
            if (adapter == null || isStoped)
            {
                return new ResultInfo<List<TransferSerial>>(-1, "账号已退出", null);
            }

            return await Task.Run(() =>
            {
                return CommonCallService(BusinessType.GetTransferSerial, () => adapter.GetTransferSerial(arg));
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// 获取投资者信息
        /// </summary>
        /// <returns></returns>
        public async Task<ResultInfo<InvestorInfo>> GetInvestorInfo()
        {
            if (adapter == null || isStoped)
            {
                return new ResultInfo<InvestorInfo>(-1, "账号已退出", null);
            }

            // Runs on a dedicated thread like the limited queries, but has no in-flight limit.
            return await Task.Factory.StartNew(() =>
            {
                return CommonCallService(BusinessType.GetInvestorInfo, adapter.GetInvestorInfo);
            }, TaskCreationOptions.LongRunning).ConfigureAwait(false);
        }

        /// <summary>
        /// 请求修改资金账户密码
        /// </summary>
        /// <returns></returns>
        public async Task<ResultInfo> ModifyFundAccountPassword(ModifyPasswordArg arg)
        {
            if (adapter == null || isStoped)
            {
                return new ResultInfo(-1, "账号已退出");
            }

            return await Task.Run(() =>
            {
                // Its result goes through CheckResult like any other call, so ErrorNo 1 here also
                // removes the caller.
                return CommonCallService(BusinessType.ModifyFundAccountPassword, () => adapter.ModifyFundAccountPassword(arg));
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// 请求修改期货账户密码
        /// </summary>
        /// <returns></returns>
        public async Task<ResultInfo> ModifyUserPassword(ModifyPasswordArg arg)
        {
            if (adapter == null || isStoped)
            {
                return new ResultInfo(-1, "账号已退出");
            }

            return await Task.Run(() =>
            {
                return CommonCallService(BusinessType.ModifyUserPassword, () => adapter.ModifyUserPassword(arg));
            }).ConfigureAwait(false);


        }

        /// <summary>
        /// 请求银行到期货转账
        /// </summary>
        /// <returns></returns>
        public async Task<ResultInfo> ReqBankToBroker(BankBrokerTransferArg arg)
        {
            if (adapter == null || isStoped)
            {
                return new ResultInfo(-1, "账号已退出");
            }

            return await Task.Run(() =>
            {
                // Transfers are neither limited nor serialised; two calls issue two requests.
                return CommonCallService(BusinessType.ReqBankToBroker, () => adapter.ReqBankToBroker(arg));
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// 请求期货到银行转账
        /// </summary>
        /// <returns></returns>
        public async Task<ResultInfo> ReqBrokerToBank(BankBrokerTransferArg arg)
        {
            if (adapter == null || isStoped)
            {
                return new ResultInfo(-1, "账号已退出");
            }

            return await Task.Run(() =>
            {
                return CommonCallService(BusinessType.ReqBrokerToBank, () => adapter.ReqBrokerToBank(arg));
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Registers the parent order, stamps its ID on the request, then sends it. On ErrorNo 0
        /// the order ID returned in Data is filed under the parent; on failure the parent stays
        /// registered with no child from this call. Adapter_OnOrderChanged also calls AddOrder for
        /// orders carrying a ParentOrderID.
        /// </summary>
        public async Task<ResultInfo<string>> MultiSendOrder(SendOrderArg arg, ParentOrder parentOrder)
        {
            OrderParentManager.AddParentOrder(parentOrder);
            arg.ParentOrderID = parentOrder.ParentOrderID;
            var rt = await this.SendOrder(arg);
            if (rt.ErrorNo == 0) OrderParentManager.AddOrder(parentOrder.ParentOrderID, BrokerAccount, rt.Data);
            return rt;
        }

        /// <summary>
        /// 请求委托下单
        /// </summary>
        /// <returns></returns>
        public async Task<ResultInfo<string>> SendOrder(SendOrderArg arg)
        {
            if (adapter == null || isStoped)
            {
                return new ResultInfo<string>(-1, "账号已退出", null);
            }

            // Manual orders are refused while a strategy holds the symbol, and the error result
            // from OrderLockedByStragety is returned unchanged. Orders whose SourceType is
            // STRATEGY skip the check.
            if (arg.SourceType != TradeType.STRATEGY)
            {
                var ret = StrategyManager.OrderLockedByStragety(arg.Symbol);
                if (ret.IsError)
                {
                    return ret;
                }
            }

            var result = await Task.Run(() =>
            {
                return CommonCallService(BusinessType.SendOrder, () => adapter.SendOrder(arg));
            }).ConfigureAwait(false);

            // Failures are also posted to the user log, after CommonCallService has already passed
            // them through CheckResult.
            if (result.IsError)
            {
                NotifyCommands.Instance.InvokePrintLogMessage("委托失败 原因：" + result.ErrorMsg, BrokerAccount);
            }

            return result;
        }

        /// <summary>
        /// 请求取消订单
        /// </summary>
        /// <returns></returns>
        public async Task<ResultInfo> CancelOrder(CancelOrderArg arg)
        {
            if (adapter == null || isStoped)
            {
                return new ResultInfo(-1, "账号已退出");
            }

            // Same strategy lock as SendOrder, keyed by arg.Symbol; a cancel for a locked symbol
            // never reaches the counter.
            if (arg.SourceType != TradeType.STRATEGY)
            {
                var ret = StrategyManager.OrderLockedByStragety(arg.Symbol);
                if (ret.IsError)
                {
                    return ret;
                }
            }

            var result = await Task.Run(() =>
            {
                return CommonCallService(BusinessType.CancelOrder, () => adapter.CancelOrder(arg));
            }).ConfigureAwait(false);

            if (result.IsError)
            {
                NotifyCommands.Instance.InvokePrintLogMessage("撤单失败 原因：" + result.ErrorMsg, BrokerAccount);
            }

            return result;
        }

        /// <summary>
        /// 请求结算信息确认
        /// </summary>
        /// <returns></returns>
        public async Task<ResultInfo> SettlementInfoConfirm()
        {
            if (adapter == null || isStoped)
            {
                return new ResultInfo(-1, "账号已退出");
            }

            // The flag becomes true before the request runs, and unknown again if the request
            // fails. While it is true, GetSettlementInfoConfirm answers 0 without asking the
            // counter, and GetSettlementInfo skips its query.
            SettlementConfirmed = true;
            return await Task.Run(() =>
            {
                // Captured as BusinessType.SmcInfoOperation, not SettlementInfoConfirm, which is
                // the type the confirm query uses.
                var result = CommonCallService(BusinessType.SmcInfoOperation, adapter.SettlementInfoConfirm);
                if (result.IsError)
                {
                    SettlementConfirmed = null;
                }
                return result;
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// 请求获取CFMMC交易账户Token
        /// </summary>
        /// <returns></returns>
        public async Task<ResultInfo<CFMMCTradingAccount>> GetCFMMCTradingAccountToken()
        {
            if (adapter == null || isStoped)
            {
                return new ResultInfo<CFMMCTradingAccount>(-1, "账号已退出", null);
            }

            return await Task.Run(() =>
            {
                return CommonCallService(BusinessType.GetCFMMCTradingAccountToken, adapter.GetCFMMCTradingAccountToken);
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// 查询期权行权单
        /// </summary>
        /// <returns></returns>
        public async Task<ResultInfo<List<ExecOrderInfo>>> GetExecOrder()
        {
            if (adapter == null || isStoped)
            {
                return new ResultInfo<List<ExecOrderInfo>>(-1, "账号已退出", null);
            }

            // Option calls need an IOptTradeAdapter; other counters get -1 without any capture
            // event.
            var optTrade = adapter as IOptTradeAdapter;
            if (optTrade == null)
            {
                return new ResultInfo<List<ExecOrderInfo>>(-1, "暂不支持期权交易", null);
            }

            return await Task.Run(() =>
            {
                return CommonCallService(BusinessType.GetExecOrder, optTrade.GetExecOrder);
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// 请求期权行权
        /// </summary>
        /// <returns></returns>
        public async Task<ResultInfo<string>> SendExecOrder(SendExecOrderArg arg)
        {
            if (adapter == null || isStoped)
            {
                return new ResultInfo<string>(-1, "账号已退出", null);
            }

            var optTrade = adapter as IOptTradeAdapter;
            if (optTrade == null)
            {
                return new ResultInfo<string>(-1, "暂不支持期权交易", null);
            }

            var result = await Task.Run(() =>
            {
                return CommonCallService(BusinessType.SendExecOrder, () => optTrade.SendExecOrder(arg));
            }).ConfigureAwait(false);

            // Failures are posted to the user log, as for orders and cancels.
            if (result.IsError)
            {
                NotifyCommands.Instance.InvokePrintLogMessage("行权失败 原因：" + result.ErrorMsg, BrokerAccount);
            }

            return result;
        }

        /// <summary>
        /// 请求撤销期权行权
        /// </summary>
        /// <returns></returns>
        public async Task<ResultInfo> CancelExecOrder(CancelExecOrderArg arg)
        {
            if (adapter == null || isStoped)
            {
                return new ResultInfo(-1, "账号已退出");
            }

            var optTrade = adapter as IOptTradeAdapter;
            if (optTrade == null)
            {
                return new ResultInfo(-1, "暂不支持期权交易");
            }

            return await Task.Run(() =>
            {
                return CommonCallService(BusinessType.CancelExecOrder, () => optTrade.CancelExecOrder(arg));
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// 请求询价
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public async Task<ResultInfo> SendForQuote(SymbolInfo arg)
        {
            if (adapter == null || isStoped)
            {
                return new ResultInfo(-1, "账号已退出");
            }

            // No strategy lock applies to quote requests, unlike SendOrder and CancelOrder.
            var optTrade = adapter as IOptTradeAdapter;
            if (optTrade == null)
            {
                return new ResultInfo(-1, "暂不支持期权交易");
            }

            return await Task.Run(() =>
            {
                return CommonCallService(BusinessType.SendForQuote, () => optTrade.SendForQuote(arg));
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// 查询询价单
        /// </summary>
        /// <returns></returns>
        public async Task<ResultInfo<List<ForQuoteInfo>>> GetForQuote()
        {
            if (adapter == null || isStoped)
            {
                return new ResultInfo<List<ForQuoteInfo>>(-1, "账号已退出", null);
            }

            var optTrade = adapter as IOptTradeAdapter;
            if (optTrade == null)
            {
                return new ResultInfo<List<ForQuoteInfo>>(-1, "暂不支持期权交易", null);
            }

            return await Task.Run(() =>
            {
                return CommonCallService(BusinessType.GetForQuote, optTrade.GetForQuote);
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// 登录成功后，获取当前登录账户信息
        /// </summary>
        /// <returns></returns>
        public async Task<ResultInfo<TradeLoginInfo>> GetTradeLoginInfo()
        {
            if (adapter == null || isStoped)
            {
                return new ResultInfo<TradeLoginInfo>(-1, "账号已退出", null);
            }

            // Runs on a dedicated thread like GetInvestorInfo, with no in-flight limit.
            return await Task.Factory.StartNew(() =>
            {
                return CommonCallService(BusinessType.TradeLoginInfo, adapter.GetTradeLoginInfo);
            }, TaskCreationOptions.LongRunning).ConfigureAwait(false);
        }

        /// <summary>
        /// 国密数字证书登记
        /// </summary>
        /// <returns></returns>
        public async Task<ResultInfo> CertEnroll()
        {
            // The certificate calls test only for an adapter, not isStoped. They call the adapter
            // directly, so they raise no capture events and get no disconnect check from
            // CheckResult.
            if (adapter == null)
            {
                return new ResultInfo(-1, "账号已退出");
            }

            var certTrade = adapter as ICertTradeAdapter;
            if (certTrade == null)
            {
                return new ResultInfo(-1, "不支持国密");
            }

            return await Task.Run(() =>
            {
                return certTrade.CertEnroll();
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// 国密数字证书查询
        /// </summary>
        /// <returns></returns>
        public async Task<ResultInfo<List<SMCertInfo>>> CertQuery()
        {
            if (adapter == null)
            {
                return new ResultInfo<List<SMCertInfo>>(-1, "账号已退出", null);
            }

            var certTrade = adapter as ICertTradeAdapter;
            if (certTrade == null)
            {
                return new ResultInfo<List<SMCertInfo>>(-1, "不支持国密证书查询", null);
            }

            return await Task.Run(() =>
            {
                return certTrade.CertQuery();
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// 国密数字证书重置PIN码（个人数字证书专有）
        /// </summary>
        /// <returns></returns>
        public async Task<ResultInfo> ResetPin(string pin)
        {
            if (adapter == null)
            {
                return new ResultInfo(-1, "账号已退出");
            }

            var certTrade = adapter as ICertTradeAdapter;
            if (certTrade == null)
            {
                return new ResultInfo(-1, "不支持国密证书重置PIN码");
            }

            return await Task.Run(() =>
            {
                return certTrade.ResetPin(pin);
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// 国密数字证书废弃
        /// </summary>
        /// <param name="certID">旧证书编号，可由证书查询接口获取</param>
        /// <returns></returns>
        public async Task<ResultInfo> CertRevoke(string certID)
        {
            if (adapter == null)
            {
                return new ResultInfo(-1, "账号已退出");
            }

            var certTrade = adapter as ICertTradeAdapter;
            if (certTrade == null)
            {
                return new ResultInfo(-1, "不支持国密证书废弃");
            }

            // The ID is checked only after the adapter checks, so an unsupported counter reports
            // that it is unsupported rather than reporting the blank ID.
            if (string.IsNullOrWhiteSpace(certID))
            {
                return new ResultInfo(-1, "证书编号为空");
            }

            return await Task.Run(() =>
            {
                return certTrade.CertRevoke(certID);
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// 国密数字证书延期
        /// </summary>
        /// <returns></returns>
        public async Task<ResultInfo> CertDelay()
        {
            if (adapter == null)
            {
                return new ResultInfo(-1, "账号已退出");
            }

            var certTrade = adapter as ICertTradeAdapter;
            if (certTrade == null)
            {
                return new ResultInfo(-1, "不支持国密证书延期");
            }

            return await Task.Run(() =>
            {
                return certTrade.CertDelay();
            }).ConfigureAwait(false);
        }


        /// <summary>
        /// 通用的调用服务方法（无参带返回值）
        /// </summary>
        /// <param name="type">业务类型</param>
        /// <param name="callFunc">调用服务</param>
        /// <returns></returns>
        private T CommonCallService<T>(BusinessType type, Func<T> callFunc)
        {
            // The id is taken before anything runs. Because each event is queued on its own with
            // Task.Run, subscribers cannot count on Requested arriving before Responsed.
            int id = CapturePackageManager.GetUniqueId();
            // Requested and Responsed are raised on a pool thread, each with all its subscribers.
            // The same id goes into both the request and the response records so that capture can
            // pair them.
            Task.Run(() => Requested?.Invoke(new RequestArg()
            {
                Type = type,
                ID = id,
                Address = this.AdapterCfg?.Address,
                BrokerName = this.AdapterCfg?.BrokerName,
                BrokerAccount = this.AdapterCfg?.BrokerAccount
            }));

            // callFunc runs on the current thread, which is the worker thread started by the
            // public method. An exception from it propagates and skips both CheckResult and the
            // Responsed event.
            var result = callFunc.Invoke();
            // CheckResult runs before Responsed is queued, so a caller hit by ErrorNo 1 has
            // already been removed from TradeCallerManager when capture records the response.
            CheckResult(result);
            Task.Run(() => Responsed?.Invoke(new ResponseArg()
            {
                ID = id,
                Result = result
            }));

            return result;
        }

        /// <summary>
        /// 通用的调用服务方法（有参带返回值）
        /// </summary>
        /// <param name="type">业务类型</param>
        /// <param name="callFunc">调用服务</param>
        /// <param name="tArg">方法参数</param>
        /// <returns></returns>
        private TResult CommonCallService<TResult, TArg>(BusinessType type, Func<TArg, TResult> callFunc, TArg tArg)
        {
            // Same as the no-argument form, but tArg is recorded in the request's Args and passed
            // to callFunc.
            int id = CapturePackageManager.GetUniqueId();
            Task.Run(() => Requested?.Invoke(new RequestArg()
            {
                Type = type,
                ID = id,
                Args = new List<object>() { tArg },
                Address = this.AdapterCfg?.Address,
                BrokerName = this.AdapterCfg?.BrokerName,
                BrokerAccount = this.AdapterCfg?.BrokerAccount
            }));

            var result = callFunc.Invoke(tArg);
            CheckResult(result);
            Task.Run(() => Responsed?.Invoke(new ResponseArg()
            {
                ID = id,
                Result = result
            }));

            return result;
        }

        /// <summary>
        /// 通用的调用服务方法（无返回值）
        /// </summary>
        /// <param name="type">业务类型</param>
        /// <param name="callFunc">调用服务</param>
        private void CommonCallService(BusinessType type, Action callFunc)
        {
            // There is no result, so CheckResult is not called and the response record carries
            // only the id.
            int id = CapturePackageManager.GetUniqueId();
            Task.Run(() => Requested?.Invoke(new RequestArg()
            {
                Type = type,
                ID = id,
                Address = this.AdapterCfg?.Address,
                BrokerName = this.AdapterCfg?.BrokerName,
                BrokerAccount = this.AdapterCfg?.BrokerAccount
            }));

            callFunc.Invoke();
            Task.Run(() => Responsed?.Invoke(new ResponseArg()
            {
                ID = id
            }));
        }

        /// <summary>
        /// 响应结果为连接断开时，通知断开交易，移除该交易对象
        /// </summary>
        /// <param name="result"></param>
        private void CheckResult(object result)
        {
            // Results that are not a ResultInfo pass silently. ErrorNo 1 counts as a lost
            // connection: the caller is removed for all members, and OnError with AccountNotLogin
            // is raised on a pool thread. This path does not go through Adapter_OnError, so Stop
            // is not called here.
            var rt = result as ResultInfo;

            if (rt != null && rt.ErrorNo == 1)
            {
                //连接断开，移除交易对象，不记录后续用到其他方法会报错
                TradeCallerManager.RemoveTradeCaller(BrokerAccount, UseTraderMember.All, false);

                Task.Run(() =>
                {
                    OnError?.Invoke(BrokerAccount, TradeErrorType.AccountNotLogin, "交易已断开，请重新登录");
                });
            }
        }

        // Privotec.Interface.ITradeCaller, the form the data process's trade-caller registry holds.

        /// <summary>
        /// Each transaction, as one finished message.
        /// </summary>
        public event Action<BrokerAccount, TransactionTradeMsg> TransactionNotify;

        /// <summary>
        /// The status comes from the string overload, with its fallback keys and its NotTrading
        /// default.
        /// </summary>
        public TradeStatusInfo GetContractStatus(GetContractStatusArg arg) => new TradeStatusInfo { TradeStatus = GetContractStatus(arg.Symbol) };

        /// <summary>
        /// The contracts of the counter in the asked groups ("F.SHFE": class code and exchange) get
        /// their quotes subscribed on the quote front under this caller's request, which replaces
        /// the groups asked before.
        /// </summary>
        public Task<ResultInfo> AddTrdSubscribe(AddTrdSubsArg arg)
        {
            // Refuses until the adapter exposes a contract dictionary.
            if (!(this.adapter is ITradeCache cache) || cache.ContractDict == null)
            {
                return Task.FromResult(new ResultInfo(-1, "合约信息未初始化"));
            }
            // A null arg or Symbol gives an empty group set, which still clears the earlier
            // subscription and then subscribes nothing.
            var groups = new HashSet<string>(arg?.Symbol ?? new List<string>());
            ContractInfo[] contracts;
            // The adapter fills its contracts in the background after login: while it does, they
            // are not initialised yet.
            try { contracts = cache.ContractDict.Values.ToArray(); }
            catch (InvalidOperationException) { return Task.FromResult(new ResultInfo(-1, "合约信息未初始化")); }
            // A contract matches when its class code and exchange, joined by a dot, equal one of
            // the groups. The HashSet uses the default string comparer, so matching is exact and
            // case-sensitive.
            var codes = contracts.Where(c => groups.Contains($"{c.ProductClass.ToCode()}.{c.Exchange}")).Select(c => new Code_F(c.Symbol)).ToList();
            // GetHashCode serves as this caller's requester key; unsubscribing first makes the new
            // request replace the earlier one rather than add to it.
            Flight.Quote.QuoteManager.Instance.QuoteRequestUnSub(GetHashCode());
            Flight.Quote.QuoteManager.Instance.QuoteRequestSub(GetHashCode(), codes, null);
            return Task.FromResult(new ResultInfo(0, "OK"));
        }

        /// <summary>
        /// The adapters here keep no commission dictionary; commissions are asked per call.
        /// </summary>
        public void InitAdapterCommisionDict() { }

        /// <summary>
        /// Same option trade cost query as GetOptionMargin, with the same refusal for non-option
        /// counters.
        /// </summary>
        public Task<ResultInfo<List<OptionTradeCost>>> GetCFFEXOptionMargin(GetOptionTradeCostArg arg) => GetOptionMargin(arg);

        /// <summary>
        /// No counter built here takes customized rates, so both calls are refused.
        /// </summary>
        public Task<ResultInfo<List<QueryCustomizedRateRsp>>> GetCustomizedRate(GetCustomizedRateArg arg) => Task.FromResult(new ResultInfo<List<QueryCustomizedRateRsp>>(-1, "不支持自定义费率", null));

        public Task<ResultInfo> SetCustomizedRate(SetCustomizedRateArg arg) => Task.FromResult(new ResultInfo(-1, "不支持自定义费率"));

        /// <summary>
        /// Drops the margins kept by GetContractMargin, so the next query asks the counter.
        /// </summary>
        public ResultInfo ClearCommissionAndMarginCache()
        {
            marginDict.Clear();
            return new ResultInfo(0, "OK");
        }

        /// <summary>
        /// Goes through the overload that fills ProductClass, so successful rows come back with it
        /// set.
        /// </summary>
        public Task<ResultInfo<List<PositionInfo>>> GetPositionInfo(GetPositionInfoArg arg) => GetPositionInfo(arg.UseTrafficControl, arg.IsRequestArbitrage);

        public Task<ResultInfo<List<PositionDetail>>> GetPositionDetail(GetPositionInfoArg arg) => GetPositionDetail(arg.UseTrafficControl, arg.IsRequestArbitrage);

        public async Task<ResultInfo> CoverLock(CoverLockOrderArg arg)
        {
            // Counters without ICoverLock, a missing adapter and a stopped caller all get the same
            // -1. The adapter is called directly, outside CommonCallService, so there is no
            // capture and no disconnect check.
            if (!(adapter is ICoverLock coverLock) || isStoped)
                return new ResultInfo(-1, "不支持锁仓平仓");
            return await Task.Run(() => coverLock.CoverLock(arg)).ConfigureAwait(false);
        }
    }
}
