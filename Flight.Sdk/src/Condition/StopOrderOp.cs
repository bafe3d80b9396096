/*
 * Manages stop-profit/stop-loss condition orders on top of CondiRequest: public methods turn
 * StopOrderInfo values into create, modify, cancel, delete, start, pause and query requests, and
 * the static constructor subscribes to server pushes. A pushed order of one of the three stop
 * signal types is converted by ConvertStopOrder, merged into a per-account cache of live orders,
 * raised as StopOrderChanged and logged when triggered. A query for Valid orders replaces the
 * cache slice of one product class. Every cache access takes one lock. The trigger condition
 * travels as a text formula that GetCondition writes and ParseCondition reads back.
 */
using Flight.Base;
using Flight.Sdk;
using Privotec.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Jalsavan.Sdk;
using static Flight.Base.StopOrderInfo;

namespace Flight.Sdk.Condition
{
    /// <summary>
    /// 止盈止损单
    /// </summary>
    public static class StopOrderOp
    {
        /// <summary>
        /// Guards _validStopOrders and the lists inside it; every read or write of the cache in
        /// this class takes it.
        /// </summary>
        private static readonly object _objLock = new object();
        /// <summary>
        /// Per account, the orders last seen as Valid or Paused by a push, or the result of the
        /// latest Valid query for each product class.
        /// </summary>
        private static Dictionary<BrokerAccount, List<StopOrderInfo>> _validStopOrders = new Dictionary<BrokerAccount, List<StopOrderInfo>>();

        public static event Action<BrokerAccount, StopOrderInfo> StopOrderChanged;
        public static event Action<BrokerAccount, string, double> TriggerPriceChanged;

        /// <summary>
        /// Runs once before the class is first used, so pushes are only handled after something
        /// touches StopOrderOp; removing before adding leaves one subscription per event.
        /// </summary>
        static StopOrderOp()
        {
            CondiRequest.ConditionOrderChanged -= CondiRequest_ConditionOrderChanged;
            CondiRequest.ConditionOrderChanged += CondiRequest_ConditionOrderChanged;

            CondiRequest.TriggerPriceChanged -= CondiRequest_TriggerPriceChanged;
            CondiRequest.TriggerPriceChanged += CondiRequest_TriggerPriceChanged;
        }

        private static void CondiRequest_TriggerPriceChanged(BrokerAccount account, string orderNo, double triggerPrice)
        {
            // Empty order numbers and non-positive prices are dropped before they reach the cache
            // or listeners.
            if (string.IsNullOrWhiteSpace(orderNo) || triggerPrice <= 0)
                return;

            UpdateValidStopOrderPrice(account, orderNo, triggerPrice);

            TriggerPriceChanged?.Invoke(account, orderNo, triggerPrice);
        }

        private static void CondiRequest_ConditionOrderChanged(BrokerAccount account, CondiRespOrder respOrder)
        {
            // Pushes of other condition types, and orders whose condition text fails to parse, are
            // ignored; the cache is updated before StopOrderChanged fires, so handlers calling
            // GetValidOrder see the new state.
            if (respOrder == null || !BelongToStopOrder(respOrder.condition_type))
                return;

            var stopOrder = ConvertStopOrder(respOrder, account);
            if (stopOrder == null)
                return;

            UpdateValidStopOrders(account, stopOrder);

            StopOrderChanged?.Invoke(account, stopOrder);

            LogMessage(account, stopOrder);
        }

        static void LogMessage(BrokerAccount account, StopOrderInfo stopOrder)
        {
            // Only triggered orders produce a user log line; a non-zero OrderNo (status 6 on the
            // server) adds the failure message.
            if (stopOrder.StopOrderStatus != ConditionStatus.Triggered) return;

            string msg = $"{account.AccountID} 止盈止损已触发，{stopOrder.Symbol} {stopOrder.OrderSide.GetEnumDescription()} {stopOrder.Offset.GetEnumDescription()} {stopOrder.Volume}手";
            if (stopOrder.OrderNo != 0)
                msg += $" 委托失败：{stopOrder.ErrorMsg}";
           
            NotifyCommands.Instance.InvokePrintLogMessage(msg, account);
        }

        public static async Task<ResultInfo> Create(BrokerAccount account, StopOrderInfo stopOrder, ParentOrder parentOrder = null)
        {
            // The caller's object is mutated: its Offset is overwritten before the request is
            // built.
            stopOrder.Offset = GetOffset(account, stopOrder.Symbol);

            CondiCreateReq req = BuildCreateReq(stopOrder);

            return await CondiRequest.CreateAsync(account, req, parentOrder).ConfigureAwait(false);
        }

        /// <summary>
        /// 创建多个条件单，条件单组
        /// </summary>
        public static async Task<ResultInfo> CreateMultiple(BrokerAccount account, CondiOrderInfo condiOrder, List<StopOrderInfo> listStopOrder, ParentOrder parentOrder = null)
        {
            // The main condition order always comes first in the nested list, followed by the stop
            // orders in input order; with no stop orders the plain single create is sent instead.
            CondiCreateReq req = CondiOrderOp.BuildCreateReq(condiOrder, 4);

            if (listStopOrder == null || listStopOrder.Any() == false)
                return await CondiRequest.CreateAsync(account, req, parentOrder);

            List<CondiCreateReq> listReq = new List<CondiCreateReq>();
            listReq.Add(req);

            foreach (StopOrderInfo order in listStopOrder)
            {
                order.Offset = GetOffset(account, order.Symbol);
                CondiCreateReq reqStop = BuildCreateReq(order);
                listReq.Add(reqStop);
            }

            return await CondiRequest.CreateNestAsync(account, listReq, parentOrder).ConfigureAwait(false);
        }

        public static async Task<ResultInfo> Modify(BrokerAccount account, StopOrderInfo stopOrder, ParentOrder parentOrder = null)
        {
            // Unlike BuildCreateReq, the modify request carries no exchange, condition type,
            // stop-loss type, base price or price difference, and sends Symbol unchanged even for
            // HKFE.
            stopOrder.Offset = GetOffset(account, stopOrder.Symbol);

            CondiModifyReq req = new CondiModifyReq()
            {
                order_no = stopOrder.StopID,
                order_price_type = CondiConvert.ToOrderPriceType(stopOrder.OrderType, stopOrder.OrderSide, stopOrder.Symbol),
                direction = CondiConvert.ToOrderSide(stopOrder.OrderSide),
                slideprice_type = (int)stopOrder.SlidePriceType,
                slide_value = stopOrder.SlideValue,
                comb_offset_flag = CondiConvert.ToOffset(stopOrder.Offset),
                limit_price = stopOrder.OrderPrice,
                volume_total_original = stopOrder.Volume,
                valid_period_count = stopOrder.ValidDays,
                condition = GetCondition(stopOrder),
                instrument_id = stopOrder.Symbol
            };

            return await CondiRequest.ModifyAsync(account, req, parentOrder).ConfigureAwait(false);
        }

        public static async Task<ResultInfo> Cancel(BrokerAccount account, string stopID, ParentOrder parentOrder = null)
        {
            // Cancel, Remove, Start and Pause forward the stop ID unchanged; the cache only
            // changes when the server later pushes the new status.
            return await CondiRequest.CancelAsync(account, stopID, parentOrder).ConfigureAwait(false);
        }

        public static async Task<ResultInfo> Remove(BrokerAccount account, string stopID, ParentOrder parentOrder = null)
        {
            return await CondiRequest.DeleteAsync(account, stopID, parentOrder).ConfigureAwait(false);
        }

        public static async Task<ResultInfo> Start(BrokerAccount account, string stopID, ParentOrder parentOrder = null)
        {
            return await CondiRequest.StartAsync(account, stopID, parentOrder).ConfigureAwait(false);
        }

        public static async Task<ResultInfo> Pause(BrokerAccount account, string stopID, ParentOrder parentOrder = null)
        {
            return await CondiRequest.PauseAsync(account, stopID, parentOrder).ConfigureAwait(false);
        }

        public static async Task<ResultInfo<List<StopOrderInfo>>> Get(BrokerAccount account, ConditionStatus status, int days, string stopID = "", ProductClass productClass = ProductClass.Stock)
        {
            // In SDK mode the three stop signal types are combined with bitwise OR so one query
            // returns all of them; otherwise only plain StopOrder is asked for.
            CondiQueryReq req = new CondiQueryReq
            {
                condition_type = CondiRequest.CondiRequestType == CondiRequestType.SDK
                    ? ((int)SignalType.StopOrder | (int)SignalType.StopBreakEvent | (int)SignalType.StopDynamicLoss)
                    : (int)SignalType.StopOrder,
                condition_status = (int)status,
                order_no = stopID,
                instrument_type = (uint)(productClass == ProductClass.Futures ? 2 : 1)
            };

            // A non-positive days leaves the time window unset; for days = 3 the window runs from
            // three days before server time to one day after it.
            if (days > 0)
            {
                req.begin_time = DateTimeService.ServerTime.AddDays(-days).ToString("yyyy-MM-dd HH:mm:ss");
                req.end_time = DateTimeService.ServerTime.AddDays(1).ToString("yyyy-MM-dd HH:mm:ss");
            }

            var resp = await CondiRequest.QueryAsync(account, req).ConfigureAwait(false);
            if (resp.IsError) return new ResultInfo<List<StopOrderInfo>>(resp.ErrorNo, resp.ErrorMsg, null);

            // A null data list counts as empty, so a Valid query with no rows still clears that
            // product class from the cache.
            resp.Data = resp.Data ?? new List<CondiRespOrder>();

            List<StopOrderInfo> data = new List<StopOrderInfo>();
            foreach (var item in resp.Data)
            {
                var stopOrder = ConvertStopOrder(item, account);
                // Orders whose condition fails to parse are left out of the result.
                if (stopOrder != null)
                    data.Add(stopOrder);
            }

            // Only a Valid query refreshes the cache, since that is the status the cache mirrors.
            if (status == ConditionStatus.Valid)
                UpdateValidOrders(account, data, productClass);

            return new ResultInfo<List<StopOrderInfo>>(0, "查询成功", data);
        }

        /// <summary>
        /// Replaces just the entries of the queried product class, so a stock query and a futures
        /// query do not wipe each other's orders.
        /// </summary>
        static void UpdateValidOrders(BrokerAccount account, List<StopOrderInfo> list, ProductClass productClass)
        {
            lock (_objLock)
            {
                if (_validStopOrders.TryGetValue(account, out var orders))
                {
                    orders.RemoveAll(r => r.ProductClass == productClass);          // 丢弃掉原来的
                    orders.AddRange(list.FindAll(r=> r.ProductClass== productClass)); // 加上新的
                }
                else
                {
                    // On first insert a copy of the caller's list becomes the cache entry and may
                    // hold orders of any product class.
                    _validStopOrders.Add(account, new List<StopOrderInfo>(list));
                }
            }
        }

        /// <summary>
        /// Searches every account and returns the cached instance itself, not a copy; if a StopID
        /// appears under several accounts, the first one found wins.
        /// </summary>
        public static StopOrderInfo GetValidOrder(string stopID)
        {
            lock (_objLock)
            {
                foreach (var list in _validStopOrders.Values)
                {
                    foreach (var order in list)
                    {
                        if (order.StopID == stopID)
                            return order;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// The new list holds the same order instances as the cache; an unknown account yields an
        /// empty list.
        /// </summary>
        public static List<StopOrderInfo> GetValidOrder(BrokerAccount account)
        {
            List<StopOrderInfo> copyedOrders = new();
            lock (_objLock)
            {
                if (_validStopOrders.TryGetValue(account, out var orders))
                    orders.ForEach(x => copyedOrders.Add(x));
            }

            return copyedOrders;
        }

        private static void UpdateValidStopOrderPrice(BrokerAccount account, string stopID, double price)
        {
            lock (_objLock)
            {
                if (_validStopOrders.TryGetValue(account, out var orders))
                {
                    int index = orders.FindIndex(x => x.StopID == stopID);
                    if (index >= 0)
                        orders[index].TriggerPx = Math.Round(price, 3);
                }
            }
        }

        private static void UpdateValidStopOrders(BrokerAccount account, StopOrderInfo stopOrder)
        {
            lock (_objLock)
            {
                if (_validStopOrders.TryGetValue(account, out var orders) == false)
                {
                    orders = new List<StopOrderInfo>();
                    _validStopOrders.Add(account, orders);
                }

                int index = orders.FindIndex(x => x.StopID == stopOrder.StopID);
                // Valid or Paused replaces the entry with the same StopID or appends it; any other
                // status, such as Triggered, removes it.
                if (stopOrder.StopOrderStatus == ConditionStatus.Valid || stopOrder.StopOrderStatus == ConditionStatus.Paused)
                {
                    if (index >= 0)
                        orders[index] = stopOrder;
                    else
                        orders.Add(stopOrder);
                }
                else
                {
                    if (index >= 0)
                        orders.RemoveAt(index);
                }
            }
        }

        public static void RemoveAutoWhenPositionChanged(BrokerAccount account, List<PositionInfo> positions)
        {
            // A null list skips the check, while an empty list cancels every valid or paused order
            // of the account.
            if (positions == null) return;

            List<StopOrderInfo> list = new List<StopOrderInfo>();
            List<StopOrderInfo> orders = GetValidOrder(account).FindAll(x => x.StopOrderStatus == ConditionStatus.Valid || x.StopOrderStatus == ConditionStatus.Paused);
            if (orders == null || orders.Count == 0)
                return;

            foreach (var item in orders)
            {
                // A sell stop protects a long position and a buy stop a short one; the order is
                // cancelled when no position of that symbol and side remains.
                PosSide posSide = item.OrderSide == OrderSide.Sell ? PosSide.Long : PosSide.Short;
                if (positions.FindIndex(x => x.Symbol == item.Symbol && x.PosSide == posSide) < 0)
                    list.Add(item);
            }

            list.ForEach(x =>
            {
                LogHelper.Trade.LogInfo($"{account} position clear,auto cancel stoporder {x.StopID} {x.Symbol} {x.OrderSide}");
                // The task is not awaited, so every cancel is sent without waiting for earlier
                // results.
                Cancel(account, x.StopID);
            });
        }

        public static StopOrderInfo ConvertStopOrder(CondiRespOrder item, BrokerAccount account)
        {
            StopOrderInfo stopOrder = new StopOrderInfo
            {
                Symbol = item.instrument_id
            };

            // Parsing is case-sensitive; on failure Exchange keeps the enum default.
            if (Enum.TryParse(item.exchange_id, false, out Exchange_F exchange))
                stopOrder.Exchange = exchange;

            Code_F code = new Code_F(item.instrument_id);
            // For HKFE the cached symbol becomes Code_F's InstrumentId, while BuildCreateReq sends
            // DisplayCode for HKFE.
            if (stopOrder.Exchange == Exchange_F.HKFE)
                stopOrder.Symbol = code.InstrumentId;

            stopOrder.BrokerAccount = account;
            if (DateTime.TryParse(item.insert_time, out var createTime))
                stopOrder.CreateTime = createTime;
            // Modify time falls back to create time; both stay MinValue when neither string
            // parses.
            if (DateTime.TryParse(item.modify_time, out var modifyTime))
                stopOrder.ModifyTime = modifyTime;
            else if (stopOrder.CreateTime != DateTime.MinValue)
                stopOrder.ModifyTime = stopOrder.CreateTime;

            stopOrder.Offset = CondiConvert.GetOffset(item.comb_offset_flag);
            stopOrder.ErrorMsg = item.message;
            stopOrder.OrderNo = (item.condition_status == 6) ? -1 : 0; 
            stopOrder.OrderSide = CondiConvert.GetOrderSide(item.direction);
            stopOrder.OrderType = CondiConvert.GetOrderType(item.order_price_type, stopOrder.OrderSide, item.limit_price);
            stopOrder.SlidePriceType = CondiConvert.GetOrderSlidePriceType(stopOrder.OrderType, item.slideprice_type);
            // Any valid slide price type overrides the order type that GetOrderType derived with
            // MKT.
            if (stopOrder.SlidePriceType != SlidePriceType.INVALID)
                stopOrder.OrderType = OrderType.MKT;

            stopOrder.SlideValue = item.slide_value;
            stopOrder.OrderPrice = item.limit_price;
            stopOrder.StopID = item.order_no;

            stopOrder.StopOrderStatus = CondiConvert.GetStatus(item.condition_status);

            // A condition that cannot be parsed discards the whole order after logging it.
            if (!ParseCondition(item.condition, stopOrder.OrderSide, out StopType stopType, out double triggerPrice, out double dynamicTrack))
            {
                LogHelper.Trade.LogError("Error StopOrder! condition:" + item.condition);
                return null;
            }

            stopOrder.DynamicTrackUnit = dynamicTrack;
            stopOrder.StopType = stopType;
            // For a trailing stop loss the server's trigger_price is used, because ParseCondition
            // leaves the trigger price at 0 for f1241.
            stopOrder.TriggerPx = (stopType == StopType.StopLoss && dynamicTrack != 0) ? item.trigger_price : triggerPrice;

            stopOrder.TriggerTime = item.trigger_time;
            stopOrder.Volume = item.volume_total_original;
          
            stopOrder.ExpireDate = item.expire_date.ToString();
            stopOrder.ValidDays = item.valid_period_count;
            // Stop-loss type and base price are copied only when their text parses into the enums;
            // otherwise the defaults remain.
            if (Enum.TryParse(item.stop_loss_type.ToString(), out TriggerPriceType priceType))
                stopOrder.StopTriggerPriceType = priceType;
            if (Enum.TryParse(item.base_price_type.ToString(), out LimitStopBasePrice basePriceType))
                stopOrder.StopBasePrice = basePriceType;
            stopOrder.PriceDifference = item.price_difference;

            // Taken from Code_F on the raw instrument_id; UpdateValidOrders uses it to split the
            // cache by class.
            stopOrder.ProductClass = code.ProductClass;
            return stopOrder;
        }

        public static CondiCreateReq BuildCreateReq(StopOrderInfo stopOrder)
        {            
            string symbol = stopOrder.Symbol;
            Code_F code = new Code_F(stopOrder.Symbol);
            if (stopOrder.Exchange == Exchange_F.HKFE)
                symbol = code.DisplayCode;

            // Order price type is derived from the raw Symbol even when HKFE sends DisplayCode;
            // instrument_type is 2 for futures and 1 for everything else.
            CondiCreateReq req = new CondiCreateReq()
            {
                instrument_id = symbol,
                exchange_id = stopOrder.Exchange.ToString(),
                order_price_type = CondiConvert.ToOrderPriceType(stopOrder.OrderType, stopOrder.OrderSide, stopOrder.Symbol),
                direction = CondiConvert.ToOrderSide(stopOrder.OrderSide),
                slideprice_type = (int)stopOrder.SlidePriceType,
                slide_value = stopOrder.SlideValue,
                comb_offset_flag = CondiConvert.ToOffset(stopOrder.Offset),
                limit_price = stopOrder.OrderPrice,
                volume_total_original = stopOrder.Volume,
                valid_period_count = stopOrder.ValidDays,
                condition_type = ToConditionType(stopOrder),
                condition = GetCondition(stopOrder),

                stop_loss_type = (int)stopOrder.StopTriggerPriceType,
                base_price_type = (int)stopOrder.StopBasePrice,
                price_difference = stopOrder.PriceDifference,

                instrument_type = (uint)(code.ProductClass == ProductClass.Futures ? 2 : 1)
            };           

            return req;
        }

        public static string GetCondition(StopOrderInfo stopOrder)
        {
            string conditon = string.Empty;
            if (stopOrder.StopType == StopType.StopLoss)
            {
                // With the DynamicTrack trigger type the formula is sent without parameters.
                if (stopOrder.StopTriggerPriceType == TriggerPriceType.DynamicTrack)
                {
                    conditon = "f1241()";
                }
                else if (stopOrder.DynamicTrackUnit != 0)
                {
                    // Trailing stop loss: a sell with TriggerPx 100 and unit 2 gives firstPrice
                    // 102 and upDown 1; a buy gives 98 and upDown 0. The timestamp uses local
                    // time.
                    int upDown = stopOrder.OrderSide == OrderSide.Buy ? 0 : 1;
                    double sign = stopOrder.OrderSide == OrderSide.Sell ? 1 : -1;
                    double firstPrice = stopOrder.TriggerPx + sign * stopOrder.DynamicTrackUnit;
                    conditon = $"f1241({firstPrice},{stopOrder.DynamicTrackUnit},{DateTime.Now.ToString("yyyyMMddHHmmss")},{upDown})";
                }
                else
                {
                    // Fixed stop loss uses f109 for sells and f108 for buys; stop profit below
                    // uses the reverse pairing, and ParseCondition relies on the same mapping.
                    conditon = (stopOrder.OrderSide == OrderSide.Sell)
                                                    ? string.Format("f109({0})", stopOrder.TriggerPx)
                                                    : string.Format("f108({0})", stopOrder.TriggerPx);
                }
            }
            else if (stopOrder.StopType == StopType.BreakEvent && stopOrder.DynamicTrackUnit != 0)
            {
                // Break-even moves the first price the other way: a sell with TriggerPx 100 and
                // unit 2 gives 98 and upDown 1, which ParseCondition turns back into 98 + 2 = 100.
                int upDown = stopOrder.OrderSide == OrderSide.Buy ? 0 : 1;
                double sign = stopOrder.OrderSide == OrderSide.Sell ? -1 : 1;
                double firstPrice = stopOrder.TriggerPx + sign * stopOrder.DynamicTrackUnit;
                conditon = $"f1242({firstPrice},{stopOrder.DynamicTrackUnit},{DateTime.Now.ToString("yyyyMMddHHmmss")},{upDown})";
            }
            else if (stopOrder.StopType == StopType.StopProfit)
            {
                conditon = (stopOrder.OrderSide == OrderSide.Sell)
                                                    ? string.Format("f108({0})", stopOrder.TriggerPx)
                                                    : string.Format("f109({0})", stopOrder.TriggerPx);
            }

            // Combinations matched by no branch, such as break-even with a zero unit, return an
            // empty string.
            return conditon;
        }

        static bool ParseCondition(string conditon, OrderSide orderSide, out StopType stopType, out double triggerPx, out double dynamicTrack)
        {
            stopType = StopType.StopProfit;
            triggerPx = 0;
            dynamicTrack = 0;

            // The shortest accepted form, e.g. "f108()", has six characters.
            if (string.IsNullOrWhiteSpace(conditon) || conditon.Length < 6)
                return false;

            string prefix = conditon.Substring(0, 5);
            if (prefix == "f1242")
            {
                stopType = StopType.BreakEvent;
                // Substring(6) skips "f1242(" and Trim removes the closing parenthesis, leaving
                // comma-separated parameters.
                string[] arrParams = conditon.Substring(6).Trim(')').Split(',');
                if (arrParams.Length < 4)
                    return false;

                if (!double.TryParse(arrParams[0], out double firstPrice))
                    return false;

                if (!double.TryParse(arrParams[1], out dynamicTrack))
                    return false;

                int upDown = Convert.ToInt32(arrParams[3]);
                // upDown 1 adds the unit back and 0 subtracts it, undoing the offset that
                // GetCondition applied.
                double sign = (upDown == 1) ? 1 : -1;

                triggerPx = firstPrice + sign * dynamicTrack;

                return true;
            }
            else if (prefix == "f1241")
            {
                stopType = StopType.StopLoss;

                string[] arrParams = conditon.Substring(6).Trim(')').Split(',');
                // "f1241()" leaves a single empty parameter, so dynamicTrack and triggerPx stay 0
                // and the result is still true.
                if (arrParams.Length >= 2)
                    double.TryParse(arrParams[1], out dynamicTrack);

                return true;
            }
            else if (prefix == "f108(")
            {
                // The side decides the type: f108 on a sell is stop profit and on a buy is stop
                // loss, mirroring GetCondition.
                stopType = (orderSide == OrderSide.Sell) ? StopType.StopProfit : StopType.StopLoss;
            }
            else if (prefix == "f109(")
            {
                stopType = (orderSide == OrderSide.Buy) ? StopType.StopProfit : StopType.StopLoss;
            }
            else
            {
                return false;
            }

            string value = conditon.Substring(4);
            // For "f108(12.5)", Substring(4) gives "(12.5)" and the inner Substring gives "12.5";
            // a parse failure leaves 0 but still returns true.
            double.TryParse(value.Substring(1, value.Length - 2), out triggerPx);

            return true;
        }

        static int ToConditionType(StopOrderInfo stopOrder)
        {
            // A stop loss with a non-zero track unit maps to StopDynamicLoss and break-even always
            // maps to StopBreakEvent; every other case falls through to StopOrder.
            switch (stopOrder.StopType)
            {
                case StopType.StopLoss:
                    if (stopOrder.DynamicTrackUnit != 0)
                        return (int)SignalType.StopDynamicLoss;
                    break;
                case StopType.BreakEvent:
                    return (int)SignalType.StopBreakEvent;
            }
        
            return (int)SignalType.StopOrder;
        }

        public static bool BelongToStopOrder(int serverConditionType)
        {
            List<int> supportSignals = new List<int>()
            {
                (int)SignalType.StopOrder,
                (int)SignalType.StopBreakEvent,
                (int)SignalType.StopDynamicLoss,
            };

            // Exact equality against the three values, not a bit test.
            return supportSignals.Contains(serverConditionType);
        }

        public static Flight.Base.Offset GetOffset(BrokerAccount account, string symbol)
        {
            // AUTO when CompanyCollection.IsMoNi is true for the account or SetNotFirstCloseToday
            // is false for the symbol; otherwise CloseToday is chosen.
            if (CompanyCollection.IsMoNi(account) || !SettingManager.SetNotFirstCloseToday(new Code_F(symbol)))
                return Flight.Base.Offset.AUTO;   // 请求设为自动

            return Offset.CloseToday;   // 非期货也给设为平今
        }
    }
}
