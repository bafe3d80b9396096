/*
 * Converts order settings between enums and the Chinese labels shown to users, and defines the
 * records that carry conditional orders, stop orders and account details. CondiOrderData's static
 * methods come in pairs: list methods supply option labels, and string or enum overloads map one
 * way or the other. For unknown input these overloads return a fixed default instead of throwing;
 * the exception is GetValidDay(string), which throws on null. CondiOrderInfo and StopOrderInfo are
 * protobuf-net contracts whose ProtoMember numbers fix the wire layout. A condition order holds
 * its stop orders in StopOrders, CondiRelativeOrderInfo bundles both, and AccountInfo has no
 * serializer attributes.
 */
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Flight.Base
{
    /// <summary>
    /// Stateless label tables: every method is static and either builds a new list or returns a
    /// string literal, so callers may change returned lists freely.
    /// </summary>
    public class CondiOrderData
    {
        /// <summary>
        /// 订单方向 - 包含买入 / 卖出
        /// </summary>
        /// <returns></returns>
        public static List<string> GetOrderSideItems()
        {
            // Index 0 is buy and index 1 is sell. GetOrderSide(string) maps any text other than
            // "卖出" back to Buy.
            List<string> list = new List<string>();
            list.Add("买入");
            list.Add("卖出");

            return list;
        }

        /// <summary>
        /// Only OrderSide.Sell yields the sell label; every other value, including a number outside
        /// the enum, yields "买入".
        /// </summary>
        public static string GetOrderSide(OrderSide orderSide)
        {
            if (orderSide == OrderSide.Sell)
            {
                return "卖出";
            }
            else
            {
                return "买入";
            }

        }

        /// <summary>
        /// Uses an exact string match, so null, empty or unknown text returns OrderSide.Buy.
        /// </summary>
        public static OrderSide GetOrderSide(string msg)
        {
            if (msg == "卖出")
            {
                return OrderSide.Sell;
            }
            else
            {
                return OrderSide.Buy;
            }
        }

        /// <summary>
        /// 订单开平仓 - 包含开仓 / 平仓 / 反手
        /// </summary>
        /// <returns></returns>
        public static List<string> GetOffsetItems()
        {
            // The third option "反手" has no enum of its own here. GetOffset(string) maps it, like
            // any text other than "开仓", to Offset.Close.
            List<string> list = new List<string>();
            list.Add("开仓");
            list.Add("平仓");
            list.Add("反手");

            return list;
        }

        /// <summary>
        /// Two-way split: Offset.Open gives "开仓" and every other Offset value gives "平仓", so "反手"
        /// is never produced from an enum.
        /// </summary>
        public static string GetOffset(Offset offset)
        {
            if (offset == Offset.Open)
            {
                return "开仓";
            }
            else
            {
                return "平仓";
            }
        }

        /// <summary>
        /// 订单开平仓 - 包含开仓 / 平仓
        /// </summary>
        /// <returns></returns>
        public static Offset GetOffset(string msg)
        {
            // For example, "反手", "平仓" or null all fall through to Offset.Close.
            if (msg == "开仓")
            {
                return Offset.Open;
            }
            else
            {
                return Offset.Close;
            }
        }

        /// <summary>
        /// Returns the same five order types, in the same order, as GetOrderTypeItems returns
        /// labels, so index i of one list matches index i of the other. OrderType.LMT is in neither
        /// list.
        /// </summary>
        public static List<OrderType> GetOrderTypes(ConditionType conditionType = ConditionType.Price)
        {
            List<OrderType> list = new List<OrderType>();
            list.Add(OrderType.CPT);
            list.Add(OrderType.LAST);
            list.Add(OrderType.LINE);
            list.Add(OrderType.MKT);
            list.Add(OrderType.OVER);

            return list;
        }

        /// <summary>
        /// Labels follow the order of GetOrderTypes. Reorder both lists together, or a selected
        /// index maps to the wrong type.
        /// </summary>
        public static List<string> GetOrderTypeItems(ConditionType conditionType = ConditionType.Price)
        {
            List<string> list = new List<string>();
            list.Add("对手价");
            list.Add("最新价");
            list.Add("排队价");
            list.Add("市价");
            list.Add("超价");
            return list;
        }

        /// <summary>
        /// Also accepts "指定价" for OrderType.LMT, although neither list offers it. Unknown text and
        /// null return OrderType.CPT through the default branch.
        /// </summary>
        public static OrderType GetOrderType(string msg)
        {
            switch (msg)
            {
                case "最新价":
                    return OrderType.LAST;
                case "对手价":
                    return OrderType.CPT;
                case "排队价":
                    return OrderType.LINE;
                case "市价":
                    return OrderType.MKT;
                case "指定价":
                    return OrderType.LMT;
                case "超价":
                    return OrderType.OVER;
                default:
                    return OrderType.CPT;
            }
        }

        /// <summary>
        /// Inverse of GetOrderType(string) for all six named types; any other value falls back to
        /// the "对手价" label.
        /// </summary>
        public static string GetOrderType(OrderType orderType)
        {
            switch (orderType)
            {
                case OrderType.LMT:
                    return "指定价";
                case OrderType.CPT:
                    return "对手价";
                case OrderType.LINE:
                    return "排队价";
                case OrderType.MKT:
                    return "市价";
                case OrderType.LAST:
                    return "最新价";
                case OrderType.OVER:
                    return "超价";
                default:
                    return "对手价";
            }
        }

        /// <summary>
        /// Labels come from GetEnumDescription rather than the literals that GetStopType(string)
        /// matches. An item passed back therefore resolves to its enum only if each description
        /// equals the literal there. LimitStopLoss, LimitStopProfit, PriceStopLoss and
        /// PriceStopProfit are converted by GetStopType but are not listed.
        /// </summary>
        public static List<string> GetStopTypeItems()
        {
            List<string> list = new List<string>();
            list.Add(StopOrderType.None.GetEnumDescription());
            list.Add(StopOrderType.LimitStopOrder.GetEnumDescription());
            list.Add(StopOrderType.PriceStopOrder.GetEnumDescription());
            list.Add(StopOrderType.DynamicTrack.GetEnumDescription());
            return list;
        }

        /// <summary>
        /// 止盈止损枚举转换为文字消息
        /// </summary>
        /// <param name="stopOrderType"></param>
        /// <returns></returns>
        public static string GetStopType(StopOrderType stopOrderType)
        {
            // One label per named StopOrderType. GetStopType(string) holds the same pairs in
            // reverse, so a label change must be made in both switches.
            switch (stopOrderType)
            {
                case StopOrderType.None:
                    return "不设置";
                case StopOrderType.LimitStopOrder:
                    return "限价止损止盈";
                case StopOrderType.LimitStopLoss:
                    return "限价止损";
                case StopOrderType.LimitStopProfit:
                    return "限价止盈";
                case StopOrderType.PriceStopOrder:
                    return "指定价格止损止盈";
                case StopOrderType.PriceStopLoss:
                    return "指定价格止损";
                case StopOrderType.PriceStopProfit:
                    return "指定价格止盈";
                case StopOrderType.DynamicTrack:
                    return "动态追踪";
                default:
                    return "不设置";
            }
        }

        /// <summary>
        /// 止盈止损文字转换为枚举消息
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        public static StopOrderType GetStopType(string msg)
        {
            // Unknown text and null both give StopOrderType.None, the same result as "不设置".
            switch (msg)
            {
                case "不设置":
                    return StopOrderType.None;
                case "限价止损止盈":
                    return StopOrderType.LimitStopOrder;
                case "限价止损":
                    return StopOrderType.LimitStopLoss;
                case "限价止盈":
                    return StopOrderType.LimitStopProfit;
                case "指定价格止损止盈":
                    return StopOrderType.PriceStopOrder;
                case "指定价格止损":
                    return StopOrderType.PriceStopLoss;
                case "指定价格止盈":
                    return StopOrderType.PriceStopProfit;
                case "动态追踪":
                    return StopOrderType.DynamicTrack;
                default:
                    return StopOrderType.None;
            }
        }

        /// <summary>
        /// 条件单有效天数
        /// </summary>
        /// <returns></returns>
        public static List<string> GetValidDaysItems()
        {
            // Labels pass through GetValidDay(string): "当前交易日有效" becomes 1, "10日" and "30日" parse
            // to 10 and 30, and "永久有效" becomes 365.
            List<string> list = new List<string>();
            list.Add("当前交易日有效");
            list.Add("10日");
            list.Add("30日");
            list.Add("永久有效");
            return list;
        }

        /// <summary>
        /// Plain day counts. GetValidDay(int) renders 1 as "当前交易日有效" and renders 10, 30 and 60 as
        /// "10日", "30日" and "60日".
        /// </summary>
        public static List<int> GetValidDays()
        {
            List<int> list = new List<int>();
            list.Add(1);
            list.Add(10);
            list.Add(30);
            list.Add(60);

            return list;
        }

        /// <summary>
        /// The two fixed labels are checked first. Any other text has every "日" removed and is
        /// parsed as an integer, so "30日" gives 30 and "90日" gives 90.
        /// </summary>
        public static int GetValidDay(string msg)
        {
            if (msg == "当前交易日有效")
            {
                return 1;
            }
            else if (msg == "永久有效")
            {
                return 365;
            }
            else
            {
                // TryParse leaves result at 0 on failure, so unparsable text such as "abc" returns
                // 0 instead of throwing. A null msg fails here with NullReferenceException,
                // because both comparisons above are false for null.
                int.TryParse(msg.Replace("日", ""), out int result);
                return result;
            }
        }

        /// <summary>
        /// Only 1, 365, 10, 30, 60 and 90 have their own labels. Any other count, such as 0 or 45,
        /// is shown as "当前交易日有效", so GetValidDay(GetValidDay(45)) returns 1, not 45.
        /// </summary>
        public static string GetValidDay(int validDays)
        {
            switch (validDays)
            {
                case 1:
                    return "当前交易日有效";
                case 365:
                    return "永久有效";
                case 10:
                case 30:
                case 60:
                case 90:
                    return validDays.ToString() + "日";
                default:
                    return "当前交易日有效";
            }
        }
    }

    /// <summary>
    /// protobuf-net contract for one conditional order. Tags 1 to 29 fix its wire layout, and
    /// StopOrders holds the StopOrderInfo records attached to it.
    /// </summary>
    [ProtoContract()]
    public class CondiOrderInfo
    {
        [ProtoMember(1)]
        public string ConditionID { get; set; }

        [ProtoMember(2)]
        public BrokerAccount BrokerAccount { get; set; }

        /// <summary>
        /// Starts as an empty string, so an instance built here, or decoded without tag 3, has ""
        /// rather than null.
        /// </summary>
        [ProtoMember(3)]
        public string ParentOrderID { get; set; } = string.Empty;

        /// <summary>
        /// 品种代码
        /// </summary>
        [ProtoMember(4)]
        public string Symbol { get; set; }

        [ProtoMember(5)]
        public Exchange_F Exchange { get; set; }

        [ProtoMember(6)]
        public OrderSide OrderSide { get; set; }

        [ProtoMember(7)]
        public Offset Offset { get; set; }

        [ProtoMember(8)]
        public OrderType OrderType { get; set; }

        [ProtoMember(9)]
        public double OrderPrice { get; set; }

        [ProtoMember(10)]
        public int Volume { get; set; }

        [ProtoMember(11)]
        public ConditionType ConditionType { get; set; }

        /// <summary>
        /// DefaultValue tells protobuf-net that None is the default, so None is not written. The
        /// initializer makes a decoded instance read None when the tag is absent. Both must change
        /// together, or an omitted value decodes as something else.
        /// </summary>
        [ProtoMember(12), DefaultValue(SlidePriceType.None)]
        public SlidePriceType SlidePriceType { get; set; } = SlidePriceType.None;

        [ProtoMember(13)]
        public double SlideValue { get; set; }

        [ProtoMember(14)]
        public string Condition { get; set; }

        [ProtoMember(15)]
        public string ConditionAdded { get; set; }

        /// <summary>
        /// 价格限制的单位
        /// </summary>
        [ProtoMember(16)]
        public int PriceLimitUnit { get; set; }

        [ProtoMember(17)]
        public ConditionStatus CondiOrderStatus { get; set; }

        /// <summary>
        /// Same value as default(DateTime); it marks a time that has not been set.
        /// </summary>
        [ProtoMember(18)]
        public DateTime CreateTime { get; set; } = DateTime.MinValue;

        [ProtoMember(19)]
        public DateTime ModifyTime { get; set; } = DateTime.MinValue;

        /// <summary>
        /// 触发时间
        /// </summary>
        [ProtoMember(20)]
        public string TriggerTime { get; set; }

        [ProtoMember(21)]
        public int OrderNo { get; set; }

        [ProtoMember(22)]
        public string ErrorMsg { get; set; }

        /// <summary>
        /// 条件单有效期
        /// in day.
        /// </summary>
        [ProtoMember(23)]
        public int ValidDays { get; set; }

        /// <summary>
        /// 条件单失效日期
        /// </summary>
        [ProtoMember(24)]
        public string ExpireDate { get; set; }

        /// <summary>
        /// No initializer, so this is null until assigned or until a stop order is read.
        /// HasStopOrder is a separate flag and is not derived from this list.
        /// </summary>
        [ProtoMember(25)]
        public List<StopOrderInfo> StopOrders { get; set; }

        [ProtoMember(26)]
        public bool HasStopOrder { get; set; }

        [ProtoMember(27)]
        public bool IsReverse { get; set; }

        /// <summary>
        /// preCondition ID
        /// </summary>
        [ProtoMember(28)]             
        public string PreConditionID { get; set; }

        [ProtoMember(29)]
        public ProductClass ProductClass { get; set; }

        /// <summary>
        /// Counts Unverified, Paused and Valid as open; every other ConditionStatus value returns
        /// false.
        /// </summary>
        public bool IsOpen()
        {
            return CondiOrderStatus == ConditionStatus.Unverified
                || CondiOrderStatus == ConditionStatus.Paused
                || CondiOrderStatus == ConditionStatus.Valid;
        }
    }

    /// <summary>
    /// Bundles a condition order with its own stop-order list and two order identifiers.
    /// StopOrderList is separate from CondiOrder.StopOrders, and nothing here keeps the two in
    /// step.
    /// </summary>
    [ProtoContract()]
    public class CondiRelativeOrderInfo               
    {
        [ProtoMember(1)]
        public string OrderSysID { get; set; }

        [ProtoMember(2)]
        public string PreOrderNo { get; set; }

        [ProtoMember(3)]
        public CondiOrderInfo CondiOrder { get; set; }

        [ProtoMember(4)]
        public List<StopOrderInfo> StopOrderList { get; set; }
    }

    /// <summary>
    /// Account login and terminal details with no protobuf attributes. BrokerAccount is a plain
    /// string here, unlike the BrokerAccount object carried by the order records.
    /// </summary>
    public class AccountInfo
    {
        public CounterType CounterType { get; set; }

        public string BrokerAccount { get; set; }

        public string TradePassword { get; set; }

        /// <summary>
        /// 系统终端信息文本
        /// </summary>
        public string SystemInfo { get; set; }
        
        /// <summary>
        /// 系统终端信息文本完整性（0-不完整；1-完整）
        /// </summary>
        public string SysInfoIntegrity { get; set; }
        
        /// <summary>
        /// 无法获得有效的终端信息时的替代信息
        /// </summary>
        public int SysInfoResult { get; set; }

        public string OutCompanyID { get; set; }

        public string OutCounterID { get; set; }
    }

    /// <summary>
    /// protobuf-net contract for one stop order. ParentOrderID, SlidePriceType and the two DateTime
    /// fields follow the same default rules as in CondiOrderInfo, though the tag numbers differ.
    /// </summary>
    [ProtoContract()]
    public class StopOrderInfo
    {
        [ProtoMember(1)]
        public string StopID { get; set; }

        [ProtoMember(2)]
        public BrokerAccount BrokerAccount { get; set; }

        [ProtoMember(3)]
        public string ParentOrderID { get; set; } = string.Empty;

        /// <summary>
        /// 品种代码
        /// </summary>
        [ProtoMember(4)]
        public string Symbol { get; set; }

        [ProtoMember(5)]
        public Exchange_F Exchange { get; set; }

        [ProtoMember(6)]
        public double TriggerPx { get; set; }

        [ProtoMember(7)]
        public OrderType OrderType { get; set; }

        [ProtoMember(8)]
        public double OrderPrice { get; set; }

        [ProtoMember(9)]
        public int Volume { get; set; }

        [ProtoMember(10)]
        public OrderSide OrderSide { get; set; }

        [ProtoMember(11)]
        public Offset Offset { get; set; }

        [ProtoMember(12)]
        public StopType StopType { get; set; }

        [ProtoMember(13)]
        public ConditionStatus StopOrderStatus { get; set; }

        [ProtoMember(14)]
        public DateTime CreateTime { get; set; } = DateTime.MinValue;

        [ProtoMember(15)]
        public DateTime ModifyTime { get; set; } = DateTime.MinValue;

        /// <summary>
        /// 触发时间
        /// </summary>
        [ProtoMember(16)]
        public string TriggerTime { get; set; }

        [ProtoMember(17)]
        public int OrderNo { get; set; }

        [ProtoMember(18)]
        public string ErrorMsg { get; set; }

        [ProtoMember(19)]
        public string OrderID { get; set; }

        [ProtoMember(20)]
        public int ValidDays { get; set; }

        /// <summary>
        /// 条件单失效日期
        /// </summary>
        [ProtoMember(21)]
        public string ExpireDate { get; set; }

        /// <summary>
        /// 动态追踪偏移量
        /// </summary>
        [ProtoMember(22)]
        public double DynamicTrackUnit { get; set; }
        
        /// <summary>
        /// 触发价类型
        /// </summary>
        [ProtoMember(23)]
        public TriggerPriceType StopTriggerPriceType { get; set; }

        /// <summary>
        /// 基准价类型
        /// </summary>
        [ProtoMember(24)]
        public LimitStopBasePrice StopBasePrice { get; set; }

        /// <summary>
        /// 价差
        /// </summary>
        [ProtoMember(25)]
        public double PriceDifference { get; set; }

        /// <summary>
        /// 滑点类型 点数 比例
        /// </summary>
        [ProtoMember(26), DefaultValue(SlidePriceType.None)]
        public SlidePriceType SlidePriceType { get; set; } = SlidePriceType.None;

        /// <summary>
        /// 滑点数值
        /// </summary>
        [ProtoMember(27)]
        public double SlideValue { get; set; }

        [ProtoMember(28)]
        public ProductClass ProductClass { get; set; }

        /// <summary>
        /// Every field is a value or a string; BrokerAccount is shared with the source.
        /// </summary>
        public StopOrderInfo DeepCopy()
        {
            // MemberwiseClone returns object, so the cast is required. The copy holds its own
            // property values, so assigning TriggerPx, Volume or any string on it leaves the
            // source unchanged.
            return (StopOrderInfo)MemberwiseClone();
        }
    }
}
