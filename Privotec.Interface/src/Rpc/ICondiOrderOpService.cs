using Flight.Base;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Privotec.Interface.Rpc
{
    /// <summary>
    /// Server-side conditional orders; changes arrive through CondiOrderChanged rather than the
    /// returned results.
    /// </summary>
    public interface ICondiOrderOpService
    {
        /// <summary>
        /// 条件单变化
        /// </summary>
        event Action<BrokerAccount, CondiOrderInfo> CondiOrderChanged;

        /// <summary>
        /// 关系单创建成功
        /// </summary>
        event Action<BrokerAccount, CondiRelativeOrderInfo> OrderRelativeConditionCreated;

        /// <summary>
        /// 创建反手策略
        /// </summary>
        /// <param name="account"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        Task<ResultInfo> CreateReversingTrade(BrokerAccount account, CondiOrderInfo order, ParentOrder parentOrder = null);        

        /// <summary>
        /// 创建开仓策略
        /// </summary>
        /// <param name="account"></param>
        /// <param name="order">主条件单</param>
        /// <param name="stopOrders">止盈/止损单</param>
        /// <param name="parentOrder"></param>
        /// <returns></returns>
        Task<ResultInfo> CreateOpenTradeAsync(BrokerAccount account, CondiOrderInfo order, List<StopOrderInfo> stopOrders = null, ParentOrder parentOrder = null);

        /// <summary>
        /// 创建追价策略
        /// </summary>
        /// <param name="account"></param>
        /// <param name="condiOrder">主条件单</param>
        /// <param name="stopOrders">止盈/止损单</param>
        /// <param name="parentOrder">，创建出来的条件单会塞到该ParentOrder中，返回值已经是包含条件单的复合条件单了，根据具体情况决定是否需要返回值</param>
        /// <returns></returns>
        Task<ResultInfo> CreatePlus(BrokerAccount account, CondiOrderInfo condiOrder, List<StopOrderInfo> stopOrders = null, ParentOrder parentOrder = null, int conditionType = 1);

        /// <summary>
        /// 改单
        /// </summary>
        /// <param name="account"></param>
        /// <param name="order">主条件单</param>
        /// <param name="parentOrder"></param>
        /// <returns></returns>
        Task<ResultInfo> Modify(BrokerAccount account, CondiOrderInfo order, ParentOrder parentOrder = null);

        /// <summary>
        /// 改单plus，根据条件单中的parentOrderID判断，有则修改，无则新增，一定成功
        /// </summary>
        /// <param name="account"></param>
        /// <param name="condiOrder">主条件单</param>
        /// <param name="parentOrder"></param>
        /// <param name="stopOrders">止盈/止损单</param>
        /// <returns></returns>
        Task<ResultInfo> ModifyPlus(BrokerAccount account, CondiOrderInfo condiOrder, List<StopOrderInfo> stopOrders, ParentOrder parentOrder = null);

        /// <summary>
        /// 撤单，撤回后，服务器端会删除子条件单，但不会删除对应的关系单
        /// </summary>
        /// <param name="account"></param>
        /// <param name="condID"></param>
        /// <returns></returns>
        Task<ResultInfo> Cancel(BrokerAccount account, string condID, ParentOrder parentOrder = null);

        /// <summary>
        /// 移除委托单，已张贴的委托单不允许移除，服务器端会删除条件单和关系单
        /// </summary>
        /// <param name="account"></param>
        /// <param name="condID"></param>
        /// <returns></returns>
        Task<ResultInfo> Remove(BrokerAccount account, string condID, ParentOrder parentOrder = null);

        /// <summary>
        /// 重启暂停的条件单，将状态由暂停(stop)变为等待触发中(started)
        /// </summary>
        /// <param name="account"></param>
        /// <param name="condID"></param>
        /// <returns></returns>
        Task<ResultInfo> Start(BrokerAccount account, string condID, ParentOrder parentOrder = null);

        /// <summary>
        /// 暂停等待中的条件单，将状态由等待触发中(started)变为暂停(stop)
        /// </summary>
        /// <param name="account"></param>
        /// <param name="condID"></param>
        /// <returns></returns>
        Task<ResultInfo> Pause(BrokerAccount account, string condID, ParentOrder parentOrder = null);
               
        /// <summary>
        /// 查询账户的条件单
        /// </summary>
        /// <param name="account"></param>
        /// <param name="days">查最近几日的单</param>
        /// <param name="status"></param>
        /// <returns></returns>
        Task<ResultInfo<List<CondiOrderInfo>>> Get(BrokerAccount account, ConditionStatus status, int days, string conditionID = "", ProductClass productClass = ProductClass.Futures);

        /// <summary>
        /// 查询可追踪关系单
        /// </summary>
        /// <param name="order">追踪单</param>
        /// <returns></returns>
        Task<ResultInfo<List<CondiRelativeOrderInfo>>> GetNestRelativeOrders(BrokerAccount account, OrderInfo order = null);

        /// <summary>
        /// 改嵌套追踪单价格
        /// </summary>
        /// <param name="account"></param>
        /// <param name="order"></param>
        /// <param name="newPrice"></param>
        /// <returns></returns>
        Task<ResultInfo> NestRelativeOrderAlterPrice(BrokerAccount account, OrderInfo order, CondiRelativeOrderInfo relativeOrder, double newPrice, int volumn);

        /// <summary>
        /// 根据条件单id获取对应的条件单信息
        /// </summary>
        /// <param name="conditionID"></param>
        /// <returns></returns>
        CondiOrderInfo GetValidOrder(string conditionID);

        /// <summary>
        /// 获取当前账户已触发的有效条件单
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        List<CondiOrderInfo> GetValidOrder(BrokerAccount account);
    }

}
