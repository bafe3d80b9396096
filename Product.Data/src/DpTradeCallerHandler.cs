/*
 * Adapts per-account trade callers to the ITradeCallerService interface in two directions. Events
 * raised by any ITradeCaller passed to Register are re-raised unchanged through this class's
 * matching events, so subscribers hear every registered caller through one object and tell them
 * apart by the BrokerAccount argument. Each request method finds the caller for the account named
 * in its argument, usually through ITradeCallerManagerService, forwards the call and returns that
 * caller's result. When no caller is found, most methods return a result with code -1 instead of
 * throwing. A few methods look in ITradeLoginService first, and two build a temporary caller when
 * the manager has none.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using Flight.Base;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Flight.BusinessModule;
using Jalsavan.Sdk;

namespace Product.Data
{
    /// <summary>
    /// Keeps no state beyond the subscriber lists of its events. The services are fetched from
    /// AppService on every call, so each lookup reflects whatever accounts those services hold at
    /// that moment.
    /// </summary>
    class DpTradeCallerHandler : ITradeCallerService
    {
        #region 事件定义

        /// <summary>
        /// Raised with the account and address string exactly as the underlying caller reported
        /// them; nothing is checked or copied here.
        /// </summary>
        public event Action<BrokerAccount, string> OnConnected;

        public event Action<BrokerAccount, string> OnDisConnected;

        /// <summary>
        /// Fires for order updates from every registered caller, so a subscriber that cares about
        /// one account must filter on the BrokerAccount argument.
        /// </summary>
        public event Action<BrokerAccount, OrderInfo> OnOrderChanged;

        public event Action<BrokerAccount, TransactionInfo> OnTransactionChanged;

        public event Action<BrokerAccount, ExecOrderInfo> OnExecOrderChanged;

        public event Action<BrokerAccount, TradeMsg> Notify;

        public event Action<BrokerAccount, TransactionTradeMsg> TransactionNotify;

        /// <summary>
        /// Forwards the caller's error type and message unchanged. Failures of request methods are
        /// not reported here; those come back in the returned ResultInfo.
        /// </summary>
        public event Action<BrokerAccount, TradeErrorType, string> OnError;

        public event Action<BrokerAccount> OnBankBrokerChanged;

        /// <summary>
        /// Unlike the other events, the request and response events carry only their argument
        /// object and no BrokerAccount parameter.
        /// </summary>
        public event Action<RequestArg> Requested;

        public event Action<ResponseArg> Responsed;

        public event Action<BrokerAccount, CoverLockInfo> CoverLockOrderChanged;

        #endregion


        /// <summary>
        /// Subscribes one relay method to each of the caller's twelve events. Calling it twice for
        /// the same caller adds every relay twice, so each event would then be raised twice through
        /// this handler. Pair each Register with one UnRegister on the same instance.
        /// </summary>
        public void Register(ITradeCaller tradeCaller)
        {
            tradeCaller.OnConnected += TradeCaller_OnConnected;
            tradeCaller.OnDisConnected += TradeCaller_OnDisConnected;
            tradeCaller.OnOrderChanged += TradeCaller_OnOrderChanged;
            tradeCaller.OnTransactionChanged += TradeCaller_OnTransactionChanged;
            tradeCaller.OnExecOrderChanged += TradeCaller_OnExecOrderChanged;
            tradeCaller.Notify += TradeCaller_Notify;
            tradeCaller.TransactionNotify += TradeCaller_TransactionNotify;
            tradeCaller.OnError += TradeCaller_OnError;
            tradeCaller.Requested += TradeCaller_OnTradeRequested;
            tradeCaller.Responsed += TradeCaller_OnTradeResponsed;
            tradeCaller.OnBankBrokerChanged += TradeCaller_OnBankBrokerChanged;
            tradeCaller.CoverLockOrderChanged += TradeCaller_CoverLockOrderChanged;

        }

        /// <summary>
        /// Removes the same relay methods. Because they are instance methods of this object, only
        /// subscriptions made by this handler's Register are removed. Until this runs, the caller's
        /// events keep a reference to this handler and keep raising its events.
        /// </summary>
        public void UnRegister(ITradeCaller tradeCaller)
        {
            tradeCaller.OnConnected -= TradeCaller_OnConnected;
            tradeCaller.OnDisConnected -= TradeCaller_OnDisConnected;
            tradeCaller.OnOrderChanged -= TradeCaller_OnOrderChanged;
            tradeCaller.OnTransactionChanged -= TradeCaller_OnTransactionChanged;
            tradeCaller.OnExecOrderChanged -= TradeCaller_OnExecOrderChanged;
            tradeCaller.Notify -= TradeCaller_Notify;
            tradeCaller.TransactionNotify -= TradeCaller_TransactionNotify;
            tradeCaller.OnError -= TradeCaller_OnError;
            tradeCaller.Requested -= TradeCaller_OnTradeRequested;
            tradeCaller.Responsed -= TradeCaller_OnTradeResponsed;
            tradeCaller.OnBankBrokerChanged -= TradeCaller_OnBankBrokerChanged;
            tradeCaller.CoverLockOrderChanged -= TradeCaller_CoverLockOrderChanged;
        }

        /// <summary>
        /// Each relay uses ?.Invoke, so an event with no subscribers is skipped instead of
        /// throwing. The relays run on whatever thread the caller raises its event on; this class
        /// adds no locking or marshalling.
        /// </summary>
        private void TradeCaller_OnConnected(BrokerAccount account, string address)
        {
            OnConnected?.Invoke(account, address);
        }

        private void TradeCaller_OnDisConnected(BrokerAccount account, string address)
        {
            OnDisConnected?.Invoke(account, address);
        }

        private void TradeCaller_OnOrderChanged(BrokerAccount account, OrderInfo info)
        {
            OnOrderChanged?.Invoke(account, info);
        }

        private void TradeCaller_OnTransactionChanged(BrokerAccount account, TransactionInfo info)
        {
            OnTransactionChanged?.Invoke(account, info);
        }

        private void TradeCaller_OnExecOrderChanged(BrokerAccount account, ExecOrderInfo execOrder)
        {
            OnExecOrderChanged?.Invoke(account, execOrder);
        }

        private void TradeCaller_Notify(BrokerAccount account, TradeMsg msg)
        {
            Notify?.Invoke(account, msg);
        }

        private void TradeCaller_TransactionNotify(BrokerAccount account, TransactionTradeMsg msg)
        {
            TransactionNotify?.Invoke(account, msg);
        }

        private void TradeCaller_OnError(BrokerAccount account, TradeErrorType errorType, string message)
        {
            OnError?.Invoke(account, errorType, message);
        }

        /// <summary>
        /// Relays the caller's request notification without an account, as the signature of the
        /// event requires.
        /// </summary>
        private void TradeCaller_OnTradeRequested(RequestArg arg)
        {
            Requested?.Invoke(arg);
        }

        private void TradeCaller_OnTradeResponsed(ResponseArg arg)
        {
            Responsed?.Invoke(arg);
        }

        private void TradeCaller_OnBankBrokerChanged(BrokerAccount account)
        {
            OnBankBrokerChanged?.Invoke(account);
        }

        private void TradeCaller_CoverLockOrderChanged(BrokerAccount account, CoverLockInfo info)
        {
            CoverLockOrderChanged?.Invoke(account, info);
        }

        public async Task<ResultInfo> CancelExecOrder(CancelExecOrderArg arg)
        {
            // This is the lookup pattern most methods below share: get the caller the manager
            // holds for the argument's account, await its method, and otherwise fall through to
            // the failure result.
            var tc = AppService.GetService<ITradeCallerManagerService>().Get(arg.BrokerAccount);

            if (tc != null)
                return await tc.CancelExecOrder(arg);

            // Code -1 with a fixed message means no caller exists for the account. The task
            // completes normally rather than faulting, so callers must check the code.
            return new ResultInfo(-1, "交易账号已退出");
        }

        public async Task<ResultInfo> CancelOrder(CancelOrderArg arg)
        {
            var tc = AppService.GetService<ITradeCallerManagerService>().Get(arg.BrokerAccount);

            if (tc != null)
                return await tc.CancelOrder(arg);

            return new ResultInfo(-1, "交易账号已退出");
        }

        public async Task<ResultInfo> CertDelay(BrokerAccount arg)
        {
            // The login service is checked before the manager, so a caller held there takes
            // priority over the manager's caller for the same account. This is the same order
            // GetTradeCallerLoginFirst uses, written inline.
            var tc = AppService.GetService<ITradeLoginService>().GetTradeCaller(arg);

            if (tc != null)
                return await tc.CertDelay();

            tc = AppService.GetService<ITradeCallerManagerService>().Get(arg);

            if (tc != null)
                return await tc.CertDelay();

            // The -1 result is reached only when neither service returns a caller for the account.
            return new ResultInfo(-1, "交易账号已退出");
        }

        public async Task<ResultInfo> CertEnroll(CertEnrollArg arg)
        {
            var tc = AppService.GetService<ITradeCallerManagerService>().Get(arg.BrokerAccount);
            // Unlike most methods, a missing caller is not an error here. A new TradeCaller is
            // built just for this call instead.
            if (tc == null)
            {
                // This method does not add the new caller to the manager or call Register on it,
                // so its events do not reach this handler's events.
                tc = new Flight.TradeCenter.TradeCaller(UseTraderMember.TopScriptTrader);
                // Load receives the counter type that CompanyCollection gives for the account.
                // AdapterCfg is then taken from the argument, but only for the new caller. A
                // caller already held by the manager keeps its own configuration.
                tc.Load(Flight.Base.CompanyCollection.GetCounter(arg.BrokerAccount).CounterType, arg.BrokerAccount);
                tc.AdapterCfg = arg.AdapterCfg;
            }
            // There is no -1 fallback on this path; the result always comes from a caller, whether
            // existing or new.
            return await tc.CertEnroll();
        }

        public async Task<ResultInfo<List<SMCertInfo>>> CertQuery(BrokerAccount arg)
        {
            var tc = AppService.GetService<ITradeCallerManagerService>().Get(arg);

            if (tc != null)
                return await tc.CertQuery();

            return new ResultInfo<List<SMCertInfo>>(-1, "交易账号已退出");
        }

        public async Task<ResultInfo> CertRevoke(CertRevokeArg arg)
        {
            var tc = AppService.GetService<ITradeCallerManagerService>().Get(arg.BrokerAccount);

            if (tc != null)
                return await tc.CertRevoke(arg.CertID);
            return new ResultInfo(-1, "交易账号已退出");
        }

        public ResultInfo ClearCommissionAndMarginCache(BrokerAccount arg)
        {
            var tc = AppService.GetService<ITradeCallerManagerService>().Get(arg);

            // Synchronous, unlike its neighbours: the caller's result is returned directly,
            // without a task.
            if (tc != null)
                return tc.ClearCommissionAndMarginCache();

            return new ResultInfo<List<SMCertInfo>>(-1, "交易账号已退出");
        }

        public async Task<ResultInfo<AssetInfo>> GetAssestInfo(BrokerAccount account)
        {
            var tc = AppService.GetService<ITradeCallerManagerService>().Get(account);

            if (tc != null)
                return await tc.GetAssestInfo();

            return new ResultInfo<AssetInfo>(-1, "交易账号已退出");
        }

        public async Task<ResultInfo<double>> GetBankBalance(GetBankBalanceArg arg)
        {
            var tc = AppService.GetService<ITradeCallerManagerService>().Get(arg.BrokerAccount);

            if (tc != null)
                return await tc.GetBankBalance(arg);

            return new ResultInfo<double>(-1, "交易账号已退出");
        }

        public async Task<ResultInfo<List<OptionTradeCost>>> GetCFFEXOptionMargin(GetOptionTradeCostArg arg)
        {
            var tc = AppService.GetService<ITradeCallerManagerService>().Get(arg.BrokerAccount);

            if (tc != null)
                return await tc.GetCFFEXOptionMargin(arg);

            return new ResultInfo<List<OptionTradeCost>>(-1, "交易账号已退出");
        }

        public async Task<ResultInfo<CFMMCTradingAccount>> GetCFMMCTradingAccountToken(BrokerAccount account)
        {
            var tc = AppService.GetService<ITradeCallerManagerService>().Get(account);

            if (tc != null)
                return await tc.GetCFMMCTradingAccountToken();

            return new ResultInfo<CFMMCTradingAccount>(-1, "交易账号已退出");
        }

        public async Task<ResultInfo<List<ContractBank>>> GetContractBanks(BrokerAccount account)
        {
            var tc = AppService.GetService<ITradeCallerManagerService>().Get(account);

            if (tc != null)
                return await tc.GetContractBanks();

            return new ResultInfo<List<ContractBank>>(-1, "交易账号已退出");
        }

        public async Task<ResultInfo<List<ContractCommision>>> GetContractCommision(GetContractCommisionArg arg)
        {
            var tc = AppService.GetService<ITradeCallerManagerService>().Get(arg.BrokerAccount);

            if (tc != null)
                return await tc.GetContractCommision(arg);

            return new ResultInfo<List<ContractCommision>>(-1, "交易账号已退出");
        }

        public async Task<ResultInfo<List<ContractInfo>>> GetContractInfo(GetContractArg arg)
        {
            var tc = AppService.GetService<ITradeCallerManagerService>().Get(arg.BrokerAccount);

            if (tc != null)
                return await tc.GetContractInfo(arg);

            return new ResultInfo<List<ContractInfo>>(-1, "交易账号已退出");
        }

        public async Task<ResultInfo<List<ContractMargin>>> GetContractMargin(GetContractMarginArg arg)
        {
            var tc = AppService.GetService<ITradeCallerManagerService>().Get(arg.BrokerAccount);

            if (tc != null)
                return await tc.GetContractMargin(arg);

            return new ResultInfo<List<ContractMargin>>(-1, "交易账号已退出");
        }

        public TradeStatusInfo GetContractStatus(GetContractStatusArg arg)
        {
            var tc = AppService.GetService<ITradeCallerManagerService>().Get(arg.BrokerAccount);

            // There is no error code on this path. An absent caller yields a freshly constructed
            // TradeStatusInfo instead of a failure result.
            if (tc != null)
                return tc.GetContractStatus(arg);

            return new TradeStatusInfo();
        }

        public Task<ResultInfo> AddTrdSubscribe(AddTrdSubsArg arg)
        {
            // Ignores any account carried by the argument and always uses the manager's main
            // broker account, fetching the manager service twice to get it.
            var tc = AppService.GetService<ITradeCallerManagerService>().Get(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount());
            // This method is not async. It returns the caller's own task, or a completed task with
            // code -1 and a message that differs from the other methods' failure text.
            return tc != null ? tc.AddTrdSubscribe(arg) : Task.FromResult(new ResultInfo(-1, "未登录交易账户"));
        }

        public async Task<ResultInfo<List<QueryCustomizedRateRsp>>> GetCustomizedRate(GetCustomizedRateArg arg)
        {
            var tc = AppService.GetService<ITradeCallerManagerService>().Get(arg.BrokerAccount);

            if (tc != null)
                return await tc.GetCustomizedRate(arg);

            return new ResultInfo<List<QueryCustomizedRateRsp>>(-1, "交易账号已退出");
        }

        public async Task<ResultInfo<List<ExecOrderInfo>>> GetExecOrder(BrokerAccount account)
        {
            var tc = AppService.GetService<ITradeCallerManagerService>().Get(account);

            if (tc != null)
                return await tc.GetExecOrder();

            return new ResultInfo<List<ExecOrderInfo>>(-1, "交易账号已退出");
        }

        public async Task<ResultInfo<List<ForQuoteInfo>>> GetForQuote(BrokerAccount account)
        {
            var tc = AppService.GetService<ITradeCallerManagerService>().Get(account);

            if (tc != null)
                return await tc.GetForQuote();

            return new ResultInfo<List<ForQuoteInfo>>(-1, "交易账号已退出");
        }

        public async Task<ResultInfo<InvestorInfo>> GetInvestorInfo(BrokerAccount account)
        {
            var tc = AppService.GetService<ITradeCallerManagerService>().Get(account);

            if (tc != null)
                return await tc.GetInvestorInfo();

            return new ResultInfo<InvestorInfo>(-1, "交易账号已退出");
        }

        public ResultInfo<bool> GetIsValid(BrokerAccount account)
        {
            var tc = AppService.GetService<ITradeCallerManagerService>().Get(account);

            // Code 0 carries the caller's IsValid flag. Code -1 carries false. A false value alone
            // does not tell the two cases apart, so check the code as well.
            if (tc != null)
                return new ResultInfo<bool>(0, "ok", tc.IsValid);
            return new ResultInfo<bool>(-1, "交易账号已退出", false);
        }

        public async Task<ResultInfo<List<string>>> GetNoticeInfo(BrokerAccount account)
        {
            var tc = AppService.GetService<ITradeCallerManagerService>().Get(account);

            if (tc != null)
                return await tc.GetNoticeInfo();

            return new ResultInfo<List<string>>(-1, "交易账号已退出");
        }

        public async Task<ResultInfo<List<OrderInfo>>> GetOrderInfo(BrokerAccount account)
        {
            var tc = AppService.GetService<ITradeCallerManagerService>().Get(account);

            if (tc != null)
                return await tc.GetOrderInfo();

            return new ResultInfo<List<OrderInfo>>(-1, "交易账号已退出");
        }

        public async Task<ResultInfo<List<PositionDetail>>> GetPositionDetail(GetPositionInfoArg arg)
        {
            var tc = AppService.GetService<ITradeCallerManagerService>().Get(arg.BrokerAccount);

            if (tc != null)
                return await tc.GetPositionDetail(arg);

            return new ResultInfo<List<PositionDetail>>(-1, "交易账号已退出");
        }

        public async Task<ResultInfo<List<PositionInfo>>> GetPositionInfo(GetPositionInfoArg arg)
        {
            var tc = AppService.GetService<ITradeCallerManagerService>().Get(arg.BrokerAccount);

            if (tc != null)
                return await tc.GetPositionInfo(arg);

            return new ResultInfo<List<PositionInfo>>(-1, "交易账号已退出");
        }

        public async Task<ResultInfo<string>> GetSettlementInfo(GetSettlementInfoArg arg)
        {
            var tc = AppService.GetService<ITradeCallerManagerService>().Get(arg.BrokerAccount);

            if (tc != null)
                return await tc.GetSettlementInfo(arg);
            return new ResultInfo<string>(-1, "交易账号已退出");
        }

        public async Task<ResultInfo<int>> GetSettlementInfoConfirm(BrokerAccount account)
        {
            var tc = AppService.GetService<ITradeCallerManagerService>().Get(account);

            if (tc != null)
                return await tc.GetSettlementInfoConfirm();

            return new ResultInfo<int>(-1, "交易账号已退出");
        }

        public async Task<ResultInfo<TradeLoginInfo>> GetTradeLoginInfo(BrokerAccount account)
        {
            var tc = AppService.GetService<ITradeCallerManagerService>().Get(account);

            if (tc != null)
                return await tc.GetTradeLoginInfo();

            return new ResultInfo<TradeLoginInfo>(-1, "交易账号已退出");
        }

        public async Task<ResultInfo<List<TransactionInfo>>> GetTransactionInfo(BrokerAccount account)
        {
            var tc = AppService.GetService<ITradeCallerManagerService>().Get(account);

            if (tc != null)
                return await tc.GetTransactionInfo();

            return new ResultInfo<List<TransactionInfo>>(-1, "交易账号已退出");
        }

        public async Task<ResultInfo<List<TransferSerial>>> GetTransferSerial(GetTransferSerialArg arg)
        {
            var tc = AppService.GetService<ITradeCallerManagerService>().Get(arg.BrokerAccount);

            if (tc != null)
                return await tc.GetTransferSerial(arg);

            return new ResultInfo<List<TransferSerial>>(-1, "交易账号已退出");
        }

        public async Task<ResultInfo> ModifyFundAccountPassword(ModifyPasswordArg arg)
        {
            // Password changes use the login-first lookup, so a caller held by the login service
            // is used even when the manager also holds one.
            var tc = GetTradeCallerLoginFirst(arg.BrokerAccount);

            if (tc != null)
                return await tc.ModifyFundAccountPassword(arg);

            return new ResultInfo(-1, "交易账号已退出");
        }

        public async Task<ResultInfo> ModifyUserPassword(ModifyPasswordArg arg)
        {
            // Same lookup order as ModifyFundAccountPassword, for the user password.
            var tc = GetTradeCallerLoginFirst(arg.BrokerAccount);

            if (tc != null)
                return await tc.ModifyUserPassword(arg);

            return new ResultInfo(-1, "交易账号已退出");
        }

        public async Task<ResultInfo<string>> MultiSendOrder(MultiSendOrderArg arg)
        {
            var tc = AppService.GetService<ITradeCallerManagerService>().Get(arg.BrokerAccount);

            // The wrapper argument is unpacked: the caller receives the send-order part and the
            // parent order as separate arguments.
            if (tc != null)
                return await tc.MultiSendOrder(arg.SendOrderArg, arg.ParentOrder);

            return new ResultInfo<string>(-1, "交易账号已退出");
        }

        public async Task<ResultInfo> ReqBankToBroker(BankBrokerTransferArg arg)
        {
            // Bank-to-broker and broker-to-bank transfers use the manager lookup only. Later
            // changes surface through OnBankBrokerChanged only if the caller was passed to
            // Register.
            var tc = AppService.GetService<ITradeCallerManagerService>().Get(arg.BrokerAccount);

            if (tc != null)
                return await tc.ReqBankToBroker(arg);

            return new ResultInfo(-1, "交易账号已退出");
        }

        public async Task<ResultInfo> ReqBrokerToBank(BankBrokerTransferArg arg)
        {
            var tc = AppService.GetService<ITradeCallerManagerService>().Get(arg.BrokerAccount);

            if (tc != null)
                return await tc.ReqBrokerToBank(arg);

            return new ResultInfo(-1, "交易账号已退出");
        }

        public async Task<ResultInfo> ResetPin(ResetPinArg arg)
        {
            var tc = AppService.GetService<ITradeCallerManagerService>().Get(arg.BrokerAccount);

            // Same fallback as CertEnroll: with no managed caller, a temporary caller is built,
            // loaded for the account's counter type and given the argument's AdapterCfg. It is not
            // registered with the manager or with this handler.
            if (tc == null)
            {
                tc = new Flight.TradeCenter.TradeCaller(UseTraderMember.TopScriptTrader);
                tc.Load(Flight.Base.CompanyCollection.GetCounter(arg.BrokerAccount).CounterType, arg.BrokerAccount);
                tc.AdapterCfg = arg.AdapterCfg;
            }

            // Only the Pin is passed on; the rest of the argument is used for the lookup and for
            // configuring the temporary caller.
            return await tc.ResetPin(arg.Pin);
        }

        public async Task<ResultInfo<string>> SendExecOrder(SendExecOrderArg arg)
        {
            var tc = AppService.GetService<ITradeCallerManagerService>().Get(arg.BrokerAccount);

            if (tc != null)
                return await tc.SendExecOrder(arg);
            return new ResultInfo<string>(-1, "交易账号已退出");
        }

        public async Task<ResultInfo> SendForQuote(SymbolInfo arg)
        {
            var tc = AppService.GetService<ITradeCallerManagerService>().Get(arg.BrokerAccount);

            if (tc != null)
                return await tc.SendForQuote(arg);

            return new ResultInfo(-1, "交易账号已退出");
        }

        public async Task<ResultInfo<string>> SendOrder(SendOrderArg arg)
        {
            // The returned string is whatever the caller reports. Later updates for the order
            // reach OnOrderChanged and OnTransactionChanged here only if the account's caller was
            // passed to Register.
            var tc = AppService.GetService<ITradeCallerManagerService>().Get(arg.BrokerAccount);

            if (tc != null)
                return await tc.SendOrder(arg);

            return new ResultInfo<string>(-1, "交易账号已退出");
        }

        public async Task<ResultInfo> SetCustomizedRate(SetCustomizedRateArg arg)
        {
            var tc = AppService.GetService<ITradeCallerManagerService>().Get(arg.BrokerAccount);

            if (tc != null)
                return await tc.SetCustomizedRate(arg);

            return new ResultInfo(-1, "交易账号已退出");
        }

        public async Task<ResultInfo> SettlementInfoConfirm(BrokerAccount account)
        {
            var tc = AppService.GetService<ITradeCallerManagerService>().Get(account);

            // Confirms settlement through the managed caller. GetSettlementInfoConfirm above
            // queries the state rather than changing it.
            if (tc != null)
                return await tc.SettlementInfoConfirm();

            return new ResultInfo(-1, "交易账号已退出");
        }

        public async Task<ResultInfo> CoverLock(CoverLockOrderArg arg)
        {
            // Any later lock changes arrive through CoverLockOrderChanged, again only for callers
            // passed to Register.
            var tc = AppService.GetService<ITradeCallerManagerService>().Get(arg.BrokerAccount);

            if (tc != null)
                return await tc.CoverLock(arg);

            return new ResultInfo(-1, "交易账号已退出");
        }

        /// <summary>
        /// 优先返回登录服务中的交易账号，其次返回交易账号管理服务中的交易账号，都没有则返回null
        /// </summary>
        private ITradeCaller GetTradeCallerLoginFirst(BrokerAccount brokerAccount)
        {
            // The login service is consulted first. A caller found there is returned even when the
            // manager also holds one for this account.
            ITradeCaller tradeCaller = AppService.GetService<ITradeLoginService>().GetTradeCaller(brokerAccount);
            if (tradeCaller != null)
            {
                return tradeCaller;
            }
            // Reached only when the login service has no caller for the account.
            tradeCaller = AppService.GetService<ITradeCallerManagerService>().Get(brokerAccount);
            if (tradeCaller != null)
            {
                return tradeCaller;
            }
            // Null tells the password methods to return their -1 result.
            return null;
        }
    }
}
