using Flight.Base;
using Privotec.Core;
using Privotec.Interface;
using Privotec.Util;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Jalsavan.Sdk;
using Jalsavan.Sdk.DiyArbitrage;

namespace Flight.BusinessModule
{
    /// <summary>
    /// The orders and fills of the DIY arbitrage strategies (DiyArbiStrategy): which order and which
    /// fill belongs to which strategy, orders sent and cancelled for a strategy, and the order and
    /// fill reports of the trade data centre handed on with their strategy.
    /// </summary>
    public class DiyArbiOrderManager
    {
        private static DiyArbiOrderManager _instance;
        private static readonly object _lockObject = new object();

        public static DiyArbiOrderManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lockObject)
                    {
                        if (_instance == null)
                        {
                            _instance = new DiyArbiOrderManager();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// An order report of a strategy's order (account, strategy ID, order).
        /// </summary>
        public event Action<BrokerAccount, string, OrderInfo> ArbitrageOrderDataChanged;

        /// <summary>
        /// A strategy's order refused (status Error).
        /// </summary>
        public event Action<BrokerAccount, string, OrderInfo> ArbitrageOrderError;

        /// <summary>
        /// Strategies of the account were dropped with their contract.
        /// </summary>
        public event Action<BrokerAccount> ArbitrageOrderListUpdatedNotify;

        /// <summary>
        /// A fill of a strategy's order.
        /// </summary>
        public event Action<BrokerAccount, TransactionInfo> TransactionChanged;

        /// <summary>
        /// Orders this manager was asked to cancel; any other cancel of a strategy order is unexpected.
        /// </summary>
        public ConcurrentBag<string> CancelOrderIds { get; } = new ConcurrentBag<string>();

        // account -> strategy ID -> order IDs
        private readonly ConcurrentDictionary<BrokerAccount, ConcurrentDictionary<string, List<string>>> _orderInfos = new();
        // account -> order ID -> fills
        private readonly ConcurrentDictionary<BrokerAccount, ConcurrentDictionary<string, List<TransactionInfo>>> _transactionInfos = new();
        private readonly AsyncLock _threadAsyncLock = new AsyncLock();

        private DiyArbiOrderManager()
        {
            AppService.TradeDataCenter.OrderDataChanged += TradeDataCenter_OrderDataChanged;
            AppService.TradeDataCenter.TransactionDataChanged += TradeDataCenter_TransactionDataChanged;
            DiyArbitrageContractManager.DiyArbitrageListChanged += DiyArbitrageContractManager_DiyArbitrageListChanged;
            DiyArbitrageContractManager.DiyArbitrageCodeChanged += DiyArbitrageContractManager_DiyArbitrageCodeChanged;
        }

        /// <summary>
        /// The orders that send one leg's volume on the leg's side (the order window has already
        /// turned the legs of a sell strategy around): Open opens, Close closes the opposite
        /// position, Auto goes through the two-key rule (close what the position allows, open the
        /// rest).
        /// </summary>
        public static async Task<ResultInfo<List<SendOrderArg>>> GetSendOrderArgList(DiyArbiStrategy strategy, DiyArbitrageLegOrderArg legArg, int volume, double price)
        {
            var orderSide = legArg.OrderSide;
            var orderArgs = new List<SendOrderArg>();
            if (strategy.Offset == DiyArbitrageOffset.Auto)
            {
                orderArgs.AddRange(await TwoKeyTradeOperate.GetTwoKeySendOrderAgrs(strategy.BrokerAccount, legArg.OrderCode, volume, price, orderSide));
            }
            else if (strategy.Offset == DiyArbitrageOffset.Open)
            {
                orderArgs.Add(new SendOrderArg
                {
                    Exchange = legArg.OrderCode.Exchange,
                    Symbol = legArg.OrderCode.InstrumentId,
                    OrderType = OrderType.LMT,
                    Quantity = volume,
                    Offset = Offset.Open,
                    OrderSide = orderSide,
                    HedgeFlag = legArg.HedgeFlag,
                    OrderCommand = legArg.OrderCommand,
                    Price = price,
                });
            }
            else
            {
                // a buy closes a short position, a sell a long one
                var side = orderSide == OrderSide.Buy ? PosSide.Short : PosSide.Long;
                orderArgs.AddRange(TradeHelper.GetCloseOrderArgs(side, legArg.OrderCode, strategy.BrokerAccount, volume, price, legArg.HedgeFlag));
            }
            foreach (var arg in orderArgs)
            {
                arg.BrokerAccount = strategy.BrokerAccount;
                arg.OrderCommand = legArg.OrderCommand;
            }
            if (!orderArgs.Any())
            {
                return new ResultInfo<List<SendOrderArg>>(-1, $"{legArg.OrderCode.InstrumentId} 无可下单手数（检查持仓）", orderArgs);
            }
            return new ResultInfo<List<SendOrderArg>>(0, "ok", orderArgs);
        }

        /// <summary>
        /// Sends an order and records its ID under the strategy (under the lock the report handlers
        /// take, so a report never misses an order that was just sent).
        /// </summary>
        public async Task<ResultInfo<string>> SendOrder(BrokerAccount account, string strategyID, SendOrderArg arg)
        {
            arg.BrokerAccount = account;
            using (await _threadAsyncLock.LockAsync())
            {
                var ret = await AppService.GetService<ITradeCallerService>().SendOrder(arg);
                if (!ret.IsError)
                {
                    var strategies = _orderInfos.GetOrAdd(account, _ => new ConcurrentDictionary<string, List<string>>());
                    strategies.GetOrAdd(strategyID, _ => new List<string>()).Add(ret.Data);
                }
                return ret;
            }
        }

        /// <summary>
        /// Cancels an order; the ID is remembered first, so its cancel report reads as expected.
        /// </summary>
        public async Task<ResultInfo> CancelOrder(BrokerAccount account, CancelOrderArg arg)
        {
            arg.BrokerAccount = account;
            var order = AppService.TradeDataCenter.GetOrderInfos(account).Find(r => r.OrderID == arg.OrderID);
            if (order != null)
            {
                arg.Symbol ??= order.Symbol;
                arg.Exchange = order.Exchange;
            }
            CancelOrderIds.Add(arg.OrderID);
            return await AppService.GetService<ITradeCallerService>().CancelOrder(arg);
        }

        /// <summary>
        /// Cancels the open orders of one strategy.
        /// </summary>
        public async Task CancelStrategyOrders(BrokerAccount account, string strategyID)
        {
            foreach (var order in GetOrderInfoList(account, strategyID).FindAll(r => r.IsOpen()))
            {
                var ret = await CancelOrder(account, new CancelOrderArg { OrderID = order.OrderID, Symbol = order.Symbol, Exchange = order.Exchange });
                if (ret.IsError)
                {
                    LogHelper.Trade.LogError($"CancelStrategyOrders error {order.Symbol} {order.OrderID} {ret.ErrorMsg}");
                }
            }
        }

        /// <summary>
        /// Cancels the open orders of every strategy of the account.
        /// </summary>
        public async Task CancelAllOrders(BrokerAccount account)
        {
            if (account == null || !_orderInfos.TryGetValue(account, out var strategies))
            {
                return;
            }
            foreach (var strategyID in strategies.Keys.ToList())
            {
                await CancelStrategyOrders(account, strategyID);
            }
        }

        /// <summary>
        /// Cancels a strategy order and sends its unfilled rest again at the given price.
        /// </summary>
        public async Task<ResultInfo<string>> FollowOrder(string strategyID, OrderInfo order, double openPrice)
        {
            var retCancel = await CancelOrder(order.BrokerAccount, new CancelOrderArg { OrderID = order.OrderID, Symbol = order.Symbol, Exchange = order.Exchange });
            if (retCancel.IsError)
            {
                return new ResultInfo<string>(-1, $"{order.BrokerAccount} cancel order error:{retCancel.ErrorMsg}", null);
            }
            return await SendOrder(order.BrokerAccount, strategyID, new SendOrderArg
            {
                Symbol = order.Symbol,
                Exchange = order.Exchange,
                Offset = order.Offset,
                OrderSide = order.OrderSide,
                Quantity = order.Quantity - order.Filled,
                OrderType = OrderType.LMT,
                Price = openPrice,
                OrderCommand = order.Command
            });
        }

        /// <summary>
        /// The strategies of the account that have sent orders.
        /// </summary>
        public List<DiyArbiStrategy> GetStrategyList(BrokerAccount account)
        {
            if (account == null || !_orderInfos.TryGetValue(account, out var strategies))
            {
                return new List<DiyArbiStrategy>();
            }
            return strategies.Keys.Select(id => DiyArbiStrategyManager.Instance.GetStrategy(account, id)).Where(r => r != null).ToList();
        }

        /// <summary>
        /// The trade data centre's orders of one strategy.
        /// </summary>
        public List<OrderInfo> GetOrderInfoList(BrokerAccount account, string strategyID)
        {
            if (account == null || !_orderInfos.TryGetValue(account, out var strategies) || !strategies.TryGetValue(strategyID, out var orderIDs))
            {
                return new List<OrderInfo>();
            }
            return AppService.TradeDataCenter.GetOrderInfos(account).FindAll(r => orderIDs.Contains(r.OrderID));
        }

        public async Task<bool> Contains(BrokerAccount account, string strategyID, string orderID)
        {
            using (await _threadAsyncLock.LockAsync())
            {
                return _orderInfos.TryGetValue(account, out var strategies)
                    && strategies.TryGetValue(strategyID, out var orderIDs) && orderIDs.Contains(orderID);
            }
        }

        /// <summary>
        /// Whether the order belongs to any strategy of the account.
        /// </summary>
        public async Task<bool> Contains(BrokerAccount account, string orderID)
        {
            using (await _threadAsyncLock.LockAsync())
            {
                return FindStrategy(account, orderID) != null;
            }
        }

        /// <summary>
        /// The strategy whose order made the fill with this execution ID.
        /// </summary>
        public bool TryGetStrategy(BrokerAccount account, string executionID, out string strategyID)
        {
            strategyID = null;
            var trade = FindTransaction(account, executionID);
            if (trade != null)
            {
                strategyID = FindStrategy(account, trade.OrderID);
            }
            return !string.IsNullOrEmpty(strategyID);
        }

        /// <summary>
        /// The trade date of a strategy's fill; MinValue when the fill is not known.
        /// </summary>
        public DateTime GetTradeDate(BrokerAccount account, string strategyID, string executionID)
        {
            var trade = FindTransaction(account, executionID);
            if (trade == null || FindStrategy(account, trade.OrderID) != strategyID)
            {
                return DateTime.MinValue;
            }
            return trade.ExecutionTime.Date;
        }

        private TransactionInfo FindTransaction(BrokerAccount account, string executionID)
        {
            if (account == null || !_transactionInfos.TryGetValue(account, out var orders))
            {
                return null;
            }
            return orders.Values.SelectMany(r => r).FirstOrDefault(r => r.ExecutionID == executionID);
        }

        private string FindStrategy(BrokerAccount account, string orderID)
        {
            if (account == null || !_orderInfos.TryGetValue(account, out var strategies))
            {
                return null;
            }
            return strategies.FirstOrDefault(r => r.Value.Contains(orderID)).Key;
        }

        // A strategy's order report: an ID recorded as "FrontID|SessionID|OrderRef" becomes the
        // order's ID, and the report is handed on with its strategy.
        private async void TradeDataCenter_OrderDataChanged(BrokerAccount account, OrderInfo order)
        {
            if (order == null || string.IsNullOrEmpty(order.OrderID) || !_orderInfos.TryGetValue(account, out var strategies))
            {
                return;
            }
            string strategyID = null;
            using (await _threadAsyncLock.LockAsync())
            {
                foreach (var pair in strategies)
                {
                    var index = pair.Value.FindIndex(localId =>
                    {
                        var ids = localId.Split('|');
                        return localId == order.OrderID || (ids.Length >= 3 && order.FrontID.ToString() == ids[0] && order.SessionID == ids[1] && order.OrderRef == ids[2]);
                    });
                    if (index >= 0)
                    {
                        pair.Value[index] = order.OrderID;
                        strategyID = pair.Key;
                        break;
                    }
                }
            }
            if (strategyID == null)
            {
                return;
            }
            ArbitrageOrderDataChanged?.Invoke(account, strategyID, order);
            if (order.Status == OrderStatus.Rejected)
            {
                ArbitrageOrderError?.Invoke(account, strategyID, order);
            }
        }

        private async void TradeDataCenter_TransactionDataChanged(BrokerAccount account, TransactionInfo info)
        {
            if (info == null || string.IsNullOrEmpty(info.OrderID))
            {
                return;
            }
            using (await _threadAsyncLock.LockAsync())
            {
                if (FindStrategy(account, info.OrderID) == null)
                {
                    return;
                }
                var fills = _transactionInfos.GetOrAdd(account, _ => new ConcurrentDictionary<string, List<TransactionInfo>>())
                    .GetOrAdd(info.OrderID, _ => new List<TransactionInfo>());
                if (fills.Any(r => r.ExecutionID == info.ExecutionID))
                {
                    return;
                }
                fills.Add(info);
            }
            TransactionChanged?.Invoke(account, info);
        }

        // strategies whose contract is gone are dropped with their orders and fills
        private void DiyArbitrageContractManager_DiyArbitrageListChanged(List<Security> list)
        {
            var codes = list?.Select(r => r.Code.ToString()).ToList();
            DropStrategies(s => codes == null || !codes.Contains(s.Contract.Code));
        }

        private void DiyArbitrageContractManager_DiyArbitrageCodeChanged(Security oldSecurity, Security newSecurity)
        {
            DropStrategies(s => s.Contract.Code == oldSecurity.Code.ToString());
        }

        private void DropStrategies(Func<DiyArbiStrategy, bool> predicate)
        {
            foreach (var pair in _orderInfos)
            {
                var account = pair.Key;
                var dropped = pair.Value.Keys.Where(id =>
                {
                    var strategy = DiyArbiStrategyManager.Instance.GetStrategy(account, id);
                    return strategy?.Contract == null || predicate(strategy);
                }).ToList();
                foreach (var id in dropped)
                {
                    if (pair.Value.TryRemove(id, out var orderIDs) && _transactionInfos.TryGetValue(account, out var fills))
                    {
                        orderIDs.ForEach(orderID => fills.TryRemove(orderID, out _));
                    }
                }
                if (dropped.Any())
                {
                    ArbitrageOrderListUpdatedNotify?.Invoke(account);
                }
            }
        }
    }
}
