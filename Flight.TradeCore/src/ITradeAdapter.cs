/*
 * Contract for a trading back end. It exposes Connect and Init together with account, order,
 * position, trade, contract, settlement, margin, commission, password and bank-transfer queries
 * and actions. Calls return ResultInfo or ResultInfo<T>, while connection, order, trade, error and
 * notification changes are pushed through events. The interface offers both Stop and, through
 * IDisposable, Dispose.
 */
using System;
using System.Collections.Generic;
using Flight.Base;
namespace Flight.TradeCore
{
    public interface ITradeAdapter : IDisposable
    {
        TradeAdapterCfg AdapterCfg { get; set; }

        TradeLoginInfo LoginInfo { get; set; }
        /// <summary>
        /// 连接期货服务器
        /// </summary>
        void Connect();

        ResultInfo Init();

        ResultInfo<AssetInfo> GetAssestInfo();

        ResultInfo<List<OrderInfo>> GetOrderInfo();

        ResultInfo<List<PositionInfo>> GetPositionInfo(bool isNeedArbitrage);

        ResultInfo<List<PositionDetail>> GetPositionDetail(bool isNeedArbitrage);

        ResultInfo<List<TransactionInfo>> GetTransactionInfo();

        ResultInfo<List<ContractInfo>> GetContractInfo(
            GetContractArg arg);

        ResultInfo<string> SendOrder(SendOrderArg arg);

        ResultInfo CancelOrder(CancelOrderArg arg);

        event Action<string> OnConnected;

        event Action<string> OnDisConnected;

        event Action<OrderInfo> OnOrderChanged;

        event Action<TransactionInfo> OnTransactionChanged;

        /// <summary>
        /// DisConnectExit and Exit both have the value 2 in TradeErrorType, so a handler that
        /// receives 2 cannot tell which name was meant.
        /// </summary>
        event Action<TradeErrorType, string> OnError;

        event Action<bool> HasInited;

        event Action OnBankBrokerChanged;

        event Action<TradeMsg> Notify;

        ResultInfo<List<string>> GetNoticeInfo();

        ResultInfo<int> GetSettlementInfoConfirm();

        ResultInfo<string> GetSettlementInfo(GetSettlementInfoArg arg);

        ResultInfo SettlementInfoConfirm();
        /// <summary>
        /// 保证金查询
        /// </summary>
        ResultInfo<List<ContractMargin>> GetContractMargin(
            GetContractMarginArg arg);

        ResultInfo<List<ContractCommision>> GetContractCommision(
            GetContractCommisionArg arg);

        ResultInfo ModifyUserPassword(ModifyPasswordArg arg);

        ResultInfo ModifyFundAccountPassword(ModifyPasswordArg arg);

        ResultInfo<List<TransferSerial>> GetTransferSerial(GetTransferSerialArg arg);

        ResultInfo<List<ContractBank>> GetContractBanks();

        ResultInfo ReqBankToBroker(BankBrokerTransferArg arg);

        ResultInfo ReqBrokerToBank(BankBrokerTransferArg arg);

        ResultInfo<double> GetBankBalance(GetBankBalanceArg arg);

        ResultInfo<CFMMCTradingAccount> GetCFMMCTradingAccountToken();

        ResultInfo<BrokerTradingParams> QryBrokerTradingParams();

        ResultInfo<InvestorInfo> GetInvestorInfo();
        /// <summary>
        /// 获取交易登录信息
        /// </summary>
        ResultInfo<TradeLoginInfo> GetTradeLoginInfo();

        void Stop();
    }
}
