/*
 * Sends order-cancel requests through each account's trader caller and records which orders the
 * order center later reports as fully cancelled, through one shared instance. The constructor
 * subscribes to the order center's change event. The handler adds the ID of each AllCancelled
 * order to a per-account list, but only for accounts a cancel method has already registered. The
 * wait methods poll those lists under an async lock until an ID shows up or time runs out, and the
 * AndAwait methods chain a cancel with a wait. Dispose unsubscribes, clears the lists and resets
 * the shared instance.
 */
using Flight.Base;
using Privotec.Util;
using System.Collections.Concurrent;

namespace Flight.TradeCenter.DataCenter;
public class CancelOrderManager : IDisposable
{
    /// <summary>
    /// Maps each registered account to the IDs seen as fully cancelled; entries are added by the
    /// cancel methods, and IDs are only removed when Dispose clears the whole map.
    /// </summary>
    private ConcurrentDictionary<BrokerAccount, List<string>> _cancelOrdersDic;
    #region 单例
    private static CancelOrderManager? _CancelOrderManager = null;
    /// <summary>
    /// Serialises access to the List&lt;string&gt; values, which are not thread-safe, between the
    /// handler adding IDs and waiters copying them.
    /// </summary>
    private readonly AsyncLock _asyncLock = new AsyncLock();
    private static readonly object _lock = new object();
    public static CancelOrderManager Instance
    {
        get
        {
            // Double-checked locking: the outer check skips the lock once built, the inner one
            // stops two threads that both saw null from creating two instances.
            if (_CancelOrderManager == null)
            {
                lock (_lock)
                {
                    if (_CancelOrderManager == null)
                    {
                        _CancelOrderManager = new CancelOrderManager();
                    }
                }
            }
            return _CancelOrderManager;
        }
    }

    private CancelOrderManager()
    {
        _cancelOrdersDic = new ConcurrentDictionary<BrokerAccount, List<string>>();
        DataCenterManger.OrderCenter.OrderDataChanged += OrderCenter_OrderDataChanged;
    }
    #endregion
    /// <summary>
    /// Being async void, an exception here cannot reach the event raiser, so everything is caught
    /// and logged below; a repeated AllCancelled event simply adds the ID again.
    /// </summary>
    private async void OrderCenter_OrderDataChanged(BrokerAccount account, Base.OrderInfo order)
    {
        if (order == null)
        {
            return;
        }
        try
        {
            // Events for accounts that no cancel call has registered yet are dropped, so their
            // cancellations are never recorded.
            if (_cancelOrdersDic.ContainsKey(account))
            {
                if (order.Status == OrderStatus.AllCancelled)
                {
                    using (await _asyncLock.LockAsync())
                    {
                        _cancelOrdersDic[account].Add(order.OrderID);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Privotec.Util.APMLogger.AddTradeExceptionAndLocal(ex, nameof(CancelOrderManager) + "." + nameof(OrderCenter_OrderDataChanged), "");
        }
    }
    /// <summary>
    /// 等待撤单回调
    /// </summary>
    /// <param name="account"></param>
    /// <param name="orderID"></param>
    /// <param name="timeout"></param>
    /// <returns></returns>
    public async Task<bool> WaitCancelOrderCallBack(BrokerAccount account, string orderID, int timeout = 2000)
    {
        var isCanceled = false;

        // Polls on a thread-pool thread; isCanceled is captured and set from inside the lambda.
        await Task.Run(async () =>
        {
            var interval = 20;
            // Runs timeout/20 + 1 times: the default 2000 gives 101 checks, roughly 2020 ms;
            // timeout 0 still gives one check, and -40 gives none, returning false.
            for (int i = 0; i <= timeout / interval; i++)
            {
                // The delay comes first, so even an already recorded ID is seen only after about
                // 20 ms.
                await Task.Delay(interval);
                using (await _asyncLock.LockAsync())
                {
                    if (_cancelOrdersDic.TryGetValue(account, out List<string> cancelOrderIDs))
                    {
                        var list = new List<string>(cancelOrderIDs);
                        // The assignment keeps isCanceled false until a match, then the loop
                        // breaks with it true.
                        if (isCanceled = list.FirstOrDefault(o => o == orderID) != null)
                        {
                            break;
                        }
                    }
                }
            }
        });
        return isCanceled;
    }

    /// <summary>
    /// 撤销所有
    /// </summary>
    /// <param name="orders"></param>
    /// <returns></returns>
    public async Task<ResultInfo> CancelAllAsync(List<OrderInfo> orders)
    {
        // Null or empty input returns -1 without sending anything.
        if (orders == null || !orders.Any())
        {
            return new ResultInfo() { ErrorNo = -1, ErrorInfo = "暂无可撤的挂单" };
        }
        var pushOrders = new List<OrderInfo>();
        pushOrders.AddRange(orders);
        if (pushOrders.Count == 0)
        {
            return new ResultInfo() { ErrorNo = -1, ErrorInfo = "暂无可撤的挂单" };
        }
        var errors = new List<string>();
        foreach (var order in pushOrders)
        {
            var traderCaller = TradeCallerHelper.GetTraderCallerByBrokerAccount(order.BrokerAccount);
            // Registering before sending lets the handler record a cancellation event that arrives
            // while CancelOrder is still awaited.
            if (!_cancelOrdersDic.ContainsKey(order.BrokerAccount))
            {
                _cancelOrdersDic[order.BrokerAccount] = new List<string>();
            }
            // Orders whose account has no trader caller are skipped and not counted in errors.
            if (traderCaller != null)
            {
                var arg = new CancelOrderArg()
                {
                    OrderID = order.OrderID,
                    Exchange = order.Exchange,
                    Symbol = order.Symbol
                };
                // Requests go out one at a time, each awaited before the next.
                var resultInfo = await traderCaller.CancelOrder(arg).ConfigureAwait(false);
                if (resultInfo.ErrorNo != 0)
                {
                    errors.Add(order.OrderID);
                }
            }
        }
        if (errors.Count > 0)
        {
            // Reports only how many failed: 5 orders with 2 nonzero ErrorNo give a count of 2.
            return new ResultInfo() { ErrorNo = -1, ErrorInfo = "撤单委托单失败数量：" + errors.Count };
        }
        else
        {
            return new ResultInfo() { ErrorNo = 0, ErrorInfo = "OK" };
        }
    }

    public async Task<ResultInfo> CancelAllAndAwaitAsync(BrokerAccount account, List<OrderInfo> orders)
    {
        var resultInfo = new ResultInfo();
        resultInfo = await CancelAllAsync(orders).ConfigureAwait(false);
        // Waits only after a successful send, and looks up every ID under the passed account; a
        // timeout replaces the result with -1.
        if (!resultInfo.IsError)
        {
            var orderIdList = orders.Select(o => o.OrderID).ToList();
            var res = await WaitCancelOrdersCallBack(account, orderIdList).ConfigureAwait(false);
            if (!res)
            {
                return new ResultInfo() { ErrorNo = -1, ErrorInfo = "撤单等待失败" };
            }
        }
        return resultInfo;
    }

    /// <summary>
    /// 撤单
    /// </summary>
    /// <param name="orderInfo"></param>
    /// <returns></returns>
    public async Task<ResultInfo> CancelAsync(OrderInfo orderInfo)
    {
        var traderCaller = TradeCallerHelper.GetTraderCallerByBrokerAccount(orderInfo.BrokerAccount);
        // The account is registered even when it has no trader caller and -1 is returned.
        if (!_cancelOrdersDic.ContainsKey(orderInfo.BrokerAccount))
        {
            _cancelOrdersDic[orderInfo.BrokerAccount] = new List<string>();
        }
        if (traderCaller == null)
        {
            return new ResultInfo() { ErrorNo = -1, ErrorInfo = orderInfo.BrokerAccount.AccountID + "账号已退出或未登录" };
        }

        var arg = new CancelOrderArg()
        {
            OrderID = orderInfo.OrderID,
            Exchange = orderInfo.Exchange,
            Symbol = orderInfo.Symbol
        };
        return await traderCaller.CancelOrder(arg).ConfigureAwait(false);
    }

    /// <summary>
    /// 撤单
    /// </summary>
    /// <param name="account"></param>
    /// <param name="arg"></param>
    /// <returns></returns>
    public async Task<ResultInfo> CancelAsync(BrokerAccount account, CancelOrderArg arg)
    {
        var traderCaller = TradeCallerHelper.GetTraderCallerByBrokerAccount(account);
        // Unlike the other overload, the account is registered only when a trader caller exists.
        if (traderCaller == null)
        {
            return new ResultInfo() { ErrorNo = -1, ErrorInfo = account.AccountID + "账号已退出或未登录" };
        }
        if (!_cancelOrdersDic.ContainsKey(account))
        {
            _cancelOrdersDic[account] = new List<string>();
        }
        return await traderCaller.CancelOrder(arg).ConfigureAwait(false);
    }
    /// <summary>
    /// 撤单并等回调
    /// </summary>
    /// <param name="account"></param>
    /// <param name="orderInfo"></param>
    /// <returns></returns>
    public async Task<ResultInfo> CancelAndAwaitAsync(BrokerAccount account, OrderInfo orderInfo)
    {
        var resultInfo = new ResultInfo();
        // Sends under orderInfo.BrokerAccount but waits under the account parameter.
        resultInfo = await CancelAsync(orderInfo).ConfigureAwait(false);
        if (!resultInfo.IsError)
        {
            var res = await WaitCancelOrderCallBack(account, orderInfo.OrderID).ConfigureAwait(false);
            if (!res)
            {
                return new ResultInfo() { ErrorNo = -1, ErrorInfo = "撤单等待失败" };
            }
        }
        return resultInfo;
    }


    /// <summary>
    /// 等待撤单回调
    /// </summary>
    /// <param name="account"></param>
    /// <param name="orderIdList"></param>
    /// <returns></returns>
    public async Task<bool> WaitCancelOrdersCallBack(BrokerAccount account, List<string> orderIdList)
    {
        var result = false;
        // An empty list yields false, not true.
        if (!orderIdList.Any())
        {
            return result;
        }
        var tasks = new List<Task<bool>>();
        foreach (var orderID in orderIdList)
        {
            // All waits run at once, so the total time is about one timeout rather than one per
            // ID.
            tasks.Add(WaitCancelOrderCallBack(account, orderID));
        }
        result = (await Task.WhenAll(tasks)).All(result => result);
        return result;
    }


    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
    protected virtual void Dispose(bool disposing)
    {
        // The disposing flag is not checked; once the map is cleared, pending waiters no longer
        // find their account and return false at timeout.
        DataCenterManger.OrderCenter.OrderDataChanged -= OrderCenter_OrderDataChanged;
        _cancelOrdersDic.Clear();
        // The next Instance access builds a new manager, which subscribes again.
        _CancelOrderManager = null;
    }
}
