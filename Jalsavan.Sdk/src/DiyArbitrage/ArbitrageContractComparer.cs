/*
 * Orders arbitrage contracts by CreateTime text parsed as yyyy-MM-dd HH:mm:ss in the current
 * culture. A contract whose time fails to parse sorts before one whose time parses. An empty time
 * on either side, or two unparseable times, compare as equal.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Flight.Base;

namespace Jalsavan.Sdk.DiyArbitrage
{
    public class ArbitrageContractComparer : IComparer<ArbitrageContract>
    {
        /// <summary>
        /// 按创建时间排序
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public int Compare(ArbitrageContract x, ArbitrageContract y)
        {
            if (string.IsNullOrEmpty(x.CreateTime) || string.IsNullOrEmpty(y.CreateTime))
            {
                return 0;
            }

            DateTime dtA, dtB;
            const string timeFormat = "yyyy-MM-dd HH:mm:ss";
            //yyyy-MM-dd HH:mm:ss
            if (DateTime.TryParseExact(x.CreateTime, timeFormat, CultureInfo.CurrentCulture, DateTimeStyles.None, out dtA))
            {
                // When x parses but y does not, the result is 1, placing x after y; the final line
                // mirrors this with -1.
                if (DateTime.TryParseExact(y.CreateTime, timeFormat, CultureInfo.CurrentCulture, DateTimeStyles.None, out dtB))
                {
                    return DateTime.Compare(dtA, dtB);
                }
                //y数据转换失败
                return 1;
            }
            //x数据转换失败
            return DateTime.TryParseExact(y.CreateTime, timeFormat, CultureInfo.CurrentCulture, DateTimeStyles.None, out dtB) ? -1 : 0;
        }
    }
}
