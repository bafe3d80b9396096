/*
 * Turns string enumeration names, such as "OffsetFlagType_Close", into the integer codes the
 * condition-order code works with, and also maps counter types to interface codes and decodes
 * Base64 text. Nearly every string mapper follows one pattern: null or empty input returns a
 * default at once, an exact, case-sensitive switch picks the code, and a name no case matches
 * keeps that same default. The slide-price and instrument-type mappers differ, returning -1 and 1u
 * as their defaults. The class keeps no state, so its methods can be called in any order and from
 * any thread.
 */
using System.Text;
using Flight.Base;
using Flight.Sdk.Condition;
using Privotec.Core;
using Privotec.Util.CryptoUtil;

namespace Flight.Sdk.Condition
{
    /// <summary>
    /// Has no fields; every member is static, so no instance is needed to use it.
    /// </summary>
    public class NewConditionConverter
    {
        /// <summary>
        /// 换仓方式枚举转换为数字
        /// </summary>
        /// <param name="repositionType">换仓方式枚举字符串</param>
        /// <returns>返回换仓方式枚举对应的数字</returns>
        public static int ConvertRepositionTypeEnumToInt(string repositionType)
        {
            //判断传入的参数是否为空，如果是返回0
            if (string.IsNullOrEmpty(repositionType))
            {
                // Null, empty and any unmatched name all give 0, which is also the code for
                // RepositionType_TimeInterval, so a missing type and an explicit time-interval
                // type give the same result.
                return 0;
            }
            //初始化返回值为0
            int value = 0;
            //根据传入的换仓方式枚举字符串来判断具体的换仓方式枚举值
            switch (repositionType)
            {
                case "RepositionType_TimeInterval":
                    value = 0;
                    break;
                case "RepositionType_FixedSpread":
                    value = 1;
                    break;
            }
            // The results equal the numeric values of RepositionType (TimeInterval 0, FixedSpread
            // 1). Matching is exact: for example, "repositiontype_fixedspread" in lower case
            // matches no case and returns 0.
            return value;
        }
        /// <summary>
        /// 时间条件单枚举到整数类型的转换方法
        /// </summary>
        /// <param name="timeVolumeCondition">时间条件单枚举</param>
        /// <returns>转换后的整数类型值</returns>
        public static int ConvertTimeVolumeConditionEnumToInt(string timeVolumeCondition)
        {
            //判断传入的参数是否为空，如果是返回0
            if (string.IsNullOrEmpty(timeVolumeCondition))
            {
                return 0;
            }

            // A name outside the three cases keeps this 0, the same code as
            // TimeVolumeCondition_FOK.
            int value = 0;
            switch (timeVolumeCondition)
            {
                case "TimeVolumeCondition_FOK":
                    value = 0;
                    break;
                case "TimeVolumeCondition_FAK":
                    value = 1;
                    break;
                case "TimeVolumeCondition_GFD":
                    value = 2;
                    break;
            }
            return value;
        }
        /// <summary>
        /// 条件单类型转换为数字
        /// </summary>
        /// <param name="conditionType">条件单类型字符串</param>
        /// <returns>返回转换后的数字</returns>
        public static int ConvertConditionTypeEnumToInt(string conditionType)
        {
            //如果条件类型为空，则返回0
            if (string.IsNullOrEmpty(conditionType))
            {
                return 0;
            }
            //初始化返回值为0
            int value = 0;
            //根据条件类型进行转换
            switch (conditionType)
            {
                // The results 0 to 3 are the same numbers as the four RepositionConditionType
                // values; an unmatched name gives 0, like ConditionType_Immediately.
                case "ConditionType_Immediately":
                    value = 0;
                    break;
                case "ConditionType_SpecifiedDate":
                    value = 1;
                    break;
                case "ConditionType_FollowMainContract":
                    value = 2;
                    break;
                case "ConditionType_ConditionSignal":
                    value = 3;
                    break;
            }
            return value;
        }


        /// <summary>
        /// 将换仓状态枚举转换为整数
        /// </summary>
        /// <param name="repositionStatus">换仓状态枚举</param>
        /// <returns>换仓状态的整数表示</returns>
        public static int ConvertRepositionStatusEnumToInt(string repositionStatus)
        {
            //判断换仓状态是否为空，如果为空返回0
            if (string.IsNullOrEmpty(repositionStatus))
            {
                return 0;
            }

            // An unmatched name keeps 0, the code for RepositionStatus_Init.
            int value = 0;
            switch (repositionStatus)
            {
                // The codes follow the RepositionStatus enum in order, so the result can be cast
                // to it. For example, "RepositionStatus_Ing" gives 4, which is
                // RepositionStatus.Execution, and "RepositionStatus_PendingStart" gives 2,
                // RepositionStatus.Triggered.
                case "RepositionStatus_Init":
                    value = 0;
                    break;
                case "RepositionStatus_Monitoring":
                    value = 1;
                    break;
                case "RepositionStatus_PendingStart":
                    value = 2;
                    break;
                case "RepositionStatus_Pause":
                    value = 3;
                    break;
                case "RepositionStatus_Ing":
                    value = 4;
                    break;
                case "RepositionStatus_Cancel":
                    value = 5;
                    break;
                case "RepositionStatus_End":
                    value = 6;
                    break;
            }
            return value;
        }
        /// <summary>
        /// 将换仓查询状态枚举字符串转换为数字
        /// </summary>
        /// <param name="repositionQueryStatus">换仓查询状态枚举字符串</param>
        /// <returns>返回换仓查询状态枚举对应的数字</returns>
        public static int ConvertRepositionQueryStatusEnumToInt(string repositionQueryStatus)
        {
            // Null or empty input, and any name outside the three cases, give 0, the same code as
            // RepositionQueryStatus_All.
            if (string.IsNullOrEmpty(repositionQueryStatus))
            {
                return 0;
            }
            int value = 0;
            switch (repositionQueryStatus)
            {
                case "RepositionQueryStatus_All":
                    value = 0;
                    break;
                case "RepositionQueryStatus_UnDone":
                    value = 1;
                    break;
                case "RepositionQueryStatus_Done":
                    value = 2;
                    break;
            }
            return value;
        }

        /// <summary>
        /// 把Direction枚举类型转成int类型
        /// </summary>
        /// <param name="strDirection">指令方式枚举类型的字符串</param>
        /// <returns>转换后的指令方式枚举类型数字</returns>
        public static int ConvertDirectionEnumToInt(string strDirection)
        {
            if (string.IsNullOrEmpty(strDirection))
            {
                return 0;
            }
            // The codes start at 1, so a result of 0 comes only from a null, empty or unrecognised
            // name and can be read as no direction matched.
            int value = 0;
            switch (strDirection)
            {
                case "ActionType_BUY":
                    value = 1;
                    break;
                case "ActionType_SELL":
                    value = 2;
                    break;
                case "ActionType_SUBSCRIBE":
                    value = 3;
                    break;
                case "ActionType_PURCHASE":
                    value = 4;
                    break;
                case "ActionType_REDEMPTION":
                    value = 5;
                    break;
                default:
                    break;
            }
            return value;
        }
        /// <summary>
        /// 把OrderPriceType枚举类型转成int类型
        /// </summary>
        /// <param name="strtype">委托价格类型枚举类型的字符串</param>
        /// <returns>转换后的委托价格类型枚举类型数字</returns>
        public static int ConvertOrderPriceTypeEnumToInt(string strtype)
        {
            // Null, empty and unmatched names all give 0, the same code as
            // OrderPriceType_AnyPrice.
            if (string.IsNullOrEmpty(strtype))
            {
                return 0;
            }
            int value = 0;
            switch (strtype)
            {
                case "OrderPriceType_AnyPrice":
                    value = 0;
                    break;
                case "OrderPriceType_LimitPrice":
                    value = 1;
                    break;
                // No name produces 2: the codes jump from LimitPrice 1 to BestPrice 3. The cases
                // from 3 to 16 are numbered in the order they are listed.
                case "OrderPriceType_BestPrice":
                    value = 3;
                    break;
                case "OrderPriceType_LastPrice":
                    value = 4;
                    break;
                case "OrderPriceType_LastPricePlusOneTicks":
                    value = 5;
                    break;
                case "OrderPriceType_LastPricePlusTwoTicks":
                    value = 6;
                    break;
                case "OrderPriceType_LastPricePlusThreeTicks":
                    value = 7;
                    break;
                case "OrderPriceType_AskPrice1":
                    value = 8;
                    break;
                case "OrderPriceType_AskPrice1PlusOneTicks":
                    value = 9;
                    break;
                case "OrderPriceType_AskPrice1PlusTwoTicks":
                    value = 10;
                    break;
                case "OrderPriceType_AskPrice1PlusThreeTicks":
                    value = 11;
                    break;
                case "OrderPriceType_BidPrice1":
                    value = 12;
                    break;
                case "OrderPriceType_BidPrice1PlusOneTicks":
                    value = 13;
                    break;
                case "OrderPriceType_BidPrice1PlusTwoTicks":
                    value = 14;
                    break;
                case "OrderPriceType_BidPrice1PlusThreeTicks":
                    value = 15;
                    break;
                case "OrderPriceType_FiveLevelPrice":
                    value = 16;
                    break;

                // Market price and over price come after the five-level price, as 17 and 18.
                case "OrderPriceType_MarketPrice":
                    value = 17;
                    break;
                case "OrderPriceType_OverPrice":
                    value = 18;
                    break;

                default:
                    break;
            }
            return value;
        }
        /// <summary>
        /// 把AoSlidePriceType枚举类型转成int类型
        /// </summary>
        /// <param name="strtype">滑价类型方式枚举类型的字符串</param>
        /// <param name="slideValue">滑价值</param>
        /// <returns>转换后的滑价类型方式枚举类型数字</returns>
        public static int ConvertOrderSlidePriceTypeEnumToInt(string strtype, double slideValue)
        {
            // A slide value of exactly 0 gives -1 even for a known type name. For example,
            // ("SlidePriceType_Direct", 0) returns -1, while ("SlidePriceType_Direct", 0.5)
            // returns 0.
            if (string.IsNullOrEmpty(strtype) || slideValue == 0)
            {
                return -1;
            }
            int value = 0;
            switch (strtype)
            {
                case "SlidePriceType_Direct":
                    value = 0;
                    break;
                case "SlidePriceType_Slippage":
                    value = 1;
                    break;
                // Here an unknown name gives -1 rather than 0, so 0 is kept for
                // SlidePriceType_Direct and -1 is the only result meaning no usable slide setting.
                default:
                    value = -1;
                    break;
            }
            return value;
        }
        /// <summary>
        /// 把InitFlag枚举类型转成int类型
        /// </summary>
        /// <param name="strFlag">初始状态标记枚举类型的字符串</param>
        /// <returns>转换后的初始状态标记枚举类型数字</returns>
        public static int ConvertInitFlagEnumToInt(string strFlag)
        {
            if (string.IsNullOrEmpty(strFlag))
            {
                return 0;
            }
            // An unmatched name keeps 0, the same code as InitFlag_Init, so only the exact string
            // "InitFlag_Pause" yields 1.
            int value = 0;
            switch (strFlag)
            {
                case "InitFlag_Init":
                    value = 0;
                    break;
                case "InitFlag_Pause":
                    value = 1;
                    break;
            }
            return value;
        }
        /// <summary>
        /// 把OffsetFlagType枚举类型转成int类型
        /// </summary>
        /// <param name="strFlag">开平标记枚举类型的字符串</param>
        /// <returns>转换后的开平标记方式枚举类型数字</returns>
        public static int ConvertOffsetFlagEnumToInt(string strFlag)
        {
            if (string.IsNullOrEmpty(strFlag))
            {
                return 0;
            }
            // Null, empty and unrecognised flags all give 0, the code for OffsetFlagType_Open, so
            // a misspelled close flag yields the open code.
            int value = 0;
            switch (strFlag)
            {
                case "OffsetFlagType_Open":
                    value = 0;
                    break;
                case "OffsetFlagType_Close":
                    value = 1;
                    break;
                case "OffsetFlagType_ForceClose":
                    value = 2;
                    break;
                case "OffsetFlagType_CloseToday":
                    value = 3;
                    break;
                case "OffsetFlagType_CloseYesterday":
                    value = 4;
                    break;
                case "OffsetFlagType_ForceOff":
                    value = 5;
                    break;
                case "OffsetFlagType_LocalForceClose":
                    value = 6;
                    break;
            }
            return value;
        }

        /// <summary>
        /// 条件单状态类型转为数字
        /// </summary>
        /// <param name="strStatus">条件单状态类型</param>
        /// <returns>数字</returns>
        public static int ConvertStatusEnumToInt(string strStatus)
        {
            if (string.IsNullOrEmpty(strStatus))
            {
                return 0;
            }
            // Null, empty and unmatched names give 0, the code for ConditionStatusType_INIT.
            int value = 0;
            switch (strStatus)
            {
                // Codes 0 to 6 equal the ConditionStatus values Running to OrderError. The codes
                // 10, 13, 14 and 15 equal Valid, HasOrder, Disabled and Deleted. Casting 11, from
                // ConditionStatusType_END, to ConditionStatus gives a value with no named member,
                // and no name produces 12.
                case "ConditionStatusType_INIT":
                    value = 0;
                    break;
                case "ConditionStatusType_PAUSE":
                    value = 1;
                    break;
                case "ConditionStatusType_TRIGGER":
                    value = 2;
                    break;
                case "ConditionStatusType_CANCEL":
                    value = 3;
                    break;
                case "ConditionStatusType_EXPIRE":
                    value = 4;
                    break;
                case "ConditionStatusType_ERROR":
                    value = 5;
                    break;
                case "ConditionStatusType_TRADE_ERROR":
                    value = 6;
                    break;
                case "ConditionStatusType_ING":
                    value = 10;
                    break;
                case "ConditionStatusType_END":
                    value = 11;
                    break;
                case "ConditionStatusType_TrigerAndEntrustFail":
                    value = 13;
                    break;
                case "ConditionStatusType_ExpirdAndCancelAndWrong":
                    value = 14;
                    break;
                case "ConditionStatusType_DELETE":
                    value = 15;
                    break;
                default:
                    break;
            }
            return value;
        }

        /// <summary>
        /// Base64解码为UTF8字符串
        /// </summary>
        /// <param name="encodeText">编码后的字符串</param>
        /// <returns>解码完的数据</returns>
        public static string DecodeBase64(string encodeText)
        {
            // The decode call sets nCount through ref, and nCount is then used as the byte count
            // of the decoded data.
            int nCount = 0;
            byte[] decoder = Cryptography.GarvitiaBase64Decode(encodeText, ref nCount);

            // Only the first nCount bytes of the array become UTF-8 text, so the text length
            // depends on nCount and not on decoder.Length.
            return Encoding.UTF8.GetString(decoder, 0, nCount);
        }

        /// <summary>
        /// 条件单类型装换成数字，用于接口
        /// </summary>
        /// <param name="counterType"></param>
        /// <returns></returns>
        public static int ConverterCounterTypeToInterfaceType(CounterType counterType)
        {
            // Needs no initial value, because every branch, including default, assigns it before
            // the return.
            int retType;

            // The mapped codes are HSTech 5, Ppx 6, Kiwoom 7 and NSHK 12.
            switch (counterType)
            {
                case CounterType.CounterTypeHSTech:
                    retType = 5;
                    break;
                case CounterType.CounterTypePpx:
                    retType = 6;
                    break;
                case CounterType.CounterTypeKiwoom:
                    retType = 7;
                    break;
                case CounterType.CounterTypeNSHK:
                    retType = 12;
                    break;
                // Any other counter type maps to 5, the same code as CounterTypeHSTech.
                default:
                    retType = 5;
                    break;
            }
            return retType;
        }

        /// <summary>
        /// Returns uint and defaults to 1u rather than 0. For example, "InstrumentType_Option"
        /// gives 2u, while null, empty, "InstrumentType_Future" and any other name give 1u.
        /// </summary>
        public static uint ConvertInstrumentTypeEnumToUInt(string strInstrument)
        {
            if (string.IsNullOrEmpty(strInstrument))
            {
                return 1u;
            }
            uint value = 1u;
            switch (strInstrument)
            {
                case "InstrumentType_Future":
                    value = 1u;
                    break;
                case "InstrumentType_Option":
                    value = 2u;
                    break;
            }
            return value;
        }
    }
}
