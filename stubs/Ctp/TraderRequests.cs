// Stand-in for the CTP managed trading API (Ctp.Core): what the front does with each request of
// Trader, done against the in-memory CtpBroker. Errors carry CTP's error IDs and texts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ctp.Core
{
    public partial class Trader
    {
        private const string NotLoggedIn = "CTP:还没有登录";

        private static string Now() => DateTime.Now.ToString("HH:mm:ss");

        private string Today() => DateTime.Now.ToString("yyyyMMdd");

        /// <summary>
        /// A request that needs a login: answers through OnRspError when there is none.
        /// </summary>
        private bool LoggedIn(int requestID)
        {
            if (Investor != null)
            {
                return true;
            }
            RaiseOnRspError(Error(1, NotLoggedIn), requestID, true);
            return false;
        }

        #region login

        private void DoRequestAuthenticate(AuthenticateRequestData data, int requestID)
        {
            bool ok = !string.IsNullOrEmpty(data.AppID) && !string.IsNullOrEmpty(data.AuthCode) && !string.IsNullOrEmpty(data.UserID);
            // Any non-empty AppID, AuthCode and UserID pass in this stub; a CTP front checks the
            // AppID and AuthCode against those the broker has registered for the client.
            Post(() => AuthenticateResponse?.Invoke(new AuthenticateResponseEventArgs
            {
                AuthResponseData = ok ? new AuthenticateResponseData() : null,
                ResponseInfo = ok ? Ok() : Error(63, "CTP:客户端认证失败"),
                RequestID = requestID,
            }));
        }

        private void DoRequestLogin(UserLoginRequestData data, int requestID)
        {
            Login(data.BrokerID, data.UserID, data.Password, requestID);
        }

        private void DoRequestLoginSM(UserLoginSMRequest data, int requestID)
        {
            if (string.IsNullOrEmpty(data.PIN))
            {
                Post(() => UserLoginResponse?.Invoke(new UserLoginResponseEventArgs { ResponseInfo = Error(4109, "CTP:PIN码错误"), RequestID = requestID }));
                return;
            }
            Login(data.BrokerID, data.UserID, data.Password, requestID);
        }

        /// <summary>
        /// A known investor of the broker with its password logs in; anything else is refused
        /// with error 3, as a CTP front does.
        /// </summary>
        private void Login(string brokerID, string userID, string password, int requestID)
        {
            if (userID == null || !broker.Investors.TryGetValue(userID, out var investor)
                || investor.BrokerID != brokerID || investor.Password != password)
            {
                Post(() => UserLoginResponse?.Invoke(new UserLoginResponseEventArgs { ResponseInfo = Error(3, "CTP:不合法的登录"), RequestID = requestID }));
                return;
            }
            Investor = investor;
            sessionID = broker.NewSession();
            int maxRef = investor.Orders.Where(o => o.FrontID == broker.FrontID).Select(o => int.TryParse(o.OrderRef, out var r) ? r : 0).DefaultIfEmpty(0).Max();
            var login = new UserLoginResponseData
            {
                FrontID = broker.FrontID,
                SessionID = sessionID,
                MaxOrderRef = maxRef.ToString(),
                LoginTime = Now(),
                TradingDay = broker.TradingDay,
            };
            Post(() => UserLoginResponse?.Invoke(new UserLoginResponseEventArgs { LoginResonseData = login, ResponseInfo = Ok(), RequestID = requestID }));
        }

        private void DoReqUserPasswordUpdate(UserPasswordUpdateRequestData data, int requestID)
        {
            if (!LoggedIn(requestID)) return;
            ChangePassword<UserPasswordUpdateResponseData>(ref Investor.Password, data.OldPassword, data.NewPassword, requestID, RaiseOnRspUserPasswordUpdate);
        }

        private void DoReqTradingAccountPasswordUpdate(TradingAccountPasswordUpdateRequestData data, int requestID)
        {
            if (!LoggedIn(requestID)) return;
            ChangePassword<TradingAccountPasswordUpdateResponseData>(ref Investor.AccountPassword, data.OldPassword, data.NewPassword, requestID, RaiseOnRspQryTradingAccountPasswordUpdate);
        }

        private void ChangePassword<T>(ref string password, string oldPassword, string newPassword, int requestID, Action<T, ResponseInformation, int, bool> raise) where T : new()
        {
            if (password != oldPassword)
            {
                raise(new T(), Error(131, "CTP:原口令不匹配"), requestID, true);
                return;
            }
            password = newPassword;
            raise(new T(), Ok(), requestID, true);
        }

        #endregion

        #region orders

        /// <summary>
        /// Checks the order, reports it queued, then fills it whole at the instrument's last price
        /// when the price reaches it (any market order does). FAK/FOK orders that do not fill are
        /// cancelled. Closing more than is held, or opening beyond the available funds, is refused,
        /// and so is an order that names another exchange than its instrument's.
        /// </summary>
        private void DoReqOrderInsert(OrderInsertRequestData data, int requestID)
        {
            if (!LoggedIn(requestID)) return;
            var ins = broker.Instrument(data.InstrumentID);
            string refusal = null;
            int refusalID = 0;
            bool open = data.CombOffsetFlag == (sbyte)'0';
            sbyte heldDirection = data.Direction == (sbyte)'0' ? (sbyte)'1' : (sbyte)'0';
            if (ins == null || !string.IsNullOrEmpty(data.ExchangeID) && data.ExchangeID != ins.ExchangeID)
            {
                refusalID = 16; refusal = "CTP:找不到合约";
            }
            else if (data.VolumeTotalOriginal <= 0)
            {
                refusalID = 15; refusal = "CTP:报单字段有误";
            }
            else if (!open && Investor.Details.Where(d => d.InstrumentID == data.InstrumentID && d.Direction == heldDirection).Sum(d => d.Volume)
                - broker.ClosingFrozen(Investor, data.InstrumentID, heldDirection == (sbyte)'0' ? (sbyte)'2' : (sbyte)'3') < data.VolumeTotalOriginal)
            {
                refusalID = 30; refusal = "CTP:平仓量超过持仓量";
            }
            else if (open && (data.OrderPriceType == (sbyte)'1' ? ins.LastPrice : data.LimitPrice) * data.VolumeTotalOriginal * ins.VolumeMultiple * ins.MarginRatio
                > broker.Account(Investor).Available)
            {
                refusalID = 31; refusal = "CTP:资金不足";
            }
            if (refusal != null)
            {
                var info = Error(refusalID, refusal);
                Post(() => OnRspOrderInsert?.Invoke(new OrderInsertResEventArgs { ResponseInfo = info, RequestID = requestID }));
                Post(() => OnErrRtnOrderInsert?.Invoke(new ErrRtnOrderInsertResEventArgs { OrderInsertResData = data, ResponseInfo = info }));
                return;
            }

            var order = new RtnOrderResponseData
            {
                BrokerID = data.BrokerID,
                InvestorID = Investor.InvestorID,
                InstrumentID = data.InstrumentID,
                ExchangeID = ins.ExchangeID,
                OrderRef = data.OrderRef,
                FrontID = broker.FrontID,
                SessionID = sessionID,
                RequestID = requestID,
                Direction = data.Direction,
                CombOffsetFlag = ((char)data.CombOffsetFlag).ToString(),
                CombHedgeFlag = ((char)data.CombHedgeFlag).ToString(),
                OrderPriceType = data.OrderPriceType,
                LimitPrice = data.LimitPrice,
                VolumeTotalOriginal = data.VolumeTotalOriginal,
                InsertDate = Today(),
                InsertTime = Now(),
                TradingDay = broker.TradingDay,
                OrderSysID = string.Empty,
                OrderStatus = (sbyte)'a',
                OrderSubmitStatus = (sbyte)'0',
                StatusMsg = "报单已提交",
            };
            Investor.Orders.Add(order);
            Report(order);

            order.OrderSysID = broker.NewOrderSysID();
            order.OrderStatus = (sbyte)'3';
            order.OrderSubmitStatus = (sbyte)'3';
            order.StatusMsg = "未成交";
            Report(order);

            bool market = data.OrderPriceType == (sbyte)'1';
            // Matching is tried only once, against the last price at insert time. The whole volume
            // then fills at that price, or none of it does. On an exchange, an order can fill in
            // parts and at the resting counter order's price.
            bool fills = market || (data.Direction == (sbyte)'0' ? data.LimitPrice >= ins.LastPrice : data.LimitPrice <= ins.LastPrice);
            if (fills)
            {
                Fill(order, ins);
            }
            else if (data.TimeCondition == (sbyte)'1')
            {
                order.OrderStatus = (sbyte)'5';
                order.StatusMsg = "已撤单";
                Report(order);
            }
        }

        private void Fill(RtnOrderResponseData order, CtpInstrument ins)
        {
            int volume = order.VolumeTotalOriginal;
            double price = ins.LastPrice;
            var trade = new RtnTradeResponseData
            {
                InvestorID = order.InvestorID,
                TradeID = broker.NewTradeID(),
                OrderSysID = order.OrderSysID,
                ExchangeID = order.ExchangeID,
                InstrumentID = order.InstrumentID,
                Direction = order.Direction,
                OffsetFlag = (sbyte)order.CombOffsetFlag[0],
                HedgeFlag = (sbyte)order.CombHedgeFlag[0],
                Price = price,
                Volume = volume,
                TradeTime = Now(),
                TradingDay = broker.TradingDay,
                TradeType = (sbyte)'0',
            };
            Investor.Trades.Add(trade);
            double amount = price * volume * ins.VolumeMultiple;
            if (order.CombOffsetFlag == "0")
            {
                Investor.Commission += Investor.Fees[trade.TradeID] = amount * ins.OpenRatioByMoney + volume * ins.OpenRatioByVolume;
                Investor.Details.Add(new InvestorPositionDetailResponseData
                {
                    InstrumentID = order.InstrumentID,
                    ExchangeID = order.ExchangeID,
                    InvestorID = order.InvestorID,
                    HedgeFlag = (sbyte)order.CombHedgeFlag[0],
                    Direction = order.Direction,
                    OpenDate = broker.TradingDay,
                    TradingDay = broker.TradingDay,
                    TradeID = trade.TradeID,
                    TradeType = (sbyte)'0',
                    Volume = volume,
                    OpenPrice = price,
                });
            }
            else
            {
                // In this stub every close is charged at the close-today rates and is set against
                // any held detail of the instrument, whatever its open date or hedge flag. A CTP
                // front charges positions opened before the trading day at the close rates and
                // keeps hedge flags apart.
                Investor.Commission += Investor.Fees[trade.TradeID] = amount * ins.CloseTodayRatioByMoney + volume * ins.CloseTodayRatioByVolume;
                Investor.CloseProfits[trade.TradeID] = 0;
                sbyte held = order.Direction == (sbyte)'0' ? (sbyte)'1' : (sbyte)'0';
                int left = volume;
                foreach (var d in Investor.Details.Where(d => d.InstrumentID == order.InstrumentID && d.Direction == held && d.Volume > 0))
                {
                    int take = Math.Min(left, d.Volume);
                    double profit = (price - d.OpenPrice) * take * ins.VolumeMultiple * (held == (sbyte)'0' ? 1 : -1);
                    Investor.CloseProfit += profit;
                    Investor.CloseProfits[trade.TradeID] += profit;
                    d.CloseProfitByDate += profit;
                    d.CloseProfitByTrade += profit;
                    d.Volume -= take;
                    d.CloseVolume += take;
                    left -= take;
                    if (left == 0) break;
                }
            }
            order.VolumeTraded += volume;
            order.OrderStatus = (sbyte)'0';
            order.StatusMsg = "全部成交";
            Report(order);
            var copy = trade;
            foreach (var t in broker.SessionsOf(Investor))
            {
                t.Post(() => t.OnRtnTrade?.Invoke(new RspOnRtnTradeEventArgs { RtnTradeResData = copy }));
            }
        }

        /// <summary>
        /// Sends a copy of the order as it stands now to every session of the investor.
        /// </summary>
        private void Report(RtnOrderResponseData order)
        {
            var copy = Copy(order);
            foreach (var t in broker.SessionsOf(Investor))
            {
                t.Post(() => t.OnRtnOrder?.Invoke(new RspOnRtnOrderEventArgs { RtnOrderResData = copy }));
            }
        }

        /// <summary>
        /// Finds the order by OrderSysID and exchange, or by FrontID, SessionID and OrderRef, and
        /// cancels it while it is queued. A successful cancel is answered by the order report only.
        /// </summary>
        private void DoReqOrderAction(OrderActionRequestData data, int requestID)
        {
            if (!LoggedIn(requestID)) return;
            RtnOrderResponseData order = !string.IsNullOrWhiteSpace(data.OrderSysID)
                ? Investor.Orders.FirstOrDefault(o => o.OrderSysID == data.OrderSysID.Trim() && o.ExchangeID == data.ExchangeID)
                : Investor.Orders.FirstOrDefault(o => o.FrontID == data.FrontID && o.SessionID == data.SessionID && o.OrderRef == data.OrderRef);
            if (order == null || !CtpBroker.IsQueued(order))
            {
                var info = order == null ? Error(25, "CTP:撤单找不到相应报单") : Error(26, "CTP:报单已全成交或已撤销，不能再撤");
                RaiseOnRspOrderAction(new OrderActionResponseData(), info, requestID, true);
                Post(() => OnErrRtnOrderAction?.Invoke(new OrderActionField { RequestID = requestID }, info));
                return;
            }
            order.OrderStatus = (sbyte)'5';
            order.OrderSubmitStatus = (sbyte)'3';
            order.StatusMsg = "已撤单";
            Report(order);
        }

        private void DoReqQryOrder(QryOrderRequestData data, int requestID)
        {
            if (!LoggedIn(requestID)) return;
            // The filter fields of the request are ignored here, so every order of the investor
            // comes back; a CTP front returns only the orders that match the InstrumentID,
            // ExchangeID or OrderSysID filled in.
            Rows(Investor.Orders.ToList(), requestID, (row, info, id, isLast) =>
                Post(() => OnRspQryOrder?.Invoke(new RspQryOrderEventArgs { QryOrderResData = row, ResponseInfo = info, RequestID = id, IsLast = isLast })));
        }

        private void DoReqQryTrade(TradeRequestData data, int requestID)
        {
            if (!LoggedIn(requestID)) return;
            // As with orders, the request's filter is ignored and all trades of the investor are
            // listed.
            var rows = Investor.Trades.Select(t => new TradeResponseData
            {
                TradeID = t.TradeID,
                OrderSysID = t.OrderSysID,
                ExchangeID = t.ExchangeID,
                InstrumentID = t.InstrumentID,
                Direction = t.Direction,
                OffsetFlag = t.OffsetFlag,
                HedgeFlag = t.HedgeFlag,
                Price = t.Price,
                Volume = t.Volume,
                TradeTime = t.TradeTime,
                TradingDay = t.TradingDay,
            }).ToList();
            Rows(rows, requestID, RaiseOnRspQryTrade);
        }

        #endregion

        #region queries

        private void DoReqQryTradingAccount(QryAccountRequestData data, int requestID)
        {
            if (!LoggedIn(requestID)) return;
            var account = broker.Account(Investor);
            Post(() => OnRspQryTradingAccount?.Invoke(new QryAccountResEventArgs { QryAccountResData = account, ResponseInfo = Ok(), RequestID = requestID }));
        }

        private void DoReqQryInvestorPosition(InvestorPositionRequestData data, int requestID)
        {
            if (!LoggedIn(requestID)) return;
            // The position query's InstrumentID filter is ignored in this stub, unlike a front,
            // which answers only for the instrument named.
            Rows(broker.Positions(Investor), requestID, RaiseOnRspQryInvestorPosition);
        }

        private void DoReqQryInvestorPositionDetail(InvestorPositionDetailRequestData data, int requestID)
        {
            if (!LoggedIn(requestID)) return;
            var rows = Investor.Details.Where(d => d.Volume > 0).Select(d =>
            {
                var copy = Copy(d);
                copy.Margin = broker.Margin(d);
                return copy;
            }).ToList();
            Rows(rows, requestID, RaiseOnRspQryInvestorPositionDetail);
        }

        private void DoReqQryInvestorPositionCombineDetail(InvestorPositionCombineDetailRequestData data, int requestID)
        {
            if (!LoggedIn(requestID)) return;
            Rows(broker.CombineDetails(Investor), requestID, RaiseOnRspQryInvestorPositionCombineDetail);
        }

        private void DoReqQryInstrument(InstrumentRequestData data, int requestID)
        {
            // No login is asked for in this stub, while a CTP front answers a query on a session
            // that is not logged in with an error. Every instrument also gets the same fixed order
            // volume limits and one margin ratio for both sides, where a front reports each
            // instrument's own values.
            var rows = broker.Instruments.Values
                .Where(i => string.IsNullOrEmpty(data.InstrumentID) || i.InstrumentID == data.InstrumentID)
                .Where(i => string.IsNullOrEmpty(data.ExchangeID) || i.ExchangeID == data.ExchangeID)
                .Select(i => new InstrumentResponseData
                {
                    InstrumentID = i.InstrumentID,
                    InstrumentName = i.InstrumentName,
                    ExchangeID = i.ExchangeID,
                    ProductClass = i.ProductClass,
                    VolumeMultiple = i.VolumeMultiple,
                    PriceTick = i.PriceTick,
                    LongMarginRatio = i.MarginRatio,
                    ShortMarginRatio = i.MarginRatio,
                    CreateDate = i.OpenDate,
                    OpenDate = i.OpenDate,
                    ExpireDate = i.ExpireDate,
                    StartDelivDate = i.StartDelivDate,
                    EndDelivDate = i.EndDelivDate,
                    MaxLimitOrderVolume = 500,
                    MinLimitOrderVolume = 1,
                }).ToList();
            Rows(rows, requestID, RaiseOnRspQryInstrument);
        }

        private IEnumerable<CtpInstrument> Asked(string instrumentID) =>
            broker.Instruments.Values.Where(i => string.IsNullOrEmpty(instrumentID) || i.InstrumentID == instrumentID);

        private void DoReqQryInstrumentMarginRate(InstrumentMarginRateRequestData data, int requestID)
        {
            if (!LoggedIn(requestID)) return;
            var rows = Asked(data.InstrumentID).Select(i => new InstrumentMarginRateResponseData
            {
                InstrumentID = i.InstrumentID,
                ExchangeID = i.ExchangeID,
                LongMarginRatioByMoney = i.MarginRatio,
                ShortMarginRatioByMoney = i.MarginRatio,
            }).ToList();
            Rows(rows, requestID, RaiseOnRspQryInstrumentMarginRate);
        }

        private void DoReqQryInstrumentCommissionRate(InstrumentCommissionRateRequestData data, int requestID)
        {
            if (!LoggedIn(requestID)) return;
            Rows(Rates<InstrumentCommissionRateResponseData>(Asked(data.InstrumentID)), requestID, RaiseOnRspQryInstrumentCommissionRate);
        }

        /// <summary>
        /// The commission rates of the instruments, as futures and option rate queries answer them.
        /// </summary>
        private static List<T> Rates<T>(IEnumerable<CtpInstrument> instruments) where T : InstrumentCommissionRateResponseData, new() =>
            instruments.Select(i => new T
            {
                InstrumentID = i.InstrumentID,
                ExchangeID = i.ExchangeID,
                OpenRatioByMoney = i.OpenRatioByMoney,
                OpenRatioByVolume = i.OpenRatioByVolume,
                CloseRatioByMoney = i.CloseRatioByMoney,
                CloseRatioByVolume = i.CloseRatioByVolume,
                CloseTodayRatioByMoney = i.CloseTodayRatioByMoney,
                CloseTodayRatioByVolume = i.CloseTodayRatioByVolume,
            }).ToList();

        private void DoReqQryInvestor(InvestorRequestData data, int requestID)
        {
            if (!LoggedIn(requestID)) return;
            // The open date is a fixed value in this stub; a CTP front reports the date the
            // investor's account was opened.
            RaiseOnRspQryInvestor(new InvestorResponseData { InvestorID = Investor.InvestorID, InvestorName = Investor.InvestorName, OpenDate = "20250101" }, Ok(), requestID, true);
        }

        private void DoReqQryBrokerTradingParams(QryBrokerTradingParamsField data, int requestID)
        {
            if (!LoggedIn(requestID)) return;
            // The margin algorithm is fixed here whatever the broker, where a front reports the
            // broker's own trading parameters.
            RaiseOnRspQryBrokerTrading(new BrokerTradingParamsField { Algorithm = (sbyte)'1' }, Ok(), requestID, true);
        }

        private void DoReqQryNotice(NoticeRequestData data, int requestID)
        {
            // Answers without a login and with fixed text, where a front sends the broker's posted
            // notices.
            RaiseOnRspQryNotice(new NoticeResponseData { Content = "期货有风险，入市需谨慎。" }, Ok(), requestID, true);
        }

        private void DoReqQryTradingNotice(TradingNoticeRequestData data, int requestID)
        {
            // Always empty in this stub; a front returns the trading notices the broker has sent
            // the investor.
            Rows(new List<TradingNoticeResponseData>(), requestID, RaiseOnRspQryTradingNotice);
        }

        #endregion

        #region settlement

        /// <summary>
        /// The statement of the trading day asked for (the broker's when none is), in the CTP layout
        /// (CtpStatement), sent in pieces as a front does; a day after the trading day has none.
        /// </summary>
        private void DoReqQryQrySettlementInfo(QrySettlementInfoRequestData data, int requestID)
        {
            if (!LoggedIn(requestID)) return;
            string day = string.IsNullOrEmpty(data.TradingDay) ? broker.TradingDay : data.TradingDay;
            string all = string.CompareOrdinal(day, broker.TradingDay) > 0 ? string.Empty : CtpStatement.Of(broker, Investor, day);
            var rows = new List<QrySettlementInfoResponseData>();
            for (int i = 0; i < all.Length; i += 500)
            {
                rows.Add(new QrySettlementInfoResponseData { Content = all.Substring(i, Math.Min(500, all.Length - i)) });
            }
            Rows(rows, requestID, RaiseOnRspQrySettlementInfo);
        }

        private void DoReqQryQrySettlementInfoConfirm(QrySettlementInfoConfirmRequestData data, int requestID)
        {
            if (!LoggedIn(requestID)) return;
            var row = Investor.ConfirmDate == broker.TradingDay
                ? new QrySettlementInfoConfirmResponseData { ConfirmTime = Investor.ConfirmTime, SettlementID = 1 }
                : null;
            RaiseOnRspQrySettlementInfoConfirm(row, Ok(), requestID, true);
        }

        private void DoReqSettlementInfoConfirm(SettlementInfoConfirmRequestData data, int requestID)
        {
            if (!LoggedIn(requestID)) return;
            Investor.ConfirmDate = broker.TradingDay;
            Investor.ConfirmTime = Now();
            RaiseOnRspSettlementInfoConfirm(new SettlementInfoConfirmResponseData(), Ok(), requestID, true);
        }

        #endregion

        #region bank and futures

        private void DoReqContractBank(ContractBankRequestData data, int requestID)
        {
            // Like the instrument query, this answers without a login check, which a CTP front
            // would make.
            Rows(broker.Banks.Select(b => new ContractBankResponseData { BankID = b.Key, BankName = b.Value }).ToList(), requestID, RaiseOnRspQryContractBank);
        }

        private void DoReqAccountregister(AccountregisterRequestData data, int requestID)
        {
            if (!LoggedIn(requestID)) return;
            var rows = new List<AccountregisterResponseData>();
            if (!string.IsNullOrEmpty(Investor.BankAccount) && (string.IsNullOrEmpty(data.BankID) || data.BankID == Investor.BankID))
            {
                rows.Add(new AccountregisterResponseData { BankID = Investor.BankID, BankAccount = Investor.BankAccount });
            }
            Rows(rows, requestID, RaiseOnRspQryAccountregister);
        }

        /// <summary>
        /// Checks the login, the account and the bank passwords; a refused transfer or bank query
        /// is answered on the request, a done one by its report only.
        /// </summary>
        private bool Refused<T>(BankFutureRequestData data, int requestID, Action<T, ResponseInformation, int, bool> raise) where T : new()
        {
            if (!LoggedIn(requestID)) return true;
            ResponseInformation refused = null;
            if (string.IsNullOrEmpty(Investor.BankAccount) || data.BankID != Investor.BankID)
                refused = Error(128, "CTP:未签约银行");
            else if (data.Password != Investor.AccountPassword)
                refused = Error(131, "CTP:资金密码错误");
            else if (data.BankPassWord != Investor.BankPassword)
                refused = Error(132, "CTP:银行密码错误");
            if (refused != null)
            {
                raise(new T(), refused, requestID, true);
            }
            return refused != null;
        }

        private void Transfer(string tradeCode, double amount, int requestID, int requestSession, Action<RtnBankFutureTransferResponseData> raise)
        {
            bool inward = tradeCode == "202001";
            var account = broker.Account(Investor);
            int errorID = 0;
            string errorMsg = "正确";
            if (amount <= 0)
            {
                errorID = 133; errorMsg = "CTP:转账金额错误";
            }
            else if (inward ? Investor.BankBalance < amount : account.WithdrawQuota < amount)
            {
                errorID = 134; errorMsg = inward ? "CTP:银行余额不足" : "CTP:可取资金不足";
            }
            else if (inward)
            {
                Investor.BankBalance -= amount; Investor.Deposit += amount;
            }
            else
            {
                Investor.BankBalance += amount; Investor.Withdraw += amount;
            }
            int serial = broker.NewSerial();
            Investor.Transfers.Add(new QryTransferSerialResponseData
            {
                PlateSerial = serial,
                TradeCode = tradeCode,
                BankID = Investor.BankID,
                BankAccount = Investor.BankAccount,
                TradeAmount = amount,
                TradeDate = Today(),
                TradeTime = Now(),
                ErrorID = errorID,
                ErrorMsg = errorMsg,
            });
            var rtn = new RtnBankFutureTransferResponseData { RequestID = requestID, SessionID = requestSession, ErrorID = errorID, ErrorMsg = errorMsg };
            Post(() => raise(rtn));
        }

        private void DoReqFromBankToFutureByFuture(FromBankToFutureByFutureRequestData data, int requestID)
        {
            if (Refused<FromBankToFutureByFutureResponseData>(data, requestID, RaiseOnRspQryFromBankToFutureByFuture)) return;
            Transfer("202001", data.TradeAmount, data.RequestID, data.SessionID, r => OnRtnFromBankToFutureByFuture?.Invoke(r));
        }

        private void DoReqFromFutureToBankByFuture(FromFutureToBankByFutureRequestData data, int requestID)
        {
            if (Refused<FromFutureToBankByFutureResponseData>(data, requestID, RaiseOnRspQryFromFutureToBankByFuture)) return;
            Transfer("202002", data.TradeAmount, data.RequestID, data.SessionID, r => OnRtnFromFutureToBankByFuture?.Invoke(r));
        }

        private void DoReqQueryBankAccountMoneyByFuture(QueryBankAccountMoneyByFutureRequestData data, int requestID)
        {
            if (Refused<QueryBankAccountMoneyByFutureResponseData>(data, requestID, RaiseOnRspQryQueryBankAccountMoneyByFuture)) return;
            var rtn = new RtnNotifyQueryAccountFieldResponseData { RequestID = data.RequestID, ErrorID = 0, ErrorMsg = "正确", BankFetchAmount = Investor.BankBalance };
            Post(() => OnRtnNotifyQueryAccountField?.Invoke(rtn));
        }

        private void DoReqQryTransferSerial(QryTransferSerialRequestData data, int requestID)
        {
            if (!LoggedIn(requestID)) return;
            Rows(Investor.Transfers.Where(t => string.IsNullOrEmpty(data.BankID) || t.BankID == data.BankID).ToList(), requestID, RaiseOnRspQryTransferSerial);
        }

        private void DoReqQueryCFMMCTradingAccountToken(QueryCFMMCTradingAccountTokenRequestData data, int requestID)
        {
            if (!LoggedIn(requestID)) return;
            RaiseOnRspQueryCFMMCTradingAccountToken(new RspQueryCFMMCTradingAccountTokenResponseData(), Ok(), requestID, true);
            var token = new RtnCFMMCTradingAccountTokenResponseData
            {
                BrokerID = Investor.BrokerID,
                AccountID = Investor.InvestorID,
                ParticipantID = Investor.BrokerID,
                KeyID = 1,
                Token = Guid.NewGuid().ToString("N"),
            };
            Post(() => OnRtnCFMMCTradingAccountToken?.Invoke(token));
        }

        #endregion

        #region options

        private void DoReqQryOptionInstrTradeCost(QryOptionInstrTradeCostReq data, int requestID)
        {
            if (!LoggedIn(requestID)) return;
            var rows = Asked(data.InstrumentID).Where(i => i.ProductClass == (sbyte)'2').Select(i =>
            {
                double price = data.InputPrice > 0 ? data.InputPrice : i.LastPrice;
                double royalty = price * i.VolumeMultiple;
                return new OptionInstrTradeCostRspData
                {
                    InstrumentID = i.InstrumentID,
                    ExchangeID = i.ExchangeID,
                    HedgeFlag = data.HedgeFlag,
                    Royalty = royalty,
                    FixedMargin = royalty * (1 + i.MarginRatio),
                    MiniMargin = royalty * i.MarginRatio,
                };
            }).ToList();
            Rows(rows, requestID, RaiseOnRspQryOptionInstrTradeCost);
        }

        private void DoReqQryOptionInstrCommRate(QryOptionInstrCommRateReq data, int requestID)
        {
            if (!LoggedIn(requestID)) return;
            var rows = Rates<OptionInstrCommRateRspData>(Asked(data.InstrumentID).Where(i => i.ProductClass == (sbyte)'2'));
            Rows(rows, requestID, RaiseOnRspQryOptionInstrCommRate);
        }

        /// <summary>
        /// An exercise (or abandon) of a held option is reported submitted, then accepted with its
        /// ExecOrderSysID; without a long position in the option it is refused with "仓位不足".
        /// </summary>
        private void DoReqExecOrderInsert(InputExecOrderReq data, int requestID)
        {
            if (!LoggedIn(requestID)) return;
            var ins = broker.Instrument(data.InstrumentID);
            if (ins == null || ins.ProductClass != (sbyte)'2')
            {
                var rsp = new InputExecOrderRspData { InstrumentID = data.InstrumentID, ExchangeID = data.ExchangeID, ExecOrderRef = data.ExecOrderRef, Volume = data.Volume, ActionType = data.ActionType, PosiDirection = data.PosiDirection, HedgeFlag = data.HedgeFlag };
                var info = Error(16, "CTP:找不到合约");
                RaiseOnRspExecOrderInsert(rsp, info, requestID, true);
                Post(() => OnErrRtnExecOrderInsert?.Invoke(rsp, info));
                return;
            }
            int held = Investor.Details.Where(d => d.InstrumentID == data.InstrumentID && d.Direction == (sbyte)'0').Sum(d => d.Volume);
            var exec = new ExecOrderData
            {
                InstrumentID = data.InstrumentID,
                ExchangeID = ins.ExchangeID,
                ExecOrderRef = data.ExecOrderRef,
                ExecOrderSysID = string.Empty,
                FrontID = broker.FrontID,
                SessionID = sessionID,
                RequestID = requestID,
                Volume = data.Volume,
                ActionType = data.ActionType,
                PosiDirection = data.PosiDirection,
                HedgeFlag = data.HedgeFlag,
                InsertDate = Today(),
                InsertTime = Now(),
                OrderSubmitStatus = (sbyte)'0',
                ExecResult = (sbyte)'a',
                StatusMsg = "执行宣告已提交",
            };
            Investor.ExecOrders.Add(exec);
            ReportExec(exec);
            if (held < data.Volume)
            {
                exec.OrderSubmitStatus = (sbyte)'4';
                exec.ExecResult = (sbyte)'1';
                exec.StatusMsg = "仓位不足";
            }
            else
            {
                exec.ExecOrderSysID = broker.NewOrderSysID();
                exec.OrderSubmitStatus = (sbyte)'3';
                exec.ExecResult = (sbyte)'n';
                exec.StatusMsg = "执行宣告已接受";
            }
            ReportExec(exec);
        }

        private void ReportExec(ExecOrderData exec)
        {
            var copy = Copy(exec);
            foreach (var t in broker.SessionsOf(Investor))
            {
                t.Post(() => t.OnRtnExecOrder?.Invoke(copy));
            }
        }

        private void DoReqExecOrderAction(InputExecOrderActionReq data, int requestID)
        {
            if (!LoggedIn(requestID)) return;
            var exec = Investor.ExecOrders.FirstOrDefault(e => e.ExecOrderSysID == data.ExecOrderSysID && e.ExecResult == (sbyte)'n');
            if (exec == null)
            {
                RaiseOnRspExecOrderAction(new InputExecOrderActionRspData(), Error(25, "CTP:撤单找不到相应报单"), requestID, true);
                return;
            }
            exec.ExecResult = (sbyte)'c';
            exec.StatusMsg = "执行宣告已撤销";
            ReportExec(exec);
        }

        private void DoReqQryExecOrder(QryExecOrderReq data, int requestID)
        {
            if (!LoggedIn(requestID)) return;
            Rows(Investor.ExecOrders.ToList(), requestID, RaiseOnRspQryExecOrder);
        }

        /// <summary>
        /// A quote request for a listed instrument is kept; a front answers only a refusal.
        /// </summary>
        private void DoReqForQuoteInsert(InputForQuoteField data, int requestID)
        {
            if (!LoggedIn(requestID)) return;
            var ins = broker.Instrument(data.InstrumentID);
            if (ins == null)
            {
                var info = Error(16, "CTP:找不到合约");
                RaiseOnRspForQuoteInsert(data, info, requestID, true);
                Post(() => OnErrRtnForQuoteInsert?.Invoke(data, info));
                return;
            }
            Investor.ForQuotes.Add(new ForQuoteField
            {
                InstrumentID = ins.InstrumentID,
                ExchangeID = ins.ExchangeID,
                InsertDate = Today(),
                InsertTime = Now(),
                ForQuoteStatus = (sbyte)'b',
                StatusMsg = "询价已接受",
            });
        }

        private void DoReqQryForQuote(QryForQuoteField data, int requestID)
        {
            if (!LoggedIn(requestID)) return;
            Rows(Investor.ForQuotes.ToList(), requestID, RaiseOnRspQryForQuote);
        }

        #endregion
    }
}
