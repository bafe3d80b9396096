/*
 * Recognises combination symbols by their text prefix, and finds where one instrument sits among
 * the legs of such a symbol; both work only on the string, with no lookup.
 */
using System;
using System.Linq;
using Privotec.Util;

namespace Jalsavan.Sdk
{
    public static class ArbitrageHelper
    {
        /// <summary>
        /// 是否是组合合约
        /// </summary>
        /// <param name="symbol"></param>
        /// <returns></returns>
        public static bool IsCombineSymbol(string symbol)
        {
            // Null or empty text is never a combination symbol.
            if (string.IsNullOrEmpty(symbol))
            {
                return false;
            }
            // The prefix checks are case-sensitive and include the trailing space, so "SP" alone
            // or "sp x" returns false.
            if (symbol.StartsWith("SP ") ||
                symbol.StartsWith("SPC ") ||
                symbol.StartsWith("SPD ") ||
                symbol.StartsWith("IPS "))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 如果取不到，只能SP开头的支持
        /// </summary>
        /// <param name="combInstrumentID"></param>
        /// <param name="instrumentID"></param>
        /// <returns></returns>
        public static int GetLegID(string combInstrumentID, string instrumentID)
        {
            int id = -1;
            try
            {
                if (!string.IsNullOrEmpty(combInstrumentID))
                {
                    // Takes the second space-separated token and splits it on '&'; for "SP A&B"
                    // with instrumentID "B" the legs are [A, B] and the result is 1. Text without
                    // a space throws here, which the catch logs, leaving -1; a leg that is not
                    // found also gives -1.
                    var instruments = combInstrumentID.Split(' ')[1].Split('&').ToList();
                    id = instruments.IndexOf(instrumentID);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogError($"{ex.ToString()} combInstrumentID:{combInstrumentID} instrumentID:{instrumentID}");
            }

            return id;
        }
    }
}
