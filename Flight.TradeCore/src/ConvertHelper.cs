/*
 * Converts between Flight.Base enums and one-character codes for offsets and hedge flags, parses
 * joined date and time strings, and rewrites CZCE symbols with a three-digit year-month into a
 * four-digit form. ConvertToFourSymbol routes each symbol. Spread symbols go to
 * ProcessArbitrageToFour, which calls back into ConvertToFourSymbol for each leg. Outright and
 * suffixed symbols end in ConvertToFuturesFourSymbol, which widens the digits against the trade
 * date. The methods keep no state.
 */
namespace Flight.TradeCore
{
    using Flight.Base;
    using System;
    using System.Globalization;
    using System.Text.RegularExpressions;

    internal static class ConvertHelper
    {
        public static Exchange_F GetExchange(string exchangeID)
        {
            Exchange_F none = Exchange_F.NONE;
            // Blank input returns NONE without parsing. Otherwise the text must match an
            // Exchange_F member name exactly, because this Enum.TryParse overload is
            // case-sensitive.
            if (string.IsNullOrWhiteSpace(exchangeID))
            {
                return none;
            }
            Enum.TryParse<Exchange_F>(exchangeID, out none);
            return none;
        }

        public static DateTime ConvertDateTime(string date, string time)
        {
            DateTime time2;
            // The two parts are joined before parsing, so date "20240105" and time "09:30:00" must
            // form "2024010509:30:00". When the text does not match, TryParseExact leaves
            // default(DateTime), and that value is returned.
            DateTime.TryParseExact(date + time, @"yyyyMMddHH:mm:ss", CultureInfo.CurrentCulture, DateTimeStyles.None, out time2);
            return time2;
        }

        public static string ToOffset(Flight.Base.Offset offset)
        {
            // Codes "0" to "6" here are the inverse of GetOffset below; None or any other offset
            // gives an empty string.
            switch (offset)
            {
                case Flight.Base.Offset.Open:
                    return "0";

                case Flight.Base.Offset.Close:
                    return "1";

                case Flight.Base.Offset.ForceClose:
                    return "2";

                case Flight.Base.Offset.CloseToday:
                    return "3";

                case Flight.Base.Offset.CloseYesterday:
                    return "4";

                case Flight.Base.Offset.LocalForceClose:
                    return "5";

                case Flight.Base.Offset.ForceClose_LocalClose:
                    return "6";
            }
            return string.Empty;
        }

        public static Flight.Base.Offset GetOffset(string flag)
        {
            switch (flag)
            {
                case "0":
                    return Flight.Base.Offset.Open;

                case "1":
                    return Flight.Base.Offset.Close;

                case "2":
                    return Flight.Base.Offset.ForceClose;

                case "3":
                    return Flight.Base.Offset.CloseToday;

                case "4":
                    return Flight.Base.Offset.CloseYesterday;

                case "5":
                    return Flight.Base.Offset.LocalForceClose;

                case "6":
                    return Flight.Base.Offset.ForceClose_LocalClose;
            }
            return Flight.Base.Offset.None;
        }

        public static Flight.Base.HedgeFlag GetHedgeFlag(string arg)
        {
            // Unrecognised codes, including null, fall back to Speculation, the same result as
            // "1". ToHedgeFlag below writes the three flags back with the same codes.
            switch (arg)
            {
                case "1":
                    return Flight.Base.HedgeFlag.Speculation;

                case "2":
                    return Flight.Base.HedgeFlag.Option;

                case "3":
                    return Flight.Base.HedgeFlag.Combine;
            }
            return Flight.Base.HedgeFlag.Speculation;
        }

        public static string ToHedgeFlag(Flight.Base.HedgeFlag arg)
        {
            string str = "1";
            switch (arg)
            {
                case Flight.Base.HedgeFlag.Speculation:
                    return "1";

                case Flight.Base.HedgeFlag.Option:
                    return "2";

                case Flight.Base.HedgeFlag.Combine:
                    str = "3";
                    return str;
            }
            return str;
        }

        public static string ConvertToFourSymbol(this string symbol, Exchange_F exchange, DateTime tradeTime)
        {
            // Symbols of other exchanges, and null or empty input, pass through unchanged.
            if (string.IsNullOrEmpty(symbol) || exchange != Exchange_F.CZCE)
            {
                return symbol;
            }
            // A space plus '&' marks a spread such as "SPD SR501&SR505", whose legs are converted
            // one by one.
            if (symbol.Contains(" ") && symbol.Contains("&"))
            {
                return ProcessArbitrageToFour(symbol, exchange, tradeTime);
            }
            if (symbol.Length > 6)
            {
                // Longer symbols may carry a suffix after the contract. For "SR501C5000" the
                // groups are "SR501" and "C5000": only the first is widened, and the suffix is
                // appended as it is. A symbol that fails the pattern falls through to whole-symbol
                // conversion.
                string pattern = @"^([a-zA-Z]+\d+)([a-zA-Z]*\d+)$";
                Match match = Regex.Match(symbol, pattern);
                if (match.Success)
                {
                    string sourceCodeStr = match.Groups[1].Value;
                    string suffix = match.Groups[2].Value;
                    return (ConvertToFuturesFourSymbol(sourceCodeStr, tradeTime) + suffix);
                }
            }
            return ConvertToFuturesFourSymbol(symbol, tradeTime);
        }

        public static string ProcessArbitrageToFour(string sourceCodeStr, Exchange_F exchange, DateTime exchangeTime)
        {
            string[] parts = sourceCodeStr.Split(new char[] { ' ' });
            if (parts.Length < 2)
            {
                return sourceCodeStr;
            }
            string[] legs = parts[1].Split(new char[] { '&' });
            if (legs.Length < 2)
            {
                return sourceCodeStr;
            }
            // Each leg goes back through ConvertToFourSymbol, so with a November 2024 trade date
            // "SPD SR501&SR505" becomes "SPD SR2501&SR2505". Legs after the second are dropped
            // from the result.
            string firstLeg = ConvertToFourSymbol(legs[0], exchange, exchangeTime);
            string secondLeg = ConvertToFourSymbol(legs[1], exchange, exchangeTime);
            return $"{parts[0]} {firstLeg}&{secondLeg}";
        }

        public static string ConvertToFuturesFourSymbol(string symbol, DateTime tradeTime)
        {
            string product = Regex.Replace(symbol, "[0-9]", "", RegexOptions.IgnoreCase);
            string monthDigits = Regex.Replace(symbol, "[a-z]", "", RegexOptions.IgnoreCase);
            int result = 0;
            // Letters and digits are split apart. Only a number below 1000 (three digits) is
            // widened, so four-digit symbols and symbols whose digits fail to parse come back
            // unchanged.
            if (int.TryParse(monthDigits, out result) && (result < 0x3e8))
            {
                int tradeYearMonth = 0;
                int.TryParse(tradeTime.ToString("yyMM"), out tradeYearMonth);
                // The thousands of the trade date's yyMM are added, and a further 1000 is added if
                // the result still lies before the trade month. For "SR501" traded in November
                // 2024, yyMM is 2411, and 501 + 2000 = 2501 is not below it, giving "SR2501".
                // Traded in March 2025, 2501 is below 2503, giving "SR3501".
                result += (tradeYearMonth / 0x3e8) * 0x3e8;
                if (result < tradeYearMonth)
                {
                    result += 0x3e8;
                }
                return (product + result);
            }
            return symbol;
        }

        public static bool IsOptionSymbol(string symbol)
        {
            if (!string.IsNullOrEmpty(symbol) && (symbol.Length >= 6))
            {
                // Letters and digits, then an optional hyphen, exactly one C or P, an optional
                // hyphen and digits. So "SR501C5000" and "m2501-C-3000" both count as options.
                string pattern = @"^([a-zA-Z]+\d+)(-?[CP]{1}-?\d+)$";
                if (Regex.Match(symbol, pattern).Success)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
