/*
 * Derives a futures contract's leverage from the main trade caller's margin ratio, and returns -1
 * for a blank symbol, no main caller, a non-futures contract or no margin data.
 */
using Flight.Base;
using Flight.Quote;
using Flight.TradeCenter.DataCenter;
using Flight.TradeCore;
using Privotec.Util;
using System;
using System.Collections.Concurrent;
using Jalsavan.Sdk;

namespace Flight.TradeCenter
{
    /// <summary>
    /// 交易数据助手
    /// </summary>
    public class TradeDataAssist
    {
        /// <summary>
        /// 获取杠杆
        /// </summary>
        public static async System.Threading.Tasks.Task<double> GetLeverage(string symbol)
        {
            if (string.IsNullOrWhiteSpace(symbol) || TradeCallerManager.Main == null)
            {
                return -1;
            }

            Code_F code = new Code_F(symbol);
            if (code.ProductClass != ProductClass.Futures)
            {
                return -1;
            }

            ContractMargin cm = await TradeCallerManager.Main.GetContractMargin(code);
            if (cm == null)
            {
                return -1;
            }

            // Leverage is the reciprocal of the long money ratio, so a ratio of 0.12 gives 8.33
            // after rounding to two places.
            return Math.Round(1.0.Divide(cm.LongMarginRatioByMoney), 2);
        }
    }
}
