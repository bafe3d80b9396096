/*
 * Turns enum-name strings of the form "Prefix_Name" into the integer codes used for condition
 * orders, repositioning orders and related fields, with one static method per field kind. It also
 * decodes Base64 text to UTF-8 and maps a CounterType to an interface code. Each method is
 * stateless and independent, so callers pick the one that matches the field. Empty or unrecognized
 * input falls back to a default, usually 0, 1 for instrument type and -1 for slide price type.
 * That default often equals a real member's code, so the result alone cannot tell missing input
 * from that member.
 */
using Flight.Base;
using Privotec.Util.CryptoUtil;
using System;
using System.Text;

namespace Flight.TradeCenter
{
    /// <summary>
    /// 维度转换
    /// </summary>
    public class NewConditionConverter
    {
        /// <summary>
        /// 追价类型转int RepositionType
        /// </summary>
        /// <param name="repositionType"></param>
        /// <returns></returns>
        public static int ConvertRepositionTypeEnumToInt(string repositionType)
        {
            // Null and empty both return 0, the same code as "RepositionType_TimeInterval", so
            // from the result a caller cannot tell a missing type from the time-interval type.
            if (string.IsNullOrEmpty(repositionType))
                return 0;
            var ret = 0;
            // Matching is exact and case-sensitive, so any other string, such as
            // "repositiontype_fixedspread", leaves ret at the 0 set above.
            switch (repositionType)
            {
                case "RepositionType_TimeInterval":
                    ret = 0;
                    break;
                case "RepositionType_FixedSpread":
                    ret = 1;
                    break;
            }

            return ret;
        }
        /// <summary>
        /// 指令相对条件停止后下单委托类型转int  TimeVolumeCondition
        /// </summary>
        /// <param name="timeVolumeCondition"></param>
        /// <returns></returns>
        public static int ConvertTimeVolumeConditionEnumToInt(string timeVolumeCondition)
        {
            // Empty input and any unlisted string both yield 0, which is also the FOK code;
            // "TimeVolumeCondition_GFD" gives 2, the highest value this method returns.
            if (string.IsNullOrEmpty(timeVolumeCondition))
                return 0;
            var ret = 0;
            switch (timeVolumeCondition)
            {
                case "TimeVolumeCondition_FOK":
                    ret = 0;
                    break;
                case "TimeVolumeCondition_FAK":
                    ret = 1;
                    break;
                case "TimeVolumeCondition_GFD":
                    ret = 2;
                    break;
            }

            return ret;
        }
        /// <summary>
        /// 启动条件类型转int ConditionType
        /// </summary>
        /// <param name="conditionType"></param>
        /// <returns></returns>
        public static int ConvertConditionTypeEnumToInt(string conditionType)
        {
            // Null or empty input falls back to 0, the "ConditionType_Immediately" code, so an
            // absent condition type reads as immediate; unlisted strings do the same through the
            // initial ret.
            if (string.IsNullOrEmpty(conditionType))
                return 0;
            var ret = 0;
            switch (conditionType)
            {
                case "ConditionType_Immediately":
                    ret = 0;
                    break;
                case "ConditionType_SpecifiedDate":
                    ret = 1;
                    break;
                case "ConditionType_FollowMainContract":
                    ret = 2;
                    break;
                case "ConditionType_ConditionSignal":
                    ret = 3;
                    break;
            }

            return ret;
        }
        /// <summary>
        /// 追价委托状态转int RepositionStatus
        /// </summary>
        /// <param name="repositionStatus"></param>
        /// <returns></returns>
        public static int ConvertRepositionStatusEnumToInt(string repositionStatus)
        {
            if (string.IsNullOrEmpty(repositionStatus))
                return 0;
            var ret = 0;
            // Codes run from 0 to 6 in the order of the cases below; an unknown status, like an
            // empty one, returns 0, which equals "RepositionStatus_Init".
            switch (repositionStatus)
            {
                case "RepositionStatus_Init":
                    ret = 0;
                    break;
                case "RepositionStatus_Monitoring":
                    ret = 1;
                    break;
                case "RepositionStatus_PendingStart":
                    ret = 2;
                    break;
                case "RepositionStatus_Pause":
                    ret = 3;
                    break;
                case "RepositionStatus_Ing":
                    ret = 4;
                    break;
                case "RepositionStatus_Cancel":
                    ret = 5;
                    break;
                case "RepositionStatus_End":
                    ret = 6;
                    break;
            }

            return ret;
        }
        /// <summary>
        /// 追价查询委托状态转int RepositionQueryStatus
        /// </summary>
        /// <param name="repositionQueryStatus"></param>
        /// <returns></returns>
        public static int ConvertRepositionQueryStatusEnumToInt(string repositionQueryStatus)
        {
            if (string.IsNullOrEmpty(repositionQueryStatus))
                return 0;
            var ret = 0;
            // "RepositionQueryStatus_All" maps to 0, so empty or unrecognized input also yields
            // the all-orders query code.
            switch (repositionQueryStatus)
            {
                case "RepositionQueryStatus_All":
                    ret = 0;
                    break;
                case "RepositionQueryStatus_UnDone":
                    ret = 1;
                    break;
                case "RepositionQueryStatus_Done":
                    ret = 2;
                    break;
            }

            return ret;
        }
        /// <summary>
        /// 操作类型ActionType
        /// </summary>
        /// <param name="strDirection"></param>
        /// <returns></returns>
        public static int ConvertDirectionEnumToInt(string strDirection)
        {
            // Unlike most converters here, no named value maps to 0 because the codes start at 1
            // for buy, so a result of 0 marks only empty or unrecognized input.
            if (string.IsNullOrEmpty(strDirection))
                return 0;
            var ret = 0;
            switch (strDirection)
            {
                case "ActionType_BUY":
                    ret = 1;
                    break;
                case "ActionType_SELL":
                    ret = 2;
                    break;
                case "ActionType_SUBSCRIBE":
                    ret = 3;
                    break;
                case "ActionType_PURCHASE":
                    ret = 4;
                    break;
                case "ActionType_REDEMPTION":
                    ret = 5;
                    break;
            }

            return ret;
        }


        /// <summary>
        /// 委托价格类型OrderPriceType转int  
        /// </summary>
        /// <param name="strtype"></param>
        /// <returns></returns>
        public static int ConvertOrderPriceTypeEnumToInt(string strtype)
        {
            if (string.IsNullOrEmpty(strtype))
                return 0;
            var ret = 0;
            // The codes skip 2, and no input yields it; for example
            // "OrderPriceType_AskPrice1PlusTwoTicks" gives 10, while unknown or empty input gives
            // 0, the same as the any-price code.
            switch (strtype)
            {
                case "OrderPriceType_AnyPrice":
                    ret = 0; //任意价
                    break;
                case "OrderPriceType_LimitPrice":
                    ret = 1; //限价单
                    break;
                case "OrderPriceType_BestPrice":
                    ret = 3;  //最优价
                    break;
                case "OrderPriceType_LastPrice":
                    ret = 4; //最新价
                    break;
                case "OrderPriceType_LastPricePlusOneTicks":
                    ret = 5; //最新价浮动上浮1个ticks
                    break;
                case "OrderPriceType_LastPricePlusTwoTicks":
                    ret = 6; //最新价浮动上浮2个ticks
                    break;
                case "OrderPriceType_LastPricePlusThreeTicks":
                    ret = 7; //最新价浮动上浮3个ticks
                    break;
                case "OrderPriceType_AskPrice1":
                    ret = 8; //卖一价
                    break;
                case "OrderPriceType_AskPrice1PlusOneTicks":
                    ret = 9; //卖一价浮动上浮1个ticks
                    break;
                case "OrderPriceType_AskPrice1PlusTwoTicks":
                    ret = 10; //卖一价浮动上浮2个ticks
                    break;
                case "OrderPriceType_AskPrice1PlusThreeTicks":
                    ret = 11; //卖一价浮动上浮3个ticks
                    break;
                case "OrderPriceType_BidPrice1":
                    ret = 12; //买一价
                    break;
                case "OrderPriceType_BidPrice1PlusOneTicks":
                    ret = 13;//买一价浮动上浮1个ticks
                    break;
                case "OrderPriceType_BidPrice1PlusTwoTicks":
                    ret = 14; //买一价浮动上浮2个ticks
                    break;
                case "OrderPriceType_BidPrice1PlusThreeTicks":
                    ret = 15; //买一价浮动上浮3个ticks
                    break;
                case "OrderPriceType_FiveLevelPrice":
                    ret = 16; //五档价
                    break;
                case "OrderPriceType_MarketPrice":
                    ret = 17; //对手价
                    break;
                case "OrderPriceType_OverPrice":
                    ret = 18; //市价单
                    break;
            }

            return ret;
        }

        /// <summary>
        /// 委托滑点价格类型OrderPriceType转int  
        /// </summary>
        /// <param name="strtype"></param>
        /// <returns></returns>
        public static int ConvertOrderSlidePriceTypeEnumToInt(string strtype, double slideValue)
        {
            // Returns -1 both when the type is empty and when slideValue is exactly 0.0, so a zero
            // slide counts as no slide whatever the type; the comparison is exact, so a small
            // nonzero value such as 0.0001 still reaches the switch.
            if (String.IsNullOrEmpty(strtype) || (slideValue == 0.0))
                return -1;
            // Example: ("SlidePriceType_Slippage", 2.0) returns 1 and ("SlidePriceType_Direct",
            // 5.0) returns 0, while an unlisted type drops to the -1 below; here 0 is a real code
            // and only -1 means not set.
            switch (strtype)
            {
                case "SlidePriceType_Direct":
                    return 0; //直接输入                    
                case "SlidePriceType_Slippage":
                    return 1; //按滑点数            
            }

            return -1;
        }
        /// <summary>
        /// 初始化方式
        /// </summary>
        /// <param name="strFlag"></param>
        /// <returns></returns>
        public static int ConvertInitFlagEnumToInt(string strFlag)
        {
            // Empty or unknown flags yield 0, the "InitFlag_Init" code; only "InitFlag_Pause"
            // produces 1.
            if (string.IsNullOrEmpty(strFlag))
                return 0;
            var ret = 0;
            switch (strFlag)
            {
                case "InitFlag_Init":
                    ret = 0;
                    break;
                case "InitFlag_Pause":
                    ret = 1;
                    break;
            }

            return ret;
        }
        /// <summary>
        /// 委托开平标识OffsetFlagType转int  
        /// </summary>
        /// <param name="strFlag"></param>
        /// <returns></returns>
        public static int ConvertOffsetFlagEnumToInt(string strFlag)
        {
            if (string.IsNullOrEmpty(strFlag))
                return 0;
            var ret = 0;
            // Codes 0 to 6 follow the case order below, and unknown or empty flags collapse to 0,
            // the open code.
            switch (strFlag)
            {
                case "OffsetFlagType_Open":
                    ret = 0;  //开仓,当为上期所或能源中心，并且配置了提前平今仓（nFrontReserved1=2）时，将下开仓单                    
                    break;
                case "OffsetFlagType_Close":
                    ret = 1;//平仓, 当为上期所的合约时，该指令会被拒绝
                    break;
                case "OffsetFlagType_ForceClose":
                    ret = 2;//强平, 当撤单次数超过3次，并且超过1000个报单的时候，不能下此指令
                    break;
                case "OffsetFlagType_CloseToday":
                    ret = 3;//平今，当SCEClose配置为true时，平今会转换为强平，防止场外期权/期货期权/标准券合约误使用平今引发的流控问题
                    break;
                case "OffsetFlagType_CloseYesterday":
                    ret = 4;//平昨
                    break;
                case "OffsetFlagType_ForceOff":
                    ret = 5;//强减
                    break;
                case "OffsetFlagType_LocalForceClose":
                    ret = 6;//本地强平
                    break;
            }

            return ret;
        }
        /// <summary>
        /// 状态  
        /// </summary>
        /// <param name="strStatus"></param>
        /// <returns></returns>
        public static int ConvertStatusEnumToInt(string strStatus)
        {
            if (string.IsNullOrEmpty(strStatus))
                return 0;
            // Each case returns directly; the codes jump from 6 to 10 and from 11 to 13, so 7, 8,
            // 9 and 12 never come out of this method.
            switch (strStatus)
            {
                case "ConditionStatusType_INIT":
                    return 0;
                case "ConditionStatusType_PAUSE":
                    return 1;
                case "ConditionStatusType_TRIGGER":
                    return 2;
                case "ConditionStatusType_CANCEL":
                    return 3;
                case "ConditionStatusType_EXPIRE":
                    return 4;
                case "ConditionStatusType_ERROR":
                    return 5;
                case "ConditionStatusType_TRADE_ERROR":
                    return 6;
                case "ConditionStatusType_ING":
                    return 10;
                case "ConditionStatusType_END":
                    return 11;
                case "ConditionStatusType_TrigerAndEntrustFail":
                    return 13;
                case "ConditionStatusType_ExpirdAndCancelAndWrong":
                    return 14;
                case "ConditionStatusType_DELETE":
                    return 15;
            }

            // Any string not listed above ends here with 0, which cannot be told apart from
            // "ConditionStatusType_INIT".
            return 0;
        }
        /// <summary>
        /// base解密
        /// </summary>
        /// <param name="encodeText"></param>
        /// <returns></returns>
        public static string DecodeBase64(string encodeText)
        {
            // len is passed by reference to the decode call, and only the first len bytes of the
            // returned array are then read as UTF-8 text, so bytes past len are not part of the
            // result.
            int len = 0;
            var bytes = Cryptography.GarvitiaBase64Decode(encodeText, ref len);
            return Encoding.UTF8.GetString(bytes, 0, len);
        }

        /// <summary>
        /// Simple, complex, condition-order and order-relative counters map to 5, 6, 7 and 12; any
        /// other CounterType member takes the default and also gets 5, the same as SimpleCondition.
        /// </summary>
        public static int ConverterCounterTypeToInterfaceType(CounterType counterType)
        {
            switch (counterType)
            {
                case CounterType.SimpleCondition:
                    return 5;
                case CounterType.ComplexCondition:
                    return 6;
                case CounterType.ConditionOrder:
                    return 7;
                case CounterType.OrderRelativeCondition:
                    return 12;
                default:
                    return 5;
            }

        }

        /// <summary>
        /// Returns uint and defaults to 1 rather than 0, so null, empty or unknown strings give the
        /// future code 1, and only "InstrumentType_Option" gives 2.
        /// </summary>
        public static uint ConvertInstrumentTypeEnumToUInt(string strInstrument)
        {
            if (string.IsNullOrEmpty(strInstrument))
                return 1;
            uint ret = 1;
            switch (strInstrument)
            {
                case "InstrumentType_Future":
                    ret = 1;
                    break;
                case "InstrumentType_Option":
                    ret = 2;
                    break;
            }

            return ret;
        }
    }
}
