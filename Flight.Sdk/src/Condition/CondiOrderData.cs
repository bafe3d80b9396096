/*
 * Converts between the Chinese display strings of a condition-order form and the trading enums,
 * and supplies the option lists those forms show. Each pair of overloads maps one way and then
 * back. In each string-to-value direction, any unknown text falls back to a default, so a round
 * trip keeps its value only for texts the methods know. The class holds no state, and every method
 * builds a new list or result on each call.
 */
using Flight.Base;
using System;
using System.Collections.Generic;

namespace Flight.Sdk.Condition
{
    public class CondiOrderData
    {
        #region 买卖方向
        /// <summary>
        /// 委托类型
        /// </summary>
        public static List<string> GetOrderSideItems()
        {
            // Index 0 is buy and index 1 is sell, which matches the two results of GetOrderSide.
            return new List<string>() { "买入", "卖出" };
        }

        /// <summary>
        /// 通过委托类型转字符串
        /// </summary>
        /// <param name="orderSide">委托类型</param>
        /// <returns></returns>
        public static string GetOrderSide(OrderSide orderSide)
        {
            // Any value other than KDirectionSell shows as 买入, not just KDirectionBuy.
            return orderSide == OrderSide.KDirectionSell ? "卖出" : "买入";
        }

        /// <summary>
        /// 通过字符串获取委托类型
        /// </summary>
        /// <param name="msg">委托字符串</param>
        /// <returns></returns>
        public static OrderSide GetOrderSide(string msg)
        {
            // Only the exact text 卖出 gives a sell; null, empty or unknown text gives
            // KDirectionBuy.
            return msg == "卖出" ? OrderSide.KDirectionSell : OrderSide.KDirectionBuy;
        }

        /// <summary>
        /// 开平方向
        /// </summary>
        public static List<string> GetOffsetItems()
        {
            // The list has three entries, but GetOffset(string) turns every text other than 开仓
            // into KOffsetClose, 反手 included.
            return new List<string>() { "开仓", "平仓", "反手" };
        }
        /// <summary>
        /// 开平方向转字符串
        /// </summary>
        /// <param name="offset">开平方向</param> 
        public static string GetOffset(Offset offset)
        {
            // Every offset other than KOffsetOpen shows as 平仓.
            return offset == Offset.KOffsetOpen ? "开仓" : "平仓";
        }
        /// <summary>
        /// 字符串转开平方向
        /// </summary>
        /// <param name="msg">开平方向字符串</param>
        public static Offset GetOffset(string msg)
        {
            return msg == "开仓" ? Offset.KOffsetOpen : Offset.KOffsetClose;
        }
        #endregion

        #region 委托类型
        public static List<OrderType> GetOrderTypes(ConditionType conditionType= ConditionType.Price)
        {
            // The order matches GetOrderTypeItems, so an index picked in the item list selects the
            // matching type here: 0 对手价 is KOrderOpponent and 3 市价 is KOrderClosePrice.
            // KOrderLimitPrice is in neither list, though both GetOrderType overloads map it to
            // and from 指定价.
            return new List<OrderType>() { OrderType.KOrderOpponent, OrderType.KOrderLatestPrice,
                 OrderType.KOrderQueueBest, OrderType.KOrderClosePrice, OrderType.KOrderOverPrice };
        }
        public static List<string> GetOrderTypeItems(ConditionType conditionType= ConditionType.Price)
        {
            return new List<string>() { "对手价", "最新价", "排队价",  "市价" , "超价" };
        }

        /// <summary>
        /// 按照 单子委托类型 转换
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        public static OrderType GetOrderType(string msg)
        {

            // Unknown text, null included, falls to KOrderOpponent. That is the same default
            // GetOrderType(OrderType) uses for unknown values, so both directions agree on 对手价.
            switch (msg)
            {
                case "最新价": return OrderType.KOrderLatestPrice;
                case "对手价": return OrderType.KOrderOpponent;
                case "排队价": return OrderType.KOrderQueueBest;
                case "市价": return OrderType.KOrderClosePrice;
                case "指定价": return OrderType.KOrderLimitPrice;
                case "超价": return OrderType.KOrderOverPrice;
                default:
                    return OrderType.KOrderOpponent;
            }
        }

        public static string GetOrderType(OrderType orderType)
        {
            switch (orderType)
            {
                case OrderType.KOrderLimitPrice: return "指定价";
                case OrderType.KOrderOpponent: return "对手价";
                case OrderType.KOrderQueueBest: return "排队价";
                case OrderType.KOrderClosePrice: return "市价";
                case OrderType.KOrderLatestPrice: return "最新价";
                case OrderType.KOrderOverPrice: return "超价";
                default:
                    return "对手价";
            }
        }

        public static List<string> GetStopTypeItems()
        {
            // The display text comes from each value's enum description, not from GetStopType.
            // Only the four combined kinds appear here, while both GetStopType overloads also map
            // the separate loss and profit kinds.
            return new List<string>() {
                StopOrderType.None.GetEnumDescription(),
                StopOrderType.LimitStopOrder.GetEnumDescription(),
                StopOrderType.PriceStopOrder.GetEnumDescription(),
                StopOrderType.DynamicTrack.GetEnumDescription(),
            };
        }
        /// <summary>
        /// 按照 条件单单子类型 转换
        /// </summary>
        /// <param name="stopOrderType"></param>
        /// <returns></returns>
        public static string GetStopType(StopOrderType stopOrderType)
        {
            switch (stopOrderType)
            {
                case StopOrderType.None: return "不设置";
                case StopOrderType.LimitStopOrder: return "限价止损止盈";
                case StopOrderType.LimitStopLoss: return "限价止损";
                case StopOrderType.LimitStopProfit: return "限价止盈";
                case StopOrderType.PriceStopOrder: return "指定价格止损止盈";
                case StopOrderType.PriceStopLoss: return "指定价格止损";
                case StopOrderType.PriceStopProfit: return "指定价格止盈";
                case StopOrderType.DynamicTrack: return "动态追踪";
                default:
                    // Any other type displays as "不设置".
                    return "不设置";
            }
        }
        /// <summary>
        /// 按照 条件单单子类型 转换
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        public static StopOrderType GetStopType(string msg)
        {
            // Each exact text produced by GetStopType(StopOrderType) maps back to its value;
            // anything else, null included, gives StopOrderType.None.
            switch (msg)
            {
                case "不设置": return StopOrderType.None;
                case "限价止损止盈": return StopOrderType.LimitStopOrder;
                case "限价止损": return StopOrderType.LimitStopLoss;
                case "限价止盈": return StopOrderType.LimitStopProfit;
                case "指定价格止损止盈": return StopOrderType.PriceStopOrder;
                case "指定价格止损": return StopOrderType.PriceStopLoss;
                case "指定价格止盈": return StopOrderType.PriceStopProfit;
                case "动态追踪": return StopOrderType.DynamicTrack;
                default:
                    return StopOrderType.None;
            }
        }
        #endregion

        #region 有效天数
        /// <summary>
        /// 有效天数
        /// </summary>
        public static List<string> GetValidDaysItems()
        {
            // GetValidDay(string) turns these texts into the day counts 1, 10, 30 and 365.
            return new List<string>() { "当前交易日有效", "10日", "30日", "永久有效" };
        }

        public static List<int> GetValidDays()
        {
            return new List<int>() { 1, 10, 30, 60};
        }

        /// <summary>
        /// 获取有效日期
        /// </summary>
        /// <param name="msg">当前交易日有效、10日、30日、永久有效</param>
        /// <returns></returns>
        public static int GetValidDay(string msg)
        {
            // The two fixed texts are matched first. Any other text has 日 removed and is parsed,
            // so 10日 gives 10 and 90日 gives 90.
            if (msg == "当前交易日有效")
                return 1;
            if (msg == "永久有效")
                return 365;
            else
            {
                // A failed parse leaves validDay at 0, so unknown text returns 0 instead of
                // throwing.
                _ = int.TryParse(msg.Replace("日", ""), out int validDay);
                return validDay;
            }
        }

        /// <summary>
        /// 当日有效 ，10日有效，30日有效，60日有效
        /// </summary>
        public static string GetValidDay(int validDays)
        {
            // Only 1, 10, 30, 60, 90 and 365 have their own text. Any other count, such as 5,
            // shows as 当前交易日有效 and reads back through GetValidDay(string) as 1.
            switch (validDays)
            {
                case 1: return "当前交易日有效";
                case 10: return validDays.ToString() + "日";
                case 30: return validDays.ToString() + "日";
                case 60: return validDays.ToString() + "日";
                case 90: return validDays.ToString() + "日";
                case 365: return "永久有效";
                default:
                    return "当前交易日有效";
            }
        }
        #endregion

    }
}
