/*
 * Keeps a per-account cache of live cloud condition orders and converts between CondiOrderInfo
 * objects and the server's request and response records. Pushes from CondiRequest reach the
 * handlers wired in the static constructor. Order-change pushes are converted by
 * ConvertCondiOrder, merged into the cache under _objLock, and then raised again as this class's
 * own events. The create, modify and nest methods build requests through BuildCreateReq and
 * ToCondition, which encode conditions as function-style strings such as f108(...); ParseCondition
 * and ExplainCondition decode those strings back. A Get call for Valid orders seeds or refreshes
 * the cache that GetValidOrder reads, and later pushes keep it current.
 */
using Flight.Base;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Privotec.Util;
using Jalsavan.Sdk;

namespace Flight.Sdk.Condition
{
    /// <summary>
    /// Static-only class. All of its state lives in the static fields below and is shared by every
    /// account in the process.
    /// </summary>
    public class CondiOrderOp
    {
        /// <summary>
        /// Guards every read and write of _validCondOrders: the push handler, Get and both
        /// GetValidOrder overloads take it. UpdateValidCondOrders and FillStopOrder do not lock, so
        /// they rely on the caller already holding it.
        /// </summary>
        private static readonly object _objLock = new object();

        /// <summary>
        /// Per-account list of cached condition orders. Get with a Valid status fills it per
        /// product class, and pushes add or replace entries in Valid or Paused state and drop
        /// entries in any other state. Entries are the same instances passed to CondiOrderChanged
        /// handlers and returned by GetValidOrder, so a property change on one is seen by all of
        /// them.
        /// </summary>
        private static Dictionary<BrokerAccount, List<CondiOrderInfo>> _validCondOrders = new Dictionary<BrokerAccount, List<CondiOrderInfo>>();

        /// <summary>
        /// Raised for every accepted and converted push after the cache has been updated and the
        /// lock released, including pushes that removed the order from the cache.
        /// </summary>
        public static event Action<BrokerAccount, CondiOrderInfo> CondiOrderChanged;
        /// <summary>
        /// Raised for each nest-creation push that has a convertible opening order. Nothing from
        /// these pushes is stored in the cache.
        /// </summary>
        public static event Action<BrokerAccount, CondiRelativeOrderInfo> OrderRelativeConditionCreated;

        /// <summary>
        /// A static constructor runs once, before the first use of the class, so these
        /// subscriptions exist only after some member of CondiOrderOp has been touched. Removing
        /// each handler before adding it keeps it from being attached twice.
        /// </summary>
        static CondiOrderOp()
        {
            CondiRequest.ConditionOrderChanged -= CondiRequest_ConditionOrderChanged;
            CondiRequest.ConditionOrderChanged += CondiRequest_ConditionOrderChanged;

            CondiRequest.OrderRelativeConditionCreated -= CondiRequest_OrderRelativeConditionCreated;
            CondiRequest.OrderRelativeConditionCreated += CondiRequest_OrderRelativeConditionCreated;
        }

        /// <summary>
        /// Accepts a push when its condition_type is in BelongToCondiOrder's list for the account,
        /// or when it has type 4 with status 6. An accepted push is converted, merged into the
        /// cache under the lock, raised as CondiOrderChanged and then passed to LogMessage. The
        /// event fires outside the lock, so handlers can call GetValidOrder without deadlocking.
        /// </summary>
        private static void CondiRequest_ConditionOrderChanged(BrokerAccount account, CondiRespOrder respOrder)
        {
            if (respOrder == null) { return; }

            var mannualSLCondition = BelongToManualStopLossCondiOrder(respOrder.condition_type, respOrder.condition_status);
            if (BelongToCondiOrder(respOrder.condition_type, account) || mannualSLCondition)
            {
                // ConvertCondiOrder returns null when the condition text cannot be parsed, except
                // for type 4. Such pushes are dropped without touching the cache and without
                // raising the event.
                var orderInfo = ConvertCondiOrder(respOrder, account);
                if (orderInfo == null) { return; }

                lock (_objLock)
                {
                    // The early copy runs only when the account already has a cache list. On the
                    // first push for an account there is no list yet and nothing to copy from.
                    if (_validCondOrders.TryGetValue(account, out var orders))
                    {
                        // 止盈止损相关的推送，只包括止盈止损条件单的信息，没有包括其对应的止盈止损委托的信息, 因此有可能会丢失掉止盈止损委托信息
                        FillStopOrder(orders, orderInfo);
                    }

                    // Adds, replaces or removes the entry depending on the converted status;
                    // UpdateValidCondOrders holds the rules.
                    UpdateValidCondOrders(account, orderInfo);
                }

                CondiOrderChanged?.Invoke(account, orderInfo);
                LogMessage(account, orderInfo);
            }
        }

        /// <summary>
        /// Builds one CondiRelativeOrderInfo from a nest push. The order whose offset flag is "0"
        /// becomes CondiOrder, and every other order in the push becomes a stop order.
        /// </summary>
        private static void CondiRequest_OrderRelativeConditionCreated(BrokerAccount account, CondiQryNestOrdersResult nestOrderRet)
        {
            CondiRelativeOrderInfo relativeOrderInfo = new CondiRelativeOrderInfo()
            {
                OrderSysID = nestOrderRet.order_sys_id,
                PreOrderNo = nestOrderRet.pre_order_no
            };

            CondiRespOrder condOrderData = nestOrderRet.orders.Find(r => r.comb_offset_flag == "0");/*开平标识为0:开仓*/
            // If no order has flag "0", Find returns null and ConvertCondiOrder returns null for
            // it, so the push is dropped and no event is raised.
            CondiOrderInfo condiOrder = ConvertCondiOrder(condOrderData, account);
            if (condiOrder == null)
                return;

            relativeOrderInfo.CondiOrder = condiOrder;

            relativeOrderInfo.StopOrderList = new List<StopOrderInfo>();
            List<CondiRespOrder> stopCondOrderList = nestOrderRet.orders.FindAll(r => r.comb_offset_flag != "0");/*开平标识不为0:开仓，即止盈止损*/
            // Stop orders keep the sequence they have in the push, and each one is converted with
            // the same account.
            foreach (var item in stopCondOrderList)
            {
                var stopOrder = StopOrderOp.ConvertStopOrder(item, account);
                relativeOrderInfo.StopOrderList.Add(stopOrder);
            }

            OrderRelativeConditionCreated?.Invoke(account, relativeOrderInfo);
        }

        /// <summary>
        /// Prints a line only for Triggered orders. ConvertCondiOrder sets OrderNo to -1 for server
        /// status 6 and to 0 otherwise, so a nonzero OrderNo marks that status. Such orders are
        /// logged with the server message appended, but only when the account's CompanyID is one of
        /// the two listed values. For any other account nothing is printed for them.
        /// </summary>
        private static void LogMessage(BrokerAccount account, CondiOrderInfo condiOrder)
        {
            if (condiOrder.CondiOrderStatus != ConditionStatus.Triggered) { return; }

            // Reverse orders get the reverse label whatever their Offset. Other orders get the
            // open label for Offset.Open and the close label for every other offset.
            string msg = $"云条件单已触发，{condiOrder.Symbol} {condiOrder.OrderSide.GetEnumDescription()} " +
                $"{(condiOrder.IsReverse ? "反手" : condiOrder.Offset == Offset.Open ? "开仓" : "平仓")} {condiOrder.Volume}手";

            if (condiOrder.OrderNo != 0)
            {
                if (account.CompanyID != "MoNiSDK" && account.CompanyID != "MoNiContest")
                {
                    return;
                }

                msg += " 委托失败：" + condiOrder.ErrorMsg;
            }

            NotifyCommands.Instance.InvokePrintLogMessage(msg, account);
        }

        /// <summary>
        /// 条件单接口
        /// </summary>
        /// <param name="condiOrder"></param>
        /// <param name="conditionType">1 价格条件单, 32 一键止损条件单, 64 开盘指令单, 128 反手指令单 </param>
        private static async Task<ResultInfo> Create(BrokerAccount account, CondiOrderInfo order, ParentOrder parentOrder = null, int conditionType = 1)
        {
            // Any offset other than Open is replaced by what StopOrderOp.GetOffset returns for
            // this account and symbol. CondiOrderInfo is a reference type, so this also changes
            // the caller's order object.
            if (order.Offset != Offset.Open)
            {
                order.Offset = StopOrderOp.GetOffset(account, order.Symbol);
            }

            // The condition type goes into the request unchanged. parentOrder is only passed
            // through to CondiRequest.
            CondiCreateReq req = BuildCreateReq(order, conditionType);
            return await CondiRequest.CreateAsync(account, req, parentOrder).ConfigureAwait(false);
        }

        public static async Task<ResultInfo> CreateReversingTrade(BrokerAccount account, CondiOrderInfo order, ParentOrder parentOrder = null)
        {
            // A reverse trade is always sent as type 128, as a single order with no stop orders.
            return await Create(account, order, parentOrder, 128).ConfigureAwait(false);
        }

        public static async Task<ResultInfo> CreateOpenTradeAsync(BrokerAccount account, CondiOrderInfo order, List<StopOrderInfo> stopOrders = null, ParentOrder parentOrder = null)
        {
            // Type 64 applies only when no stop orders are given. With stop orders, CreatePlus
            // takes the nest path, which sends type 32 and ignores 64.
            return await CreatePlus(account, order, stopOrders, parentOrder, 64).ConfigureAwait(false);
        }

        /// <summary>
        /// Without stop orders (null or empty) this is a plain Create with the given type. With
        /// stop orders, the main request is built with type 32 and placed first, followed by one
        /// request per stop order, all sent in one nest call. On that path the main order's Offset
        /// is not resolved, but every stop order's Offset is overwritten through GetOffset.
        /// </summary>
        public static async Task<ResultInfo> CreatePlus(BrokerAccount account, CondiOrderInfo condiOrder, List<StopOrderInfo> stopOrders = null, ParentOrder parentOrder = null, int conditionType = 1)
        {
            if (stopOrders == null || stopOrders.Count == 0)
                return await Create(account, condiOrder, parentOrder, conditionType).ConfigureAwait(false);

            CondiCreateReq condiOrderReq = BuildCreateReq(condiOrder, 32);
            List<CondiCreateReq> list = new List<CondiCreateReq> { condiOrderReq };
            foreach (var stopOrder in stopOrders)
            {
                stopOrder.Offset = StopOrderOp.GetOffset(account, stopOrder.Symbol);
                CondiCreateReq stopReq = StopOrderOp.BuildCreateReq(stopOrder);
                list.Add(stopReq);
            }

            return await CondiRequest.CreateNestAsync(account, list, parentOrder).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends a single-order modify. The condition type is chosen from the order: IsReverse
        /// takes precedence over TimeOpenTrade, and every other case is sent as Price. For example,
        /// an order with IsReverse true and ConditionType TimeOpenTrade goes out as ReverseTrade.
        /// </summary>
        public static async Task<ResultInfo> Modify(BrokerAccount account, CondiOrderInfo order, ParentOrder parentOrder = null)
        {
            if (order.Offset != Offset.Open)
            {
                order.Offset = StopOrderOp.GetOffset(account, order.Symbol);
            }

            // Unlike BuildCreateReq, the symbol is sent as stored, with no CFFEX display-code
            // conversion. This request sets no exchange_id or instrument_type.
            CondiModifyReq req = new CondiModifyReq
            {
                order_no = order.ConditionID,
                order_price_type = CondiConvert.ToOrderPriceType(order.OrderType, order.OrderSide, order.Symbol),
                limit_price = order.OrderPrice,
                direction = CondiConvert.ToOrderSide(order.OrderSide),
                comb_offset_flag = CondiConvert.ToOffset(order.Offset),
                volume_total_original = order.Volume,
                valid_period_count = order.ValidDays,
                condition = ToCondition(order),
                slideprice_type = (int)order.SlidePriceType,
                slide_value = order.SlideValue,
                instrument_id = order.Symbol,
            };

            if (order.IsReverse)
            {
                req.condition_type = (int)CondiOrderType.ReverseTrade;
            }
            else if (order.ConditionType == ConditionType.TimeOpenTrade)
            {
                req.condition_type = (int)CondiOrderType.OpenTrade;
            }
            else
            {
                req.condition_type = (int)CondiOrderType.Price;
            }

            return await CondiRequest.ModifyAsync(account, req, parentOrder).ConfigureAwait(false);
        }

        /// <summary>
        /// Rebuilds the whole nest, main order plus stop orders, and sends it with the order's
        /// ConditionID and PreConditionID. The main request uses type 1 when there are no stop
        /// orders and 32 otherwise, as in CreatePlus. An empty or null list still goes through
        /// ModifyNestAsync, carrying only the main request.
        /// </summary>
        public static async Task<ResultInfo> ModifyPlus(BrokerAccount account, CondiOrderInfo condiOrder, List<StopOrderInfo> stopOrders, ParentOrder parentOrder = null)
        {
            if (condiOrder.Offset != Offset.Open)
            {
                condiOrder.Offset = StopOrderOp.GetOffset(account, condiOrder.Symbol);
            }

            CondiCreateReq condiOrderReq = (stopOrders == null || stopOrders.Count == 0)
                ? BuildCreateReq(condiOrder, 1)
                : BuildCreateReq(condiOrder, 32);

            List<CondiCreateReq> list = new List<CondiCreateReq> { condiOrderReq };
            if (stopOrders != null)
            {
                foreach (var stopOrder in stopOrders)
                {
                    stopOrder.Offset = StopOrderOp.GetOffset(account, stopOrder.Symbol);
                    CondiCreateReq stopReq = StopOrderOp.BuildCreateReq(stopOrder);
                    list.Add(stopReq);
                }
            }

            return await CondiRequest.ModifyNestAsync(account, list, condiOrder.ConditionID, condiOrder.PreConditionID, parentOrder).ConfigureAwait(false);
        }

        /// <summary>
        /// Cancel, Remove, Start and Pause pass the condition ID straight to the matching
        /// CondiRequest call. None of them touches the cache, which changes only when a push for
        /// the order arrives or when Get runs.
        /// </summary>
        public static async Task<ResultInfo> Cancel(BrokerAccount account, string condID, ParentOrder parentOrder = null)
        {
            return await CondiRequest.CancelAsync(account, condID, parentOrder).ConfigureAwait(false);
        }

        public static async Task<ResultInfo> Remove(BrokerAccount account, string condID, ParentOrder parentOrder = null)
        {
            return await CondiRequest.DeleteAsync(account, condID, parentOrder).ConfigureAwait(false);
        }

        public static async Task<ResultInfo> Start(BrokerAccount account, string condID, ParentOrder parentOrder = null)
        {
            return await CondiRequest.StartAsync(account, condID, parentOrder).ConfigureAwait(false);
        }

        public static async Task<ResultInfo> Pause(BrokerAccount account, string condID, ParentOrder parentOrder = null)
        {
            return await CondiRequest.PauseAsync(account, condID, parentOrder).ConfigureAwait(false);
        }

        /// <summary>
        /// Queries every condition type with the given status, filtered to futures or, for Options,
        /// to the stock instrument type. Orders whose condition text cannot be parsed are left out
        /// of the result. Only a Valid query refreshes the cache.
        /// </summary>
        public static async Task<ResultInfo<List<CondiOrderInfo>>> Get(BrokerAccount account, ConditionStatus status, int days, string conditionID = "", ProductClass productClass = ProductClass.Futures)
        {
            CondiQueryReq req = new CondiQueryReq()
            {
                condition_type = (int)CondiOrderType.AllType,
                condition_status = (int)status,
                order_no = conditionID,
                instrument_type = productClass == ProductClass.Options ? algo_type.CON_STOCK : algo_type.CON_FUTURE
            };

            // A positive days value sets a window from days before server time to one day after
            // it. For days = 3 and a server time of 10:00, begin is three days earlier at 10:00
            // and end is the next day at 10:00. Zero or a negative value sets no time bounds.
            if (days > 0)
            {
                req.begin_time = DateTimeService.ServerTime.AddDays(-days).ToString("yyyy-MM-dd HH:mm:ss");
                req.end_time = DateTimeService.ServerTime.AddDays(1).ToString("yyyy-MM-dd HH:mm:ss");
            }

            var retQuery = await CondiRequest.QueryAsync(account, req).ConfigureAwait(false);
            if (retQuery.IsError)
            {
                return new ResultInfo<List<CondiOrderInfo>>(retQuery.ErrorNo, retQuery.ErrorMsg, null);
            }

            // A null data list counts as empty. A successful query with no orders therefore
            // returns an empty list and, for a Valid query, clears that product class from an
            // existing cache list.
            retQuery.Data = retQuery.Data ?? new List<CondiRespOrder>();

            var retData = new List<CondiOrderInfo>();
            foreach (var item in retQuery.Data)
            {
                var orderInfo = ConvertCondiOrder(item, account);

                if (orderInfo != null)
                {
                    retData.Add(orderInfo);
                }
            }

            // Queries for any other status return their results without caching, so the cache
            // never holds the result of a Paused or Triggered query.
            if (status == ConditionStatus.Valid)
            {
                lock (_objLock)
                {
                    if (_validCondOrders.TryGetValue(account, out var orders))
                    {
                        // Only entries of the queried product class are replaced. A futures query
                        // leaves cached option orders in place, and the reverse also holds.
                        orders.RemoveAll(r => r.ProductClass == productClass);
                        orders.AddRange(retData.FindAll(r => r.ProductClass == productClass));
                    }
                    else
                    {
                        // The first query stores a copy of retData, so the caller's list is not
                        // the cache. This line also does not filter by product class.
                        _validCondOrders.Add(account, new List<CondiOrderInfo>(retData));
                    }
                }
            }

            return new ResultInfo<List<CondiOrderInfo>>(0, "查询成功", retData);
        }

        /// <summary>
        /// With no order given, the request goes out with none of the filter fields set. With an
        /// order, its ID, exchange and trading day narrow the query. Each result is built the same
        /// way as in the nest-creation push handler. A result whose flag-"0" order is missing or
        /// fails to convert is skipped, and the rest of the list is still processed.
        /// </summary>
        public static async Task<ResultInfo<List<CondiRelativeOrderInfo>>> GetNestRelativeOrders(BrokerAccount account, OrderInfo order = null)
        {
            CondiNestOrdersQueryReq req = new CondiNestOrdersQueryReq();
            if (order != null)
            {
                var orderSysId = order.OrderID;
                // For example, the ID "12345-2" becomes "12345". Only the text before the first
                // '-' is kept.
                if (orderSysId.Contains("-")) //部分柜台, 同一原始委托的多次回报的order id会带有-*的后缀, 此处将其去除
                {
                    orderSysId = orderSysId.Split('-')[0];
                }
                req.order_sys_id = orderSysId;

                req.exchange_id = order.Exchange.ToString();
                // The trading day is sent as eight digits: year, month, then day.
                req.trading_day = order.TradingDay.ToString("yyyyMMdd");
            }

            var retQuery = await CondiRequest.QueryNestRelativeOrdersAsync(account, req).ConfigureAwait(false);
            if (retQuery.IsError)
            {
                return new ResultInfo<List<CondiRelativeOrderInfo>>(retQuery.ErrorNo, retQuery.ErrorMsg, null);
            }

            retQuery.Data = retQuery.Data ?? new List<CondiQryNestOrdersResult>();

            var retData = new List<CondiRelativeOrderInfo>();
            foreach (var item in retQuery.Data)
            {
                CondiRelativeOrderInfo relativeOrderInfo = new CondiRelativeOrderInfo()
                {
                    OrderSysID = item.order_sys_id,
                    PreOrderNo = item.pre_order_no
                };

                CondiRespOrder condOrderData = item.orders.Find(r => r.comb_offset_flag == "0");/*开平标志为0: 开仓*/
                CondiOrderInfo condiOrder = ConvertCondiOrder(condOrderData, account);
                if (condiOrder != null)
                {
                    relativeOrderInfo.CondiOrder = condiOrder;

                    relativeOrderInfo.StopOrderList = new List<StopOrderInfo>();
                    List<CondiRespOrder> stopCondOrderList = item.orders.FindAll(r => r.comb_offset_flag != "0");/*开平标识不为0:开仓，即止盈止损*/
                    foreach (var it in stopCondOrderList)
                    {
                        var stopOrder = StopOrderOp.ConvertStopOrder(it, account);
                        relativeOrderInfo.StopOrderList.Add(stopOrder);
                    }

                    retData.Add(relativeOrderInfo);
                }
            }

            return new ResultInfo<List<CondiRelativeOrderInfo>>(0, "ok", retData);
        }

        /// <summary>
        /// The condition order is rebuilt with type 4, and every stop order's Offset is resolved
        /// again and rebuilt. A positive volumn overrides the volume of the condition order and of
        /// every stop order; zero or less keeps their own volumes.
        /// </summary>
        public static async Task<ResultInfo> NestRelativeOrderAlterPrice(BrokerAccount account, OrderInfo order, CondiRelativeOrderInfo relativeOrder, double newPrice, int volumn)
        {
            // 两层条件单, 同时保留止盈止损的委托, 则需要先改条件单(只能改普通的限价、对手价、最优价 - 价确定条件单)
            // 再改委托. 改条件单的接口, 传入的价格字段仅对条件单应用.
            List<CondiCreateReq> condiOrders = new List<CondiCreateReq>();
            CondiCreateReq reqCondiOrder = BuildCreateReq(relativeOrder.CondiOrder, 4);
            if (volumn > 0)
            {
                reqCondiOrder.volume_total_original = volumn;
            }
            condiOrders.Add(reqCondiOrder);
            foreach (var item in relativeOrder.StopOrderList)
            {
                item.Offset = StopOrderOp.GetOffset(account, item.Symbol);
                CondiCreateReq req = StopOrderOp.BuildCreateReq(item);
                if (volumn > 0)
                {
                    req.volume_total_original = volumn;
                }
                condiOrders.Add(req);
            }

            OrderCancelReq cancelOrder = new OrderCancelReq
            {
                exchange_id = order.Exchange.ToString(),
                instrument_id = order.Symbol,
                order_sys_id = relativeOrder.OrderSysID,
                volume_total_original = ((volumn > 0) ? volumn : (order.Quantity - order.Filled)),
                volume_traded = order.Filled,
                order_price_type = 1, /*61 : OpenFAST_Limit  1:限价*/
                limit_price = newPrice,
                change_order_type = 1
            };

            var resultInfo = await CondiRequest.NestRelativeOrderAlterPriceAsync(account, relativeOrder.PreOrderNo, condiOrders, cancelOrder, null).ConfigureAwait(false);
            // Any error is reported as -1 with the server message, so the server's own error
            // number is not passed on.
            if (resultInfo.IsError)
            {
                return new ResultInfo(-1, resultInfo.ErrorMsg);
            }
            return new ResultInfo(0, "ok");
        }

        /// <summary>
        /// Searches every account's list and returns the first entry with a matching ConditionID.
        /// If the same ID is cached under two accounts, the result is whichever the dictionary
        /// enumerates first. The cached instance itself is returned, not a copy, or null when there
        /// is no match.
        /// </summary>
        public static CondiOrderInfo GetValidOrder(string conditionID)
        {
            lock (_objLock)
            {
                foreach (var orders in _validCondOrders.Values)
                {
                    foreach (CondiOrderInfo order in orders)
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
        /// Returns a new list holding the cached instances. The caller may add or remove items
        /// without affecting the cache, but property changes on an item are shared with the cache.
        /// An account with no cache list gets an empty list.
        /// </summary>
        public static List<CondiOrderInfo> GetValidOrder(BrokerAccount account)
        {
            List<CondiOrderInfo> copyedOrders = new List<CondiOrderInfo>();
            lock (_objLock)
            {
                if (!_validCondOrders.TryGetValue(account, out var orders))
                {
                    return copyedOrders;
                }

                orders.ForEach(x =>
                {
                    copyedOrders.Add(x);
                });
            }

            return copyedOrders;
        }

        /// <summary>
        /// The caller must hold _objLock. A Valid or Paused order replaces the entry with the same
        /// ConditionID, or is appended if there is none. Any other status removes an existing entry
        /// and is ignored for an unknown ID. The account's list is created on its first push even
        /// when that push is then ignored, so a later Valid Get takes the replace-by-product-class
        /// path.
        /// </summary>
        private static void UpdateValidCondOrders(BrokerAccount account, CondiOrderInfo condiOrder)
        {
            if (!_validCondOrders.TryGetValue(account, out var orders))
            {
                orders = new List<CondiOrderInfo>();
                _validCondOrders.Add(account, orders);
            }

            var index = orders.FindIndex(x => x.ConditionID == condiOrder.ConditionID);

            if (condiOrder.CondiOrderStatus == ConditionStatus.Valid
                || condiOrder.CondiOrderStatus == ConditionStatus.Paused)
            {
                if (index >= 0)
                {
                    // Copies stop orders from the entry about to be replaced before it is
                    // overwritten, so the replacement keeps them.
                    FillStopOrder(orders, condiOrder);
                    orders[index] = condiOrder;
                }
                else
                {
                    orders.Add(condiOrder);
                }
            }
            else if (index >= 0)
            {
                orders.RemoveAt(index);
            }
        }

        /// <summary>
        /// Maps one server record to CondiOrderInfo. Returns null for a null record. It also
        /// returns null for a record whose condition fails to parse, unless its condition_type is
        /// 4. Such a type-4 record keeps whatever ParseCondition left in its outputs, which start
        /// as Price, empty strings and 0.
        /// </summary>
        private static CondiOrderInfo ConvertCondiOrder(CondiRespOrder item, BrokerAccount account)
        {
            if (item == null)
                return null;

            CondiOrderInfo orderInfo = new CondiOrderInfo();
            orderInfo.Symbol = item.instrument_id;
            // Exchange keeps its default when exchange_id does not match an Exchange_F name
            // exactly, case included.
            if (Enum.TryParse<Exchange_F>(item.exchange_id, ignoreCase: false, out var exchSymbol))
            {
                orderInfo.Exchange = exchSymbol;
            }

            //还原期货的展示代码
            Code_F symbolCvt = new Code_F(item.instrument_id);
            // For CFFEX the stored symbol becomes Code_F's InstrumentId. BuildCreateReq converts
            // back to DisplayCode when sending.
            if (orderInfo.Exchange == Exchange_F.CFFEX)
            {
                orderInfo.Symbol = symbolCvt.InstrumentId;
            }

            orderInfo.BrokerAccount = account;
            if (DateTime.TryParse(item.insert_time, out var dtCreate))
                orderInfo.CreateTime = dtCreate;
            // ModifyTime falls back to CreateTime when modify_time does not parse, and stays at
            // its default when neither value parses.
            if (DateTime.TryParse(item.modify_time, out var dtModify))
                orderInfo.ModifyTime = dtModify;
            else if (orderInfo.CreateTime != DateTime.MinValue)
                orderInfo.ModifyTime = orderInfo.CreateTime;
            orderInfo.Offset = CondiConvert.GetOffset(item.comb_offset_flag);
            orderInfo.ErrorMsg = item.message;
            // This is not a server order number. It is -1 when condition_status is 6 and 0
            // otherwise, and LogMessage reads it as that marker.
            orderInfo.OrderNo = item.condition_status == 6 ? -1 : 0;
            orderInfo.OrderSide = CondiConvert.GetOrderSide(item.direction);
            // OrderType is first derived from the price type, side and limit price. A slide price
            // type other than None then overrides it to Slide.
            orderInfo.OrderType = CondiConvert.GetOrderType(item.order_price_type, orderInfo.OrderSide, item.limit_price);
            orderInfo.SlidePriceType = CondiConvert.GetOrderSlidePriceType(orderInfo.OrderType, item.slideprice_type);
            if (orderInfo.SlidePriceType != SlidePriceType.None)
                orderInfo.OrderType = OrderType.Slide; // 限价单可支持滑价(需满足资金、时长限制)
            orderInfo.SlideValue = item.slide_value;
            orderInfo.OrderPrice = item.limit_price;
            orderInfo.ConditionID = item.order_no;
            orderInfo.PreConditionID = item.pre_order_no;
            orderInfo.CondiOrderStatus = CondiConvert.GetStatus(item.condition_status);

            // f106:价格条件 f181:时间区间 f182:时间区间价格条件 f1812:区间价格条件 f1819:价格时间条件
            if (!ParseCondition(orderInfo.Symbol, item.condition, out var type, out var priceUnit, out var value, out var value2))
            {
                if (item.condition_type != 4)
                {
                    return null;
                }
            }
            orderInfo.ConditionType = type;
            orderInfo.Condition = value;
            // Stored as a magnitude, because ToCondition adds a price range only when the value is
            // above 0.
            orderInfo.PriceLimitUnit = Math.Abs(priceUnit);
            orderInfo.ConditionAdded = value2;
            orderInfo.TriggerTime = item.trigger_time;
            orderInfo.Volume = item.volume_total_original;
            orderInfo.ExpireDate = item.expire_date.ToString();
            orderInfo.ValidDays = item.valid_period_count;

            // HasStopOrder drives FillStopOrder: a pushed record with this flag but no nested
            // infos borrows the stop orders of the cached entry.
            orderInfo.HasStopOrder = item.condition_type == (int)CondiOrderType.ManualStopLoss;
            orderInfo.IsReverse = item.condition_type == (int)CondiOrderType.ReverseTrade;

            // StopOrders stays null when the record has no nested infos, which is exactly the
            // state FillStopOrder looks for. A stop order that fails to convert is skipped.
            if (item.NestConditionInfos != null && item.NestConditionInfos.Count > 0)
            {
                orderInfo.StopOrders = new List<StopOrderInfo>();
                foreach (var it in item.NestConditionInfos)
                {
                    StopOrderInfo stopOrderInfo = StopOrderOp.ConvertStopOrder(it, account);
                    if (stopOrderInfo != null)
                        orderInfo.StopOrders.Add(stopOrderInfo);
                }
            }
            // ProductClass comes from the raw instrument_id, not from the CFFEX-converted symbol,
            // and it is the value Get filters the cache by.
            orderInfo.ProductClass = symbolCvt.ProductClass;
            return orderInfo;
        }

        /// <summary>
        /// Builds a create request from the order as it stands. It resolves no offsets, so callers
        /// set Offset first. For CFFEX the instrument ID is Code_F's DisplayCode, while the
        /// price-type conversion still uses the stored symbol. instrument_type follows the product
        /// class of the stored symbol.
        /// </summary>
        public static CondiCreateReq BuildCreateReq(CondiOrderInfo order, int conditionType = 1)
        {
            string symbol = order.Symbol;
            Code_F symbolCvt = new Code_F(order.Symbol);
            if (order.Exchange == Exchange_F.CFFEX)
            {
                symbol = symbolCvt.DisplayCode; //期货展示代码进行转换
            }
            CondiCreateReq req = new CondiCreateReq
            {
                instrument_id = symbol,
                exchange_id = order.Exchange.ToString(),
                order_price_type = CondiConvert.ToOrderPriceType(order.OrderType, order.OrderSide, order.Symbol),
                limit_price = order.OrderPrice,
                direction = CondiConvert.ToOrderSide(order.OrderSide),
                comb_offset_flag = CondiConvert.ToOffset(order.Offset),
                volume_total_original = order.Volume,
                condition_type = conditionType,
                valid_period_count = order.ValidDays,
                condition = ToCondition(order),
                instrument_type = symbolCvt.ProductClass == ProductClass.Options ? algo_type.CON_STOCK : algo_type.CON_FUTURE,
                slideprice_type = (int)order.SlidePriceType,
                slide_value = order.SlideValue,
            };
            return req;
        }

        /// <summary>
        /// Filters pushes by type: the four listed CondiOrderType values, with ReverseTrade dropped
        /// for accounts where SupportReverseCondiOrder returns false. The list is rebuilt on every
        /// call, so a change in account support takes effect on the next push.
        /// </summary>
        private static bool BelongToCondiOrder(int serverConditionType, BrokerAccount account)
        {
            var condiTypes = new List<int> {
                (int)CondiOrderType.Price,
                (int)CondiOrderType.ManualStopLoss,
                (int)CondiOrderType.OpenTrade,
                (int)CondiOrderType.ReverseTrade
            };

            if (!ConditionHelper.SupportReverseCondiOrder(account))
            {
                condiTypes.Remove((int)CondiOrderType.ReverseTrade);
            }

            return condiTypes.Contains(serverConditionType);
        }

        /// <summary>
        /// True only for condition_type 4 combined with condition_status 6. The push handler uses
        /// it to accept such pushes even when BelongToCondiOrder rejects them.
        /// </summary>
        private static bool BelongToManualStopLossCondiOrder(int serverConditionType, int serverConditionStatus)
        {
            return serverConditionType == 4
                && serverConditionStatus == 6;
        }

        /// <summary>
        /// Encodes the order's condition into the server's function-style string, using the same
        /// forms ExplainCondition reads back. The result is empty in three cases: an empty or
        /// whitespace Condition, a Price condition starting with neither '&gt;' nor '&lt;', and any
        /// ConditionType not handled below.
        /// </summary>
        private static string ToCondition(CondiOrderInfo order)
        {
            string condition = string.Empty;
            if (string.IsNullOrWhiteSpace(order.Condition))
            {
                return condition;
            }

            // f106:价格条件 f181:时间区间 f182:时间区间价格条件 f1812:区间价格条件 f1819:价格时间条件
            if (order.ConditionType == ConditionType.Price)
            {
                // Removes every '<', '>' and '=' so only the price remains. For example, ">=3500"
                // becomes "3500" and, with no price range, encodes as f108(3500).
                var conditionTime = order.Condition.Replace("<", "").Replace(">", "").Replace("=", "").Trim();
                // A price range is added only for these order types and only when PriceLimitUnit
                // is positive. ">=3500" on a BUY order with PriceLimitUnit 2 becomes f1089 with
                // 3500, the converted price type and the converted unit. The range forms return at
                // once.
                var types = new List<OrderType> { OrderType.CPT, OrderType.BUY, OrderType.SELL, OrderType.Slide };
                if (order.Condition.StartsWith(">"))
                {
                    if (order.PriceLimitUnit > 0 && types.Contains(order.OrderType))
                    {
                        condition = $"f1089({conditionTime},{CondiConvert.ToOrderPriceType(order.OrderType, order.OrderSide, order.Symbol)},{CondiConvert.ToServerPriceUnit(order.OrderSide, order.PriceLimitUnit, order.Symbol)})";
                        return condition;
                    }
                    else
                    {
                        condition = "f108(" + conditionTime + ")";
                    }
                }
                else if (order.Condition.StartsWith("<"))
                {
                    if (order.PriceLimitUnit > 0 && types.Contains(order.OrderType))
                    {
                        condition = $"f1099({conditionTime},{CondiConvert.ToOrderPriceType(order.OrderType, order.OrderSide, order.Symbol)},{CondiConvert.ToServerPriceUnit(order.OrderSide, order.PriceLimitUnit, order.Symbol)})";
                        return condition;
                    }
                    else
                    {
                        condition = "f109(" + conditionTime + ")";
                    }
                }
            }
            else if (order.ConditionType == ConditionType.Time)
            {
                // Colons are removed, so "14:30" becomes "1430" and is sent as f181(1430). With a
                // positive PriceLimitUnit it is sent as f1819 with price type and unit. Unlike the
                // Price branch, the order type is not checked here.
                var conditionTime = order.Condition.Replace(":", "").Trim();
                if (order.PriceLimitUnit > 0)
                {
                    condition = $"f1819({conditionTime},{CondiConvert.ToOrderPriceType(order.OrderType, order.OrderSide, order.Symbol)},{CondiConvert.ToServerPriceUnit(order.OrderSide, order.PriceLimitUnit, order.Symbol)})";
                    return condition;
                }
                else
                {
                    condition = "f181(" + conditionTime + ")";
                }
            }
            else if (order.ConditionType == ConditionType.TimePrice)
            {
                // The time comes from Condition and the price comparison from ConditionAdded. The
                // mark is 1 when ConditionAdded starts with '>' and 0 otherwise. For example,
                // "09:30" with ">=3500" gives f1812(0930,3500,1).
                var conditionTime = order.Condition.Replace(":", "").Trim();
                var conditionValue = order.ConditionAdded.Replace("<", "").Replace(">", "").Replace("=", "").Trim();
                var conditionMark = order.ConditionAdded.StartsWith(">") ? 1 : 0;
                condition = $"f1812({conditionTime},{conditionValue},{conditionMark})";
            }
            else if (order.ConditionType == ConditionType.TimeOpenTrade)
            {
                // The display form "开盘触发(09:00)" that Get and pushes store is unwrapped first.
                // An eight-character time such as "09:00:00" is cut to "09:00"; any other length
                // is sent unchanged.
                var conditionTime = order.Condition.StartsWith("开盘触发(") ? order.Condition.Substring("开盘触发(".Length).Replace(")", "") : order.Condition;
                conditionTime = (conditionTime.Length == 8) ? conditionTime.Substring(0, 5) : conditionTime;
                condition = "f64(" + conditionTime + ")";
            }

            return condition;
        }

        /// <summary>
        /// Text containing " and " is split, and only the first two parts are decoded. Time then
        /// Price gives TimePrice, with the time in value and the price in value2. Price then Price
        /// gives Price, with both comparisons. Any other pair returns false. Both calls write
        /// priceLimit, so it ends as the second part's value. Text without " and " is handled by
        /// ExplainCondition alone.
        /// </summary>
        private static bool ParseCondition(string symbol, string condition, out ConditionType type, out int priceLimit, out string value, out string value2)
        {
            type = ConditionType.Price;

            value = string.Empty;
            value2 = string.Empty;
            priceLimit = 0;
            if (string.IsNullOrWhiteSpace(condition))
            {
                return false;
            }

            if (condition.Contains(" and "))
            {
                string[] splited = condition.Split(new string[] { " and " }, StringSplitOptions.RemoveEmptyEntries);
                if (!ExplainCondition(symbol, splited[0], out var type1, out value, out priceLimit, out _)) return false;

                if (!ExplainCondition(symbol, splited[1], out var type2, out value2, out priceLimit, out _)) return false;

                if (type1 == ConditionType.Time && type2 == ConditionType.Price)
                {
                    type = ConditionType.TimePrice;
                    return true;
                }
                else if (type1 == ConditionType.Price && type2 == ConditionType.Price)
                {
                    type = ConditionType.Price;
                    return true;
                }

                return false;
            }
            else
            {
                return ExplainCondition(symbol, condition, out type, out value, out priceLimit, out value2);
            }
        }

        /// <summary>
        /// Decodes one term. value starts as the text after the first '(' with every ')' removed;
        /// with no '(', IndexOf gives -1 and the whole text is kept. Each prefix includes its '(',
        /// so "f108(" never matches "f1089(" and the order of the checks does not matter. An
        /// unknown prefix returns false and leaves value as the stripped argument text.
        /// </summary>
        private static bool ExplainCondition(string symbol, string condition, out ConditionType type, out string value, out int priceLimit, out string value2)
        {
            value = condition.Substring(condition.IndexOf('(') + 1).Replace(")", "");
            value2 = string.Empty;
            type = ConditionType.Price;
            priceLimit = 0;

            // f106:价格条件 f181:时间区间 f182:时间区间价格条件 f1812:区间价格条件
            // f1099:最有价买范围内怎么样 f1089:最优价卖范围内怎么样 f64:开盘触发
            if (condition.StartsWith("f1089("))
            {
                var splited = value.Split(',');
                // For f1089(3500,a,b), value becomes ">=3500" and priceLimit comes from b. The
                // middle price-type argument is not read back.
                value = ">=" + splited[0];
                priceLimit = CondiConvert.GetPriceUnit(splited[2], symbol);
                return true;
            }
            else if (condition.StartsWith("f1099("))
            {
                var splited = value.Split(',');
                value = "<=" + splited[0];
                priceLimit = CondiConvert.GetPriceUnit(splited[2], symbol);
                return true;
            }
            else if (condition.StartsWith("f108("))
            {
                value = ">=" + value;
                return true;
            }
            else if (condition.StartsWith("f109("))
            {
                value = "<=" + value;
                return true;
            }
            else if (condition.StartsWith("f1819("))
            {
                var splited = value.Split(',');
                // Three-part time forms take the time from the first argument and the price range
                // from the third.
                value = CondiConvert.GetTimeString(splited[0]);
                priceLimit = CondiConvert.GetPriceUnit(splited[2], symbol);
                type = ConditionType.Time;
                return true;
            }
            else if (condition.StartsWith("f1829("))
            {
                var splited = value.Split(',');
                value = CondiConvert.GetTimeString(splited[0]);
                priceLimit = CondiConvert.GetPriceUnit(splited[2], symbol);
                type = ConditionType.Time;
                return true;
            }
            else if (condition.StartsWith("f181("))
            {
                value = CondiConvert.GetTimeString(value);
                type = ConditionType.Time;
                return true;
            }
            else if (condition.StartsWith("f182("))
            {
                value = CondiConvert.GetTimeString(value);
                type = ConditionType.Time;
                return true;
            }
            else if (condition.StartsWith("f1812("))
            {
                var splited = value.Split(',');
                value = CondiConvert.GetTimeString(splited[0]);
                // A third argument of "1" means ">=" and anything else means "<=". For example,
                // f1812(0930,3500,1) gives value2 ">=3500".
                string mark = splited[2] == "1" ? ">=" : "<=";
                value2 = mark + splited[1];
                type = ConditionType.TimePrice;
                return true;
            }
            else if (condition.StartsWith("f64("))
            {
                // This display form is the one ToCondition's TimeOpenTrade branch unwraps before
                // sending.
                value = "开盘触发(" + value + ")";
                type = ConditionType.TimeOpenTrade;
                return true;
            }

            return false;
        }

        /// <summary>
        /// The caller holds _objLock. Stop orders are copied only when the new record is flagged as
        /// having them but carries none. The list then comes from the cached entry with the same
        /// ConditionID, so old and new entries share one list instance. Nothing changes when that
        /// entry is missing or has no stop orders.
        /// </summary>
        private static void FillStopOrder(List<CondiOrderInfo> existOrderInfos, CondiOrderInfo newOrderInfos)
        {
            if (newOrderInfos.HasStopOrder && newOrderInfos.StopOrders == null)
            {
                var orderInfo = existOrderInfos.Find(x => x.ConditionID == newOrderInfos.ConditionID);
                if (orderInfo != null && orderInfo.StopOrders != null && orderInfo.StopOrders.Count > 0)
                {
                    newOrderInfos.StopOrders = orderInfo.StopOrders;
                }
            }
        }
    }
}
