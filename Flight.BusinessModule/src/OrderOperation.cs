/*
 * Static trade actions for working orders: cancelling one or many, re-pricing an order by
 * cancelling it and resending its unfilled remainder as a limit order, and chasing the market in
 * repeated cancel-and-resend rounds. OrderFollow chooses between the stop-loss-open path and
 * OrderFollowLocal, and SuperFollowHandle feeds it an over-price. KeepFollow reads the step-limit
 * and interval settings and hands them to the private SendFollowOrder, which, like the public
 * overload, loops over ExecuteKeepFollow. Each round cancels the order named in a shared
 * KeepFollowArg, waits for the cancel callback, resends, sleeps, then stores the new order's ID in
 * that arg for the next round.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Flight.Base;
using Flight.Quote;
using Flight.Sdk;
using Privotec.CompositeControl;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Privotec.UI;
using Privotec.Util;
using Jalsavan.Sdk;

namespace Flight.BusinessModule
{
    /// <summary>
    /// Holds no state; every member is static and reaches trading services through AppService.
    /// </summary>
    public class OrderOperation
    {
        /// <summary>
        /// 撤单委托
        /// </summary>
        /// <param name="order">委托</param>
        public static async Task<ResultInfo> CancelOrder(OrderInfo order)
        {
            // A null order or a missing account is rejected with -1 before any service is called.
            if (order == null)
            {
                return new ResultInfo(-1, "撤单委托单为空");
            }

            if (order.BrokerAccount == null)
            {
                LogHelper.Trade.LogError($"CancelOrder order.BrokerAccount == null {order.Symbol} {order.OrderSide}");

                return new ResultInfo(-1, "撤单委托单账户信息为空");
            }

            var arg = new CancelOrderArg
            {
                OrderID = order.OrderID,
                Exchange = order.Exchange,
                Symbol = order.Symbol,
                BrokerAccount = order.BrokerAccount,
            };

            // Only the error flag of the send result is checked; failure forwards the service's
            // message with -1, success maps to 0 "OK".
            var sendResult = await AppService.GetService<ITradeCallerService>()
                                             .CancelOrder(arg);

            if (sendResult.IsError)
            {
                return new ResultInfo(-1, sendResult.ErrorMsg);
            }

            return new ResultInfo(0, "OK");
        }


        /// <summary>
        /// 撤单全部
        /// </summary>
        /// <param name="orderInfos"></param>
        public static async Task<ResultInfo> CancelAll(List<OrderInfo> orderInfos)
        {
            // A null or empty list returns -1 without sending any cancel.
            if (orderInfos == null || !orderInfos.Any())
            {
                return new ResultInfo(-1, "暂无可撤的挂单");
            }

            // Copying means later changes to the caller's list do not affect this loop.
            var orders = new List<OrderInfo>();

            orders.AddRange(orderInfos);

            if (orders.Count == 0)
            {
                return new ResultInfo(-1, "暂无可撤的挂单");
            }

            List<string> errorList = new List<string>();

            // Cancels are sent one at a time, each awaited; a failure is recorded and the loop
            // moves on, so one rejected order does not stop the rest.
            foreach (var order in orders)
            {
                var arg = new CancelOrderArg
                {
                    OrderID = order.OrderID,
                    Exchange = order.Exchange,
                    Symbol = order.Symbol,

                    BrokerAccount = order.BrokerAccount,
                };

                // ConfigureAwait(false) lets the rest of the loop continue off the caller's
                // context.
                var sendResult = await AppService.GetService<ITradeCallerService>()
                                   .CancelOrder(arg)
                                   .ConfigureAwait(false);

                // Failure is judged by ErrorNo here, whereas CancelOrder checks IsError.
                if (sendResult.ErrorNo != 0)
                {
                    errorList.Add(order.OrderID);
                    continue;
                }
            }

            // Only the failure count is reported, e.g. 2 of 5 rejected gives -1 with count 2; the
            // collected IDs are not returned.
            if (errorList.Count > 0)
            {
                return new ResultInfo(-1, $"撤单委托单失败数量：{errorList.Count}");
            }

            return new ResultInfo(0, "OK");
        }



        /// <summary>
        /// 跟单操作
        /// </summary>
        /// <param name="orderInfos"></param>
        /// <param name="orderDesc"></param>
        /// <returns></returns>
        public static async Task<ResultInfo> OrderFollow(OrderInfo order, OrderType orderType, string orderDesc, double price = double.NaN, List<OrderInfo> orderInfos = null, ParentOrder parentOrder = null, int volumn = 0)
        {
            // Speculation orders whose account and contract have the automatic stop switch on go
            // through StopLossOpenOperate; every other order, including non-speculation ones, is
            // re-priced locally.
            Code_F code = new Code_F(order.Symbol);
            if (order.HedgeFlag == HedgeFlag.Speculation && StopLossOpenOperate.GetAutoStopSwitch(order.BrokerAccount, code, out _, out _))
            {
                return await StopLossOpenOperate.OrderFollow(order, orderType, orderDesc, price, volumn);
            }
            else
            {
                return await OrderFollowLocal(order, orderType, orderDesc, price, orderInfos, parentOrder, volumn);
            }
        }


        /// <summary>
        /// 跟单操作
        /// </summary>
        /// <param name="orderInfos"></param>
        /// <param name="orderDesc"></param>
        /// <returns></returns>
        public static async Task<ResultInfo<string>> OrderFollowLocal(OrderInfo order, OrderType orderType, string orderDesc, double price = double.NaN, List<OrderInfo> orderInfos = null, ParentOrder parentOrder = null, int volumn = 0)
        {
            //获取行情
            if (double.IsNaN(price) && !QuoteManager.Instance.GetOrderQuote(order.Symbol, orderType, order.OrderSide, out price))
            {
                // Reached only when no price was passed (NaN) and no quote for this order type and
                // side could be read; an explicit price skips the quote lookup.
                return new ResultInfo<string>(-1, orderType.GetEnumDescription() + "行情获取失败：" + order.Symbol, null);
            }

            // An order that belongs to a parent but whose account has no ID is handled as a group:
            // every sibling sharing its ParentOrderID is re-priced at the same price.
            if (!string.IsNullOrEmpty(order.ParentOrderID) && string.IsNullOrEmpty(order.BrokerAccount.AccountID))
            {
                // When orderInfos is null the group branch is skipped and this order is handled on
                // its own.
                if (orderInfos != null)
                {
                    var orderList = orderInfos.FindAll(x => x.ParentOrderID == order.ParentOrderID);
                    // GroupID is null when the parent manager returns no parent for the ID.
                    var group = new ParentOrder()
                    {
                        GroupID = (await (AppService.GetService<IOrderParentManagerService>()
                            .GetParentOrderByID(order.ParentOrderID)))
                            ?.GroupID
                    };

                    foreach (var o in orderList)
                    {
                        // Fire-and-forget: sibling results are discarded and the group returns
                        // before they finish; orderInfos is passed as null so the recursive calls
                        // do not fan out again.
                        _ = OrderFollowLocal(o, orderType, orderDesc, price, null, group);
                    }

                    // The group returns a default result without waiting on any sibling.
                    return new ResultInfo<string>();
                }
            }


            // The account is passed to CancelAsync separately rather than set on the arg.
            var cancelArg = new CancelOrderArg
            {
                OrderID = order.OrderID,
                Exchange = order.Exchange,
                Symbol = order.Symbol
            };

            //撤掉已有委托

            var cancelResult =
                await AppService.GetService<ICancelOrderManagerService>()
                    .CancelAsync(order.BrokerAccount, cancelArg);

            if (cancelResult.IsError)
            {
                // A rejected cancel returns code 100 rather than the -1 used for the later
                // failures.
                return new ResultInfo<string>(100, "改价失败：" + cancelResult.ErrorMsg, null);
            }

            //获取真实的撤单委托
            if (!await AppService.GetService<ICancelOrderManagerService>()
                    .WaitCancelOrderCallBack(order.BrokerAccount, order.OrderID, 2000))
            {
                // The resend waits for the cancel callback, with a timeout argument of 2000, so
                // the old order is not still working when the new one goes out.
                return new ResultInfo<string>(-1, "撤单失败，等待撤单结果超时", null);
            }

            //撤单成功再次获取单
            var orders = AppService.TradeDataCenter.GetOrderInfos(order.BrokerAccount);
            // Re-reading after the cancel gives the latest Quantity and Filled for the remainder
            // computed below.
            var newOrder = orders.Find(r => r.OrderID == order.OrderID);

            if (newOrder == null)
            {
                return new ResultInfo<string>(-1, $"委托不存在：{order.OrderID}", null);
            }

            // A positive volumn overrides the quantity; otherwise the unfilled remainder is sent,
            // e.g. Quantity 10 with Filled 4 sends 6. The new order is always LMT at price,
            // whatever orderType was used to read the quote.
            var orderArg = new SendOrderArg
            {
                Symbol = newOrder.Symbol,
                Exchange = newOrder.Exchange,
                Offset = newOrder.Offset,
                OrderSide = newOrder.OrderSide,
                Quantity = volumn > 0 ? volumn : newOrder.Quantity - newOrder.Filled,
                OrderType = OrderType.LMT,
                HedgeFlag = order.HedgeFlag,
                Price = price,
                BrokerAccount = order.BrokerAccount,
            };

            //创建新委托
            ResultInfo<string> sendResult;

            // A parent order routes the send through MultiSendOrder so the new order is attached
            // to that parent.
            if (parentOrder != null)
            {
                //有父单 走父单委托
                sendResult = await AppService.GetService<ITradeCallerService>()
                                             .MultiSendOrder(new MultiSendOrderArg
                                             {
                                                 BrokerAccount = order.BrokerAccount,
                                                 SendOrderArg = orderArg,
                                                 ParentOrder = parentOrder,
                                             });
            }
            else
            {
                //没有父单 走单单委托
                sendResult = await AppService.GetService<ITradeCallerService>()
                                             .SendOrder(orderArg);
            }

            // A send failure only raises an error tip; the returned code is 0 either way and
            // carries the send result's Data.
            if (sendResult.IsError)
            {
                MessageTip.SetError("跟单委托失败", orderDesc + " 委托失败：" + sendResult.ErrorMsg, newOrder.BrokerAccount);
            }

            return new ResultInfo<string>(0, "OK", sendResult.Data);
        }


        /// <summary>
        /// 追价操作
        /// </summary>
        /// <param name="order"></param>
        public static async Task<ResultInfo> KeepFollow(OrderInfo order)
        {
            // Resulting meaning: 0 is no limit, a positive value is the maximum number of ticks to
            // chase, and -1 is only the starting value.
            int stepLimit = -1;
            Code_F code = new Code_F(order.Symbol);
            // Stock options read the stock-option config, other contracts the per-product-class
            // setting; the special text value maps to 0, meaning no limit.
            if ((code.IsStockOption()
                     ? StockOptionSettingManager.StockOptionConfig.StockOptionFollowPriceSetting.StopFollowPriceStep
                     : SettingManager.Instance.GetValue(ConfigureKeys.StopFollowPriceStep,
                         code.ProductClass)) == "不终止")
            {
                stepLimit = 0;
            }
            else if (!int.TryParse(code.IsStockOption()
                                       ? StockOptionSettingManager.StockOptionConfig.StockOptionFollowPriceSetting.StopFollowPriceStep
                                       : SettingManager.Instance.GetValue(ConfigureKeys.StopFollowPriceStep,
                                           code.ProductClass), out stepLimit))
            {
                // A non-numeric setting falls back to a limit of 1 tick.
                stepLimit = 1;
            }

            // Only a parsed negative number reaches this, e.g. a setting of "-2".
            if (stepLimit < 0)
            {
                return new ResultInfo(-1, "追加设定参数要大于0");
            }

            // The trigger setting is the wait between rounds in seconds, since ExecuteKeepFollow
            // multiplies it by 1000 for Task.Delay.
            if (int.TryParse(code.IsStockOption()
                                 ? StockOptionSettingManager.StockOptionConfig.StockOptionFollowPriceSetting.FollowPriceTriggeringConditions
                                 : SettingManager.Instance.GetValue(ConfigureKeys.FollowPriceTriggeringConditions,
                                     code.ProductClass), out var timeOut))
            {
                //发送追价单
                return await SendFollowOrder(order, timeOut, stepLimit);
            }

            // An unparseable interval aborts before any order is touched.
            return new ResultInfo(-1, "未设置追价时间间隔");
        }

        /// <summary>
        /// 追价操作
        /// </summary>
        /// <param name="baseOrder"></param>
        /// <param name="timeOut"></param>
        /// <param name="followtimes">追单次数</param>
        /// <param name="followUpPoints">追单点数</param>
        public static async Task<ResultInfo<string>> SendFollowOrder(OrderInfo baseOrder, int timeOut, int followtimes, int followUpPoints, Func<OrderInfo, double, int, KeepFollowArg, Task<bool>> ExecuteKeepFollowCallBack = null)
        {
            // Unlike the private overload, chasing starts from the order's own price, not a market
            // quote.
            double price = baseOrder.Price;
            Code_F code = new Code_F(baseOrder.Symbol);
            string variety = code.GetVarietyCode();

            // The variety's tick size is needed for every step, so an unknown variety stops before
            // any cancel.
            if (!VarietyManager.VarietyInfos.ContainsKey(variety))
            {
                return new ResultInfo<string>(-1, "不存在的品种" + variety, null);
            }

            var priceStep = VarietyManager.VarietyInfos[variety].PriceStep;
            // Buy orders step the price up, sell orders step it down.
            int addSign = (baseOrder.OrderSide == OrderSide.Buy) ? 1 : -1;
            int addedTime = 0;
            // One arg is shared by all rounds so each round cancels the order the previous round
            // sent.
            KeepFollowArg keepFollowArg = new KeepFollowArg();
            keepFollowArg.CancelOrderID = baseOrder.OrderID;
            while (true)
            {
                // Each round moves followUpPoints ticks, e.g. buy at 100, tick 0.2, 2 points gives
                // 100.4 then 100.8; rounding to 3 decimals stops repeated additions leaving tiny
                // floating-point remainders.
                price = price + followUpPoints * priceStep * addSign;
                price = Math.Round(price, 3);
                addedTime++;
                // At most followtimes rounds run: with 3, the fourth increment returns 0 with the
                // last order's ID before sending; with 0, nothing is sent.
                if (addedTime > followtimes)
                {
                    return new ResultInfo<string>(0, "追价完成", keepFollowArg.CancelOrderID);
                }

                // A supplied callback replaces ExecuteKeepFollow under the same contract: true
                // ends the chase and keepFollowArg.Result is reported.
                if (ExecuteKeepFollowCallBack != null)
                {
                    if ((await ExecuteKeepFollowCallBack(baseOrder, price, timeOut, keepFollowArg)))
                    {
                        break;
                    }
                }
                else
                {
                    if ((await ExecuteKeepFollow(baseOrder, price, timeOut, keepFollowArg)))
                    {
                        break;
                    }
                }
            }
            // A custom callback that returns true must have set keepFollowArg.Result, which is
            // read here.
            return new ResultInfo<string>(keepFollowArg.Result.ErrorNo, keepFollowArg.Result.ErrorMsg, keepFollowArg.CancelOrderID);
        }

        /// <summary>
        /// 委托+追价 （止损开仓 追价 停损）
        /// </summary>
        /// <param name="baseOrder"></param>
        /// <param name="timeOut"></param>
        /// <param name="stepLimit"></param>
        /// <returns></returns>
        private static async Task<ResultInfo> SendFollowOrder(OrderInfo baseOrder, int timeOut, int stepLimit)
        {
            // The chase starts from the market-order quote for the side, not from the order's
            // price.
            if (!QuoteManager.Instance.GetOrderQuote(baseOrder.Symbol, OrderType.MKT, baseOrder.OrderSide, out double price))
            {
                return new ResultInfo(-1, baseOrder.Symbol + "行情获取失败");
            }

            var followMassage = "追价终止：\r\n当前价格超出追价价位限制";

            Code_F code = new Code_F(baseOrder.Symbol);
            string variety = code.GetVarietyCode();

            if (!VarietyManager.VarietyInfos.ContainsKey(variety))
            {
                return new ResultInfo(-1, "不存在的品种" + variety);
            }

            // The limit checks below compare the tick-adjusted quote with the original order
            // price.
            var priceStep = VarietyManager.VarietyInfos[variety].PriceStep;
            if (baseOrder.OrderSide == OrderSide.Buy)
            {
                // Buy side: stops before chasing if the market quote plus one tick already reaches the
                // order price plus stepLimit ticks.
                if (stepLimit != 0 && price + priceStep >= baseOrder.Price + priceStep * stepLimit)
                {
                    // E.g. buy at 100, tick 1, stepLimit 3: a quote of 102 gives 103 >= 103, so
                    // the chase never starts.
                    return new ResultInfo(-1, followMassage);
                }
            }
            else if (baseOrder.OrderSide == OrderSide.Sell)
            {
                // Sell side mirror: stops if the quote minus one tick is at or below the order price
                // minus stepLimit ticks.
                if (stepLimit != 0 && price - priceStep <= baseOrder.Price - priceStep * stepLimit)
                {
                    return new ResultInfo(-1, followMassage);
                }
            }

            // Buy orders chase upward, sell orders downward.
            int addSign = (baseOrder.OrderSide == OrderSide.Buy) ? 1 : -1;
            int addedTimes = 0;
            // Whole ticks between quote and order price, truncated, e.g. quote 101.5, order 100,
            // tick 0.5 gives 3; it tracks the total distance chased from the original price.
            int QuoteOrderPriceDeviation = (int)Math.Abs((price - baseOrder.Price) / priceStep);
            KeepFollowArg keepFollowArg = new KeepFollowArg();
            keepFollowArg.CancelOrderID = baseOrder.OrderID;

            //执行追价
            while (true)
            {
                // Steps grow 1, 2, then 3 ticks per round, e.g. buy from quote 101 with tick 1:
                // 102, 104, 107, 110.
                if (addedTimes == 0)
                {
                    price += addSign * priceStep;
                    QuoteOrderPriceDeviation += 1;
                }
                else if (addedTimes == 1)
                {
                    price += addSign * 2 * priceStep;
                    QuoteOrderPriceDeviation += 2;
                }
                else
                {
                    price += addSign * 3 * priceStep;
                    QuoteOrderPriceDeviation += 3;
                }

                price = Math.Round(price, 3);

                addedTimes++;
                //追价次数限制
                if (addedTimes >= 100)
                {
                    return new ResultInfo(0, "追价完成");
                }

                // With a limit set, the chase stops once the total distance reaches stepLimit
                // ticks, checked before each send.
                if (stepLimit != 0 && QuoteOrderPriceDeviation >= stepLimit)
                {
                    return new ResultInfo(-1, followMassage);
                }

                if ((await ExecuteKeepFollow(baseOrder, price, timeOut, keepFollowArg)))
                {
                    // The stopping round has already stored its outcome in keepFollowArg.Result.
                    return keepFollowArg.Result;
                }
            }
        }

        //执行追价   返回真非追价
        private static async Task<bool> ExecuteKeepFollow(OrderInfo baseOrder, double price, int timeOut, KeepFollowArg keepFollowArg)
        {
            // Returns true to stop the chase with Result set, false when the new order has not
            // filled yet; the reset keeps the previous round's result from carrying over.
            keepFollowArg.Result = new ResultInfo();
            //先撤掉委托
            var cancelArg = new CancelOrderArg
            {
                OrderID = keepFollowArg.CancelOrderID,
            };

            //撤掉已有委托
            var cancelResult = await AppService.GetService<ICancelOrderManagerService>()
                                                 .CancelAsync(baseOrder.BrokerAccount, cancelArg);

            // A rejected cancel stops the chase so no second order is sent beside a live one.
            if (cancelResult.IsError)
            {
                keepFollowArg.Result = new ResultInfo(-1, "撤单失败，追价停止 \r\n原因：" + cancelResult.ErrorMsg);
                return true;
            }
            else
            {
                //获取真实的撤单委托
                if (!await AppService.GetService<ICancelOrderManagerService>()
                    .WaitCancelOrderCallBack(baseOrder.BrokerAccount, cancelArg.OrderID, 2000))
                {
                    // Without the cancel confirmation the chase stops rather than resending.
                    keepFollowArg.Result = new ResultInfo(-1, "撤单失败，等待撤单结果超时");
                    return true;
                }
            }


            // The cancelled order is re-read so only its unfilled remainder is resent.
            var cancelOrderInfo = AppService.TradeDataCenter.GetOrderInfos(baseOrder.BrokerAccount)
                                                 .Find(x => x.OrderID == keepFollowArg.CancelOrderID);

            if (cancelOrderInfo == null)
            {
                keepFollowArg.Result = new ResultInfo(-1, "撤单失败，查询已撤单委托失败");
                return true;
            }

            // OrderType comes from the base order, unlike OrderFollowLocal which forces LMT;
            // quantity is the cancelled order's remainder, e.g. 10 with 3 filled sends 7.
            var orderArg = new SendOrderArg
            {
                Symbol = baseOrder.Symbol,
                Exchange = baseOrder.Exchange,
                Offset = baseOrder.Offset,
                OrderSide = baseOrder.OrderSide,
                OrderType = baseOrder.OrderType,
                Price = price,
                Quantity = cancelOrderInfo.Quantity - cancelOrderInfo.Filled,
                HedgeFlag = baseOrder.HedgeFlag,
                BrokerAccount = baseOrder.BrokerAccount
            };

            var sendResult = await AppService.GetService<ITradeCallerService>()
                                               .SendOrder(orderArg);
            if (sendResult.IsError)
            {
                keepFollowArg.Result = new ResultInfo(-1, "委托失败，追价停止 \r\n原因：" + sendResult.ErrorMsg);
                return true;
            }

            //等待计时终止
            await Task.Run(async () =>
            {
                // Gives the new order timeOut seconds to fill; a negative value waits zero.
                await Task.Delay(Math.Max(timeOut * 1000, 0));
            });

            //获取最新成交信息
            var orderInfos = AppService.TradeDataCenter.GetOrderInfos(baseOrder.BrokerAccount);
            // An empty order list stops the chase because the new order cannot be found.
            if (orderInfos.Count == 0)
            {
                keepFollowArg.Result = new ResultInfo(-1, "查询委托失败，追价停止");
                return true;
            }


            //获取单子 

            OrderInfo orderInfo = null;

            // The ID returned by the send is tried first.
            if (!string.IsNullOrEmpty(sendResult.Data))
            {
                orderInfo = orderInfos.Find(x => x.OrderID == sendResult.Data);
            }

            if (orderInfo == null)
            {
                // Fallback: the newest order with the same symbol, offset, side, exact price,
                // quantity and hedge flag; when none match, orderInfo stays null.
                var orderInfosFind = orderInfos.FindAll(x => x.Symbol == orderArg.Symbol
                                                          && x.Offset == orderArg.Offset
                                                          && x.OrderSide == orderArg.OrderSide
                                                          && x.Price == orderArg.Price
                                                          && x.Quantity == orderArg.Quantity
                                                          && x.HedgeFlag == orderArg.HedgeFlag
                                                          );
                if (orderInfosFind != null)
                {
                    orderInfo = orderInfosFind.OrderByDescending(a => a.OrderTime).FirstOrDefault();
                }
            }

            if (orderInfo == null)
            {
                keepFollowArg.Result = new ResultInfo(-1, "委托失败，追价停止 \r\n原因：未找到委托");
                return true;
            }


            // The new order becomes the one cancelled in the next round, and the one reported when
            // the chase ends.
            keepFollowArg.CancelOrderID = orderInfo.OrderID;

            // Any fill, even partial, ends the chase with code 0.
            if (orderInfo.Status == OrderStatus.AllDealed || orderInfo.Status == OrderStatus.PartialDealed)
            {
                var msg = $"{orderArg.Symbol}委托报价{price}已成交";
                keepFollowArg.Result = new ResultInfo(0, "追价成功：\r\n" + msg);
                return true;
            }

            // Not filled within the wait: the caller moves the price and calls again, cancelling
            // this new order.
            return false;
        }


        /// <summary>
        /// 委托单->超价模式
        /// </summary>
        /// <param name="order"></param>
        public static async Task<ResultInfo> SuperFollowHandle(OrderInfo order)
        {
            // Reads an over-price for the contract and side; its error result is returned
            // unchanged.
            var getTryPrice = TradeHelper.TryGetOverPrice(new Code_F(order.Symbol), order.OrderSide, out var price);

            if (getTryPrice.IsError)
            {
                return getTryPrice;
            }

            // Re-prices through OrderFollow as a limit order at that price, so speculation orders
            // with the automatic stop switch on still take the stop-loss path.
            return await OrderFollow(order, OrderType.LMT, "超价跟", price);
        }
    }
}
