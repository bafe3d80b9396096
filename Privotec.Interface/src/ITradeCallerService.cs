using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using Flight.Base;

namespace Privotec.Interface
{
    /// <summary>
    /// 交易账户服务
    /// </summary>
    public interface ITradeCallerService
    {
        /// <summary>
        /// 连接服务器成功事件
        /// </summary>
        event Action<BrokerAccount, string> OnConnected;

        /// <summary>
        /// 服务器断开连接事件
        /// </summary>
        event Action<BrokerAccount, string> OnDisConnected;

        /// <summary>
        /// 委托状态变化事件
        /// </summary>
        event Action<BrokerAccount, OrderInfo> OnOrderChanged;

        /// <summary>
        /// 成交状态变化事件
        /// </summary>
        event Action<BrokerAccount, TransactionInfo> OnTransactionChanged;

        /// <summary>
        /// 执行宣告状态变化事件
        /// </summary>
        event Action<BrokerAccount, ExecOrderInfo> OnExecOrderChanged;

        /// <summary>
        /// 通知交易信息事件
        /// </summary>
        event Action<BrokerAccount, TradeMsg> Notify;

        /// <summary>
        /// 成交回报状态变化事件
        /// </summary>
        event Action<BrokerAccount, TransactionTradeMsg> TransactionNotify;

        /// <summary>
        /// 错误回报事件
        /// </summary>
        event Action<BrokerAccount, TradeErrorType, string> OnError;

        /// <summary>
        /// 资金账户状态变化事件
        /// </summary>
        event Action<BrokerAccount> OnBankBrokerChanged;

        /// <summary>
        /// 请求开始事件
        /// </summary>
        event Action<RequestArg> Requested;

        /// <summary>
        /// 响应事件
        /// </summary>
        event Action<ResponseArg> Responsed;

        /// <summary>
        /// 智能触发响应更新事件
        /// </summary>
        event Action<BrokerAccount, CoverLockInfo> CoverLockOrderChanged;

        /// <summary>
        /// 注册交易账户
        /// </summary>
        /// <param name="tradeCaller">交易账户</param>
        void Register(ITradeCaller tradeCaller);

        /// <summary>
        /// 关闭交易账户
        /// </summary>
        /// <param name="tradeCaller">交易账户</param>
        void UnRegister(ITradeCaller tradeCaller);

        //交易账户

        /// <summary>
        /// 获取合约状态
        /// </summary>
        /// <param name="arg">参数</param>
        /// <returns>不易日期</returns>
        TradeStatusInfo GetContractStatus(GetContractStatusArg arg);

        /// <summary>
        /// Follows contract groups ("F.SHFE") on the main trade caller: the quotes of its contracts
        /// in those groups are subscribed.
        /// </summary>
        Task<ResultInfo> AddTrdSubscribe(AddTrdSubsArg arg);

        /// <summary>
        /// 获取合约信息
        /// </summary>
        /// <param name="arg">参数</param>
        /// <returns>合约信息</returns>
        Task<ResultInfo<List<ContractInfo>>> GetContractInfo(GetContractArg arg);

        /// <summary>
        /// 获取合约保证金
        /// </summary>
        /// <param name="arg">参数</param>
        /// <returns>保证金信息</returns>
        Task<ResultInfo<List<ContractMargin>>> GetContractMargin(GetContractMarginArg arg);

        /// <summary>
        /// 获取中金期权交易对冲保证金
        /// </summary>
        /// <param name="arg">参数</param>
        /// <returns>保证金信息</returns>
        Task<ResultInfo<List<OptionTradeCost>>> GetCFFEXOptionMargin(GetOptionTradeCostArg arg);

        /// <summary>
        /// 获取合约手续费
        /// </summary>
        /// <param name="arg">参数</param>
        /// <returns>手续费信息</returns>
        Task<ResultInfo<List<ContractCommision>>> GetContractCommision(GetContractCommisionArg arg);

        /// <summary>
        /// 获取个性化费率
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        Task<ResultInfo<List<QueryCustomizedRateRsp>>> GetCustomizedRate(GetCustomizedRateArg arg);

        /// <summary>
        /// 设置个性化费率
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        Task<ResultInfo> SetCustomizedRate(SetCustomizedRateArg arg);

        /// <summary>
        /// 清空手续费保证金缓存
        /// </summary>
        ResultInfo ClearCommissionAndMarginCache(BrokerAccount account);

        /// <summary>
        /// 获取资金账户资金信息
        /// </summary>
        /// <returns>资金账户信息</returns>
        Task<ResultInfo<AssetInfo>> GetAssestInfo(BrokerAccount account);

        /// <summary>
        /// 获取委托账户信息
        /// </summary>
        /// <returns>委托账户信息</returns>
        Task<ResultInfo<List<OrderInfo>>> GetOrderInfo(BrokerAccount account);

        /// <summary>
        /// 获取持仓信息
        /// </summary>
        /// <param name="arg">参数</param>
        /// <returns>持仓信息</returns>
        Task<ResultInfo<List<PositionInfo>>> GetPositionInfo(GetPositionInfoArg arg);

        /// <summary>
        /// 获取持仓明细
        /// </summary>
        /// <param name="arg">参数</param>
        /// <returns>持仓明细信息</returns>
        Task<ResultInfo<List<PositionDetail>>> GetPositionDetail(GetPositionInfoArg arg);

        /// <summary>
        /// 获取成交账户信息
        /// </summary>
        /// <returns>成交账户信息</returns>
        Task<ResultInfo<List<TransactionInfo>>> GetTransactionInfo(BrokerAccount account);

        /// <summary>
        /// 获取通知信息
        /// </summary>
        /// <returns>通知信息</returns>
        Task<ResultInfo<List<string>>> GetNoticeInfo(BrokerAccount account);

        /// <summary>
        /// 获取投资者结算结果
        /// </summary>
        /// <param name="arg">参数</param>
        /// <returns>结算结果</returns>
        Task<ResultInfo<string>> GetSettlementInfo(GetSettlementInfoArg arg);

        /// <summary>
        /// 获取结算确认信息
        /// </summary>
        /// <returns></returns>
        Task<ResultInfo<int>> GetSettlementInfoConfirm(BrokerAccount account);

        /// <summary>
        /// 发送委托信息
        /// </summary>
        /// <param name="arg">参数</param>
        /// <returns>委托唯一标识</returns>
        Task<ResultInfo<string>> SendOrder(SendOrderArg arg);

        /// <summary>
        /// 取消委托信息
        /// </summary>
        /// <param name="arg">参数</param>
        /// <returns>错误信息</returns>
        Task<ResultInfo> CancelOrder(CancelOrderArg arg);

        //资金账户

        /// <summary>
        /// 获取银行余额
        /// </summary>
        /// <param name="arg">参数</param>
        /// <returns>银行余额</returns>
        Task<ResultInfo<double>> GetBankBalance(GetBankBalanceArg arg);

        /// <summary>
        /// 获取签约银行
        /// </summary>
        /// <returns>签约银行</returns>
        Task<ResultInfo<List<ContractBank>>> GetContractBanks(BrokerAccount account);

        /// <summary>
        /// 获取转账流水
        /// </summary>
        /// <param name="arg">参数</param>
        /// <returns>转账流水</returns>
        Task<ResultInfo<List<TransferSerial>>> GetTransferSerial(GetTransferSerialArg arg);

        /// <summary>
        /// 获取投资者
        /// </summary>
        /// <returns>投资者信息</returns>
        Task<ResultInfo<InvestorInfo>> GetInvestorInfo(BrokerAccount account);

        /// <summary>
        /// 修改资金账户密码
        /// </summary>
        /// <param name="arg">参数</param>
        /// <returns>错误信息</returns>
        Task<ResultInfo> ModifyFundAccountPassword(ModifyPasswordArg arg);

        /// <summary>
        /// 修改用户密码
        /// </summary>
        /// <param name="arg">参数</param>
        /// <returns>错误信息</returns>
        Task<ResultInfo> ModifyUserPassword(ModifyPasswordArg arg);

        /// <summary>
        /// 获取登入信息
        /// </summary>
        /// <returns>登入信息</returns>
        Task<ResultInfo<TradeLoginInfo>> GetTradeLoginInfo(BrokerAccount account);

        /// <summary>
        /// Settlement confirmation for the account; GetSettlementInfoConfirm reads the state.
        /// </summary>
        Task<ResultInfo> SettlementInfoConfirm(BrokerAccount account);

        /// <summary>
        /// 银行账户转期货账户
        /// </summary>
        /// <param name="arg">参数</param>
        /// <returns>错误信息</returns>
        Task<ResultInfo> ReqBankToBroker(BankBrokerTransferArg arg);

        /// <summary>
        /// 期货账户户转银行账户
        /// </summary>
        /// <param name="arg">参数</param>
        /// <returns>错误信息</returns>
        Task<ResultInfo> ReqBrokerToBank(BankBrokerTransferArg arg);

        /// <summary>
        /// 社保多级账户发单
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        Task<ResultInfo<string>> MultiSendOrder(MultiSendOrderArg arg);

        /// <summary>
        /// 大连恒泰CFMMC交易账户token查询
        /// </summary>
        /// <returns></returns>
        Task<ResultInfo<CFMMCTradingAccount>> GetCFMMCTradingAccountToken(BrokerAccount account);

        /// <summary>
        /// 获取交易账户是否可用
        /// </summary>
        /// <returns></returns>
        ResultInfo<bool> GetIsValid(BrokerAccount account);

        /// <summary>
        /// Exercise orders for the account.
        /// </summary>
        Task<ResultInfo<List<ExecOrderInfo>>> GetExecOrder(BrokerAccount account);

        /// <summary>
        /// 发送执行宣告
        /// </summary>
        /// <param name="arg">参数</param>
        /// <returns>错误信息</returns>
        Task<ResultInfo<string>> SendExecOrder(SendExecOrderArg arg);

        /// <summary>
        /// 取消执行宣告
        /// </summary>
        /// <param name="arg">参数</param>
        /// <returns>错误信息</returns>
        Task<ResultInfo> CancelExecOrder(CancelExecOrderArg arg);

        /// <summary>
        /// Sends a quote request for the symbol.
        /// </summary>
        Task<ResultInfo> SendForQuote(SymbolInfo arg);

        /// <summary>
        /// Quote request records for the account.
        /// </summary>
        Task<ResultInfo<List<ForQuoteInfo>>> GetForQuote(BrokerAccount account);

        /// <summary>
        /// Certificate enrolment; unlike the per-caller method, this one takes an arg.
        /// </summary>
        Task<ResultInfo> CertEnroll(CertEnrollArg arg);

        /// <summary>
        /// Certificate query and extension for the account.
        /// </summary>
        Task<ResultInfo<List<SMCertInfo>>> CertQuery(BrokerAccount account);

        Task<ResultInfo> CertDelay(BrokerAccount account);

        /// <summary>
        /// 修改资金密码
        /// </summary>
        /// <param name="arg">参数</param>
        /// <returns>错误信息</returns>
        Task<ResultInfo> ResetPin(ResetPinArg arg);

        /// <summary>
        /// 数字证书作废
        /// </summary>
        /// <param name="arg">参数</param>
        /// <returns>错误信息</returns>
        Task<ResultInfo> CertRevoke(CertRevokeArg arg);

        /// <summary>
        /// 智能触发 添加/修改委托
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        Task<ResultInfo> CoverLock(CoverLockOrderArg arg);
    }
}
