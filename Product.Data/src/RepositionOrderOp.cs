/*
 * Caches reposition orders per broker account and converts between the condition service's wire
 * records and RepositionOrderInfo. The cache changes in three ways: a query replaces an account's
 * whole list, a successful create appends the new order if the account already has a list, and a
 * pushed change from the condition service inserts or replaces the order by number and raises
 * RepositionOrderInfoChanged. Every cache access takes _objLock, because pushed changes and the
 * code after the awaited service calls can run on other threads. Account reads return a copied
 * list; single-order reads return the cached instance.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Flight.Base;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Privotec.Util;
using Jalsavan.Sdk;
using Flight.TradeCenter;

namespace Product.Data
{
    public class RepositionOrderOp : IRepositionOrderOpService
    {
        /// <summary>
        /// Raised only for pushed changes, not for creates or queries, and raised while _objLock is
        /// held.
        /// </summary>
        public event Action<BrokerAccount, RepositionOrderInfo> RepositionOrderInfoChanged;
        /// <summary>
        /// Guarded by _objLock; GetValidOrderyBrokerAccount hands out copies of the cached lists,
        /// so later updates do not show up in them.
        /// </summary>
        Dictionary<BrokerAccount, List<RepositionOrderInfo>> _validrePositionOrders = new Dictionary<BrokerAccount, List<RepositionOrderInfo>>();
        private readonly object _objLock = new object();
        public RepositionOrderOp()
        {
            // Removing before adding keeps the handler from being attached twice to the same
            // service instance.
            AppService.GetService<IConditionRequestService>().RePostionOrderChanged -= CondiRequest_RePostionOrderChanged;
            AppService.GetService<IConditionRequestService>().RePostionOrderChanged += CondiRequest_RePostionOrderChanged;
        }

        private void CondiRequest_RePostionOrderChanged(BrokerAccount account, RepositionRspInfo repositionRspInfo)
        {
            // Conversion and logging happen outside the lock; only the cache update is guarded.
            var repositionOrder = ConvertRepositionOrder(repositionRspInfo, account);
            LogHelper.Trade.LogInfo($"RePostionOrderChanged: {repositionOrder.RepositionOrderNo} {repositionOrder.InstrumentIdOpen} {repositionOrder.InstrumentIdClose}");
            lock (_objLock)
            {
                UpdateValidCondOrders(account, repositionOrder);
            }
        }
        /// <summary>
        /// Caller must hold _objLock. Inserts or replaces by RepositionOrderNo, creating the
        /// account's list on first use: with cached orders A and B, a push for B swaps the B entry
        /// in place at its position, while a push for C appends it.
        /// </summary>
        private void UpdateValidCondOrders(BrokerAccount account, RepositionOrderInfo repositionRspInfo)
        {
            if (!_validrePositionOrders.TryGetValue(account, out var orderLists))
            {
                orderLists = new List<RepositionOrderInfo>();
                _validrePositionOrders.Add(account, orderLists);
            }
            int index = orderLists.FindIndex(x => x.RepositionOrderNo == repositionRspInfo.RepositionOrderNo);
            if (index >= 0)
            {
                orderLists[index] = repositionRspInfo;
            }
            else
            {
                orderLists.Add(repositionRspInfo);
            }
            // Subscribers run synchronously with the lock still held, so a slow handler delays
            // every other cache access.
            RepositionOrderInfoChanged?.Invoke(account, repositionRspInfo);
        }
        /// <summary>
        /// Keys are compared with == in a linear scan rather than by dictionary lookup; an account
        /// with no cached list gets a new empty list.
        /// </summary>
        public List<RepositionOrderInfo> GetValidOrderyBrokerAccount(BrokerAccount account)
        {
            lock (_objLock)
            {
                foreach (var item in _validrePositionOrders)
                {
                    if (item.Key == account)
                    {
                        return new List<RepositionOrderInfo>(item.Value);
                    }
                }

                return new List<RepositionOrderInfo>();
            }
        }
        /// <summary>
        /// Searches every account's list and returns the first order with that number as the cached
        /// instance itself; a later push replaces the list entry, not this object, so the returned
        /// order does not change. Gives null when no account has it.
        /// </summary>
        public RepositionOrderInfo GetValidOrder(string repositionOrderNo)
        {
            lock (_objLock)
            {
                foreach (var item in _validrePositionOrders.Values)
                {
                    foreach (var item2 in item)
                    {
                        if (item2.RepositionOrderNo == repositionOrderNo)
                        {
                            return item2;
                        }
                    }
                }
            }

            return null;
        }
        public async Task<ResultInfo<RepositionOrderInfo>> CreateRepositionOrderAsync(BrokerAccount account, RepositionOrderInfo repositionOrderInfo)
        {
            // BuildCreateRepositionOrderReq returns null only for a null order, which yields error
            // code -1.
            var createOrder = BuildCreateRepositionOrderReq(repositionOrderInfo);
            if (createOrder == null)
            {
                return new ResultInfo<RepositionOrderInfo>(-1, "创建移仓单失败", null);
            }

            // ConfigureAwait(false) lets the rest of this method run on a pool thread, which is
            // why the cache update below takes the lock.
            var repProxyRsp = await AppService.GetService<IConditionRequestService>().CreateRepositionAsync(account, createOrder).ConfigureAwait(false);
            if (repProxyRsp.IsError)
            {
                // Service errors pass their code and message through unchanged.
                return new ResultInfo<RepositionOrderInfo>(repProxyRsp.ErrorNo, repProxyRsp.ErrorMsg, null);
            }

            var data = repProxyRsp.Data;
            var repositionOrder = ConvertRepositionOrder(data, account);
            lock (_objLock)
            {
                // The new order is cached only when this account already has a list from a query
                // or push; otherwise it shows up once a later query or push brings it. An order
                // already present by number is left as it is.
                if (_validrePositionOrders.TryGetValue(account, out List<RepositionOrderInfo> orderLists))
                {
                    var existing = orderLists?.Find(o => o.RepositionOrderNo == repositionOrder.RepositionOrderNo);
                    if (existing == null)
                    {
                        orderLists?.Add(repositionOrder);
                    }
                }
            }
            // When the order was cached, the caller gets that same instance.
            return new ResultInfo<RepositionOrderInfo>(0, "创建成功", repositionOrder);
        }
        /// <summary>
        /// Sends the cancel request and returns the service result as is; the cache is not touched
        /// here.
        /// </summary>
        public async Task<ResultInfo> CancelRepositionAsync(BrokerAccount account, string repositionOrderNo)
        {
            var oneresOrder = new CancelRepositionOrderReq();
            oneresOrder.reposition_order_no = repositionOrderNo;
            oneresOrder.BrokerAccount = account;
            return await AppService.GetService<IConditionRequestService>().CancelRepositionAsync(oneresOrder).ConfigureAwait(false);
        }
        /// <summary>
        /// Replaces the whole cached list for the account with the query result, keeping the same
        /// list object when one exists.
        /// </summary>
        public async Task<ResultInfo<List<RepositionOrderInfo>>> QueryRepositionOrderAsync(BrokerAccount account, string repositionOrderNo, string startTime, string endeTime, int status)
        {
            var repQueryOrder = new QueryRepositionOrderReq();
            repQueryOrder.reposition_order_no = repositionOrderNo;
            repQueryOrder.start_time = startTime;
            repQueryOrder.end_time = endeTime;
            repQueryOrder.status = status;

            var repProxyRspInfo = await AppService.GetService<IConditionRequestService>().QueryRepositionOrderAsync(account, repQueryOrder).ConfigureAwait(false);
            if (repProxyRspInfo.IsError)
            {
                return new ResultInfo<List<RepositionOrderInfo>>(repProxyRspInfo.ErrorNo, repProxyRspInfo.ErrorMsg, null);
            }

            // A missing result set counts as empty, so a successful query with no rows clears the
            // account's cached list. Because the list is replaced, the cache follows the latest
            // query's filters: querying one order number leaves only that order cached for the
            // account.
            repProxyRspInfo.Data = repProxyRspInfo.Data ?? new List<RepositionRspInfo>();

            List<RepositionOrderInfo> allRepositOrder = new List<RepositionOrderInfo>();
            foreach (RepositionRspInfo item in repProxyRspInfo.Data)
            {

                RepositionOrderInfo repositOrder = ConvertRepositionOrder(item, account);
                if (repositOrder != null)
                {
                    allRepositOrder.Add(repositOrder);
                }

            }
            lock (_objLock)
            {
                if (_validrePositionOrders.TryGetValue(account, out List<RepositionOrderInfo> orderLists))
                {
                    // Clearing and refilling keeps the existing list object; copies handed out
                    // earlier are unaffected.
                    orderLists.Clear();
                    orderLists.AddRange(allRepositOrder);
                }
                else
                {
                    // The cache gets its own copy, so the returned list and the cached one are
                    // never the same instance.
                    _validrePositionOrders.Add(account, new List<RepositionOrderInfo>(allRepositOrder));
                }
            }
            return new ResultInfo<List<RepositionOrderInfo>>(0, "查询成功", allRepositOrder);
        }
        /// <summary>
        /// Maps one wire record to RepositionOrderInfo for the given account. Exchanges and times
        /// that fail to parse keep their default values. For OTCM instruments the stored ID becomes
        /// Code_F's InstrumentId, which BuildCreateRepositionOrderReq turns back into DisplayCode.
        /// </summary>
        private RepositionOrderInfo ConvertRepositionOrder(Flight.Base.RepositionRspInfo item, BrokerAccount account)
        {
            RepositionOrderInfo info = new RepositionOrderInfo();
            info.RepositionOrderNo     = item.reposition_order_no;
            info.RepositionType        = CondiConvert.GetRepositionType(item.reposition_type);
            info.FixedPriceSpread      = item.fixed_price_spread;
            info.OrderInterval         = item.order_interval;
            info.RepositionConditionType = CondiConvert.GetRepositionConditionType(item.condition_type);
            // A Privotec310 order with no condition type is shown as triggering on the last price.
            if (info.RepositionConditionType == RepositionConditionType.None
                && info.RepositionType == RepositionType.Privotec310)
            {
                info.RepositionConditionType = RepositionConditionType.TriggerRepositionLastPrice;
            }
            info.Condition             = item.condition;
            info.SpecifyStartDate      = item.specify_start_date;
            info.SpecifyStarttime      = item.specify_start_time;
            info.OrderSide             = CondiConvert.GetOrderSide(item.direction);
            info.InstrumentIdClose     = item.instrument_id_close;
            // The exchange must be set before the OTCM check below reads it.
            if (Enum.TryParse<Exchange_F>(item.exchange_id_close, out var exchangeClose))
                info.ExchangeClose = exchangeClose;
            Code_F close_code = new Code_F(item.instrument_id_close);
            if (info.ExchangeClose == Exchange_F.OTCM)
                info.InstrumentIdClose = close_code.InstrumentId;
            info.BrokerAccount         = account;
            info.InstrumentIdOpen      = item.instrument_id_open;
            if (Enum.TryParse<Exchange_F>(item.exchange_id_open, out var exchangeOpen))
                info.ExchangeOpen = exchangeOpen;
            Code_F open_code = new Code_F(item.instrument_id_open);
            if (info.ExchangeOpen == Exchange_F.OTCM)
                info.InstrumentIdOpen = open_code.InstrumentId;

            // ProductClass comes from the open leg's code.
            info.ProductClass          = open_code.ProductClass;
            // Uses the OrderSide already set from direction above.
            info.OrderType = CondiConvert.GetOrderType(item.order_price_type, info.OrderSide, 0);
            info.OrderSide             = CondiConvert.GetOrderSide(item.direction);
            info.OrderCommandClose     = CondiConvert.GetCommandType(item.time_volume_condition_close);
            info.OrderCommandOpen      = CondiConvert.GetCommandType(item.time_volume_condition_open);
            info.HedgeFlagClose        = CondiConvert.GetHedgeFlage(item.comb_hedge_flag_close);
            info.HedgeFlagOpen         = CondiConvert.GetHedgeFlage(item.comb_hedge_flag_open);
            info.VolumeTotalOriginal   = item.volume_total_original;
            info.VolumeLimit           = item.volume_limit;
            info.OrderChasePoints      = item.order_chase_points;
            info.OrderChaseCountLimit  = item.order_chase_count_limit;
            info.VolumeExecuted        = item.volume_executed;
            info.RepositionStatus      = CondiConvert.GetRepositionStatus(item.reposition_status);
            info.VolumeRepositionOpen  = item.volume_reposition_open;
            info.Message               = item.message;
            if (DateTime.TryParse(item.insert_time, out var insertTime))
                info.InsertTime = insertTime;
            if (DateTime.TryParse(item.start_time, out var startTime))
                info.StartTime = startTime;
            if (DateTime.TryParse(item.end_time, out var endTime))
                info.EndTime = endTime;
            return info;
        }
        /// <summary>
        /// Builds the create request, returning null only for a null order. The locals cross the
        /// legs: openInstrumentID carries the close leg and is sent as instrument_id_close, while
        /// closeInstrumentID carries the open leg and is sent as instrument_id_open.
        /// </summary>
        private RepositionOrderCreateReq BuildCreateRepositionOrderReq(RepositionOrderInfo order)
        {
            if (order == null)
            {
                return null;
            }

            string openInstrumentID = order.InstrumentIdClose;
            Code_F closeCode = new Code_F(order.InstrumentIdClose);
            // For OTCM the code's DisplayCode is sent instead of the stored ID.
            if (order.ExchangeClose == Exchange_F.OTCM)
            {
                openInstrumentID = closeCode.DisplayCode;
            }
            string closeInstrumentID = order.InstrumentIdOpen;
            Code_F openCode = new Code_F(order.InstrumentIdOpen);
            if (order.ExchangeOpen == Exchange_F.OTCM)
            {
                closeInstrumentID = openCode.DisplayCode;
            }

            RepositionOrderCreateReq createReq = new RepositionOrderCreateReq();
            createReq.reposition_type = (int)order.RepositionType;
            createReq.fixed_price_spread = order.FixedPriceSpread;
            createReq.order_interval = order.OrderInterval;
            createReq.condition_type = (int)order.RepositionConditionType;
            // Null strings are sent as empty strings.
            createReq.condition = order.Condition ?? "";
            createReq.specify_start_date = order.SpecifyStartDate ?? "";
            createReq.specify_start_time = order.SpecifyStarttime ?? "";
            createReq.instrument_id_close = openInstrumentID ?? "";
            createReq.instrument_id_open = closeInstrumentID ?? "";
            // Type 2 when the open leg is a futures contract, 1 otherwise.
            createReq.instrument_type = openCode.ProductClass == ProductClass.Futures ? 2 : 1;
            createReq.exchange_id_close = order.ExchangeClose.ToString();
            // The open exchange is sent only when the open-leg instrument string is not null.
            createReq.exchange_id_open = closeInstrumentID == null ? "": order.ExchangeOpen.ToString(); 
            // Takes the stored InstrumentIdOpen, not the DisplayCode form.
            createReq.order_price_type = CondiConvert.ToOrderPriceType(order.OrderType, order.OrderSide, order.InstrumentIdOpen);
            createReq.direction = CondiConvert.ToOrderSide(order.OrderSide);

            createReq.time_volume_condition_close = CondiConvert.ToCommandType(order.OrderCommandClose);
            createReq.time_volume_condition_open = CondiConvert.ToCommandType(order.OrderCommandOpen);
            createReq.comb_hedge_flag_close = CondiConvert.ToHedgeFlage(order.HedgeFlagClose);
            createReq.comb_hedge_flag_open = CondiConvert.ToHedgeFlage(order.HedgeFlagOpen);
            createReq.volume_total_original = order.VolumeTotalOriginal;
            createReq.volume_limit = order.VolumeLimit;
            createReq.order_chase_points = order.OrderChasePoints;
            createReq.order_chase_count_limit = order.OrderChaseCountLimit;
            createReq.order_chase_interval = order.OrderChaseInterval;
            // On DCE or SHFE the close offset flag is 1 when IsFirstDay is set and 8 otherwise;
            // every other exchange gets 1.
            if (order.ExchangeClose == Exchange_F.DCE || order.ExchangeClose == Exchange_F.SHFE)
            {
                createReq.offset_flag_close = order.IsFirstDay ? 1 : 8; 
            }
            else
            {
                createReq.offset_flag_close = 1;
            }
          

            return createReq;
        }
    }
}
