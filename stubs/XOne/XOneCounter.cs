// Part of the XOne stand-in (the XOne trading API wrapper, namespace XOneWrap): the XOne counter
// behind a front address, kept in memory. An account's first login opens it with that password
// and the starting deposit of its book (stubs/Shared/CounterBook.cs); a later login with another
// password is refused (error 3). It keeps the
// orders it is sent (OrderSysID numbered from 1): a market order fills at once at the
// instrument's last price, a limit order fills at that price once its limit reaches it, and
// otherwise rests until cancelled; a close beyond the position held is refused. It answers a
// cancel of a resting order and refuses any other, and answers the account, position, order,
// trade and instrument queries from what it holds: the account's book keeps its positions and
// funds from its fills (margin 10% of the open value, fees, close profit). The API has no market
// data, so the last prices stay where they are listed. Order and trade reports go to every
// trader logged in as the order's investor, in the order they happen.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace XOneWrap
{
    internal class XOneCounter
    {
        internal class Answer<T>
        {
            public List<T> Rows = new List<T>();
            public ThostFtdcRspInfoField Info = Ok();
        }

        private const double MarginRate = 0.1, FeeRate = 0.0001;
        private static readonly ConcurrentDictionary<string, XOneCounter> Counters = new ConcurrentDictionary<string, XOneCounter>();

        private static readonly ThostFtdcInstrumentField[] InstrumentList =
        {
            new ThostFtdcInstrumentField { InstrumentID = "rb2610", InstrumentName = "螺纹钢2610", ExchangeID = "SHFE", ProductClass = EnumProductClassType.Futures, VolumeMultiple = 10, PriceTick = 1, ExpireDate = "20261015", MaxLimitOrderVolume = 500, MinLimitOrderVolume = 1, LongMarginRatio = MarginRate, ShortMarginRatio = MarginRate },
            new ThostFtdcInstrumentField { InstrumentID = "IF2612", InstrumentName = "沪深300股指2612", ExchangeID = "CFFEX", ProductClass = EnumProductClassType.Futures, VolumeMultiple = 300, PriceTick = 0.2, ExpireDate = "20261218", MaxLimitOrderVolume = 20, MinLimitOrderVolume = 1, LongMarginRatio = MarginRate, ShortMarginRatio = MarginRate },
        };

        private static readonly Dictionary<string, double> LastPrices = new Dictionary<string, double> { ["rb2610"] = 3500, ["IF2612"] = 4000 };

        private readonly object _lock = new object();
        private readonly Dictionary<string, string> _passwords = new Dictionary<string, string>();
        private readonly Dictionary<XOneTrader, int> _sessions = new Dictionary<XOneTrader, int>();
        private readonly List<ThostFtdcOrderField> _orders = new List<ThostFtdcOrderField>();
        private readonly List<ThostFtdcTradeField> _trades = new List<ThostFtdcTradeField>();
        private readonly Dictionary<string, CounterBook> _books = new Dictionary<string, CounterBook>();
        private int _lastSession, _lastOrder, _lastTrade;

        public static XOneCounter At(string front) { return Counters.GetOrAdd(front ?? string.Empty, _ => new XOneCounter()); }

        internal static ThostFtdcRspInfoField Ok() { return new ThostFtdcRspInfoField { ErrorID = 0, ErrorMsg = "正确" }; }

        internal static ThostFtdcRspInfoField Error(int id, string msg) { return new ThostFtdcRspInfoField { ErrorID = id, ErrorMsg = msg }; }

        private static string Today => DateTime.Now.ToString("yyyyMMdd");

        private static string Now => DateTime.Now.ToString("HH:mm:ss");

        public ThostFtdcRspUserLoginField Login(XOneTrader trader, ThostFtdcReqUserLoginField field, out ThostFtdcRspInfoField info)
        {
            lock (_lock)
            {
                if (string.IsNullOrEmpty(field.UserID) || string.IsNullOrEmpty(field.Password)
                    || (_passwords.TryGetValue(field.UserID, out var known) && known != field.Password))
                {
                    info = Error(3, "不合法的登录");
                    return null;
                }
                _passwords[field.UserID] = field.Password;
                trader.UserID = field.UserID;
                _sessions[trader] = ++_lastSession;
                info = Ok();
                // MaxOrderRef is always "0", even after this user has sent orders, whereas a CTP
                // front returns the highest order ref the user has already used that trading day.
                return new ThostFtdcRspUserLoginField { TradingDay = Today, LoginTime = Now, FrontID = 1, SessionID = _lastSession, MaxOrderRef = "0" };
            }
        }

        public void Leave(XOneTrader trader)
        {
            lock (_lock)
                _sessions.Remove(trader);
        }

        private Answer<T> Rows<T>(XOneTrader trader, Func<IEnumerable<T>> rows)
        {
            lock (_lock)
            {
                var answer = new Answer<T>();
                if (!_sessions.ContainsKey(trader))
                    answer.Info = Error(1, "未登录");
                else
                    answer.Rows = rows().ToList();
                return answer;
            }
        }

        private IEnumerable<ThostFtdcTradeField> TradesOf(string investor) { return _trades.Where(t => t.InvestorID == investor); }

        private static int Multiple(string instrument) { return InstrumentList.First(i => i.InstrumentID == instrument).VolumeMultiple; }

        private static double Last(string instrument) { return LastPrices[instrument]; }

        public ThostFtdcRspInfoField Insert(XOneTrader trader, ThostFtdcInputOrderField field)
        {
            var reports = new List<Action>();
            ThostFtdcRspInfoField info;
            lock (_lock)
            {
                info = InsertLocked(trader, field, reports);
            }
            reports.ForEach(r => r());
            return info;
        }

        private ThostFtdcRspInfoField InsertLocked(XOneTrader trader, ThostFtdcInputOrderField field, List<Action> reports)
        {
            if (!_sessions.TryGetValue(trader, out var session))
                return Error(1, "未登录");
            if (!LastPrices.TryGetValue(field.InstrumentID ?? string.Empty, out var last))
                return Error(16, "找不到合约");
            // Only the volume's sign is checked: the listed MaxLimitOrderVolume,
            // MinLimitOrderVolume and PriceTick are never enforced, whereas a real exchange
            // refuses orders above its volume limit or priced off the tick.
            if (field.VolumeTotalOriginal <= 0)
                return Error(15, "报单字段有误");
            var book = CounterBook.Of(_books, trader.UserID);
            // Every flag other than open is checked against the whole held volume, so CloseToday
            // and CloseYesterday are treated alike, and volume already tied up in resting close
            // orders is not counted, unlike a real SHFE counter, which checks today's and earlier
            // positions separately and freezes closable volume.
            if (field.CombOffsetFlag != "0" && book.Held(field.InstrumentID, field.Direction != EnumDirectionType.Buy) < field.VolumeTotalOriginal)
                return Error(30, "平仓量超过持仓量");
            var order = new ThostFtdcOrderField
            {
                InvestorID = trader.UserID, InstrumentID = field.InstrumentID, ExchangeID = InstrumentList.First(i => i.InstrumentID == field.InstrumentID).ExchangeID,
                OrderRef = field.OrderRef, OrderSysID = (++_lastOrder).ToString(), FrontID = 1, SessionID = session, Direction = field.Direction,
                CombOffsetFlag = field.CombOffsetFlag, CombHedgeFlag = field.CombHedgeFlag, OrderPriceType = field.OrderPriceType,
                LimitPrice = field.LimitPrice, VolumeTotalOriginal = field.VolumeTotalOriginal, OrderStatus = EnumOrderStatusType.NoTradeQueueing,
                OrderSubmitStatus = EnumOrderSubmitStatusType.Accepted, InsertDate = Today, InsertTime = Now, StatusMsg = "未成交",
            };
            _orders.Add(order);
            Report(order, reports);
            // An order that reaches the price fills its whole volume in one trade at the listed
            // last price, so PartTradedQueueing never occurs here, whereas real fills come from
            // the exchange's matching and may arrive in parts.
            bool reached = field.OrderPriceType == EnumOrderPriceTypeType.AnyPrice
                || (field.Direction == EnumDirectionType.Buy ? field.LimitPrice >= last : field.LimitPrice <= last);
            // The last prices never change, so an order that does not reach its price here stays
            // NoTradeQueueing until it is cancelled, whereas a real resting order can fill later
            // as the market moves.
            if (reached)
            {
                var trade = new ThostFtdcTradeField
                {
                    InvestorID = order.InvestorID, TradeID = (++_lastTrade).ToString(), InstrumentID = order.InstrumentID, ExchangeID = order.ExchangeID,
                    OrderRef = order.OrderRef, OrderSysID = order.OrderSysID, Direction = order.Direction, OffsetFlag = order.CombOffsetFlag,
                    HedgeFlag = order.CombHedgeFlag, Price = last, Volume = order.VolumeTotalOriginal, TradeDate = Today, TradeTime = Now,
                };
                _trades.Add(trade);
                book.Fill(trade.InstrumentID, trade.ExchangeID, trade.TradeID, trade.Direction == EnumDirectionType.Buy, trade.OffsetFlag == "0", trade.Volume, last, Multiple(trade.InstrumentID), MarginRate, FeeRate);
                order.VolumeTraded = order.VolumeTotalOriginal;
                order.OrderStatus = EnumOrderStatusType.AllTraded;
                order.StatusMsg = "全部成交";
                Report(order, reports);
                foreach (var t in Traders(order.InvestorID))
                    reports.Add(() => t.RtnTrade(trade));
            }
            return Ok();
        }

        private IEnumerable<XOneTrader> Traders(string investor) { return _sessions.Keys.Where(t => t.UserID == investor).ToList(); }

        private void Report(ThostFtdcOrderField order, List<Action> reports)
        {
            var copy = order.Copy();
            foreach (var t in Traders(order.InvestorID))
                reports.Add(() => t.RtnOrder(copy));
        }

        public ThostFtdcRspInfoField Cancel(XOneTrader trader, ThostFtdcInputOrderActionField field)
        {
            var reports = new List<Action>();
            ThostFtdcRspInfoField info;
            lock (_lock)
            {
                var order = _orders.FirstOrDefault(o => o.InvestorID == trader.UserID && o.OrderSysID == field.OrderSysID && o.ExchangeID == field.ExchangeID);
                if (!_sessions.ContainsKey(trader))
                    info = Error(1, "未登录");
                else if (order == null)
                    info = Error(25, "撤单找不到相应报单");
                else if (order.OrderStatus != EnumOrderStatusType.NoTradeQueueing)
                    info = Error(26, "报单已全成交或已撤销，不能再撤");
                else
                {
                    order.OrderStatus = EnumOrderStatusType.Canceled;
                    order.StatusMsg = "已撤单";
                    Report(order, reports);
                    info = Ok();
                }
            }
            reports.ForEach(r => r());
            return info;
        }

        public Answer<ThostFtdcOrderField> Orders(XOneTrader trader) { return Rows(trader, () => _orders.Where(o => o.InvestorID == trader.UserID).Select(o => o.Copy())); }

        public Answer<ThostFtdcTradeField> Trades(XOneTrader trader) { return Rows(trader, () => TradesOf(trader.UserID).ToList()); }

        public Answer<ThostFtdcInstrumentField> Instruments(XOneTrader trader) { return Rows(trader, () => InstrumentList); }

        public Answer<ThostFtdcInvestorPositionField> Positions(XOneTrader trader)
        {
            return Rows(trader, () => CounterBook.Of(_books, trader.UserID).Holdings(Last).Select(h => new ThostFtdcInvestorPositionField
            {
                InstrumentID = h.Instrument, ExchangeID = h.Exchange, HedgeFlag = "1", PosiDirection = h.Long ? EnumPosiDirectionType.Long : EnumPosiDirectionType.Short,
                Position = h.Volume, TodayPosition = h.Today, OpenCost = h.Cost, PositionCost = h.Cost, UseMargin = h.Margin, PositionProfit = h.Profit,
            }));
        }

        public Answer<ThostFtdcTradingAccountField> Account(XOneTrader trader)
        {
            return Rows(trader, () =>
            {
                var book = CounterBook.Of(_books, trader.UserID);
                double frozen = _orders.Where(o => o.InvestorID == trader.UserID && o.OrderStatus == EnumOrderStatusType.NoTradeQueueing && o.CombOffsetFlag == "0")
                    .Sum(o => o.LimitPrice * o.VolumeTotalOriginal * Multiple(o.InstrumentID) * MarginRate);
                return new[]
                {
                    new ThostFtdcTradingAccountField
                    {
                        AccountID = trader.UserID, PreBalance = book.Deposit, CurrMargin = book.Margin, FrozenMargin = frozen, Commission = book.Fees,
                        CloseProfit = book.CloseProfit, PositionProfit = book.PositionProfit(Last), Balance = book.Balance(Last), Available = book.Available(Last, frozen),
                    },
                };
            });
        }
    }
}
