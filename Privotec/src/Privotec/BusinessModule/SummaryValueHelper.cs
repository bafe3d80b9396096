/*
 * Turns one summary figure of a security into display text paired with a brush key for its colour.
 * The summary id picks the rule. Prices use the security's decimal count, moves are coloured up or
 * down against pre_close or zero, and ratios become percentages. Volumes and amounts are scaled
 * into 万, 亿 or 万亿 units.
 */
using Privotec.Core;
using Privotec.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using static Jalsavan.Sdk.CodeDecimalHelper;

namespace Privotec.BusinessModule
{
    public class SummaryValueHelper
    {
        public static KeyValuePair<string, string> MakeCandleSummaryValue(Security security, string summary_id, double value, double pre_close)
        {
            string nformat = "F";
            // The decimal count builds the fixed-point format: 2 gives "F2", so 12.5 is shown as
            // "12.50".
            uint iNDecimalLen = GetCodeDecimal(security);
            string strFormat = nformat + iNDecimalLen.ToString();
            // NaN, infinities and the double extremes become "--" before any case runs.
            if (double.IsNaN(value) || double.MaxValue == value || double.MinValue == value || double.IsInfinity(value))
            {
                return new KeyValuePair<string, string>("--", BrushKeys.C1);
            }
            switch (summary_id)
            {
                case "price":
                    return new KeyValuePair<string, string>(value.ToString(strFormat), BrushKeys.C1);
                case "open":
                case "close":
                case "settlement":
                    // Magnitudes above 100000000, or values whose default text is already in
                    // exponent form such as 1E-05, go through ConvertToScienceCalculate instead of
                    // the decimal format. The colour is rise, fall or neutral against pre_close.
                    string strvalue = Math.Abs(value) > 100000000 || value.ToString().Contains("E") ? Util.ScienceCalculate.ConvertToScienceCalculate<double>(value, 2) : value.ToString(strFormat);
                    if (value > pre_close)
                    {
                        return new KeyValuePair<string, string>(strvalue, BrushKeys.DataRise);
                    }
                    else if (value < pre_close)
                    {
                        return new KeyValuePair<string, string>(strvalue, BrushKeys.DataFall);
                    }
                    else
                    {
                        return new KeyValuePair<string, string>(strvalue, BrushKeys.C1);
                    }
                case "rise_and_fall":
                    if (value > 0)
                    {
                        return new KeyValuePair<string, string>("+" + value.ToString(strFormat), BrushKeys.DataRise);
                    }
                    else if (value < 0)
                    {
                        return new KeyValuePair<string, string>(value.ToString(strFormat), BrushKeys.DataFall);
                    }
                    else
                    {
                        return new KeyValuePair<string, string>(value.ToString(strFormat), BrushKeys.C1);
                    }
                // The value is a fraction, so 0.0123 becomes "+1.23%" with the rise colour and
                // -0.05 becomes "-5.00%" with the fall colour.
                case "rise_precent":
                    if (value > 0)
                    {
                        return new KeyValuePair<string, string>("+" + (value * 100).ToString("F2") + "%", BrushKeys.DataRise);
                    }
                    else if (value < 0)
                    {
                        return new KeyValuePair<string, string>((value * 100).ToString("F2") + "%", BrushKeys.DataFall);
                    }
                    else if (value == 0)
                    {
                        return new KeyValuePair<string, string>((value * 100).ToString("F2") + "%", BrushKeys.C1);
                    }
                    else
                    {
                        return new KeyValuePair<string, string>("--", BrushKeys.C1);
                    }
                // Turnover is taken as already in percent, so 3.456 shows as "3.46%". Amplitude is
                // multiplied by 100 and always gets a "+".
                case "turnover_rate":
                    return new KeyValuePair<string, string>(value.ToString("F2") + "%", BrushKeys.Cyan8);
                case "amplitude":
                    return new KeyValuePair<string, string>("+" + (value * 100).ToString("F2") + "%", BrushKeys.Cyan8);
                case "transaction_volume":
                case "transaction_amount":
                    // Units are 万 = 10^4, 亿 = 10^8 and 万亿 = 10^12, applied the same way to
                    // negatives: 123456789 shows as "1.23亿" and 56789 as "5.68万".
                    if (value > 10000 && value < 100000000) //过万、过亿
                    {
                        return new KeyValuePair<string, string>((value / 10000).ToString("F2") + "万", BrushKeys.Cyan8);
                    }
                    else if (value >= 100000000 && value < 1000000000000) //过万、过亿
                    {
                        return new KeyValuePair<string, string>((value / 100000000).ToString("F2") + "亿", BrushKeys.Cyan8);
                    }
                    else if (value >= 1000000000000) //过万、过亿
                    {
                        return new KeyValuePair<string, string>((value / 1000000000000).ToString("F2") + "万亿", BrushKeys.Cyan8);
                    }
                    else if (value < -10000 && value > -100000000) //过万、过亿
                    {
                        return new KeyValuePair<string, string>((value / 10000).ToString("F2") + "万", BrushKeys.Cyan8);
                    }
                    else if (value <= -100000000 && value > -1000000000000) //过万、过亿
                    {
                        return new KeyValuePair<string, string>((value / 100000000).ToString("F2") + "亿", BrushKeys.Cyan8);
                    }
                    else if (value <= -1000000000000) //过万、过亿
                    {
                        return new KeyValuePair<string, string>((value / 1000000000000).ToString("F2") + "万亿", BrushKeys.Cyan8);
                    }
                    // Values from -10000 to 10000 inclusive fall through to here and are truncated
                    // to an integer before formatting, so 9876.5 shows as "9876.00" and exactly
                    // 10000 as "10000.00".
                    return new KeyValuePair<string, string>(((int)value).ToString("F2"), BrushKeys.Cyan8);
                case "position":
                case "position_increase_daily":
                    // Position and its daily change are rounded to whole numbers with "F0"; the
                    // next id keeps two decimals with no percent sign.
                    return new KeyValuePair<string, string>(value.ToString("F0"), BrushKeys.Cyan8);
                case "position_increase_daily_pre":
                    return new KeyValuePair<string, string>((value).ToString("F2"), BrushKeys.Cyan8);
                case "no_value":
                    return new KeyValuePair<string, string>("--", BrushKeys.C1);
            }
            // Unknown ids produce empty text in the neutral colour.
            return new KeyValuePair<string, string>("", BrushKeys.C1);
        }
    }
}
