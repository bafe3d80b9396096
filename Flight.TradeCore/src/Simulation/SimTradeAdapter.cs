/*
 * Implements the trade adapter interface over a native simulated trading library reached through
 * TradeImport. Each request takes a new integer id and is sent by a TradeImport call. The caller
 * then waits on ResponseWaitFor for the reply stored under that id as a string. The native side
 * answers through two callbacks registered in Init: OnRspNofity carries status codes and single
 * values, and OnRspRow carries one comma-separated row at a time. A background thread polls
 * orders, compares them with the last snapshot and raises order and trade events. Contract, margin
 * and commission data are fetched into three symbol-keyed caches behind one lock.
 */
using Flight.Base;
using Flight.TradeCore.Ctp;
using Privotec.Util;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace Flight.TradeCore.Simulation
{
    public class SimTradeAdapter : ITradeAdapter
    {
        #region 接口返回数据

        /// <summary>
        /// Stdcall callback shapes handed to the native library. Strings cross as ANSI text and
        /// isLast is marshalled as a single byte, so these signatures have to match what the native
        /// side calls.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public delegate void OnRspNofityDel(int funcID, int requestID, int code, string value);
        /// <summary>
        /// Called once per result row. isLast marks the final row of a reply and lets AddWaitFor
        /// mark the list complete.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public delegate void OnRspRowDel(int funcID, int requestID, string value, [MarshalAs(UnmanagedType.I1)] bool isLast);

        #endregion

        #region Define

        /// <summary>
        /// Source of request ids. Interlocked.Increment makes the first id 1, so ids do not equal
        /// the login key "0" unless the counter wraps past int.MaxValue into negative values.
        /// </summary>
        private int _requestID = 0;
        /// <summary>
        /// Holds pending replies keyed by request id string. The two callbacks write into it, and
        /// the request methods read their results from it.
        /// </summary>
        private readonly ResponseWaitFor _waitFor = new ResponseWaitFor();
        /// <summary>
        /// Key for the login reply, which arrives through OnRspNofity with FID_LOGIN instead of
        /// under a numbered request.
        /// </summary>
        private readonly string _connectReqID = "0";
        /// <summary>
        /// Baseline order snapshot used for change detection. It stays null until the first
        /// successful GetOrderInfo, and the worker loop does nothing until then. It is replaced as
        /// a whole under _orderLock when a comparison finds changes.
        /// </summary>
        private List<OrderInfo> _lastOrders;
        private Thread _workThread;
        private bool _isStopped;
        /// <summary>
        /// The callback delegates are kept in fields so the garbage collector cannot reclaim them
        /// while the native library still holds their function pointers.
        /// </summary>
        private OnRspNofityDel onRspNofity;
        private OnRspRowDel onRspRow;

        private readonly object _orderLock = new object();
        private readonly object _tradeLock = new object();
        /// <summary>
        /// Every trade already pushed through OnTransactionChanged, matched by ExecutionID. Entries
        /// are only ever added, so this list grows for the life of the adapter.
        /// </summary>
        private List<TransactionInfo> _lastTrades = new List<TransactionInfo>();
        /// <summary>
        /// Serialises only the native SendOrder call. The wait for the reply happens outside the
        /// lock, so several orders can be awaited at once.
        /// </summary>
        private readonly object _sendLock = new object();
        /// <summary>
        /// Signal queue: SendOrder and CancelOrder enqueue their id after a successful reply, and
        /// the worker drains it to trigger an immediate order check. Only the presence of entries
        /// matters; the id values are not read.
        /// </summary>
        private ConcurrentQueue<int> _workRequestIDs = new ConcurrentQueue<int>();

        /// <summary>
        /// Guards the three symbol-keyed caches below. GetContractInfo fills them, and the
        /// contract, margin and commission getters read them.
        /// </summary>
        private readonly object objLock = new object();
        private Dictionary<string, ContractInfo> _contractDict = new Dictionary<string, ContractInfo>();
        private Dictionary<string, ContractMargin> _marginDict = new Dictionary<string, ContractMargin>();
        private Dictionary<string, ContractCommision> _commisionDict = new Dictionary<string, ContractCommision>();

        #endregion

        #region Event

        public event Action<string> OnDisConnected;
        public event Action<string> OnConnected;
        /// <summary>
        /// Raised from CheckNewOrder on whichever thread ran the comparison, either the worker or a
        /// GetOrderInfo caller, after the order lock is released.
        /// </summary>
        public event Action<OrderInfo> OnOrderChanged;
        public event Action<TransactionInfo> OnTransactionChanged;
        public event Action<TradeErrorType, string> OnError;
        public event Action<bool> HasInited;
        public event Action OnBankBrokerChanged;
        public event Action<TradeMsg> Notify;

        #endregion

        #region Base

        public TradeAdapterCfg AdapterCfg { get; set; }

        public TradeLoginInfo LoginInfo { get; set; }

        /// <summary>
        /// Does nothing; connection and login happen inside Init.
        /// </summary>
        public void Connect()
        {
        }
        public void Dispose()
        {
            Dispose(true);
        }
        /// <summary>
        /// Closes the native library regardless of isDisposing.
        /// </summary>
        public void Dispose(bool isDisposing)
        {
            TradeImport.CloseT();
        }
        /// <summary>
        /// Only sets the stop flag, and only once Init has started the worker. The loop exits on
        /// its next pass. Every request method that checks the flag then returns "账号已退出".
        /// </summary>
        public void Stop()
        {
            if (_workThread != null)
            {
                _isStopped = true;
            }
        }
        /// <summary>
        /// Steps run in a fixed order. The native library is initialised and the callbacks are
        /// subscribed first, because the login reply stored under _connectReqID can only arrive
        /// after that. Each failing step returns its error before the worker thread is started.
        /// </summary>
        public ResultInfo Init()
        {
            // A null AdapterCfg fails this first check, so BrokerAccount is never read from a null
            // config.
            if (AdapterCfg == null || string.IsNullOrWhiteSpace(AdapterCfg.Address))
            {
                return new ResultInfo(-1, "交易地址为空");
            }
            if (string.IsNullOrWhiteSpace(AdapterCfg.BrokerAccount))
            {
                return new ResultInfo(-1, "交易账号为空");
            }
            // A negative return from a TradeImport call is treated as failure throughout this
            // class.
            if( TradeImport.Initialize(AdapterCfg.Address, AdapterCfg.BrokerAccount) < 0)
            {
                return new ResultInfo(-1, "模拟交易初始化失败");
            }
            onRspNofity = OnRspNofity;
            onRspRow = OnRspRow;
            var ret = TradeImport.SubTradePush(onRspNofity, onRspRow);
            if (ret < 0)
            {
                return new ResultInfo(ret, "模拟交易订阅失败");
            }

            // The login result comes from OnRspNofity with FID_LOGIN, where code 0 means success.
            // A failed wait is returned as it is, and nothing after it starts.
            var waitRet = _waitFor.WaitFor<object>(_connectReqID, 5000, "", false);
            if (waitRet.IsError)
            {
                return waitRet;
            }

            // QryBrokerTradingParams returns a fixed value in this class, so ProfitAlgorithm is
            // always set to AllCost.
            AdapterCfg.ProfitAlgorithm = QryBrokerTradingParams().Data.ProfitAlgorithm;
            // Contracts load in the background with an empty symbol, which fills all three caches.
            // HasInited is raised with true once that call returns, whether or not it succeeded.
            Task.Run(() =>
            {
                GetContractInfo(new GetContractArg());
                HasInited?.Invoke(true);
            });

            // A background thread does not keep the process alive. It polls orders until Stop sets
            // the flag.
            _workThread = new Thread(RoundWorker);
            _workThread.IsBackground = true;
            _workThread.Start();

            return waitRet;
        }
        /// <summary>
        /// GetOrderInfo already runs CheckNewOrder on the list it fetched and, when anything
        /// changed, stores that list as the baseline. The second comparison here of the same list
        /// therefore finds nothing new. The stop check skips it when the reply comes back after
        /// Stop.
        /// </summary>
        private void CheckOrder()
        {
            var orderRet = GetOrderInfo();
            if (orderRet.IsError || orderRet.Data == null)
            {
                return;
            }
            if (_isStopped)
            {
                return;
            }
            CheckNewOrder(orderRet.Data);
        }
        /// <summary>
        /// Each pass sleeps 50 ms. A pending entry in _workRequestIDs forces an order check at
        /// once. Otherwise a check runs when counter reaches 100; counter then restarts at 1 and is
        /// bumped to 2, so later checks come every 99 passes, about 5 s plus query time. Passes
        /// ended by a continue do not advance counter.
        /// </summary>
        private void RoundWorker()
        {         
            int counter = 1;
            while (true)
            {
                if (_isStopped)
                {
                    break;
                }
                Thread.Sleep(50);
                // No baseline yet: polling waits until GetOrderInfo has succeeded once.
                if (_lastOrders == null)
                {
                    continue;
                }
                // No polling is done while TradeTime.AfterHours reports true.
                if(TradeTime.AfterHours())
                {
                    continue;
                }
                if(_workRequestIDs.Count > 0)
                {
                    // Drains every queued id, so several sends or cancels since the last pass lead
                    // to a single check.
                    while (_workRequestIDs.TryDequeue(out var temp))
                    {

                    }
                    CheckOrder();
                    continue;
                }
                var mod = counter / 100;
                if (mod >= 1)
                {
                    CheckOrder();
                    counter = 1;
                }
                counter++;
            }
        }
        /// <summary>
        /// 比对委托变化并推送
        /// </summary>
        /// <param name="orders"></param>
        private void CheckNewOrder(List<OrderInfo> orders)
        {
            if (orders == null || orders.Count == 0)
            {
                return;
            }
            // Orders missing from the baseline are reported as new. Known orders are reported only
            // when Status or Filled changed. Orders that have dropped out of the new list are not
            // reported.
            List<OrderInfo> tempRets = new List<OrderInfo>();
            lock (_orderLock)
            {
                foreach (var order in orders)
                {
                    var lastOrde = _lastOrders.Find(x => x.OrderID == order.OrderID);
                    if (lastOrde == null)
                    {
                        // An order first seen already cancelled or fully dealt gets a synthetic
                        // Inserted copy with Filled 0, queued ahead of it. For example, an unseen
                        // order with status AllDealed yields two entries: the Inserted copy, then
                        // the order itself.
                        if (order.Status == OrderStatus.AllCancelled || order.Status == OrderStatus.AllDealed)//撤销或全部成交
                        {
                            var tempOrder = new OrderInfo()
                            {
                                Exchange = order.Exchange,
                                Symbol = order.Symbol,
                                Price = order.Price,
                                Quantity = order.Quantity,
                                Offset = order.Offset,
                                OrderSide = order.OrderSide,
                                OrderID = order.OrderID,
                                OrderType = order.OrderType,
                                OrderTime = order.OrderTime,
                                ConfirmID = order.ConfirmID,
                                Status = OrderStatus.Inserted,
                                Filled = 0
                            };
                            tempRets.Add(tempOrder);
                        }
                        tempRets.Add(order);
                    }
                    else
                    {
                        if (lastOrde.Status != order.Status || lastOrde.Filled != order.Filled)
                        {
                            tempRets.Add(order);
                        }
                    }
                }
                // The new list becomes the baseline only when something changed. With no change
                // the old baseline stays, and it holds the same statuses and fill counts.
                if (tempRets.Count > 0)
                {
                    _lastOrders = orders;
                }
            }
            // Only non-terminal entries go to OnOrderChanged. Entries in AllDealed or AllCancelled
            // are not raised here; their OrderIDs go to SendTradeInfo on a pool task, so fetching
            // trades does not hold up the caller.
            tempRets.FindAll(x => x.Status != OrderStatus.AllDealed && x.Status != OrderStatus.AllCancelled).ForEach(x =>
            {
                OnOrderChanged?.Invoke(x);
            });

            var filledOrders = tempRets.FindAll(x => x.Status == OrderStatus.AllDealed || x.Status == OrderStatus.AllCancelled);
            if (filledOrders.Count > 0)
            {
                Task.Run(() =>
                {
                    SendTradeInfo(filledOrders.Select(x => x.OrderID).ToList());
                });
            }


        }
        /// <summary>
        /// Fetches the full trade list and keeps the trades belonging to the given orders. A
        /// cancelled order with no matching trade adds nothing. The stop flag is checked again
        /// after the query because the fetch can finish after Stop.
        /// </summary>
        private void SendTradeInfo(List<string> orderIDs)
        {
            if(orderIDs == null || orderIDs.Count == 0)
            {
                return;
            }
            if (_isStopped)
            {
                return;
            }
            var tradeRet = GetTransactionInfo();
            if (tradeRet.IsError || tradeRet.Data == null)
            {
                return;
            }
            if (_isStopped)
            {
                return;
            }
            var trades = tradeRet.Data.FindAll(x => orderIDs.Contains(x.OrderID));
            if(trades == null || trades.Count == 0)
            {
                return;
            }
            CheckNewTrade(trades);
        }
        /// <summary>
        /// Trades whose ExecutionID is already in _lastTrades are skipped. The rest are recorded
        /// under the lock and then raised through OnTransactionChanged outside it, in list order.
        /// </summary>
        private void CheckNewTrade(List<TransactionInfo> trades)
        {
            List<TransactionInfo> news = new List<TransactionInfo>();
            lock (_tradeLock)
            {
                foreach (var trade in trades)
                {
                    if (_lastTrades.Find(x => x.ExecutionID == trade.ExecutionID) == null)
                    {
                        news.Add(trade);
                    }
                }
                if (news.Count > 0)
                {
                    _lastTrades.AddRange(news);
                }            
            }
            news.ForEach(x =>
            {
                OnTransactionChanged?.Invoke(x);
            });
        }
        #endregion

        #region Get

        /// <summary>
        /// Same request pattern as the other native queries: a new id, a native call whose negative
        /// return means the request was not sent, then a wait on the reply keyed by the id string.
        /// Here OnRspNofity fills that reply from the parsed asset fields.
        /// </summary>
        public ResultInfo<AssetInfo> GetAssestInfo()
        {
            if (_isStopped)
            {
                return new ResultInfo<AssetInfo>(-1, "账号已退出", null);
            }
            var id = Interlocked.Increment(ref _requestID);
            if (TradeImport.QryAsset(id) < 0)
            {
                return new ResultInfo<AssetInfo>(-1, "",null);
            }
            return _waitFor.WaitFor<AssetInfo>(id.ToString(), 5000, "", false);
        }

        /// <summary>
        /// The first successful reply also seeds _lastOrders, and that is what lets the worker
        /// start polling. Because the seed is the same list, this first call raises no order
        /// events. A null Data seeds an empty list.
        /// </summary>
        public ResultInfo<List<OrderInfo>> GetOrderInfo()
        {
            if (_isStopped)
            {
                return new ResultInfo<List<OrderInfo>>(-1, "账号已退出", null);
            }
            var id = Interlocked.Increment(ref _requestID);
            if (TradeImport.QryOrder(id) < 0)
            {
                return new ResultInfo<List<OrderInfo>>(-1, "模拟交易-请求异常", null);
            }
            var rets = _waitFor.WaitFor<List<OrderInfo>>(id.ToString(), 5000, "", false);
            if (!rets.IsError)
            {
                if (_lastOrders == null)
                {
                    _lastOrders = rets.Data == null ? new List<OrderInfo>() : rets.Data;
                }              
                CheckNewOrder(rets.Data);
            }
            return rets;
        }

        /// <summary>
        /// isNeedArbitrage is not used. Rows arrive through OnRspRow, and the list completes on the
        /// last row or on the FID_QRYPOSITION notify.
        /// </summary>
        public ResultInfo<List<PositionInfo>> GetPositionInfo(bool isNeedArbitrage)
        {
            if (_isStopped)
            {
                return new ResultInfo<List<PositionInfo>>(-1, "账号已退出", null);
            }
            var id = Interlocked.Increment(ref _requestID);
            if (TradeImport.QryPosition(id) < 0)
            {
                return new ResultInfo<List<PositionInfo>>(-1, "模拟交易-请求异常", null);
            }
            var rets = _waitFor.WaitFor<List<PositionInfo>>(id.ToString(), 5000, "", false);

            return rets;
        }

        public ResultInfo<List<PositionDetail>> GetPositionDetail(bool isNeedArbitrage)
        {
            return new ResultInfo<List<PositionDetail>>(-1, "模拟交易不支持查询持仓明细", null);
        }

        /// <summary>
        /// Returns every trade; SendTradeInfo narrows the list by order id.
        /// </summary>
        public ResultInfo<List<TransactionInfo>> GetTransactionInfo()
        {
            if (_isStopped)
            {
                return new ResultInfo<List<TransactionInfo>>(-1, "账号已退出", null);
            }
            var id = Interlocked.Increment(ref _requestID);
            if (TradeImport.QryTrade(id) < 0)
            {
                return new ResultInfo<List<TransactionInfo>>(-1, "模拟交易-请求异常", null);
            }
            var rets = _waitFor.WaitFor<List<TransactionInfo>>(id.ToString(), 5000, "", false);
            return rets;
        }

        #endregion

        #region Option

        /// <summary>
        /// MNConvert converts the symbol, side and offset to the native forms, and the side is
        /// derived from both OrderSide and Offset. The reply is completed by the FID_SENDORDER
        /// notify. A successful send queues the id so the worker checks orders on its next pass.
        /// </summary>
        public ResultInfo<string> SendOrder(SendOrderArg arg)
        {
            if (_isStopped)
            {
                return new ResultInfo<string>(-1, "账号已退出", null);
            }
            if (arg == null || string.IsNullOrEmpty(arg.Symbol))
            {
                return new ResultInfo<string>(-1, "参数为空", null);
            }
            var symbol = MNConvert.ToDisplayCode(arg);
            var orderSide = MNConvert.ToOrderSide(arg.OrderSide, arg.Offset);
            var offset = MNConvert.ToOffset(arg.Offset);
            var id = Interlocked.Increment(ref _requestID);
            lock (_sendLock)
            {
                if (TradeImport.SendOrder(id, symbol, orderSide, offset, arg.Price, arg.Quantity, 1) < 0)
                {
                    return new ResultInfo<string>(-1, "模拟交易-请求异常", null);
                }
            }
            var rets = _waitFor.WaitFor<string>(id.ToString(), 5000, "", false);
            if (rets.IsError)
            {
                LogHelper.Trade.LogError("SimTrade SendOrder error:" + rets.ErrorMsg);
                return new ResultInfo<string>(-1, rets.ErrorMsg, null);
            }
            _workRequestIDs.Enqueue(id);
            return rets;
        }

        /// <summary>
        /// The order is cancelled by OrderID alone, with empty strings for the two other native
        /// arguments. As in SendOrder, success queues the id to trigger a prompt order check.
        /// </summary>
        public ResultInfo CancelOrder(CancelOrderArg arg)
        {
            if (_isStopped)
            {
                return new ResultInfo(-1, "账号已退出");
            }
            if (arg == null || arg.OrderID == null)
            {
                return new ResultInfo(-1, "参数为空");
            }            
            var id = Interlocked.Increment(ref _requestID);
            if (TradeImport.CancelOrder(id, arg.OrderID, "", "") < 0)
            {
                return new ResultInfo(-1, "模拟交易-请求异常");
            }
            var rets = _waitFor.WaitFor<object>(id.ToString(), 5000, "", false);
            if (rets.IsError)
            {
                LogHelper.Trade.LogError("SimTrade CancelOrder error:" + rets.ErrorMsg);
                return new ResultInfo(-1, rets.ErrorMsg);
            }
            _workRequestIDs.Enqueue(id);
            return rets;
        }

        /// <summary>
        /// Answers only from the caches filled by GetContractInfo, with no native query. Once the
        /// caches are filled, an empty symbol returns all cached commissions. An unknown symbol
        /// gives "合约手续费率未找到".
        /// </summary>
        public ResultInfo<List<ContractCommision>> GetContractCommision(GetContractCommisionArg arg)
        {
            if(arg == null)
            {
                return new ResultInfo<List<ContractCommision>>(-1, "参数为空", null);
            }
            lock (objLock)
            {
                if (string.IsNullOrWhiteSpace(arg.Symbol))
                {
                    if (_marginDict.Count > 0)
                    {
                        return new ResultInfo<List<ContractCommision>>(0, "OK", _commisionDict.Values.ToList());
                    }
                }
                else
                {
                    if (_commisionDict.TryGetValue(arg.Symbol, out var val))
                    {
                        return new ResultInfo<List<ContractCommision>>(0, "OK", new List<ContractCommision>() { val });
                    }
                }
            }
            return new ResultInfo<List<ContractCommision>>(-1, "合约手续费率未找到", null);
        }

        /// <summary>
        /// Checks the cache first: a blank symbol returns all cached contracts if any exist, and a
        /// given symbol returns its cached entry. Otherwise the native query runs, with a null
        /// symbol sent as an empty string.
        /// </summary>
        public ResultInfo<List<ContractInfo>> GetContractInfo(GetContractArg arg)
        {
            if (_isStopped)
            {
                return new ResultInfo<List<ContractInfo>>(-1, "账号已退出", null);
            }
            if (arg == null)
            {
                return new ResultInfo<List<ContractInfo>>(-1, "参数为空", null);
            }
            lock (objLock)
            {
                if (string.IsNullOrWhiteSpace(arg.Symbol))
                {
                    if(_contractDict.Count > 0)
                    {
                        return new ResultInfo<List<ContractInfo>>(0, "OK", _contractDict.Values.ToList());
                    }
                }
                else
                {
                    if(_contractDict.TryGetValue(arg.Symbol, out var val))
                    {
                        return new ResultInfo<List<ContractInfo>>(0, "OK", new List<ContractInfo>() { val });
                    }
                }
            }
            var id = Interlocked.Increment(ref _requestID);
            if (TradeImport.QryContract(id, arg.Symbol??"") < 0)
            {
                return new ResultInfo<List<ContractInfo>>(-1, "", null);
            }
            var result = _waitFor.WaitFor<List<ContractInfoEx>>(id.ToString(), 5000, "", false);
            if (result.IsError || result.Data == null)
            {
                return new ResultInfo<List<ContractInfo>>(result.ErrorNo, result.ErrorMsg, null);
            }
            // Merges the reply into all three caches. The first entry per symbol is kept and later
            // ones are ignored, so a repeated symbol does not throw. Margin takes the contract's
            // long and short ratios. Commission copies one by-money rate and one by-volume value
            // into open, close and close-today.
            lock (objLock)
            {
                foreach (var data in result.Data)
                {
                    var contract = data.ContractInfo;
                    if (!_contractDict.ContainsKey(contract.Symbol))
                    {
                        _contractDict.Add(contract.Symbol, contract);
                    }
                    if(!_marginDict.ContainsKey(contract.Symbol))
                    {
                        var margin = new ContractMargin()
                        {
                            Symbol = contract.Symbol,
                            Exchange = contract.Exchange,
                            LongMarginRatioByMoney = contract.LongMarginRatio,
                            ShortMarginRatioByMoney = contract.ShortMarginRatio,
                        };
                        _marginDict.Add(contract.Symbol, margin);
                    }
                    if(!_commisionDict.ContainsKey(contract.Symbol))
                    {
                        var commission = new ContractCommision()
                        {
                            Symbol = contract.Symbol,
                            Exchange = contract.Exchange,
                            CloseRatioByMoney = data.CommisionRate,
                            CloseRatioByVolume = data.Commision,
                            CloseTodayRatioByMoney = data.CommisionRate,
                            CloseTodayRatioByVolume = data.Commision,
                            OpenRatioByMoney = data.CommisionRate,
                            OpenRatioByVolume = data.Commision
                        };
                        _commisionDict.Add(contract.Symbol, commission);
                    }
                }
            }
         
            // Returns the contracts from this reply, not the cache contents.
            return new ResultInfo<List<ContractInfo>>(0, "OK", result.Data.Select(x=>x.ContractInfo).ToList());
        }

        /// <summary>
        /// Answers only from the cache filled by GetContractInfo; nothing is fetched here even when
        /// the symbol is missing.
        /// </summary>
        public ResultInfo<List<ContractMargin>> GetContractMargin(GetContractMarginArg arg)
        {
            if (_isStopped)
            {
                return new ResultInfo<List<ContractMargin>>(-1, "账号已退出", null);
            }
            if (arg == null)
            {
                return new ResultInfo<List<ContractMargin>>(-1, "参数为空", null);
            }
            lock (objLock)
            {
                if (string.IsNullOrWhiteSpace(arg.Symbol))
                {
                    if (_marginDict.Count > 0)
                    {
                        return new ResultInfo<List<ContractMargin>>(0, "OK", _marginDict.Values.ToList());
                    }
                }
                else
                {
                    if (_marginDict.TryGetValue(arg.Symbol, out var val))
                    {
                        return new ResultInfo<List<ContractMargin>>(0, "OK", new List<ContractMargin>() { val });
                    }
                }
            }
            return new ResultInfo<List<ContractMargin>>(-1, "合约保证金率未找到", null);
        }

        public ResultInfo<List<ContractBank>> GetContractBanks()
        {
            if (_isStopped)
            {
                return new ResultInfo<List<ContractBank>>(-1, "账号已退出", null);
            }
            var id = Interlocked.Increment(ref _requestID);
            if (TradeImport.QryBank(id) < 0)
            {
                return new ResultInfo<List<ContractBank>>(-1, "模拟交易-请求异常", null);
            }
            var rets = _waitFor.WaitFor<List<ContractBank>>(id.ToString(), 5000, "", false);
            return rets;
        }

        public ResultInfo<List<TransferSerial>> GetTransferSerial(GetTransferSerialArg arg)
        {
            if (_isStopped)
            {
                return new ResultInfo<List<TransferSerial>>(-1, "账号已退出", null);
            }
            var id = Interlocked.Increment(ref _requestID);
            if (TradeImport.QryTransfer(id) < 0)
            {
                return new ResultInfo<List<TransferSerial>>(-1, "模拟交易-请求异常", null);
            }
            var rets = _waitFor.WaitFor<List<TransferSerial>>(id.ToString(), 5000, "", false);
            return rets;
        }

        /// <summary>
        /// OnRspNofity parses the balance from the raw notify text with MNConvert.GetBankBalance;
        /// no rows are involved.
        /// </summary>
        public ResultInfo<double> GetBankBalance(GetBankBalanceArg arg)
        {
            if (_isStopped)
            {
                return new ResultInfo<double>(-1, "账号已退出", 0);
            }
            var id = Interlocked.Increment(ref _requestID);
            if (TradeImport.QryBankBalance(id) < 0)
            {
                return new ResultInfo<double>(-1, "模拟交易-请求异常", 0);
            }
            var rets = _waitFor.WaitFor<double>(id.ToString(), 5000, "", false);
            return rets;
        }
        /// <summary>
        /// 银期转账：银行转期货
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public ResultInfo ReqBankToBroker(BankBrokerTransferArg arg)
        {
            // On success OnBankBrokerChanged is raised. An error message starting with "EXCEPTION"
            // is replaced by a generic transfer-failure text; other errors pass through unchanged.
            if (_isStopped)
            {
                return new ResultInfo(-1, "账号已退出");
            }
            if (arg == null)
            {
                return new ResultInfo(-1, "参数为空");
            }
            var id = Interlocked.Increment(ref _requestID);
            if (TradeImport.ReqBankToBroker(id, arg.TradeAmount) < 0)
            {
                return new ResultInfo(-1, "模拟交易-请求异常");
            }
            var result = _waitFor.WaitFor<object>(id.ToString(), 5000, "", false);
            if (result.IsError && result.ErrorMsg.StartsWith("EXCEPTION"))
            {
                result.ErrorMsg = "银期转账失败";
            }
            if (!result.IsError)
            {
                OnBankBrokerChanged?.Invoke();
            }
            return result;
        }
        /// <summary>
        /// 银期转账：期货转银行
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public ResultInfo ReqBrokerToBank(BankBrokerTransferArg arg)
        {
            // Same flow as ReqBankToBroker, except error messages are returned without rewriting.
            if (_isStopped)
            {
                return new ResultInfo(-1, "账号已退出");
            }
            if (arg == null)
            {
                return new ResultInfo(-1, "参数为空");
            }
            var id = Interlocked.Increment(ref _requestID);
            if (TradeImport.ReqBrokerToBank(id, arg.TradeAmount) < 0)
            {
                return new ResultInfo(-1, "模拟交易-请求异常");
            }
            var ret = _waitFor.WaitFor<object>(id.ToString(), 5000, "", false);
            if (!ret.IsError)
            {
                OnBankBrokerChanged?.Invoke();
            }

            return ret;
        }

        /// <summary>
        /// From here to the end of the region, each method returns a fixed answer with no native
        /// call. Some report success with placeholder data, others report an error.
        /// </summary>
        public ResultInfo<List<string>> GetNoticeInfo()
        {
            return new ResultInfo<List<string>>(0, "OK", null);
        }

        public ResultInfo<string> GetSettlementInfo(GetSettlementInfoArg arg)
        {
            return new ResultInfo<string>(0, "OK", "模拟交易无结算单");
        }

        public ResultInfo<int> GetSettlementInfoConfirm()
        {
            return new ResultInfo<int>(0, "OK", 0);
        }

        public ResultInfo SettlementInfoConfirm()
        {
            return new ResultInfo();
        }

        public ResultInfo ModifyFundAccountPassword(ModifyPasswordArg arg)
        {
            return new ResultInfo(-1, "模拟交易不支持修改密码");
        }

        public ResultInfo ModifyUserPassword(ModifyPasswordArg arg)
        {
            return new ResultInfo(-1, "模拟交易不支持修改密码");
        }

        public ResultInfo<CFMMCTradingAccount> GetCFMMCTradingAccountToken()
        {
            return new ResultInfo<CFMMCTradingAccount>();
        }

        public ResultInfo<BrokerTradingParams> QryBrokerTradingParams()
        {
            return new ResultInfo<BrokerTradingParams>(0, "OK", new BrokerTradingParams() { ProfitAlgorithm = ProfitAlgorithm.AllCost });
        }

        public ResultInfo<InvestorInfo> GetInvestorInfo()
        {
            return new ResultInfo<InvestorInfo>(-1, "error", null);
        }

        public ResultInfo<TradeLoginInfo> GetTradeLoginInfo()
        {
            return new ResultInfo<TradeLoginInfo>(-1, "error", null);
        }
        #endregion

        #region Simulation

        /// <summary>
        /// Called by the native library for status replies. The login reply goes to _connectReqID,
        /// with "登陆成功" on code 0. A negative code, or text that MNConvert.CheckValue rejects,
        /// becomes an error reply. Single-value functions store a whole result, while list
        /// functions only mark completion of the rows gathered by OnRspRow. A funcID not matched
        /// here stores nothing.
        /// </summary>
        private void OnRspNofity(int funcID, int requestID, int code, string value)
        {
            if (funcID == FuncID.FID_LOGIN)
            {
                _waitFor.AddWhole(_connectReqID, code, code == 0 ? "登陆成功" : value, (object)null);
                return;
            }
            try
            {
                if (code < 0)
                {
                    _waitFor.AddWhole<object>(requestID.ToString(), code, value, null);
                    return;
                }
                if (!MNConvert.CheckValue(value, out var dic, out var reason))
                {
                    _waitFor.AddWhole<object>(requestID.ToString(), -1, reason, null);
                    return;
                }
                if (funcID == FuncID.FID_QRYASSET)
                {
                    var result = MNConvert.GetAssetInfo(dic);
                    _waitFor.AddWhole(requestID.ToString(), result.ErrorNo, result.ErrorMsg, result.Data);
                    return;
                }
                if (funcID == FuncID.FID_QRYPOSITION)
                {
                    // Completing with code 0 closes the list built by earlier StepAdd calls from
                    // AddWaitFor. The type argument names the element type of those rows.
                    _waitFor.ComplateStepAdd<PositionInfo>(requestID.ToString(), 0, "OK");
                    return;
                }
                if (funcID == FuncID.FID_QRYORDER)
                {                                          
                    _waitFor.ComplateStepAdd<OrderInfo>(requestID.ToString(), 0, "OK");
                    return;
                }
                if (funcID == FuncID.FID_QRYTRADE)
                {
                    _waitFor.ComplateStepAdd<TransactionInfo>(requestID.ToString(), 0, "OK");
                    return;
                }
                if (funcID == FuncID.FID_SENDORDER)
                {
                    _waitFor.ComplateStepAdd<string>(requestID.ToString(), 0, "OK");
                    return;
                }
                if (funcID == FuncID.FID_CANCELORDER || funcID == FuncID.FID_BANKTOBROKER || funcID == FuncID.FID_BROKERTOBANK)
                {
                    _waitFor.ComplateStepAdd<object>(requestID.ToString(), 0, "OK");
                    return;
                }
                if(funcID == FuncID.FID_QRYMARGINRATE)
                {
                    // Margin rates have no native data in this adapter. The notify completes the
                    // request with -1, and OnRspRow discards margin rows.
                    _waitFor.ComplateStepAdd<object>(requestID.ToString(), -1, "未查询到保证金数据");
                    return;
                }
                if (funcID == FuncID.FID_QRYTRANSFER)
                {
                    _waitFor.ComplateStepAdd<TransferSerial>(requestID.ToString(), 0, "OK");
                    return;
                }
                if (funcID == FuncID.FID_QRYBANKBALANCE)
                {
                    var balance = MNConvert.GetBankBalance(value);                 
                    _waitFor.AddWhole(requestID.ToString(), 0, "OK", balance);
                    return;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogError(ex.ToString());
                _waitFor.AddWhole<object>(requestID.ToString(), -1, ex.Message, null);
            }
        }

        /// <summary>
        /// Called once per result row with comma-separated text. Each supported funcID parses the
        /// fields with its MNConvert parser and adds the object under the request id. A blank value
        /// returns at once, so its isLast flag is not acted on. Other funcIDs, including
        /// FID_QRYMARGINRATE, are dropped.
        /// </summary>
        private void OnRspRow(int funcID, int requestID, string value, bool isLast)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return;
            }
            try
            {
                var data = value.Split(',');
                if (funcID == FuncID.FID_QRYPOSITION)
                {
                    var temp = MNConvert.GetPosition(data);
                    AddWaitFor(temp, requestID, isLast);
                    return;
                }
                if (funcID == FuncID.FID_QRYORDER)
                {
                    var temp = MNConvert.GetOrderInfo(data);
                    AddWaitFor(temp, requestID, isLast);
                    return;
                }
                if (funcID == FuncID.FID_QRYTRADE)
                {
                    var temp = MNConvert.GetTradeInfo(data);
                    AddWaitFor(temp, requestID, isLast);
                    return;
                }
                if (funcID == FuncID.FID_QRYCONTRACT)
                {
                    var temp = MNConvert.GetContractInfo(data);
                    AddWaitFor(temp, requestID, isLast);
                    return;
                }
                if (funcID == FuncID.FID_QRYMARGINRATE)
                {
                    return;
                }
                if (funcID == FuncID.FID_QRYBANK)
                {
                    var temp = MNConvert.GetContractBank(data);
                    AddWaitFor(temp, requestID, isLast);
                    return;
                }
                if(funcID == FuncID.FID_QRYTRANSFER)
                {
                    var temp = MNConvert.GetTransfer(data);
                    AddWaitFor(temp, requestID, isLast);
                    return;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogError(ex.ToString());
                _waitFor.AddWhole<object>(requestID.ToString(), -1, ex.Message, null);
            }
        }
        /// <summary>
        /// Adds the parsed row unless the parser returned null, and on the last row marks the list
        /// complete with code 0. A null last row still completes the request. T is the parser's
        /// result type and becomes the element type used for completion.
        /// </summary>
        private void AddWaitFor<T>(T obj, int requestID, bool isLast)
            where T : class
        {
            if (obj != null)
            {
                _waitFor.StepAdd(requestID.ToString(), obj);
            }
            if (isLast)
            {
                _waitFor.ComplateStepAdd<T>(requestID.ToString(), 0, "OK");
            }
        }

        #endregion
    }
}
