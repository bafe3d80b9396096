/*
 * Caches reposition orders per broker account and converts between the request layer's reposition
 * records and RepositionOrderInfo. The cache is filled in three ways: a push from
 * CondiRequest.RePostionOrderChanged upserts one order and raises RepositionOrderInfoChanged, a
 * query replaces an account's whole list, and a successful create appends to a list the account
 * already has. Readers get either a copied list for one account or a single cached order looked up
 * by number. Every cache access takes _objLock, while the network calls run outside it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using Flight.Base;
using Privotec.Util;
using Jalsavan.Sdk;

namespace Flight.Sdk.Condition
{
    public class RepositionOrderOp
    {
        public static event Action<BrokerAccount, RepositionOrderInfo> RepositionOrderInfoChanged;
        /// <summary>
        /// Keyed by account. Pushes and creates keep at most one entry per RepositionOrderNo in
        /// each list, while a query stores its result exactly as returned.
        /// </summary>
        private static Dictionary<BrokerAccount, List<RepositionOrderInfo>> _validrePositionOrders = new Dictionary<BrokerAccount, List<RepositionOrderInfo>>();
        private static readonly object _objLock = new object();
        /// <summary>
        /// Removing the handler before adding it leaves a single subscription.
        /// </summary>
        static RepositionOrderOp()
        {
            CondiRequest.RePostionOrderChanged -= CondiRequest_RePostionOrderChanged;
            CondiRequest.RePostionOrderChanged += CondiRequest_RePostionOrderChanged;
        }

        /// <summary>
        /// The push is converted and logged before the lock is taken, so only the cache update and
        /// the event run under it.
        /// </summary>
        private static void CondiRequest_RePostionOrderChanged(BrokerAccount account, RepositionRspInfo repositionRspInfo)
        {
            RepositionOrderInfo rpOrder = ConvertRepositionOrder(repositionRspInfo, account);
            LogHelper.Trade.LogInfo($"RePostionOrderChanged: {rpOrder.RepositionOrderNo} {rpOrder.InstrumentIdOpen} {rpOrder.InstrumentIdClose}");
            lock (_objLock)
            {
                UpdateValidCondOrders(account, rpOrder);
            }
        }

        /// <summary>
        /// Callers must hold _objLock. The account's list is created on its first push; an order
        /// with the same number is then replaced in place, and a new one is appended. The event is
        /// raised while the lock is still held. Because the lock is reentrant, a handler on the
        /// same thread may call the getters, but other threads wait until it returns.
        /// </summary>
        private static void UpdateValidCondOrders(BrokerAccount account, RepositionOrderInfo repositionRspInfo)
        {
            if (!_validrePositionOrders.TryGetValue(account, out var list))
            {
                list = new List<RepositionOrderInfo>();
                _validrePositionOrders.Add(account, list);
            }

            var index = list.FindIndex(x => x.RepositionOrderNo == repositionRspInfo.RepositionOrderNo);
            if (index >= 0)
            {
                list[index] = repositionRspInfo;
            }
            else
            {
                list.Add(repositionRspInfo);
            }

            RepositionOrderInfoChanged?.Invoke(account, repositionRspInfo);
        }

        /// <summary>
        /// Returns a copy of the cached list, so later pushes do not change what the caller
        /// holds. Returns an empty list for an unknown account.
        /// </summary>
        public static List<RepositionOrderInfo> GetValidOrderyBrokerAccount(BrokerAccount account)
        {
            lock (_objLock)
            {
                foreach (KeyValuePair<BrokerAccount, List<RepositionOrderInfo>> kv in _validrePositionOrders)
                {
                    if (kv.Key == account)
                    {
                        return new List<RepositionOrderInfo>(kv.Value);
                    }
                }
            }
            return new List<RepositionOrderInfo>();
        }

        /// <summary>
        /// Searches all accounts and returns the first order with that number as the cached object
        /// itself, not a copy; returns null when no order matches.
        /// </summary>
        public static RepositionOrderInfo GetValidOrder(string repositionOrderNo)
        {
            lock (_objLock)
            {
                foreach (KeyValuePair<BrokerAccount, List<RepositionOrderInfo>> kv in _validrePositionOrders)
                {
                    foreach (RepositionOrderInfo rhInfo in kv.Value)
                    {
                        if (rhInfo.RepositionOrderNo == repositionOrderNo)
                        {
                            return rhInfo;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns -1 only when the input is null; otherwise a failed request passes the server's
        /// error number and message through. No change event is raised here.
        /// </summary>
        public static async Task<ResultInfo<RepositionOrderInfo>> CreateRepositionOrderAsync(BrokerAccount account, RepositionOrderInfo repositionOrderInfo)
        {
            RepositionOrderCreateReq rpOrderReq = BuildCreateRepositionOrderReq(repositionOrderInfo);
            if (rpOrderReq == null)
            {
                return new ResultInfo<RepositionOrderInfo>(-1, "创建移仓单失败", null);
            }
            // With ConfigureAwait(false) the rest may run on a pool thread, so the cache update
            // below relies on the lock rather than on the caller's context.
            var result = await CondiRequest.CreateRepositionAsync(account, rpOrderReq).ConfigureAwait(false);
            if (result.IsError)
            {
                return new ResultInfo<RepositionOrderInfo>(result.ErrorNo, result.ErrorMsg, null);
            }

            RepositionRspInfo rpRes = result.Data!;
            RepositionOrderInfo rpOrder = ConvertRepositionOrder(rpRes, account);

            lock (_objLock)
            {
                // A missing list is not created here, so for an account not yet queried or pushed,
                // the new order stays out of the cache.
                if (_validrePositionOrders.TryGetValue(account, out var orders))
                {
                    var exists = orders?.Find(o => o.RepositionOrderNo == rpOrder.RepositionOrderNo);
                    if (exists == null)
                    {
                        orders?.Add(rpOrder);
                    }
                }
            }
            return new ResultInfo<RepositionOrderInfo>(0, "创建成功", rpOrder);
        }

        /// <summary>
        /// Sends the cancel and returns the server's result unchanged; the cache is not touched
        /// here.
        /// </summary>
        public static async Task<ResultInfo> CancelRepositionAsync(BrokerAccount account, string repositionOrderNo)
        {
            CancelRepositionOrderReq cancelReq = new CancelRepositionOrderReq { reposition_order_no = repositionOrderNo };
            return await CondiRequest.CancelRepositionAsync(account, cancelReq).ConfigureAwait(false);
        }

        /// <summary>
        /// endeTime is sent as end_time, and a missing reply list is treated as empty. On success
        /// the account's cached list holds exactly this result, even when the order number or
        /// status narrows the query. The existing list object is cleared and refilled rather than
        /// swapped, and no change event is raised.
        /// </summary>
        public static async Task<ResultInfo<List<RepositionOrderInfo>>> QueryRepositionOrderAsync(BrokerAccount account, string repositionOrderNo, string startTime, string endeTime, int status)
        {
            QueryRepositionOrderReq orderReq = new QueryRepositionOrderReq
            {
                reposition_order_no = repositionOrderNo,
                start_time = startTime,
                end_time = endeTime,
                status = status,
            };

            var resRepOrder = await CondiRequest.QueryRepositionOrderAsync(account, orderReq).ConfigureAwait(false);
            if (resRepOrder.IsError)
            {
                return new ResultInfo<List<RepositionOrderInfo>>(resRepOrder.ErrorNo, resRepOrder.ErrorMsg, null);
            }

            resRepOrder.Data = resRepOrder.Data ?? new List<RepositionRspInfo>();

            List<RepositionOrderInfo> rpOrders = new List<RepositionOrderInfo>();
            foreach (var item in resRepOrder.Data)
            {
                var rhInfo = ConvertRepositionOrder(item, account);
                if (rhInfo != null)
                {
                    rpOrders.Add(rhInfo);
                }
            }

            lock (_objLock)
            {
                if (_validrePositionOrders.TryGetValue(account, out var orders))
                {
                    orders.Clear();
                    orders.AddRange(rpOrders);
                }
                else
                {
                    _validrePositionOrders.Add(account, new List<RepositionOrderInfo>(rpOrders));
                }
            }

            return new ResultInfo<List<RepositionOrderInfo>>(0, "查询成功", rpOrders);
        }

        /// <summary>
        /// Maps a server record to RepositionOrderInfo. When the condition type converts to its
        /// enum default and the type is fixed spread, FixedPriceSpread is filled in. Exchange names
        /// are parsed case-sensitively, and an unknown name leaves the exchange at its default. For
        /// TAIFEX the instrument ID is replaced by Code_F's InstrumentId, the reverse of the
        /// DisplayCode that BuildCreateRepositionOrderReq sends.
        /// </summary>
        private static RepositionOrderInfo ConvertRepositionOrder(RepositionRspInfo item, BrokerAccount account)
        {
            RepositionOrderInfo rhInfo = new RepositionOrderInfo
            {
                RepositionOrderNo = item.reposition_order_no,
                RepositionType = CondiConvert.GetRepositionType(item.reposition_type),
                FixedPriceSpread = item.fixed_price_spread,
                OrderInterval = item.order_interval,
                RepositionConditionType = CondiConvert.GetRepositionConditionType(item.condition_type),
            };

            if (rhInfo.RepositionConditionType == default(RepositionConditionType) && rhInfo.RepositionType == RepositionType.FixedSpread)
            {
                rhInfo.RepositionConditionType = RepositionConditionType.FixedPriceSpread;
            }

            rhInfo.Condition = item.condition;
            rhInfo.SpecifyStartDate = item.specify_start_date;
            rhInfo.SpecifyStarttime = item.specify_start_time;
            rhInfo.OrderSide = CondiConvert.GetOrderSide(item.direction);
            rhInfo.InstrumentIdClose = item.instrument_id_close;

            if (Enum.TryParse(item.exchange_id_close, out Exchange_F exchange))
            {
                rhInfo.ExchangeClose = exchange;
            }

            Code_F codfInfo = new Code_F(item.instrument_id_close);
            if (rhInfo.ExchangeClose == Exchange_F.TAIFEX) { rhInfo.InstrumentIdClose = codfInfo.InstrumentId; }

            rhInfo.BrokerAccount = account;
            rhInfo.InstrumentIdOpen = item.instrument_id_open;
            if (Enum.TryParse(item.exchange_id_open, out exchange))
            {
                rhInfo.ExchangeOpen = exchange;
            }
            Code_F codeInfoOpen = new Code_F(item.instrument_id_open);
            if (rhInfo.ExchangeOpen == Exchange_F.TAIFEX) { rhInfo.InstrumentIdOpen = codeInfoOpen.InstrumentId; }

            // The product class comes from the open leg's code, not the close leg's.
            rhInfo.ProductClass = codeInfoOpen.ProductClass;

            rhInfo.OrderType = CondiConvert.GetOrderType(item.order_price_type, rhInfo.OrderSide, 0);
            rhInfo.OrderSide = CondiConvert.GetOrderSide(item.direction);
            rhInfo.OrderCommandClose = CondiConvert.GetCommandType(item.time_volume_condition_close);
            rhInfo.OrderCommandOpen = CondiConvert.GetCommandType(item.time_volume_condition_open);
            rhInfo.HedgeFlagClose = CondiConvert.GetHedgeFlage(item.comb_hedge_flag_close);
            rhInfo.HedgeFlagOpen = CondiConvert.GetHedgeFlage(item.comb_hedge_flag_open);
            rhInfo.VolumeTotalOriginal = item.volume_total_original;
            rhInfo.VolumeLimit = item.volume_limit;
            rhInfo.OrderChasePoints = item.order_chase_points;
            rhInfo.OrderChaseCountLimit = item.order_chase_count_limit;
            rhInfo.VolumeExecuted = item.volume_executed;
            rhInfo.RepositionStatus = CondiConvert.GetRepositionStatus(item.reposition_status);
            rhInfo.VolumeRepositionOpen = item.volume_reposition_open;
            rhInfo.Message = item.message;

            // DateTime.TryParse uses the current culture, and a time that fails to parse leaves
            // its property at the default value.
            if (DateTime.TryParse(item.insert_time, out DateTime insertTime))
            {
                rhInfo.InsertTime = insertTime;
            }

            if (DateTime.TryParse(item.start_time, out DateTime startTime))
            {
                rhInfo.StartTime = startTime;
            }

            if (DateTime.TryParse(item.end_time, out DateTime endTime))
            {
                rhInfo.EndTime = endTime;
            }

            return rhInfo;
        }

        /// <summary>
        /// Returns null only for a null order. TAIFEX instruments are sent as Code_F's DisplayCode,
        /// and null strings are sent as empty strings.
        /// </summary>
        private static RepositionOrderCreateReq BuildCreateRepositionOrderReq(RepositionOrderInfo order)
        {
            if (order == null)
            {
                return null;
            }

            var instrumentIdClose = order.InstrumentIdClose;
            Code_F codeInfo = new Code_F(order.InstrumentIdClose);
            if (order.ExchangeClose == Exchange_F.TAIFEX) { instrumentIdClose = codeInfo.DisplayCode; }

            var instrumentIdOpen = order.InstrumentIdOpen;
            Code_F codeInfoOpen = new Code_F(order.InstrumentIdOpen);
            if (order.ExchangeOpen == Exchange_F.TAIFEX) { instrumentIdOpen = codeInfoOpen.DisplayCode; }

            // order_price_type is derived from the unconverted InstrumentIdOpen, not from the
            // TAIFEX display code used for instrument_id_open.
            RepositionOrderCreateReq orderReq = new RepositionOrderCreateReq
            {
                reposition_type = (int)order.RepositionType,
                fixed_price_spread = order.FixedPriceSpread,
                order_interval = order.OrderInterval,
                condition_type = (int)order.RepositionConditionType,
                condition = order.Condition ?? "",
                specify_start_date = order.SpecifyStartDate ?? "",
                specify_start_time = order.SpecifyStarttime ?? "",
                instrument_id_close = instrumentIdClose ?? "",
                instrument_id_open = instrumentIdOpen ?? "",
                instrument_type = codeInfoOpen.ProductClass == ProductClass.Options ? 2 : 1, //1-期货，2-期权
                exchange_id_close = order.ExchangeClose.ToString(),
                exchange_id_open = instrumentIdOpen == null ? "" : order.ExchangeOpen.ToString(),
                order_price_type = CondiConvert.ToOrderPriceType(order.OrderType, order.OrderSide, order.InstrumentIdOpen),
                direction = CondiConvert.ToOrderSide(order.OrderSide),
                time_volume_condition_close = CondiConvert.ToCommandType(order.OrderCommandClose),
                time_volume_condition_open = CondiConvert.ToCommandType(order.OrderCommandOpen),
                comb_hedge_flag_close = CondiConvert.ToHedgeFlage(order.HedgeFlagClose),
                comb_hedge_flag_open = CondiConvert.ToHedgeFlage(order.HedgeFlagOpen),
                volume_total_original = order.VolumeTotalOriginal,
                volume_limit = order.VolumeLimit,
                order_chase_points = order.OrderChasePoints,
                order_chase_count_limit = order.OrderChaseCountLimit,
                order_chase_interval = order.OrderChaseInterval,
            };

            // The close offset flag depends on the close exchange. For DCE or INE it is 1 on the
            // first day and 8 otherwise, so a DCE close with IsFirstDay false sends 8; any other
            // exchange always sends 1.
            if (order.ExchangeClose == Exchange_F.DCE || order.ExchangeClose == Exchange_F.INE)
            {
                orderReq.offset_flag_close = order.IsFirstDay ? 1 : 8;
            }
            else
            {
                orderReq.offset_flag_close = 1;
            }

            return orderReq;
        }
    }
}
