/*
 * Converts contract symbols to display codes, first by looking the symbol up through
 * CodeModelHelper.GetCodeModel and otherwise by widening a three-digit year-month number against a
 * trade date. ConvertToFourSymbol rewrites CZCE symbols only. It sends combination codes to
 * ProcessArbitrageToFour, which takes each leg's display code from the leg models that
 * TryGetLegCodes resolves. It splits option codes with a regex and passes the month part back
 * through GetDisplayCode. ArbitrageConvertToExchangeSymbol and IsSameVariety compare the variety
 * codes of two symbols, taken from their models or, when either model is missing, from the first
 * run of letters in each symbol.
 */
using Flight.Base;
using Privotec.Core;

using Privotec.Util;
using Privotec.Util.PinYin;
using System.Text.RegularExpressions;

#nullable enable
namespace Jalsavan.Sdk
{
    public class CodeConvert
    {
        /// <summary>
        /// 将合约代码转换为显示代码
        /// </summary>
        /// <param name="symbol">合约代码</param>
        /// <param name="tradeTime">交易时间</param>
        /// <returns>显示代码（如YM → YM2411）</returns>
        public static string GetDisplayCode(string symbol, DateTime tradeTime)
        {
            // The lookup delegate may be unset; ?.Invoke then gives null and the regex fallback
            // below runs.
            var codeModel = CodeModelHelper.GetCodeModel?.Invoke(symbol);
            if (codeModel != null)
            {
                return codeModel.DisplayCode;
            }
            //回源计算显示代码兼容处理
            string strOnlyLetter = Regex.Replace(symbol, @"[0-9]", "", RegexOptions.IgnoreCase); //只有字母
            // Only letters are removed, so any other character stays in the digit string and makes
            // the TryParse below fail, leaving the symbol unchanged.
            string strOnlyDigital = Regex.Replace(symbol, @"[a-z]", "", RegexOptions.IgnoreCase); //只有数字
            int intOnlyDigital = 0;

            // Only a number below 1000 is treated as a short year-month; four-digit symbols and
            // symbols with no digits (the empty string fails to parse) come back unchanged.
            if (int.TryParse(strOnlyDigital, out intOnlyDigital) && intOnlyDigital < 1000)
            {
                int intTradeTime = 0;
                int.TryParse(tradeTime.ToString("yyMM"), out intTradeTime);

                // Takes the thousands of yyMM and adds 1000 more if the result falls before the
                // trade month. Example: November 2024 gives 2411; "SR501" becomes 501 + 2000 =
                // 2501, not below 2411, so "SR2501"; "SR409" gives 2409, below 2411, so "SR3409".
                intOnlyDigital = intOnlyDigital + ((intTradeTime / 1000) * 1000);
                if (intOnlyDigital < intTradeTime)
                {
                    intOnlyDigital += 1000;
                }

                // Letters are put before digits whatever their order in the symbol.
                return strOnlyLetter + intOnlyDigital.ToString();
            }
            return symbol;
        }

        /// <summary>
        /// 将交易所合约代码转换为显示代码
        /// </summary>
        public static string ConvertToFourSymbol(string symbol, Flight.Base.Exchange_F exchange, DateTime tradeTime)
        {
            Code_F code = new Code_F(symbol);

            // Symbols from other exchanges, empty symbols and symbols that do not parse as Code_F
            // pass through unchanged.
            if (code.IsBad || string.IsNullOrEmpty(symbol) || !(exchange == Flight.Base.Exchange_F.CZCE))
            {
                return symbol;
            }

            //套利显示处理
            if (code.ProductClass == ProductClass.Combination)
            {
                return ProcessArbitrageToFour(symbol, exchange, tradeTime);
            }
            // 期权代码处理
            else if (code.ProductClass == ProductClass.Options)
            {
                if (code.CodeModel != null)
                {
                    return code.CodeModel.DisplayCode;
                }
                //还是用正则兜底，正则的原因是前缀去掉数字能带有字母
                string optionPattern = @"^([a-zA-Z]+\d+)([a-zA-Z]*\d+)$";
                // Greedy matching leaves only the last digit in group 2 when no letter separates
                // the groups: "SR5016000" splits into "SR501600" and "0". "SR501C6000" splits into
                // "SR501" and "C6000", giving "SR2501C6000" for a November 2024 trade time.
                Match optionMatch = Regex.Match(symbol, optionPattern);

                if (optionMatch.Success)
                {
                    string variety = optionMatch.Groups[1].Value;      // 如 ru2601
                    string suffix = optionMatch.Groups[2].Value;       // 如 C11500
                    string newVariety = GetDisplayCode(variety, tradeTime);
                    return newVariety + suffix;
                }
            }

            // Futures, and options the regex cannot split, are converted whole.
            return GetDisplayCode(symbol, tradeTime);
        }

        /// <summary>
        /// 套利合约代码转换为显示代码
        /// </summary>
        public static string ProcessArbitrageToFour(string sourceCodeStr, Flight.Base.Exchange_F exchange, DateTime exchangeTime)
        {
            string[] parts = sourceCodeStr.Split(' ');

            if (parts.Length < 2)
            {
                return sourceCodeStr;
            }
            // These checks only confirm the "prefix leg&leg" shape; the legs actually used come
            // from TryGetLegCodes, which reads them from the contract's stored Subject.
            string[] legs = parts[1].Split('&');

            // 第一条腿和第二条腿
            if (legs.Length < 2)
            {
                return sourceCodeStr;
            }
            Code_F leg1, leg2;


            if (!new Code_F(sourceCodeStr).TryGetLegCodes(out leg1, out leg2))
            {
                return sourceCodeStr;
            }

            // If either leg has no model, the source string comes back unchanged rather than half
            // converted.
            if (leg1?.CodeModel != null && leg2?.CodeModel != null)
            {
                // The text before the first space is kept as it is, and the two leg display codes
                // are joined with "&".
                return $"{parts[0]} {leg1.CodeModel.DisplayCode}&{leg2.CodeModel.DisplayCode}";
            }

            return sourceCodeStr;

        }

        /// <summary>
        /// 两腿合约代码组合为交易所套利代码
        /// </summary>
        public static string ArbitrageConvertToExchangeSymbol(string leftSymbol, string rightSymbol, Flight.Base.Exchange_F exchange)
        {
            string leftVariety = string.Empty, rightVariety = string.Empty;
            CodeModel leftStore, rightStore;

            leftStore = CodeModelHelper.GetCodeModel?.Invoke(leftSymbol);
            rightStore = CodeModelHelper.GetCodeModel?.Invoke(rightSymbol);

            // Both models are needed; if only one is found, both varieties come from the regex
            // instead.
            if (leftStore != null && rightStore != null)
            {
                leftVariety = leftStore.VarietyCode;
                rightVariety = rightStore.VarietyCode;
                //大商所均价期货去掉 maf 前缀
                if (leftStore.MarketNumber == Privotec.Core.Markets.DaLianAvgFutures.ToString())
                {
                    leftVariety = leftVariety.Replace("maf", "");
                }
                if (rightStore.MarketNumber == Privotec.Core.Markets.DaLianAvgFutures.ToString())
                {
                    rightVariety = rightVariety.Replace("maf", "");

                }
            }
            else
            {
                //正则兜底，可能拿不到
                var matchesL = Regex.Matches(leftSymbol, "[a-zA-Z]+");
                var matchesR = Regex.Matches(rightSymbol, "[a-zA-Z]+");
                // If either symbol has no letters, both varieties stay empty and compare equal, so
                // the same-variety prefix is chosen.
                if (matchesL.Count > 0 && matchesR.Count > 0)
                {
                    leftVariety = matchesL[0].Value;
                    rightVariety = matchesR[0].Value;
                }
            }

            // 交易所特殊处理
            string arbitrageType;
            // The result keeps the two input symbols as given; only the prefix depends on the
            // exchange and on whether the varieties match.
            if (exchange == Flight.Base.Exchange_F.CZCE)
            {
                arbitrageType = leftVariety == rightVariety ? "SPD" : "IPS";
            }
            else
            {
                arbitrageType = leftVariety == rightVariety ? "SP" : "SPC";
            }
            return $"{arbitrageType} {leftSymbol}&{rightSymbol}";
        }

        public static bool IsSameVariety(string leftSymbol, string rightSymbol)
        {
            if (string.IsNullOrEmpty(leftSymbol) || string.IsNullOrEmpty(rightSymbol))
            {
                return false;
            }

            string leftVariety = string.Empty, rightVariety = string.Empty;
            CodeModel leftStore, rightStore;

            leftStore = CodeModelHelper.GetCodeModel?.Invoke(leftSymbol.Trim());
            rightStore = CodeModelHelper.GetCodeModel?.Invoke(rightSymbol.Trim());

            if (leftStore != null && rightStore != null)
            {
                leftVariety = leftStore.VarietyCode;
                rightVariety = rightStore.VarietyCode;
                //大商所均价期货去掉 maf 前缀
                if (leftStore.MarketNumber == Privotec.Core.Markets.DaLianAvgFutures.ToString())
                {
                    // The variety is lowercased before "maf" is removed, so for these markets the
                    // compared variety is lowercase.
                    leftVariety = leftVariety.ToLower().Replace("maf", "");
                }
                if (rightStore.MarketNumber == Privotec.Core.Markets.DaLianAvgFutures.ToString())
                {
                    rightVariety = rightVariety.ToLower().Replace("maf", "");

                }
            }
            else
            {
                //正则兜底，可能拿不到
                var matchesL = Regex.Matches(leftSymbol, "[a-zA-Z]+");
                var matchesR = Regex.Matches(rightSymbol, "[a-zA-Z]+");
                // With no letters in either symbol, both varieties stay empty and the method
                // returns true, e.g. for "123" and "456".
                if (matchesL.Count > 0 && matchesR.Count > 0)
                {
                    leftVariety = matchesL[0].Value;
                    rightVariety = matchesR[0].Value;
                }
            }

            // Ordinal, case-sensitive comparison: through the regex fallback, "rb2501" and
            // "RB2505" give "rb" and "RB" and are not the same variety.
            return leftVariety.Equals(rightVariety);
        }

    }
}
