using Flight.Base;
using System.Threading.Tasks;

namespace Privotec.Interface
{
    /// <summary>
    /// 订单父子关系管理接口
    /// </summary>
    public interface IOrderParentManagerService
    {
        /// <summary>
        /// 获取父级订单
        /// </summary>
        /// <param name="orderID">orderID</param>
        /// <param name="tradeGroupID">group 必须传入  </param>
        /// <returns></returns>
        ParentOrder GetParentOrder(string orderID,string tradeGroupID = "");

        /// <summary>
        /// 获取父级订单通过parentOrderID
        /// </summary>
        /// <param name="parentOrderID"></param>
        /// <returns></returns>
        Task<ParentOrder> GetParentOrderByID(string parentOrderID);

        /// <summary>
        /// 添加关系
        /// </summary>
        /// <param name="parentOrderID">父级orderID</param>
        /// <param name="account">子账户</param>
        /// <param name="orderID">子账户orderID</param>
        /// <returns></returns>
        Task AddOrder(string parentOrderID, BrokerAccount account, string orderID);

        /// <summary>
        /// 添加父级订单
        /// </summary>
        /// <param name="parentOrder"></param>
        /// <returns></returns>
        Task AddParentOrder(ParentOrder parentOrder);

        /// <summary>
        /// 移除关系
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        Task Remove(BrokerAccount account);

        /// <summary>
        /// 移除关系
        /// </summary>
        /// <param name="groupID">父级订单ID</param>
        /// <returns></returns>
        Task Remove(string groupID);
    }
}
