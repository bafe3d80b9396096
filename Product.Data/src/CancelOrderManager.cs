/*
 * Tracks, per broker account, which order IDs have been reported fully cancelled, so callers can
 * send a cancel and then poll until the confirmation arrives. The cancel methods first register
 * the account with an empty list and then forward the request to the trade caller service. The
 * order-data event appends an order ID once its status becomes AllCancelled, but only for accounts
 * already registered. The wait methods poll that list under the shared async lock, and the
 * trader-changed event drops an account's list when the trader is removed. A cancel call must
 * therefore come before the confirmation, or the confirmation is not recorded.
 */
using System.Collections.Concurrent;
using Flight.Base;
using Privotec.Core;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Privotec.Util;
using Jalsavan.Sdk;

namespace Product.Data;

public class CancelOrderManager : ICancelOrderManagerService
{
    /// <summary>
    /// Per-account order IDs confirmed as fully cancelled. The dictionary itself handles adding and
    /// removing keys, while the inner lists are appended to and copied only while holding
    /// _asyncLock.
    /// </summary>
    readonly ConcurrentDictionary<BrokerAccount, List<string>> _cancelOrdersDic;

    private readonly object _lock = new object();
    private AsyncLock _asyncLock = new AsyncLock();

    public CancelOrderManager()
    {
        _cancelOrdersDic = new ConcurrentDictionary<BrokerAccount, List<string>>();

        // Both subscriptions are made once here and are not removed anywhere in this class.
        AppService.GetService<ITradeDataCenterService>().OrderDataChanged += OrderCenter_OrderDataChanged;
        AppService.GetService<ITradeCallerManagerService>().TraderChanged += CancelOrderManager_TraderChanged;
    }

    /// <summary>
    /// Because this handler is async void, an exception would not reach whoever raised the event,
    /// so every failure is caught and logged here instead.
    /// </summary>
    private async void OrderCenter_OrderDataChanged(BrokerAccount account, OrderInfo order)
    {
        if (order == null)
            return;

        try
        {
            // Orders for accounts that no cancel call has registered are ignored, and so is any
            // status other than AllCancelled.
            if (_cancelOrdersDic.ContainsKey(account) && order.Status == OrderStatus.AllCancelled)
            {
                // 这地方可能会出现竟态错误，cancel的订单Id先发到中台端，委托回报返回客户端，然后客户端撤单回报，CancelOrder()方法里面设置ID
                using (await _asyncLock.LockAsync())
                {
                    _cancelOrdersDic[account].Add(order.OrderID);
                }
            }
        }
        catch (Exception ex)
        {
            APMLogger.AddTradeExceptionAndLocal(ex, nameof(CancelOrderManager) + "." + nameof(OrderCenter_OrderDataChanged), "");
        }
    }

    /// <summary>
    /// Only removal matters: a removed trader's list is discarded, while an added trader gets a
    /// list later, on its first cancel call.
    /// </summary>
    private void CancelOrderManager_TraderChanged(BrokerAccount account, bool isAdd)
    {
        if (isAdd)
            return;
        _cancelOrdersDic.TryRemove(account, out _);
    }

    /// <summary>
    /// Polls every 20 ms. With the default 2000 ms, i runs from 0 to 100, giving 101 passes and at
    /// least about 2020 ms of delay before giving up. It returns true as soon as orderID appears in
    /// the account's list.
    /// </summary>
    public async Task<bool> WaitCancelOrderCallBack(BrokerAccount account, string orderID, int timeout = 2000 /* 等待撤单时间（毫秒）*/)
    {
        bool isCanceled = false;

        await Task.Run(async () =>
        {
            int interval = 20; // 每次等待毫秒数
            for (int i = 0; i <= timeout / interval; i++)
            {
                await Task.Delay(interval);
                using (await _asyncLock.LockAsync())
                {
                    if (_cancelOrdersDic.TryGetValue(account, out List<string> cancelOrderIDs))
                    {
                        // The list is copied while the lock is held, so the search runs on a
                        // snapshot.
                        List<string> orderIDs = new List<string>(cancelOrderIDs);
                        // isCanceled is set by this comparison, and the break keeps it true. A
                        // miss on the last pass leaves it false.
                        if (isCanceled = orderIDs.FirstOrDefault(o => o == orderID) != null)
                            break;
                    }
                }
            }

            LogHelper.Trade.LogError($"{account} wait cancel order timeout, orderid:{orderID}");
        });

        return isCanceled;
    }

    /// <summary>
    /// Sends one cancel per order in sequence, awaiting each one before the next. A failure is
    /// counted and the loop continues. The result is -1 with the failure count if any reply had a
    /// non-zero ErrorNo, otherwise 0.
    /// </summary>
    public async Task<ResultInfo> CancelAllAsync(List<OrderInfo> orders)
    {
        if (orders == null || !orders.Any())
        {
            return new ResultInfo(-1, "暂无可撤的挂单");
        }

        List<OrderInfo> cancelOrders = new List<OrderInfo>();
        cancelOrders.AddRange(orders);

        if (cancelOrders.Count == 0)
        {
            return new ResultInfo(-1, "暂无可撤的挂单");
        }

        List<string> errors = new List<string>();
        foreach (var order in cancelOrders)
        {
            // Registering the account is what lets the order-data handler record this order's
            // AllCancelled status.
            if (!_cancelOrdersDic.ContainsKey(order.BrokerAccount))
            {
                _cancelOrdersDic[order.BrokerAccount] = new List<string>();
            }

            CancelOrderArg arg = new CancelOrderArg
            {
                OrderID = order.OrderID,
                Exchange = order.Exchange,
                Symbol = order.Symbol,
                BrokerAccount = order.BrokerAccount,
            };
            var err = await AppService.GetService<ITradeCallerService>().CancelOrder(arg).ConfigureAwait(false);
            if (err.ErrorNo != 0)
            {
                errors.Add(order.OrderID);
            }
        }

        if (errors.Count > 0)
        {
            return new ResultInfo(-1, "撤单委托单失败数量：" + errors.Count);
        }

        return new ResultInfo(0, "OK");
    }

    public async Task<ResultInfo> CancelAsync(OrderInfo orderInfo)
    {
        if (!_cancelOrdersDic.ContainsKey(orderInfo.BrokerAccount))
        {
            _cancelOrdersDic[orderInfo.BrokerAccount] = new List<string>();
        }

        CancelOrderArg arg = new CancelOrderArg
        {
            OrderID = orderInfo.OrderID,
            Exchange = orderInfo.Exchange,
            Symbol = orderInfo.Symbol,
            BrokerAccount = orderInfo.BrokerAccount,
        };
        return await AppService.GetService<ITradeCallerService>().CancelOrder(arg).ConfigureAwait(false);
    }

    /// <summary>
    /// arg.BrokerAccount is overwritten with account before sending, so any value the caller put
    /// there is replaced.
    /// </summary>
    public async Task<ResultInfo> CancelAsync(BrokerAccount account, CancelOrderArg arg)
    {
        arg.BrokerAccount = account;
        if (!_cancelOrdersDic.ContainsKey(account))
        {
            _cancelOrdersDic[account] = new List<string>();
        }

        LogHelper.Trade.LogInfo($"{account} cancel order , orderid:{arg.OrderID}");
        return await AppService.GetService<ITradeCallerService>().CancelOrder(arg).ConfigureAwait(false);
    }

    /// <summary>
    /// Starts one 2000 ms wait per ID at the same time and returns true only if every ID is
    /// confirmed. An empty list returns false.
    /// </summary>
    public async Task<bool> WaitCancelOrdersCallBack(BrokerAccount account, List<string> orderIdList)
    {
        bool isCanceled = false;
        if(!orderIdList.Any())
        {
            return isCanceled;
        }

        List<Task<bool>> tasksList = new List<Task<bool>>();
        foreach(string orderId in orderIdList)
        {
            tasksList.Add(WaitCancelOrderCallBack(account, orderId, 2000));
        }

        isCanceled = (await Task.WhenAll(tasksList)).All(result => result == true);
        return isCanceled;
    }
}
