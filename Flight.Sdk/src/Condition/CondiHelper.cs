/*
 * Translates between the SDK's trading enums and the integer and string codes of the
 * condition-order service, and defines the request and response shapes exchanged with it.
 * CondiConvert holds stateless paired mappers: Get... reads a service code and To... builds one.
 * Most fall back to a fixed default for codes they do not list. The price-unit and price-type
 * mappers also read VarietyManager.VarietyInfos and SettingHelpers for per-symbol tick sizes and
 * market-order handling. The other classes are property bags for login, create, modify, status,
 * query, cancel and nested or batched orders. CondiRespOrder is the order record in both single
 * and list replies.
 */
using Flight.Base;
using Flight.Sdk;
using System.Collections.Generic;
using System;
using Jalsavan.Sdk;
using Privotec.Util;
using System.Data.SQLite;

namespace Flight.Sdk.Condition
{
    /// <summary>
    /// Each Get... method maps a service code to an SDK enum and each To... method maps back. Not
    /// every pair is an exact inverse, so check both directions when adding a code.
    /// </summary>
    static class CondiConvert
    {
        /// <summary>
        /// 转化调仓设置条件类型
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public static RepositionConditionType GetRepositionConditionType(int arg)
        {
            // Codes 0, 1 and 2 select specific condition types; any other value, including
            // negatives, falls through to FixedPriceSpread.
            if(arg==0)
            {
                return RepositionConditionType.StartStraight;
            }
            else if(arg==1)
            {
                return RepositionConditionType.SetStartDate;
            }
            else if(arg==2)
            {
                return RepositionConditionType.FollwMainForce;
            }
            return RepositionConditionType.FixedPriceSpread;
        }

        /// <summary>
        /// 转化调仓类型类型
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public static RepositionType GetRepositionType(int arg)
        {
           // Only 0 means TimeInterval; every other integer yields FixedSpread.
           if(arg==0)
            {
                return RepositionType.TimeInterval;
            }
            return RepositionType.FixedSpread;
        }

        /// <summary>
        /// 获取开平类型
        /// </summary>
        /// <param name="arg">快期条件单</param>
        /// <returns></returns>
        public static OrderCommand GetCommandType(int arg)
        {
            // Code 0 is close-today and 1 is close-yesterday; anything else, including the 2 that
            // ToCommandType writes, reads as OPEN.
            if(arg==0)
            {
                return OrderCommand.CLOSE_TODAY;
            }
            else if(arg==1)
            {
                return OrderCommand.CLOSE_YESTERDAY;
            }

            return OrderCommand.OPEN;
        }

        /// <summary>
        /// Inverse of GetCommandType: OPEN and any enum value not listed both become 2, so a round
        /// trip through GetCommandType returns OPEN for them.
        /// </summary>
        public static int ToCommandType(OrderCommand orderCommand)
        {
            switch (orderCommand)
            {
                case OrderCommand.CLOSE_TODAY:
                    return 0;
                case OrderCommand.CLOSE_YESTERDAY:
                    return 1;
                case OrderCommand.OPEN:
                    return 2;
            }
            return 2;
        }

        /// <summary>
        /// Matches the exact strings "0", "2" and "3"; null, "1" or any other string gives
        /// Arbitrage.
        /// </summary>
        public static HedgeFlag GetHedgeFlage(string arg)
        {
            switch (arg)
            {
                case "0":
                    return HedgeFlag.Speculation;
                case "2":
                    return HedgeFlag.Hedge;
                case "3":
                    return HedgeFlag.SELFOPEN_HEDGE;
                default:
                    return HedgeFlag.Arbitrage;
            }
        }

        /// <summary>
        /// Speculation gives "0" and Hedge gives "2". Every other flag, Arbitrage included, gives
        /// "3", which GetHedgeFlage reads back as SELFOPEN_HEDGE, so Arbitrage does not survive a
        /// round trip.
        /// </summary>
        public static string ToHedgeFlage(HedgeFlag hedgeFlag)
        {
            switch(hedgeFlag)
            {
                case HedgeFlag.Speculation:
                    return "0";
                case HedgeFlag.Hedge:
                    return "2";
                default:
                    return "3";
            }
        }

        /// <summary>
        /// Buy is 1 and every other side is 2, matching the two codes GetOrderSide tells apart.
        /// </summary>
        public static int ToOrderSide(OrderSide orderSide)
        {
            switch (orderSide)
            {
                case OrderSide.Buy:
                    return 1;
                default:
                    return 2;
            }
        }

        /// <summary>
        /// Codes other than 1 and 2 are read as Sell, so an unknown direction never yields Buy.
        /// </summary>
        public static OrderSide GetOrderSide(int arg)
        {
            switch (arg)
            {
                case 1:
                    return OrderSide.Buy;
                case 2:
                    return OrderSide.Sell;
                default:
                    return OrderSide.Sell;
            }
        }

        /// <summary>
        /// 0 gives TickPrice, 1 gives Percent, and any other code gives None.
        /// </summary>
        public static SlidePriceType GetOrderSlidePriceType(OrderType orderType, int arg)
        {
            switch (arg)
            {
                case 0:
                    return SlidePriceType.TickPrice;
                case 1:
                    return SlidePriceType.Percent;
                default:
                    return SlidePriceType.None;
            }
        }

        /// <summary>
        /// Open, Close and AUTO map to "0", "1" and "8"; any other Offset value keeps the initial
        /// "1" and so is sent as Close.
        /// </summary>
        public static string ToOffset(Offset offset)
        {
            string str = "1";
            if (offset == Offset.Open)
               str = "0";
            else if(offset == Offset.Close)
                str = "1";
            else if (offset == Offset.AUTO)
                str = "8";
            return str;
        }

        /// <summary>
        /// Unrecognised strings, null included, leave the default Close; "0", "1" and "8" reverse
        /// ToOffset.
        /// </summary>
        public static Offset GetOffset(string arg)
        {
            Offset offset = Offset.Close;
            if (arg == "0")
                offset = Offset.Open;
            else if(arg == "1")
                offset = Offset.Close;
            else if (arg == "8")
                offset = Offset.AUTO;
            return offset;
        }

        /// <summary>
        /// Several service codes collapse onto one status: 0 and 10 are Running, 2 and 6 are
        /// Triggered, and 15 is Deleted. A code not listed keeps the initial Running, so an
        /// unfamiliar status from the server shows as active.
        /// </summary>
        public static ConditionStatus GetStatus(int arg)
        {
            ConditionStatus conditionStatus = ConditionStatus.Running ;
            switch (arg)
            {
                case 0:
                case 10:
                    conditionStatus = ConditionStatus.Running ;
                    break;
                case 1:
                    conditionStatus = ConditionStatus.Paused ;
                    break;
                case 2:
                case 6:
                    conditionStatus = ConditionStatus.Triggered ;
                    break;
                case 3:
                    conditionStatus = ConditionStatus.Canceled ;
                    break;
                case 4:
                    conditionStatus = ConditionStatus.Expired ;
                    break;
                case 5:
                    conditionStatus = ConditionStatus.Error ;
                    break;
                case 15:
                    conditionStatus = ConditionStatus.Deleted ;
                    break;
            }
            return conditionStatus;
        }

        /// <summary>
        /// Codes 0 to 6 map one-to-one in order; any other value stays at Init.
        /// </summary>
        public static RepositionStatus GetRepositionStatus(int arg)
        {
            RepositionStatus repositionStatus =RepositionStatus.Init;
            switch (arg)
            {
                case 0:
                    repositionStatus = RepositionStatus.Init;
                    break;
                case 1:
                    repositionStatus = RepositionStatus.Calculating;
                    break;
                case 2:
                    repositionStatus = RepositionStatus.Triggered;
                    break;
                case 3:
                    repositionStatus = RepositionStatus.Paused;
                    break;
                case 4:
                    repositionStatus = RepositionStatus.Execution;
                    break;
                case 5:
                    repositionStatus = RepositionStatus.Cancel;
                    break;
                case 6:
                    repositionStatus = RepositionStatus.End;
                    break;
            }
            return repositionStatus;
        }

        /// <summary>
        /// Turns an order type and side into the service's integer price type: LMT is 1, FIVELEVEL
        /// 4 and TOP5 17, while BUY, SELL and anything else become 8 or 12 depending on side. A
        /// market order is first replaced by the order type configured for this symbol, exchange
        /// and side.
        /// </summary>
        public static int ToOrderPriceType(OrderType orderType,OrderSide orderSide,string symbol)
        {
            //如果是市价 需要转化为对价或者超价
            if(orderType==OrderType.MKT)
            {
                //根据交易模式 获取对应超价
                Code_F code_F = new Code_F(symbol);
                OrderType type = OrderType.LMT;
                int point = 0;

                // The out parameters overwrite both locals, and the configured type then replaces
                // orderType, so the switch below never sees the MKT that came in unless the
                // settings return it.
                SettingHelpers.GetOverPricePoint(symbol, code_F.Exchange, orderSide, out type, out point);
                orderType = type;
            }

            int priceType = 1;
            switch (orderType)
            {
                case OrderType.LMT:
                    priceType = 1;
                    break;
                case OrderType.FIVELEVEL:
                    priceType = 4;
                    break;
                case OrderType.BUY:
                    // 8 when the type agrees with the side and 12 when it opposes it. For example,
                    // BUY with a Buy side gives 8 and BUY with a Sell side gives 12. GetOrderType
                    // undoes this when given the same side.
                    priceType = orderSide == OrderSide.Buy ? 8 : 12;
                    break;
                case OrderType.SELL:
                    priceType = orderSide == OrderSide.Sell ? 8 : 12;
                    break;
                case OrderType.TOP5:
                    priceType = 17;
                    break;
                // Any unlisted type, including MKT if the settings return it, is encoded the way
                // BUY is.
                default:
                    priceType = orderSide == OrderSide.Buy ? 8 : 12;
                    break;
            }
            return priceType;
        }

        /// <summary>
        /// Reverses ToOrderPriceType using the same side. For example, 12 with side Sell gives BUY,
        /// 12 with side Buy gives SELL, and 8 with side Buy gives BUY. Code 18 is the only one that
        /// yields MKT, and unknown codes give BUY.
        /// </summary>
        public static OrderType GetOrderType(int orderPriceType, OrderSide orderSide,double limitPrice=0)
        {
            OrderType orderType = OrderType.LMT;
            switch (orderPriceType)
            {
                case 1:
                    // Price type 1 is a limit order only when a positive limit price is supplied;
                    // with the default 0 it is treated as BUY.
                    orderType =limitPrice>0? OrderType.LMT:OrderType.BUY;
                    break;
                case 4:
                    orderType = OrderType.FIVELEVEL;
                    break;
                case 8:
                    orderType=orderSide==OrderSide.Buy?OrderType.BUY:OrderType.SELL;
                    break;
                case 12:
                    orderType = orderSide == OrderSide.Sell ? OrderType.BUY : OrderType.SELL;
                    break;
                case 17:
                    orderType = OrderType.TOP5;
                    break;
                case 18:
                    orderType = OrderType.MKT;
                    break;
                default:
                    orderType = OrderType.BUY;
                    break;
            }
            return orderType;
        }

        /// <summary>
        /// Strips colons and surrounding whitespace, so "09:30:00" becomes "093000"; a null string
        /// throws.
        /// </summary>
        public static string ToServerTime(string timeStr)
        {
            return timeStr.Replace(":", "").Trim();
        }

        /// <summary>
        /// Reverses ToServerTime: "093000" has length 6, inserting at 4 gives "0930:00", then
        /// inserting at 2 gives "09:30:00". Both positions come from the original length, which
        /// works because the second insert lies left of the first. A five-digit "93000" becomes
        /// "9:30:00", and strings shorter than four characters throw ArgumentOutOfRangeException.
        /// </summary>
        public static string GetTimeString(string serverTimeStr)
        {
            int len = serverTimeStr.Length;
            return serverTimeStr.Insert(len - 2, ":").Insert(len - 4, ":");
        }


        /// <summary>
        /// 获取委托跳动价位
        /// </summary>
        /// <param name="priceStr"></param>
        /// <param name="symbol"></param>
        /// <returns></returns>
        public static int GetPriceUnit(string priceStr,string symbol)
        {
            double tm;
            // An unparsable price yields 0 ticks instead of throwing; parsing uses the current
            // culture.
            if (!double.TryParse(priceStr, out tm))
            {
                return 0;
            }

            // The sign is discarded here, so direction travels separately; ToServerPriceUnit
            // reapplies it from the order side.
            double price = Math.Abs(tm);
            Code_F code_F = new Code_F(symbol);
            if (VarietyManager.VarietyInfos.TryGetValue(code_F.GetVarietyCode(), out var info))
            {
                // Converts a price offset into a tick count, so 2.5 with PriceStep 0.5 gives 5.
                // Without variety info for the symbol, the raw magnitude is used as the count.
                price /= info.PriceStep;
            }
            // Convert.ToInt32 rounds half to even, so 2.5 becomes 2 and 3.5 becomes 4; values
            // beyond the int range throw OverflowException.
            return Convert.ToInt32(price);
        }

        /// <summary>
        /// 转化服务器价格单位
        /// </summary>
        /// <param name="orderSide">买卖方向</param>
        /// <param name="priceUnit">价格单位</param>
        /// <param name="symbol">合约编码</param>
        /// <returns></returns>
        public static double ToServerPriceUnit(OrderSide orderSide,int priceUnit,string symbol)
        {
            // Buy offsets are positive and sell offsets negative, so 3 ticks on a sell becomes -3.
            double price = orderSide == OrderSide.Buy ? priceUnit : priceUnit * -1;

            Code_F code_F = new Code_F(symbol);
            if (VarietyManager.VarietyInfos.TryGetValue(code_F.GetVarietyCode(), out var info))
            {
                // Scales ticks to a price, so -3 with PriceStep 0.2 gives -0.6. With no variety
                // info, the tick count itself is returned as the price.
                price = price * info.PriceStep;
            }
            return price;
        }

        /// <summary>
        /// Matching is exact and case-sensitive; null or any unknown string falls back to SDK.
        /// </summary>
        public static SourceType GetSourceType(string source)
        {
            SourceType sourceType = SourceType.SDK;
            switch (source)
            {
                case "SourceType_SDK":
                    sourceType = SourceType.SDK;
                    break;
                case "SourceType_Trader":
                    sourceType = SourceType.Trader;
                    break;
                case "SourceType_Condition":
                    sourceType = SourceType.Condition;
                    break;
                case "SourceType_HttpGateway":
                    sourceType = SourceType.HttpGateway;
                    break;
                case "SourceType_PC":
                    sourceType = SourceType.PC;
                    break;
                case "SourceType_APP":
                    sourceType = SourceType.APP;
                    break;
            }
            return sourceType;
        }
    }

    /// <summary>
    /// Login credentials and client details, embedded as login_data in create and query requests.
    /// </summary>
    public class CondiLoginReq
    {
        public string client_id { get; set; }
        public string trade_password { get; set; }
        /// <summary>
        /// Defaults to true, so it stays set unless the caller clears it.
        /// </summary>
        public bool is_need_init { get; set; } = true;
        public CounterType counter_type { get; set; }
        public string qsid { get; set; }
        public string wtid { get; set; }
        public string hardware_info { get; set; }
        public string client_public_ip { get; set; }
        public string client_info { get; set; }
        /// <summary>
        /// 登录账号信息
        /// </summary>
        public BrokerAccount Account { get; set; }
    }

    /// <summary>
    /// Session details returned after login; the trading day and login time are kept as strings.
    /// </summary>
    public class CondiLoginResp
    {
        public string session_id { get; set; }
        public string trading_day { get; set; }
        public string login_time { get; set; }
        public string client_name { get; set; }
    }

    /// <summary>
    /// 快期条件单新增请求
    /// </summary>
    public class CondiCreateReq
    {
        public string action { get; set; }
        public string investor_id { get; set; }
        public string instrument_id { get; set; }
        public int order_price_type { get; set; }
        public int direction { get; set; }
        public string comb_offset_flag { get; set; }
        public double limit_price { get; set; }
        public int volume_total_original { get; set; }
        public string exchange_id { get; set; }
        public string condition { get; set; }
        //快期条件单数量未0时默认为永久有效
        public int valid_period_count { get; set; }
        public int condition_type { get; set; }
        //是否初始化持仓价等信息标志位  0：初始化  1：不初始化
        public int init_flag { get; set; }

        /// <summary>
        /// Each create request carries the full login request, including trade_password.
        /// </summary>
        public CondiLoginReq login_data { get; set; }

        //qsid 唯一标识
        public string qsid { get; set; }
        //投资者交易账号 保证每次都正确
        public string wtid { get; set; }

        public int stop_loss_type { get; set; }
        public int base_price_type { get; set; }
        public double price_difference { get; set; }
        public string ParentOrderID { get; set; }
        public int slideprice_type { get; set; }
        public double slide_value { get; set; }

        /// <summary>
        /// 合约类型
        /// </summary>
        public uint instrument_type { get; set; }
    }

    /// <summary>
    /// 快期条件单设置状态
    /// </summary>
    public class CondiSetStatusReq
    {
        public string action { get; set; }
        public string investor_id { get; set; }
        public string order_no { get; set; }
        public string qsid { get; set; }
        public string wtid { get; set; }
    }

    //条件单修改
    public class CondiModifyReq
    {
        public string action { get; set; }
        public string investor_id { get; set; }
        public string instrument_id { get; set; }
        public string order_no { get; set; }
        public int order_price_type { get; set; }
        public int slideprice_type { get; set; }
        public double slide_value { get; set; }
        public int direction { get; set; }
        public string comb_offset_flag { get; set; }
        public double limit_price { get; set; }
        public int volume_total_original { get; set; }
        public string condition { get; set; }
        public int condition_type { get; set; }
        public int valid_period_count { get; set; }

        //是否初始化持仓价等信息标志位  0：初始化  1：不初始化
        public int init_flag { get; set; }
        //qsid 唯一标识
        public string qsid { get; set; }
        //投资者交易账号 保证每次都正确
        public string wtid { get; set; }
    }

    /// <summary>
    /// 条件单查询请求
    /// </summary>
    public class CondiQueryReq
    {
        public string action { get; set; }
        public string investor_id { get; set; }
        public string order_no { get; set; }
        public string begin_time { get; set; }
        public string end_time { get; set; }
        public int condition_type { get; set; }
        public int condition_status { get; set; }

        //排序方式  0：按照插入时间降序排序   1：按照条件成立时间降序排序
        public int sort { get; set; }

        public CondiLoginReq login_data { get; set; }
        //qsid 唯一标识
        public string qsid { get; set; }
        //投资者交易账号 保证每次都正确
        public string wtid { get; set; }

        /// <summary>
        /// 合约类型
        /// </summary>
        public uint instrument_type { get; set; }
    }

    /// <summary>
    /// Envelope for single-order replies; result holds the affected order.
    /// </summary>
    public class CondiResp
    {
        public int code { get; set; }
        public string message { get; set; }
        public CondiRespOrder result { get; set; }
    }

    /// <summary>
    /// List replies nest their orders one level deeper, under result.orders.
    /// </summary>
    public class CondiQryResp
    {
        public int code { get; set; }
        public string message { get; set; }
        public CondiQryResult result { get; set; }
    }
    public class CondiQryResult
    {
        public List<CondiRespOrder> orders { get; set; }
    }
    /// <summary>
    /// orders中每一项
    /// </summary>
    public class CondiRespOrder
    {
        public string order_no { get; set; }
        public string investor_id { get; set; }
        public string instrument_id { get; set; }
        public string exchange_id { get; set; }
        /// <summary>
        /// 报单价格
        /// </summary>
        public double limit_price { get; set; }
        public int order_price_type { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public int volume_total_original { get; set; }
        public int direction { get; set; }
        /// <summary>
        /// 开平标志
        /// </summary>
        public string comb_offset_flag { get; set; }
        /// <summary>
        /// 投机保值标志
        /// </summary>
        public int business_type { get; set; }
        public int condition_type { get; set; }
        public string condition { get; set; }
        public int expire_date { get; set; }
        public int valid_period_count { get; set; }
        /// <summary>
        /// 状态：比如运行中、暂停、已触发等
        /// </summary>
        public int condition_status { get; set; }
        /// <summary>
        /// 登录数据
        /// </summary>
        public string login_data { get; set; }
        /// <summary>
        /// 委托插入时间
        /// </summary>
        public string insert_time { get; set; }
        /// <summary>
        /// 委托修改时间
        /// </summary>
        public string modify_time { get; set; }
        /// <summary>
        /// 触发时间
        /// </summary>
        public string trigger_time { get; set; }
        /// <summary>
        /// 触发信息提示
        /// </summary>
        public string trigger_tips { get; set; }
        /// <summary>
        /// 关联单信息
        /// </summary>
        public string relation_no { get; set; }
        /// <summary>
        /// 结束条件单时间
        /// </summary>
        public string end_time { get; set; }
        public string message { get; set; }
        public string source { get; set; }
        /// <summary>
        /// Nested condition orders use this same record type, so a tree of orders can be several
        /// levels deep.
        /// </summary>
        public List<CondiRespOrder> NestConditionInfos { get; set; }

        /// <summary>
        /// 前置单编号
        /// </summary>
        public string pre_order_no { get; set; }
        /// <summary>
        /// 触发价
        /// </summary>
        public double trigger_price { get; set; }

        /// <summary>
        /// 条件单属性
        /// </summary>
        public string ParentOrderID { get; set; }

        /// <summary>
        /// 止损止赢单触发方式
        /// 1-最新价触发 2-买一价触发 3-卖一价触发
        /// </summary>
        public int stop_loss_type { get; set; }
        /// <summary>
        /// 委托基准价格类型
        /// 1-触发价为基准价格 2-对手价为基准价格 3-最新价为基准价格 4-持仓价为基准价格
        /// </summary>
        public int base_price_type { get; set; }
        /// <summary>
        /// 下单价格偏差， 相对价格类型（基准价格类型为非固定价格类型
        /// 时）的下单偏差价格(依据给定的基准价偏差固定点数下单），健
        /// 全以tick为单位
        /// </summary>
        public double price_difference { get; set; }
        /// <summary>
        /// 超价类型
        /// 1-固定点数 2-百分比
        /// </summary>
        public int slideprice_type { get; set; }
        /// <summary>
        /// 超价值
        /// </summary>
        public double slide_value { get; set; }

        /// <summary>
        /// 合约类型
        /// </summary>
        public uint instrument_type { get; set; }
    }

    /// <summary>
    /// Extends the modify request with exchange_id and its own instrument_id.
    /// </summary>
    public class CondiNestModifyReq : CondiModifyReq
    {
        /// <summary>
        /// This declaration hides CondiModifyReq.instrument_id, so a value set through a
        /// CondiModifyReq reference goes to the base property, not to this one.
        /// </summary>
        public string instrument_id { get; set; }
        public string exchange_id { get; set; }

        /// <summary>
        /// The base constructor runs and every property keeps its default.
        /// </summary>
        public CondiNestModifyReq() : base()
        {

        }
    }

    /// <summary>
    /// Cancel request keyed by investor_key; it also carries the order's price, volume and
    /// change-order fields.
    /// </summary>
    public class OrderCancelReq
    {
        public ulong investor_key { get; set; }
        public string cancel_order_no { get; set; }
        public string order_no { get; set; }
        public string exchange_id { get; set; }
        public string order_sys_id { get; set; }
        public string instrument_id { get; set; }
        public string investor_id { get; set; }
        public string client_id { get; set; }
        public int order_price_type { get; set; }
        public bool is_change_order { get; set; }
        public int volume_total_original { get; set; }
        public double limit_price { get; set; }
        public int price_tick_num { get; set; }
        public int volume_total_original_yd { get; set; }
        public int volume_traded { get; set; }
        public int change_order_type { get; set; }
    }

    /// <summary>
    /// Sends several CondiCreateReq items in one request under a single investor and broker.
    /// </summary>
    public class MultipleInsertReq
    {
        public ulong investor_key { get; set; }
        public string investor_id { get; set; }
        public string broker_id { get; set; }
        public List<CondiCreateReq> condition_items { get; set; }
        public string nest_type { get; set; }
    }

    /// <summary>
    /// Same shape as MultipleInsertReq plus the order numbers that identify the batch being
    /// modified.
    /// </summary>
    public class MultipleModifyReq
    {
        public string order_no { get; set; }
        public string condition_order_no { get; set; } //首张单编号
        public ulong investor_key { get; set; }
        public string investor_id { get; set; }
        public string broker_id { get; set; }
        public List<CondiCreateReq> condition_items { get; set; }
        public string nest_type { get; set; }
    }

    /// <summary>
    /// Looks up nested orders by exchange order id, exchange and trading day.
    /// </summary>
    public class CondiNestOrdersQueryReq
    {
        public ulong investor_key { get; set; }
        public string order_sys_id { get; set; }
        public string exchange_id { get; set; }
        public string trading_day { get; set; }
    }

    /// <summary>
    /// Result of that lookup: the nested orders attached to one exchange order, together with its
    /// preceding order number.
    /// </summary>
    public class CondiQryNestOrdersResult
    {
        public string order_sys_id { get; set; }
        public string pre_order_no { get; set; }
        public List<CondiRespOrder> orders { get; set; }
    }
}
