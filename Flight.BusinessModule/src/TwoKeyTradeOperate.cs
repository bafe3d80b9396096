/*
 * Turns a request to buy or sell a volume at a price into the limit orders to send. GetTwokeyArgs
 * first closes as much of the opposite position as is free. When auto-cancel is on, it also picks
 * same-side pending close and open orders to cancel and re-place at the new price, and opens
 * whatever volume is left. The public method cancels the picked orders, waits for their cancel
 * callbacks, then builds the re-placed close orders against the position that is left, splitting
 * close-today and close-yesterday quantities for SHFE and INE, and finally merges orders that
 * share an offset and price. Static state, updated by two data-service events, tracks per account
 * the order IDs awaiting cancellation, plus a semaphore released when one of them is reported
 * fully cancelled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Flight.Base;
using Flight.Sdk;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Privotec.Util;
using System.Threading;
using Jalsavan.Sdk;

namespace Flight.BusinessModule;

public static class TwoKeyTradeOperate
{
    /// <summary>
    /// Created with count 0 and maximum 1; OnEffectOrderChanged releases it only while the count is
    /// 0, so it never goes above 1.
    /// </summary>
    private static SemaphoreSlim _semaphoreSlim;
    /// <summary>
    /// Per-account order IDs whose cancel has been requested but not yet reported as AllCancelled.
    /// GetTwoKeySendOrderAgrs adds to it, OnEffectOrderChanged removes IDs, and OnTraderChanged
    /// drops an account's entry.
    /// </summary>
    private static Dictionary<BrokerAccount, List<string>> _cancelOrderDic = new();

    static TwoKeyTradeOperate()
    {
        // With count 0 a waiter blocks until a Release; releasing past the maximum of 1 would
        // throw SemaphoreFullException.
        _semaphoreSlim = new SemaphoreSlim(0, 1);

        // Subscribed in the static constructor, so the handlers are attached the first time any
        // member of this class is used.
        AppService.GetService<ITradeDataCenterService>().OnEffectOrderChanged += OnEffectOrderChanged;
        AppService.GetService<ITradeCallerManagerService>().TraderChanged += OnTraderChanged;
    }


    /// <summary>
    /// Reacts only to orders that have reached AllCancelled and whose ID is still listed for that
    /// account; other status changes and unknown IDs are ignored.
    /// </summary>
    private static void OnEffectOrderChanged(BrokerAccount account, OrderInfo order)
    {
        if (order == null)
            return;
        if (order.Status != OrderStatus.AllCancelled)
            return;
        try
        {
            if (_cancelOrderDic.TryGetValue(account, out var orderList))
            {
                if (orderList.Contains(order.OrderID))
                {
                    orderList.Remove(order.OrderID);
                    // Checking CurrentCount first keeps Release from exceeding the maximum of 1
                    // when several tracked orders finish cancelling in a row.
                    if (_semaphoreSlim.CurrentCount == 0)
                    {
                        LogHelper.Trade.LogInfo("Twokey _semaphoreSlim Release");

                        _semaphoreSlim.Release();
                        LogHelper.Trade.LogInfo("Twokey remove cancel orderid " + order.OrderID);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            LogHelper.Trade.LogError("Twokey OnEffectOrderChanged error " + ex.ToString());
        }
    }

    /// <summary>
    /// Only removals matter: when an account's trader goes away, its pending-cancel list is dropped
    /// so stale IDs are not carried over.
    /// </summary>
    private static void OnTraderChanged(BrokerAccount account, bool isAdd)
    {
        if (isAdd)
            return;

        if (_cancelOrderDic.TryGetValue(account, out var orderList))
        {
            _cancelOrderDic.Remove(account);
        }
    }

    /// <summary>
    /// Side-based entry point: the side becomes a button type, and auto-cancel needs both the
    /// AutoCancelOrder trade setting and the caller's isNeedCancelOrder flag.
    /// </summary>
    public static async Task<List<SendOrderArg>> GetTwoKeySendOrderAgrs(BrokerAccount account, Code_F code, int volume, double price,
           OrderSide side, HedgeFlag hedgeFlag = HedgeFlag.Speculation, bool isNeedCancelOrder = true)
    {
        var tradeButtonType = side == OrderSide.Buy ? TradeButtonType.Buy : TradeButtonType.Sell;
        var isAutoCancelOrder = AppService.ConfigAccessor.GetProperty<TradeSettings, bool>(s => s.Common.AutoCancelOrder)
                && isNeedCancelOrder;
        return await GetTwoKeySendOrderAgrs(account, code, volume, price, tradeButtonType, isAutoCancelOrder, hedgeFlag);
    }

    /// <summary>
    /// Returns the final, merged order list. If anything throws, the exception is recorded and the
    /// orders built up to that point are still merged and returned.
    /// </summary>
    public static async Task<List<SendOrderArg>> GetTwoKeySendOrderAgrs(BrokerAccount account, Code_F code, int volume, double price,
        TradeButtonType tradeButtonType, bool isAutoCancelOrder, HedgeFlag hedgeFlag = HedgeFlag.Speculation)
    {
        List<OrderInfo> orderInfoList = null;
        // For SH all open orders of the symbol are taken whatever their hedge flag; other
        // exchanges also match the requested hedge flag.
        if (code.Exchange == Exchange_F.SH)
        {
            orderInfoList = AppService.TradeDataCenter.GetOpenOrderInfos(account)
                .Where(r => r.Symbol == code.InstrumentId)
                .ToList();
        }
        else
        {
            orderInfoList = AppService.TradeDataCenter.GetOpenOrderInfos(account)
                .Where(r => r.Symbol == code.InstrumentId && r.HedgeFlag == hedgeFlag)
                .ToList();
        }


        OrderSide side = tradeButtonType == TradeButtonType.Buy ? OrderSide.Buy : OrderSide.Sell;
        // Only same-side open orders can be among the ones GetTwokeyArgs selects for cancelling.
        var openOrderList = orderInfoList?.Where(r => r.OrderSide == side).ToList();
        var orderArgs = new List<SendOrderArg>();
        var listNewOrderParams = new List<TwoKeyTradeArgs>();
        var listOrderID = new List<string>();
        try
        {
            // Fills listNewOrderParams with the volume to re-place at the new price and
            // listOrderID with the orders to cancel. Both stay empty when free position alone
            // covers the volume.
            orderArgs = GetTwokeyArgs(account, code, price, volume, tradeButtonType, isAutoCancelOrder, ref listNewOrderParams, ref listOrderID, hedgeFlag);
            if (listOrderID.Any())
            {
                // Keeps only IDs still present among the open same-side orders, so orders that
                // have already left the open list are not cancelled again.
                var orderList = openOrderList?.Where(r => listOrderID.Contains(r.OrderID)).ToList();
                if (orderList != null && orderList.Any())
                {
                    // Every order ID of the cancelled batch is recorded for the account.
                    if (!_cancelOrderDic.TryGetValue(account, out var cancelList))
                    {
                        // The list stored here is the same instance later passed to
                        // WaitCancelOrdersCallBack, and OnEffectOrderChanged removes IDs from it
                        // as cancellations are reported.
                        cancelList = orderList.Select(r => r.OrderID).ToList();
                        _cancelOrderDic.Add(account, cancelList);
                    }
                    else
                    {
                        cancelList.AddRange(orderList.Select(r => r.OrderID));
                    }

                    // Cancels the whole batch in one request; ConfigureAwait(false) means the rest
                    // of the method may continue off the calling context.
                    var result = await AppService.GetService<ICancelOrderManagerService>().CancelAllAsync(orderList).ConfigureAwait(false);

                    // New orders are built only after the cancel request succeeds and its
                    // callbacks have been waited for. If the request fails, nothing is re-placed.
                    if (!result.IsError)
                    {
                        LogHelper.Trade.LogInfo("Twokey begin wait for semaphoreSlim");

                        // Waits on the account's full list, which can also hold IDs from earlier
                        // batches that have not yet been confirmed.
                        await AppService.GetService<ICancelOrderManagerService>().WaitCancelOrdersCallBack(account, cancelList);

                        LogHelper.Trade.LogInfo("Twokey end wait for semaphoreSlim");
                    }
                    else
                    {
                        // With the cancel rejected, no replacement orders are built, so only the
                        // close and open orders already in orderArgs are returned.
                        listNewOrderParams.Clear();
                    }
                }
            }

            if (listNewOrderParams.Any())
            {
                // A buy closes the short position and a sell closes the long one, matching
                // GetTwokeyArgs.
                var posSide = tradeButtonType == TradeButtonType.Buy ? PosSide.Short : PosSide.Long;
                PositionInfo singlePosition = GetSinglePosition(account, code, posSide, hedgeFlag);

                // True for every exchange except SH, so the hedge-flag filter below is applied
                // everywhere but SH.
                var isSpeculationHedgeFlag = code.Exchange == Exchange_F.SH ? false : true;
                // Close quantities already placed in orderArgs by GetTwokeyArgs: buyListCount sums
                // the CloseYesterday orders and sellListCount the CloseToday orders.
                var buyListCount = orderArgs.Where(order => order.Offset == Offset.CloseYesterday && (isSpeculationHedgeFlag ? order.HedgeFlag == hedgeFlag : true)).Sum(order=> order.Quantity);
                var sellListCount = orderArgs.Where(order => order.Offset == Offset.CloseToday && (isSpeculationHedgeFlag ? order.HedgeFlag == hedgeFlag : true)).Sum(order => order.Quantity);
                // Remaining closable lots after frozen and already-planned closes. Example:
                // Position 10, Frozen 0, 2 yesterday and 3 today already planned,
                // TodayEnablePosition 6 gives allPosition 5, leaveCurrentDayCount 3,
                // leaveYesterdayCount 2.
                var allPosition = singlePosition == null ? 0 : singlePosition.Position - singlePosition.Frozen - buyListCount - sellListCount;
                var leaveCurrentDayCount = singlePosition == null ? 0 : singlePosition.TodayEnablePosition - sellListCount;
                var leaveYesterdayCount = singlePosition == null ? 0 : allPosition - leaveCurrentDayCount;
                foreach (var orderParam in listNewOrderParams)
                {
                    //计算平仓单
                    if (orderParam.Offset == Offset.CloseToday || orderParam.Offset == Offset.CloseYesterday)
                    {
                        // TradeHelper turns each replacement close volume into close orders
                        // against the summed position; their offsets decide which branch below
                        // applies.
                        var closeOrderArgs = TradeHelper.CloseOrderArgs(singlePosition, orderParam.Volume, orderParam.Price);
                        if (closeOrderArgs != null && closeOrderArgs.Any())
                        {
                            if (singlePosition.Exchange == Exchange_F.SHFE || singlePosition.Exchange == Exchange_F.INE)//只有上期和能源要替换
                            {
                                foreach (var closeOrderArg in closeOrderArgs)
                                {
                                    //获得未优化的值
                                    var unExchangedLeaveCurrent = leaveCurrentDayCount;
                                    var unExchangedLeaveYesterday = leaveYesterdayCount;
                                    // The matching remaining count is lowered first; the values
                                    // saved just above hold the amounts from before this order was
                                    // taken off.
                                    if (closeOrderArg.Offset == Offset.CloseToday)
                                    {
                                        leaveCurrentDayCount -= closeOrderArg.Quantity;
                                    }
                                    else
                                    {
                                        leaveYesterdayCount -= closeOrderArg.Quantity;
                                    }
                                    // When close-today is preferred and the order is CloseToday,
                                    // it is kept if today's lots still remain after it; otherwise
                                    // it is capped or shifted to yesterday.
                                    if (SettingHelpers.GetIsFirstToday(code) && closeOrderArg.Offset == Offset.CloseToday)
                                    {
                                        //今仓>0
                                        if (leaveCurrentDayCount > 0)
                                        {
                                            orderArgs.Add(closeOrderArg);
                                        }
                                        //今仓<=0,并且剩余昨仓>0
                                        else if (leaveCurrentDayCount <= 0 && unExchangedLeaveCurrent > 0)
                                        {
                                            // Example: 3 today lots left and a CloseToday order of
                                            // 5 gives leaveCurrentDayCount -2, so CloseToday 3 is
                                            // sent plus CloseYesterday 5 - 3 = 2.
                                            var newOrderArg = GetNewSendOrderArg(closeOrderArg, Offset.CloseToday, unExchangedLeaveCurrent);
                                            orderArgs.Add(newOrderArg);
                                            if (leaveCurrentDayCount < 0)
                                            {
                                                var newOrderArg1 = GetNewSendOrderArg(closeOrderArg, Offset.CloseYesterday, closeOrderArg.Quantity - unExchangedLeaveCurrent);
                                                orderArgs.Add(newOrderArg1);
                                            }
                                        }
                                        else
                                        {
                                            //今仓=0,只剩昨仓,转为昨平
                                            var newOrderArg = GetNewSendOrderArg(closeOrderArg, Offset.CloseYesterday, closeOrderArg.Quantity);
                                            orderArgs.Add(newOrderArg);
                                            // Today's lots were already used up before this order,
                                            // so its whole quantity is taken from yesterday's
                                            // count.
                                            leaveYesterdayCount -= closeOrderArg.Quantity;
                                        }
                                    }
                                    else if (!SettingHelpers.GetIsFirstToday(code) && closeOrderArg.Offset == Offset.CloseYesterday)
                                    {
                                        //昨仓>0
                                        if (leaveYesterdayCount > 0)
                                        {
                                            orderArgs.Add(closeOrderArg);
                                        }
                                        //昨仓<=0,并且剩余今仓>0
                                        else if (leaveYesterdayCount <= 0 && unExchangedLeaveYesterday > 0)
                                        {
                                            // Mirror of the close-today case: for example, 1
                                            // yesterday lot left and a CloseYesterday order of 4
                                            // gives CloseYesterday 1 and CloseToday 3.
                                            var newOrderArg = GetNewSendOrderArg(closeOrderArg, Offset.CloseYesterday, unExchangedLeaveYesterday);
                                            orderArgs.Add(newOrderArg);
                                            if (leaveYesterdayCount < 0)
                                            {
                                                var newOrderArg1 = GetNewSendOrderArg(closeOrderArg, Offset.CloseToday, closeOrderArg.Quantity - unExchangedLeaveYesterday);
                                                orderArgs.Add(newOrderArg1);
                                            }
                                        }
                                        else if (leaveCurrentDayCount > 0 && (leaveCurrentDayCount - closeOrderArg.Quantity) >= 0)
                                        {
                                            // Yesterday's lots were used up before this order, so
                                            // it moves to CloseToday only if today's lots cover it
                                            // completely; if neither case holds, no order is added
                                            // for it.
                                            var newOrderArg = GetNewSendOrderArg(closeOrderArg, Offset.CloseToday, closeOrderArg.Quantity);
                                            orderArgs.Add(newOrderArg);
                                            leaveCurrentDayCount -= closeOrderArg.Quantity;
                                        }
                                    }
                                    else
                                    {
                                        // Orders whose offset does not match the preferred one are
                                        // sent as TradeHelper built them.
                                        orderArgs.Add(closeOrderArg);
                                    }
                                }
                            }
                            else
                            {
                                // Outside SHFE and INE no today/yesterday rebalancing is done.
                                orderArgs.AddRange(closeOrderArgs);
                            }
                        }
                    }
                    else if (orderParam.Offset == Offset.Open)
                    {
                        // Re-places a cancelled opening order's volume as a new limit open at the
                        // new price on the requested side.
                        var openArg = new SendOrderArg()
                        {
                            Exchange = code.Exchange,
                            Symbol = code.InstrumentId,
                            Price = orderParam.Price,
                            OrderType = OrderType.LMT,
                            Offset = orderParam.Offset,
                            Quantity = orderParam.Volume,
                            OrderSide = side,
                            HedgeFlag = hedgeFlag,
                        };
                        orderArgs.Add(openArg);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Swallowed here so the caller still receives the orders collected before the failure.
            ex.AddTradeExceptionAndLocal("TwoKeyTradeManager.GetTwoKeySendOrderAgrs", ex.ToString() ?? "");
        }

        // Orders with the same Offset and Price are merged into the first one by adding
        // quantities. For example, Open 2 and Open 3 at 100 become a single Open 5; side and hedge
        // flag are not part of the key.
        var orderArgList = new List<SendOrderArg>();
        foreach (var param in orderArgs)
        {
            // Linear search over the list built so far, so the merge grows quadratically with the
            // number of orders.
            var list = orderArgList.FirstOrDefault(r => r.Offset == param.Offset && r.Price == param.Price);
            if (list != null)
            {
                list.Quantity += param.Quantity;
            }
            else
            {
                orderArgList.Add(param);
            }
        }
        return orderArgList;
    }

    /// <summary>
    /// Returns one record for the symbol and position side, or null if none has the requested hedge
    /// flag.
    /// </summary>
    private static PositionInfo GetSinglePosition(BrokerAccount account, Code_F code, PosSide posSide, HedgeFlag hedgeFlag)
    {
        List<PositionInfo> positionInfos = null;
        if (code.Exchange == Exchange_F.SH)
        {
            positionInfos = AppService.TradeDataCenter.GetPositionInfos(account)
                .Where(r => r.Symbol == code.InstrumentId && r.PosSide == posSide)
                .ToList();
        }
        else
        {
            positionInfos = AppService.TradeDataCenter.GetPositionInfos(account)
                .Where(r => r.Symbol == code.InstrumentId && r.HedgeFlag == hedgeFlag && r.PosSide == posSide)
                .ToList();
        }

        // For SH, records with other hedge flags are included in the sums below, but one with the
        // requested flag must exist or null is returned.
        var singlePosition = positionInfos?.FirstOrDefault(r => r.HedgeFlag == hedgeFlag);
        if (singlePosition != null && positionInfos != null)
        {
            // The quantities are summed across all matched records and written onto the chosen
            // record, which callers then read as the total position.
            singlePosition.Position = positionInfos.Sum(o => o.Position);
            singlePosition.Frozen = positionInfos.Sum(o => o.Frozen);
            singlePosition.TodayEnablePosition = positionInfos.Sum(o => o.TodayEnablePosition);
            singlePosition.TodayPositon = positionInfos.Sum(o => o.TodayPositon);
        }
        return singlePosition;
    }


    /// <summary>
    /// Plans a request in three steps: close free opposite position, optionally take over pending
    /// same-side orders, and open the rest. Results go into the return value and the two ref lists.
    /// </summary>
    private static List<SendOrderArg> GetTwokeyArgs(BrokerAccount account, Code_F code, double price, int volume, TradeButtonType tradeButtonType, bool isAutoCancelOrder, 
        ref List<TwoKeyTradeArgs> listNewOrderParams, ref List<string> listOrderID, HedgeFlag hedgeFlag = HedgeFlag.Speculation)
    {
        List<OrderInfo> orderInfoList = null;
        if (code.Exchange == Exchange_F.SH)
        {
            orderInfoList = AppService.TradeDataCenter.GetOpenOrderInfos(account)
                .Where(r => r.Symbol == code.InstrumentId)
                .ToList();
        }
        else
        {
            orderInfoList = AppService.TradeDataCenter.GetOpenOrderInfos(account)
                .Where(r => r.Symbol == code.InstrumentId && r.HedgeFlag == hedgeFlag)
                .ToList();
        }

        OrderSide side = tradeButtonType == TradeButtonType.Buy ? OrderSide.Buy : OrderSide.Sell;
        PosSide posSide = tradeButtonType == TradeButtonType.Buy ? PosSide.Short : PosSide.Long;

        // Same-side pending orders split by offset: CloseYesterday, CloseToday and Open.
        var buyClosingList = orderInfoList?.Where(r => r.Offset == Offset.CloseYesterday && r.OrderSide == side).ToList();
        var buyClosingCurrentList = orderInfoList?.Where(r => r.Offset == Offset.CloseToday && r.OrderSide == side).ToList();
        var openingList = orderInfoList?.Where(r => r.Offset == Offset.Open && r.OrderSide == side).ToList();

        var singlePosition = GetSinglePosition(account, code, posSide, hedgeFlag);
        var orderArgs = new List<SendOrderArg>();
        var buyClosingTwoKeyList = new List<TwoKeyTradeArgs>();
        //开仓单
        var openingTwoKeyList = new List<TwoKeyTradeArgs>();

        var orderArg = new SendOrderArg()
        {
            Exchange = code.Exchange,
            Symbol = code.InstrumentId,
            Price = price,
            OrderType = OrderType.LMT,
            HedgeFlag = hedgeFlag
        };


        var scopedOpeningList = TransferOrderParams(openingList);
        if (scopedOpeningList.Any())
        {
            // For a buy the highest-priced orders come first, for a sell the lowest, with older
            // orders first when prices are equal. RemoveTwoKeyOpenQuantity consumes them in this
            // order.
            var orderListAfterSort = tradeButtonType == TradeButtonType.Buy ? scopedOpeningList.OrderByDescending(r => r.Price).ThenBy(r => r.OrderTime)
                : scopedOpeningList.OrderBy(r => r.Price).ThenBy(r => r.OrderTime);
            openingTwoKeyList.AddRange(orderListAfterSort);
        }

        var scopedBuyClosingList = TransferOrderParams(buyClosingList);
        if (scopedBuyClosingList.Any())
        {
            var orderListAfterSort = tradeButtonType == TradeButtonType.Buy ? scopedBuyClosingList.OrderByDescending(r => r.Price).ThenBy(r => r.OrderTime)
               : scopedBuyClosingList.OrderBy(r => r.Price).ThenBy(r => r.OrderTime);
            buyClosingTwoKeyList.AddRange(orderListAfterSort);
        }

        var scopedBuyClosingCurrentList = TransferOrderParams(buyClosingCurrentList);
        if (scopedBuyClosingCurrentList.Any())
        {
            var orderListAfterSort = tradeButtonType == TradeButtonType.Buy ? scopedBuyClosingCurrentList.OrderByDescending(r => r.Price).ThenBy(r => r.OrderTime)
               : scopedBuyClosingCurrentList.OrderBy(r => r.Price).ThenBy(r => r.OrderTime);
            // CloseToday orders go after CloseYesterday ones unless close-today is preferred for
            // the code, in which case they are taken first.
            if (!SettingHelpers.GetIsFirstToday(code))
            {
                buyClosingTwoKeyList.AddRange(orderListAfterSort);
            }
            else
            {
                buyClosingTwoKeyList.InsertRange(0, orderListAfterSort);
            }
        }


        //先平仓
        if (singlePosition != null && volume > 0)
        {
            // Example: volume 10 with Position 6 and Frozen 2 gives enable 4, so 4 lots are closed
            // and 6 lots go on to the cancel/open steps.
            var enable = singlePosition.Position - singlePosition.Frozen;
            if (enable > 0)
            {
                var count = volume;
                volume -= enable;
                if (volume <= 0)
                {
                    orderArgs = TradeHelper.CloseOrderArgs(
                        singlePosition,
                        count,
                        price);
                    // The free position covers the whole volume, so nothing is cancelled or opened
                    // and both ref lists stay empty.
                    return orderArgs;
                }
                else
                {
                    orderArgs = TradeHelper.CloseOrderArgs(
                        singlePosition,
                        enable,
                        price);
                }

            }

        }

        //是否自动撤单
        if (isAutoCancelOrder)
        {
            //撤平仓单
            if (RemoveTwoKeyOpenQuantity(buyClosingTwoKeyList, price, ref volume, ref listNewOrderParams, ref listOrderID))
                return orderArgs;

            //撤开仓单
            if (RemoveTwoKeyOpenQuantity(openingTwoKeyList, price, ref volume, ref listNewOrderParams, ref listOrderID))
                return orderArgs;
        }
        // Volume left after closing and after taking over pending orders becomes one limit open; a
        // zero or negative remainder adds nothing.
        if (volume > 0)
        {
            orderArg.Offset = Offset.Open;
            orderArg.Quantity = volume;
            orderArg.OrderSide = side;
            orderArg.HedgeFlag = hedgeFlag;
            orderArgs.Add(orderArg);
        }
        return orderArgs;
    }

    /// <summary>
    /// Walks the sorted orders and records each one for cancelling until the volume is covered.
    /// Example: volume 6 with pending orders of 3 and 5 gives params 3 and 3, cancels both, and
    /// returns true.
    /// </summary>
    private static bool RemoveTwoKeyOpenQuantity(List<TwoKeyTradeArgs> twoKeyArgList, double price, ref int volume, ref List<TwoKeyTradeArgs> listNewOrderParams, ref List<string> listOrderID)
    {
        foreach (var twoKeyTradeArg in twoKeyArgList)
        {
            if (volume <= 0)
            {
                break;
            }

            // The ID is recorded before the size check, so an order only partly used still has its
            // full volume cancelled, while only the needed part is re-placed.
            listOrderID.Add(twoKeyTradeArg.OrderID);

            var orderVolume = twoKeyTradeArg.Volume;
            // Returns true only when an order is larger than what remains; an exact fit leaves
            // volume at 0 and stops at the next iteration returning false.
            if (orderVolume > volume)
            {
                var orderParams = new TwoKeyTradeArgs()
                {
                    Price = price,
                    Volume = volume,
                    Offset = twoKeyTradeArg.Offset,
                    HedgeFlag = twoKeyTradeArg.HedgeFlag
                };
                listNewOrderParams.Add(orderParams);
                return true;
            }
            else
            {
                var orderParams = new TwoKeyTradeArgs()
                {
                    Price = price,
                    Volume = orderVolume,
                    Offset = twoKeyTradeArg.Offset,
                    HedgeFlag = twoKeyTradeArg.HedgeFlag
                };
                listNewOrderParams.Add(orderParams);
                // The whole order is re-placed at the new price and its volume is taken off what
                // is still needed.
                volume = volume - orderVolume;
            }
        }
        return false;
    }

    /// <summary>
    /// Copies ID, price, quantity, offset, time and hedge flag from each order; a null or empty
    /// input gives an empty list.
    /// </summary>
    private static List<TwoKeyTradeArgs> TransferOrderParams(List<OrderInfo> orderInfos)
    {
        List<TwoKeyTradeArgs> twoKeyTradeArgs = new List<TwoKeyTradeArgs>();
        if (orderInfos == null || !orderInfos.Any())
            return twoKeyTradeArgs;

        foreach (var info in orderInfos)
        {
            var orderID = info.OrderID;
            var price = info.Price;
            var quantity = info.Quantity;
            var offset = info.Offset;
            var orderTime = info.OrderTime;
            var hedgeFlag = info.HedgeFlag;
            var oneArg = new TwoKeyTradeArgs
            {
                OrderID = orderID,
                Price = price,
                Volume = quantity,
                Offset = offset,
                OrderTime = orderTime,
                HedgeFlag = hedgeFlag
            };
            twoKeyTradeArgs.Add(oneArg);
        }
        return twoKeyTradeArgs;
    }
    /// <summary>
    /// Builds a new order with the same instrument, price, type, side and hedge flag as arg, but
    /// with the given offset and quantity; arg itself is left unchanged.
    /// </summary>
    private static SendOrderArg GetNewSendOrderArg(SendOrderArg arg, Offset offset, int quantity)
    {
        return new SendOrderArg()
        {
            Exchange = arg.Exchange,
            Symbol = arg.Symbol,
            Price = arg.Price,
            OrderType = arg.OrderType,
            Offset = offset,
            Quantity = quantity,
            OrderSide = arg.OrderSide,
            HedgeFlag = arg.HedgeFlag
        };
    }
}
