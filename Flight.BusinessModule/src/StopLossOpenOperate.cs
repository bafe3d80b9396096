/*
 * Decides whether an opening order gets automatic stop-loss and take-profit orders, builds the
 * open condition order with its stop orders, and submits them for one account or for each selected
 * account of a trade group. The decision and the stop distances come from per-product trade
 * settings. Order following reprices the stop-linked condition already attached to an order; if
 * there is none, it cancels the order and resends it through SendOrderAutoStop. A static
 * per-account cache of linked condition orders is filled lazily from the condition-order service
 * and updated by that service's creation event. The cache is dropped when a trader is removed, and
 * each change is announced through OrderRelativeConditionsChanged. Public helpers turn the same
 * settings or cached links into UI tip strings, and show a confirmation dialog before submitting.
 */
using Flight.Base;
using Flight.Quote;
using Flight.Sdk;
using Privotec.CompositeControl;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Privotec.UI;
using Privotec.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Jalsavan.Sdk;

namespace Flight.BusinessModule
{
    /// <summary>
    /// 止损开仓接口封装
    /// </summary>
    public static class StopLossOpenOperate
    {
        /// <summary>
        /// 账户级 当前委托的关联条件单  不包含脱管客户端发起的开仓止损
        /// </summary>
        private static Dictionary<BrokerAccount, List<CondiRelativeOrderInfo>> _dicCondiRelativeOrderInfos;

        /// <summary>
        /// 开仓止损关系发生变更事件
        /// </summary>
        public static event Action<BrokerAccount> OrderRelativeConditionsChanged;
        /// <summary>
        /// Runs once, before the class is first used, and subscribes to trader changes and
        /// linked-condition creation. AppService must be able to resolve both services at that
        /// point. The shown code never unsubscribes.
        /// </summary>
        static StopLossOpenOperate()
        {
            // Cache entry states: a missing key means not fetched yet or the last fetch failed; an
            // empty list means a fetch is pending or returned nothing; a filled list holds links
            // from the service or from the creation event.
            _dicCondiRelativeOrderInfos = new Dictionary<BrokerAccount, List<CondiRelativeOrderInfo>>();

            AppService.GetService<ITradeCallerManagerService>().TraderChanged += OnTraderChanged;
            AppService.GetService<ICondiOrderOpService>().OrderRelativeConditionCreated += OnOrderRelativeConditionCreated;
        }

        /// <summary>
        /// 查找一个开仓委托已创建的开仓止损关联条件单
        /// </summary>
        /// <param name="account">账户</param>
        /// <param name="order">查找的委托</param>
        /// <returns>没有找到则null</returns>
        public static CondiRelativeOrderInfo FindRelativeCondition(BrokerAccount account, OrderInfo order)
        {
            // Stays null for a null account, an account with no cache entry, or an order whose
            // system id matches no cached link.
            CondiRelativeOrderInfo relative1 = null;

            if (account == null)
            {
                LogHelper.Trade.LogInfo("FindRelativeCondition account = null");
                return relative1;
            }

            // The refresh is not awaited, so it runs only up to its first await. On the first call
            // for an account it stores an empty placeholder and returns, and this lookup then
            // searches that empty list. Later calls see the fetched data once the request has
            // completed.
            UpdateOrderRelativeConditions(account);

            if (_dicCondiRelativeOrderInfos.TryGetValue(account, out var list))
            {
                // Order ids with a '-' suffix are matched on the part before the first '-'; for
                // example "12345-2" is looked up as "12345".
                string strOrderSysId = order.OrderID;
                if (strOrderSysId.Contains("-"))
                {
                    strOrderSysId = strOrderSysId.Split('-')[0];
                }

                if (list != null)
                {
                    // CTP3柜台 条件单OrderSysID含有| 时取|前部分匹配
                    if (account.GetCounterType() == CounterType.CTP3)
                    {
                        // On CTP3 the cached id may carry a '|' part, so a link with OrderSysID
                        // "12345|7" matches order id "12345". Find returns the first match in list
                        // order.
                        relative1 = list.Find(r => r.OrderSysID.Split('|')[0].Equals(strOrderSysId));
                    }
                    else
                    {
                        relative1 = list.Find(r => r.OrderSysID.Equals(strOrderSysId));
                    }
                }
            }
            else
            {
                // Reached when the refresh stored nothing, for example because the account has no
                // open orders of the current product class, or because its last fetch failed.
                LogHelper.Trade.LogInfo("_dicCondiRelativeOrderInfos does not contais " + account.AccountID + " orderid: " + order.OrderID);
            }

            return relative1;
        }

        /// <summary>
        /// Fetches the linked conditions for an account at most once per cache entry. An existing
        /// entry, even an empty one, blocks another fetch; only a failed fetch or a trader removal
        /// clears the entry so that a retry can happen.
        /// </summary>
        private static async Task UpdateOrderRelativeConditions(BrokerAccount account)
        {
            if (account == null)
            {
                return;
            }

            if (_dicCondiRelativeOrderInfos.ContainsKey(account))
            {
                return;
            }

            // With no open orders for the current user's product class nothing is stored, so this
            // check is repeated on the next lookup.
            if (!AppService.TradeDataCenter.GetOrderInfos(account).FindAll(x => x.IsOpen() && x.ProductClass == UserManager.Current.ProductClass).Any())
            {
                return;
            }

            // The placeholder is written before the await, so calls made while the request is
            // pending stop at the ContainsKey check above and do not start a second fetch.
            _dicCondiRelativeOrderInfos[account] = new List<CondiRelativeOrderInfo>();

            var res = await AppService.GetService<ICondiOrderOpService>().GetNestRelativeOrders(account);
            if (!res.IsError)
            {
                // A null or empty result keeps the empty placeholder and raises no event; only a
                // non-empty list replaces it and notifies listeners.
                if (res.Data != null && res.Data.Any())
                {
                    _dicCondiRelativeOrderInfos[account] = res.Data;
                    OrderRelativeConditionsChanged?.Invoke(account);
                }
            }
            else
            {
                // Dropping the entry on error lets the next FindRelativeCondition start a new
                // fetch for this account.
                _dicCondiRelativeOrderInfos.Remove(account);
                LogHelper.Trade.LogError("Account: " + account.AccountID + " GetNestRelativeOrders error: " + res.ErrorMsg);
            }
        }
        #region 委托跟随

        /// <summary>
        /// 委托跟随
        /// </summary>
        /// <param name="order">需要跟随的委托</param>
        /// <param name="orderType">需要跟随的委托类型</param>
        /// <param name="orderDesc">需要跟随的委托描述</param>
        /// <param name="price">指定价格 缺省按最优价</param>
        /// <param name="volumn">跟随数量，如果传入值为0，默认取剩余数量</param>
        public static async Task<ResultInfo<string>> OrderFollow(OrderInfo order, OrderType orderType, string orderDesc, double price = double.NaN, int volumn = 0)
        {
            // A NaN price means following at the quote chosen by QuoteManager for this order type
            // and side, and the out argument overwrites price. Because of the short-circuit, an
            // explicit price skips the quote lookup.
            if (double.IsNaN(price) && !QuoteManager.Instance.GetOrderQuote(order.Symbol, orderType, order.OrderSide, out price))
            {
                return new ResultInfo<string>(-1, orderType.GetEnumDescription() + "行情获取失败：" + order.Symbol);
            }
            
            // Without an account no linked condition can be found and nothing can be cancelled or
            // sent.
            if (order.BrokerAccount == null)
            {
                LogHelper.Trade.LogError($"StopLossOpenOperate OrderFollow order.BrokerAccount == null {order.Symbol} {order.OrderSide}");
                return new ResultInfo<string>(-1, "账户已退出或未登录，请登录");
            }
            else
            {
                // Two paths. An order already linked to a stop condition is repriced in place
                // through the condition-order service, so its stops stay attached. An unlinked
                // order is cancelled and resent, and the resend may attach automatic stops.
                CondiRelativeOrderInfo condi = FindRelativeCondition(order.BrokerAccount, order);
                if (condi != null)
                {
                    var res = await AppService.GetService<ICondiOrderOpService>().NestRelativeOrderAlterPrice(order.BrokerAccount, order, condi, price, volumn);
                    return new ResultInfo<string>(res.ErrorNo, res.ErrorMsg);
                }
                else
                {
                    return await CancelAndAutoStop(order, orderDesc, price, volumn);
                }
            }
        }

        /// <summary>
        /// The resend happens only after the cancel call reports success; a failed cancel returns
        /// code 100 with the cancel message and sends nothing.
        /// </summary>
        private static async Task<ResultInfo<string>> CancelAndAutoStop(OrderInfo order, string orderDesc, double price, int volumn= 0)
        {
            CancelOrderArg cancelOrderArg = new CancelOrderArg
            {
                OrderID = order.OrderID,
                Exchange = order.Exchange,
                Symbol = order.Symbol,
                BrokerAccount = order.BrokerAccount
            };
            ResultInfo result = await AppService.GetService<ITradeCallerService>().CancelOrder(cancelOrderArg);
            if (result.IsError)
            {
                return new ResultInfo<string>(100, orderDesc + " 撤单失败：" + result.ErrorMsg);
            }

            // CTP3 accounts wait 80 ms between the cancel result and the new order; other counter
            // types send at once.
            if(order.BrokerAccount.GetCounterType() == CounterType.CTP3)
            {
                await Task.Delay(80);
            }

            // The new order is a CPT order at the follow price. Its quantity is volumn when
            // positive, otherwise the unfilled rest: an order for 10 lots with 3 filled is resent
            // for 7.
            SendOrderArg sendOrderArg = new SendOrderArg
            {
                Symbol = order.Symbol,
                Exchange = order.Exchange,
                Offset = order.Offset,
                OrderSide = order.OrderSide,
                Quantity = volumn > 0? volumn: (order.Quantity - order.Filled),
                OrderType = OrderType.CPT,
                HedgeFlag = order.HedgeFlag,
                Price = price,
            };

            return await SendOrderAutoStop(order.BrokerAccount, sendOrderArg);
        }

        /// <summary>
        /// 下单 自动开仓止损
        /// </summary>
        public static async Task<ResultInfo<string>> SendOrderAutoStop(BrokerAccount account, SendOrderArg sendOrderArg)
        {
            // Sets the account on the caller's argument object, so the caller's instance is
            // changed before any path below sends it.
            sendOrderArg.BrokerAccount = account;

            // Only opening orders can carry automatic stops; other offsets go straight to the
            // trade caller as ordinary orders.
            if(sendOrderArg.Offset != Offset.Open)
            {
                return await AppService.GetService<ITradeCallerService>().SendOrder(sendOrderArg);
            }

            var code = new Code_F(sendOrderArg.Symbol);
            // Without variety data there is no price step for turning points into price distances,
            // so the order is sent plain.
            if(!VarietyManager.VarietyInfos.TryGetValue(code.GetVarietyCode(), out var varietyinfo))
            {
                return await AppService.GetService<ITradeCallerService>().SendOrder(sendOrderArg);
            }

            // Automatic stops need the account/product switch on and the Speculation hedge flag;
            // any other hedge flag is sent as an ordinary order.
            if (!GetAutoStopSwitch(account, code, out var lossPoint, out var profitPoint) || sendOrderArg.HedgeFlag != HedgeFlag.Speculation)
            {
                return await AppService.GetService<ITradeCallerService>().SendOrder(sendOrderArg);
            }

            // From here the open is not sent as a normal order. It is submitted as an open
            // condition order with attached stops, using the product's default stop strategy.
            StopOrderType t_stopOrderType = AppService.ConfigAccessor.GetTradeSettingProperty((ProductTradeSettings s) => s.StopDefaultStrategy, code.ProductClass);

            var arg = new StopOpenArg()
            {
                Symbol = sendOrderArg.Symbol,
                OrderSide = sendOrderArg.OrderSide,
                OpenPrice = sendOrderArg.Price,
                OpenVolume = sendOrderArg.Quantity,
                StopOrderType = t_stopOrderType,
                LossPoint = lossPoint,
                ProfitPoint = profitPoint
            };
            // Tracking turns the loss points into a price distance; for example, 8 points with a
            // 0.2 step gives a DynamicTrack of 1.6.
            if(t_stopOrderType == StopOrderType.Tracking)
            {
                arg.DynamicTrack = lossPoint * varietyinfo.PriceStep;
            }

            // A null group selects the single-account path in StopLossProfitInsertOrder, which
            // includes the risk-rate check with no owner window.
            var ret = await StopLossOpenOperate.StopLossProfitInsertOrder(null, account, arg);
            
            // Only the code and message are carried back; the string payload is not set.
            return new ResultInfo<string>(ret.ErrorNo, ret.ErrorMsg);
        }

        /// <summary>
        /// 委托跟随后，下单需要 获取带自动止损的合约信息  主要用于cbas写报单日志
        /// 前提是这个账户开启了自动止损止盈
        /// </summary>
        /// <param name="account">账户</param>
        /// <param name="code">下单品种</param>
        /// <returns>空字符串则表示无修改，如果自动止损则返回"自动止损止盈"</returns>
        public static string GetAutoStopCbasContent(BrokerAccount account, Code_F code)
        {
            // This is the same switch decision SendOrderAutoStop uses, without its hedge-flag
            // check, so the label depends only on account, code and settings.
            if (GetAutoStopSwitch(account, code, out var tempLoss, out var tempProfit))
            {
                return "自动止损止盈";
            }
            else
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Decides whether automatic stops apply, and returns the effective loss and profit points.
        /// True needs an account that supports auto stops, a non-TAS code, futures or options
        /// allowed for the account, StopAutoWhenOpen on for the product, and a LossAndProfit or
        /// Tracking default strategy with usable points. The points are set before any check, so
        /// they can be filled even when the result is false.
        /// </summary>
        public static bool GetAutoStopSwitch(BrokerAccount account, Code_F code, out int lossPoint, out int profitPoint)
        {
            lossPoint = 0;
            profitPoint = 0;

            try
            {
                // Its bool result is ignored. The points it sets, which are zero when the variety
                // is unknown, drive the strategy check at the end.
                TryGetVarietyStopPoint(code, out lossPoint, out profitPoint);

                if (account == null)
                {
                    return false;
                }

                if (!AppService.GetService<IConditionSwitchService>().SupportAutoStop(account))
                {
                    return false;
                }

                if (code == null)
                {
                    return false;
                }

                if (code.IsTAS())
                {
                    return false;
                }


                // Options need account support, and serial options need an extra permission on top
                // of it.
                bool supportOption = code.ProductClass == ProductClass.Options && AppService.GetService<IConditionSwitchService>().SupportOption(account);
                if(supportOption && code.IsSerial())
                {
                    supportOption = AppService.GetService<IConditionSwitchService>().SupportSerialOption(account);
                }

                // Plain futures pass; futures flagged by IsMaFutures need their own account
                // permission. A code that is neither futures nor options fails both flags and
                // returns false.
                var supportMA = code.ProductClass == ProductClass.Futures;
                if (code.ProductClass == ProductClass.Futures && code.IsMaFutures())
                {
                    supportMA = AppService.GetService<IConditionSwitchService>().SupportMaFutures(account);
                }

                if (!supportMA && !supportOption)
                {
                    return false;
                }

                // The per-product StopAutoWhenOpen setting must be on for automatic stops.
                if (!AppService.ConfigAccessor.GetTradeSettingProperty((ProductTradeSettings s) => s.StopAutoWhenOpen, code.ProductClass))
                {
                    return false;
                }

                var cirType = AppService.ConfigAccessor.GetTradeSettingProperty<StopOrderType>(s => s.StopDefaultStrategy, code.ProductClass);
                // Only LossAndProfit and Tracking produce automatic stops; every other default
                // strategy returns false.
                switch (cirType)
                {
                    case StopOrderType.LossAndProfit:
                    case StopOrderType.Tracking:
                        {
                            if(cirType == StopOrderType.Tracking)
                            {
                                // Tracking needs a positive loss distance: loss 0 with profit 20
                                // passes under LossAndProfit but fails under Tracking.
                                if(lossPoint <= 0)
                                {
                                    return false;
                                }
                            }

                            if (lossPoint <= 0 && profitPoint <= 0)
                            {
                                return false;
                            }
                            
                            return true;
                        }
                    default:
                        {
                            return false;
                        }
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and treated as the switch being off, so callers fall
                // back to plain orders or empty tips.
                APMLogger.AddTradeExceptionAndLocal(ex, nameof(StopLossOpenOperate) + "." + nameof(GetAutoStopSwitch), ex.ToString() ?? "");
                return false;
            }
        }
        /// <summary>
        /// 获取品种对应的止盈止损价差所占点数 默认全局
        /// </summary>
        public static bool TryGetVarietyStopPoint(Code_F code, out int lossPoint, out int profitPoint)
        {
            // The points start from the product's global loss and profit settings. They are
            // replaced by a per-variety record when one matches the exchange description and the
            // variety code.
            lossPoint = 0;
            profitPoint = 0;

            try
            {
                if (code == null || code.IsBad)
                {
                    return false;
                }

                if (!VarietyManager.VarietyInfos.TryGetValue(code.GetVarietyCode(), out var varietyInfo))
                {
                    return false;
                }

                lossPoint = AppService.ConfigAccessor.GetTradeSettingProperty((ProductTradeSettings s) => s.LossGlobalPoint, code.ProductClass);
                profitPoint = AppService.ConfigAccessor.GetTradeSettingProperty((ProductTradeSettings s) => s.ProfitGlobalPoint, code.ProductClass);

                List<VarietyPointRecord> list = AppService.ConfigAccessor.GetProperty((TradeSettings s) => s.Common.StopLossProfitPointSet);
                VarietyPointRecord varietyPointRecord1 = list.Find(r => r.Exchange == code.Exchange.GetEnumDescription() && r.Variety == code.GetVarietyCode());
                if (!string.IsNullOrEmpty(varietyPointRecord1?.Value))
                {
                    // The record value has the form "loss|profit", so "10|25" gives 10 and 25. A
                    // part that fails to parse becomes 0, and a value with no '|' throws on index
                    // 1, which the catch turns into false.
                    string[] strArray = varietyPointRecord1.Value.Split('|');
                    int.TryParse(strArray[0], out lossPoint);
                    int.TryParse(strArray[1], out profitPoint);
                }

                // True when at least one side is positive, so a one-sided record such as "0|25"
                // still counts.
                if(lossPoint <= 0 && profitPoint <= 0)
                {
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, $"{nameof(StopLossOpenOperate)}.{nameof(TryGetVarietyStopPoint)}", ex.ToString() ?? "");
                return false;
            }
        }

        /// <summary>
        /// Validates the arguments, then builds one open condition order and its stop orders from
        /// the settings and stopArg. A non-null group fans the submission out to each selected
        /// group account; otherwise one account is risk-checked and submitted through
        /// CreateMultiple.
        /// </summary>
        public static async Task<ResultInfo> StopLossProfitInsertOrder(TradeGroup group, BrokerAccount account, StopOpenArg stopArg, Window ownerWindow = null)
        {
            var code = new Code_F(stopArg.Symbol);

            ResultInfo checkRet = CheckArgs(code, stopArg);
            if (checkRet.IsError)
            {
                return checkRet;
            }

            CondiOrderInfo orderOpen = BuildOpenCondition(code, stopArg); //创建开仓条件单

            List<StopOrderInfo> listStop = BuildStopOrderList(code, stopArg); //创建止损止盈条件单组
            
            // Group submissions go straight to CreateStopLossOrder and do not pass the risk-rate
            // check done below for a single account.
            if (group != null)
            {
                //组
                return await CreateStopLossOrder(group, orderOpen, listStop);
            }

            // A failed risk check stops before anything is created, and its result carries code 0
            // with a cancel message.
            if (!await TradeHelper.CheckRiskRate(orderOpen, account, ownerWindow))
            {
                return new ResultInfo(0, "风险度过高，撤销操作");
            }
            //单个账户
            ResultInfo result = await AppService.GetService<IStopOrderOpService>().CreateMultiple(account, orderOpen, listStop);
            // Service errors are prefixed with a stop-open failure message; success comes back as
            // code 0 with "OK".
            if (result.IsError)
            {
                return new ResultInfo(-1, "止损开仓创建失败：" + result.ErrorMsg);
            }
            else
            {
                return new ResultInfo(0, "OK");
            }
        }

        /// <summary>
        /// 校验开仓参数
        /// </summary>
        private static ResultInfo CheckArgs(Code_F code, StopOpenArg stopArg)
        {
            // The checks run in order and the first failure is returned.
            if (code.IsBad)
            {
                return new ResultInfo(-1, "合约号有误");
            }

            if (!VarietyManager.VarietyInfos.TryGetValue(code.GetVarietyCode(), out var varietyinfo))
            {
                return new ResultInfo(-1, "止损开仓不支持该合约品种");
            }

            // Only futures and option contracts are accepted; TAS contracts are refused next.
            if (code.ProductClass != ProductClass.Futures && code.ProductClass != ProductClass.Options)
            {
                return new ResultInfo(-1, "止损开仓不支持" + code.ProductClass.GetEnumDescription() + "合约");
            }

            if (code.IsTAS())
            {
                return new ResultInfo(-1, "止损开仓暂不支持TAS合约");
            }

            if (double.IsNaN(stopArg.OpenPrice))
            {
                return new ResultInfo(-1, "请输入正确的开仓价");
            }

            // The remainder is computed in decimal so that binary rounding does not reject valid
            // prices (in double, 0.3 % 0.1 is not zero). For example, 3501.5 with step 1 fails and
            // 3501.2 with step 0.2 passes.
            if ((decimal)stopArg.OpenPrice % (decimal)varietyinfo.PriceStep != 0M)
            {
                return new ResultInfo(-1, "开仓价不符合最小变动价位");
            }

            if (stopArg.OpenVolume <= 0)
            {
                return new ResultInfo(-1, "请输入正确的开仓手数");
            }

            return new ResultInfo(0, "ok");
        }

        /// <summary>
        /// 创建开仓条件单
        /// </summary>
        private static CondiOrderInfo BuildOpenCondition(Code_F code, StopOpenArg stopArg)
        {
            // Valid days come from the product's StopValidCount converted by
            // CondiOrderData.GetValidDay; BuildStopOrderList uses the same conversion, so the open
            // and its stops carry the same ValidDays.
            int validDay = CondiOrderData.GetValidDay(AppService.ConfigAccessor.GetTradeSettingProperty((ProductTradeSettings s) => s.StopValidCount, code.ProductClass));
            return new CondiOrderInfo
            {
                Symbol = code.InstrumentId,
                Exchange = code.Exchange,
                OrderSide = stopArg.OrderSide,
                Offset = Offset.Open,
                OrderType = OrderType.CPT,
                OrderPrice = stopArg.OpenPrice,
                Volume = stopArg.OpenVolume,
                ValidDays = validDay,
                ProductClass = code.ProductClass
            };
        }

        /// <summary>
        /// Turns the strategy in stopArg into close orders on the opposite side. Point strategies
        /// (Loss, Profit, LossAndProfit) store a signed price distance from the base price, trigger
        /// strategies store absolute trigger prices, and Tracking stores a dynamic distance. A leg
        /// is skipped when its points or distance are not positive, so the list can be empty.
        /// </summary>
        private static List<StopOrderInfo> BuildStopOrderList(Code_F code, StopOpenArg stopArg)
        {
            List<StopOrderInfo> stopOrders = new List<StopOrderInfo>();

            // The lookup result is not checked here. The shown callers reach this only after
            // CheckArgs or their own successful variety lookup.
            VarietyManager.VarietyInfos.TryGetValue(code.GetVarietyCode(), out var varietyinfo);
            int validDays = CondiOrderData.GetValidDay(AppService.ConfigAccessor.GetTradeSettingProperty((ProductTradeSettings s) => s.StopValidCount, code.ProductClass));

            var t_stopBasePrice = AppService.ConfigAccessor.GetTradeSettingProperty((ProductTradeSettings s) => s.StopBasePrice, code.ProductClass);
            var t_stopOrderPriceType = AppService.ConfigAccessor.GetTradeSettingProperty((ProductTradeSettings s) => s.StopOrderPriceType, code.ProductClass);
            var t_stopProfitPriceType = AppService.ConfigAccessor.GetTradeSettingProperty((ProductTradeSettings s) => s.StopProfitPriceType, code.ProductClass);
            if (stopArg.StopOrderType == StopOrderType.LossAndProfit || stopArg.StopOrderType == StopOrderType.Loss)
            {
                ////止损价
                if (stopArg.LossPoint > 0)
                {
                    var orderOpen = GetStopOrder(code, stopArg.OrderSide, CondiOrderData.GetOrderType(t_stopOrderPriceType), stopArg.OpenVolume, validDays);
                    orderOpen.StopType = StopType.StopLoss;
                    // The loss distance points against the position. For a buy with 10 loss points
                    // and step 0.5, add is -5, a trigger 5 below the base price; for a sell it is
                    // +5.
                    var point = stopArg.OrderSide == OrderSide.Buy ? -stopArg.LossPoint : stopArg.LossPoint;
                    var add = point * varietyinfo.PriceStep;
                 
                    orderOpen.StopBasePrice = t_stopBasePrice;
                    // A positive DynamicTrack switches this loss leg to a dynamic trigger that
                    // stores the unsigned distance (5 in the example) instead of the signed one.
                    if(stopArg.DynamicTrack > 0)
                    {
                        orderOpen.StopTriggerPriceType = TriggerPriceType.Dynamic;
                        orderOpen.PriceDifference = Math.Abs(add);
                    }
                    else
                    {
                        orderOpen.StopTriggerPriceType = TriggerPriceType.PriceDifference;
                        orderOpen.PriceDifference = add;
                    }
                    
                    stopOrders.Add(orderOpen);
                }
            }
            
            if (stopArg.StopOrderType == StopOrderType.LossAndProfit || stopArg.StopOrderType == StopOrderType.Profit)
            {
                //盈利价
                if (stopArg.ProfitPoint > 0)
                {
                    var orderOpen = GetStopOrder(code, stopArg.OrderSide, CondiOrderData.GetOrderType(t_stopProfitPriceType), stopArg.OpenVolume, validDays);
                    orderOpen.StopType = StopType.StopWin;
                    //点数*最小变动*买/卖食指
                    var point = stopArg.OrderSide == OrderSide.Buy ? stopArg.ProfitPoint : -stopArg.ProfitPoint;
                    // The profit distance points with the position: a buy with 20 points and step
                    // 0.5 gives +10, and a sell gives -10.
                    var add = point * varietyinfo.PriceStep; 
                    
                    orderOpen.StopBasePrice = t_stopBasePrice;
                    orderOpen.PriceDifference = add;
                    orderOpen.StopTriggerPriceType = TriggerPriceType.PriceDifference;
                    stopOrders.Add(orderOpen);
                }
            }

            // Trigger strategies use the absolute prices from stopArg and set no base price or
            // trigger price type here; LossProfitTrigger yields both a loss leg and a profit leg.
            if (stopArg.StopOrderType == StopOrderType.StopLossTrigger || stopArg.StopOrderType == StopOrderType.LossProfitTrigger)
            {
                //止损触发价 
                var orderOpen = GetStopOrder(code, stopArg.OrderSide, CondiOrderData.GetOrderType(t_stopOrderPriceType), stopArg.OpenVolume, validDays);
                orderOpen.StopType = StopType.StopLoss;
                orderOpen.TriggerPx = stopArg.LossTriggerPrice;
                
                stopOrders.Add(orderOpen);
            }

            if (stopArg.StopOrderType == StopOrderType.ProfitStopTrigger || stopArg.StopOrderType == StopOrderType.LossProfitTrigger)
            {
                //止盈触发价
                var orderOpen = GetStopOrder(code, stopArg.OrderSide, CondiOrderData.GetOrderType(t_stopProfitPriceType), stopArg.OpenVolume, validDays);
                orderOpen.StopType = StopType.StopWin;
                orderOpen.TriggerPx = stopArg.ProfitTriggerPrice;
                stopOrders.Add(orderOpen);
            }

            // Tracking makes a single loss leg with DynamicTrack as its distance; a zero
            // DynamicTrack adds nothing.
            if(stopArg.StopOrderType == StopOrderType.Tracking)
            {
                // 动态追踪
                if (stopArg.DynamicTrack > 0)
                {
                    var orderOpen = GetStopOrder(code,  stopArg.OrderSide, CondiOrderData.GetOrderType(t_stopOrderPriceType), stopArg.OpenVolume, validDays);
                    orderOpen.StopType = StopType.StopLoss;         // 追踪止损条件单是止损条件单的一种
                    orderOpen.StopBasePrice = t_stopBasePrice;      // 基准价
                    orderOpen.StopTriggerPriceType = TriggerPriceType.Dynamic; // 价格类型 动态
                    orderOpen.PriceDifference = stopArg.DynamicTrack;  // 价差
                    stopOrders.Add(orderOpen);
                }
            }

            return stopOrders;
        }

        /// <summary>
        /// 根据开仓委托传入，获取开仓成交后可能的附带止损单
        /// </summary>
        public static List<StopOrderInfo> GetAttachStopOrders(BrokerAccount account, string symbol, OrderSide openOrderOrderSide)
        {
            // Previews the stops that would be attached to an open on this symbol, using the same
            // switch, strategy and points as SendOrderAutoStop. OpenVolume and OpenPrice keep
            // their defaults, so each returned stop has Volume 0.
            List<StopOrderInfo> stopOrders = new List<StopOrderInfo>();

            var code = new Code_F(symbol);
            if (!GetAutoStopSwitch(account, code, out var lossPoint, out var profitPoint))
            {
                return stopOrders;
            }

            if (!VarietyManager.VarietyInfos.TryGetValue(code.GetVarietyCode(), out var varietyinfo))
            {
                return stopOrders;
            }

            StopOrderType t_stopOrderType = AppService.ConfigAccessor.GetTradeSettingProperty((ProductTradeSettings s) => s.StopDefaultStrategy, code.ProductClass);

            var arg = new StopOpenArg()
            {
                Symbol = symbol,
                OrderSide = openOrderOrderSide, 
                StopOrderType = t_stopOrderType,
                LossPoint = lossPoint,
                ProfitPoint = profitPoint
            };
            if(t_stopOrderType == StopOrderType.Tracking)
            {
                arg.DynamicTrack = lossPoint * varietyinfo.PriceStep;
            }
            stopOrders = BuildStopOrderList(code, arg);
            
            return stopOrders;
        }

        /// <summary>
        /// 合约详情界面显示
        /// </summary>
        public static List<string> GetAutoStopTip(BrokerAccount account, Code_F code)
        {
            // Shows the configured distances as price amounts, for example 10 loss points at step
            // 0.2 shows 2. The list is empty when auto stops are off or the variety is unknown.
            List<string> stopTips = new List<string>();
            if (!GetAutoStopSwitch(account, code, out var lossPoint, out var profitPoint))
            {
                return stopTips;
            }
            
            if (!VarietyManager.VarietyInfos.TryGetValue(code.GetVarietyCode(), out var varietyinfo))
            {
                return stopTips;
            }

            StopOrderType t_stopOrderType = AppService.ConfigAccessor.GetTradeSettingProperty((ProductTradeSettings s) => s.StopDefaultStrategy, code.ProductClass);

            // Tracking shows only the loss distance, labelled as the tracking spread, which
            // matches the single stop BuildStopOrderList makes for it.
            if(t_stopOrderType == StopOrderType.Tracking)
            {
                if (lossPoint > 0)
                {
                    stopTips.Add("动态追踪价差 " + (lossPoint * varietyinfo.PriceStep).ToString());
                }
            }
            else
            {
                if (lossPoint > 0)
                {
                    stopTips.Add("止损价差 " + (lossPoint * varietyinfo.PriceStep).ToString());
                }

                if (profitPoint > 0)
                {
                    stopTips.Add("止盈价差 " + (profitPoint * varietyinfo.PriceStep).ToString());
                }
            }
            return stopTips;
        }

        /// <summary>
        /// 委托排队对话框显示
        /// </summary>
        public static List<string> GetAutoStopTip(BrokerAccount account, OrderInfo order)
        {
            // Closing orders never show stop tips.
            if (order.Offset != Offset.Open)
            {
                return new List<string>();
            }

            // Stops already linked to this order take priority; the configured defaults are shown
            // only when no linked stop info exists.
            List<string> stopTips = GetOpenOrderStopInfo(account, order);
            if (stopTips.Any())
            {
                return stopTips;
            }

            Code_F code = new Code_F(order.Symbol);
            return GetAutoStopTip(account, code);
        }

        /// <summary>
        /// 获取委托已创建的关联止损止盈条件单信息
        /// </summary>
        public static List<string> GetOpenOrderStopInfo(BrokerAccount account, OrderInfo order)
        {
            var tips = new List<string>();

            // Reads the linked stops of the order's relative condition, using only the first loss
            // leg and the first profit leg found.
            CondiRelativeOrderInfo condi = FindRelativeCondition(account, order);
            if (condi != null)
            {
                List<StopOrderInfo> list = condi.StopOrderList;
                if (list != null && list.Any())
                {
                    StopOrderInfo orderInfo1 = list.Find(r => r.StopType == StopType.StopLoss);
                    if (orderInfo1 != null)
                    {
                        // Math.Abs drops the sign, because BuildStopOrderList stores loss
                        // distances for buys as negative numbers.
                        if(orderInfo1.StopTriggerPriceType == TriggerPriceType.Dynamic)
                        {
                            tips.Add($"动态追踪价差 {Math.Abs(TradeHelper.GetPriceValue(orderInfo1.Symbol, orderInfo1.PriceDifference))}");
                        }
                        else if (orderInfo1.StopTriggerPriceType == TriggerPriceType.PriceDifference)
                        {
                            tips.Add($"止损价差 {Math.Abs(TradeHelper.GetPriceValue(orderInfo1.Symbol, orderInfo1.PriceDifference))}");
                        }
                        else
                        {
                            // Any other trigger type is shown as an absolute stop price taken from
                            // TriggerPx.
                            tips.Add($"止损价 {Math.Abs(TradeHelper.GetPriceValue(orderInfo1.Symbol, orderInfo1.TriggerPx))}");
                        }
                    }

                    StopOrderInfo orderInfo2 = list.Find(r => r.StopType == StopType.StopWin);
                    if (orderInfo2 != null)
                    {
                        if (orderInfo2.StopTriggerPriceType == TriggerPriceType.PriceDifference)
                        {
                            tips.Add($"止盈价差 {Math.Abs(TradeHelper.GetPriceValue(orderInfo2.Symbol, orderInfo2.PriceDifference))}");
                        }
                        else
                        {
                            tips.Add($"止盈价 {Math.Abs(TradeHelper.GetPriceValue(orderInfo2.Symbol, orderInfo2.TriggerPx))}");
                        }
                    }
                }
            }

            return tips;
        }

        /// <summary>
        /// 创建开仓止损条件单
        /// </summary>
        private static async Task<ResultInfo> CreateStopLossOrder(TradeGroup group, CondiOrderInfo condiOrder, List<StopOrderInfo> stopOrders)
        {
            // These are the accounts the group submits for; an empty list aborts before anything
            // is sent.
            List<TradeAccount> accountList = AppService.GetService<ITradeAccountService>().GetAccounts(group, true, true);
            if (accountList.Count == 0)
            {
                return new ResultInfo(-1, "交易组中无选中的账户");
            }

            // The main account is the first account from the other GetAccounts overload and must
            // have a logged-in operation trader; otherwise nothing is sent for any account.
            var main = AppService.GetService<ITradeAccountService>().GetAccounts(group).First();
            if (!AppService.GetService<ITradeCallerManagerService>().ExistTradeCallers(main.BrokerAccount, UseTraderMember.Operation))
            {
                return new ResultInfo(-1, $"主账户{main.BrokerAccount}未登录，请先登录或更改主账户");
            }

            List<string> errorAccounts = new List<string>();
            // The group quantity rule is applied to this saved original volume each time, not to
            // the value overwritten in the loop. Accounts whose share is 0 or less are skipped.
            int orginVolume = condiOrder.Volume;
            foreach (TradeAccount account in accountList)
            {
                int qty = AppService.GetService<ITradeGroupService>().GetOrderQuantity(group, orginVolume, account);
                if (qty > 0)
                {
                    // condiOrder is shared and changed for each account, so after the loop its
                    // Volume holds the last account's quantity. The stop orders in stopOrders take
                    // each account's quantity too.
                    condiOrder.Volume = qty;
                    foreach (StopOrderInfo stopOrder in stopOrders)
                    {
                        stopOrder.Volume = qty;
                    }
                    // A failure for one account is logged and printed to that account's console,
                    // and the loop goes on with the rest. The caller gets one error naming every
                    // failed account.
                    ResultInfo result = await AppService.GetService<IStopOrderOpService>().CreateMultiple(account.BrokerAccount, condiOrder, stopOrders);
                    if (result.IsError)
                    {
                        errorAccounts.Add(account.BrokerAccount.AccountID);
                        LogHelper.Trade.LogError($"Group Strategy StopLossOpen Eror: {account.BrokerAccount} {result.ErrorMsg}");
                        AppService.ConsoleEvent.InvokePrintLogMessage(result.ErrorMsg, account.BrokerAccount);
                    }
                }
            }
            if (errorAccounts.Count > 0)
            {
                return new ResultInfo(-1, "账号" + string.Join(",", errorAccounts) + "止损开仓创建失败");
            }
            else
            {
                return new ResultInfo(0, "OK");
            }
        }

        /// <summary>
        /// 根据开仓委托的参数构建条件单参数
        /// </summary>
        private static StopOrderInfo GetStopOrder(Code_F code, OrderSide orderSide, OrderType condiOrderType, int openOrderVolumn, int validDays)
        {
            // Stops close the position the open creates, so they take the opposite side, a Close
            // offset and the open's volume.
            StopOrderInfo stopOrder = new StopOrderInfo();
            stopOrder.Symbol = code.InstrumentId;
            stopOrder.ProductClass = code.ProductClass;
            stopOrder.Exchange = code.Exchange;

            stopOrder.OrderSide = orderSide == OrderSide.Buy ? OrderSide.Sell : OrderSide.Buy;
            stopOrder.Offset = Offset.Close;//止损止盈固定平仓
            stopOrder.Volume = openOrderVolumn;
            stopOrder.ValidDays = validDays;
            stopOrder.OrderType = condiOrderType;
            
            // For Slide, the over-price settings for this symbol, exchange and close side replace
            // the order type and supply the slide ticks. Both are out arguments, so the initial
            // default and 3 are always overwritten.
            if (condiOrderType == OrderType.Slide)
            {
                //超价
                OrderType slideType = default;
                var valSlide = 3;
                SettingHelpers.GetOverPricePoint(stopOrder.Symbol, stopOrder.Exchange, stopOrder.OrderSide, out slideType, out valSlide);
               
                stopOrder.SlidePriceType = SlidePriceType.OptimalPlusTick;
                stopOrder.SlideValue = valSlide;
                stopOrder.OrderType = slideType;
            }
            
            return stopOrder;
        }

        /// <summary>
        /// 提交前验证
        /// </summary>
        /// <returns></returns>
        public static bool ConfirmBeforeSubmit(
            BrokerAccount account,
            Code_F code, 
            int volumn, 
            OrderSide currentOrderSide, 
            StopOrderType currentStopType, 
            double insertOrderPrice, 
            double lossTriggerPrice = 0, 
            double profitTriggerPrice = 0,
            int lossPoint = 0, 
            int profitPoint = 0, 
            double trackUnit = 0, 
            Window ownerWindow = null)
        {
            // Validates the inputs for the chosen stop strategy and, on the first problem, shows a
            // failure tip and returns false. Otherwise it builds the summary lines (code, price,
            // action, volume and stop values) and returns the user's answer from the confirmation
            // dialog.
            if (!VarietyManager.VarietyInfos.TryGetValue(code.GetVarietyCode(), out var varietyinfo))
            {
                MessageTipWindowShow.GlobalTipShow("止损开仓不支持该品种", TipIconKeys.Fail);
                return false;
            }
             
            // The action label depends on the account's existing positions in this contract; see
            // GetActionName.
            string actionName = GetActionName(code.InstrumentId, currentOrderSide, volumn, account);
            List<string> list = new List<string> { code.ToString(), insertOrderPrice.ToString(), actionName, "开仓", volumn + "手" };

            switch (currentStopType)
            {
                case StopOrderType.StopLossTrigger:
                    //开仓并止损触发
                    ResultInfo lossRval = ValidateTriggerPrice(currentOrderSide, StopType.StopLoss, insertOrderPrice, lossTriggerPrice, code.GetVarietyCode());
                    if (lossRval.IsError)
                    {
                        MessageTipWindowShow.GlobalTipShow(lossRval.ErrorMsg, TipIconKeys.Fail);
                        return false;
                    }
                    string sltp = "止损触发价：" + lossTriggerPrice;
                    list.Add(sltp);
                    break;
                case StopOrderType.ProfitStopTrigger:
                    //开仓并止盈触发
                    ResultInfo profitRval = ValidateTriggerPrice(currentOrderSide, StopType.StopWin, insertOrderPrice, profitTriggerPrice, code.GetVarietyCode());
                    if (profitRval.IsError)
                    {
                        MessageTipWindowShow.GlobalTipShow(profitRval.ErrorMsg, TipIconKeys.Fail);
                        return false;
                    }
                    string profitTp = "止盈触发价：" + profitTriggerPrice;
                    list.Add(profitTp);
                    break;
                case StopOrderType.LossProfitTrigger:
                    //开仓并止损止盈触发
                    ResultInfo lossRval2 = ValidateTriggerPrice(currentOrderSide, StopType.StopLoss, insertOrderPrice, lossTriggerPrice, code.GetVarietyCode());
                    ResultInfo profitRval2 = ValidateTriggerPrice(currentOrderSide, StopType.StopWin, insertOrderPrice, profitTriggerPrice, code.GetVarietyCode());
                    // Both legs are validated before reporting, so when both are wrong the tip
                    // shows both messages joined by a comma.
                    if (lossRval2.IsError && profitRval2.IsError)
                    {
                        MessageTipWindowShow.GlobalTipShow(lossRval2.ErrorMsg + "，" + profitRval2.ErrorMsg, TipIconKeys.Fail);
                        return false;
                    }
                    else if (lossRval2.IsError)
                    {
                        MessageTipWindowShow.GlobalTipShow(lossRval2.ErrorMsg, TipIconKeys.Fail);
                        return false;
                    }
                    else if (profitRval2.IsError)
                    {
                        MessageTipWindowShow.GlobalTipShow(profitRval2.ErrorMsg, TipIconKeys.Fail);
                        return false;
                    }
                    string lossTp = "止损触发价：" + lossTriggerPrice;
                    string profitTp1 = "止盈触发价：" + profitTriggerPrice;
                    list.Add(lossTp);
                    list.Add(profitTp1);
                    break;
                case StopOrderType.Tracking:
                    // Tracking shows the distance only when trackUnit is positive; it is not
                    // validated here.
                    if(trackUnit > 0)
                    {
                        var unit = "动态追踪价差：" + trackUnit.ToString();
                        list.Add(unit);
                       
                    }
                    break;
                // NoChange adds no stop line but still asks for confirmation.
                case StopOrderType.NoChange:
                    break;
                default:
                    {
                        // The remaining strategies show point distances as prices, for example 10
                        // points at step 0.2 shows 2. Profit hides the loss line and Loss hides
                        // the profit line.
                        if (lossPoint > 0 && currentStopType != StopOrderType.Profit)
                        {
                            string str = "止损价差：" + (lossPoint * varietyinfo.PriceStep);

                            list.Add(str);
                        }

                        if (profitPoint > 0 && currentStopType != StopOrderType.Loss)
                        {
                            string str = "止盈价差：" + (profitPoint * varietyinfo.PriceStep);

                            list.Add(str);
                        }
                    }
                    break;
            }
            if (!DialogWindowShow.QuestionAction(code.ProductClass, "止损开仓", list, trdType: TradeType.Open, ownerWindow: ownerWindow))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 校验止损止盈触发价相较于开仓委托价是否正确
        /// </summary>
        private static ResultInfo ValidateTriggerPrice(OrderSide orderSide, StopType stopType, double openOrderPrice, double triggerPrice, string varietyCode)
        {
            // Checks in this order: the variety, the opening price and its price step, the trigger
            // price and its price step, then the side rule in IsTriggerPriceValid.
            if (!VarietyManager.VarietyInfos.TryGetValue(varietyCode, out var varietyinfo))
            {
                return new ResultInfo(-1, "止损开仓不支持该合约品种");
            }

            if (double.IsNaN(openOrderPrice))
            {
                return new ResultInfo(-1, "请输入正确的开仓价");
            }

            if ((decimal)openOrderPrice % (decimal)varietyinfo.PriceStep != 0M)
            {
                return new ResultInfo(-1, "开仓价不符合最小变动价位");
            }

            if (double.IsNaN(triggerPrice))
            {
                return new ResultInfo(-1, "请输入正确的" + stopType.GetDescription() + "价");
            }

            if ((decimal)triggerPrice % (decimal)varietyinfo.PriceStep != 0M)
            {
                return new ResultInfo(-1, stopType.GetDescription() + "价不符合最小变动价位");
            }

            if (!IsTriggerPriceValid(orderSide, stopType, openOrderPrice, triggerPrice) || double.IsNaN(triggerPrice))
            {
                return new ResultInfo(-1, stopType.GetDescription() + "价格输入有误");
            }

            return new ResultInfo(0, "ok");
        }

        /// <summary>
        /// 触发价格输入有效性校验
        /// </summary>
        private static bool IsTriggerPriceValid(OrderSide orderside, StopType stopType, double openOrderPrice, double triggerPrice)
        {
            // The trigger must be on the losing side for a stop loss and on the winning side for a
            // take profit. Buying at 100, a stop loss of 98 passes and 100 or 102 fails, while a
            // take profit must be above 100. For a sell the directions flip, and equal prices
            // always fail.
            bool isOk = true;
            if (orderside == OrderSide.Buy)
            {
                if (stopType == StopType.StopLoss)
                {
                    isOk = openOrderPrice > triggerPrice;
                }
                else
                {
                    isOk = openOrderPrice < triggerPrice;
                }
            }
            else
            {
                if (stopType == StopType.StopLoss)
                {
                    isOk = openOrderPrice < triggerPrice;
                }
                else
                {
                    isOk = openOrderPrice > triggerPrice;
                }
            }
            return isOk;
        }

        /// <summary>
        /// 根据订单委托，返回对应的操作名称，先查持仓
        /// </summary>
        private static string GetActionName(string instrumentId, OrderSide orderSide, int volumn, BrokerAccount account)
        {
            // Labels the open for the confirmation dialog. No position in the contract (or null
            // positions) gives buy long or sell short, and a long plus a short gives an add to the
            // order's side. A single opposite position gives lock when it covers the volume,
            // otherwise a new position in the order's direction.
            List<PositionInfo> positions = AppService.TradeDataCenter.GetPositionInfos(account);
            List<PositionInfo> currentPositions = positions?.FindAll(a => a.Symbol == instrumentId); //当前合约的持仓有几个
            PositionInfo longPosition = positions?.Find(a => a.Symbol == instrumentId && a.PosSide == PosSide.Long); //当前合约的持多
            PositionInfo shortPosition = positions?.Find(a => a.Symbol == instrumentId && a.PosSide == PosSide.Short); //当前合约的持空
            string actionName = string.Empty;
            if (currentPositions == null || !currentPositions.Any())
            {
                //无持仓 
                actionName = orderSide == OrderSide.Buy ? "买多" : "卖空";
            }
            else
            {
                // Two position records for the symbol are taken as one long and one short.
                if (currentPositions.Count == 2) // 一个多 一个空 
                {
                    actionName = orderSide == OrderSide.Buy ? "加多" : "加空";
                }
                else
                {
                    if (longPosition != null) //有持多
                    {
                        if (orderSide == OrderSide.Buy)
                        {
                            actionName = "加多";
                        }
                        else
                        {
                            // Example: with a long of 5, a sell of 3 is labelled 锁仓 (lock), while
                            // a sell of 8 exceeds the long and is labelled 卖空 (sell short).
                            actionName = longPosition.Position >= volumn ? "锁仓" : "卖空";
                        }
                    }

                    if (shortPosition != null) //有持空
                    {
                        if (orderSide == OrderSide.Buy)
                        {
                            actionName = shortPosition.Position >= volumn ? "锁仓" : "买多";
                        }
                        else
                        {
                            actionName = "加空";
                        }
                    }
                }
            }

            return actionName;
        }

        /// <summary>
        /// 切换交易员时清理数据
        /// </summary>
        private static void OnTraderChanged(BrokerAccount account, bool isAdd)
        {
            // Only removals matter; adding a trader keeps the cache.
            if (isAdd)
            {
                return;
            }

            if(_dicCondiRelativeOrderInfos.TryGetValue(account, out var list))
            {
                // Removing the entry makes the next lookup for this account fetch its links again.
                _dicCondiRelativeOrderInfos.Remove(account);
            }
        }

        private static void OnOrderRelativeConditionCreated(BrokerAccount account, CondiRelativeOrderInfo condiRelativeOrder)
        {
            // A new link replaces any cached link with the same OrderSysID; when none matches,
            // Find returns null and Remove removes nothing. An account with no entry gets a new
            // list holding just this link, and that entry also stops UpdateOrderRelativeConditions
            // from fetching for it later.
            if (_dicCondiRelativeOrderInfos.TryGetValue(account, out var list))
            {
                list.Remove(list.Find(r => r.OrderSysID == condiRelativeOrder.OrderSysID));
                list.Add(condiRelativeOrder);
            }
            else
            {
                list = new List<CondiRelativeOrderInfo>();
                list.Add(condiRelativeOrder);
                _dicCondiRelativeOrderInfos[account] = list;
            }

            // Listeners are notified on every creation, including when the account's list was only
            // just started here.
            OrderRelativeConditionsChanged?.Invoke(account);
        }
        #endregion
    }
}
