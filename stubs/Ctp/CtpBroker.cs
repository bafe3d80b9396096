// Stand-in for the CTP managed trading API (Ctp.Core): the broker behind a trading front, kept in
// memory. A front address is served once CtpBroker.Serve(address) has been called for it; Trader
// connects only to served addresses. It holds the investors, the instruments and what is traded,
// and works out funds, positions and the legs of the combination positions held from it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Ctp.Core
{
    public class CtpBroker
    {
        private static readonly ConcurrentDictionary<string, CtpBroker> fronts = new ConcurrentDictionary<string, CtpBroker>();

        private int sessionSeq;
        private int orderSysSeq;
        private int tradeSeq;
        private int serialSeq;
        private readonly List<Trader> connected = new List<Trader>();

        public int FrontID { get; } = 1;

        /// <summary>
        /// The trading day is the local calendar date when this broker is created, and it never
        /// changes after that. A real CTP front reports the exchange's trading day instead, and
        /// trades in a night session count toward the next business day.
        /// </summary>
        public string TradingDay { get; } = DateTime.Now.ToString("yyyyMMdd");

        public Dictionary<string, CtpInvestor> Investors { get; } = new Dictionary<string, CtpInvestor>();

        public Dictionary<string, CtpInstrument> Instruments { get; } = new Dictionary<string, CtpInstrument>();

        public Dictionary<string, string> Banks { get; } = new Dictionary<string, string> { { "1", "工商银行" }, { "2", "农业银行" } };

        /// <summary>
        /// The broker serving the address, created with a few instruments the first time.
        /// </summary>
        public static CtpBroker Serve(string address)
        {
            return fronts.GetOrAdd(address, _ => new CtpBroker().WithDefaultInstruments());
        }

        public static CtpBroker Find(string address)
        {
            return address != null && fronts.TryGetValue(address, out var broker) ? broker : null;
        }

        public CtpInvestor AddInvestor(string brokerID, string investorID, string password, double balance)
        {
            lock (this)
            {
                var investor = new CtpInvestor
                {
                    BrokerID = brokerID,
                    InvestorID = investorID,
                    InvestorName = investorID,
                    Password = password,
                    AccountPassword = password,
                    PreBalance = balance,
                };
                Investors[investorID] = investor;
                return investor;
            }
        }

        private CtpBroker WithDefaultInstruments()
        {
            Add(new CtpInstrument { InstrumentID = "rb2610", InstrumentName = "螺纹钢2610", ExchangeID = "SHFE", VolumeMultiple = 10, LastPrice = 3500 });
            Add(new CtpInstrument { InstrumentID = "m2609", InstrumentName = "豆粕2609", ExchangeID = "DCE", VolumeMultiple = 10, LastPrice = 3000 });
            Add(new CtpInstrument { InstrumentID = "IF2612", InstrumentName = "沪深300指数2612", ExchangeID = "CFFEX", VolumeMultiple = 300, PriceTick = 0.2, LastPrice = 4000, MarginRatio = 0.12 });
            Add(new CtpInstrument { InstrumentID = "m2609-C-3000", InstrumentName = "豆粕2609购3000", ExchangeID = "DCE", ProductClass = (sbyte)'2', VolumeMultiple = 10, PriceTick = 0.5, LastPrice = 80 });
            return this;
        }

        private void Add(CtpInstrument instrument)
        {
            Instruments[instrument.InstrumentID] = instrument;
        }

        internal int NewSession() => ++sessionSeq;

        internal string NewOrderSysID() => (++orderSysSeq).ToString();

        internal string NewTradeID() => (++tradeSeq).ToString();

        internal int NewSerial() => ++serialSeq;

        internal void Join(Trader trader)
        {
            if (!connected.Contains(trader))
            {
                connected.Add(trader);
            }
        }

        internal void Leave(Trader trader)
        {
            lock (this)
            {
                connected.Remove(trader);
            }
        }

        /// <summary>
        /// Traders logged in as the investor; order and trade reports go to each of them.
        /// </summary>
        internal IEnumerable<Trader> SessionsOf(CtpInvestor investor) => connected.Where(t => t.Investor == investor).ToList();

        internal CtpInstrument Instrument(string id) => id != null && Instruments.TryGetValue(id, out var i) ? i : null;

        internal double Margin(InvestorPositionDetailResponseData d)
        {
            var ins = Instrument(d.InstrumentID);
            return ins == null ? 0 : d.OpenPrice * d.Volume * ins.VolumeMultiple * ins.MarginRatio;
        }

        internal double PositionProfit(InvestorPositionDetailResponseData d)
        {
            var ins = Instrument(d.InstrumentID);
            if (ins == null) return 0;
            return (ins.LastPrice - d.OpenPrice) * d.Volume * ins.VolumeMultiple * (d.Direction == (sbyte)'0' ? 1 : -1);
        }

        /// <summary>
        /// Volume of queued orders that close the given side (a sell closes a long).
        /// </summary>
        internal int ClosingFrozen(CtpInvestor investor, string instrumentID, sbyte posiDirection)
        {
            sbyte closingDirection = posiDirection == (sbyte)'2' ? (sbyte)'1' : (sbyte)'0';
            return investor.Orders.Where(o => o.InstrumentID == instrumentID && o.Direction == closingDirection
                && o.CombOffsetFlag != "0" && IsQueued(o)).Sum(o => o.VolumeTotalOriginal);
        }

        internal static bool IsQueued(RtnOrderResponseData o) => o.OrderStatus == (sbyte)'3' || o.OrderStatus == (sbyte)'1';

        internal QryAccountResponseData Account(CtpInvestor investor)
        {
            double margin = investor.Details.Sum(Margin);
            double frozen = investor.Orders.Where(o => IsQueued(o) && o.CombOffsetFlag == "0").Sum(o =>
            {
                var ins = Instrument(o.InstrumentID);
                return ins == null ? 0 : o.LimitPrice * o.VolumeTotalOriginal * ins.VolumeMultiple * ins.MarginRatio;
            });
            double profit = investor.Details.Sum(PositionProfit);
            double balance = investor.PreBalance + investor.Deposit - investor.Withdraw + investor.CloseProfit + profit - investor.Commission;
            double available = balance - margin - frozen;
            return new QryAccountResponseData
            {
                AccountID = investor.InvestorID,
                CurrencyID = "CNY",
                PreBalance = investor.PreBalance,
                Deposit = investor.Deposit,
                Withdraw = investor.Withdraw,
                CloseProfit = investor.CloseProfit,
                PositionProfit = profit,
                Commission = investor.Commission,
                CurrMargin = margin,
                FrozenMargin = frozen,
                Balance = balance,
                Available = available,
                WithdrawQuota = Math.Max(0, available),
            };
        }

        /// <summary>
        /// The legs of the combination positions held: a detail on a combination instrument (one
        /// such as "SP m2609&amp;m2701" that the broker lists) gives a row per leg, the first leg on
        /// the detail's side and the others on the opposite one, each with the detail's volume; the
        /// first leg carries the margin.
        /// </summary>
        internal List<InvestorPositionCombineDetailResponseData> CombineDetails(CtpInvestor investor)
        {
            var rows = new List<InvestorPositionCombineDetailResponseData>();
            foreach (var d in investor.Details.Where(d => d.Volume > 0 && d.InstrumentID.Contains(" ") && d.InstrumentID.Contains("&")))
            {
                var legs = d.InstrumentID.Substring(d.InstrumentID.IndexOf(' ') + 1).Split('&');
                for (int leg = 0; leg < legs.Length; leg++)
                {
                    rows.Add(new InvestorPositionCombineDetailResponseData
                    {
                        CombInstrumentID = d.InstrumentID,
                        InstrumentID = legs[leg],
                        LegID = leg.ToString(),
                        ExchangeID = d.ExchangeID,
                        HedgeFlag = d.HedgeFlag,
                        Direction = leg == 0 ? d.Direction : (d.Direction == (sbyte)'0' ? (sbyte)'1' : (sbyte)'0'),
                        TotalAmt = d.Volume,
                        Margin = leg == 0 ? Margin(d) : 0,
                        OpenDate = d.OpenDate,
                        TradingDay = TradingDay,
                        TradeID = d.TradeID,
                    });
                }
            }
            return rows;
        }

        internal List<InvestorPositionResponseData> Positions(CtpInvestor investor)
        {
            var rows = new List<InvestorPositionResponseData>();
            foreach (var g in investor.Details.Where(d => d.Volume > 0).GroupBy(d => new { d.InstrumentID, d.Direction, d.HedgeFlag }))
            {
                var ins = Instrument(g.Key.InstrumentID);
                int mult = ins?.VolumeMultiple ?? 1;
                sbyte posi = g.Key.Direction == (sbyte)'0' ? (sbyte)'2' : (sbyte)'3';
                int frozen = ClosingFrozen(investor, g.Key.InstrumentID, posi);
                rows.Add(new InvestorPositionResponseData
                {
                    InstrumentID = g.Key.InstrumentID,
                    ExchangeID = ins?.ExchangeID,
                    HedgeFlag = g.Key.HedgeFlag,
                    PosiDirection = posi,
                    Position = g.Sum(d => d.Volume),
                    TodayPosition = g.Where(d => d.OpenDate == TradingDay).Sum(d => d.Volume),
                    OpenCost = g.Sum(d => d.OpenPrice * d.Volume * mult),
                    PositionCost = g.Sum(d => d.OpenPrice * d.Volume * mult),
                    UseMargin = g.Sum(Margin),
                    PositionProfit = g.Sum(PositionProfit),
                    LongFrozen = posi == (sbyte)'3' ? frozen : 0,
                    ShortFrozen = posi == (sbyte)'2' ? frozen : 0,
                });
            }
            return rows;
        }
    }
}
