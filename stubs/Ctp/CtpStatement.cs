// Stand-in for the CTP managed trading API (Ctp.Core): the settlement statement a CTP front sends
// for a trading day, in its layout (title, "caption：value" pairs, "|"-separated tables): the
// investor's funds, the day's trades and the positions held then. The broker keeps the state of
// its own trading day only, so an earlier day's is worked back from it: the lots held at that day's
// end are today's opened by then with the later days' closes undone (a close takes the oldest lots
// first), and its balance is today's less the later days' deposits, realized profit, commission
// and change in the positions' float. The stand-in keeps no settlement prices: a day's lots are
// valued at the instrument's last trade up to that day (today: its last price). Realized profit
// counts from the open price, so the day's MTM P/L is the change in the float of all lots held
// (those closed that day too), and a day's balance b/f is the balance c/f of the day before. A
// trade a test adds to an earlier day without its lots changes no position.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Ctp.Core
{
    internal static class CtpStatement
    {
        private static readonly Dictionary<string, string> Exchanges = new Dictionary<string, string>
        {
            { "SHFE", "上期所" }, { "DCE", "大商所" }, { "CZCE", "郑商所" }, { "CFFEX", "中金所" }, { "INE", "能源中心" }, { "GFEX", "广期所" },
        };

        public static string Of(CtpBroker broker, CtpInvestor investor, string day)
        {
            var trades = investor.Trades.Where(t => t.TradingDay == day).ToList();
            string previous = DateTime.ParseExact(day, "yyyyMMdd", null).AddDays(-1).ToString("yyyyMMdd");
            var held = Held(investor, day);
            double Float(string on) => Held(investor, on).Sum(d => Profit(broker, d, Price(broker, investor, d, on)));
            double Settled(InvestorPositionDetailResponseData d) => d.OpenDate == day ? d.OpenPrice : Price(broker, investor, d, previous);
            double Mtm(InvestorPositionDetailResponseData d) => Profit(broker, d, Price(broker, investor, d, day)) - Profit(broker, d, Settled(d));
            double fee = trades.Sum(t => Value(investor.Fees, t.TradeID));
            double closeProfit = trades.Sum(t => Value(investor.CloseProfits, t.TradeID));
            double mtm = Float(day) - Float(previous);
            double margin = held.Sum(broker.Margin);
            var account = broker.Account(investor);
            double flow = day == broker.TradingDay ? account.Deposit - account.Withdraw : 0;
            double balance = account.Balance - (account.Deposit - account.Withdraw - flow) - (account.PositionProfit - Float(day))
                - investor.Trades.Where(t => string.CompareOrdinal(t.TradingDay, day) > 0).Sum(t => Value(investor.CloseProfits, t.TradeID) - Value(investor.Fees, t.TradeID));
            double before = balance - flow - closeProfit - mtm + fee;

            var text = new StringBuilder();
            text.AppendLine("                                            交易结算单(盯市) Settlement Statement(MTM)");
            text.AppendLine($"客户号 Client ID：  {investor.InvestorID}          客户名称 Client Name：{investor.InvestorName}");
            text.AppendLine($"日期 Date：{day}");
            text.AppendLine();
            text.AppendLine("                   资金状况  币种：人民币  Account Summary  Currency：CNY");
            text.AppendLine(new string('-', 100));
            text.AppendLine($"上日结存 Balance b/f：{before,30:F2}  基础保证金 Initial Margin：{0,23:F2}");
            text.AppendLine($"出 入 金 Deposit/Withdrawal：{flow,23:F2}  期末结存 Balance c/f：{balance,27:F2}");
            text.AppendLine($"平仓盈亏 Realized P/L：{closeProfit,29:F2}  质 押 金 Pledge Amount：{0,24:F2}");
            text.AppendLine($"持仓盯市盈亏 MTM P/L：{mtm,31:F2}  客户权益 Client Equity：{balance,24:F2}");
            text.AppendLine($"手 续 费 Commission：{fee,31:F2}  保证金占用 Margin Occupied：{margin,21:F2}");
            text.AppendLine($"可用资金 Fund Avail.：{balance - margin,30:F2}  风 险 度 Risk Degree：{(balance == 0 ? 0 : margin / balance * 100),25:F2}%");
            text.AppendLine();
            Table(text, "成交记录 Transaction Record",
                "|成交日期| 交易所 |       品种       |      合约      |买/卖|   投/保    |  成交价  | 手数 |   成交额   |       开平       |  手续费  |  平仓盈亏  |     权利金收支      |  成交序号  |",
                "|  Date  |Exchange|     Product      |   Instrument   | B/S |    S/H     |   Price  | Lots |  Turnover  |       O/C        |   Fee    |Realized P/L|Premium Received/Paid|  Trans.No. |",
                trades.Select(t =>
                {
                    var ins = broker.Instrument(t.InstrumentID);
                    return new object[]
                    {
                        day, Exchange(t.ExchangeID), Product(ins), t.InstrumentID, Side(t.Direction), Hedge(t.HedgeFlag), t.Price.ToString("F3"), t.Volume,
                        (t.Price * t.Volume * (ins?.VolumeMultiple ?? 1)).ToString("F2"), t.OffsetFlag == (sbyte)'0' ? "开" : "平",
                        Value(investor.Fees, t.TradeID).ToString("F2"), Value(investor.CloseProfits, t.TradeID).ToString("F2"), "0.00", t.TradeID,
                    };
                }),
                new object[] { $"共{trades.Count,4}条", "", "", "", "", "", "", trades.Sum(t => t.Volume), "", "", fee.ToString("F2"), closeProfit.ToString("F2"), "0.00", "" });
            Table(text, "持仓明细 Positions Detail",
                "| 交易所 |       品种       |      合约      |开仓日期|   投/保    |买/卖|持仓量 |    开仓价     |     昨结算     |     结算价     |  浮动盈亏  |  盯市盈亏 |  保证金   |       期权市值       |",
                "|Exchange|     Product      |   Instrument   |Open Date|    S/H     | B/S | Positon|  Pos. Open Price  |   Prev. Sttl   |Settlement Price| Accum. P/L |  MTM P/L  |  Margin   | Market Value(Options)|",
                held.Select(d =>
                {
                    double price = Price(broker, investor, d, day);
                    return new object[]
                    {
                        Exchange(d.ExchangeID), Product(broker.Instrument(d.InstrumentID)), d.InstrumentID, d.OpenDate, Hedge(d.HedgeFlag), Side(d.Direction), d.Volume, d.OpenPrice.ToString("F3"),
                        Settled(d).ToString("F3"), price.ToString("F3"), Profit(broker, d, price).ToString("F2"), Mtm(d).ToString("F2"), broker.Margin(d).ToString("F2"), "0.00",
                    };
                }),
                new object[] { $"共{held.Count,4}条", "", "", "", "", "", held.Sum(d => d.Volume), "", "", "", Float(day).ToString("F2"), held.Sum(Mtm).ToString("F2"), margin.ToString("F2"), "0.00" });
            return text.ToString();
        }

        /// <summary>A table: its title, the Chinese and English caption rows, the rows and the total row, each cell as wide as its English caption.</summary>
        private static void Table(StringBuilder text, string title, string captions, string english, IEnumerable<object[]> rows, object[] total)
        {
            int[] widths = english.Trim('|').Split('|').Select(c => c.Length).ToArray();
            string line = new string('-', english.Length);
            text.AppendLine();
            text.AppendLine("                                                   " + title);
            text.AppendLine(line);
            text.AppendLine(captions);
            text.AppendLine(english);
            text.AppendLine(line);
            foreach (var row in rows.Concat(new[] { total }))
            {
                if (row == total)
                {
                    text.AppendLine(line);
                }
                text.AppendLine("|" + string.Concat(row.Select((cell, i) => (cell is string s && !s.Any(char.IsDigit) ? s.PadRight(widths[i]) : cell.ToString().PadLeft(widths[i])) + "|")));
            }
            text.AppendLine(line);
        }

        /// <summary>
        /// The lots held at a day's end, each with its volume then: today's details opened by that day,
        /// with the closes of later days given back to the newest lots first.
        /// </summary>
        private static List<InvestorPositionDetailResponseData> Held(CtpInvestor investor, string day)
        {
            var held = new List<InvestorPositionDetailResponseData>();
            foreach (var lots in investor.Details.GroupBy(d => new { d.InstrumentID, d.Direction }))
            {
                int start = held.Count, undo = investor.Trades.Where(t => string.CompareOrdinal(t.TradingDay, day) > 0 && t.OffsetFlag != (sbyte)'0'
                    && t.InstrumentID == lots.Key.InstrumentID && t.Direction != lots.Key.Direction).Sum(t => t.Volume);
                foreach (var d in lots.Reverse())
                {
                    int back = Math.Min(d.CloseVolume, undo);
                    undo -= back;
                    if (d.Volume + back > 0 && string.CompareOrdinal(d.OpenDate, day) <= 0)
                        held.Insert(start, new InvestorPositionDetailResponseData { ExchangeID = d.ExchangeID, InstrumentID = d.InstrumentID, OpenDate = d.OpenDate, HedgeFlag = d.HedgeFlag, Direction = d.Direction, OpenPrice = d.OpenPrice, Volume = d.Volume + back });
                }
            }
            return held;
        }

        /// <summary>A lot's price at a day's end: today the instrument's last price, an earlier day the last trade in it up to then, else the lot's open price.</summary>
        private static double Price(CtpBroker broker, CtpInvestor investor, InvestorPositionDetailResponseData d, string day) =>
            (day == broker.TradingDay ? broker.Instrument(d.InstrumentID)?.LastPrice : investor.Trades.LastOrDefault(t => t.InstrumentID == d.InstrumentID && string.CompareOrdinal(t.TradingDay, day) <= 0)?.Price) ?? d.OpenPrice;

        /// <summary>A lot's float at a price, from its open price.</summary>
        private static double Profit(CtpBroker broker, InvestorPositionDetailResponseData d, double price) =>
            (price - d.OpenPrice) * d.Volume * (broker.Instrument(d.InstrumentID)?.VolumeMultiple ?? 0) * (d.Direction == (sbyte)'0' ? 1 : -1);

        private static double Value(Dictionary<string, double> byTrade, string tradeID) => byTrade.TryGetValue(tradeID, out double value) ? value : 0;

        private static string Exchange(string exchangeID) => exchangeID != null && Exchanges.TryGetValue(exchangeID, out string name) ? name : exchangeID;

        /// <summary>The product: the instrument's name without its month.</summary>
        private static string Product(CtpInstrument ins) => ins?.InstrumentName == null ? string.Empty : new string(ins.InstrumentName.TakeWhile(c => !char.IsDigit(c)).ToArray());

        private static string Side(sbyte direction) => direction == (sbyte)'0' ? "买" : "卖";

        private static string Hedge(sbyte hedgeFlag) => hedgeFlag == (sbyte)'3' ? "套保" : hedgeFlag == (sbyte)'2' ? "套利" : "投机";
    }
}
