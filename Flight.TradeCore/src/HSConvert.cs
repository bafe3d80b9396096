/*
 * Translates trading values between the Flight.Base enums and the short string or char codes of
 * the HS trading interface. The To* methods turn an enum into a code, and the Get* methods parse a
 * code back, sending unrecognised input to a fixed default. The symbol converters move spread
 * contract names between a form with a prefix and space and a bare leg1&leg2 form. BuildExecOrder
 * and BuildForQuote take a field dictionary and chain these parsers into ExecOrderInfo and
 * ForQuoteInfo objects. Everything is static and stateless, so calls may come in any order.
 */
namespace Flight.TradeCore
{
    using Flight.Base;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text.RegularExpressions;
    using Privotec.Util;

    public static class HSConvert
    {
        /// <summary>
        /// Maps each exchange to "F1".."F6", the exact inverse of GetExchange, so the two tables
        /// must change together; any other value, such as NONE, yields an empty string.
        /// </summary>
        public static string ToExchage(Flight.Base.Exchange_F arg)
        {
            string str = string.Empty;
            switch (arg)
            {
                case Flight.Base.Exchange_F.SHFE:
                    return "F1";

                case Flight.Base.Exchange_F.DCE:
                    return "F2";

                case Flight.Base.Exchange_F.CZCE:
                    return "F3";

                case Flight.Base.Exchange_F.CFFEX:
                    return "F4";

                case Flight.Base.Exchange_F.INE:
                    return "F5";

                case Flight.Base.Exchange_F.GFEX:
                    return "F6";
            }
            return str;
        }

        /// <summary>
        /// Offset codes are '1', '2' and '4' ('3' is never produced), matching GetOffset; unmapped
        /// offsets fall through to '0'.
        /// </summary>
        public static char ToOffset(Flight.Base.Offset arg)
        {
            char ch = '0';
            switch (arg)
            {
                case Flight.Base.Offset.Open:
                    return '1';

                case Flight.Base.Offset.Close:
                    return '2';

                case Flight.Base.Offset.CloseYesterday:
                    return '4';
            }
            return ch;
        }

        /// <summary>
        /// Unmapped sides yield '0', whereas GetOrderSide never returns anything but Buy or Sell.
        /// </summary>
        public static char ToOrderSide(Flight.Base.OrderSide qos)
        {
            char ch = '0';
            switch (qos)
            {
                case Flight.Base.OrderSide.Buy:
                    return '1';

                case Flight.Base.OrderSide.Sell:
                    return '2';
            }
            return ch;
        }

        /// <summary>
        /// The fallback is '1', not a neutral code, so any unlisted class, ProductClass.All
        /// included, is sent the same as Futures.
        /// </summary>
        public static char ToProduct(Flight.Base.ProductClass product)
        {
            char ch = '1';
            switch (product)
            {
                case Flight.Base.ProductClass.Futures:
                    return '1';

                case Flight.Base.ProductClass.Options:
                    return '2';

                case Flight.Base.ProductClass.Combination:
                    return '3';
            }
            return ch;
        }

        /// <summary>
        /// The match is exact and case-sensitive; null, empty or unknown text falls through to
        /// NONE.
        /// </summary>
        public static Flight.Base.Exchange_F GetExchange(string arg)
        {
            Flight.Base.Exchange_F exchange = Flight.Base.Exchange_F.NONE;
            switch (arg)
            {
                case "F1":
                    return Flight.Base.Exchange_F.SHFE;

                case "F2":
                    return Flight.Base.Exchange_F.DCE;

                case "F3":
                    return Flight.Base.Exchange_F.CZCE;

                case "F4":
                    return Flight.Base.Exchange_F.CFFEX;

                case "F5":
                    return Flight.Base.Exchange_F.INE;

                case "F6":
                    return Flight.Base.Exchange_F.GFEX;
            }
            return exchange;
        }

        /// <summary>
        /// Only "2" yields Sell; everything else, including null, "" and "0", is read as Buy.
        /// </summary>
        public static Flight.Base.OrderSide GetOrderSide(string arg)
        {
            Flight.Base.OrderSide buy = Flight.Base.OrderSide.Buy;
            if (arg == "1")
            {
                return Flight.Base.OrderSide.Buy;
            }
            if (arg == "2")
            {
                buy = Flight.Base.OrderSide.Sell;
            }
            return buy;
        }

        /// <summary>
        /// Several codes collapse into one status: "1"/"C" are PartialDealed, "3"/"4"
        /// PendingCancel, "5"/"6"/"8" Rejected and "9"/"D" AllCancelled. Matching is
        /// case-sensitive, so "c" gives None.
        /// </summary>
        public static Flight.Base.OrderStatus GetOrderStatus(string arg)
        {
            Flight.Base.OrderStatus partCancel = Flight.Base.OrderStatus.None;
            switch (arg)
            {
                case "0":
                    return Flight.Base.OrderStatus.Inserted;

                case "1":
                case "C":
                    return Flight.Base.OrderStatus.PartialDealed;

                case "2":
                    return Flight.Base.OrderStatus.AllDealed;

                case "3":
                case "4":
                    return Flight.Base.OrderStatus.PendingCancel;

                case "5":
                case "6":
                    return Flight.Base.OrderStatus.Rejected;

                case "7":
                    return Flight.Base.OrderStatus.PartialCancelled;

                case "8":
                    return Flight.Base.OrderStatus.Rejected;

                case "9":
                case "D":
                    return Flight.Base.OrderStatus.AllCancelled;
            }
            return partCancel;
        }

        /// <summary>
        /// Only "F1" is a market order; any other code is taken as a limit order, including "F7",
        /// which ToOrderType emits for SHFE arbitrage.
        /// </summary>
        public static Flight.Base.OrderType GetOrderType(string arg)
        {
            Flight.Base.OrderType limit = Flight.Base.OrderType.LMT;
            if (arg == "F1")
            {
                limit = Flight.Base.OrderType.MKT;
            }
            return limit;
        }

        /// <summary>
        /// Mirrors GetHedgeFlag for the three known flags; Unknow and other values give '0', which
        /// GetHedgeFlag reads back as Unknow.
        /// </summary>
        public static char ToHedgeFlag(Flight.Base.HedgeFlag arg)
        {
            char ch = '0';
            switch (arg)
            {
                case Flight.Base.HedgeFlag.Arbitrage:
                    return '1';

                case Flight.Base.HedgeFlag.Speculation:
                    return '2';

                case Flight.Base.HedgeFlag.Hedge:
                    return '3';
            }
            return ch;
        }

        public static Flight.Base.HedgeFlag GetHedgeFlag(string arg)
        {
            Flight.Base.HedgeFlag unknow = Flight.Base.HedgeFlag.Unknow;
            switch (arg)
            {
                case "1":
                    return Flight.Base.HedgeFlag.Arbitrage;

                case "2":
                    return Flight.Base.HedgeFlag.Speculation;

                case "3":
                    return Flight.Base.HedgeFlag.Hedge;
            }
            return unknow;
        }

        /// <summary>
        /// The SHFE arbitrage check comes first and overrides the order type, so (MKT, SHFE, true)
        /// gives "F7", while (MKT, DCE, true) gives "F1". Types other than LMT and MKT give an
        /// empty string.
        /// </summary>
        public static string ToOrderType(Flight.Base.OrderType arg, Flight.Base.Exchange_F exchange, bool isArbitrage)
        {
            if (isArbitrage && (exchange == Flight.Base.Exchange_F.SHFE))
            {
                return "F7";
            }
            if (arg == Flight.Base.OrderType.LMT)
            {
                return "F0";
            }
            if (arg == Flight.Base.OrderType.MKT)
            {
                return "F1";
            }
            return string.Empty;
        }

        /// <summary>
        /// "3" and any other unlisted code give None, matching the codes ToOffset emits.
        /// </summary>
        public static Flight.Base.Offset GetOffset(string arg)
        {
            Flight.Base.Offset Close = Flight.Base.Offset.None;
            switch (arg)
            {
                case "1":
                    return Flight.Base.Offset.Open;

                case "2":
                    return Flight.Base.Offset.Close;

                case "4":
                    return Flight.Base.Offset.CloseYesterday;
            }
            return Close;
        }

        /// <summary>
        /// "1" is Long and "2" is Short; anything else is Unknow.
        /// </summary>
        public static Flight.Base.PosSide GetPosSide(string arg)
        {
            Flight.Base.PosSide unknow = Flight.Base.PosSide.Unknow;
            if (arg == "1")
            {
                return Flight.Base.PosSide.Long;
            }
            if (arg == "2")
            {
                unknow = Flight.Base.PosSide.Short;
            }
            return unknow;
        }

        /// <summary>
        /// time is left-padded to six digits so hours before ten parse: date plus "93005" becomes
        /// ...093005, which is 09:30:05. The TryParseExact result is not checked, so bad input
        /// returns DateTime.MinValue. time must not be null, or PadLeft throws.
        /// </summary>
        public static System.DateTime GetDateTime(string date, string time)
        {
            System.DateTime time2;
            time = time.PadLeft(6, '0');
            DateTime.TryParseExact(date + time, "yyyyMMddHHmmss", CultureInfo.CurrentCulture, DateTimeStyles.None, out time2);
            return time2;
        }

        /// <summary>
        /// With a time-only format and no NoCurrentDateDefault style, .NET fills in today's date,
        /// so "93005" gives today at 09:30:05; a parse failure gives DateTime.MinValue.
        /// </summary>
        public static System.DateTime GetDateTime(string arg)
        {
            System.DateTime time;
            arg = arg.PadLeft(6, '0');
            DateTime.TryParseExact(arg, "HHmmss", CultureInfo.CurrentCulture, DateTimeStyles.None, out time);
            return time;
        }

        /// <summary>
        /// Expects exactly eight digits in yyyyMMdd order with no separators; anything else returns
        /// DateTime.MinValue.
        /// </summary>
        public static System.DateTime GetDate(string arg)
        {
            System.DateTime time;
            DateTime.TryParseExact(arg, "yyyyMMdd", CultureInfo.CurrentCulture, DateTimeStyles.None, out time);
            return time;
        }

        /// <summary>
        /// "3" is not mapped and falls to UnKnown, as does every other unlisted code.
        /// </summary>
        public static Flight.Base.TransferType GetTransferType(string type)
        {
            switch (type)
            {
                case "1":
                    return Flight.Base.TransferType.BankToFuture;

                case "2":
                    return Flight.Base.TransferType.FutureToBank;

                case "4":
                    return Flight.Base.TransferType.QueryBankBalance;
            }
            return Flight.Base.TransferType.UnKnown;
        }

        /// <summary>
        /// The default is Enter, so the "3"/"4"/"5" case changes nothing over the fallback. Note
        /// that "x" is lower-case and is matched only in that case.
        /// </summary>
        public static Flight.Base.EntrustStatus GetEntrustStatus(string arg)
        {
            Flight.Base.EntrustStatus enter = Flight.Base.EntrustStatus.Enter;
            switch (arg)
            {
                case "0":
                case "1":
                case "A":
                case "P":
                case "x":
                    return Flight.Base.EntrustStatus.Other;

                case "2":
                    return Flight.Base.EntrustStatus.Uncomfirmed;

                case "3":
                case "4":
                case "5":
                    return Flight.Base.EntrustStatus.Enter;
            }
            return enter;
        }

        /// <summary>
        /// "0" and any unknown code both give RMB, so a missing currency field reads as RMB.
        /// </summary>
        public static Flight.Base.Currency GetCurrency(string arg)
        {
            Flight.Base.Currency rmb = Flight.Base.Currency.RMB;
            switch (arg)
            {
                case "0":
                    return Flight.Base.Currency.RMB;

                case "1":
                    return Flight.Base.Currency.USD;

                case "2":
                    return Flight.Base.Currency.HKD;
            }
            return rmb;
        }

        /// <summary>
        /// Unknown codes map to All, not to a single class.
        /// </summary>
        public static Flight.Base.ProductClass GetProductClass(string arg)
        {
            Flight.Base.ProductClass none = Flight.Base.ProductClass.All;
            switch (arg)
            {
                case "1":
                    return Flight.Base.ProductClass.Futures;

                case "2":
                    return Flight.Base.ProductClass.Options;

                case "3":
                    return Flight.Base.ProductClass.Combination;
            }
            return none;
        }

        /// <summary>
        /// "0", "X" and any unlisted code all give None.
        /// </summary>
        public static TradeStatus GetTradeStatus(string arg)
        {
            TradeStatus none = TradeStatus.None;
            switch (arg)
            {
                case "0":
                    return TradeStatus.None;

                case "1":
                    return TradeStatus.BeforeTrading;

                case "2":
                    return TradeStatus.AuctionOrdering;

                case "3":
                    return TradeStatus.AuctionBalance;

                case "4":
                    return TradeStatus.AuctionMatch;

                case "5":
                    return TradeStatus.Continous;

                case "6":
                    return TradeStatus.NoTrading;

                case "7":
                    return TradeStatus.Closed;

                case "X":
                    return TradeStatus.None;
            }
            return none;
        }

        /// <summary>
        /// A symbol counts as a spread when it contains both a space and '&amp;', and isArbitrage
        /// is set for every exchange. The prefix is removed only for SHFE: "SPD ab01&amp;ab05"
        /// becomes "ab01&amp;ab05", while other exchanges keep the full text.
        /// </summary>
        public static string ConvertToUFXSymbol(string exchangeSymbol, Flight.Base.Exchange_F exchange, out bool isArbitrage)
        {
            isArbitrage = false;
            string symbol = exchangeSymbol;
            if ((!string.IsNullOrEmpty(symbol) && symbol.Contains(" ")) && symbol.Contains("&"))
            {
                isArbitrage = true;
                if (exchange == Flight.Base.Exchange_F.SHFE)
                {
                    // Takes the second space-separated token, so "SPD ab01&ab05" gives
                    // "ab01&ab05".
                    symbol = symbol.Split(new char[] { ' ' })[1];
                }
            }
            return symbol;
        }

        /// <summary>
        /// Reverses ConvertToUFXSymbol for SHFE. Digits are stripped from each leg to compare
        /// product codes: "ab01&amp;ab05" gives "ab"=="ab", so the result is "SPD ab01&amp;ab05",
        /// while "ab01&amp;cd05" becomes "IPS ab01&amp;cd05". Other exchanges and symbols without
        /// '&amp;' pass through unchanged.
        /// </summary>
        public static string ConvertToExchangeSymbol(string ufxSymbol, Flight.Base.Exchange_F exchange)
        {
            string exchangeSymbol = ufxSymbol;
            if ((!string.IsNullOrEmpty(ufxSymbol) && ufxSymbol.Contains("&")) && (exchange == Flight.Base.Exchange_F.SHFE))
            {
                string[] legs = ufxSymbol.Split(new char[] { '&' });
                exchangeSymbol = (Regex.Replace(legs[0], @"[0-9]", "") == Regex.Replace(legs[1], @"[0-9]", "")) ? ("SPD " + ufxSymbol) : ("IPS " + ufxSymbol);
            }
            return exchangeSymbol;
        }

        /// <summary>
        /// Unlike the one-argument form, this always adds a prefix, and it does so for every
        /// exchange. SHFE uses SPD or IPS; other exchanges use SP for legs of the same product and
        /// SPC otherwise. Example: ("ab01", "cd05", DCE) gives "SPC ab01&amp;cd05".
        /// </summary>
        public static string ConvertToExchangeSymbol(string leftSymbol, string rightSymbol, Flight.Base.Exchange_F exchange)
        {
            string leftProduct = Regex.Replace(leftSymbol, @"[0-9]", "");
            string rightProduct = Regex.Replace(rightSymbol, @"[0-9]", "");
            string prefix = (exchange == Flight.Base.Exchange_F.SHFE) ? ((leftProduct == rightProduct) ? "SPD" : "IPS") : ((leftProduct == rightProduct) ? "SP" : "SPC");
            return (prefix + " " + leftSymbol + "&" + rightSymbol);
        }

        /// <summary>
        /// A null dictionary gives null. A missing key reads as an empty string, which each parser
        /// turns into its default: exchange NONE, status Unknow, action Execute, hedge Unknow.
        /// </summary>
        public static ExecOrderInfo BuildExecOrder(Dictionary<string, object> item)
        {
            if (item == null)
            {
                return null;
            }
            ExecOrderInfo info = new ExecOrderInfo();
            info.OrderID = item.GetValueOrDefault<string, object>("exercise_no", string.Empty).SafeToString();
            string futuCode = item.GetValueOrDefault<string, object>("futu_code", string.Empty).SafeToString();
            info.Exchange = GetExchange(item.GetValueOrDefault<string, object>("futu_exch_type", string.Empty).SafeToString());
            info.Symbol = ConvertToExchangeSymbol(futuCode, info.Exchange);
            // The amount is parsed as a double and then cast, so the fraction is cut toward zero:
            // "3.9" becomes 3.
            info.Quantity = (int) item.GetValueOrDefault<string, object>("apply_amount", string.Empty).SafeToString().ToDouble(0.0);
            string exerciseTime = item.GetValueOrDefault<string, object>("exercise_time", string.Empty).SafeToString();
            string date = item.GetValueOrDefault<string, object>("init_date", string.Empty).SafeToString();
            // ContainsKey tests only whether the key is present. An init_date that is present but
            // empty still takes the two-argument path and fails to parse, giving MinValue. Without
            // the key, the time-only overload stamps today's date.
            info.OrderTime = item.ContainsKey("init_date") ? GetDateTime(date, exerciseTime) : GetDateTime(exerciseTime);
            info.Status = GetExecOrderStatus(item.GetValueOrDefault<string, object>("entrust_status", string.Empty).SafeToString());
            info.Note = item.GetValueOrDefault<string, object>("error_message", string.Empty).SafeToString();
            info.ActionType = GetActionType(item.GetValueOrDefault<string, object>("entrust_prop", string.Empty).SafeToString());
            info.ConfirmID = item.GetValueOrDefault<string, object>("confirm_id", string.Empty).SafeToString();
            info.SessionID = item.GetValueOrDefault<string, object>("session_no", string.Empty).SafeToString();
            info.HedgeFlag = GetHedgeFlag(item.GetValueOrDefault<string, object>("hedge_type", string.Empty).SafeToString());
            return info;
        }

        /// <summary>
        /// These codes mean different things than in GetOrderStatus: here "6" is Cancelled and
        /// "9"/"D" are Rejected. Keep the two tables separate.
        /// </summary>
        public static ExecOrderStatus GetExecOrderStatus(string arg)
        {
            ExecOrderStatus unknow = ExecOrderStatus.Unknow;
            switch (arg)
            {
                case "0":
                case "1":
                case "C":
                    return ExecOrderStatus.Sended;

                case "2":
                case "3":
                    return ExecOrderStatus.Accepted;

                case "6":
                    return ExecOrderStatus.Cancelled;

                case "9":
                case "D":
                    return ExecOrderStatus.Rejected;
            }
            return unknow;
        }

        /// <summary>
        /// Only "FE" means Abandon; every other prop value, empty included, is Execute.
        /// </summary>
        public static ActionType GetActionType(string arg)
        {
            ActionType execute = ActionType.Execute;
            if (arg == "FE")
            {
                return ActionType.Abandon;
            }
            return execute;
        }

        /// <summary>
        /// Only the entrust time is read, so InsertTime always carries today's date, or MinValue if
        /// the time does not parse.
        /// </summary>
        public static ForQuoteInfo BuildForQuote(Dictionary<string, object> item)
        {
            if (item == null)
            {
                return null;
            }
            ForQuoteInfo info = new ForQuoteInfo();
            string futuCode = item.GetValueOrDefault<string, object>("futu_code", string.Empty).SafeToString();
            info.Exchange = GetExchange(item.GetValueOrDefault<string, object>("futu_exch_type", string.Empty).SafeToString());
            info.Symbol = ConvertToExchangeSymbol(futuCode, info.Exchange);
            string entrustTime = item.GetValueOrDefault<string, object>("entrust_time", string.Empty).SafeToString();
            info.InsertTime = GetDateTime(entrustTime);
            info.ForQuoteStatus = GetForQuoteStatus(item.GetValueOrDefault<string, object>("entrust_status", string.Empty).SafeToString());
            return info;
        }

        /// <summary>
        /// Unknown codes, empty included, default to Submitted rather than to an unknown state.
        /// </summary>
        private static ForQuoteStatus GetForQuoteStatus(string arg)
        {
            ForQuoteStatus submitted = ForQuoteStatus.Submitted;
            switch (arg)
            {
                case "1":
                case "C":
                    return ForQuoteStatus.Submitted;

                case "2":
                    return ForQuoteStatus.Accepted;

                case "9":
                case "D":
                    return ForQuoteStatus.Rejected;
            }
            return submitted;
        }
    }
}
