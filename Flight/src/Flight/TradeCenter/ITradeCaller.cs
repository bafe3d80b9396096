using Flight.Base;
using Flight.TradeCore;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Flight.TradeCenter
{
    /// <summary>
    /// 调用交易相关接口实例定义
    /// </summary>
    public interface ITradeCaller : Privotec.Interface.ITradeCaller
    {
        /// <summary>
        /// 交易账户
        /// </summary>
        BrokerAccount BrokerAccount { get; set; }

        /// <summary>
        /// 委托状态通知
        /// </summary>
        event Action<BrokerAccount, OrderInfo> OnOrderChanged;

        /// <summary>
        /// 成交通知
        /// </summary>
        event Action<BrokerAccount, TransactionInfo> OnTransactionChanged;

        /// <summary>
        /// 交易端连接结果通知
        /// </summary>
        event Action<BrokerAccount, string> OnConnected;

        /// <summary>
        /// 交易端断连结果通知
        /// </summary>
        event Action<BrokerAccount, string> OnDisConnected;

        /// <summary>
        /// 监听本地报单通知
        /// </summary>
        event Action<BrokerAccount, ExecOrderInfo> OnExecOrderChanged;

        /// <summary>
        /// 监听银行Broker信息
        /// </summary>
        event Action<BrokerAccount> OnBankBrokerChanged;

        /// <summary>
        /// 监听查询请求通知，用于交易账户反馈流控
        /// </summary>
        event Action<BrokerAccount, TradeMsg> Notify;

        /// <summary>
        /// 交易初始化数据，服务连接，登录结算，确认结算单等
        /// </summary>
        /// <returns>结果信息</returns>
        Task<ResultInfo> Init();

        /// <summary>
        /// 查询合约
        /// </summary>
        Task<ResultInfo<List<ContractInfo>>> GetContractInfo(GetContractArg arg);

        /// <summary>
        /// 期货保证金查询
        /// </summary>
        Task<ResultInfo<List<ContractMargin>>> GetContractMargin(GetContractMarginArg arg);

        /// <summary>
        /// 期权保证金计算
        /// </summary>
        Task<ResultInfo<List<OptionTradeCost>>> GetOptionMargin(GetOptionTradeCostArg arg);

        /// <summary>
        /// 查询期货合约手续费
        /// </summary>
        Task<ResultInfo<List<ContractCommision>>> GetContractCommision(GetContractCommisionArg arg);


        /// <summary>
        /// 查询资金账户信息
        /// </summary>
        /// <returns></returns>
        Task<ResultInfo<AssetInfo>> GetAssestInfo();

        /// <summary>
        /// 查询所有委托
        /// </summary>
        Task<ResultInfo<List<OrderInfo>>> GetOrderInfo();


        /// <summary>
        /// 查询用户持仓信息
        /// </summary>
        /// <param name="useTrafficControl"></param>
        /// <returns></returns>
        Task<ResultInfo<List<PositionInfo>>> GetPositionInfo(bool useTrafficControl = true);

        /// <summary>
        /// 查询所有成交
        /// </summary>
        Task<ResultInfo<List<TransactionInfo>>> GetTransactionInfo();

        /// <summary>
        /// 查询会员通知
        /// </summary>
        /// <returns></returns>
        Task<ResultInfo<List<string>>> GetNoticeInfo();

        /// <summary>
        /// 查询结算单，一般只能查到前一交易日的，部分柜台可能能查到上一个月的
        /// </summary>
        /// <param name="arg">目前只使用时间作为查询条件</param>
        /// <returns></returns>
        Task<ResultInfo<string>> GetSettlementInfo(GetSettlementInfoArg arg);

        /// <summary>
        /// 确认结算单
        /// </summary>
        /// <returns></returns>
        Task<ResultInfo<int>> GetSettlementInfoConfirm();

        /// <summary>
        /// 下单指令
        /// </summary>
        Task<ResultInfo<string>> SendOrder(SendOrderArg arg);


        /// <summary>
        /// 撤单指令
        /// </summary>
        Task<ResultInfo> CancelOrder(CancelOrderArg arg);
    }

}
