/*
 * Declares the contract a trading back end offers its callers: a synchronous Connect, an
 * asynchronous Init, and asynchronous queries and order commands that each report through a
 * ResultInfo wrapper. Events push connection, order, trade, error and initialization changes. A
 * second group covers settlement confirmation, margin and commission rates, password changes, bank
 * and broker fund transfers and a CFMMC account token.
 */
using Flight.Base;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Flight.TradeCore
{
    public interface ITradeCaller
    {
        TradeAdapterCfg AdapterCfg { get; set; }
        bool IsValid { get; }

        void Connect();

        Task<ResultInfo> Init();

        Task<ResultInfo<AssetInfo>> GetAssestInfo();

        Task<ResultInfo<List<OrderInfo>>> GetOrderInfo();

        Task<ResultInfo<List<PositionInfo>>> GetPositionInfo();

        Task<ResultInfo<List<TradeInfo>>> GetTradeInfo();

        Task<ResultInfo<List<ContractInfo>>> GetContractInfo(GetContractArg arg);

        Task<ResultInfo<string>> SendOrder(SendOrderArg arg);

        Task<ResultInfo> CancelOrder(CancelOrderArg arg);

        event Action<string> OnConnected;
        event Action<OrderInfo> OnOrderChanged;
        event Action<TradeInfo> OnTradeChanged;
        /// <summary>
        /// Errors are reported with a TradeErrorType category and a string, separately from the
        /// ResultInfo that each call returns.
        /// </summary>
        event Action<TradeErrorType, string> OnError;
        event Action<bool> HasInited;
        /// <summary>
        /// The event carries no payload, so a handler learns nothing about the change from the
        /// event itself.
        /// </summary>
        event Action OnBankBrokerChanged;


        #region 新接口
        Task<ResultInfo<List<string>>> GetNoticeInfo();

        Task<ResultInfo<int>> GetSettlementInfoConfirm();

        Task<ResultInfo<string>> GetSettlementInfo(GetSettlementInfoArg arg);

        Task<ResultInfo> SettlementInfoConfirm();

        Task<ResultInfo<List<ContractMargin>>> GetContractMargin(GetContractMarginArg arg);
        Task<ResultInfo<List<ContractCommision>>> GetContractCommision(GetContractCommisionArg arg);

        Task<ResultInfo> ModifyUserPassword(ModifyPasswordArg arg);
        Task<ResultInfo> ModifyFundAccountPassword(ModifyPasswordArg arg);

        Task<ResultInfo<List<TransferSerial>>> GetTransferSerial(GetTransferSerialArg arg);

        Task<ResultInfo<List<ContractBank>>> GetContractBanks();
        /// <summary>
        /// Both transfer directions take the same BankBrokerTransferArg and return a plain
        /// ResultInfo with no value.
        /// </summary>
        Task<ResultInfo> ReqBankToBroker(BankBrokerTransferArg arg);
        Task<ResultInfo> ReqBrokerToBank(BankBrokerTransferArg arg);
        Task<ResultInfo<double>> GetBankBalance(GetBankBalanceArg arg);

        Task<ResultInfo<CFMMCTradingAccount>> GetCFMMCTradingAccountToken();
        #endregion


    }
}
