/*
 * Keeps a per-account cache of valid cloud condition orders and wraps the condition request
 * service for creating, modifying, cancelling and querying condition orders and their linked
 * stop-loss legs. Server pushes arrive through two service events: a changed order is converted,
 * merged into the cache under a lock, then re-raised to subscribers; a new linked group is
 * converted and re-raised without caching. Outgoing calls build request objects through
 * CondiConvert and await the service. Get with the Valid status also refreshes the cache, so the
 * cache is filled both by pushes and by queries. ConvertCondiOrder and the condition parsers turn
 * server condition strings back into display values.
 */
using Flight.Base;
using Flight.TradeCenter;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Privotec.Util;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Jalsavan.Sdk;

namespace Product.Data
{
    /// <summary>
    /// Every handler, query and lookup that touches _validCondOrders does so inside lock(_objLock),
    /// because pushes and awaited queries may run on different threads.
    /// </summary>
    public class CondiOrderOp : ICondiOrderOpService
    {
        /// <summary>
        /// Raised after the cache update for each accepted push, outside the lock, with the
        /// converted order.
        /// </summary>
        public event Action<BrokerAccount, CondiOrderInfo> CondiOrderChanged;
        /// <summary>
        /// Raised for each pushed linked group whose condition leg converts; these groups are not
        /// cached.
        /// </summary>
        public event Action<BrokerAccount, CondiRelativeOrderInfo> OrderRelativeConditionCreated;
        private readonly object _objLock = new object();
        /// <summary>
        /// Maps each account to its cached orders. Pushes keep only Running or Paused orders here,
        /// but a Valid query stores whatever it returned for that product class.
        /// </summary>
        private Dictionary<BrokerAccount, List<CondiOrderInfo>> _validCondOrders = new Dictionary<BrokerAccount, List<CondiOrderInfo>>();
        /// <summary>
        /// Both subscriptions are made on the service instance resolved at construction, so the
        /// cache only sees pushes raised after this object exists.
        /// </summary>
        public CondiOrderOp()
        {
            (AppService.GetService<IConditionRequestService>()).ConditionOrderChanged += CondiRequest_ConditionOrderChanged;
            (AppService.GetService<IConditionRequestService>()).OrderRelativeConditionCreated += CondiRequest_OrderRelativeConditionCreated;
        }

        #region 事件
        /// <summary>
        /// Accepts a push only if its server type is one of the listed kinds, or it is an exchange
        /// condition order cancelled by system or user. It converts the push, fills missing stop
        /// legs from the cache, updates the cache, then notifies subscribers and logs.
        /// </summary>
        private void CondiRequest_ConditionOrderChanged(BrokerAccount account, CondiRespOrder respOrder)
        {
            if (respOrder != null)
            {
                // This manual stop-loss case passes even when BelongToCondiOrder rejects the type.
                // ConvertCondiOrder also lets it through when its condition string cannot be
                // parsed.
                var isManualStopLossOrder = BelongToManualStopLossCondiOrder(respOrder.condition_type, respOrder.condition_status);

                if (BelongToCondiOrder(respOrder.condition_type, account)
                    || isManualStopLossOrder
                    )
                {
                    var order = ConvertCondiOrder(respOrder, account);
                    // Conversion returns null when the condition string is not understood, so such
                    // pushes change neither the cache nor subscribers.
                    if (order == null)
                    {
                        return;
                    }
                    //更新有效条件单队列
                    lock (_objLock)
                    {
                        List<CondiOrderInfo> existOrders;
                        if (_validCondOrders.TryGetValue(account, out existOrders))
                        {
                            //如果该新推送条件单的止损单为空，则以保存的条件单信息作为止损单的数据
                            FillStopOrder(existOrders, order);
                        }
                        // Called while the lock is held; UpdateValidCondOrders assumes that and
                        // does no locking itself.
                        UpdateValidCondOrders(account, order);
                    }
                    // Invoked after leaving the lock so that subscriber code cannot block other
                    // cache users or re-enter while the lock is held.
                    CondiOrderChanged?.Invoke(account, order);
                    LogMessage(account, order);
                }
            }
        }

        private void CondiRequest_OrderRelativeConditionCreated(BrokerAccount account, CondiQryNestOrdersResult nestOrderRet)
        {
            // Builds the same grouped shape as GetNestRelativeOrders, but from a single pushed
            // result.
            var item = new CondiRelativeOrderInfo() { OrderSysID = nestOrderRet.order_sys_id, PreOrderNo = nestOrderRet.pre_order_no };

            // The leg whose offset flag is "0" is treated as the condition order, and every other
            // leg as a stop order. If no leg has "0", Find returns null and the push is
            // ignored.
            var condiOrder = nestOrderRet.orders.Find(r => r.comb_offset_flag == "0");
            var order = condiOrder == null ? null : ConvertCondiOrder(condiOrder, account);
            if (order == null)
            {
                return;
            }
            item.CondiOrder = order;
            item.StopOrderList = new List<StopOrderInfo>();

            // Stop legs are added as returned by ConvertStopOrder, in the server's order.
            var childOrders = nestOrderRet.orders.FindAll(r => r.comb_offset_flag != "0");
            foreach (var o in childOrders)
            {
                var stopOrder = CondiConvert.ConvertStopOrder(o, account);
                item.StopOrderList.Add(stopOrder);

            }

            OrderRelativeConditionCreated?.Invoke(account, item);
        }

        /// <summary>
        /// 输出日志
        /// </summary>
        /// <param name="account"></param>
        /// <param name="condiOrder"></param>
        private void LogMessage(BrokerAccount account, CondiOrderInfo condiOrder)
        {
            // Only triggered orders are logged; every other status returns silently.
            if (condiOrder.CondiOrderStatus != ConditionStatus.Triggered)
            {
                //仅打印触发日志
                return;
            }

            // The label shows reverse when IsReverse is set, otherwise open or close from Offset,
            // followed by symbol, side description and volume.
            var type = $"云条件单已触发，{condiOrder.Symbol} {condiOrder.OrderSide.GetEnumDescription()} {(condiOrder.IsReverse == true ? "反手" : (condiOrder.Offset == Offset.Open ? "开仓" : "平仓"))} {condiOrder.Volume}手";
            // OrderNo is nonzero only when ConvertCondiOrder saw the CanceledBySysOrUser server
            // status and set it to -1. In that case a log is printed only for the two listed
            // company IDs, with ErrorMsg appended.
            if (condiOrder.OrderNo != 0)
            {
                if (account.CompanyID != "MoNiSDK" && account.CompanyID != "MoNiContest")
                {
                    //非模拟赛委托失败不打印云条件日志
                    return;
                }
                type += " 委托失败：" + condiOrder.ErrorMsg;
            }
            AppService.ConsoleEvent.InvokePrintLogMessage(type, account);
        }
        #endregion 事件

        #region 操作
        /// <summary>
        /// Any non-open offset on the caller's order is overwritten with the account- and
        /// symbol-specific closing offset before the request is built. The caller's object is
        /// therefore changed as a side effect.
        /// </summary>
        private async Task<ResultInfo> Create(BrokerAccount account, CondiOrderInfo order, ParentOrder parentOrder = null, int conditionType = 1)
        {
            if (order.Offset != Offset.Open)
            {
                order.Offset = CondiConvert.GetStopOrderOffset(account, order.Symbol);
            }
            var req = CondiConvert.BuildCondiCreateReq(order, conditionType);

            return await AppService.GetService<IConditionRequestService>().CreateAsync(account, req, parentOrder).ConfigureAwait(false);
        }

        public async Task<ResultInfo> CreateReversingTrade(BrokerAccount account, CondiOrderInfo order, ParentOrder parentOrder = null)
        {
            // Same path as a plain create, with only the condition type number changed.
            return await Create(account, order, parentOrder, 128).ConfigureAwait(false);
        }

        public async Task<ResultInfo> CreateOpenTradeAsync(BrokerAccount account, CondiOrderInfo order, List<StopOrderInfo> stopOrders = null, ParentOrder parentOrder = null)
        {
            // With stop orders, CreatePlus builds the parent with 32, so the 64 given here only
            // reaches the server when no stop orders are passed.
            return await CreatePlus(account, order, stopOrders, parentOrder, 64).ConfigureAwait(false);
        }

        /// <summary>
        /// A null or empty stop list falls back to Create with the given conditionType. Otherwise
        /// one nested request is sent: the parent built with type 32 first, then one request per
        /// stop order in list order.
        /// </summary>
        public async Task<ResultInfo> CreatePlus(BrokerAccount account, CondiOrderInfo condiOrder, List<StopOrderInfo> stopOrders = null, ParentOrder parentOrder = null, int conditionType = 1)
        {
            if (stopOrders == null || stopOrders.Count == 0)
            {
                return await Create(account, condiOrder, parentOrder, conditionType).ConfigureAwait(false);
            }

            var condiReq = CondiConvert.BuildCondiCreateReq(condiOrder, 32);
            var reqList = new List<CondiCreateReq> { condiReq };

            foreach (var o in stopOrders)
            {
                // Each stop order's Offset is overwritten in place; the parent's own Offset is
                // left as given in this branch.
                o.Offset = CondiConvert.GetStopOrderOffset(account, o.Symbol);
                var stopReq = CondiConvert.BuildStopOrderCreateReq(o);
                reqList.Add(stopReq);
            }

            return await AppService.GetService<IConditionRequestService>().CreateNestAsync(account, reqList, parentOrder).ConfigureAwait(false);
        }

        //modify不处理止损单
        public async Task<ResultInfo> Modify(BrokerAccount account, CondiOrderInfo order, ParentOrder parentOrder = null)
        {
            // Same offset rewrite as Create, also mutating the caller's order.
            if (order.Offset != Offset.Open)
            {
                order.Offset = CondiConvert.GetStopOrderOffset(account, order.Symbol);
            }
            var req = new CondiModifyReq()
            {
                order_no = order.ConditionID,
                order_price_type = CondiConvert.ToOrderPriceType(order.OrderType, order.OrderSide, order.Symbol),
                limit_price = order.OrderPrice,
                direction = CondiConvert.ToOrderSide(order.OrderSide),
                comb_offset_flag = CondiConvert.ToOffset(order.Offset),
                volume_total_original = order.Volume,
                valid_period_count = order.ValidDays,
                condition = CondiConvert.ToCondiCondition(order),
                slideprice_type = (int)order.SlidePriceType,
                slide_value = order.SlideValue,
                instrument_id = order.Symbol
            };

            // The type is chosen in order: reverse wins over open. For example, an order with
            // IsReverse true and ConditionType Open is sent with the reverse type; an order with
            // neither gets 1.
            if (order.IsReverse)
            {
                req.condition_type = (int)CondiRespOrderType.AutoReverseOrderByServerPrice;
            }
            else if (order.ConditionType == ConditionType.Open)
            {
                req.condition_type = (int)CondiRespOrderType.AutoOpenOrderByServerPrice;
            }
            else
            {
                req.condition_type = 1;
            }
            return await AppService.GetService<IConditionRequestService>().ModifyAsync(account, req, parentOrder).ConfigureAwait(false);
        }

        /// <summary>
        /// The parent is built with type 1 when there are no stop orders and 32 otherwise. It is
        /// then sent with both ConditionID and PreConditionID so the server can locate the existing
        /// group.
        /// </summary>
        public async Task<ResultInfo> ModifyPlus(BrokerAccount account, CondiOrderInfo condiOrder, List<StopOrderInfo> stopOrders, ParentOrder parentOrder = null)
        {
            if (condiOrder.Offset != Offset.Open)
            {
                condiOrder.Offset = CondiConvert.GetStopOrderOffset(account, condiOrder.Symbol);
            }
            CondiCreateReq condiReq;

            if (stopOrders == null || stopOrders.Count == 0)
            {
                condiReq = CondiConvert.BuildCondiCreateReq(condiOrder, 1);
            }
            else
            {
                condiReq = CondiConvert.BuildCondiCreateReq(condiOrder, 32);
            }
            var reqList = new List<CondiCreateReq> { condiReq };

            // A null stopOrders is allowed here and simply sends the parent alone.
            if (stopOrders != null)
            {
                foreach (var o in stopOrders)
                {
                    o.Offset = CondiConvert.GetStopOrderOffset(account, o.Symbol);
                    var stopReq = CondiConvert.BuildStopOrderCreateReq(o);
                    reqList.Add(stopReq);
                }
            }
            return await AppService.GetService<IConditionRequestService>().ModifyNestAsync(account, reqList, condiOrder.ConditionID, condiOrder.PreConditionID, parentOrder).ConfigureAwait(false);

        }

        /// <summary>
        /// Cancel, Remove, Start and Pause forward the id unchanged and leave the local cache
        /// alone. The cache only reflects the outcome once a push or a later Get arrives.
        /// </summary>
        public async Task<ResultInfo> Cancel(BrokerAccount account, string condID, ParentOrder parentOrder = null)
        {
            return await AppService.GetService<IConditionRequestService>().CancelAsync(account, condID, parentOrder).ConfigureAwait(false);
        }
        public async Task<ResultInfo> Remove(BrokerAccount account, string condID, ParentOrder parentOrder = null)
        {
            return await AppService.GetService<IConditionRequestService>().DeleteAsync(account, condID, parentOrder).ConfigureAwait(false);
        }
        public async Task<ResultInfo> Start(BrokerAccount account, string condID, ParentOrder parentOrder = null)
        {
            return await AppService.GetService<IConditionRequestService>().StartAsync(account, condID, parentOrder).ConfigureAwait(false);
        }
        public async Task<ResultInfo> Pause(BrokerAccount account, string condID, ParentOrder parentOrder = null)
        {
            return await AppService.GetService<IConditionRequestService>().PauseAsync(account, condID, parentOrder).ConfigureAwait(false);
        }

        public async Task<ResultInfo<List<CondiOrderInfo>>> Get(BrokerAccount account, ConditionStatus status, int days, string conditionID = "", ProductClass productClass = ProductClass.Futures)
        {
            // Querying by a specific conditionID narrows the result, while an empty string is sent
            // as is.
            var req = new CondiQueryReq() { condition_type = 225, condition_status = (int)status, order_no = conditionID };

            // Maps the product class to instrument_type: options 2, combination 3, anything else
            // including futures 1.
            if (productClass == ProductClass.Options)
            {
                req.instrument_type = 2;
            }
            else if (productClass == ProductClass.Combination)
            {
                req.instrument_type = 3;
            }
            else
            {
                req.instrument_type = 1;
            }

            // With days = 3 the window runs from server time minus 3 days to server time plus 1
            // day, both as "yyyy-MM-dd HH:mm:ss". Zero or negative days leaves both bounds unset.
            if (days > 0)
            {
                req.begin_time = DateTimeService.ServerTime.AddDays(-days).ToString("yyyy-MM-dd HH:mm:ss");
                req.end_time = DateTimeService.ServerTime.AddDays(1).ToString("yyyy-MM-dd HH:mm:ss");
            }

            var resRet = await AppService.GetService<IConditionRequestService>().QueryAsync(account, req).ConfigureAwait(false);
            if (resRet.IsError)
            {
                // On error the data is null, not an empty list, and the cache is left unchanged.
                return new ResultInfo<List<CondiOrderInfo>>(resRet.ErrorNo, resRet.ErrorMsg, null);
            }
            resRet.Data = resRet.Data ?? new List<CondiRespOrder>();

            var result = new List<CondiOrderInfo>();
            foreach (var item in resRet.Data)
            {
                // Entries whose condition string cannot be parsed are dropped from the result and
                // so also from the cache.
                var condiOrder = ConvertCondiOrder(item, account);
                if (condiOrder != null)
                {
                    result.Add(condiOrder);
                }
            }
            // Only a Valid query refreshes the cache, and only for the queried product class. For
            // example, a cache of 2 futures and 1 option, refreshed by a futures query returning
            // 3, ends with those 3 futures and the same option.
            if (status == ConditionStatus.Valid)
            {
                lock (_objLock)
                {
                    List<CondiOrderInfo> existOrders;
                    if (_validCondOrders.TryGetValue(account, out existOrders))
                    {
                        existOrders.RemoveAll(r => r.ProductClass == productClass);
                        existOrders.AddRange(result.FindAll(r => r.ProductClass == productClass));
                    }
                    else
                    {
                        // On the first query for an account a copy of the result list becomes the
                        // cached list, so later pushes do not mutate the list this method returns.
                        _validCondOrders.Add(account, new List<CondiOrderInfo>(result));
                    }
                }
            }
            return new ResultInfo<List<CondiOrderInfo>>(0, "查询成功", result);
        }

        /// <summary>
        /// A null order queries without an order filter. Otherwise the order's id, exchange and
        /// trading day narrow the query to groups linked to that order. Results are not cached.
        /// </summary>
        public async Task<ResultInfo<List<CondiRelativeOrderInfo>>> GetNestRelativeOrders(BrokerAccount account, OrderInfo order = null)
        {
            var req = new CondiNestOrdersQueryReq();
            if (order != null)
            {
                var orderSysID = order.OrderID;
                // Only the part before the first '-' is sent, so "123-4" becomes "123".
                if (!string.IsNullOrEmpty(orderSysID) && orderSysID.Contains("-"))
                {
                    orderSysID = orderSysID.Split('-')[0];
                }
                req.order_sys_id = orderSysID;
                req.exchange_id = order.Exchange.ToString();
                req.trading_day = order.TradingDay.ToString("yyyyMMdd");
            }
            var resRet = await AppService.GetService<IConditionRequestService>().QueryNestRelativeOrdersAsync(account, req).ConfigureAwait(false);
            if (resRet.IsError)
            {
                return new ResultInfo<List<CondiRelativeOrderInfo>>(resRet.ErrorNo, resRet.ErrorMsg, null);
            }
            resRet.Data = resRet.Data ?? new List<CondiQryNestOrdersResult>();

            var result = new List<CondiRelativeOrderInfo>();
            foreach (var item in resRet.Data)
            {
                var relativeItem = new CondiRelativeOrderInfo() { OrderSysID = item.order_sys_id, PreOrderNo = item.pre_order_no };

                // As in the push handler, a group without a "0" leg or with an unparseable
                // condition is skipped entirely rather than returned partially.
                var condiOrder = item.orders.Find(r => r.comb_offset_flag == "0");
                var order2 = condiOrder == null ? null : ConvertCondiOrder(condiOrder, account);
                if (order2 == null)
                {
                    continue;
                }
                relativeItem.CondiOrder = order2;
                relativeItem.StopOrderList = new List<StopOrderInfo>();

                var childOrders = item.orders.FindAll(r => r.comb_offset_flag != "0");
                foreach (var o in childOrders)
                {
                    var stopOrder = CondiConvert.ConvertStopOrder(o, account);
                    relativeItem.StopOrderList.Add(stopOrder);

                }

                result.Add(relativeItem);
            }
            // Success always uses code 0 and "ok", even when no groups came back.
            return new ResultInfo<List<CondiRelativeOrderInfo>>(0, "ok", result);
        }

        /// <summary>
        /// 修改联动单的价格
        /// </summary>
        /// <param name="account"></param>
        /// <param name="order"></param>
        /// <param name="relativeOrder"></param>
        /// <param name="newPrice"></param>
        /// <param name="volumn"></param>
        /// <returns></returns>
        public async Task<ResultInfo> NestRelativeOrderAlterPrice(BrokerAccount account, OrderInfo order, CondiRelativeOrderInfo relativeOrder, double newPrice, int volumn)
        {
            //重新下单
            //修改原有的条件单
            var condiReqList = new List<CondiCreateReq>();
            // The parent condition is rebuilt from the stored relative order with type 4. It is
            // sent together with an order price change in one service call keyed by PreOrderNo.
            var parentReq = CondiConvert.BuildCondiCreateReq(relativeOrder.CondiOrder, 4);
            // A positive volumn overrides the volume of the parent and every stop leg. Zero or
            // negative keeps the volumes stored in relativeOrder.
            if (volumn > 0)
            {
                parentReq.volume_total_original = volumn;
            }

            condiReqList.Add(parentReq);
            foreach (var o in relativeOrder.StopOrderList)
            {
                // The stored stop orders' Offset fields are overwritten in place before their
                // requests are built.
                o.Offset = CondiConvert.GetStopOrderOffset(account, o.Symbol);
                var stopReq = CondiConvert.BuildStopOrderCreateReq(o);
                if (volumn > 0)
                {
                    stopReq.volume_total_original = volumn;
                }
                condiReqList.Add(stopReq);
            }

            // The change request carries the new limit price. Its volume is volumn when positive,
            // otherwise the unfilled remainder, for example Quantity 10 with Filled 3 gives 7.
            var cancelOrder = new OrderCancelReq()
            {
                exchange_id = order.Exchange.ToString(),
                instrument_id = order.Symbol,
                order_sys_id = relativeOrder.OrderSysID,
                volume_total_original = volumn > 0 ? volumn : order.Quantity - order.Filled,
                volume_traded = order.Filled,
                order_price_type = (int)OrderPriceType.LimitPrice,
                limit_price = newPrice,
                change_order_type = (int)CancelOrderType.ModifyPrice,
            };

            var resRet = await AppService.GetService<IConditionRequestService>().NestRelativeOrderAlterPriceAsync(account, relativeOrder.PreOrderNo, condiReqList, cancelOrder, null).ConfigureAwait(false);
            if (resRet.IsError)
            {
                // The server's error number is replaced by -1; only the message is kept.
                return new ResultInfo(-1, resRet.ErrorMsg);
            }
            return new ResultInfo(0, "ok");
        }

        #endregion 操作

        /// <summary>
        /// Searches every account's cached list and returns the first order with a matching
        /// ConditionID, or null. The returned object is the cached instance, so changes to it are
        /// visible to the cache.
        /// </summary>
        public CondiOrderInfo GetValidOrder(string conditionID)
        {
            lock (_objLock)
            {
                foreach (var item in _validCondOrders.Values)
                {
                    foreach (var order in item)
                    {
                        if (order.ConditionID == conditionID)
                        {
                            return order;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns a new list, so callers can iterate without holding the lock. The order objects
        /// inside are still shared with the cache.
        /// </summary>
        public List<CondiOrderInfo> GetValidOrder(BrokerAccount account)
        {
            var result = new List<CondiOrderInfo>();

            lock (_objLock)
            {
                if (!_validCondOrders.TryGetValue(account, out var orders))
                {
                    return result;
                }
                orders.ForEach(x => result.Add(x));
            }

            return result;
        }

        /// <summary>
        /// Caller must hold _objLock. An account with no list gets an empty one, even if the
        /// incoming order is then only to be removed.
        /// </summary>
        private void UpdateValidCondOrders(BrokerAccount account, CondiOrderInfo condiOrder)
        {
            if (!_validCondOrders.TryGetValue(account, out var orders))
            {
                orders = new List<CondiOrderInfo>();
                _validCondOrders.Add(account, orders);
            }
            var index = orders.FindIndex(x => x.ConditionID == condiOrder.ConditionID);

            // Running and Paused orders are inserted or replace the entry with the same
            // ConditionID; any other status removes that entry if present.
            switch (condiOrder.CondiOrderStatus)
            {
                case ConditionStatus.Running:
                case ConditionStatus.Paused:
                    {
                        if (index >= 0)
                        {
                            // Must run before the replacement, while the old entry with its stop
                            // orders is still in the list.
                            FillStopOrder(orders, condiOrder);
                            orders[index] = condiOrder;
                        }
                        else
                        {
                            orders.Add(condiOrder);
                        }
                        break;
                    }
                default:
                    {
                        if (index >= 0)
                        {
                            orders.RemoveAt(index);
                        }
                        break;
                    }
            }
        }

        #region 映射
        private CondiOrderInfo ConvertCondiOrder(CondiRespOrder item, BrokerAccount account)
        {
            var order = new CondiOrderInfo()
            {
                Symbol = item.instrument_id,
            };

            // The parse is case-sensitive. If it fails, Exchange keeps its default value, and the
            // NONSTD check below compares against that default.
            if (Enum.TryParse(item.exchange_id, false, out Exchange_F f2))
            {
                order.Exchange = f2;
            }
            Code_F c = new Code_F(item.instrument_id);
            if (order.Exchange == Exchange_F.NONSTD)
            {
                // For this exchange the display symbol is taken from Code_F's InstrumentId instead
                // of the raw instrument_id.
                order.Symbol = c.InstrumentId;
            }
            order.BrokerAccount = account;

            if (DateTime.TryParse(item.insert_time, out var createTime))
            {
                order.CreateTime = createTime;
            }
            // Without a parsable modify time, ModifyTime falls back to CreateTime, but only if a
            // create time was parsed.
            if (DateTime.TryParse(item.modify_time, out var modifyTime))
            {
                order.ModifyTime = modifyTime;
            }
            else if (order.CreateTime != DateTime.MinValue)
            {
                order.ModifyTime = order.CreateTime;
            }
            order.Offset = CondiConvert.GetOffset(item.comb_offset_flag);
            order.ErrorMsg = item.message;
            // This -1 is the marker LogMessage tests through OrderNo != 0.
            order.OrderNo = item.condition_status == (int)CondiOrderStatus.CanceledBySysOrUser ? -1 : 0;
            order.OrderSide = CondiConvert.GetOrderSide(item.direction);

            order.OrderType = CondiConvert.GetOrderType(item.order_price_type, order.OrderSide, item.limit_price);
            order.SlidePriceType = CondiConvert.GetOrderSlidePriceType(order.OrderType, item.slideprice_type);
            // Any slide price type other than None forces OrderType to OVER, overriding the type
            // just derived from the price type.
            if (order.SlidePriceType != OrderSlidePriceType.None)
            {
                order.OrderType = OrderType.OVER;
            }
            order.SlideValue = item.slide_value;
            order.OrderPrice = item.limit_price;
            order.ConditionID = item.order_no;
            order.PreConditionID = item.pre_order_no;
            order.CondiOrderStatus = CondiConvert.GetStatus(item.condition_status);


            // An unparseable condition rejects the order unless it is an exchange condition order.
            // Such orders keep the defaults set by ParseCondition: Direct type, empty values and a
            // zero price limit.
            if (!ParseCondition(order.Symbol, item.condition, out var type, out var priceLimit, out var value, out var value2) && item.condition_type != (int)CondiRespOrderType.ExchangeConditionOrder)
            {
                return null;
            }
            order.ConditionType = type;
            order.Condition = value;
            // Stored as an absolute value, so a negative unit from GetPriceUnit becomes positive.
            order.PriceLimitUnit = Math.Abs(priceLimit);
            order.ConditionAdded = value2;
            order.TriggerTime = item.trigger_time;
            order.Volume = item.volume_total_original;
            order.ExpireDate = item.expire_date.ToString();
            order.ValidDays = item.valid_period_count;
            // HasStopOrder and IsReverse are each true for exactly one server condition type.
            order.HasStopOrder = item.condition_type == (int)CondiRespOrderType.AutoOpenStopOrderByServerPrice;
            order.IsReverse = item.condition_type == (int)CondiRespOrderType.AutoReverseOrderByServerPrice;

            // StopOrders stays null when the push has no nested infos. FillStopOrder relies on
            // that null to decide whether to borrow cached stop orders.
            if (item.NestConditionInfos != null && item.NestConditionInfos.Count > 0)
            {
                order.StopOrders = new List<StopOrderInfo>();
                foreach (var o in item.NestConditionInfos)
                {
                    var stopOrder = CondiConvert.ConvertStopOrder(o, account);
                    if (stopOrder != null)
                    {
                        order.StopOrders.Add(stopOrder);
                    }
                }
            }

            order.ProductClass = c.ProductClass;
            return order;
        }

        /// <summary>
        /// The list is rebuilt on every call, and the reverse type is dropped when the condition
        /// switch service says the account does not support reverse condition orders.
        /// </summary>
        private bool BelongToCondiOrder(int serverConditionType, BrokerAccount account)
        {
            var conditionTypes = new List<int>
            {
                (int)CondiRespOrderType.Common,
                (int)CondiRespOrderType.AutoOpenStopOrderByServerPrice,
                (int)CondiRespOrderType.AutoOpenOrderByServerPrice,
                (int)CondiRespOrderType.AutoReverseOrderByServerPrice
            };
            if (!AppService.GetService<IConditionSwitchService>().SupportReverseCondiOrder(account))
            {
                conditionTypes.Remove((int)CondiRespOrderType.AutoReverseOrderByServerPrice);
            }
            return conditionTypes.Contains(serverConditionType);
        }

        private bool BelongToManualStopLossCondiOrder(int serverConditionType, int serverConditionStatus)
        {
            return serverConditionType == (int)CondiRespOrderType.ExchangeConditionOrder && serverConditionStatus == (int)CondiOrderStatus.CanceledBySysOrUser;
        }

        /// <summary>
        /// A condition containing " and " is split, and only its first two parts are read.
        /// priceLimit ends up from the second part because both calls write it.
        /// </summary>
        private bool ParseCondition(string symbol, string condition, out ConditionType type, out int priceLimit, out string value, out string value2)
        {
            type = ConditionType.Direct;
            value = string.Empty;
            value2 = string.Empty;
            priceLimit = 0;
            if (string.IsNullOrWhiteSpace(condition))
            {
                return false;
            }

            //相增
            if (condition.Contains(" and "))
            {
                var bundle = condition.Split(new string[] { " and " }, StringSplitOptions.RemoveEmptyEntries);
                if (!ExplainCondition(symbol, bundle[0], out var type1, out value, out priceLimit, out string _))
                {
                    return false;
                }
                if (!ExplainCondition(symbol, bundle[1], out var type2, out value2, out priceLimit, out string _))
                {
                    return false;
                }
                // Only two pairings are accepted: time then price gives HangAndDirect, price then
                // price gives Direct. For example, "f181(x) and f108(3500)" yields HangAndDirect
                // with value2 ">=3500". Any other pairing returns false.
                if (type1 == ConditionType.Hang && type2 == ConditionType.Direct)
                {
                    type = ConditionType.HangAndDirect;
                }
                else if (type1 == ConditionType.Direct && type2 == ConditionType.Direct)
                {
                    type = ConditionType.Direct;
                }
                else
                {
                    return false;
                }
                return true;
            }
            // A single condition goes straight to ExplainCondition; value2 stays empty except for
            // the f1812 form.
            return ExplainCondition(symbol, condition, out type, out value, out priceLimit, out value2);
        }

        private bool ExplainCondition(string symbol, string condition, out ConditionType type, out string value, out int priceLimit, out string value2)
        {
            type = ConditionType.Direct;
            priceLimit = 0;
            // Takes everything after the first '(' and strips every ')', so "f108(3500)" gives
            // "3500". Without '(' the whole string is kept and no prefix below matches, so the
            // method returns false.
            value = condition.Substring(condition.IndexOf('(') + 1).Replace(")", "");
            value2 = string.Empty;
            // Each tested prefix ends with '(', so "f108(" never matches "f1089(..." and the order
            // of these checks does not matter.
            if (condition.StartsWith("f1089(")) //高级止损
            {
                // Comma-separated forms expect at least three fields. The first is the price and
                // the third is converted to a price unit, while the second is not read here.
                var values = value.Split(',');
                value = ">=" + values[0];
                priceLimit = CondiConvert.GetPriceUnit(values[2], symbol);
                return true;
            }
            else if (condition.StartsWith("f1099("))  // 高级止损
            {
                var values = value.Split(',');
                value = "<=" + values[0];
                priceLimit = CondiConvert.GetPriceUnit(values[2], symbol);
                return true;
            }
            else if (condition.StartsWith("f108("))  // 云止损大于
            {
                value = ">=" + value;
                return true;
            }
            else if (condition.StartsWith("f109("))  // 云止损小于
            {
                value = "<=" + value;
                return true;
            }
            else if (condition.StartsWith("f1819("))  // 追涨杀跌大于
            {
                var values = value.Split(',');
                value = CondiConvert.GetTimeString(values[0]);
                priceLimit = CondiConvert.GetPriceUnit(values[2], symbol);
                type = ConditionType.Hang;
                return true;
            }
            else if (condition.StartsWith("f1829("))  // 追涨杀跌小于
            {
                var values = value.Split(',');
                value = CondiConvert.GetTimeString(values[0]);
                priceLimit = CondiConvert.GetPriceUnit(values[2], symbol);

                type = ConditionType.Hang;
                return true;
            }
            else if (condition.StartsWith("f181("))  // 到时大于
            {
                value = CondiConvert.GetTimeString(value);
                type = ConditionType.Hang;
                return true;
            }
            else if (condition.StartsWith("f182("))  // 到时小于
            {
                value = CondiConvert.GetTimeString(value);
                type = ConditionType.Hang;

                return true;
            }
            else if (condition.StartsWith("f1812(")) //  时间区间内  大于小于
            {
                var values = value.Split(',');
                value = CondiConvert.GetTimeString(values[0]);
                // A third field of "1" selects ">=" and anything else "<="; for example
                // "f1812(a,3500,1)" gives value2 ">=3500".
                var c = values[2] == "1" ? ">=" : "<=";
                value2 = c + values[1];
                type = ConditionType.HangAndDirect;

                return true;
            }
            else if (condition.StartsWith("f64("))//开盘触发
            {
                value = "开盘触发(" + value + ")";
                type = ConditionType.Open;
                return true;
            }

            return false;
        }

        #endregion 映射

        #region 辅助方法
        /// <summary>
        /// 由于上次止损单为空，则以保存的条件单信息作为止损单的数据
        /// </summary>
        /// <param name="existOrderInfos"></param>
        /// <param name="newOrderInfos"></param>
        private void FillStopOrder(List<CondiOrderInfo> existOrderInfos, CondiOrderInfo newOrderInfos)
        {
            // Runs only when the new order says it has stop orders but arrived without them. It
            // then reuses the same list instance from the cached order with that ConditionID,
            // provided that list is non-empty.
            if (newOrderInfos.HasStopOrder && newOrderInfos.StopOrders == null)
            {
                var condOrderInfos = existOrderInfos.Find(x => x.ConditionID == newOrderInfos.ConditionID);
                if (condOrderInfos != null && condOrderInfos.StopOrders != null && condOrderInfos.StopOrders.Count > 0)
                {
                    newOrderInfos.StopOrders = condOrderInfos.StopOrders;
                }
            }
        }
        #endregion 辅助方法
    }
}
