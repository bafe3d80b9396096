// Part of the Femas stand-in: the Femas counter behind a front address, kept in memory. It
// accepts a login (an account's first login opens it with that password; a later one with
// another password is refused), keeps the orders it is sent (OrderSysID numbered from 1) and the
// trades they make, fills a market order (AnyPrice) or a limit order that reaches the
// instrument's last price at once at that last price and lets another limit order rest until
// cancelled; an unknown instrument or a close beyond the position held is refused. It answers a
// cancel of a resting order and refuses any other, and answers
// account, position, position-detail, margin-rate, fee-rate, order, trade, trading-code and
// instrument queries from what it holds: the account's book (stubs/Shared/CounterBook.cs) keeps
// its positions and funds from its fills (margin 10% of the open value, fees 0.01% of it, close
// profit). Order and trade reports go to every trader logged in as the order's investor, in the
// order they happen.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using StandIn;

namespace Femas
{
    internal class FemasCounter
    {
        internal class Answer<T>
        {
            public List<T> Rows = new List<T>();
            public UstpFtdcRspInfoField Info = FemasTrader.Ok();
        }

        /// <summary>
        /// Each front address string gets its own in-memory counter for the life of the process, so
        /// accounts, orders and passwords vanish when the process ends; a real Femas front is a
        /// remote server that keeps them.
        /// </summary>
        private static readonly ConcurrentDictionary<string, FemasCounter> Counters = new ConcurrentDictionary<string, FemasCounter>();
        private static readonly string[] Exchanges = { "SHFE", "DCE", "CZCE", "CFFEX", "INE", "GFEX" };
        private const double MarginRate = 0.1, FeeRate = 0.0001;

        /// <summary>
        /// Instrument, margin-rate and fee-rate queries answer only these two contracts, and the
        /// prices in LastPrices never change; a real Femas counter lists every contract it trades,
        /// and its prices follow the market.
        /// </summary>
        private static readonly UstpFtdcRspInstrumentField[] InstrumentList =
        {
            new UstpFtdcRspInstrumentField { InstrumentID = "IF2612", InstrumentName = "沪深300股指2612", ExchangeID = "CFFEX", ProductClass = EnumProductClassType.FUTURE, VolumeMultiple = 300, PriceTick = 0.2, MaxLimitOrderVolume = 20, MinLimitOrderVolume = 1, ExpireDate = "20261218" },
            new UstpFtdcRspInstrumentField { InstrumentID = "rb2612", InstrumentName = "螺纹钢2612", ExchangeID = "SHFE", ProductClass = EnumProductClassType.FUTURE, VolumeMultiple = 10, PriceTick = 1, MaxLimitOrderVolume = 500, MinLimitOrderVolume = 1, ExpireDate = "20261215" },
        };

        private static readonly Dictionary<string, double> LastPrices = new Dictionary<string, double> { ["IF2612"] = 4000, ["rb2612"] = 3500 };

        private readonly object _lock = new object();
        private readonly Dictionary<string, string> _passwords = new Dictionary<string, string>();
        private readonly Dictionary<FemasTrader, int> _sessions = new Dictionary<FemasTrader, int>();
        private readonly HashSet<string> _confirmed = new HashSet<string>();
        private readonly List<UstpFtdcOrderField> _orders = new List<UstpFtdcOrderField>();
        private readonly List<UstpFtdcTradeField> _trades = new List<UstpFtdcTradeField>();
        private readonly Dictionary<string, CounterBook> _books = new Dictionary<string, CounterBook>();
        private int _lastSession;
        private int _lastOrder;
        private int _lastTrade;

        public static FemasCounter At(string front) { return Counters.GetOrAdd(front, _ => new FemasCounter()); }

        private static string Today => DateTime.Now.ToString("yyyyMMdd");

        private static string Now => DateTime.Now.ToString("HH:mm:ss");

        public UstpFtdcRspUserLoginField Login(FemasTrader trader, UstpFtdcReqUserLoginField field, out UstpFtdcRspInfoField info)
        {
            lock (_lock)
            {
                if (string.IsNullOrEmpty(field.UserID) || string.IsNullOrEmpty(field.Password))
                {
                    info = FemasTrader.Error(3, "不合法的登录");
                    return null;
                }
                if (_passwords.TryGetValue(field.UserID, out var known) && known != field.Password)
                {
                    info = FemasTrader.Error(3, "用户名或密码错误");
                    return null;
                }
                _passwords[field.UserID] = field.Password;
                trader.UserID = field.UserID;
                _sessions[trader] = ++_lastSession;
                info = FemasTrader.Ok();
                return new UstpFtdcRspUserLoginField { FrontID = 1, SessionID = _lastSession, LoginTime = Now, TradingDay = Today, FemasLifeCycle = 1 };
            }
        }

        public void Leave(FemasTrader trader)
        {
            lock (_lock)
                _sessions.Remove(trader);
        }

        private UstpFtdcRspInfoField Check(FemasTrader trader, string investorID)
        {
            if (!_sessions.ContainsKey(trader))
                return FemasTrader.Error(1, "未登录");
            if (!string.IsNullOrEmpty(investorID) && investorID != trader.UserID)
                return FemasTrader.Error(2, "投资者与登录用户不符");
            return null;
        }

        private Answer<T> Rows<T>(FemasTrader trader, string investorID, Func<IEnumerable<T>> rows)
        {
            lock (_lock)
            {
                var answer = new Answer<T>();
                var error = Check(trader, investorID);
                if (error != null)
                    answer.Info = error;
                else
                    answer.Rows = rows().ToList();
                return answer;
            }
        }

        public Answer<T> Nothing<T>(FemasTrader trader) { return Rows(trader, null, () => new T[0]); }

        public UstpFtdcRspInfoField Refuse(FemasTrader trader)
        {
            lock (_lock)
                return Check(trader, null) ?? FemasTrader.Error(99, "柜台未开通该业务");
        }

        public Answer<UstpFtdcRspTradingCodeField> TradingCodes(FemasTrader trader, string investorID)
        {
            return Rows(trader, investorID, () => Exchanges.Select(e => new UstpFtdcRspTradingCodeField
            {
                ExchangeID = e, ClientID = trader.UserID, ClientHedgeFlag = EnumHedgeFlagType.SPECULATION,
            }));
        }

        public Answer<UstpFtdcRspInvestorAccountField> Account(FemasTrader trader, string investorID)
        {
            return Rows(trader, investorID, () =>
            {
                var frozen = Resting(trader.UserID).Where(o => o.OffsetFlag == EnumOffsetFlagType.OPEN)
                    .Sum(o => o.LimitPrice * o.Volume * Multiple(o.InstrumentID) * MarginRate);
                var book = CounterBook.Of(_books, trader.UserID);
                double available = book.Available(Last, frozen);
                return new[]
                {
                    new UstpFtdcRspInvestorAccountField
                    {
                        AccountID = trader.UserID, Currency = "CNY", PreBalance = book.Deposit, Balance = book.Balance(Last), FrozenMargin = frozen,
                        Margin = book.Margin, Fee = book.Fees, CloseProfit = book.CloseProfit, PositionProfit = book.PositionProfit(Last),
                        Available = available, WithdrawAllowed = Math.Max(0, available),
                    },
                };
            });
        }

        public Answer<UstpFtdcOrderField> Orders(FemasTrader trader, string investorID)
        {
            return Rows(trader, investorID, () => _orders.Where(o => o.Investor == trader.UserID).Select(Copy));
        }

        public Answer<UstpFtdcTradeField> Trades(FemasTrader trader, string investorID)
        {
            return Rows(trader, investorID, () => _trades.Where(t => t.Investor == trader.UserID).Select(Copy));
        }

        public Answer<UstpFtdcRspInstrumentField> Instruments(FemasTrader trader, string instrumentID)
        {
            return Rows(trader, null, () => Asked(instrumentID));
        }

        private static IEnumerable<UstpFtdcRspInstrumentField> Asked(string instrumentID) { return InstrumentList.Where(i => string.IsNullOrEmpty(instrumentID) || i.InstrumentID == instrumentID); }

        private static int Multiple(string instrumentID) { return InstrumentList.First(i => i.InstrumentID == instrumentID).VolumeMultiple; }

        private static double Last(string instrumentID) { return LastPrices[instrumentID]; }

        private IEnumerable<UstpFtdcOrderField> Resting(string investor) { return _orders.Where(o => o.Investor == investor && o.OrderStatus == EnumOrderStatusType.NOTRADEQUEUEING); }

        public Answer<UstpFtdcRspInvestorPositionField> Positions(FemasTrader trader, string investorID)
        {
            return Rows(trader, investorID, () => CounterBook.Of(_books, trader.UserID).Holdings(Last).Select(h => new UstpFtdcRspInvestorPositionField
            {
                InstrumentID = h.Instrument, ExchangeID = h.Exchange, HedgeFlag = EnumHedgeFlagType.SPECULATION,
                Direction = h.Long ? EnumDirectionType.BUY : EnumDirectionType.SELL, Position = h.Volume, TodayPositionRemain = h.Today,
                FrozenClosingPosition = Resting(trader.UserID).Where(o => o.InstrumentID == h.Instrument && o.OffsetFlag != EnumOffsetFlagType.OPEN
                    && (o.Direction == EnumDirectionType.SELL) == h.Long).Sum(o => o.Volume),
                PositionCostByDeal = h.Cost, PositionCostBySettl = h.Cost, PositionProfitBySettl = h.Profit, UsedMargin = h.Margin,
            }));
        }

        public Answer<UstpFtdcRspQryInvestorPositionDetailField> PositionDetails(FemasTrader trader, string investorID)
        {
            return Rows(trader, investorID, () => CounterBook.Of(_books, trader.UserID).Lots.Where(l => l.Volume > 0).Select(l => new UstpFtdcRspQryInvestorPositionDetailField
            {
                InstrumentID = l.Instrument, ExchangeID = l.Exchange, HedgeFlag = EnumHedgeFlagType.SPECULATION, TradeID = l.TradeID, OpenDate = l.OpenDate,
                Direction = l.Long ? EnumDirectionType.BUY : EnumDirectionType.SELL, DealPrice = l.Price, Position = l.Volume, ClosePosition = l.Closed,
                LegUsedMargin = l.Margin,
            }));
        }

        public Answer<UstpFtdcInvestorMarginField> MarginRates(FemasTrader trader, string investorID, string instrumentID)
        {
            return Rows(trader, investorID, () => Asked(instrumentID).Select(i => new UstpFtdcInvestorMarginField
            {
                InstrumentID = i.InstrumentID, ExchangeID = i.ExchangeID, LongMarginRate = MarginRate, ShortMarginRate = MarginRate,
            }));
        }

        public Answer<UstpFtdcInvestorFeeField> FeeRates(FemasTrader trader, string investorID, string instrumentID)
        {
            return Rows(trader, investorID, () => Asked(instrumentID).Select(i => new UstpFtdcInvestorFeeField
            {
                InstrumentID = i.InstrumentID, ExchangeID = i.ExchangeID, OpenFeeRate = FeeRate, OffsetFeeRate = FeeRate, OTFeeRate = FeeRate,
            }));
        }

        public Answer<UstpFtdcSettlementInfoConfirmField> Confirm(FemasTrader trader, string investorID, bool confirm)
        {
            return Rows(trader, investorID, () =>
            {
                if (confirm)
                    _confirmed.Add(trader.UserID);
                return _confirmed.Contains(trader.UserID)
                    ? new[] { new UstpFtdcSettlementInfoConfirmField { ConfirmDate = Today, ConfirmTime = Now } }
                    : new UstpFtdcSettlementInfoConfirmField[0];
            });
        }

        public UstpFtdcRspInfoField ChangePassword(FemasTrader trader, UstpFtdcUserPasswordUpdateField field)
        {
            lock (_lock)
            {
                var error = Check(trader, field.UserID);
                if (error != null)
                    return error;
                if (_passwords[trader.UserID] != field.OldPassword)
                    return FemasTrader.Error(3, "原密码错误");
                if (string.IsNullOrEmpty(field.NewPassword))
                    return FemasTrader.Error(3, "新密码不合法");
                _passwords[trader.UserID] = field.NewPassword;
                return FemasTrader.Ok();
            }
        }

        public void Insert(FemasTrader trader, UstpFtdcInputOrderField field, int requestID)
        {
            UstpFtdcRspInfoField error;
            var reports = new List<Action>();
            lock (_lock)
            {
                error = Check(trader, field.InvestorID);
                if (error == null && string.IsNullOrEmpty(field.InstrumentID))
                    error = FemasTrader.Error(16, "合约代码为空");
                if (error == null && field.Volume <= 0)
                    error = FemasTrader.Error(25, "报单数量不合法");
                if (error == null && !LastPrices.ContainsKey(field.InstrumentID))
                    error = FemasTrader.Error(16, "找不到合约");
                var book = CounterBook.Of(_books, trader.UserID);
                if (error == null && field.OffsetFlag != EnumOffsetFlagType.OPEN && book.Held(field.InstrumentID, field.Direction == EnumDirectionType.SELL) < field.Volume)
                    error = FemasTrader.Error(30, "平仓量超过持仓量");
                if (error == null)
                {
                    var order = new UstpFtdcOrderField
                    {
                        OrderSysID = (++_lastOrder).ToString(), ExchangeID = field.ExchangeID, InstrumentID = field.InstrumentID,
                        UserOrderLocalID = field.UserOrderLocalID, Direction = field.Direction, OffsetFlag = field.OffsetFlag,
                        HedgeFlag = field.HedgeFlag, OrderPriceType = field.OrderPriceType, TimeCondition = field.TimeCondition,
                        VolumeCondition = field.VolumeCondition, LimitPrice = field.LimitPrice, Volume = field.Volume, VolumeTraded = 0,
                        OrderStatus = EnumOrderStatusType.NOTRADEQUEUEING, FrontID = 1, SessionID = _sessions[trader],
                        TradingDay = Today, ActionDay = Today, InsertTime = Now,
                    };
                    order.Investor = trader.UserID;
                    _orders.Add(order);
                    reports.Add(Report(order));
                    // TimeCondition and VolumeCondition are ignored here. An IOC limit order that
                    // does not reach the last price rests as NOTRADEQUEUEING until it is
                    // cancelled, whereas an immediate-or-cancel order on a real counter has its
                    // unfilled volume cancelled at once.
                    if (field.OrderPriceType == EnumOrderPriceTypeType.AnyPrice
                        || (field.Direction == EnumDirectionType.BUY ? field.LimitPrice >= Last(field.InstrumentID) : field.LimitPrice <= Last(field.InstrumentID)))
                    {
                        // In this stub a fill is always the whole volume at the fixed last price,
                        // never partial. A real exchange match can fill part of an order, at
                        // prices set by the orders it meets.
                        order.VolumeTraded = order.Volume;
                        order.OrderStatus = EnumOrderStatusType.ALLTRADED;
                        var trade = new UstpFtdcTradeField
                        {
                            TradeID = (++_lastTrade).ToString(), OrderSysID = order.OrderSysID, ExchangeID = order.ExchangeID,
                            InstrumentID = order.InstrumentID, Direction = order.Direction, OffsetFlag = order.OffsetFlag,
                            HedgeFlag = order.HedgeFlag, TradePrice = Last(order.InstrumentID), TradeVolume = order.Volume,
                            TradingDay = Today, TradeTime = Now,
                        };
                        double fees = book.Fees;
                        trade.CloseProfit = book.Fill(trade.InstrumentID, trade.ExchangeID, trade.TradeID, trade.Direction == EnumDirectionType.BUY, trade.OffsetFlag == EnumOffsetFlagType.OPEN,
                            trade.TradeVolume, trade.TradePrice, Multiple(trade.InstrumentID), MarginRate, FeeRate);
                        trade.UsedFee = book.Fees - fees;
                        trade.Investor = trader.UserID;
                        _trades.Add(trade);
                        reports.Add(Report(order));
                        reports.Add(Report(trade));
                    }
                }
            }
            trader.RaiseOrderInsert(field, error ?? FemasTrader.Ok(), requestID);
            reports.ForEach(r => r());
        }

        public void Cancel(FemasTrader trader, UstpFtdcOrderActionField field, int requestID)
        {
            UstpFtdcRspInfoField error;
            Action report = null;
            lock (_lock)
            {
                error = Check(trader, field.InvestorID);
                var order = _orders.FirstOrDefault(o => o.Investor == trader.UserID && o.OrderSysID == field.OrderSysID && o.ExchangeID == field.ExchangeID);
                if (error == null && order == null)
                    error = FemasTrader.Error(26, "报单不存在");
                if (error == null && order.OrderStatus != EnumOrderStatusType.NOTRADEQUEUEING)
                    error = FemasTrader.Error(27, "报单已全部成交或已撤销，不能撤单");
                if (error == null)
                {
                    order.OrderStatus = EnumOrderStatusType.CANCELED;
                    report = Report(order);
                }
            }
            trader.RaiseOrderAction(field, error ?? FemasTrader.Ok(), requestID);
            report?.Invoke();
        }

        /// <summary>A report of the record as it is now, for every trader of its investor.</summary>
        private Action Report(UstpFtdcOrderField order)
        {
            var copy = Copy(order);
            var targets = _sessions.Keys.Where(t => t.UserID == order.Investor).ToList();
            return () => targets.ForEach(t => t.RaiseOrder(copy));
        }

        private Action Report(UstpFtdcTradeField trade)
        {
            var copy = Copy(trade);
            var targets = _sessions.Keys.Where(t => t.UserID == trade.Investor).ToList();
            return () => targets.ForEach(t => t.RaiseTrade(copy));
        }

        private static readonly MethodInfo Clone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        private static T Copy<T>(T record) { return (T)Clone.Invoke(record, null); }
    }
}
