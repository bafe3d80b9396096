using Flight.Base;
using Flight.Sdk.Condition;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Flight.Sdk
{
    /// <summary>
    /// 多种接口调用方式下的接口，主要是隔离命令管道，通知管道的调用方式区别
    /// </summary>
    public interface  ICondiRequest: System.IDisposable
    {
        /// <summary>
        /// 请求条件单类型
        /// </summary>
        Sdk.CondiRequestType RequestType { set; get; }
        /// <summary>
        /// 登录信息  
        /// 1.行情站接收到登录信息，必须要广播出去。
        /// 2.策略器接收到登录信息，需要替换策略器中心的登录信息。
        /// </summary>
        Condition.CondiLoginReq LoginInfo { set; get; }

        #region 回调事件

        /// <summary>
        /// 续移仓单推送
        /// </summary>
        event System.Action<BrokerAccount, Sdk.Condition.RepositionRspInfo> RePostionOrderChanged;

        /// <summary>
        /// 条件单推送
        /// </summary>
        event System.Action<Flight.Base.BrokerAccount, Sdk.Condition.CondiRespOrder> ConditionOrderChanged;

        /// <summary>
        /// 条件单关联的计数器报价推送
        /// </summary>
        event System.Action<Flight.Base.BrokerAccount, string, double> TriggerPriceChanged;

        /// <summary>
        /// 嵌套条件单触发和委托事件
        /// </summary>
        event System.Action<Flight.Base.BrokerAccount, Sdk.Condition.CondiQryNestOrdersResult> OrderRelativeConditionCreated;
        #endregion

        #region 执行策略

        /// <summary>
        /// 初始化条件单服务器
        /// </summary>
        Task<string> Init();
        /// <summary>
        /// 创建条件单
        /// </summary>
        /// <param name="req">请求实体</param>
        /// <returns>业务处理结果，返回创建条件单的结果信息，包括资金验资等</returns>
        Task<Flight.Base.ResultInfo<Sdk.Condition.CondiRespOrder>> CreateAsync(Sdk.Condition.CondiCreateReq req);
        /// <summary>
        /// 查询条件单
        /// 1.若填了智能单号，按智能单号过滤
        /// 2.按资金账号查询
        /// </summary>
        /// <param name="req">请求实体</param>
        /// <returns>业务处理结果，返回条件单查询结果列表</returns>
        Task<Flight.Base.ResultInfo<List<Sdk.Condition.CondiRespOrder>>> QueryAsync(Sdk.Condition.CondiQueryReq req);
        /// <summary>
        /// 取消条件单
        /// </summary>
        /// <param name="req">请求实体</param>
        /// <returns>业务处理结果，返回条件单状态设置结果</returns>
        Task<Flight.Base.ResultInfo<Sdk.Condition.CondiRespOrder>> CancelAsync(Sdk.Condition.CondiSetStatusReq req);
        /// <summary>
        /// 删除条件单
        /// </summary>
        /// <param name="req">请求实体</param>
        /// <returns>业务处理结果，返回条件单状态设置结果</returns>
        Task<Flight.Base.ResultInfo> DeleteAsync(Sdk.Condition.CondiSetStatusReq req);
        /// <summary>
        /// 修改条件单
        /// </summary>
        /// <param name="req">请求实体</param>
        /// <returns>业务处理结果，返回修改后的条件单信息</returns>
        Task<Flight.Base.ResultInfo<Sdk.Condition.CondiRespOrder>> ModifyAsync(Sdk.Condition.CondiModifyReq req);
        /// <summary>
        /// 暂停条件单
        /// </summary>
        /// <param name="req">请求实体</param>
        /// <returns>业务处理结果，返回条件单状态设置结果</returns>
        Task<Flight.Base.ResultInfo<Sdk.Condition.CondiRespOrder>> PauseAsync(Sdk.Condition.CondiSetStatusReq req);
        /// <summary>
        /// 开始条件单
        /// </summary>
        /// <param name="req">请求实体</param>
        /// <returns>业务处理结果，返回条件单状态设置结果</returns>
        Task<Flight.Base.ResultInfo<Sdk.Condition.CondiRespOrder>> StartAsync(Sdk.Condition.CondiSetStatusReq req);

        /// <summary>
        /// 创建嵌套条件单
        /// </summary>
        /// <param name="listReq">请求实体</param>
        /// <returns>返回条件单序列号</returns>
        Task<Flight.Base.ResultInfo<string>> CreateNestAsync(List<Flight.Sdk.Condition.CondiCreateReq> listReq);

        /// <summary>
        /// 修改嵌套条件单
        /// </summary>
        /// <param name="reqList">请求实体</param>
        /// <returns>返回条件单序列号</returns>
        Task<Flight.Base.ResultInfo<string>> ModifyNestAsync(List<Flight.Sdk.Condition.CondiCreateReq> reqList, string orderNo, string preOrderNo);

        /// <summary>
        /// 查询嵌套条件单
        /// </summary>
        /// <param name="req">请求实体</param>
        /// <returns>返回关联的嵌套条件单列表</returns>
        Task<Flight.Base.ResultInfo<List<Sdk.Condition.CondiQryNestOrdersResult>>> QueryNestRelativeOrderAsync(Sdk.Condition.CondiNestOrdersQueryReq req);

        /// <summary>
        /// 撤单改价工单的创建
        /// </summary>
        /// <param name="reqList">请求实体</param>
        Task<Flight.Base.ResultInfo<string>> NestOrderAlterPriceAsync(string preOrderNo, List<Flight.Sdk.Condition.CondiCreateReq> reqList, Flight.Sdk.Condition.OrderCancelReq cancelReq);

        /// <summary>
        /// 创建续移仓单
        /// </summary>
        /// <param name="req">请求实体</param>
        /// <returns>业务处理结果，返回创建续移仓单的结果信息</returns>
        Task<Flight.Base.ResultInfo<Sdk.Condition.RepositionRspInfo>> CreateRepositionOrderAsync(Sdk.Condition.RepositionOrderCreateReq req);

        /// <summary>
        /// 取消续移仓单
        /// </summary>
        /// <param name="req">请求实体</param>
        /// <returns></returns>
        Task<Flight.Base.ResultInfo<Sdk.Condition.CancelRepositionOrderRsp>> CancelRepositionOrderAsync(Sdk.Condition.CancelRepositionOrderReq req);

        /// <summary>
        /// 查询续移仓单
        /// </summary>
        /// <param name="req">请求实体</param>
        /// <returns></returns>
        Task<Flight.Base.ResultInfo<List<Sdk.Condition.RepositionRspInfo>>> QueryRepositionOrderAsync(Sdk.Condition.QueryRepositionOrderReq req);
        #endregion
    }

}
