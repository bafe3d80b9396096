/*
 * Keeps a per-account cache of orders and fills reported by trade callers, and raises events
 * whenever that cache changes. Register hooks a caller's order, fill and connect events, then runs
 * a full Request, which replaces the account's order list through SetOrderInfos and adjusts quote
 * subscriptions based on which orders are open. Pushed order updates go through
 * OrderChangedOperate and fills through OrderFilledOperate, each on a thread-pool task, and both
 * write through LockUpdateOrder while holding _objLock. Once an order reaches AllDealed,
 * AllCancelled or Rejected, its ID is recorded as closed and LockUpdateOrder ignores any later
 * update to it. Readers get deep copies, never the cached objects.
 */
using Flight.Base;
using Flight.Quote;
using Flight.TradeCore;
using Jalsavan.Sdk;
using NotifyCommands = Flight.Sdk.NotifyCommands;
using Privotec.Util;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Flight.TradeCenter.DataCenter
{
    using ITradeCaller = Privotec.Interface.ITradeCaller;
    /// <summary>
    /// Caches orders and fills per broker account and publishes changes through three events.
    /// </summary>
    public class OrderDataCenter : BaseDataCenter
    {
        /// <summary>
        /// 账户变化情况，外带账户名称及变化委托回报
        /// </summary>
        public event Action<BrokerAccount, OrderInfo> OrderDataChanged;
        /// <summary>
        /// The event of order changed.
        /// </summary>
        public event Action<BrokerAccount, OrderInfo> OnEffectOrderChanged;
        /// <summary>
        /// A fill together with the order it advanced (raised after the order is updated).
        /// </summary>
        public event Action<BrokerAccount, OrderInfo, TransactionInfo> TransactionOrderDataChanged;

        /// <summary>
        /// Guards the lists stored inside the dictionaries and the closed-ID map.
        /// ConcurrentDictionary protects only its own buckets, not the List values it holds.
        /// </summary>
        readonly object _objLock = new object();
        ConcurrentDictionary<BrokerAccount, List<OrderInfo>> _orderInfos =
            new ConcurrentDictionary<BrokerAccount, List<OrderInfo>>();
        /// <summary>
        /// Order IDs per account that reached a terminal status. LockUpdateOrder checks this and
        /// drops later updates to those orders.
        /// </summary>
        Dictionary<BrokerAccount, List<string>> _closedOrderID = new Dictionary<BrokerAccount, List<string>>();
        ConcurrentDictionary<BrokerAccount, List<TransactionInfo>> _transactionInfos =
            new ConcurrentDictionary<BrokerAccount, List<TransactionInfo>>();
        /// <summary>
        /// Quote subscription ID captured at registration. HandleQuote uses it to subscribe and
        /// unsubscribe symbols, and UnRegister uses it to drop the whole subscription.
        /// </summary>
        private Dictionary<BrokerAccount, int> _subQuoteIdDic = new Dictionary<BrokerAccount, int>();
        
        public OrderDataCenter()
        {
            DataName = "OrderData";
        }

        /// <summary>
        /// Handlers are attached before the initial Request, so pushes that arrive during loading
        /// are not lost. The account is marked not-inited until that first fetch has finished.
        /// </summary>
        public async Task Register(ITradeCaller trader)
        {
            _subQuoteIdDic[trader.BrokerAccount] = QuoteManager.Instance.InstanceID;
            trader.OnOrderChanged += TradeAdapter_OnOrderChanged;
            trader.OnTransactionChanged += TradeAdapter_OnTradeChanged;
            trader.OnConnected += TradeAdapter_OnConnected;
            InitedAccounts.Add(trader.BrokerAccount, false);
            await Request(trader.BrokerAccount, "Init", true).ConfigureAwait(false);
            InitedAccounts[trader.BrokerAccount] = true;
        }

        /// <summary>
        /// Reverses Register: detaches the handlers, discards cached orders, fills and closed IDs,
        /// and cancels the account's quote subscription.
        /// </summary>
        public void UnRegister(ITradeCaller trader)
        {
            trader.OnOrderChanged -= TradeAdapter_OnOrderChanged;
            trader.OnTransactionChanged -= TradeAdapter_OnTradeChanged;
            trader.OnConnected -= TradeAdapter_OnConnected;
            if (InitedAccounts.ContainsKey(trader.BrokerAccount))
            {
                InitedAccounts.Remove(trader.BrokerAccount);
            }
            _orderInfos.TryRemove(trader.BrokerAccount, out _);
            _transactionInfos.TryRemove(trader.BrokerAccount, out _);
            _closedOrderID.Remove(trader.BrokerAccount);
            if (_subQuoteIdDic.ContainsKey(trader.BrokerAccount))
            {
                QuoteManager.Instance.QuoteRequestUnSub(_subQuoteIdDic[trader.BrokerAccount]);
                _subQuoteIdDic.Remove(trader.BrokerAccount);
            }

        }
        /// <summary>
        /// Accounts with no cached list are skipped. Each order returned is a deep copy made by
        /// Get(account).
        /// </summary>
        public List<OrderInfo> Get(List<BrokerAccount> accounts)
        {
            List<OrderInfo> result = new List<OrderInfo>();
            foreach (var account in accounts)
            {
                if (_orderInfos.ContainsKey(account))
                {
                    var list = Get(account);
                    result.AddRange(list);
                }
            }
            return result;
        }
        /// <summary>
        /// A null account or an unknown account yields an empty list. The copy is taken under the
        /// lock so that LockUpdateOrder cannot change the list while it is being enumerated.
        /// </summary>
        public List<OrderInfo> Get(BrokerAccount account)
        {
            if (account == null)
            {
                return new List<OrderInfo>();
            }
            var copyData = new List<OrderInfo>();
            if (_orderInfos.TryGetValue(account, out var orderInfos))
            {
                lock (_objLock)
                {
                    orderInfos.ForEach(x => { copyData.Add(x.DeepCopy()); });
                }
            }
            return copyData;
        }
        /// <summary>
        /// Filters by IsOpen on the copies, so changing the results does not affect the cache.
        /// </summary>
        public List<OrderInfo> GetOpenOrderInfos(BrokerAccount account)
        {
            return Get(account).FindAll(x=>x.IsOpen()).ToList();
        }
        /// <summary>
        /// Merges and swaps in the whole list under the lock. The event is raised with a null
        /// order, which tells listeners the entire list was replaced.
        /// </summary>
        private void SetOrderInfos(BrokerAccount account,List<OrderInfo> data)
        {
            lock (_objLock)
            {
                List<OrderInfo> orderInfos = GetCheckedOrders(account, data);
                _orderInfos.AddOrUpdate(account, orderInfos, (key, value) => orderInfos);
            }
            SendOrderChanged(account);
        }

        /// <summary>
        /// CheckRequest from the base class decides whether to proceed and supplies the caller. On
        /// success the cache is replaced first, and quotes are adjusted afterwards from the same
        /// reply.
        /// </summary>
        public async Task Request(BrokerAccount account, string source, bool init = false)
        {
            if (!CheckRequest(account, source, init, out var caller))
            {
                return;
            }
            LogHelper.Trade.LogWhenInnerUser(account.AccountID + " Begin Request OrderInfo from " + source);
            var result = await caller.GetOrderInfo();
            if (result.IsError)
            {
                CheckError(account, result);
                return;
            }
            LogInfo(result.Data, account, source);
            SetOrderInfos(account, result.Data);
            HandleQuote(account, result.Data);       
        }

        /// <summary>
        /// Only ErrorNo -3 schedules a retry, after 3 seconds, and the retry is not awaited. If the
        /// retry fails the same way, it schedules another, so retries repeat every 3 seconds. All
        /// other errors are only logged.
        /// </summary>
        private void CheckError(BrokerAccount account, ResultInfo<List<OrderInfo>> result)
        {
            if (result.ErrorNo == -3)
            {
                Task.Run(async () =>
                {
                    await Task.Delay(3000);
                    Request(account, "Retry OrderInfo");
                });
            }
            LogHelper.Trade.LogError(account.AccountID + " Request OrderInfo Error:" + result.ErrorMsg);
        }

        /// <summary>
        /// Runs under _objLock from SetOrderInfos. If the reply lists an order as open but the
        /// cache already holds it as not open, the cached copy is kept. Example: cached A is
        /// AllDealed and the reply shows A as Inserted, so A stays AllDealed. A null reply returns
        /// an empty list, which clears the account.
        /// </summary>
        private List<OrderInfo> GetCheckedOrders(BrokerAccount account,List<OrderInfo> reqOrders)
        {
            List<OrderInfo> orders = new List<OrderInfo>();
            if (reqOrders == null)
            {
                return orders;
            }
            foreach (var order in reqOrders)
            {
                if (order.IsOpen() && _orderInfos.TryGetValue(account, out var orderInfos))
                {
                    var item = orderInfos.Find(x => x.OrderID == order.OrderID);
                    if (item != null)
                    {
                        if (!item.IsOpen())
                        {
                            orders.Add(item);
                            continue;
                        }
                    }
                }
                order.BrokerAccount = account;
                orders.Add(order);
            }
            return orders;
        }

        /// <summary>
        /// Builds distinct symbol lists: symbols of open orders to subscribe and symbols of other
        /// orders to unsubscribe. Distinctness relies on List.Contains, and therefore on Code_F
        /// equality.
        /// </summary>
        private void HandleQuote(BrokerAccount account,List<OrderInfo> orderInfos)
        {
            if (orderInfos == null)
            {
                return;
            }
            if (!_subQuoteIdDic.TryGetValue(account,out int subQuoteID))
            {
                return;
            }
            var subCodeList = new List<Code_F>();
            var unSubCode = new List<Code_F>();
            foreach (var item in orderInfos)
            {
                var code = new Code_F(item.Symbol);
                if (item.IsOpen())
                {
                    if (!subCodeList.Contains(code))
                    {
                        subCodeList.Add(code);
                    }
                }
                else
                {
                    if (!unSubCode.Contains(code))
                    {
                        unSubCode.Add(code);
                    }
                }
            }
            // A symbol with both an open and a finished order stays subscribed. Example: X has one
            // filled and one pending order, so X is subscribed and not unsubscribed.
            unSubCode = unSubCode.FindAll(r => !subCodeList.Contains(r));
            unSubCode.ForEach(r => QuoteManager.Instance.QuoteRequestUnSub(subQuoteID, r.InstrumentId));
            QuoteManager.Instance.QuoteRequestSub(subQuoteID, subCodeList, null);
        }

        /// <summary>
        /// Refetches all orders 2 seconds after a reconnect. The handler is async void and does not
        /// await Request.
        /// </summary>
        private async void TradeAdapter_OnConnected(BrokerAccount account, string address)
        {
            await Task.Delay(2000);
            Request(account, "OnConnected");
        }

        /// <summary>
        /// Fills without an OrderID are ignored. Processing moves to a thread-pool task that sleeps
        /// 50 ms before calling OrderFilledOperate.
        /// </summary>
        private void TradeAdapter_OnTradeChanged(BrokerAccount account, TransactionInfo trade)
        {
            if (trade == null || string.IsNullOrEmpty(trade.OrderID))
            {
                return;
            }
            LogHelper.Trade.LogWhenInnerUser($"OnTradeChanged: {account.AccountID} {trade.OrderID} {trade.Symbol} {trade.OrderSide} {trade.Offset} {trade.Price} {trade.Volume} TradeID:{trade.ExecutionID} {trade.ExecutionTime}");
            Task.Run((() =>
            {
                Thread.Sleep(50);
                OrderFilledOperate(account, trade);
            }));
        }

        /// <summary>
        /// Rejections are printed even when the OrderID is empty. Submit updates are logged but
        /// never applied to the cache.
        /// </summary>
        private void TradeAdapter_OnOrderChanged(BrokerAccount account, OrderInfo order)
        {
            if (order?.Status==OrderStatus.Rejected)
            {
                LogMessage(account, order);
            }
            if (order == null||string.IsNullOrEmpty(order.OrderID))
            {
                return;
            }
            LogHelper.Trade.LogInfo($"OnOrderChanged: {account.AccountID} {order.OrderID} {order.Symbol} {order.OrderSide} {order.Offset} {order.Price} {order.Quantity} {order.Filled} {order.Status} {order.SessionID},{order.OrderSource}");
            if (order.Status == OrderStatus.Submit)
            {
                return;
            }
            Task.Run((() =>
            {
                OrderChangedOperate(account, order);
            }));
        }

        /// <summary>
        /// PendingCancel is not applied; it triggers a full refetch instead. Any exception while
        /// applying an update also falls back to a full refetch.
        /// </summary>
        private void OrderChangedOperate(BrokerAccount account, OrderInfo order)
        {
            if (order.Status == OrderStatus.PendingCancel)
            {
                Request(account, "When PendingCancel");
                return;
            }
            try
            {
                lock (_objLock)
                {
                    if (_orderInfos.TryGetValue(account, out var orders))
                    {
                        // 先去检查这个订单是否存在且状态相同，如果是直接忽略
                        var existOrder = orders.Find(a => a.OrderID == order.OrderID && a.Status == order.Status);
                        if (existOrder != null)
                        {
                            return;
                        }
                    }
                    if (_transactionInfos.TryGetValue(account,out var trades))
                    {
                        // Narrows the fills to this order, matching on OrderID only. ConfirmID is
                        // not checked here.
                        trades = trades.FindAll(x => x.OrderID == order.OrderID);
                    }
                    // Fills may arrive before the Inserted event, so they are folded in here.
                    // Example: Quantity 5 with fills of 2 and 3 gives Filled 5 and AllDealed. A
                    // single fill of 2 gives PartialDealed.
                    if (order.Status == OrderStatus.Inserted)
                    {
                        if (trades!=null && trades.Count>0)
                        {
                            order.Filled = Math.Min(trades.Sum(x => x.Volume), order.Quantity);
                            order.Status = order.Filled >= order.Quantity ? OrderStatus.AllDealed : OrderStatus.PartialDealed;
                        }
                    }
                    LockUpdateOrder(account, order);
                }
                // Fill statuses skip OnEffectOrderChanged and the printed message, because fills
                // are reported through TransactionOrderDataChanged.
                if (order.Status != OrderStatus.AllDealed && order.Status != OrderStatus.PartialDealed)
                {
                    OnEffectOrderChanged?.Invoke(account, order);
                    LogMessage(account, order);
                }
                SendOrderChanged(account, order);
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogError(ex.ToString());
                 Request(account,"OrderChanged Exception");
            }
        }

        /// <summary>
        /// Stores the fill, then advances a copy of the matching order and writes it back under the
        /// lock. Events are raised after the lock is released.
        /// </summary>
        private void OrderFilledOperate(BrokerAccount account, TransactionInfo trade)
        {
            OrderInfo oInfo = null;
            lock (_objLock)
            {
                if (!_transactionInfos.TryGetValue(account, out var trades))
                {
                    trades = new List<TransactionInfo>();
                    _transactionInfos.TryAdd(account, trades);
                }
                // Fills are deduplicated by ExecutionID, so a repeated fill event is stored once
                // and does not advance the order again.
                if (trades.Find(x => x.ExecutionID == trade.ExecutionID) == null)
                {
                    trade.BrokerAccount = account;
                    trades.Add(trade);
                }
                else
                {
                    return;
                }
                if (!_orderInfos.TryGetValue(account, out var orders))
                {
                    return;
                }
                // A fill can refer to an order by either its OrderID or its ConfirmID.
                var order = orders.Find(x => x.OrderID == trade.OrderID || x.ConfirmID == trade.OrderID);
                if (order == null)
                {
                    return;
                }
                oInfo = order.DeepCopy();
                // Filled is capped at Quantity. Example: Quantity 10, Filled 4 plus a fill of 3
                // gives 7 and PartialDealed. A further fill of 8 is capped at 10 and gives
                // AllDealed.
                oInfo.Filled = Math.Min(oInfo.Filled + trade.Volume, oInfo.Quantity);
                oInfo.Status = oInfo.Quantity - oInfo.Filled > 0
                    ? OrderStatus.PartialDealed
                    : OrderStatus.AllDealed;
                LockUpdateOrder(account, oInfo);
            }
            SendOrderChanged(account, oInfo);
            TransactionOrderDataChanged?.Invoke(account, oInfo, trade);
        }

        /// <summary>
        /// Callers must hold _objLock. Existing entries are replaced by OrderID, new ones are
        /// appended, and a list is created if the account has none.
        /// </summary>
        private void LockUpdateOrder(BrokerAccount account, OrderInfo order)
        {
            if (account == null || order==null)
            {
                return;
            }
            if (_closedOrderID.TryGetValue(account, out var closedOrderIDs))
            {
                if (closedOrderIDs.Contains(order.OrderID))
                {
                    return;
                }
            }
            // Terminal statuses record the ID, so this update is stored but any later update to
            // the order is ignored.
            if (order.Status == OrderStatus.AllDealed || order.Status == OrderStatus.AllCancelled || order.Status == OrderStatus.Rejected)
            {
                if (!_closedOrderID.TryGetValue(account, out var orderIDs))
                {
                    orderIDs = new List<string>();
                    _closedOrderID.Add(account, orderIDs);
                }
                orderIDs.Add(order.OrderID);
            }
            order.BrokerAccount = account;
            if (_orderInfos.TryGetValue(account, out var orders))
            {
                int index = orders.FindIndex(a => a.OrderID == order.OrderID);
                if (index >= 0)
                {
                    orders[index] = order;
                }
                else
                {
                    orders.Add(order);
                }
            }
            else
            {
                orders = new List<OrderInfo> { order };
                _orderInfos.TryAdd(account, orders);
            }
        }

        /// <summary>
        /// A null order tells listeners the account's whole list was replaced.
        /// </summary>
        private void SendOrderChanged(BrokerAccount account)
        {
            OrderDataChanged?.Invoke(account, null);
        }

        private void SendOrderChanged(BrokerAccount account,OrderInfo order)
        {
            OrderDataChanged?.Invoke(account, order);
        }

        /// <summary>
        /// Submit and None print nothing. Rejected and CancelFailed print the broker's Note as the
        /// reason. Every other status prints the status, symbol, side, offset, price and quantity.
        /// </summary>
        private void LogMessage(BrokerAccount account,OrderInfo data)
        {
            if (data.Status == OrderStatus.Submit || data.Status == OrderStatus.None)
            {
                return;
            }
            string txt = string.Empty;
            if (data.Status == OrderStatus.Rejected)
            {
                txt = $"委托失败 原因：{data.Note}";
            }
            else if (data.Status == OrderStatus.CancelFailed)
            {
                txt = $"撤单失败 原因：{data.Note}";
            }
            else
            {
                txt = $"{data.Status.GetEnumDescription()} {data.Symbol} {data.OrderSide.GetEnumDescription()} {data.Offset.GetEnumDescription()} {data.Price} {data.Quantity}手";
            }
            NotifyCommands.Instance.InvokePrintLogMessage(txt, account);
        }

        /// <summary>
        /// Always logs the total, open and open-futures counts. Inner users also get one line per
        /// order. A null reply is counted as empty.
        /// </summary>
        private void LogInfo(List<OrderInfo> orders, BrokerAccount account, string source)
        {
            if (orders == null)
            {
                orders = new List<OrderInfo>();
            }
            string log = $"{account} order {orders.Count} {orders.FindAll(x => x.IsOpen()).Count} {orders.FindAll(x => x.IsOpen() && x.ProductClass == ProductClass.Futures).Count}";
            if (InnerUser.IsInner())
            {
                log += " Result:...{Side,Offset,Vol,Fill,Status,ID,Time,Source}...Request from " + source + Environment.NewLine;
                foreach (var v in orders)
                {
                    log += $"{v.Symbol},{v.Exchange},{v.OrderSide},{v.Offset},{v.Quantity},{v.Filled},{v.Status},{v.OrderID},{v.OrderTime},{v.OrderSource};";
                    log += Environment.NewLine;
                }
            }
            LogHelper.Trade.LogInfo(log);
        }
    }
}
