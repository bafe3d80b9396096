/*
 * Maps an indicator name to a short ID string, or gives a chart-type ID when no name is supplied.
 * GetInditorID uppercases the name, matches it in a fixed switch whose cases return the public
 * constants declared below, and returns an empty string for any name it does not know. The values
 * are public const fields, so referencing assemblies compile them in, and changing one means
 * rebuilding those callers as well.
 */
using System;

namespace Privotec.DrawLineTool.Util
{
    public static class IndicatorKeyHelper
    {
        #region 指标key
        /// <summary>
        /// There are three outcomes. A null or empty key gives KLINE when isCandle is true and
        /// TREND otherwise, a known key gives its constant, and any other key gives "". For
        /// example, (true, "macd") uppercases to "MACD" and returns MACD; (false, null) returns
        /// TREND; (true, "abc") returns "".
        /// </summary>
        public static string GetInditorID(bool isCandle, string indicatorKey)
        {
            // isCandle is read only on this path; once a name is present it has no effect.
            if (!string.IsNullOrEmpty(indicatorKey))
            {
                // Uppercasing lets the Latin-letter cases match in any letter case, such as "kdj"
                // or "Short短线". Chinese characters have no case and pass through unchanged, so
                // those cases must match exactly. ToUpper follows the current culture.
                switch (indicatorKey.ToUpper())
                {
                    case "持仓量":
                        return 持仓量;
                    case "成交额":
                        return 成交额;
                    case "成交量":
                        return 成交量;
                    case "KDJ":
                        return KDJ;
                    case "MACD":
                        return MACD;
                    case "RSI":
                        return RSI;
                    case "WR":
                        return WR;
                    case "VR":
                        return VR;
                    case "KD":
                        return KD;
                    case "BIAS":
                        return BIAS;
                    case "DMA":
                        return DMA;
                    case "主力买卖":
                        return 主力买卖;
                    case "BOLL":
                        return BOLL;
                    case "SAR":
                        return SAR;
                    case "CCI":
                        return CCI;
                    case "DMI":
                        return DMI;
                    case "EXPMA":
                        return EXPMA;
                    case "ASI":
                        return ASI;
                    case "ARBR":
                        return ARBR;
                    case "OBV":
                        return OBV;
                    case "BBI":
                        return BBI;
                    case "TRIX":
                        return TRIX;
                    case "DPO":
                        return DPO;
                    case "ROC":
                        return ROC;
                    case "ADTM":
                        return ADTM;
                    case "基差":
                        return 基差;
                    case "一目均衡表演示":
                        return 一目均衡表演示;
                    case "B3612":
                        return B3612;
                    case "QHLSR":
                        return QHLSR;
                    case "RC":
                        return RC;
                    case "ZDZB":
                        return ZDZB;
                    case "CR":
                        return CR;
                    case "MICD":
                        return MICD;
                    case "RCCD":
                        return RCCD;
                    case "SRDM":
                        return SRDM;
                    case "MI":
                        return MI;
                    case "PSY":
                        return PSY;
                    case "DBCD":
                        return DBCD;
                    case "MTM":
                        return MTM;
                    case "SHORT短线":
                        return SHORT短线;
                    case "LON长线":
                        return LON长线;
                    case "陆股通资金":
                        return 陆股通资金;
                    case "陆股通持股":
                        return 陆股通持股;
                    case "融资融券":
                        return 融资融券;
                    case "成交对比":
                        return 成交对比;
                    case "大单成交量":
                        return 大单成交量;
                    case "新DMA":
                        return 新DMA;
                    case "ATR":
                        return ATR;
                    case "DDI":
                        return DDI;
                    case "跳动量":
                        return 跳动量;
                    // A miss yields an empty string rather than null, so callers detect it with an
                    // emptiness check.
                    default:
                        return "";
                }
            }
            else
            {
                if (isCandle) return KLINE;
                else return TREND;
            }
        }

        /// <summary>
        /// These two chart-type IDs are returned only when no indicator name is given.
        /// </summary>
        public const string TREND = "109C8";
        public const string KLINE = "C09C8";
        /// <summary>
        /// Each constant from here down is returned by the switch case with the same text. Adding
        /// an indicator needs both a constant and a case, and the case label must be written in
        /// uppercase, because the input is uppercased before matching.
        /// </summary>
        public const string 持仓量 = "20A9F";
        public const string 成交额 = "9C89DB";
        public const string 成交量 = "3089DA";
        public const string KDJ = "1A09C8";
        public const string MACD = "3E8C93";
        public const string RSI = "3009C8";
        public const string WR = "3109C8";
        public const string VR = "2C09C8";
        public const string KD = "80DAF";
        public const string BIAS = "3509C8";
        public const string DMA = "3F09CF";
        public const string 主力买卖 = "20C0D";
        public const string BOLL = "3D09CB";
        public const string SAR = "1609D3";
        public const string CCI = "3189D4";
        public const string DMI = "2609C8";
        public const string EXPMA = "2809C8";
        public const string ASI = "2E09C8";
        public const string ARBR = "2A09C8";
        public const string OBV = "2D09C8";
        public const string BBI = "1F09CF";
        public const string TRIX = "2909C8";
        public const string DPO = "50CCC";
        public const string ROC = "3309C8";
        public const string ADTM = "F09CE";
        public const string 基差 = "A0A11";
        public const string 一目均衡表演示 = "40A14";
        public const string B3612 = "40A12";
        public const string QHLSR = "40A11";
        public const string RC = "40A15";
        public const string ZDZB = "40A13";
        public const string CR = "2B09C8";
        public const string MICD = "609D0";
        public const string RCCD = "809D0";
        public const string SRDM = "1309D0";
        public const string MI = "1409D0";
        public const string PSY = "1489D5";
        public const string DBCD = "D09D0";
        public const string MTM = "E09CE";
        public const string SHORT短线 = "20AA7";
        public const string LON长线 = "1309CA";
        public const string 陆股通资金 = "20CB5";
        public const string 陆股通持股 = "20CD4";
        public const string 融资融券 = "309E2";
        public const string 成交对比 = "30CF4";
        /// <summary>
        /// 新DMA reuses the DMA value, so both names return the same ID, and changing DMA changes
        /// both.
        /// </summary>
        public const string 新DMA = DMA;
        /// <summary>
        /// 大单成交量 shares the value of 一目均衡表演示, so this ID cannot be mapped back to a single name.
        /// </summary>
        public const string 大单成交量 = 一目均衡表演示;
        public const string ATR = "2109CE";
        public const string DDI = "1109D0";
        public const string 跳动量 = "3109D8";
        #endregion
    }
}
