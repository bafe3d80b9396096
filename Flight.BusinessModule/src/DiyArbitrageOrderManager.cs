/*
 * Tracks, for each broker account, which order IDs each DIY arbitrage strategy has placed and
 * which execution IDs each of those orders has produced. It runs as a singleton fed by
 * order-center, trade-center and DIY contract events. A strategy must first be added with
 * Register; SendOrder then places an order and appends the returned ID to that strategy's list,
 * and the order-change handler later rewrites a list entry to the order's final OrderID.
 * Executions reported for listed orders are collected by order ID, which lets TryGetStrategy map a
 * trade back to its strategy. Lookup, cancel and follow-order methods match these lists against
 * the order center, and contract list or code changes drop the affected strategies and their
 * execution records.
 */
using Flight.Base;
using Flight.BusinessModule;
using Flight.TradeCenter.DataCenter;
using Privotec.CompositeControl;
using Privotec.Core;
using Privotec.Util;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Flight.BusinessModule
{
    /// <summary>
    /// DIY套利子订单管理器
    /// </summary>
    public class DiyArbitrageOrderManager
    {
        #region 单例模块

        /// <summary>
        /// Created lazily by Instance; the private constructor subscribes to the data-center and
        /// contract-manager events, so the handlers are attached once, when the single instance is
        /// built.
        /// </summary>
        private static DiyArbitrageOrderManager _instance;

        public static DiyArbitrageOrderManager Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the instance exists,
                // and the inner test stops a thread that waited on _lockObject from creating a
                // second instance.
                if (_instance == null)
                {
                    lock (_lockObject)
                    {
                        if (_instance == null)
                        {
                            _instance = new DiyArbitrageOrderManager();
                        }
                    }
                }
                return _instance;
            }
        }

        #endregion

        /// <summary>
        /// Raised from the order-change handler with the account, the ID of the strategy that owns
        /// the order, and the updated order, after the matching list entry has been rewritten.
        /// </summary>
        public event Action<BrokerAccount, string, OrderInfo> ArbitrageOrderDataChanged;
        /// <summary>
        /// Raised when a contract list or code change removes strategies; it passes the account's
        /// live strategy dictionary after the removal, not a copy.
        /// </summary>
        public event Action<BrokerAccount, ConcurrentDictionary<string, List<string>>> ArbitrageOrderListUpdatedNotify;

        // DIY套利子订单字典
        private  ConcurrentDictionary<BrokerAccount, ConcurrentDictionary<string, List<string>>> _orderInfos = new ConcurrentDictionary<BrokerAccount, ConcurrentDictionary<string, List<string>>>();
        //DIY成交记录字典
        private ConcurrentDictionary<BrokerAccount, ConcurrentDictionary<string, List<string>>> _transactionInfos = new ConcurrentDictionary<BrokerAccount, ConcurrentDictionary<string, List<string>>>();

        private DiyArbitrageOrderManager()
        {
            // Order changes keep the stored IDs current, executions fill _transactionInfos, and
            // the two contract events prune strategies whose contract is no longer listed or whose
            // code changed.
            DataCenterManger.OrderCenter.OrderDataChanged += OrderCenter_OrderDataChanged;
            DataCenterManger.OrderCenter.OnEffectOrderChanged += OrderCenter_OnEffectOrderChanged;
            DataCenterManger.TradeCenter.TransactionDataChanged += TradeCenter_TransactionDataChanged;
            Jalsavan.Sdk.DiyArbitrage.DiyArbitrageContractManager.DiyArbitrageListChanged += DiyArbitrageContractManager_DiyArbitrageListChanged;
            Jalsavan.Sdk.DiyArbitrage.DiyArbitrageContractManager.DiyArbitrageCodeChanged += DiyArbitrageContractManager_DiyArbitrageCodeChanged;
        }

        /// <summary>
        /// 通过TradeID找到对应策略的ID 如果没找到次成交编号 就查找对应的报单编号下对应的成交编号 然后再找到对应的策略
        /// </summary>
        /// <param name="tradeID"></param>
        /// <returns></returns>
        public bool TryGetStrategy(BrokerAccount account, string tradeID, out string strategyID)
        {
            strategyID = string.Empty;
            ConcurrentDictionary<string, List<string>> orderTransactionDir;//报单对应的成交编号字典
            // Step one finds the order whose execution list contains tradeID; an account with no
            // recorded executions fails at once.
            if (!_transactionInfos.TryGetValue(account, out orderTransactionDir) || !orderTransactionDir.Any())
            {
                return false;
            }

            string orderID = string.Empty;
            //通过成交编号查找对应的报单编号
            foreach (var orderInfo in orderTransactionDir)
            {
                List<string> lstTranIDs = orderInfo.Value;
                if (lstTranIDs.Contains(tradeID))
                {
                    orderID = orderInfo.Key;
                    break;
                }
            }
            //通过报单编号查找对应的策略
            if (!string.IsNullOrEmpty(orderID))
            {
                // 查找策略
                var orderDir = _orderInfos[account];
                foreach (var orderInfo in orderDir)
                {
                    var orderIDs = orderInfo.Value;
                    if (orderIDs.Contains(orderID))
                    {
                        strategyID = orderInfo.Key;
                        break;
                    }
                }
            }

            // A trade whose order is not listed under any strategy leaves strategyID empty, so
            // false is returned.
            return !string.IsNullOrEmpty(strategyID);
        }

        /// <summary>
        /// 注册
        /// </summary>
        /// <param name="brokerAccount"></param>
        /// <param name="strategyID"></param>
        public void Register(BrokerAccount brokerAccount, string strategyID)
        {
            // Creates the account and strategy entries only when they are absent, so calling
            // Register again keeps the order IDs already recorded for the strategy.
            if (!_orderInfos.ContainsKey(brokerAccount))
            {
                _orderInfos[brokerAccount] = new ConcurrentDictionary<string, List<string>>();
            }
            if (!_orderInfos[brokerAccount].ContainsKey(strategyID))
            {
                _orderInfos[brokerAccount][strategyID] = new List<string>();
            }
        }

        /// <summary>
        /// 注销
        /// </summary>
        /// <param name="brokerAccount"></param>
        /// <param name="strategyID"></param>
        public void UnRegister(BrokerAccount brokerAccount, string strategyID)
        {
            // Removes only the strategy's order-ID list; execution IDs stored in _transactionInfos
            // under those orders stay, and TryGetStrategy simply stops resolving them.
            if (_orderInfos.ContainsKey(brokerAccount))
            {
                if (_orderInfos[brokerAccount].ContainsKey(strategyID))
                {
                    _orderInfos[brokerAccount].Remove(strategyID, out var value);
                }
            }
        }

        /// <summary>
        /// Turns one leg of a strategy into the order arguments to send; the strategy's Offset
        /// picks the route, and the Auto and close routes can yield more than one order.
        /// </summary>
        public async Task<List<SendOrderArg>> GetSendOrderArgList(DiyArbitrageStrategy Strategy,DiyArbitrageLegOrderArg legArg, int volume, double price)
        {
            List<SendOrderArg> orderArgs = new List<SendOrderArg>();
            if (Strategy.Offset == DiyArbitrageOffset.Auto)
            {
                // The leg side is kept for a buying strategy and reversed for a selling one; for
                // example, a Sell strategy with a Buy leg sends Sell.
                OrderSide orderSide = Strategy.OrderSide == OrderSide.Buy
                    ? legArg.OrderSide
                    : (legArg.OrderSide == OrderSide.Buy ? OrderSide.Sell : OrderSide.Buy);
                var twoOrderArgs = await TwoKeyTradeOperate.GetTwoKeySendOrderAgrs(Strategy.BrokerAccount, legArg.OrderCode, volume, price, orderSide);
                orderArgs.AddRange(twoOrderArgs);
            }
            else if (Strategy.Offset == DiyArbitrageOffset.Open)
            {
                // Open builds a single limit opening order on the leg's own side at the given
                // price and volume, without looking at positions.
                SendOrderArg baseOrderArg = new SendOrderArg()
                {
                    Exchange = legArg.OrderCode.Exchange,
                    Symbol = legArg.OrderCode.InstrumentId,
                    OrderType = OrderType.Limit,
                    Quantity = volume,
                    Offset = Offset.Open,
                    OrderSide = legArg.OrderSide
                };
                baseOrderArg.Price = price;
                orderArgs.Add(baseOrderArg);
            }
            else
            {
                // A buy leg closes short positions and a sell leg closes long ones; TradeHelper
                // builds the closing arguments for that position side.
                PosSide side = legArg.OrderSide == OrderSide.Buy ? PosSide.Short : PosSide.Long;
                var closeOrderArgs = TradeHelper.GetCloseOrderArgs(side, legArg.OrderCode, Strategy.BrokerAccount, volume,price);
                orderArgs.AddRange(closeOrderArgs);
            }
            return orderArgs;
        }
        /// <summary>
        /// 发单并将委托单编号与指定策略进行记录关联
        /// </summary>
        /// <param name="account"></param>
        /// <param name="strategyID"></param>
        /// <param name="arg"></param>
        public async Task<ResultInfo<string>> SendOrder(BrokerAccount account, string strategyID, SendOrderArg arg)
        {
            Flight.TradeCenter.TradeCaller tradeCaller = Flight.TradeCenter.TradeCallerManager.Get(account);
            // Without a trade caller for the account, nothing is sent and a result with code -1 is
            // returned.
            if (tradeCaller == null)
            {
                return new ResultInfo<string>(-1, $"{account} already exit!", null);
            }
            // Holding the lock across the send and the append means OrderCenter_OrderDataChanged,
            // which waits on the same lock, cannot scan this strategy's list until the returned ID
            // is in it. Register must have run for this account and strategy beforehand, or the
            // nested indexer throws KeyNotFoundException.
            using (var locker = await _threadAsyncLock.LockAsync())
            {
                var ret = await tradeCaller.SendOrder(arg);
                if (!ret.IsError)
                {
                    // ret.Data is the identifier the trade caller returns; the order-change
                    // handler may later overwrite it with the order's final OrderID.
                    _orderInfos[account][strategyID].Add(ret.Data);
                }
                return ret;
            }
        }
        /// <summary>
        /// 策略追单，先撤单再发单；当发单错误时，这里返回的报单错误信息
        /// </summary>
        /// <param name="order"></param>
        /// <param name="openPrice"></param>
        /// <returns></returns>
        public async Task<ResultInfo<string>> FollowOrder(string strategyID, OrderInfo order, double openPrice)
        {
            CancelOrderArg cancelArg = new CancelOrderArg()
            {
                OrderID = order.OrderID,
            };
            var tradeCaller = Flight.TradeCenter.TradeCallerManager.Get(order.BrokerAccount);
            if (tradeCaller == null) return new ResultInfo<string>(-1, $"{order.BrokerAccount} tradecaller not exist", null);
            // The cancel must succeed before anything is resent; if the cancel request errors, the
            // original order is left as it is and nothing is sent.
            var retCancel = await tradeCaller.CancelOrder(cancelArg);
            if (retCancel.IsError)
            {
                return new ResultInfo<string>(-1, $"{order.BrokerAccount} cancel order error:{retCancel.ErrorMsg}", null);
            }

            Jalsavan.Sdk.Code_F code = new Jalsavan.Sdk.Code_F(order.Symbol);
            string varietyCode = code.GetVarietyCode();
            // The symbol is reduced to its variety code; an unknown variety returns -1, and at
            // this point the cancel has already been accepted, so no replacement order is placed.
            if (!Jalsavan.Sdk.VarietyManager.VarietyInfos.ContainsKey(varietyCode))
                return new ResultInfo<string>(-1, $"{order.BrokerAccount} can not find variety:{varietyCode}", null);
            double priceStep = Jalsavan.Sdk.VarietyManager.VarietyInfos[varietyCode].PriceStep;
            // Only the unfilled remainder is resent, as a limit order at openPrice with the same
            // symbol, exchange, offset and side; for example, Quantity 10 with 4 filled sends 6.
            SendOrderArg sendArg = new SendOrderArg()
            {
                Symbol = order.Symbol,
                Exchange = order.Exchange,
                Offset = order.Offset,
                OrderSide = order.OrderSide,
                Quantity = order.Quantity - order.Filled,
                OrderType = OrderType.Limit,
                Price = openPrice
            };
            // Going through SendOrder records the new order ID under the same strategy; an error
            // is rewrapped with the account as prefix.
            var orderResult = await SendOrder(order.BrokerAccount,strategyID, sendArg);
            if (orderResult.IsError)
            {
                return new ResultInfo<string>(-1, $"{order.BrokerAccount} sendorder error:{orderResult.ErrorMsg}", null);
            }
            return orderResult;
        }
        /// <summary>
        /// 获取挂撤单详情
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public ConcurrentDictionary<string, List<OrderInfo>> GetOrderInfoDic(BrokerAccount account)
        {
            //<策略ID,List<OrderInfo>>
            ConcurrentDictionary<string, List<OrderInfo>> dicOrderInfos = new ConcurrentDictionary<string, List<OrderInfo>>();
            // A null account yields an empty dictionary instead of a lookup.
            if (account == null) return dicOrderInfos;
            //<策略ID,List<OrderID>>
            if (_orderInfos.TryGetValue(account, out ConcurrentDictionary<string, List<string>> dicOrders))
            {
                //取出对应账户的所有订单 用于后续查询
                var orders = DataCenterManger.OrderCenter.Get(new List<BrokerAccount>() { account });
                //每个策略所属订单列表
                foreach (var dic in dicOrders)
                {
                    //策略订单列表
                    List<OrderInfo> lstOrder = new List<OrderInfo>();
                    //策略订单编号
                    List<string> orderIds = dic.Value;
                    //匹配到的策略对应的订单列表
                    var lstMatchedOrders = orders.FindAll(r => orderIds.Contains(r.OrderID));
                    lstMatchedOrders.ForEach(r =>
                    {
                        lstOrder.Add(r.DeepCopy());//一定要做deepcopy 否则在显示协程中 Flight那边账户变化 买卖方向列会不停变化 原因未知
                    });
                    // Every registered strategy of the account gets an entry, with an empty list
                    // when none of its stored IDs matches an order in the order center.
                    dicOrderInfos[dic.Key] = lstOrder;
                }
            }
            return dicOrderInfos;
        }
        /// <summary>
        /// 获取指定策略下的订单列表
        /// </summary>
        /// <param name="account"></param>
        /// <param name="strategyID"></param>
        /// <returns></returns>
        public List<OrderInfo> GetOrderInfoList(BrokerAccount account, string strategyID)
        {
            // Matched orders are added as the order center returns them, without DeepCopy; an
            // unregistered account or strategy yields an empty list.
            List<OrderInfo> lstOrderInfo = new List<OrderInfo>();
            //<策略ID,List<订单编号>>
            if (_orderInfos.TryGetValue(account, out var dic) && dic.TryGetValue(strategyID, out var orderIDs))
            {
                //取出对应账户的所有订单 用于后续查询
                List<OrderInfo> Orders = DataCenterManger.OrderCenter.Get(new List<BrokerAccount>() { account });
                lstOrderInfo.AddRange(Orders.FindAll(r => orderIDs.Contains(r.OrderID)));
            }
            return lstOrderInfo;
        }
        /// <summary>
        /// 撤销指定账户下的所有订单
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public async Task CancelAllOrders(BrokerAccount account)
        {
            // A per-strategy snapshot is built first, then open orders are cancelled one at a
            // time, each awaited before the next. A failure is logged and shown, and the loop goes
            // on. An account without a trade caller returns silently.
            var dicOrders = GetOrderInfoDic(account);
            Flight.TradeCenter.TradeCaller tradeCaller = Flight.TradeCenter.TradeCallerManager.Get(account);
            if (tradeCaller == null)
            {
                return;
            }

            foreach (var dic in dicOrders)
            {
                // Only orders that IsOpen reports as still open get a cancel request.
                List<OrderInfo> openOrders = dic.Value.FindAll(r => r.IsOpen());
                foreach (var order in openOrders)
                {
                    var ret = await tradeCaller.CancelOrder(new CancelOrderArg()
                    {
                        OrderID = order.OrderID,
                        Exchange = order.Exchange,
                        Symbol = order.Symbol
                    });
                    if (ret.IsError)
                    {
                        LogHelper.Trade.LogError($"CancelAllOrders error {order.Symbol} {order.OrderID} {ret.ErrorMsg}");
                        MessageTip.SetError("撤单失败", ret.ErrorMsg, order.BrokerAccount);
                    }
                    else
                    {
                        //撤单成功
                    }
                }
            }
        }
        /// <summary>
        /// 撤销指定策略下的所有订单
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public async Task CancelStrategyOrders(BrokerAccount account, string strategyID)
        {
            // An empty list returns before the trade caller is even looked up; otherwise this
            // works like CancelAllOrders for a single strategy.
            List<OrderInfo> orderList = GetOrderInfoList(account, strategyID);
            if (!orderList.Any())
            {
                return;
            }
            Flight.TradeCenter.TradeCaller tradeCaller = Flight.TradeCenter.TradeCallerManager.Get(account);
            if (tradeCaller == null)
            {
                return;
            }
            List<OrderInfo> openOrders = orderList.FindAll(r => r.IsOpen());
            foreach (var order in openOrders)
            {
                var ret = await tradeCaller.CancelOrder(new CancelOrderArg()
                {
                    OrderID = order.OrderID,
                    Exchange = order.Exchange,
                    Symbol = order.Symbol
                });
                if (ret.IsError)
                {
                    LogHelper.Trade.LogError($"CancelStrategyOrders error {order.Symbol} {order.OrderID} {ret.ErrorMsg}");
                    MessageTip.SetError("撤单失败", ret.ErrorMsg, order.BrokerAccount);
                }
                else
                {
                    //撤单成功
                }
            }
        }

        public async Task<bool> Contains(BrokerAccount account, string strategyID, string orderID)
        {
            // Taking the shared lock means the check only sees lists between complete SendOrder
            // appends and ID rewrites; an entry not yet rewritten to the final OrderID will not
            // equal it.
            using (await _threadAsyncLock.LockAsync())
            {
                if (_orderInfos.TryGetValue(account, out var dicStrategy)
                    && dicStrategy.TryGetValue(strategyID, out var orderIDs)) 
                {
                    return orderIDs.Contains(orderID);
                }
                return false;
            }
        }
        
        private void OrderCenter_OnEffectOrderChanged(BrokerAccount account, OrderInfo order)
        {

        }

        // DIY套利报单改变，需要更新内部记录的报单编号
        private async void OrderCenter_OrderDataChanged(BrokerAccount account, OrderInfo order)
        {
            // Orders without an ID cannot be matched or stored, so they are ignored.
            if (order == null || string.IsNullOrEmpty(order.OrderID)) return;

            // This unlocked pre-check returns early for accounts with no registered strategy.
            if (!_orderInfos.TryGetValue(account, out var dicStrategy) || !dicStrategy.Any())
            {
                return;
            }
            using (await _threadAsyncLock.LockAsync())
            {
                foreach (var pair in dicStrategy)
                {
                    var index = -1;
                    var orderIdList = pair.Value;
                    // An entry matches either by OrderID directly or, when it splits on '|' into
                    // at least three parts, by FrontID, SessionID and OrderRef in that order. For
                    // example, entry "2|100|15" matches an order with FrontID 2, SessionID "100"
                    // and OrderRef "15".
                    foreach (var localId in orderIdList)
                    {
                        var localIds = localId.Split('|');
                        if (localId == order.OrderID || (localIds.Length >= 3 && order.FrontID.ToString() == localIds[0] &&
                                                         order.SessionID == localIds[1] && order.OrderRef == localIds[2]))
                        {
                            index = orderIdList.IndexOf(localId);
                            break;
                        }
                    }

                    if (index >= 0)
                    {
                        // Overwriting the entry with OrderID lets later lookups by OrderID, such
                        // as GetOrderInfoList, Contains and the execution handler, find it; only
                        // the first matching strategy is updated and notified.
                        orderIdList[index] = order.OrderID;
                        ArbitrageOrderDataChanged?.Invoke(account, pair.Key, order);
                        break;
                    }
                }
            }
        }

        private async void TradeCenter_TransactionDataChanged(BrokerAccount account, TransactionInfo info)
        {
            if (info == null || string.IsNullOrEmpty(info.OrderID)) return;
            // Executions are recorded only for orders that some strategy of this account lists.
            if (!_orderInfos.TryGetValue(account, out var dicStrategy) || !dicStrategy.Any())
            {
                return;
            }
            using (await _threadAsyncLock.LockAsync())
            {
                foreach (var pair in dicStrategy)
                {
                    var orderIdList = pair.Value;
                    foreach (var localId in orderIdList)
                    {
                        // Matching is by exact OrderID only, so an entry still in
                        // FrontID|SessionID|OrderRef form collects no executions. The break leaves
                        // only the inner loop, and a repeat match in another strategy does no
                        // harm, because execution IDs are stored once each.
                        if (localId == info.OrderID)
                        {
                            AddOrUpdateTransactionDic(account, info);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates the account and order buckets on demand and keeps each execution ID once per
        /// order; for example, execution "E7" reported twice for order "A1" leaves ["E7"].
        /// </summary>
        private void AddOrUpdateTransactionDic(BrokerAccount account, TransactionInfo info)
        {
            if (!_transactionInfos.TryGetValue(account, out var dicTransactionInfo))
            {
                dicTransactionInfo = new ConcurrentDictionary<string, List<string>>();
                _transactionInfos[account] = dicTransactionInfo;
            }
            if (!dicTransactionInfo.TryGetValue(info.OrderID, out var lstTranIds))
            {
                lstTranIds = new List<string>();
                dicTransactionInfo[info.OrderID] = lstTranIds;
            }
            if (!lstTranIds.Contains(info.ExecutionID))
            {
                lstTranIds.Add(info.ExecutionID);
            }
        }

        /// <summary>
        /// Handles a new DIY contract list: each strategy whose contract code is missing from it is
        /// removed, together with the execution records of its orders, and each account that lost a
        /// strategy is notified. A null list removes every strategy.
        /// </summary>
        private void DiyArbitrageContractManager_DiyArbitrageListChanged(List<Security> list)
        {
            // Select is deferred, so every Contains call below re-enumerates list.
            var codeList = list?.Select(r => r.Code.ToString());
            foreach (var keyValue in _orderInfos)
            {
                var brokerAccount = keyValue.Key;
                var strategyInfos = keyValue.Value;
                List<string> deleteStrategies = new List<string>();
                foreach (var pair in strategyInfos)
                {
                    var strategyId = pair.Key;
                    var stragety = DiyArbitrageStrategyManager.Instance.GetStrategy(brokerAccount, strategyId);
                    if (codeList == null || !codeList.Contains(stragety.Contract.Code))
                    {
                        deleteStrategies.Add(strategyId);
                        var orderIdList = pair.Value;
                        foreach (var orderId in orderIdList)
                        {
                            if (_transactionInfos.TryGetValue(brokerAccount, out var ac) && ac.TryGetValue(orderId, out var lstTranIds))
                            {
                                _transactionInfos[brokerAccount].Remove(orderId, out _);
                            }
                        }
                    }
                }
                // The notification is raised only for accounts where at least one strategy was
                // removed, and it carries the dictionary left after removal.
                if (deleteStrategies.Any())
                {
                    foreach (var key in deleteStrategies)
                    {
                        strategyInfos.Remove(key, out _);
                    }
                    ArbitrageOrderListUpdatedNotify?.Invoke(brokerAccount, strategyInfos);
                }
            }
        }

        /// <summary>
        /// Strategies whose contract code equals the old security's code are dropped with their
        /// execution records, in the same way as in the list handler; they are not moved to
        /// newSecurity.
        /// </summary>
        private void DiyArbitrageContractManager_DiyArbitrageCodeChanged(Security oldSecurity, Security newSecurity)
        {
            foreach (var keyValue in _orderInfos)
            {
                var brokerAccount = keyValue.Key;
                var strategyInfos = keyValue.Value;
                List<string> changeStrategies = new List<string>();
                foreach (var pair in strategyInfos)
                {
                    var strategyId = pair.Key;
                    var stragety = DiyArbitrageStrategyManager.Instance.GetStrategy(brokerAccount, strategyId);
                    if (stragety.Contract.Code == oldSecurity.Code.ToString())
                    {
                        changeStrategies.Add(strategyId);
                        var orderIdList = pair.Value;
                        foreach (var orderId in orderIdList)
                        {
                            if (_transactionInfos.TryGetValue(brokerAccount, out var ac) && ac.TryGetValue(orderId, out var lstTranIds))
                            {
                                _transactionInfos[brokerAccount].Remove(orderId, out _);
                            }
                        }
                    }
                }
                if (changeStrategies.Any())
                {
                    foreach (var key in changeStrategies)
                    {
                        strategyInfos.Remove(key, out _);
                    }
                    ArbitrageOrderListUpdatedNotify?.Invoke(brokerAccount, strategyInfos);
                }
            }
        }

        /// <summary>
        /// Used only by the Instance getter to guard creation of the singleton.
        /// </summary>
        private static object _lockObject = new object();
        /// <summary>
        /// Static and shared by SendOrder, Contains and the order and execution handlers; Register,
        /// UnRegister and the two contract handlers do not take it.
        /// </summary>
        private static readonly AsyncLock _threadAsyncLock = new AsyncLock();
    }
}
