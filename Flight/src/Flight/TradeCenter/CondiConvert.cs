/*
 * Converts between the client's trading enums and order objects and the integer and string codes
 * of a condition-order server, in both directions. Outbound, BuildCondiCreateReq and
 * BuildStopOrderCreateReq fill a CondiCreateReq field by field through the small To* mappers and
 * write the trigger as a text expression such as f108(price). Inbound, ConvertStopOrder rebuilds a
 * StopOrderInfo from a CondiRespOrder through the Get* mappers and ParseCondition, which reads
 * back the tags GetStopOrderCondition writes. Tick offsets are scaled by each variety's PriceStep
 * from VarietyManager.VarietyInfos, and OVER order types are resolved through SettingHelpers, so
 * both lookups are read during conversion.
 */
using System;
using System.Collections.Generic;
using Flight.Base;
using Jalsavan.Sdk;
using Flight.Sdk;
using Privotec.Util;
using VarietyInfo = Flight.Base.VarietyInfo;
using RepositionConditionType = Flight.Base.RepositionConditionType;
using RepositionStatus = Flight.Base.RepositionStatus;
using RepositionType = Flight.Base.RepositionType;

namespace Flight.TradeCenter
{
    /// <summary>
    /// Holds no state; every member is static and depends only on its arguments, DateTime.Now and
    /// the shared VarietyManager, SettingHelpers and CompanyCollection lookups.
    /// </summary>
    public static class CondiConvert
    {
        /// <summary>
        /// Any code other than 0, 1 or 2, negatives included, falls through to PriceFirst instead
        /// of being rejected.
        /// </summary>
        public static RepositionConditionType GetRepositionConditionType(int arg)
        {
            return arg switch
            {
                0 => RepositionConditionType.PriceOnly,
                1 => RepositionConditionType.TimeOnly,
                2 => RepositionConditionType.TimeFirst,
                _ => RepositionConditionType.PriceFirst,
            };
        }
        /// <summary>
        /// Only 0 means Chase; every other value, including out-of-range ones, is NotChase.
        /// </summary>
        public static RepositionType GetRepositionType(int arg)
        {
            return arg switch
            {
                0 => RepositionType.Chase,
                _ => RepositionType.NotChase,
            };
        }
        /// <summary>
        /// Server 0 is Close and 1 is Open; any other code yields default(OrderCommand), the enum's
        /// zero value, not the initial Open.
        /// </summary>
        public static OrderCommand GetCommandType(int arg)
        {
            OrderCommand command = OrderCommand.Open;
            switch (arg)
            {
                case 0:
                    command = OrderCommand.Close;
                    break;
                case 1:
                    command = OrderCommand.Open;
                    break;
                default:
                    command = default(OrderCommand);
                    break;
            }
            return command;
        }
        /// <summary>
        /// Inverse of GetCommandType for Close and Open; any other command becomes 2, which
        /// GetCommandType maps to default(OrderCommand) rather than back to the same command.
        /// </summary>
        public static int ToCommandType(OrderCommand orderCommand)
        {
            return orderCommand switch
            {
                OrderCommand.Close => 0,
                OrderCommand.Open => 1,
                _ => 2,
            };
        }
        /// <summary>
        /// Only "0", "2" and "3" are recognised; every other string, including null and "1", maps
        /// to MarketMaker.
        /// </summary>
        public static HedgeFlag GetHedgeFlage(string arg)
        {
            return arg switch
            {
                "0" => HedgeFlag.Speculation,
                "2" => HedgeFlag.Hedge,
                "3" => HedgeFlag.Arbitrage,
                _ => HedgeFlag.MarketMaker,
            };
        }
        /// <summary>
        /// MarketMaker and any other unlisted flag are sent as "3", so reading that back through
        /// GetHedgeFlage gives Arbitrage.
        /// </summary>
        public static string ToHedgeFlage(HedgeFlag hedgeFlag)
        {
            return hedgeFlag switch
            {
                HedgeFlag.Speculation => "0",
                HedgeFlag.Hedge => "2",
                _ => "3",
            };
        }
        /// <summary>
        /// Buy is 1 and every other side is 2; GetOrderSide reverses this, with 1 as the only Buy
        /// code.
        /// </summary>
        public static int ToOrderSide(OrderSide orderSide)
        {
            return orderSide switch
            {
                OrderSide.Buy => 1,
                _ => 2,
            };
        }
        public static OrderSide GetOrderSide(int arg)
        {
            return arg switch
            {
                1 => OrderSide.Buy,
                _ => OrderSide.Sell,
            };
        }
        /// <summary>
        /// Codes 0 and 1 map to LimitPrice and CommitPrice; any other code returns -1 cast to
        /// SlidePriceType, the sentinel ConvertStopOrder compares against to decide whether to
        /// switch the order type to OVER.
        /// </summary>
        public static SlidePriceType GetOrderSlidePriceType(OrderType orderType, int arg)
        {
            SlidePriceType slidePrice = SlidePriceType.NoSlide;
            switch (arg)
            {
                case 0:
                    return slidePrice = SlidePriceType.LimitPrice;
                case 1:
                    return slidePrice = SlidePriceType.CommitPrice;
                default:
                    return (SlidePriceType)(-1);
            }
        }
        /// <summary>
        /// Any Offset other than Open, Close and CloseYesterday keeps the initial "1", so it is
        /// sent as a plain close.
        /// </summary>
        public static string ToOffset(Offset offset)
        {
            // 0:开 1:平 8:平昨
            string result = "1";
            if (offset == Offset.Open)
            {
                result = "0";
            }
            else if (offset == Offset.Close)
            {
                result = "1";
            }
            else if (offset == Offset.CloseYesterday)
            {
                result = "8"; //平昨
            }
            return result;
        }
        /// <summary>
        /// Unknown strings, null included, keep the initial Close, so GetOffset(ToOffset(x))
        /// returns x for the three handled offsets and Close for any other.
        /// </summary>
        public static Offset GetOffset(string arg)
        {
            // 0:开 1:平 8:平昨
            Offset result = Offset.Close;

            if (arg== "0")
            {
                result = Offset.Open;
            }
            else if (arg == "1")
            {
                result = Offset.Close;
            }
            else if (arg == "8")
            {
                result = Offset.CloseYesterday; //平昨
            }
            return result;
        }
        /// <summary>
        /// Codes 0 and 10 both become Triggered and codes 2 and 6 both become AllTraded; any
        /// unlisted code, such as 7, keeps Triggered. ConvertStopOrder reads code 6 separately to
        /// set OrderNo to -1.
        /// </summary>
        public static ConditionStatus GetStatus(int arg)
        {
            // main.cond_order_status 暂时定义：
            // 4	?	"未触发"
            //0	?	"已触发"
            //1	?	"部成"
            //15	部成部撤	"部成部撤"
            //2	全部成交	"已成"
            //3	未成交还在队列中	"未成"
            //5	已撤单	"已撤"
            // 6	已过期
            // 10 已触发-发送成功
            ConditionStatus status = ConditionStatus.Triggered;
            switch (arg)
            {
                case 0:
                case 10:
                    status = ConditionStatus.Triggered;
                    break;
                case 1:
                    status = ConditionStatus.PartTraded;
                    break;
                case 2:
                case 6:
                    status = ConditionStatus.AllTraded;
                    break;
                case 3:
                    status = ConditionStatus.NotTraded;
                    break;
                case 4:
                    status = ConditionStatus.Running;
                    break;
                case 5:
                    status = ConditionStatus.Canceled;
                    break;
                case 15:
                    status = ConditionStatus.PartCanceled;
                    break;
            }
            return status;
        }
        /// <summary>
        /// Unlike GetStatus, code 6 here has its own Expired value, and 10 and 15 are not listed,
        /// so they fall to Touch like any other unlisted code.
        /// </summary>
        public static RepositionStatus GetRepositionStatus(int arg)
        {
            // main.trigger_order_status 暂时定义：
            // 4	?	"未触发"
            //0	?	"已触发"
            //1	?	"部成"
            //15	部成部撤	"部成部撤"
            //2	全部成交	"已成"
            //3	未成交还在队列中	"未成"
            //5	已撤单	"已撤"
            // 6	已过期
            RepositionStatus status = RepositionStatus.Touch;
            switch (arg)
            {
                case 0:
                    status = RepositionStatus.Touch;
                    break;
                case 1:
                    status = RepositionStatus.PartTraded;
                    break;
                case 2:
                    status = RepositionStatus.AllTraded;
                    break;
                case 3:
                    status = RepositionStatus.NotTraded;
                    break;
                case 4:
                    status = RepositionStatus.Untouch;
                    break;
                case 5:
                    status = RepositionStatus.Cancel;
                    break;
                case 6:
                    status = RepositionStatus.Expired;
                    break;
            }
            return status;
        }
        /// <summary>
        /// OVER is resolved first: SettingHelpers.GetOverPricePoint supplies the configured type
        /// for this symbol, exchange and side, and the rest of the method maps that type instead.
        /// BUY and SELL are read against the order's own side: BUY on a Buy order gives 8 and BUY
        /// on a Sell order gives 12, while SELL on a Sell order gives 8. Unlisted types take the
        /// same side-based 8 or 12, and the method never returns 18.
        /// </summary>
        public static int ToOrderPriceType(OrderType orderType, OrderSide orderSide, string symbol)
        {
            if (orderType == OrderType.OVER)
            {
                Code_F code = new Code_F(symbol);
                OrderType newOrderType;
                int timeOut;
                SettingHelpers.GetOverPricePoint(symbol, code.Exchange, orderSide, out newOrderType, out timeOut);
                orderType = newOrderType; //取设置的值
            }
            if(orderType == OrderType.LMT)
            {
                return 1;
            }
            else if (orderType == OrderType.MarketToLimit)
            {
                return 4; //1 FOK报价
            }
            else if (orderType == OrderType.BUY)
            {
                if (orderSide == OrderSide.Buy)
                {
                    return 8;//3：买一价; 4：买二价; 5：买三价; 6：买四价; 7：买五价;
                }
                return 12; //8：卖一价; 9：卖二价; 10：卖三价; 11：卖四价; 12：卖五价;
            }
            else if (orderType == OrderType.SELL)
            {
                if (orderSide == OrderSide.Sell)
                {
                    return 8;//3：买一价; 4：买二价; 5：买三价; 6：买四价; 7：买五价;
                }
                return 12; //8：卖一价; 9：卖二价; 10：卖三价; 11：卖四价; 12：卖五价;
            }
            else if (orderType == OrderType.StandingStandard)
            {
                return 17; //17:外盘国际站报价(NBF)
            }
            else
            {
                if (orderSide == OrderSide.Buy)
                {
                    return 8;//3：买一价; 4：买二价; 5：买三价; 6：买四价; 7：买五价;
                }
                return 12; //8：卖一价; 9：卖二价; 10：卖三价; 11：卖四价; 12：卖五价;
            }
        }
        /// <summary>
        /// Reverse of ToOrderPriceType. Code 1 yields LMT only with a positive limitPrice; with the
        /// default 0 it drops to the final BUY. Codes 8 and 12 are read against orderSide: 8 gives
        /// BUY for a Buy order and SELL for a Sell order, 12 the opposite, so each BUY or SELL sent
        /// reads back unchanged. Code 18 yields OVER.
        /// </summary>
        public static OrderType GetOrderType(int orderPriceType, OrderSide orderSide, double limitPrice =0)
        {
            if (orderPriceType == 1 && limitPrice > 0)
            {
                return OrderType.LMT;
            }
            else if (orderPriceType == 4)
            {
                return OrderType.MarketToLimit;
            }
            else if (orderPriceType == 8)
            {
                if (orderSide == OrderSide.Buy)
                {
                    return OrderType.BUY;
                }
                return OrderType.SELL;
            }
            else if (orderPriceType == 12)
            {
                if (orderSide == OrderSide.Sell)
                {
                    return OrderType.BUY;
                }
                return OrderType.SELL;
            }
            else if (orderPriceType == 17)
            {
                return OrderType.StandingStandard;
            }
            else if (orderPriceType == 18)
            {
                return OrderType.OVER;
            }
            // Unknown codes, and code 1 without a positive price, end here as BUY.
            return OrderType.BUY;
        }
        /// <summary>
        /// Strips every colon, so "09:30:00" becomes "093000"; Trim runs after Replace, so
        /// surrounding whitespace is removed as well.
        /// </summary>
        public static string ToServerTime(string timeStr)
        {
            return timeStr.Replace(":", "").Trim();
        }
        /// <summary>
        /// Puts colons back two and four characters from the end: "093000" becomes "0930:00", then
        /// "09:30:00", and "93000" becomes "9:30:00". The second Insert reuses the original length,
        /// which still points at the right spot because the first colon went in after it. Strings
        /// shorter than four characters make Insert throw ArgumentOutOfRangeException.
        /// </summary>
        public static string GetTimeString(string serverTimeStr)
        {
            var length = serverTimeStr.Length;
            return serverTimeStr.Insert(length - 2, ":").Insert(length - 4, ":");
        }
        /// <summary>
        /// Turns a tick count into a signed price offset, positive for Buy and negative for Sell,
        /// multiplied by the variety's PriceStep: 3 ticks on a Sell with PriceStep 0.5 gives -1.5.
        /// If the variety is not in VarietyInfos, the signed tick count is returned unscaled.
        /// </summary>
        public static double ToServerPriceUnit(OrderSide orderSide, int priceUnit, string symbol)
        {
            double result = orderSide == OrderSide.Buy ? priceUnit : priceUnit * -1;
            Code_F code = new Code_F(symbol);
            if(VarietyManager.VarietyInfos.TryGetValue(code.GetVarietyCode(),out VarietyInfo code_Var))
            {
                result = result * code_Var.PriceStep;
            }
            return result;
        }
        /// <summary>
        /// Inverse of ToServerPriceUnit: the sign is dropped and the price is divided by PriceStep,
        /// so "-1.5" with step 0.5 gives 3. Unparsable text returns 0, and an unknown variety
        /// leaves the value unscaled. Convert.ToInt32 rounds halves to even, so 2.5 becomes 2, and
        /// it throws OverflowException past the int range.
        /// </summary>
        public static int GetPriceUnit(string priceStr, string symbol)
        {
            if (!double.TryParse(priceStr, out double price))
            {
                return 0;
            }
            var absPrice = Math.Abs(price);
            Code_F code = new Code_F(symbol);
            if(VarietyManager.VarietyInfos.TryGetValue(code.GetVarietyCode(), out VarietyInfo code_Var))
            {
                absPrice = absPrice / code_Var.PriceStep;
            }
            return Convert.ToInt32(absPrice);
        }
        /// <summary>
        /// Matches the enum member names exactly and case-sensitively; any other string, null
        /// included, keeps SourceType_SDK.
        /// </summary>
        public static SourceType GetSourceType(string source)
        {
            SourceType type = SourceType.SourceType_SDK;
            switch (source)
            {
                case "SourceType_SDK":
                    type = SourceType.SourceType_SDK;
                    break;
                case "SourceType_Trader":
                    type = SourceType.SourceType_Trader;
                    break;
                case "SourceType_Condition":
                    type = SourceType.SourceType_Condition;
                    break;
                case "SourceType_HttpGateway":
                    type = SourceType.SourceType_HttpGateway;
                    break;
                case "SourceType_PC":
                    type = SourceType.SourceType_PC;
                    break;
                case "SourceType_APP":
                    type = SourceType.SourceType_APP;
                    break;
               
            }
            return type;
        }
        #region 条件单
        /// <summary>
        /// Builds the outbound request for a plain condition order. conditionType defaults to 1 and
        /// is copied unchanged. For SGE the instrument is sent as Code_F.DisplayCode, and
        /// instrument_type is 2 for metal products and 1 otherwise.
        /// </summary>
        public static CondiCreateReq BuildCondiCreateReq(CondiOrderInfo order,int conditionType=1)
        {
            var data = new CondiCreateReq();
            var symbol = order.Symbol;
            var code_F = new Code_F(order.Symbol);
            if (order.Exchange == Exchange_F.SGE)
            {
                symbol = code_F.DisplayCode;
            }
            data.instrument_id = symbol;
            data.exchange_id = order.Exchange.ToString();
            // The original order.Symbol, not the display form, is passed on, so the OVER settings
            // lookup and the variety lookup see the same symbol Code_F was built from.
            data.order_price_type = ToOrderPriceType(order.OrderType,  order.OrderSide, order.Symbol);
            data.limit_price = order.OrderPrice;
            data.direction = ToOrderSide(order.OrderSide);
            data.comb_offset_flag = ToOffset(order.Offset);
            data.volume_total_original = order.Volume;
            data.valid_period_count = order.ValidDays;
            data.condition_type = conditionType;
            data.condition = ToCondiCondition(order);
            data.instrument_type = (uint)(code_F.ProductClass == ProductClass.ProductClass_Metal ? 2 : 1);
            data.slideprice_type = (int)order.SlidePriceType;
            data.slide_value =order.SlideValue;
            return data;
        }
        /// <summary>
        /// Builds the server trigger expression. Price conditions strip &lt;, &gt; and = to get the
        /// number and use f108 for a leading &gt; and f109 for a leading &lt;. A positive
        /// PriceLimitUnit with one of the four listed order types switches to f1089 or f1099,
        /// adding the price-type code and the signed offset. An empty condition, or a price
        /// condition starting with neither &gt; nor &lt;, yields an empty string.
        /// </summary>
        public static string ToCondiCondition(CondiOrderInfo order)
        {
            string result =string.Empty;
            if (string.IsNullOrWhiteSpace(order.Condition))
            {
                return result;
            }
            if (order.ConditionType == ConditionType.Price)
            {
                string triggerPriceStr = order.Condition.Replace("<", "").Replace(">", "").Replace("=", "").Trim();
                List<OrderType> priceLimitOrderTypeList = new List<OrderType>()
                {
                    OrderType.MarketToLimit,
                OrderType.BUY
                , OrderType.SELL
                , OrderType.OVER
                };
                // Example: ">=3500" on a Buy with type BUY, PriceLimitUnit 2 and PriceStep 1 gives
                // "f1089(3500,8,2)"; with PriceLimitUnit 0, or an LMT order, it gives
                // "f108(3500)".
                if (order.Condition.StartsWith(">"))
                {
                    if (order.PriceLimitUnit > 0 && priceLimitOrderTypeList.Contains(order.OrderType))
                    {
                        result = $"f1089({triggerPriceStr},{ToOrderPriceType(order.OrderType, order.OrderSide, order.Symbol)}," +
                            $"{ToServerPriceUnit(order.OrderSide, order.PriceLimitUnit, order.Symbol)})";
                        return result;
                    }
                    result = $"f108({triggerPriceStr})";
                }
                else if (order.Condition.StartsWith("<"))
                {
                    if (order.PriceLimitUnit > 0 && priceLimitOrderTypeList.Contains(order.OrderType))
                    {
                        result = $"f1099({triggerPriceStr},{ToOrderPriceType(order.OrderType,  order.OrderSide, order.Symbol)}," +
                            $"{ToServerPriceUnit(order.OrderSide, order.PriceLimitUnit, order.Symbol)})";
                        return result;
                    }
                    result = $"f109({triggerPriceStr})";
                }
            }
            else if (order.ConditionType == ConditionType.Time)
            {
                // Time triggers are sent as digits only, so "14:30:00" becomes "143000". Unlike
                // price triggers, a positive PriceLimitUnit selects f1819 for any order type.
                string dateTimeStr = order.Condition.Replace(":", "").Trim();
                if (order.PriceLimitUnit > 0)
                {
                    result = $"f1819({dateTimeStr},{ToOrderPriceType(order.OrderType,  order.OrderSide, order.Symbol)}," +
                        $"{ToServerPriceUnit(order.OrderSide, order.PriceLimitUnit, order.Symbol)})";
                    return result;
                }
                result = $"f181({dateTimeStr})";
            }
            else if (order.ConditionType == ConditionType.PriceAndTime)
            {
                // The time comes from Condition and the price from ConditionAdded. priceUp is 1
                // only when ConditionAdded starts with ">", so a leading "<" or "=" sends 0. This
                // form has no price-type or offset arguments.
                string dateTimeStr = order.Condition.Replace(":", "").Trim();
                string triggerPriceStr = order.ConditionAdded.Replace("<", "").Replace(">", "").Replace("=", "").Trim();
                int priceUp = order.ConditionAdded.StartsWith(">") ? 1 : 0;
                result = $"f1812({dateTimeStr},{triggerPriceStr},{priceUp})";
            }
            else if(order.ConditionType == ConditionType.DelayTime)
            {
                /// 盘中延时单（目前仅支持数字及团交所），格式：Delay(5020:10:20:7:5)，以数字期权为例，
                /// 依次返回5020/10:20开盘后延迟5秒后触发7手卖出开仓单
                string delayStr = order.Condition.Length == 8 ? order.Condition.Substring(0, 5) : order.Condition;
                // An 8-character Condition is cut to its first five characters before it is
                // wrapped in f64(...); any other length is sent whole.
                result = $"f64({delayStr})";
            }
            return result;
        }
        #endregion
        #region 止损单
        /// <summary>
        /// Builds the outbound request for a stop order. Unlike BuildCondiCreateReq, condition_type
        /// comes from ToStopOrderConditionType, and the request also carries stop_loss_type,
        /// base_price_type and price_difference as numeric enum values, the same fields
        /// ConvertStopOrder reads back.
        /// </summary>
        public static CondiCreateReq BuildStopOrderCreateReq(StopOrderInfo stopOrder)
        {
            var data = new CondiCreateReq();
            var symbol = stopOrder.Symbol;
            var code_F = new Code_F(stopOrder.Symbol);
            if (stopOrder.Exchange == Exchange_F.SGE)
            {
                symbol = code_F.DisplayCode;
            }
            data.instrument_id = symbol;
            data.exchange_id = stopOrder.Exchange.ToString();
            data.order_price_type = ToOrderPriceType(stopOrder.OrderType, stopOrder.OrderSide, stopOrder.Symbol);
            data.direction = ToOrderSide(stopOrder.OrderSide);
            data.slideprice_type = (int)stopOrder.SlidePriceType;
            data.slide_value = stopOrder.SlideValue;
            data.comb_offset_flag = ToOffset(stopOrder.Offset);
            data.limit_price = stopOrder.OrderPrice;
            data.volume_total_original = stopOrder.Volume;
            data.valid_period_count = stopOrder.ValidDays;
            data.condition_type = ToStopOrderConditionType(stopOrder);
            data.condition = GetStopOrderCondition(stopOrder);
            data.stop_loss_type = (int)stopOrder.StopTriggerPriceType;
            data.base_price_type = (int)stopOrder.StopBasePrice;
            data.price_difference = stopOrder.PriceDifference;
            data.instrument_type = (uint)(code_F.ProductClass == ProductClass.ProductClass_Metal ? 2 : 1);
            return data;
        }
        /// <summary>
        /// Writes the trigger expression for a stop order. Plain stops choose f108 or f109 from
        /// side and stop type: a Sell stop-loss uses f108 and a Buy stop-loss f109, and take-profit
        /// is the mirror. Dynamic forms add the local time as yyyyMMddHHmmss and a direction flag,
        /// 0 for Buy and 1 for Sell. A DynamicStopLoss with a zero DynamicTrackUnit, or any other
        /// StopType, returns an empty string.
        /// </summary>
        public static string GetStopOrderCondition(StopOrderInfo stopOrder)
        {
            string result = string.Empty;
            if (stopOrder.StopType == StopType.StopProfit)
            {
                // With a self-defined trigger price type the expression has no arguments, so
                // ParseCondition reads its DynamicTrackUnit back as 0.
                if (stopOrder.StopTriggerPriceType == TriggerPriceType.PriceSelf_Define)
                {
                    //最新价
                    result = "f1241()";
                }
                else
                {
                    if (stopOrder.DynamicTrackUnit != 0)
                    {
                        //动态追踪止盈
                        // 止盈触价
                        int direction = stopOrder.OrderSide == OrderSide.Buy ? 0 : 1; 
                        // The trigger is shifted one track unit: TriggerPx 100 with track 5 sends
                        // 105 for a Sell and 95 for a Buy. ParseCondition does not read this value
                        // back; ConvertStopOrder takes the server's trigger_price for this case.
                        double trigger = stopOrder.TriggerPx + (stopOrder.OrderSide == OrderSide.Sell ? 1 : -1) * stopOrder.DynamicTrackUnit;

                        result = $"f1241({trigger},{stopOrder.DynamicTrackUnit},{DateTime.Now.ToString("yyyyMMddHHmmss")},{direction})";
                    }
                    else
                    {
                        result = stopOrder.OrderSide == OrderSide.Sell ? $"f109({stopOrder.TriggerPx})" : $"f108({stopOrder.TriggerPx})";
                    }//普通止盈
                }
                    
            }
            else if(stopOrder.StopType == StopType.DynamicStopLoss && stopOrder.DynamicTrackUnit != 0)
            {
                //止损单追价 1242
                int direction = stopOrder.OrderSide == OrderSide.Buy ? 0 : 1;
                // Shifted the opposite way from take-profit: TriggerPx 100 with track 5 sends 95
                // for a Sell and 105 for a Buy. ParseCondition undoes it with the direction
                // argument, adding the track for 1 (95+5=100) and subtracting it for 0
                // (105-5=100).
                double trigger = stopOrder.TriggerPx + (stopOrder.OrderSide == OrderSide.Sell ? -1 : 1) * stopOrder.DynamicTrackUnit;
                result = $"f1242({trigger},{stopOrder.DynamicTrackUnit},{DateTime.Now.ToString("yyyyMMddHHmmss")},{direction})";
            }
            else if(stopOrder.StopType == StopType.StopLoss)
            {
                result = stopOrder.OrderSide == OrderSide.Sell ? $"f108({stopOrder.TriggerPx})" : $"f109({stopOrder.TriggerPx})";
                //普通止损
            }
            return result;
        }
        /// <summary>
        /// Server condition types: 16 for take-profit with a nonzero track unit, 8 for every
        /// DynamicStopLoss, and 2 for everything else, plain take-profit and stop-loss included.
        /// </summary>
        private static int ToStopOrderConditionType(StopOrderInfo stopOrder)
        {
            if (stopOrder.StopType == StopType.StopProfit)
            {

                if(stopOrder.DynamicTrackUnit!=0)
                {
                    return 16; // 动态追踪止盈单
                }
            }
            else if (stopOrder.StopType == StopType.DynamicStopLoss)
            {
                return 8; //动态止损单
            }
            return 2; //市价
        }
        /// <summary>
        /// Builds a new list on each call and only tests membership in {2, 8, 16}, the three codes
        /// ToStopOrderConditionType returns.
        /// </summary>
        public static bool BelongToStopOrder(int serverConditionType)
        {
            List<int> stopOrderServerType = new List<int>() { 2, 8, 16 };
            return stopOrderServerType.Contains(serverConditionType);
        }
        /// <summary>
        /// Returns Close when CompanyCollection.IsMoNi is true for the account or
        /// SettingHelpers.GetIsFirstToday is true for the symbol, and CloseYesterday otherwise. The
        /// settings lookup is skipped once the account check is true.
        /// </summary>
        public static Offset GetStopOrderOffset(BrokerAccount account, string symbol)
        {
            if (CompanyCollection.IsMoNi(account) || SettingHelpers.GetIsFirstToday(new Code_F(symbol)))
            {
                return Offset.Close; 
            }
            return Offset.CloseYesterday;
        }
        /// <summary>
        /// Rebuilds a StopOrderInfo from a server row, or logs and returns null when the condition
        /// expression cannot be parsed. Order matters: OrderSide is set before GetOrderType and
        /// ParseCondition, which read codes against the side, and OrderType is then replaced by
        /// OVER whenever a slide type was recognised.
        /// </summary>
        public static StopOrderInfo ConvertStopOrder(CondiRespOrder item, BrokerAccount account)
        {
            StopOrderInfo stopOrder = new StopOrderInfo();
            stopOrder.Symbol = item.instrument_id;
            // An unparsable exchange_id leaves Exchange at the new object's initial value, so the
            // SGE symbol mapping below does not run for it.
            if(Enum.TryParse<Exchange_F>(item.exchange_id, out Exchange_F e))
            {
                stopOrder.Exchange = e;
            }
            var code_F = new Code_F(item.instrument_id);
            if (stopOrder.Exchange == Exchange_F.SGE)
            {
                stopOrder.Symbol = code_F.InstrumentId;
            }
            stopOrder.BrokerAccount = account;
            if (DateTime.TryParse(item.insert_time, out DateTime createTime))
            {
                stopOrder.CreateTime = createTime;
            }
            // When modify_time cannot be parsed, ModifyTime falls back to CreateTime, but only if
            // CreateTime is no longer DateTime.MinValue.
            if (DateTime.TryParse(item.modify_time, out DateTime modifyTime))
            {
                stopOrder.ModifyTime = modifyTime;
            }
            else if (stopOrder.CreateTime != DateTime.MinValue)
            {
                stopOrder.ModifyTime = stopOrder.CreateTime;
            }
            stopOrder.Offset = GetOffset(item.comb_offset_flag);
            stopOrder.ErrorMsg = item.message;
            // Status 6 sets OrderNo to -1 and every other status sets 0.
            stopOrder.OrderNo = item.condition_status == 6 ? -1 : 0;
            stopOrder.OrderSide = GetOrderSide(item.direction);
            // limit_price takes part in the LMT check: price-type code 1 with a zero price reads
            // back as BUY.
            stopOrder.OrderType = GetOrderType(item.order_price_type, stopOrder.OrderSide, item.limit_price);
            stopOrder.SlidePriceType = GetOrderSlidePriceType(stopOrder.OrderType, item.slideprice_type);
            // Only slide codes 0 and 1 give a real SlidePriceType, so only they turn the order
            // into OVER; the -1 sentinel keeps the decoded type.
            if (stopOrder.SlidePriceType != (SlidePriceType)(-1))
            {
                stopOrder.OrderType = OrderType.OVER;
            }
            stopOrder.SlideValue = item.slide_value;
            stopOrder.OrderPrice = item.limit_price;
      
            stopOrder.StopID = item.order_no;
            stopOrder.StopOrderStatus = GetStatus(item.condition_status);
            if(!ParseCondition(item.condition,stopOrder.OrderSide, out StopType stopType, out double trgPx, out double dynamicTrack))
            {
                LogHelper.Trade.LogError("Error StopOrder! condition:"+item.condition);
                return null;
            }
            stopOrder.DynamicTrackUnit = dynamicTrack;
            stopOrder.StopType = stopType;
            // For dynamic take-profit, ParseCondition leaves triggerPx at 0, so the server's
            // trigger_price is used; every other stop type uses the parsed price.
            stopOrder.TriggerPx =stopType==StopType.StopProfit && dynamicTrack!=0 ? item.trigger_price : trgPx; 
            stopOrder.TriggerTime = item.trigger_time;
            stopOrder.Volume = item.volume_total_original;
            stopOrder.ExpireDate = item.expire_date.ToString();
            stopOrder.ValidDays = item.valid_period_count;
            // Both enums are parsed from the integer's text, and Enum.TryParse accepts any numeric
            // string, even one that matches no declared member.
            if (Enum.TryParse<TriggerPriceType>(item.stop_loss_type.ToString(), out TriggerPriceType triggerType))
            {
                stopOrder.StopTriggerPriceType = triggerType;
            }
            if (Enum.TryParse<LimitStopBasePrice>(item.base_price_type.ToString(), out LimitStopBasePrice basePrice))
            {
                stopOrder.StopBasePrice = basePrice;
            }
            stopOrder.PriceDifference = item.price_difference;
            stopOrder.ProductClass = code_F.ProductClass;
            return stopOrder;
        }
        /// <summary>
        /// Reads the tag in the first five characters. f1242 yields the track unit and a trigger
        /// shifted back by the direction flag; f1241 reads only the track unit and leaves triggerPx
        /// at 0; "f108(" and "f109(" take the number inside the parentheses and derive stop-loss or
        /// take-profit from the side. Null, blank or shorter-than-six input, or any other tag,
        /// returns false.
        /// </summary>
        private static bool ParseCondition( string conditon, OrderSide orderSide,out StopType stopType,out double triggerPx,out double dynamicTrack)
        {
            stopType = StopType.StopLoss;
            triggerPx = 0; 
            dynamicTrack = 0; 
            if (string.IsNullOrWhiteSpace(conditon) || conditon.Length <6)
            {
                return false;
            }
            string tag = conditon.Substring(0, 5);
            if(tag == "f1242")
            {
                stopType = StopType.DynamicStopLoss;
                // Substring(6) skips "f1242(" and Trim(')') drops the closing parenthesis, leaving
                // the comma-separated arguments.
                string parms = conditon.Substring(6).Trim(')');
                string[] strarr = parms.Split(',');
                if(strarr.Length < 2)
                {
                    return false;
                }
                if(!double.TryParse(strarr[0],out triggerPx))
                {
                    return false;
                }
                if (!double.TryParse(strarr[1], out dynamicTrack))
                {
                    return false;
                }
                // The fourth argument is the direction GetStopOrderCondition writes, 0 for Buy and
                // 1 for Sell.
                var direction = Convert.ToInt32(strarr[3]);
                triggerPx = triggerPx + (direction == 1 ? 1 : -1) * dynamicTrack;
                return true;
            }
            else if (tag == "f1241")
            {
                stopType = StopType.StopProfit;
                string parms = conditon.Substring(6).Trim(')');
                string[] strarr = parms.Split(',');
                if (strarr.Length >= 2)
                {
                    // A non-numeric second argument leaves dynamicTrack at 0, and the parse still
                    // succeeds.
                    double.TryParse(strarr[1], out dynamicTrack);
                }
               
                return true;
            }
            else if (tag == "f108(")
            {
                // Mirrors GetStopOrderCondition: f108 is a stop-loss for a Sell order and a
                // take-profit for a Buy order, and f109 the reverse.
                stopType = orderSide == OrderSide.Sell ? StopType.StopLoss : StopType.StopProfit;
            }
            else if (tag == "f109(")
            {
                stopType = orderSide == OrderSide.Buy ? StopType.StopLoss : StopType.StopProfit;
            }
            else
            {
                return false;
            }
            // For "f108(3500)", Substring(4) gives "(3500)", and the inner Substring drops the
            // first and last characters to leave "3500"; a non-numeric value leaves triggerPx at 0
            // but still returns true.
            string temp = conditon.Substring(4);
            double.TryParse(temp.Substring(1, temp.Length - 2), out triggerPx);
            return true;
        }
        #endregion
    }
}
