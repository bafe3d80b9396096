/*
 * Collects open orders on the displayed contracts and pushes them through ApiController as one
 * SetOrder message. Both change handlers read open orders of the futures and stock-option main
 * broker accounts from the trade data center, keep those whose symbol is among the shown codes,
 * and store them in restingOrdersSended. SendRestingOrderMessage then merges non-option orders
 * with equal symbol, offset, side and price into restingMerOrdersSended, summing quantities, and
 * formats one entry per merged order.
 */
using Flight.API;
using Flight.Base;
using Flight.Sdk;
using Privotec.CompositeControl;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using System.Collections.Generic;
using System.Linq;
using System;
using Jalsavan.Sdk;

namespace Flight.Product
{
    public class PrivotecClientOrderSender
    {
        /// <summary>
        /// Latest filtered open orders; each handler replaces the whole list, and
        /// SendRestingOrderMessage reads it.
        /// </summary>
        private List<OrderInfo> restingOrdersSended = new List<OrderInfo>();              // 当前客户端发送的挂单

        /// <summary>
        /// Rebuilt from restingOrdersSended on every send; entries are DeepCopy results, and merged
        /// quantities are added to these entries.
        /// </summary>
        private List<OrderInfo> restingMerOrdersSended = new List<OrderInfo>();              // 当前客户端发送的合并挂单

        /// <summary>
        /// When false, AllRestingOrderChanged skips the toolbar notification;
        /// SingleRestingOrderChanged notifies regardless.
        /// </summary>
        public bool UpdateTradeToolBar { get; set; } = true;

        private readonly object orderSendLock = new object();

        /// <summary>
        /// Main trend codes of each side that currently has a main broker account; empty when
        /// neither has one, and then both handlers return without sending a SetOrder message.
        /// </summary>
        private List<Code_F> GetShowCodeList()
        {
            var list = new List<Code_F>();
            if (AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount() != null)
            {
                list.AddRange(UserManager.Current.MainTrendCodeList);
            }
            if (AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount() != null)
            {
                list.AddRange(StockOptionUserManager.Current.MainTrendCodeList);
            }
            return list;
        }

        internal void AllRestingOrderChanged()
        {
            if (UpdateTradeToolBar)
                AppService.ConsoleEvent.InvokeOpenOrderUpdatedToTradetoolbar();

            var codelist = GetShowCodeList();
            if (codelist.Count == 0)
                return;
            var restingorders = new List<OrderInfo>();
            restingorders.AddRange(AppService.GetService<ITradeDataCenterService>().GetOpenOrderInfos(
                AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount()));
            restingorders.AddRange(AppService.GetService<ITradeDataCenterService>().GetOpenOrderInfos(
                AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount()));

            if (restingorders != null)
            {
                var instrumentIdList = codelist.
                    Select(dr => dr.InstrumentId).ToList();

                this.restingOrdersSended = restingorders.
                    Where(x => instrumentIdList.Contains(x.Symbol)).ToList();
            }
            SendRestingOrderMessage();
        }

        internal void SingleRestingOrderChanged(OrderInfo order)
        {
            AppService.GetService<IConsoleEventService>().InvokeOpenOrderUpdatedToTradetoolbar();

            var codelist = GetShowCodeList();
            if (codelist.Count == 0)
                return;
            var instrumentIdList = codelist.
                Select(dr => dr.InstrumentId).ToList();

            // A change on a symbol outside the shown codes sends nothing.
            if (!instrumentIdList.Contains(order.Symbol))
                return;

            var restingOrders = new List<OrderInfo>();
            restingOrders.AddRange(AppService.GetService<ITradeDataCenterService>().GetOpenOrderInfos(
                AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount()));
            restingOrders.AddRange(AppService.GetService<ITradeDataCenterService>().GetOpenOrderInfos(
                AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount()));

            if (restingOrders != null)
            {
                // Both main broker accounts are reloaded, so this replaces the whole sent list with
                // their open orders.
                this.restingOrdersSended = restingOrders.Where(x => instrumentIdList.Contains(x.Symbol)).ToList();
            }
            SendRestingOrderMessage();

        }
        private void SendRestingOrderMessage()
        {
            // Nothing is built or sent while ApiController's ProductType is None.
            if (ApiController.Instance.ProductType == ProductType.None)
                return;

            string restinguOrderStr = string.Empty;

            // The lock stops two concurrent sends from clearing and filling restingMerOrdersSended
            // at the same time.
            lock (orderSendLock)
            {
                restingMerOrdersSended.Clear();

                foreach (var restingOrder in restingOrdersSended)
                {
                    // Orders on symbols run by a grid strategy are dropped unless
                    // GridStrategyShowOrderLine is on.
                    if (AppService.GetService<IGridStrategyManageService>().IsRunningByStrategy(restingOrder.Symbol))
                    {
                        if (!AppService.ConfigAccessor.GetProperty<TradeSettings, bool>(s => s.Common.GridStrategyShowOrderLine))//不显示网格策略挂单
                            continue;
                    }

                    // Options orders never enter the merged list, so they are never sent. Example:
                    // buy-open orders on one symbol at 3500 for 2 and 3 lots become one entry of 5
                    // lots, while a third at 3501 stays separate.
                    if (restingOrder.ProductClass != ProductClass.Options)
                    {
                        OrderInfo existOrderInfo = restingMerOrdersSended.Find(item => { return item.Symbol.Equals(restingOrder.Symbol) && item.Offset == restingOrder.Offset && item.OrderSide == restingOrder.OrderSide && item.Price == restingOrder.Price; });
                        if (existOrderInfo == null)
                        {
                            OrderInfo newOrderItem = FlightHelpers.DeepCopy<OrderInfo>(restingOrder);
                            restingMerOrdersSended.Add(newOrderItem);
                        }
                        else
                        {
                            existOrderInfo.Quantity = existOrderInfo.Quantity + restingOrder.Quantity;
                        }
                    }
                }
                foreach (var restingOrder in restingMerOrdersSended)
                {  // 合约代码|手数|开平|买卖|价格|模拟实盘标识
                    var code = new Code_F(restingOrder.Symbol);
                    // Offset Open maps to K and any other offset to P; Buy maps to B and any other
                    // side to S; entries are joined with commas.
                    string orderSingle = string.Format("{0}|{1}|{2}|{3}|{4}|{5}",
                      QuerySupport.GetJALSAVANCode(code), restingOrder.Quantity,
                      (restingOrder.Offset == Offset.Open) ? "K" : "P",
                      (restingOrder.OrderSide == OrderSide.Buy) ? "B" : "S",
                      restingOrder.Price, CompanyCollection.IsMoNi(restingOrder.BrokerAccount));
                    restinguOrderStr += orderSingle + ",";
                }
            }

            // Drops the trailing comma; when no order qualifies, an empty string is still sent.
            if (!string.IsNullOrWhiteSpace(restinguOrderStr))
            {
                restinguOrderStr = restinguOrderStr.Substring(0, restinguOrderStr.Length - 1);
            }
            ApiController.Instance.SendAsync(MsgType.SetOrder, restinguOrderStr);
        }
    }
}
