/*
 * Closes futures positions by sending opposite-side limit orders through the trade caller service,
 * and reports each outcome as a ResultInfo with code 0 for success and -1 for failure.
 * CloseBySymbolAsync cancels an account's working orders for one symbol and hedge flag, waits, and
 * then passes the matching positions to ClearPosition. ClearPosition prices each position and, for
 * SHFE and INE contracts, sends separate close and close-today orders. ClosePositionAsync closes a
 * fraction of one position, either directly or through a smart-trade algorithm.
 * CloseSHFEPositionAsync closes only the yesterday part of an SHFE or INE position.
 */
using Flight.Base;
using Flight.Quote;
using Flight.Sdk;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Jalsavan.Sdk;

namespace Flight.BusinessModule
{
    public class PositionOperation
    {
        /// <summary>  
        /// 账户清仓  
        /// </summary>  
        public static async Task<ResultInfo> CloseBySymbolAsync(string symbol, BrokerAccount account, HedgeFlag hedgeFlag = HedgeFlag.Speculation)
        {
            // Any exception from the lookups, the cancellation or the order sending becomes a -1
            // result carrying the exception message, so the caller never sees the exception
            // itself.
            try
            {
                if (string.IsNullOrEmpty(symbol))
                {
                    return new ResultInfo(-1, "合约号为空");
                }

                // Filtering on both symbol and hedge flag leaves orders for the same contract
                // under another hedge flag working.
                List<OrderInfo> openOrderList = AppService.TradeDataCenter.GetOpenOrderInfos(account).Where(r => r.Symbol == symbol && r.HedgeFlag == hedgeFlag).ToList();
                if (openOrderList.Count > 0)
                {
                    //撤销掉之前所有委托  
                    await OrderOperation.CancelAll(openOrderList);
                    // Positions are read only after this pause, so the quantity computed as
                    // Position minus Frozen comes from a snapshot taken after the cancellations
                    // were sent.
                    await Task.Delay(1000);
                }

                //  然后开始平仓  
                List<PositionInfo> positionList = AppService.TradeDataCenter.GetPositionInfos(account).Where(r => r.Symbol == symbol && r.HedgeFlag == hedgeFlag).ToList();
                // The order type comes from the account-clear setting and depends on the product
                // class of the symbol.
                OrderType orderType = SettingHelpers.GetPriceOrderType(ConfigureKeys.AccountClearOrderType, new Code_F(symbol).ProductClass);
                return await ClearPosition(positionList, orderType);
            }
            catch (Exception e)
            {
                return new ResultInfo(-1, e.Message);
            }

        }

        /// <summary>
        /// A null list gives an error, and an empty list returns OK without sending anything. The
        /// first failure stops the loop, and orders already sent for earlier positions stay in
        /// place.
        /// </summary>
        private static async Task<ResultInfo> ClearPosition(List<PositionInfo> positionList, OrderType orderType)
        {
            if (positionList == null)
                return new ResultInfo(-1, "无法获取到持仓列表");

            foreach (var pos in positionList)
            {
                // The closing side is the opposite of the held side, so a long (Buy) position is
                // closed with a Sell.
                OrderSide closeOrderSide = pos.PosSide == PosSide.Buy ? OrderSide.Sell : OrderSide.Buy;
                double price;
                // OVER prices come from TradeHelper based on the position side, while every other
                // type asks QuoteManager for a quote on the closing side.
                if (orderType == OrderType.OVER)
                {
                    if (pos == null)
                        return new ResultInfo(-1, "无法获取到合约超价");

                    ResultInfo overPriceResult = TradeHelper.TryGetOverPrice(new Code_F(pos.Symbol), pos.PosSide, out price);
                    if (overPriceResult.IsError)
                        return overPriceResult;
                }
                else if (!QuoteManager.Instance.GetOrderQuote(pos.Symbol, orderType, closeOrderSide, out price))
                    return new ResultInfo(-1, pos.Symbol + orderType.GetEnumDescription() + "行情获取失败");

                int enablePosition = pos.Position - pos.Frozen;
                // For example, an SHFE position of 10 with 2 frozen and 3 closable today gives 8
                // closable, so 5 go out as Close and 3 later as CloseToday. On other exchanges all
                // 8 go out as Close.
                int closeQty = pos.Exchange == Exchange_F.SHFE || pos.Exchange == Exchange_F.INE ? enablePosition - pos.TodayEnablePosition : enablePosition;

                // The order is always sent as LMT, and orderType only decides how the price was
                // obtained.
                SendOrderArg closeArg = new SendOrderArg
                {
                    Symbol = pos.Symbol,
                    Exchange = pos.Exchange,
                    Offset = Offset.Close,
                    OrderSide = closeOrderSide,
                    OrderType = OrderType.LMT,
                    Price = price,
                    Quantity = closeQty,
                    BrokerAccount = pos.BrokerAccount
                };

                // closeQty is zero or negative when today's quantity covers all the closable lots,
                // and in that case no plain Close order is sent.
                if (closeQty > 0)
                {
                    ResultInfo<string> smallClearResult = await AppService.GetService<Privotec.Interface.ITradeCallerService>().SendOrder(closeArg);
                    if (smallClearResult.IsError)
                    {
                        return new ResultInfo(-1, "平仓失败：" + smallClearResult.ErrorMsg);
                    }
                }

                //如果是上海交易所，还需要发送平今的单子  
                if (pos.Exchange == Exchange_F.SHFE || pos.Exchange == Exchange_F.INE)
                {
                    if (pos.TodayEnablePosition > 0)
                    {
                        // The same argument object is reused with only the offset and quantity
                        // changed, so price, side and account match the first order.
                        closeArg.Offset = Offset.CloseToday;
                        closeArg.Quantity = pos.TodayEnablePosition;
                        //发送平今的委托  
                        ResultInfo<string> smallClearResult = await AppService.GetService<Privotec.Interface.ITradeCallerService>().SendOrder(closeArg);
                        if (smallClearResult.IsError)
                        {
                            return new ResultInfo(-1, "平今仓失败：" + smallClearResult.ErrorMsg);
                        }
                    }
                }
            }
            return new ResultInfo(0, "OK");
        }

        /// <summary>  
        /// 平仓  
        /// </summary>  
        public static async Task<ResultInfo> ClosePositionAsync(PositionInfo position, double percent, OrderType orderType, double price = double.NaN,
            SmartTradeType smartTradeType = SmartTradeType.TimeSlicing, BaseSmartTradeConfig baseSmartTradeConfig = null)
        {
            try
            {
                OrderSide closeOrderSide = position.PosSide == PosSide.Buy ? OrderSide.Sell : OrderSide.Buy;

                // A price given by the caller skips the quote lookup, and the NaN default means
                // the price is looked up here.
                if (double.IsNaN(price))
                {
                    if (orderType == OrderType.OVER)
                    {
                        Code_F code = new Code_F(position.Symbol);
                        price = TradeHelper.GetOverPrice(code, position.PosSide);
                    }
                    else if (!QuoteManager.Instance.GetOrderQuote(position.Symbol, orderType, closeOrderSide, out price))
                    {
                        return new ResultInfo(-1, position.Symbol + orderType.GetEnumDescription() + "行情获取失败");
                    }
                }

                // The cast truncates the result, so 7 held with 1 frozen at 0.5 gives 3, while 0.1
                // gives 0.6, truncated to 0, and returns the error below.
                int canCloseOutQty = (int)((position.Position - position.Frozen) * percent);
                if (canCloseOutQty <= 0)
                    return new ResultInfo(-1, "平仓可用数量必须大于0!");

                if (baseSmartTradeConfig != null)
                {
                    // The caller's config object is overwritten with the computed volume and price
                    // before the smart trade is created from it.
                    baseSmartTradeConfig.TotalVolume = canCloseOutQty;
                    baseSmartTradeConfig.Price = price;

                    ISmartTrade trade = SmartTradeManager.GetInstance().CreateSmartTrade(smartTradeType, baseSmartTradeConfig, out string errMsg);
                    if (trade != null)
                    {
                        trade?.Start();
                        return new ResultInfo(0, "OK");
                    }
                    else if (!SmartTradeManager.GetInstance().ShowConfigErrorWindow(smartTradeType, errMsg))
                    {
                        return new ResultInfo(-1, errMsg);
                    }
                }

                // TradeHelper splits the quantity into one or more orders, and the broker account
                // is set on each one here before sending.
                List<SendOrderArg> closeOrderArgs = TradeHelper.CloseOrderArgs(position, canCloseOutQty, price);
                foreach (SendOrderArg arg in closeOrderArgs)
                {
                    arg.BrokerAccount = position.BrokerAccount;
                    ResultInfo<string> result = await AppService.GetService<Privotec.Interface.ITradeCallerService>().SendOrder(arg);
                    // The first failed order stops the loop, and orders already sent are left as
                    // they are.
                    if (result.IsError)
                    {
                        string errReuslt = result.ErrorNo == 0 ? "委托成功" : result.ErrorMsg;
                        return new ResultInfo(-1, errReuslt);
                    }
                }
                return new ResultInfo(0, "OK");
            }
            catch (Exception e)
            {
                return new ResultInfo(-1, e.Message);
            }
        }

        //上海交易所<昨仓>平仓  
        public static async Task<ResultInfo> CloseSHFEPositionAsync(PositionInfo position, OrderType orderType, double price = double.NaN)
        {
            try
            {
                if (position == null)
                    return new ResultInfo(-1, "持仓已刷新，请重新选择");

                //非上海交易所  
                if (position.Exchange != Exchange_F.SHFE && position.Exchange != Exchange_F.INE)
                    return new ResultInfo(-1, "非上海市场合约，\r\n不能进行平上海老仓操作");

                OrderSide closeOrderSide = position.PosSide == PosSide.Buy ? OrderSide.Sell : OrderSide.Buy;
                if (double.IsNaN(price))
                {
                    // Unlike the other two paths, OVER gets no special handling here, and every
                    // order type is priced by QuoteManager.
                    if (!QuoteManager.Instance.GetOrderQuote(position.Symbol, orderType, closeOrderSide, out price))
                        return new ResultInfo(-1, position.Symbol + orderType.GetEnumDescription() + "行情获取失败");
                }

                // Only yesterday's lots are closed, so 10 held with 2 frozen and 3 closable today
                // gives 5.
                int closeAbleQty = position.Position - position.Frozen - position.TodayEnablePosition;
                if (closeAbleQty <= 0)
                    return new ResultInfo(-1, "昨仓可用数量必须大于0!");

                SendOrderArg arg = new SendOrderArg
                {
                    Symbol = position.Symbol,
                    Exchange = position.Exchange,
                    Offset = Offset.Close,
                    OrderSide = closeOrderSide,
                    OrderType = OrderType.LMT,
                    Price = price,
                    Quantity = closeAbleQty,
                    BrokerAccount = position.BrokerAccount
                };

                ResultInfo<string> result = await AppService.GetService<Privotec.Interface.ITradeCallerService>().SendOrder(arg);
                if (result.IsError)
                {
                    string errReuslt = result.ErrorNo == 0 ? "委托成功" : result.ErrorMsg;
                    return new ResultInfo(-1, errReuslt);
                }

                return new ResultInfo(0, "OK");
            }
            catch (Exception e)
            {
                return new ResultInfo(-1, e.Message);
            }
        }
    }

        
}
