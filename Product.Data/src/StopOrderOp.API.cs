/*
 * Wraps the condition order service for stop-loss/take-profit orders and keeps a per-account cache
 * of the ones still active. Create, Modify, Cancel, Remove, Start and Pause forward to that
 * service. Get queries it and converts the replies; for valid-status queries it also refreshes the
 * cache for the queried product class. Pushes from the service's ConditionOrderChanged and
 * TriggerPriceChanged events patch the same cache before they are re-raised to this class's
 * listeners. RemoveAutoWhenPositionChanged reads the cache to cancel orders whose position is
 * gone. One lock guards every cache access.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Flight.Base;
using Flight.TradeCenter;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Privotec.Util;
using Jalsavan.Sdk;

namespace Product.Data
{
    public class StopOrderOp : IStopOrderOpService
    {
        public event Action<BrokerAccount, StopOrderInfo> StopOrderChanged;

        public event Action<BrokerAccount, string, double> TriggerPriceChanged;

        #region ST

        private readonly object _objLock = new object();

        /// <summary>
        /// Per account, the stop orders last known as Running or Paused from pushes, plus what
        /// valid-status queries returned; the lists are changed in place under _objLock.
        /// </summary>
        private Dictionary<BrokerAccount, List<StopOrderInfo>> _validStopOrders = new Dictionary<BrokerAccount, List<StopOrderInfo>>();

        #endregion
        /// <summary>
        /// Subscribes to the shared condition service at construction, so the cache follows pushes
        /// as soon as an instance exists.
        /// </summary>
        public StopOrderOp()
        {
            AppService.GetService<IConditionRequestService>().ConditionOrderChanged -= CondiRequest_ConditionOrderChanged;
            AppService.GetService<IConditionRequestService>().ConditionOrderChanged += CondiRequest_ConditionOrderChanged;

            AppService.GetService<IConditionRequestService>().TriggerPriceChanged -= CondiRequest_TriggerPriceChanged;
            AppService.GetService<IConditionRequestService>().TriggerPriceChanged += CondiRequest_TriggerPriceChanged;

        }

        void CondiRequest_TriggerPriceChanged(BrokerAccount account, string orderNo, double triggerPrice)
        {
            // Blank order numbers and non-positive prices are dropped without touching the cache
            // or raising TriggerPriceChanged.
            if (string.IsNullOrWhiteSpace(orderNo) || triggerPrice <= 0)
                return;

            UpdateValidStopOrderPrice(account, orderNo, triggerPrice);

            TriggerPriceChanged?.Invoke(account, orderNo, triggerPrice);
        }

        void CondiRequest_ConditionOrderChanged(BrokerAccount account, CondiRespOrder respOrder)
        {
            // Only replies whose condition type CondiConvert classes as a stop order are handled;
            // a reply whose conversion returns null is ignored too.
            if (respOrder == null || !CondiConvert.BelongToStopOrder(respOrder.condition_type))
                return;

            StopOrderInfo info = CondiConvert.ConvertStopOrder(respOrder, account);
            if (info == null)
                return;

            // Cache first, then event, so listeners that read GetValidOrder inside their handler
            // see the new state.
            UpdateValidStopOrders(account, info);

            StopOrderChanged?.Invoke(account, info);

            LogMessage(account, info);
        }

        private void LogMessage(BrokerAccount account, StopOrderInfo stopOrder)
        {
            if (stopOrder.StopOrderStatus != ConditionStatus.Triggered)
                return;

            string msg = $"{account.AccountID} 止盈止损已触发，{stopOrder.Symbol} {stopOrder.OrderSide.GetEnumDescription()} {stopOrder.Offset.GetEnumDescription()} {stopOrder.Volume}手";

            // When OrderNo differs from its type's default value, the failure text from ErrorMsg
            // is appended to the console line.
            if (stopOrder.OrderNo != default)
                msg += " 委托失败：" + stopOrder.ErrorMsg;

            AppService.ConsoleEvent.InvokePrintLogMessage(msg, account);
        }


        #region 条件单 止盈止损

        public async Task<ResultInfo> Create(BrokerAccount account, StopOrderInfo stopOrder, ParentOrder parentOrder = null)
        {
            // Offset is derived from the account and symbol and written back onto the caller's
            // object before the request is built.
            stopOrder.Offset = CondiConvert.GetStopOrderOffset(account, stopOrder.Symbol);
            var req = CondiConvert.BuildStopOrderCreateReq(stopOrder);
            return await AppService.GetService<IConditionRequestService>().CreateAsync(account, req, parentOrder).ConfigureAwait(false);
        }

        public async Task<ResultInfo> CreateMultiple(BrokerAccount account, CondiOrderInfo condiOrder, List<StopOrderInfo> listStopOrder, ParentOrder parentOrder = null)
        {
            // The condition order request goes first in the nested list, followed by one request
            // per stop order in list order; with no stop orders the request is sent as a plain
            // create.
            var condiReq = CondiConvert.BuildCondiCreateReq(condiOrder, 4);

            if (listStopOrder == null || !listStopOrder.Any())
                return await AppService.GetService<IConditionRequestService>().CreateAsync(account, condiReq, parentOrder);

            List<CondiCreateReq> listNestReq = new List<CondiCreateReq>();

            listNestReq.Add(condiReq);

            foreach (var stopOrder in listStopOrder)
            {
                stopOrder.Offset = CondiConvert.GetStopOrderOffset(account, stopOrder.Symbol);
                var nestReq = CondiConvert.BuildStopOrderCreateReq(stopOrder);
                listNestReq.Add(nestReq);
            }

            return await AppService.GetService<IConditionRequestService>().CreateNestAsync(account, listNestReq, parentOrder).ConfigureAwait(false);
        }

        public async Task<ResultInfo> Modify(BrokerAccount account, StopOrderInfo stopOrder, ParentOrder parentOrder = null)
        {
            stopOrder.Offset = CondiConvert.GetStopOrderOffset(account, stopOrder.Symbol);
            // Fields are mapped one by one from StopOrderInfo; StopID is the number of the
            // condition order being modified.
            var req = new CondiModifyReq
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
                condition = CondiConvert.GetStopOrderCondition(stopOrder),
                instrument_id = stopOrder.Symbol
            };

            return await AppService.GetService<IConditionRequestService>().ModifyAsync(account, req, parentOrder).ConfigureAwait(false);
        }

        public async Task<ResultInfo> Cancel(BrokerAccount account, string stopID, ParentOrder parentOrder = null)
        {
            return await AppService.GetService<IConditionRequestService>().CancelAsync(account, stopID, parentOrder).ConfigureAwait(false);
        }

        public async Task<ResultInfo> Remove(BrokerAccount account, string stopID, ParentOrder parentOrder = null)
        {
            return await AppService.GetService<IConditionRequestService>().DeleteAsync(account, stopID, parentOrder).ConfigureAwait(false);
        }

        public async Task<ResultInfo> Start(BrokerAccount account, string stopID, ParentOrder parentOrder = null)
        {
            return await AppService.GetService<IConditionRequestService>().StartAsync(account, stopID, parentOrder).ConfigureAwait(false);
        }

        public async Task<ResultInfo> Pause(BrokerAccount account, string stopID, ParentOrder parentOrder = null)
        {
            return await AppService.GetService<IConditionRequestService>().PauseAsync(account, stopID, parentOrder).ConfigureAwait(false);
        }

        public async Task<ResultInfo<List<StopOrderInfo>>> Get(BrokerAccount account, ConditionStatus status, int days, string stopID = "", ProductClass productClass = ProductClass.Futures)
        {
            var req = new CondiQueryReq
            {
                condition_type = 26,
                condition_status = (int)status,
                order_no = stopID,
            };
            // The product class picks instrument_type: Stock 2, Index 3, anything else (Futures by
            // default) 1.
            if (productClass == ProductClass.Stock)
                req.instrument_type = 2;
            else if (productClass == ProductClass.Index)
                req.instrument_type = 3;
            else
                req.instrument_type = 1;


            // With days > 0 the window runs from days back to one day ahead of server time; e.g.
            // days = 3 at 10:00 on day N gives begin at day N-3 10:00 and end at day N+1 10:00.
            // Zero or negative days sends no time bounds.
            if (days > 0)
            {
                req.begin_time = DateTimeService.ServerTime.AddDays(-days).ToString("yyyy-MM-dd HH:mm:ss");
                req.end_time = DateTimeService.ServerTime.AddDays(1).ToString("yyyy-MM-dd HH:mm:ss");
            }

            var info = await AppService.GetService<IConditionRequestService>().QueryAsync(account, req).ConfigureAwait(false);
            if (info.IsError)
                return new ResultInfo<List<StopOrderInfo>>(info.ErrorNo, info.ErrorMsg);

            // A null payload counts as an empty result and replies that fail conversion are
            // skipped, so a successful result always carries a list.
            info.Data = info.Data ?? new List<CondiRespOrder>();

            List<StopOrderInfo> listResult = new List<StopOrderInfo>();

            foreach (var obj in info.Data)
            {
                StopOrderInfo stopOrdercInfo = CondiConvert.ConvertStopOrder(obj, account);
                if (stopOrdercInfo != null)
                    listResult.Add(stopOrdercInfo);
            }
            // Only valid-status queries touch the cache; queries for other statuses leave it as it
            // is.
            if (status == ConditionStatus.Valid)
            {
                UpdateValidOrders(account, listResult, productClass);
            }

            return new ResultInfo<List<StopOrderInfo>>(0, "查询成功", listResult);
        }

        private void UpdateValidOrders(BrokerAccount account, List<StopOrderInfo> list, ProductClass productClass)
        {
            lock (_objLock)
            {
                if (_validStopOrders.TryGetValue(account, out List<StopOrderInfo> verifyList))
                {
                    // Replaces just the queried class: with cached futures F1 and stock S1, a
                    // stock query returning S2 leaves F1 and S2.
                    verifyList.RemoveAll(r => r.ProductClass == productClass);
                    verifyList.AddRange(list.FindAll(r => r.ProductClass == productClass));
                }
                else
                {
                    // The first query stores a copy of the given list, including items of other
                    // product classes; later queries replace only the entries of the queried
                    // class.
                    _validStopOrders.Add(account, new List<StopOrderInfo>(list));
                }
            }
        }

        public StopOrderInfo GetValidOrder(string stopID)
        {
            lock (_objLock)
            {
                // Linear search over every account; the first order with a matching StopID is
                // returned, and it is the cached object itself.
                foreach (var keyValue in _validStopOrders)
                {
                    foreach (var order in keyValue.Value)
                    {
                        if (order.StopID == stopID)
                            return order;
                    }
                }
            }

            return null;
        }

        public List<StopOrderInfo> GetValidOrder(BrokerAccount account)
        {
            // Returns a new list so callers can iterate without holding the lock; the order
            // objects in it are the cached ones.
            var copyedOrders = new List<StopOrderInfo>();

            lock (_objLock)
            {
                if (_validStopOrders.TryGetValue(account, out var list))
                {
                    list.ForEach(x =>
                    {
                        copyedOrders.Add(x);
                    });
                }
            }

            return copyedOrders;
        }

        private void UpdateValidStopOrderPrice(BrokerAccount account, string stopID, double price)
        {
            lock (_objLock)
            {
                if (!_validStopOrders.TryGetValue(account, out List<StopOrderInfo> list))
                    return;

                var index = list.FindIndex(x => x.StopID == stopID);
                if (index >= 0)
                {
                    // Only orders already in the cache are updated, and the price is rounded to
                    // three decimals, e.g. 12.34567 becomes 12.346.
                    list[index].TriggerPx = Math.Round(price, 3);
                }
            }
        }

        private void UpdateValidStopOrders(BrokerAccount account, StopOrderInfo stopOrder)
        {
            lock (_objLock)
            {
                if (!_validStopOrders.TryGetValue(account, out List<StopOrderInfo> list))
                {
                    list = new List<StopOrderInfo>();
                    _validStopOrders.Add(account, list);
                }

                var index = list.FindIndex(x => x.StopID == stopOrder.StopID);
                // Running and Paused orders are inserted or replaced by StopID; any other status
                // removes the order from the cache.
                if (stopOrder.StopOrderStatus == ConditionStatus.Running
                    || stopOrder.StopOrderStatus == ConditionStatus.Paused)
                {
                    if (index >= 0)
                    {
                        list[index] = stopOrder;
                    }
                    else
                    {
                        list.Add(stopOrder);
                    }
                }
                else
                {
                    if (index >= 0)
                    {
                        list.RemoveAt(index);
                    }
                }
            }
        }

        /// <summary>
        /// 条件单相关-持仓改变后使用
        /// </summary>
        /// <param name="account"></param>
        /// <param name="positions"></param>
        public void RemoveAutoWhenPositionChanged(BrokerAccount account, List<PositionInfo> positions)
        {
            if (positions == null)
                return;

            List<StopOrderInfo> needCancel = new List<StopOrderInfo>();

            // Works on the copy from GetValidOrder, so cancelling does not disturb this iteration.
            List<StopOrderInfo> listActiveOrders = GetValidOrder(account).FindAll(x => x.StopOrderStatus == ConditionStatus.Running || x.StopOrderStatus == ConditionStatus.Paused);
            if (listActiveOrders == null || listActiveOrders.Count == 0)
                return;

            foreach (var item in listActiveOrders)
            {
                // A sell stop order is taken to guard a long position and any other side a short
                // one; the order is cancelled when no position with its symbol and that side
                // remains.
                PosSide posSide = item.OrderSide == OrderSide.Sell ? PosSide.Long : PosSide.Short;
                if (positions.FindIndex(x => x.Symbol == item.Symbol && x.PosSide == posSide) < 0)
                {
                    needCancel.Add(item);
                }
            }

            needCancel.ForEach(x =>
            {
                LogHelper.Trade.LogInfo($"{account} position clear,auto cancel stoporder {x.StopID} {x.Symbol} {x.OrderSide}");
                // Cancel's task is not awaited, so this method returns before the requests finish
                // and their results are not inspected.
                Cancel(account, x.StopID);
            });
        }

        #endregion
    }
}
