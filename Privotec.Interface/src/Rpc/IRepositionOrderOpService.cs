using Flight.Base;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Privotec.Interface.Rpc
{
    /// <summary>
    /// 定价服务
    /// </summary>
    public interface IRepositionOrderOpService
    {
        #region 【事件】

        /// <summary>
        /// 定价单信息推送
        /// </summary>
        event Action<BrokerAccount, RepositionOrderInfo> RepositionOrderInfoChanged;
        #endregion
        #region 【查询】
        /// <summary>
        /// 获取定价列表
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        List<RepositionOrderInfo> GetValidOrderyBrokerAccount(BrokerAccount account);

        /// <summary>
        /// 获取定价单信息
        /// </summary>
        /// <param name="repositionOrderNo">定价单NO</param>
        /// <returns></returns>
        RepositionOrderInfo GetValidOrder(string repositionOrderNo);

        #endregion
        #region 【新增】

        /// <summary>
        /// 新增
        /// </summary>
        /// <param name="account"></param>
        /// <param name="repositionOrderInfo"></param>
        /// <returns></returns>
        Task<ResultInfo<RepositionOrderInfo>> CreateRepositionOrderAsync(BrokerAccount account, RepositionOrderInfo repositionOrderInfo);
        #region 【修改】
        /// <summary>
        /// 撤销
        /// </summary>
        /// <param name="account"></param>
        /// <param name="repositionOrderNo"></param>
        /// <returns></returns>
        Task<ResultInfo> CancelRepositionAsync(BrokerAccount account, string repositionOrderNo);

        #endregion
        #region 【查询】

        /// <summary>
        /// 查询
        /// </summary>
        /// <param name="account"></param>
        /// <param name="repositionOrderNo"></param>
        /// <param name="startTime"></param>
        /// <param name="endeTime"></param>
        /// <param name="status"></param>
        /// <returns></returns>
        Task<ResultInfo<List<RepositionOrderInfo>>> QueryRepositionOrderAsync(BrokerAccount account, string repositionOrderNo,string startTime,string endeTime, int status);

        #endregion

    }
    #endregion
}
