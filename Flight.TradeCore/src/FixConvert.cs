/*
 * Translates between Flight.Base enums and external string and integer codes: exchange IDs,
 * offsets, sides, order types, position sides, order statuses, exchange trading states, hedge
 * flags and order commands. It also builds composite order IDs, parses dotted dates and copies
 * position-detail lists. It turns comma-separated leg pairs into spread symbols, with a prefix
 * chosen per exchange. These codes differ from ConvertHelper's: Open is "1" here but "0" there, so
 * a value must go through the helper that matches its source. FixPositionInfoDetail is the record
 * that Clone copies.
 */
namespace Flight.TradeCore
{
    using Flight.Base;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text.RegularExpressions;

    public static class FixConvert
    {
        public static string BuildOrderID(string orderSysID, string tradeCode, Exchange_F exchange)
        {
            string orderID = "";
            // Joins the system order ID, trade code and exchange name with hyphens, so "12345",
            // "T01" and CZCE give "12345-T01-CZCE". A blank system ID gives an empty string rather
            // than a partial key.
            if (!string.IsNullOrWhiteSpace(orderSysID))
            {
                orderID = orderSysID + "-" + tradeCode + "-" + exchange.ToString();
            }
            return orderID;
        }

        public static Exchange_F GetExchange(string exchangeID)
        {
            Exchange_F none = Exchange_F.NONE;
            if (string.IsNullOrWhiteSpace(exchangeID))
            {
                return none;
            }
            // The two-letter codes map one-to-one onto six exchanges, and ToExchange below is
            // their inverse. Blank or unknown codes give NONE, which ToExchange writes as "NONE".
            switch (exchangeID)
            {
                case "ZJ":
                    return Exchange_F.CFFEX;

                case "ZZ":
                    return Exchange_F.CZCE;

                case "SQ":
                    return Exchange_F.SHFE;

                case "DL":
                    return Exchange_F.DCE;

                case "SN":
                    return Exchange_F.INE;

                case "GZ":
                    return Exchange_F.GFEX;
            }
            return none;
        }

        public static string ToExchange(Exchange_F ex)
        {
            string str = "NONE";
            switch (ex)
            {
                case Exchange_F.CFFEX:
                    return "ZJ";

                case Exchange_F.CZCE:
                    return "ZZ";

                case Exchange_F.DCE:
                    return "DL";

                case Exchange_F.INE:
                    return "SN";

                case Exchange_F.SHFE:
                    return "SQ";

                case Exchange_F.GFEX:
                    return "GZ";
            }
            return str;
        }

        public static Flight.Base.Offset GetOffset(string flag, Exchange_F exchange)
        {
            Flight.Base.Offset none = Flight.Base.Offset.None;
            // Code "2" depends on the exchange: it is CloseYesterday for SHFE and INE and plain
            // Close elsewhere. Both "12" and "14" read as ForceClose; any other code, "3"
            // included, gives None.
            switch (flag)
            {
                case "1":
                    return Flight.Base.Offset.Open;

                case "2":
                    if ((exchange == Exchange_F.SHFE) || (exchange == Exchange_F.INE))
                    {
                        return Flight.Base.Offset.CloseYesterday;
                    }
                    return Flight.Base.Offset.Close;

                case "4":
                    return Flight.Base.Offset.CloseToday;

                case "12":
                case "14":
                    return Flight.Base.Offset.ForceClose;
            }
            return none;
        }

        public static string ToOffset(Flight.Base.Offset offset)
        {
            string str = string.Empty;
            // This is not an exact inverse of GetOffset. Close and CloseYesterday both write "2",
            // which reads back according to the exchange, and ForceClose writes "12".
            // LocalForceClose, ForceClose_LocalClose and None give an empty string.
            switch (offset)
            {
                case Flight.Base.Offset.Open:
                    return "1";

                case Flight.Base.Offset.Close:
                case Flight.Base.Offset.CloseYesterday:
                    return "2";

                case Flight.Base.Offset.CloseToday:
                    return "4";

                case Flight.Base.Offset.ForceClose:
                    return "12";
            }
            return str;
        }

        public static Flight.Base.OrderSide GetOrderSide(string type)
        {
            // "1" is Buy and "2" is Sell, as the order request writes field 683. Any other value
            // also becomes Sell.
            Flight.Base.OrderSide sell = Flight.Base.OrderSide.Sell;
            if (type == "1")
            {
                return Flight.Base.OrderSide.Buy;
            }
            return sell;
        }

        public static Flight.Base.OrderType GetOrderType(string arg)
        {
            // Only "2" yields MKT; "1", null and every other code stay LMT.
            Flight.Base.OrderType limit = Flight.Base.OrderType.LMT;
            if (arg != "1")
            {
                if (arg == "2")
                {
                    limit = Flight.Base.OrderType.MKT;
                }
            }
            else
            {
                limit = Flight.Base.OrderType.LMT;
            }
            return limit;
        }

        public static Flight.Base.PosSide GetPosSide(string arg)
        {
            // Code "1" and every unknown value both give Flat, so Short comes only from "2".
            Flight.Base.PosSide flat = Flight.Base.PosSide.Flat;
            switch (arg)
            {
                case "1":
                    return Flight.Base.PosSide.Flat;

                case "2":
                    return Flight.Base.PosSide.Short;
            }
            return flat;
        }

        public static DateTime ConvertDateTime(string date, string time)
        {
            if (string.IsNullOrWhiteSpace(date))
            {
                // A blank date is replaced by today's local date in the same dotted layout, so a
                // bare time is read as today.
                date = DateTime.Now.ToString("yyyy.MM.dd");
            }
            DateTime time2 = new DateTime();
            // This expects "yyyy.MM.dd" directly followed by "HH:mm:ss", as in "2024.01.05" plus
            // "09:30:00". Text that does not match returns default(DateTime).
            DateTime.TryParseExact(date + time, "yyyy.MM.ddHH:mm:ss", CultureInfo.CurrentCulture, DateTimeStyles.None, out time2);
            return time2;
        }

        public static Flight.Base.OrderStatus ConvertOrderStatus(string arg, string jysErrNo, string cancelFlag)
        {
            Flight.Base.OrderStatus init = Flight.Base.OrderStatus.PartialDealed;
            // A cancel flag of "W" is checked first and overrides any error number. Status "1" or
            // "2" then reads as AllCancelled, and any other status as PartialDealed.
            if (cancelFlag == "W")
            {
                switch (arg)
                {
                    case "1":
                        return Flight.Base.OrderStatus.AllCancelled;

                    case "2":
                        return Flight.Base.OrderStatus.AllCancelled;
                }
                return init;
            }
            // Without that flag, any non-blank exchange error number marks the order Rejected,
            // whatever its status code.
            if (!string.IsNullOrWhiteSpace(jysErrNo))
            {
                return Flight.Base.OrderStatus.Rejected;
            }
            // "0" and "9" both give New, and "7" and "8" both give AllCancelled. "4" and unknown
            // codes fall back to PartialDealed.
            switch (arg)
            {
                case "0":
                    return Flight.Base.OrderStatus.New;

                case "1":
                    return Flight.Base.OrderStatus.PartialDealed;

                case "2":
                    return Flight.Base.OrderStatus.AllDealed;

                case "3":
                    return Flight.Base.OrderStatus.Rejected;

                case "5":
                    return Flight.Base.OrderStatus.PendingCancel;

                case "6":
                    return Flight.Base.OrderStatus.Inserted;

                case "7":
                    return Flight.Base.OrderStatus.AllCancelled;

                case "8":
                    return Flight.Base.OrderStatus.AllCancelled;

                case "9":
                    return Flight.Base.OrderStatus.New;
            }
            return init;
        }

        /// <summary>
        /// 获取交易所状态
        /// </summary>
        public static TradeStatus GetTradeStatus(int num)
        {
            var tradeStatus = TradeStatus.None;
            // Codes 0 to 5 map to distinct phases, 6 and 7 both give Closed, and anything else
            // gives None.
            switch (num)
            {
                case 0:
                    tradeStatus = TradeStatus.BeforeTrading;
                    break;
                case 1:
                    tradeStatus = TradeStatus.NoTrading;
                    break;
                case 2:
                    tradeStatus = TradeStatus.Continous;
                    break;
                case 3:
                    tradeStatus = TradeStatus.AuctionOrdering;
                    break;
                case 4:
                    tradeStatus = TradeStatus.AuctionBalance;
                    break;
                case 5:
                    tradeStatus = TradeStatus.AuctionMatch;
                    break;
                case 6:
                case 7:
                    tradeStatus = TradeStatus.Closed;
                    break;
            }
            return tradeStatus;
        }


        public static List<FixPositionInfoDetail> Clone(this List<FixPositionInfoDetail> data)
        {
            // Builds new objects carrying Symbol, Position, OpenDate, both average prices, TradeID
            // and PosSide. TodayPosition, IsTodayPosition and IsAlreadyClose stay 0 or false in
            // the copies. A null list throws when enumerated.
            List<FixPositionInfoDetail> listPosition = new List<FixPositionInfoDetail>();
            foreach (var item in data)
            {
                FixPositionInfoDetail fixPosition = new FixPositionInfoDetail();
                fixPosition.Symbol = item.Symbol;
                fixPosition.Position = item.Position;
                fixPosition.OpenDate = item.OpenDate;
                fixPosition.OpenAvgPrice = item.OpenAvgPrice;
                fixPosition.HoldAvgPrice = item.HoldAvgPrice;
                fixPosition.TradeID = item.TradeID;
                fixPosition.PosSide = item.PosSide;
                listPosition.Add(fixPosition);
            }
            return listPosition;
        }

        public static Flight.Base.PosSide GetLegPosSide(string combInstrumentID, string instrumentID, Flight.Base.PosSide directionType)
        {
            // Leg index 0 keeps the combination's direction. Any other result, including -1 for an
            // instrument not in the combination, flips it: Short becomes Flat and every other side
            // becomes Short. For "SP a2501&a2505" with Short, a2501 stays Short and a2505 becomes
            // Flat.
            if (GetLegID(combInstrumentID, instrumentID) == 0)
            {
                return directionType;
            }
            else
            {
                if (directionType != Flight.Base.PosSide.Short)
                {
                    return Flight.Base.PosSide.Short;
                }
                else
                {
                    return Flight.Base.PosSide.Flat;
                }
            }
        }
        public static int GetLegID(string combInstrumentID, string instrumentID)
        {
            // Here an empty combination, or one with no space, gives 0 (the first-leg result)
            // without logging, whereas ArbitrageHelper.GetLegID gives -1. An instrument absent
            // from the legs still gives -1.
            var legID = 0;

            try
            {
                if (!string.IsNullOrEmpty(combInstrumentID))
                {
                    legID = combInstrumentID.Split(' ')[1].Split('&').ToList().IndexOf(instrumentID);
                }
            }
            catch
            {
                legID = 0;
            }
            return legID;
        }
        public static Flight.Base.HedgeFlag GetHedgeFlag(string tzlb)
        {
            // Codes "0" to "3" map to Speculation, Combine, Option and Covered, and ToHedeFlag
            // below writes the same codes back. Unknown codes read as Speculation, and unknown
            // flags write "0".
            switch (tzlb)
            {
                case "0":
                    return Flight.Base.HedgeFlag.Speculation;
                case "1":
                    return Flight.Base.HedgeFlag.Combine;
                case "2":
                    return Flight.Base.HedgeFlag.Option;
                case "3":
                    return Flight.Base.HedgeFlag.Covered;
                default:
                    return Flight.Base.HedgeFlag.Speculation;
            }
        }

        public static string ToHedeFlag(HedgeFlag arg)
        {
            string str = "0";
            switch (arg)
            {
                case Flight.Base.HedgeFlag.Speculation:
                    return "0";

                case Flight.Base.HedgeFlag.Combine:
                    return "1";

                case Flight.Base.HedgeFlag.Option:
                    return "2";

                case Flight.Base.HedgeFlag.Covered:
                    return "3";
            }
            return str;
        }

        public static string ToOrderCommand(Flight.Base.OrderCommand command)
        {
            // Any command other than the three listed falls back to "0", the Submit code.
            string str = "0";
            switch (command)
            {
                case Flight.Base.OrderCommand.Submit:
                    return "0";

                case Flight.Base.OrderCommand.Cancel:
                    return "1";

                case Flight.Base.OrderCommand.Modify:
                    return "2";
            }
            return str;
        }

        public static string ConvertToExchangeSymbol(string symbol, Exchange_F exchange)
        {
            // The input needs a space and, after it, a comma between two legs. The text before the
            // space is discarded and hyphens are removed from each leg. Without those pieces the
            // array indexing throws IndexOutOfRangeException.
            string[] legs = symbol.Split(new char[] { ' ' })[1].Split(new char[] { ',' });
            string leftLeg = legs[0].Replace(",", "").Replace("-", "");
            string rightLeg = legs[1].Replace(",", "").Replace("-", "");
            string leftProduct = Regex.Replace(leftLeg, "[0-9]", "");
            string prefix;
            string rightProduct = Regex.Replace(rightLeg, "[0-9]", "");
            // Products are compared with digits stripped. On CZCE, equal products give "SPD" and
            // different ones "IPS"; elsewhere they give "SP" and "SPC", the prefixes
            // ArbitrageHelper.IsCombineSymbol recognises. With any first token, "SR501,SR505" on
            // CZCE gives "SPD SR501&SR505", and "i2501,j2501" on DCE gives "SPC i2501&j2501".
            if (exchange == Exchange_F.CZCE)
                prefix = (leftProduct == rightProduct) ? "SPD" : "IPS";
            else
                prefix = (leftProduct == rightProduct) ? "SP" : "SPC";
            return (prefix + " " + leftLeg + "&" + rightLeg);
        }
    }

    /// <summary>
    /// 客户端仓位统计
    /// </summary>
    public class FixPositionInfoDetail
    {
        /// <summary>
        /// 合约代码
        /// </summary>
        public string Symbol { get; set; }

        /// <summary>
        /// 持仓方向
        /// </summary>
        public Flight.Base.PosSide PosSide { get; set; }

        /// <summary>
        /// 持仓数量
        /// </summary>
        public Int32 Position { get; set; }

        /// <summary>
        /// 开仓均价
        /// </summary>
        public double OpenAvgPrice { get; set; }

        /// <summary>
        /// 持仓均价 
        /// </summary>
        public double HoldAvgPrice { get; set; }

        /// <summary>
        /// 成交日期
        /// </summary>
        public string OpenDate { get; set; }

        /// <summary>
        /// 当日成交序号
        /// </summary>
        public string TradeID { get; set; }

        public Int32 TodayPosition { get; set; }

        public bool IsTodayPosition { get; set; }

        public bool IsAlreadyClose { get; set; }

    }


}
