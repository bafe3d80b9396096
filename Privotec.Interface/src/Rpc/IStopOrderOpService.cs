using Flight.Base;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Privotec.Interface.Rpc
{
    /// <summary>
    /// 止损止盈单 键盘条件单 服务
    /// </summary>
    public interface IStopOrderOpService
    {
        #region 【事件】

        /// <summary>
        /// 止损或止盈订单变动
        /// </summary>
        event Action<BrokerAccount, StopOrderInfo> StopOrderChanged;

        /// <summary>
        /// 止损单触发价发生变化，仅自动止损单会触发
        /// </summary>
        event Action<BrokerAccount, string, double> TriggerPriceChanged;

        #endregion

        #region 【某一账号请求操作止损单方法】

        /// <summary>
        /// 新建实时止盈止损单
        /// </summary>
        /// <param name="account"></param>
        /// <param name="stopOrder"></param>
        /// <returns></returns>
        Task<ResultInfo> Create(BrokerAccount account, StopOrderInfo stopOrder, ParentOrder parentOrder = null);

        /// <summary>
        /// 新建实时同向双止止盈止损单 键盘条件单
        /// </summary>
        /// <param name="account"></param>
        /// <param name="condiOrder"></param>
        /// <param name="listStopOrder"></param>
        /// <param name="parentOrder"></param>
        /// <returns></returns>
        Task<ResultInfo> CreateMultiple(BrokerAccount account, CondiOrderInfo condiOrder, List<StopOrderInfo> listStopOrder, ParentOrder parentOrder = null);

        /// <summary>
        /// 修改止损止盈订单信息
        /// </summary>
        /// <param name="account"></param>
        /// <param name="stopOrder"></param>
        /// <returns></returns>
        Task<ResultInfo> Modify(BrokerAccount account, StopOrderInfo stopOrder, ParentOrder parentOrder = null);

        /// <summary>
        /// 取消订单，状态归位0
        /// </summary>
        /// <param name="account"></param>
        /// <param name="stopID"></param>
        /// <param name="parentOrder"></param>
        /// <returns></returns>
        Task<ResultInfo> Cancel(BrokerAccount account, string stopID, ParentOrder parentOrder = null);

        /// <summary>
        /// 删除本地和后台数据库订单
        /// </summary>
        /// <param name="account"></param>
        /// <param name="stopID"></param>
        /// <param name="parentOrder"></param>
        /// <returns></returns>
        Task<ResultInfo> Remove(BrokerAccount account, string stopID, ParentOrder parentOrder = null);

        /// <summary>
        /// 开始条件单
        /// </summary>
        /// <param name="account"></param>
        /// <param name="stopID"></param>
        /// <param name="parentOrder"></param>
        /// <returns></returns>
        Task<ResultInfo> Start(BrokerAccount account, string stopID, ParentOrder parentOrder = null);

        /// <summary>
        /// 暂停条件单
        /// </summary>
        /// <param name="account"></param>
        /// <param name="stopID"></param>
        /// <param name="parentOrder"></param>
        /// <returns></returns>
        Task<ResultInfo> Pause(BrokerAccount account, string stopID, ParentOrder parentOrder = null);

        /// <summary>
        /// 查询订单
        /// </summary>
        /// <param name="account"></param>
        /// <param name="status"></param>
        /// <param name="days"></param>
        /// <param name="stopID"></param>
        /// <param name="productClass"></param>
        /// <returns></returns>
        Task<ResultInfo<List<StopOrderInfo>>> Get(BrokerAccount account, ConditionStatus status, int days, string stopID = "", ProductClass productClass = ProductClass.Futures);
        #endregion

        #region 【查询】

        /// <summary>
        /// 获取订单
        /// </summary>
        /// <param name="stopID"></param>
        /// <returns></returns>
        StopOrderInfo GetValidOrder(string stopID);

        /// <summary>
        /// 获取账号存储的止损止盈订单，收到了就返回
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        List<StopOrderInfo> GetValidOrder(BrokerAccount account);
        #endregion
        #region 【持仓变动的联动条件单的操作】

        /// <summary>
        /// 持仓变动的联动条件单的操作
        /// </summary>
        /// <param name="account"></param>
        /// <param name="positions"></param>
        void RemoveAutoWhenPositionChanged(BrokerAccount account, List<PositionInfo> positions);

        #endregion
    }
}
