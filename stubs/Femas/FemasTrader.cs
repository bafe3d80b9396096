// Stand-in for Femas.FemasTrader (the Femas trading API's .NET wrapper): the trader API with
// its requests and callback events, talking to the in-memory FemasCounter of the registered front
// address. Requests return 0 when queued; their answers and the counter's order and trade reports
// are raised in order on this trader's own callback thread, as the API does.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Femas
{
    public class FemasTrader : IDisposable
    {
        private readonly BlockingCollection<Action> _callbacks = new BlockingCollection<Action>();
        private string _front;
        private string _qryFront;
        private FemasCounter _counter;

        /// <summary>
        /// The flow path is ignored in this stub; the real API keeps its flow files under that
        /// path.
        /// </summary>
        public FemasTrader(string flowPath)
        {
            new Thread(() =>
            {
                foreach (var callback in _callbacks.GetConsumingEnumerable())
                    callback();
            }) { IsBackground = true, Name = "FemasTrader callbacks" }.Start();
        }

        public event Action OnFrontConnected;

        public event Action OnQryFrontConnected;

        public event Action<int> OnFrontDisconnected;

        public event Action<int> OnQryFrontDisconnected;

        public event Action<UstpFtdcRspInfoField, int, bool> OnRspError;

        public event Action<UstpFtdcDSUserCertRspDataField, UstpFtdcRspInfoField, int, bool> OnRspDSUserCertification;

        public event Action<UstpFtdcRspUserLoginField, UstpFtdcRspInfoField, int, bool> OnRspUserLogin;

        public event Action<UstpFtdcRspUserLoginField, UstpFtdcRspInfoField, int, bool> OnRspQueryUserLogin;

        public event Action<UstpFtdcRspUserInvestorField, UstpFtdcRspInfoField, int, bool> OnRspQryUserInvestor;

        public event Action<UstpFtdcMsgNotifyField> OnRtnMsgNotify;

        public event Action<UstpFtdcRspTradingCodeField, UstpFtdcRspInfoField, int, bool> OnRspQryTradingCode;

        public event Action<UstpFtdcSettlementInfoConfirmField, UstpFtdcRspInfoField, int, bool> OnRspQrySettlementInfoConfirm;

        public event Action<UstpFtdcSettlementRspField, UstpFtdcRspInfoField, int, bool> OnRspQuerySettlementInfo;

        public event Action<UstpFtdcSettlementInfoConfirmField, UstpFtdcRspInfoField, int, bool> OnRspSettlementInfoConfirm;

        public event Action<UstpFtdcRspInvestorAccountField, UstpFtdcRspInfoField, int, bool> OnRspQryInvestorAccount;

        public event Action<UstpFtdcRspInvestorPositionField, UstpFtdcRspInfoField, int, bool> OnRspQryInvestorPosition;

        public event Action<UstpFtdcRspQryInvestorPositionDetailField, UstpFtdcRspInfoField, int, bool> OnRspQryInvestorPositionDetail;

        public event Action<UstpFtdcRspQryInvestorPositionCombDetailField, UstpFtdcRspInfoField, int, bool> OnRspQryInvestorPositionCombDetail;

        public event Action<UstpFtdcOrderField, UstpFtdcRspInfoField, int, bool> OnRspQryOrder;

        public event Action<UstpFtdcTradeField, UstpFtdcRspInfoField, int, bool> OnRspQryTrade;

        public event Action<UstpFtdcRspInstrumentField, UstpFtdcRspInfoField, int, bool> OnRspQryInstrument;

        public event Action<UstpFtdcInvestorMarginField, UstpFtdcRspInfoField, int, bool> OnRspQryInvestorMargin;

        public event Action<UstpFtdcInvestorFeeField, UstpFtdcRspInfoField, int, bool> OnRspQryInvestorFee;

        public event Action<UstpFtdcInputOrderField, UstpFtdcRspInfoField, int, bool> OnRspOrderInsert;

        public event Action<UstpFtdcOrderActionField, UstpFtdcRspInfoField, int, bool> OnRspOrderAction;

        public event Action<UstpFtdcOrderField> OnRtnOrder;

        public event Action<UstpFtdcTradeField> OnRtnTrade;

        public event Action<UstpFtdcUserPasswordUpdateField, UstpFtdcRspInfoField, int, bool> OnRspUserPasswordUpdate;

        public event Action<UstpFtdcTradingAccountPasswordUpdateRspField, UstpFtdcRspInfoField, int, bool> OnRspTradingAccountPasswordUpdate;

        public event Action<UstpFtdcTransferSerialFieldRspField, UstpFtdcRspInfoField, int, bool> OnRspQueryTransferSeriaOffset;

        public event Action<UstpFtdcQryContractBankRspField, UstpFtdcRspInfoField, int, bool> OnRspQueryContractBank;

        public event Action<UstpFtdcAccountregisterRspField, UstpFtdcRspInfoField, int, bool> OnRspQueryAccountRegister;

        public event Action<UstpFtdcAccountFieldRspField, UstpFtdcRspInfoField, int, bool> OnRspQueryBankAccountMoneyByFuture;

        public event Action<UstpFtdcAccountFieldRtnField> OnRtnQueryBankBalanceByFuture;

        public event Action<UstpFtdcTransferFieldReqField, UstpFtdcRspInfoField, int, bool> OnRspFromBankToFutureByFuture;

        public event Action<UstpFtdcTransferFieldReqField, UstpFtdcRspInfoField, int, bool> OnRspFromFutureToBankByFuture;

        public event Action<UstpFtdcTransferFieldReqField> OnRtnFromBankToFutureByFuture;

        public event Action<UstpFtdcTransferFieldReqField> OnRtnFromFutureToBankByFuture;

        public event Action<UstpFtdcTransferFieldReqField> OnRtnFromBankToFutureByBank;

        public event Action<UstpFtdcTransferFieldReqField> OnRtnFromFutureToBankByBank;

        public event Action<UstpFtdcCFMMCTradingAccountKeyRspField, UstpFtdcRspInfoField, int, bool> OnRspCFMMCTradingAccountKey;

        public event Action<UstpFtdcExecOrderField> OnRtnExecOrder;

        public event Action<UstpFtdcInputExecOrderActionField, UstpFtdcRspInfoField, int, bool> OnRspExecOrderAction;

        public event Action<UstpFtdcInputExecOrderField, UstpFtdcRspInfoField, int, bool> OnRspExecOrderInsert;

        public event Action<UstpFtdcExecOrderField, UstpFtdcRspInfoField, int, bool> OnRspQryExecOrder;

        public event Action<UstpFtdcOptionTradeCostField, UstpFtdcRspInfoField, int, bool> OnRspQryOptionTradeCost;

        public event Action<UstpFtdcReqForQuoteField, UstpFtdcRspInfoField, int, bool> OnRspForQuote;

        public event Action<UstpFtdcReqForQuoteField> OnRtnForQuote;

        internal string UserID { get; set; }

        /// <summary>
        /// The resume type is ignored in this stub, unlike the real API, which uses it to choose
        /// from which point the private flow is replayed after login.
        /// </summary>
        public void SubscribePrivateTopic(EnumResumeType resumeType)
        {
        }

        /// <summary>
        /// The resume type is ignored here as well; the real API uses it for the public flow the
        /// same way.
        /// </summary>
        public void SubscribePublicTopic(EnumResumeType resumeType)
        {
        }

        public void RegisterFront(string frontAddress) { _front = frontAddress; }

        public void RegisterQryFront(string frontAddress) { _qryFront = frontAddress; }

        /// <summary>Connects to the registered fronts: OnFrontConnected, then OnQryFrontConnected.</summary>
        public void Init()
        {
            if (string.IsNullOrWhiteSpace(_front))
                return;
            // No network connection is made: the front address only selects an in-memory counter.
            // So OnFrontConnected always follows, and nothing in this stub ever raises
            // OnFrontDisconnected or OnQryFrontDisconnected, which the real API raises on network
            // loss with a ReasonCode.
            _counter = FemasCounter.At(_front);
            Post(() => OnFrontConnected?.Invoke());
            if (!string.IsNullOrWhiteSpace(_qryFront))
                Post(() => OnQryFrontConnected?.Invoke());
        }

        /// <summary>The terminal information the API collects for the counter.</summary>
        public string GetSysInfo() { return "OS=Linux;COLLECTOR=stand-in"; }

        internal void Post(Action callback)
        {
            if (!_callbacks.IsAddingCompleted)
                _callbacks.Add(callback);
        }

        private int Request(Action<FemasCounter> handle)
        {
            var counter = _counter;
            // -1 here means Init has not found a counter yet. The real API also returns -1 when
            // its network connection fails, and -2 or -3 for flow control, which this stub never
            // returns.
            if (counter == null)
                return -1;
            Post(() => handle(counter));
            return 0;
        }

        internal static UstpFtdcRspInfoField Ok() { return new UstpFtdcRspInfoField { ErrorID = 0, ErrorMsg = "正确" }; }

        internal static UstpFtdcRspInfoField Error(int id, string msg) { return new UstpFtdcRspInfoField { ErrorID = id, ErrorMsg = msg }; }

        public int ReqDSUserCertification(UstpFtdcDSUserInfoField field, int requestID)
        {
            return Request(c =>
            {
                if (string.IsNullOrEmpty(field.AppID) || string.IsNullOrEmpty(field.AuthCode))
                    OnRspDSUserCertification?.Invoke(null, Error(63, "客户端认证失败"), requestID, true);
                else
                    OnRspDSUserCertification?.Invoke(new UstpFtdcDSUserCertRspDataField(), Ok(), requestID, true);
            });
        }

        /// <summary>Answers on both fronts: OnRspUserLogin, then OnRspQueryUserLogin.</summary>
        public int ReqUserLogin(UstpFtdcReqUserLoginField field, int requestID)
        {
            return Request(c =>
            {
                var login = c.Login(this, field, out var info);
                OnRspUserLogin?.Invoke(login, info, requestID, true);
                OnRspQueryUserLogin?.Invoke(login, info, requestID, true);
            });
        }

        public int ReqQryTradingCode(UstpFtdcQryTradingCodeField field, int requestID)
        {
            return Request(c => Rows(c.TradingCodes(this, field.InvestorID), OnRspQryTradingCode, requestID));
        }

        public int ReqQryInvestorAccount(UstpFtdcQryInvestorAccountField field, int requestID)
        {
            return Request(c => Rows(c.Account(this, field.InvestorID), OnRspQryInvestorAccount, requestID));
        }

        public int ReqQryOrder(UstpFtdcQryOrderField field, int requestID)
        {
            return Request(c => Rows(c.Orders(this, field.InvestorID), OnRspQryOrder, requestID));
        }

        public int ReqQryTrade(UstpFtdcQryTradeField field, int requestID)
        {
            return Request(c => Rows(c.Trades(this, field.InvestorID), OnRspQryTrade, requestID));
        }

        public int ReqQryInstrument(UstpFtdcQryInstrumentField field, int requestID)
        {
            return Request(c => Rows(c.Instruments(this, field.InstrumentID), OnRspQryInstrument, requestID));
        }

        public int ReqOrderInsert(UstpFtdcInputOrderField field, int requestID)
        {
            return Request(c => c.Insert(this, field, requestID));
        }

        public int ReqOrderAction(UstpFtdcOrderActionField field, int requestID)
        {
            return Request(c => c.Cancel(this, field, requestID));
        }

        public int ReqUserPasswordUpdate(UstpFtdcUserPasswordUpdateField field, int requestID)
        {
            return Request(c => OnRspUserPasswordUpdate?.Invoke(field, c.ChangePassword(this, field), requestID, true));
        }

        public int ReqSettlementInfoConfirm(UstpFtdcInputSettlementInfoConfirmField field, int requestID)
        {
            return Request(c => Rows(c.Confirm(this, field.InvestorID, true), OnRspSettlementInfoConfirm, requestID));
        }

        public int ReqQrySettlementInfoConfirm(UstpFtdcInputSettlementInfoConfirmField field, int requestID)
        {
            return Request(c => Rows(c.Confirm(this, field.InvestorID, false), OnRspQrySettlementInfoConfirm, requestID));
        }

        public int ReqQryInvestorPosition(UstpFtdcQryInvestorPositionField field, int requestID) { return Request(c => Rows(c.Positions(this, field.InvestorID), OnRspQryInvestorPosition, requestID)); }

        public int ReqQryInvestorPositionDetail(UstpFtdcReqQryInvestorPositionDetailField field, int requestID) { return Request(c => Rows(c.PositionDetails(this, field.InvestorID), OnRspQryInvestorPositionDetail, requestID)); }

        public int ReqQryInvestorMargin(UstpFtdcQryInvestorMarginField field, int requestID) { return Request(c => Rows(c.MarginRates(this, field.InvestorID, field.InstrumentID), OnRspQryInvestorMargin, requestID)); }

        public int ReqQryInvestorFee(UstpFtdcQryInvestorFeeField field, int requestID) { return Request(c => Rows(c.FeeRates(this, field.InvestorID, field.InstrumentID), OnRspQryInvestorFee, requestID)); }

        // Queries the in-memory counter holds nothing for: answered with no rows.
        public int ReqQryUserInvestor(UstpFtdcQryUserInvestorField field, int requestID) { return Request(c => Rows(c.Nothing<UstpFtdcRspUserInvestorField>(this), OnRspQryUserInvestor, requestID)); }

        public int ReqQuerySettlementInfo(UstpFtdcSettlementQryReqField field, int requestID) { return Request(c => Rows(c.Nothing<UstpFtdcSettlementRspField>(this), OnRspQuerySettlementInfo, requestID)); }

        public int ReqQryInvestorPositionCombDetail(UstpFtdcReqQryInvestorPositionCombDetailField field, int requestID) { return Request(c => Rows(c.Nothing<UstpFtdcRspQryInvestorPositionCombDetailField>(this), OnRspQryInvestorPositionCombDetail, requestID)); }

        public int ReqQueryTransferSeria(UstpFtdcTransferSerialFieldReqField field, int requestID) { return Request(c => Rows(c.Nothing<UstpFtdcTransferSerialFieldRspField>(this), OnRspQueryTransferSeriaOffset, requestID)); }

        public int ReqQueryContractBank(UstpFtdcQryContractBankReqField field, int requestID) { return Request(c => Rows(c.Nothing<UstpFtdcQryContractBankRspField>(this), OnRspQueryContractBank, requestID)); }

        public int ReqQueryAccountRegister(UstpFtdcAccountregisterReqField field, int requestID) { return Request(c => Rows(c.Nothing<UstpFtdcAccountregisterRspField>(this), OnRspQueryAccountRegister, requestID)); }

        public int ReqQryExecOrder(UstpFtdcQryExecOrderField field, int requestID) { return Request(c => Rows(c.Nothing<UstpFtdcExecOrderField>(this), OnRspQryExecOrder, requestID)); }

        // Services the in-memory counter does not offer (no bank, margin-monitor or option
        // exchange behind it): refused.
        public int ReqTradingAccountPasswordUpdate(UstpFtdcTradingAccountPasswordUpdateReqField field, int requestID) { return Request(c => OnRspTradingAccountPasswordUpdate?.Invoke(null, c.Refuse(this), requestID, true)); }

        public int ReqFromBankToFutureByFuture(UstpFtdcTransferFieldReqField field, int requestID) { return Request(c => OnRspFromBankToFutureByFuture?.Invoke(field, c.Refuse(this), requestID, true)); }

        public int ReqFromFutureToBankByFuture(UstpFtdcTransferFieldReqField field, int requestID) { return Request(c => OnRspFromFutureToBankByFuture?.Invoke(field, c.Refuse(this), requestID, true)); }

        public int ReqQueryBankAccountMoneyByFuture(UstpFtdcAccountFieldReqField field, int requestID) { return Request(c => OnRspQueryBankAccountMoneyByFuture?.Invoke(null, c.Refuse(this), requestID, true)); }

        public int ReqCFMMCTradingAccountKey(UstpFtdcCFMMCTradingAccountKeyReqField field, int requestID) { return Request(c => OnRspCFMMCTradingAccountKey?.Invoke(null, c.Refuse(this), requestID, true)); }

        public int ReqQryOptionTradeCost(UstpFtdcQryOptionTradeCostField field, int requestID) { return Request(c => OnRspQryOptionTradeCost?.Invoke(null, c.Refuse(this), requestID, true)); }

        public int ReqExecOrderInsert(UstpFtdcInputExecOrderField field, int requestID) { return Request(c => OnRspExecOrderInsert?.Invoke(field, c.Refuse(this), requestID, true)); }

        public int ReqExecOrderAction(UstpFtdcInputExecOrderActionField field, int requestID) { return Request(c => OnRspExecOrderAction?.Invoke(field, c.Refuse(this), requestID, true)); }

        public int ReqForQuote(UstpFtdcReqForQuoteField field, int requestID) { return Request(c => OnRspForQuote?.Invoke(field, c.Refuse(this), requestID, true)); }

        /// <summary>
        /// Raises one callback per row, the last with isLast; no rows gives one callback with no
        /// data; a refusal (null rows) gives one callback carrying the counter's error.
        /// </summary>
        private void Rows<T>(FemasCounter.Answer<T> answer, Action<T, UstpFtdcRspInfoField, int, bool> callback, int requestID) where T : class
        {
            if (callback == null)
                return;
            if (answer.Rows.Count == 0)
            {
                callback(null, answer.Info, requestID, true);
                return;
            }
            for (int i = 0; i < answer.Rows.Count; i++)
                callback(answer.Rows[i], answer.Info, requestID, i == answer.Rows.Count - 1);
        }

        internal void RaiseOrder(UstpFtdcOrderField order) { Post(() => OnRtnOrder?.Invoke(order)); }

        internal void RaiseTrade(UstpFtdcTradeField trade) { Post(() => OnRtnTrade?.Invoke(trade)); }

        internal void RaiseOrderInsert(UstpFtdcInputOrderField field, UstpFtdcRspInfoField info, int requestID) { OnRspOrderInsert?.Invoke(field, info, requestID, true); }

        internal void RaiseOrderAction(UstpFtdcOrderActionField field, UstpFtdcRspInfoField info, int requestID) { OnRspOrderAction?.Invoke(field, info, requestID, true); }

        public void Dispose()
        {
            _counter?.Leave(this);
            _counter = null;
            _callbacks.CompleteAdding();
        }
    }
}
