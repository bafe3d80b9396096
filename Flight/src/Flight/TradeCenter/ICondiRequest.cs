using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Flight.Base;

namespace Flight.TradeCenter
{
    /// <summary>
    /// 条件单查询请求状态：1、首页查询服务器，返回条件单执行最终结果；2、查询未完结条件单，及时同步最新状态
    /// </summary>
    public interface ICondiRequest : IDisposable
    {
        /// <summary>
        /// 登录条件单服务的信息
        /// </summary>
        CondiLoginReq LoginInfo
        {
            get;
            set;
        }

        /// <summary>
        /// 追加委托状态推送
        /// </summary>
        event Action<BrokerAccount, RepositionRspInfo> RePostionOrderChanged;

        /// <summary>
        /// 条件单状态推送
        /// </summary>
        event Action<BrokerAccount, CondiRespOrder> ConditionOrderChanged;

        /// <summary>
        /// 条件触发价推送
        /// </summary>
        event Action<BrokerAccount, string, double> TriggerPriceChanged;

        /// <summary>
        /// 查询订单结果关联条件单推送
        /// </summary>
        event Action<BrokerAccount, CondiQryNestOrdersResult> OrderRelativeConditionCreated;


        /// <summary>
        /// 初始化
        /// </summary>
        /// <returns></returns>
        Task<string> Init();


        /// <summary>
        /// 新建条件单
        /// </summary>
        /// <returns></returns>
        Task<ResultInfo<CondiRespOrder>> CreateAsync(CondiCreateReq req);


        /// <summary>
        /// 查询条件单
        /// 查询全部，rspinfo.total=0，按可用状态查询；否则按照服务器查询的状态查询；
        /// 1、按照可用状态查询，获取到全量结果；
        /// 2、根据服务器查询的结果，切换状态，再去查询一次；
        /// 
        /// </summary>
        /// <returns></returns>
        Task<ResultInfo<List<CondiRespOrder>>> QueryAsync(CondiQueryReq req);

        /// <summary>
        /// 撤销条件单
        /// </summary>
        /// <returns></returns>
        Task<ResultInfo<CondiRespOrder>> CancelAsync(CondiSetStatusReq req);


        /// <summary>
        /// 删除条件单
        /// </summary>
        /// <returns></returns>
        Task<ResultInfo> DeleteAsync(CondiSetStatusReq req);

        /// <summary>
        /// 修改条件单
        /// </summary>
        /// <returns></returns>
        Task<ResultInfo<CondiRespOrder>> ModifyAsync(CondiModifyReq req);

        /// <summary>
        /// 暂停
        /// </summary>
        /// <returns></returns>
        Task<ResultInfo<CondiRespOrder>> PauseAsync(CondiSetStatusReq req);


        /// <summary>
        /// 启动
        /// </summary>
        /// <returns></returns>
        Task<ResultInfo<CondiRespOrder>> StartAsync(CondiSetStatusReq req);

        #region 复合指令

        /// <summary>
        /// 新建复合指令
        /// </summary>
        /// <returns></returns>
        Task<ResultInfo<string>> CreateNestAsync(List<CondiCreateReq> listReq);

        /// <summary>
        /// 修改复合指令
        /// </summary>
        /// <returns></returns>
        Task<ResultInfo<string>> ModifyNestAsync(List<CondiCreateReq> reqList, string orderNo, string preOrderNo);

        /// <summary>
        /// 查询复合指令关联订单
        /// </summary>
        /// <returns></returns>
        Task<ResultInfo<List<CondiQryNestOrdersResult>>> QueryNestRelativeOrderAsync(CondiNestOrdersQueryReq req);


        /// <summary>
        /// Compound-order repricing: takes the previous order number, the replacement requests and
        /// a cancel request for the order being replaced.
        /// </summary>
        Task<ResultInfo<string>> NestOrderAlterPriceAsync(string preOrderNo, List<CondiCreateReq> reqList, OrderCancelReq cancelReq);
        #endregion

        #region 追价

        /// <summary>
        /// 新建追价指令
        /// </summary>
        /// <returns></returns>
        Task<ResultInfo<RepositionRspInfo>> CreateRepositionOrderAsync(RepositionOrderCreateReq req);

        /// <summary>
        /// 撤销追价单
        /// </summary>
        /// <returns></returns>
        Task<ResultInfo<CancelRepositionOrderRsp>> CancelRepositionOrderAsync(CancelRepositionOrderReq req);

        /// <summary>
        /// 查询追价单
        /// </summary>
        /// <returns></returns>
        Task<ResultInfo<List<RepositionRspInfo>>> QueryRepositionOrderAsync(QueryRepositionOrderReq req);
        #endregion
    }
}
