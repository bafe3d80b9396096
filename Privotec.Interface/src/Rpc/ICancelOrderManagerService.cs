/*
 * Declares async order cancellation for one order, for a list of orders, or by account and
 * CancelOrderArg, each returning ResultInfo. It also declares waits for cancel callbacks that
 * resolve to bool, and the single-order wait defaults its timeout to 2000.
 */
using Flight.Base;

namespace Privotec.Interface.Rpc
{
    using System.Collections.Generic;
    using System.Threading.Tasks;

    /// <overview>
    /// 撤单管理器接口
    /// </overview>
    public interface ICancelOrderManagerService
    {
        /// <summary>
        /// 等待（指定时间）撤撤单回报返回
        /// </summary>
        /// <param name="account">账户</param>
        /// <param name="orderID">委托编号</param>
        /// <param name="timeout">时间</param>
        Task<bool> WaitCancelOrderCallBack(BrokerAccount account, string orderID, int timeout = 2000);

        Task<ResultInfo> CancelAllAsync(List<OrderInfo> orders);

        Task<ResultInfo> CancelAsync(OrderInfo orderInfo);

        Task<ResultInfo> CancelAsync(BrokerAccount account, CancelOrderArg arg);

        /// <summary>
        /// Unlike WaitCancelOrderCallBack, this list wait has no timeout parameter.
        /// </summary>
        Task<bool> WaitCancelOrdersCallBack(BrokerAccount account, List<string> orderIdList);
    }
}
