// Shared part of the broker stand-ins in stubs/ (the UFX counter of stubs/Hundsun, stubs/Femas,
// stubs/Kingstar, stubs/XOne): each of their projects compiles this file in as a link, so none
// references another. One account's book at an in-memory counter, kept from the fills the counter
// makes: the starting deposit, the lots its opens made (instrument, side, price, volume left, the
// instrument's multiple and margin rate, open date), the fees (the fill's value times the fee rate)
// and the close profit. A close takes the volume from the oldest lots of the side it closes.
// Margin is held at each lot's open value times its rate; the balance is the deposit plus close
// and position profit (at the last prices the counter gives) less fees; what is available is the
// balance less the margin held and the margin frozen by resting opens.
using System;
using System.Collections.Generic;
using System.Linq;

namespace StandIn
{
    internal class CounterBook
    {
        internal class Lot
        {
            public string Instrument, Exchange, TradeID, OpenDate;
            public bool Long;
            public int Volume, Closed;
            public double Price, Multiple, MarginRate;

            public double Margin => Price * Volume * Multiple * MarginRate;
        }

        /// <summary>The lots held on one side of one instrument, added up.</summary>
        internal class Holding
        {
            public string Instrument, Exchange;
            public bool Long;
            public int Volume, Today;
            public double Cost, Margin, AveragePrice, Profit;
        }

        /// <summary>An account's deposit when its book opens.</summary>
        public const double StartingDeposit = 1000000;

        public double Deposit = StartingDeposit, Fees, CloseProfit;
        public readonly List<Lot> Lots = new List<Lot>();

        public static string Today => DateTime.Now.ToString("yyyyMMdd");

        /// <summary>The book of the account, opened the first time it is asked for.</summary>
        public static CounterBook Of(Dictionary<string, CounterBook> books, string account)
        {
            if (!books.TryGetValue(account ?? string.Empty, out var book))
                books[account ?? string.Empty] = book = new CounterBook();
            return book;
        }

        private IEnumerable<Lot> Open(string instrument, bool longSide) => Lots.Where(l => l.Instrument == instrument && l.Long == longSide && l.Volume > 0);

        /// <summary>The volume held on the side (long or short) of the instrument.</summary>
        public int Held(string instrument, bool longSide) => Open(instrument, longSide).Sum(l => l.Volume);

        /// <summary>
        /// Books a fill: an open adds a lot on the side it buys or sells, a close takes its volume
        /// from the other side's lots. Returns the fill's close profit.
        /// </summary>
        public double Fill(string instrument, string exchange, string tradeID, bool buy, bool open, int volume, double price, double multiple, double marginRate, double feeRate)
        {
            Fees += price * volume * multiple * feeRate;
            if (open)
            {
                Lots.Add(new Lot
                {
                    Instrument = instrument, Exchange = exchange, TradeID = tradeID, OpenDate = Today, Long = buy, Volume = volume,
                    Price = price, Multiple = multiple, MarginRate = marginRate,
                });
                return 0;
            }
            double profit = 0;
            int left = volume;
            foreach (var lot in Open(instrument, !buy).TakeWhile(_ => left > 0).ToList())
            {
                int take = Math.Min(left, lot.Volume);
                double made = (price - lot.Price) * take * lot.Multiple * (lot.Long ? 1 : -1);
                lot.Volume -= take;
                lot.Closed += take;
                profit += made;
                left -= take;
            }
            CloseProfit += profit;
            return profit;
        }

        public double Margin => Lots.Sum(l => l.Margin);

        public static double Profit(Lot lot, double last) => (last - lot.Price) * lot.Volume * lot.Multiple * (lot.Long ? 1 : -1);

        public double PositionProfit(Func<string, double> last) => Lots.Sum(l => Profit(l, last(l.Instrument)));

        public double Balance(Func<string, double> last) => Deposit + CloseProfit + PositionProfit(last) - Fees;

        public double Available(Func<string, double> last, double frozen) => Balance(last) - Margin - frozen;

        /// <summary>What is held, one holding per instrument and side with volume left.</summary>
        public List<Holding> Holdings(Func<string, double> last)
        {
            return Lots.Where(l => l.Volume > 0).GroupBy(l => new { l.Instrument, l.Long }).Select(g =>
            {
                double cost = g.Sum(l => l.Price * l.Volume * l.Multiple);
                int volume = g.Sum(l => l.Volume);
                return new Holding
                {
                    Instrument = g.Key.Instrument, Exchange = g.First().Exchange, Long = g.Key.Long, Volume = volume,
                    Today = g.Where(l => l.OpenDate == Today).Sum(l => l.Volume),
                    Cost = cost, Margin = g.Sum(l => l.Margin), AveragePrice = cost / (volume * g.First().Multiple),
                    Profit = g.Sum(l => Profit(l, last(l.Instrument))),
                };
            }).ToList();
        }
    }
}
