using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Threading.Tasks;
using Flight.API;
using Flight.Base;
using Privotec.Api.Quotes;
using Privotec.UI;

namespace Privotec.Interface
{
    /// <summary>
    /// One connection to a broker counter for one account. Members are the users that share it,
    /// such as the trader and the clearing station.
    /// </summary>
    public interface ITradeCaller
    {
        #region Member

        /// <summary>
        ///是否有效
        /// </summary>
        bool IsValid { get; }

        /// <summary>
        /// 适配器配置
        /// </summary>
        TradeAdapterCfg AdapterCfg { get; set; }

        /// <summary>
        /// 账户
        /// </summary>
        BrokerAccount BrokerAccount { get; set; }

        /// <summary>
        /// 使用成员 交易员使用成员  清算工作站使用成员
        /// </summary>
        List<UseTraderMember> UseMembers { get; }

        #endregion

        #region Event

        /// <summary>
        /// 委托状态变化事件
        /// </summary>
        event Action<BrokerAccount, OrderInfo> OnOrderChanged;

        /// <summary>
        /// 成交状态变化事件
        /// </summary>
        event Action<BrokerAccount, TransactionInfo> OnTransactionChanged;

        /// <summary>
        /// 连接服务器成功事件
        /// </summary>
        event Action<BrokerAccount, string> OnConnected;

        /// <summary>
        /// 服务器断开连接事件
        /// </summary>
        event Action<BrokerAccount, string> OnDisConnected;

        /// <summary>
        /// 执行宣告状态变化事件
        /// </summary>
        event Action<BrokerAccount, ExecOrderInfo> OnExecOrderChanged;

        /// <summary>
        /// 资金账户状态变化事件
        /// </summary>
        event Action<BrokerAccount> OnBankBrokerChanged;


        /// <summary>
        /// 通知交易信息事件
        /// </summary>
        event Action<BrokerAccount, TradeMsg> Notify;

        /// <summary>
        /// 成交回报事件
        /// </summary>
        event Action<BrokerAccount, TransactionTradeMsg> TransactionNotify;

        /// <summary>
        /// 错误回报事件
        /// </summary>
        event Action<BrokerAccount, TradeErrorType, string> OnError;

        /// <summary>
        /// 请求开始事件  一次请求一定会经过此事件与响应事件
        /// </summary>
        event Action<RequestArg> Requested;

        /// <summary>
        /// 响应事件  一次请求一定会经过此事件与请求事件
        /// </summary>
        event Action<ResponseArg> Responsed;

        /// <summary>
        /// 智能触发响应更新事件
        /// </summary>
        event Action<BrokerAccount, CoverLockInfo> CoverLockOrderChanged;

        #endregion
        #region Method

        /// <summary>
        /// 加载文件
        /// </summary>
        /// <param name="counterType">期货公司类型</param>
        /// <param name="account">账户信息</param>
        void Load(CounterType counterType, BrokerAccount account);

        /// <summary>
        /// 初始化交易账户
        /// </summary>
        /// <returns>错误信息</returns>
        Task<ResultInfo> Init();

        /// <summary>
        /// 关闭交易账户
        /// </summary>
        void Dispose();

        /// <summary>
        /// 关闭交易账户
        /// </summary>
        void Stop();

        /// <summary>
        /// 获取合约状态
        /// </summary>
        /// <param name="arg">参数</param>
        /// <returns>不易日期</returns>
        TradeStatusInfo GetContractStatus(GetContractStatusArg arg);

        /// <summary>
        /// Subscribes the quotes of this caller's contracts in the given groups ("F.SHFE"), in
        /// place of the groups asked before.
        /// </summary>
        Task<ResultInfo> AddTrdSubscribe(AddTrdSubsArg arg);

        /// <summary>
        /// 设置合约信息
        /// </summary>
        /// <param name="infos">合约信息</param>
        void InitAdapterContractInfos(List<ContractInfo> infos);
        /// <summary>
        /// 设置交易费率
        /// </summary>
        void InitAdapterCommisionDict();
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
        /// <returns>中金期权交易对冲保证金信息</returns>
        Task<ResultInfo<List<OptionTradeCost>>> GetCFFEXOptionMargin(GetOptionTradeCostArg arg);

        /// <summary>
        /// 获取合约手续费
        /// </summary>
        /// <param name="arg">参数</param>
        /// <returns>合约手续费信息</returns>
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
        ResultInfo ClearCommissionAndMarginCache();

        /// <summary>
        /// 获取资金账户资金信息
        /// </summary>
        /// <returns>资金账户信息</returns>
        Task<ResultInfo<AssetInfo>> GetAssestInfo();

        /// <summary>
        /// 获取委托账户信息
        /// </summary>
        /// <returns>委托账户信息</returns>
        Task<ResultInfo<List<OrderInfo>>> GetOrderInfo();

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
        /// <returns>持仓明细</returns>
        Task<ResultInfo<List<PositionDetail>>> GetPositionDetail(GetPositionInfoArg arg);

        /// <summary>
        /// 获取成交账户信息
        /// </summary>
        /// <returns>成交账户信息</returns>
        Task<ResultInfo<List<TransactionInfo>>> GetTransactionInfo();

        /// <summary>
        /// 获取通知信息
        /// </summary>
        /// <returns></returns>
        Task<ResultInfo<List<string>>> GetNoticeInfo();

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
        Task<ResultInfo<int>> GetSettlementInfoConfirm();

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
        Task<ResultInfo<List<ContractBank>>> GetContractBanks();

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
        Task<ResultInfo<InvestorInfo>> GetInvestorInfo();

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
        /// 证书登记
        /// </summary>
        /// <returns>证书登记结果</returns>
        Task<ResultInfo> CertEnroll();

        /// <summary>
        /// 证书查询
        /// </summary>
        /// <returns>证书查询结果</returns>
        Task<ResultInfo<List<SMCertInfo>>> CertQuery();

        /// <summary>
        /// 证书延期
        /// </summary>
        /// <returns>证书延期结果</returns>
        Task<ResultInfo> CertDelay();

        /// <summary>
        /// 获取登入信息
        /// </summary>
        /// <returns>登入信息</returns>
        Task<ResultInfo<TradeLoginInfo>> GetTradeLoginInfo();

        /// <summary>
        /// 获取执行宣告信息
        /// </summary>
        /// <returns>执行宣告信息</returns>
        Task<ResultInfo<List<ExecOrderInfo>>> GetExecOrder();

        /// <summary>
        /// 发送执行宣告
        /// </summary>
        /// <param name="arg">参数</param>
        /// <returns>执行宣告单标识</returns>
        Task<ResultInfo<string>> SendExecOrder(SendExecOrderArg arg);

        /// <summary>
        /// 取消执行宣告
        /// </summary>
        /// <param name="arg">参数</param>
        /// <returns>错误信息</returns>
        Task<ResultInfo> CancelExecOrder(CancelExecOrderArg arg);

        /// <summary>
        /// 发送询价
        /// </summary>
        /// <param name="arg">参数</param>
        /// <returns>错误信息</returns>
        Task<ResultInfo> SendForQuote(SymbolInfo arg);

        /// <summary>
        /// 获取询价
        /// </summary>
        /// <returns>询价结果</returns>
        Task<ResultInfo<List<ForQuoteInfo>>> GetForQuote();

        //用户结算

        Task<ResultInfo> SettlementInfoConfirm();

        //CTP

        /// <summary>
        /// 数字证书作废
        /// </summary>
        /// <param name="certID">证书编号</param>
        /// <returns></returns>
        Task<ResultInfo> CertRevoke(string certID);

        /// <summary>
        /// 大连恒泰CFMMC交易账户token查询
        /// </summary>
        /// <returns></returns>
        Task<ResultInfo<CFMMCTradingAccount>> GetCFMMCTradingAccountToken();

        /// <summary>
        /// 社保多级账户发单，多进程
        /// </summary>
        /// <param name="arg"></param>
        /// <param name="parentOrder"></param>
        /// <returns></returns>
        Task<ResultInfo<string>> MultiSendOrder(SendOrderArg arg, ParentOrder parentOrder);

        /// <summary>
        /// 银行账户转期货账户
        /// </summary>
        /// <param name="arg">参数</param>
        /// <returns>错误信息</returns>
        Task<ResultInfo> ReqBankToBroker(BankBrokerTransferArg arg);

        /// <summary>
        /// 期货账户转银行账户
        /// </summary>
        /// <param name="arg">参数</param>
        /// <returns>错误信息</returns>
        Task<ResultInfo> ReqBrokerToBank(BankBrokerTransferArg arg);

        /// <summary>
        /// 修改资金密码
        /// </summary>
        /// <param name="pin">资金密码</param>
        /// <returns>错误信息</returns>
        Task<ResultInfo> ResetPin(string pin);

        /// <summary>
        /// 智能触发 添加以及修改委托
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        Task<ResultInfo> CoverLock(CoverLockOrderArg arg);
        #endregion

    }
}
